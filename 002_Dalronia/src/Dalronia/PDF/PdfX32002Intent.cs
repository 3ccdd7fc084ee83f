/*
 * PDF/X-3:2002 output intent with the PDF/X subtype. It allows no transparency, layers or extra
 * color spaces and requires no ICC profile. Its conversion depends on the color model of the
 * profile or output condition. If the intent was built with a null one, ColorModel throws
 * InvalidOperationException there.
 */
using System;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Pdf
{
	internal class PdfX32002Intent : OutputIntentBase
	{
		#region Constructors
		
        public PdfX32002Intent(IccProfile colorProfile)
			: base(colorProfile)
		{}

        public PdfX32002Intent(IccStore.IccProfile outputCondition)
            : base(outputCondition)
        {}
		
		#endregion
		
		#region Conformances

        public override ConfigurationPreset Conformance
		{
			get {return ConfigurationPreset.PdfX32002;}
		}

		public override bool SupportsTransparency
		{
			get {return false;}
		}

		public override bool SupportsLayers
		{
			get {return false;}
		}

		public override bool RequiresIccProfile
		{
			get {return false;}
		}

		public override bool AllowsColorSpaces
		{
			get {return false;}
		}

		public override bool Validate()
		{
			throw new NotSupportedException();
		}

		public override bool RequiresEmbeddedProfile()
		{
			return false;
		}

        public override ColorValue ConvertForConformance (ColorValue colorValue)
        {
            switch (colorValue.ColorSpace.Type)
            {
                case NamedColor.IccCmyk:
                case NamedColor.DeviceCmyk:
                case NamedColor.CalCmyk:
                    // CMYK colors are kept when the output model is exactly CMYK. Otherwise ToRgb
                    // converts them, so (0.2, 0, 0, 0.5) becomes (0.3, 0.5, 0.5).
                    if (ColorModel.Equals ("CMYK"))
                        return colorValue;

                    return ToRgb (colorValue);

                case NamedColor.DeviceRgb:
                case NamedColor.CalRgb:
                case NamedColor.SRgb:
                    // For a CMYK output, the RGB components are kept as they are but relabeled as
                    // sRGB. For any other model the color is returned unchanged.
                    if (ColorModel.Equals ("CMYK"))
                        return new ColorValue (SRgbColorSpace.Instance, colorValue.Components);
                    
                    return colorValue;

                case NamedColor.Lab:
                case NamedColor.Indexed:
                case NamedColor.Pattern:
                // Lab, indexed, pattern, separation and unlisted types such as DeviceGray pass
                // through without reading ColorModel.
                case NamedColor.Separation:  return colorValue;
                
                default:
                    return colorValue;
            }
        }

        public override string Version
		{
			get {return "PDF/X-3:2002";}
		}

		#endregion
	}
}
