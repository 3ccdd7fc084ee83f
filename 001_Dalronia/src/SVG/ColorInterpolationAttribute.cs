/*
 * Maps the SVG color-interpolation keywords auto, sRGB and linearRGB to codes 0 to 2 and renders
 * the stored code back as a labelled string. Null input restores the default, and an unrecognised
 * keyword only records a warning in the loader context.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class ColorInterpolationAttribute:XmlEnumAttribute
	{
		public const int Auto = 0;
		public const int SRGB = 1;
		public const int LinearRGB = 2;
		
		public ColorInterpolationAttribute(XmlLoader context):base(context)
		{
		}
		
		public ColorInterpolationAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}
		
		public ColorInterpolationAttribute(XmlLoader context, System.String value, System.String name):base(context, value, name)
		{
		}
		
		protected override void Parse(System.String value)
		{
			if (value == null)
			{
				this.InitDefaults();
				return ;
			}
			
			System.String text;
			if ((text = value) != null)
			{
				// Matching is exact and case-sensitive, so "srgb" falls through to the warning.
				if (text == "auto")
				{
					this.enumValue = Auto;
					return ;
				}
				else if (text == "sRGB")
				{
					this.enumValue = SRGB;
					return ;
				}
				else if (text == "linearRGB")
				{
					this.enumValue = LinearRGB;
					return ;
				}
				
				base.context.AddWarning("Unknown color-interpolation value", value);
				return ;
			}
		}
		
		protected override void  InitDefaults()
		{
            // The default is SRGB (1), not Auto, even though Auto has code 0.
            enumValue = SRGB;
		}
		
		public override System.String ToString()
		{
			System.String ret = "";
			
			ret += "\n    color-interpolation : ";
            // A code outside 0 to 2 leaves only the label.
            switch(Value)
            {
                case Auto:
                    ret += "auto";
                    break;
                case SRGB:
                    ret += "sRGB";
                    break;
                case LinearRGB:
                    ret += "linearRGB";
                    break;
            }
			
			return ret;
		}
	}
}
