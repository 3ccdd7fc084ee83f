/*
 * Holds the image downsampling options, an on/off flag and a maximum resolution in dpi, and stores
 * them as one maxDPI property in the fo section's image group, where the text none means no
 * downsampling.
 */
using System;
using Dalronia.Core;

namespace Dalronia.Drawing.Images
{
    internal class ImageSettings : ConfigNode
    {
        private int maxResolution = 300;
        private bool downsample = true;

        public ImageSettings()
        {
        }

        public ImageSettings(ImageSettings initialConfig)
        {
            Parent2 = initialConfig;
        }

        /// <summary>
        /// This node has no child nodes, so every name returns null.
        /// </summary>
        public override ConfigNode GetChild(string name)
        {
            return null;
        }

        protected override void Load(ConfigNode.ConfigElement element)
        {
            string val = element.GetOrAddSection("fo").GetOrAddPropertyGroup("image").GetOrAddProperty("maxDPI").Value;

            // The text none turns downsampling off and keeps the stored resolution. Any other
            // value turns it on and resets the resolution to 300 before parsing, so null, empty,
            // non-numeric or out-of-range text leaves 300: for example 20 makes the setter throw,
            // and the empty catch absorbs it.
            if (val == "none")
            {
                downsample = false;
                return;
            } 
            else 
            {
                downsample = true;
                maxResolution = 300;
                if (val != null && val.Length > 0)
                {
                    try
                    {
                        MaxImageResolution = int.Parse(val);
                    }
                    catch { }
                }    

            }

        }

        protected override void Save(ConfigNode.ConfigElement element)
        {
            // Writes the resolution, or none when downsampling is off, in the form Load reads
            // back.
            element.GetOrAddSection("fo").GetOrAddPropertyGroup("image").GetOrAddProperty("maxDPI").Value = 
                downsample ? maxResolution.ToString() : "none";
        }

        [DynamicTypeDescriptor.ConfigPropertyAttribute(Key = "make-downsampling", Expandable = true, Type = DynamicTypeDescriptor.PropertyKind.Boolean),
        DynamicTypeDescriptor.DisplayNameAttribute("Downsample Images"),
        System.ComponentModel.Description("Downsample images with resolution above a certain value."),
        System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All),
        System.ComponentModel.Category("Image Options")]
        public bool DownsampleImages
        {
            get {return downsample;}
            set { downsample = value; }
        }

        [DynamicTypeDescriptor.DefaultSettingAttribute("300", 300, 0),
        DynamicTypeDescriptor.DisplayNameAttribute("Maximal Image Resolution"),
        System.ComponentModel.Description("Maximal resolution of images (in dpi). All images with resolution above this value will be downsampled."),
        DynamicTypeDescriptor.ConfigPropertyAttribute(Key = "max-dpi", Group = "make-downsampling"),
        System.ComponentModel.Category("Image Options")]
        public int MaxImageResolution
        {
            get {return maxResolution;}
            set {
                // Accepts 36 to 10000 inclusive; any other value throws and leaves the stored
                // resolution unchanged.
                if (value >= 36 && value <= 10 * 1000)
                {
                    maxResolution = value;
                }
                else
                    throw new ArgumentException("Maximal resolution must be between 36 and 10000 dpi");
            }
        }

        /// <summary>
        /// Reports the downsampling flag as the state of the make-downsampling property, and always
        /// returns true.
        /// </summary>
        [DynamicTypeDescriptor.PropertyConverterAttribute(PropertyName = "make-downsampling", ConverterRole = DynamicTypeDescriptor.ConverterMember.GetPropertiesSupported)]
        private bool GetPropertiesSupported(System.ComponentModel.PropertyDescriptor propertyDescriptor, System.ComponentModel.ITypeDescriptorContext context, out bool state)
        {
            state = downsample;
            return true;
        }
    }
}
