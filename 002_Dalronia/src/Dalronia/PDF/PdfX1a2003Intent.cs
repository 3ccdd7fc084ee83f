/*
 * PDF/X-1a:2003 output intent with the PDF/X subtype. It allows no transparency, layers or extra
 * color spaces and requires no ICC profile. Only RGB colors are converted, to CMYK.
 */
using System;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Pdf
{
    internal class PdfX1a2003Intent : OutputIntentBase
    {
		#region Constructors
		
        /// <summary>
        /// The ICC profile constructor makes Save embed the profile; the other constructor only
        /// names the output condition.
        /// </summary>
        public PdfX1a2003Intent(IccProfile colorProfile)
            : base(colorProfile)
		{}

        public PdfX1a2003Intent(IccStore.IccProfile outputCondition)
            : base(outputCondition)
        {}

		#endregion
	
		#region Conformances
		
        public override ConfigurationPreset Conformance
		{
			get {return ConfigurationPreset.PdfX1a2003;}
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
			return false;
		}

		public override bool RequiresEmbeddedProfile()
		{
			return false;
		}

        /// <summary>
        /// RGB, calibrated RGB and sRGB go through ToCmyk, so (1, 0.5, 0) becomes (0, 0.5, 1, 0).
        /// Every CMYK form, Lab, indexed, pattern and separation color, and any unlisted type such
        /// as DeviceGray, is returned unchanged.
        /// </summary>
        public override ColorValue ConvertForConformance (ColorValue colorValue)
        {
            switch (colorValue.ColorSpace.Type)
            {
                case NamedColor.CalCmyk:     return colorValue;

                case NamedColor.DeviceRgb:
                case NamedColor.CalRgb:
                case NamedColor.SRgb:        return ToCmyk (colorValue);

                case NamedColor.DeviceCmyk:  return colorValue;

                case NamedColor.IccCmyk:
                case NamedColor.Lab:
                case NamedColor.Indexed:
                case NamedColor.Pattern:
                case NamedColor.Separation:  return colorValue;

                default:
                    return colorValue;
            }
        }

        public override string Version
		{
			get {return "PDF/X-1a:2003";}
		}

		#endregion
	}
}
