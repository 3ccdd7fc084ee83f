/*
 * PDF/A-1b output intent, like the 1a intent except that RequiresIccProfile is false. It still
 * requires an embedded profile and forbids transparency, layers and extra color spaces.
 */
using System;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Pdf
{
    internal class PdfA1bIntent : OutputIntentBase
    {
		#region Constructors
		
        /// <summary>
        /// The constructor used decides whether Save embeds this profile or only names an output
        /// condition.
        /// </summary>
        public PdfA1bIntent(IccProfile colorProfile)
            : base(colorProfile)
		{}

        public PdfA1bIntent(IccStore.IccProfile outputCondition)
            : base(outputCondition)
        {}

		#endregion

        #region Conformances

        public override ConfigurationPreset Conformance
		{
			get {return ConfigurationPreset.PdfA1b;}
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
			return true;
		}

        /// <summary>
        /// Only DeviceGray colors change, through ToGrayscale. When the intent holds an output
        /// condition instead of a profile, that call returns null and the caller receives null.
        /// </summary>
        public override ColorValue ConvertForConformance (ColorValue colorValue)
        {
            if (colorValue.ColorSpace.Type == NamedColor.DeviceGray)
                return ToGrayscale (colorValue);

            return colorValue;
        }

        public override string Version
		{
			get {return "";}
		}

		#endregion
	}
}
