/*
 * Holds the settings of the "fo-input" configuration element. The page, font and output objects
 * given to a constructor are kept as read-only references and returned unchanged. Every other
 * setting is a static descriptor shared by all instances. Each typed property forwards to its
 * descriptor's get or set method and passes this element, so the descriptor supplies the key,
 * display text, default and limits, and the element supplies the instance being read or written.
 * The descriptors are gathered into one static array, which both property-list overrides return.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Dalronia.Publisher;
using Dalronia.Xml.Attributes;
using System.Drawing.Design;

namespace Dalronia.Publisher.Configuration
{
	internal class FoInputElement : ConfigurableBase
	{
		/// <summary>
		/// Stored only so the read-only properties below can return them; neither constructor
		/// checks them for null.
		/// </summary>
		private readonly PageSettings page;
		private readonly PublisherFontSettings fonts;
		private readonly GeneralOutputOptions options;
		
        /// <summary>
        /// Creates the element under the name "fo-input" with no parent.
        /// </summary>
        public FoInputElement(PageSettings page, PublisherFontSettings fonts, GeneralOutputOptions options) : base("fo-input")
        {
			this.page = page;
			this.fonts = fonts;
			this.options=options;
        }

		/// <summary>
		/// Same as the parentless constructor, but also passes the parent to the base so the
		/// element is created under it.
		/// </summary>
		public FoInputElement(PageSettings page, PublisherFontSettings fonts, GeneralOutputOptions options, ConfigurableBase parent) : base("fo-input", parent)
		{
			this.page = page;
			this.fonts = fonts;
			this.options=options;
		}

		/// <summary>
		/// Thick border width: default 10 as a Scale number, limited to 0 through 100. The medium
		/// and thin descriptors below follow the same pattern with defaults 5 and 1.
		/// </summary>
		private static readonly LengthProperty thickBorder = new LengthProperty("border-thick", 0, new NumberAttribute(10, AttributeKind.Scale)){DisplayName = "Border (Thick)", Description = "Thick border width.", Category = "Default Values", MinValue = 0, MaxValue = 100};
		public PageSettings Page
		{
			get { return page; }
		}

		private static readonly LengthProperty mediumBorder = new LengthProperty("border-medium", 1, new NumberAttribute(5, AttributeKind.Scale)){DisplayName = "Border (Medium)", Description = "Medium border width.", Category = "Default Values", MinValue = 0, MaxValue = 100};
		/// <summary>
		/// Returns the font settings object, even though the property is named Context.
		/// </summary>
		public PublisherFontSettings Context
		{
			get { return fonts; }
		}

		private static readonly LengthProperty thinBorder = new LengthProperty("border-thin", 2, new NumberAttribute(1, AttributeKind.Scale)){DisplayName = "Border (Thin)", Description = "Thin border width.", Category = "Default Values", MinValue = 0, MaxValue = 100};
		public GeneralOutputOptions Options
		{
			get { return options; }
		}

		/// <summary>
		/// Auto margin uses the same Scale default form as the border widths but allows values up
		/// to 10000.
		/// </summary>
		private static readonly LengthProperty marginAuto = new LengthProperty("margin-auto", 3, new NumberAttribute(10, AttributeKind.Scale)){DisplayName = "Margin Auto", Description = "Auto margin width.", Category = "Default Values", MinValue = 0, MaxValue = 10000};
		public double ThickBorderWidth
		{
			get { return thickBorder.GetLength(this); }
			set
			{
				thickBorder.SetLength(this, value);
            }
		}

		/// <summary>
		/// Line-height coefficient, default 1, bounded to 0.8 through 1.5.
		/// </summary>
		private static readonly DoubleOption lineHeight = new DoubleOption("line-height", 4, 1){DisplayName = "Normal Line Height", Description = "Normal line-height coefficient.", Category = "Default Values", Min = 0.8, Max = 1.5};
		public double MediumBorderWidth
		{
			get { return mediumBorder.GetLength(this); }
			set
			{
				mediumBorder.SetLength(this, value);
            }
		}

		private static readonly BooleanOption extendedDimensions = new BooleanOption("extended-dimensions", 5, false){DisplayName = "Extended Dimensions", Description = "Allows using dimension attributes like width or height on <fo:block../>.", Category = "Default Values"};
		public double ThinBorderWidth
		{
			get { return thinBorder.GetLength(this); }
			set
			{
				thinBorder.SetLength(this, value);
            }
		}

		/// <summary>
		/// With ChoicesOnly set, only "none", "before" or "after" are accepted; the default is
		/// "none".
		/// </summary>
		private static readonly ChoiceOption lineSpace = new ChoiceOption("line-space", 6, "none"){DisplayName = "Line Space", Description = "Allows to use both half-leadings before or after line content.", Category = "Default Values", Choices = new[] { "none", "before", "after" }, ChoicesOnly = true};
		public double MarginAutoWidth
		{
			get { return marginAuto.GetLength(this); }
			set
			{
				marginAuto.SetLength(this, value);
            }
		}

		private static readonly BooleanOption negativeLineSpace = new BooleanOption("line-space-negative", 7, false){DisplayName = "Allow Negative Line Space", Description = "Allows to use negative line leadings.", Category = "Default Values"};
		public double NormalLineHeight
		{
			get { return lineHeight.GetValue(this); }
			set { lineHeight.SetValue(this, value); }
		}

		public bool ExtendedDimensions
		{
			get { return extendedDimensions.GetValue(this); }
			set { extendedDimensions.SetValue(this, value); }
		}

		public string LineSpace
		{
			get { return lineSpace.GetValue(this); }
			set { lineSpace.SetValue(this, value); }
		}

		public bool AllowNegativeLineSpace
		{
			get { return negativeLineSpace.GetValue(this); }
			set { negativeLineSpace.SetValue(this, value); }
		}

		private static readonly BooleanOption alignRlContainers = new BooleanOption("align-rl-containers", 9, false){DisplayName = "Align RL Containers", Description = "Allows to align containers with block-direction='r-l' to right.", Category = "Default Values"};
		private static readonly BooleanOption adjustStdType1 = new BooleanOption("adjust-std-type1", 10, false){DisplayName = "Adjust PDF Standard Type1 Fonts", Description = "Adjust vertical metrics in PDF Type1 standard fonts with system fonts.", Category = "Default Values"};
		public bool AlignRlContainers
		{
			get { return alignRlContainers.GetValue(this); }
			set { alignRlContainers.SetValue(this, value); }
		}

		public bool AdjustStdType1Fonts
		{
			get { return adjustStdType1.GetValue(this); }
			set { adjustStdType1.SetValue(this, value); }
		}

		/// <summary>
		/// Restricted to "none", "altitude", "depth" or "both", with "none" as the default.
		/// </summary>
		private static readonly ChoiceOption lineGap = new ChoiceOption("line-gap", 11, "none"){DisplayName = "Use Line Gap", Description = "Adds font's line gap to it's ascent.", Category = "Default Values", Choices = new[] { "none", "altitude", "depth", "both" }, ChoicesOnly = true};
		public string LineGap
		{
			get { return lineGap.GetValue(this); }
			set { lineGap.SetValue(this, value); }
		}

		private static readonly BooleanOption fitText = new BooleanOption("fit-text", 12, false){DisplayName = "Fit Text", Description = "Causes text overflows scaling to fit available space.", Category = "Default Values"};
		public bool FitText
		{
			get { return fitText.GetValue(this); }
			set { fitText.SetValue(this, value); }
		}

		/// <summary>
		/// A choice descriptor with no Choices list and no ChoicesOnly flag, so it sets no list of
		/// allowed values. The can't-break-after descriptor below is built the same way.
		/// </summary>
		private static readonly ChoiceOption cantBreakBefore = new ChoiceOption("cant-break-before", 13, "") { DisplayName = "Unicode Can't Break Before", Description = "", Category = "Default Values" };
		public string UnicodeCantBreakBefore
		{
			get { return cantBreakBefore.GetValue(this); }
			set { cantBreakBefore.SetValue(this, value); }
		}

		private static readonly ChoiceOption cantBreakAfter = new ChoiceOption("cant-break-after", 14, "") { DisplayName = "Unicode Can't Break After", Description = "", Category = "Default Values" };
		public string UnicodeCantBreakAfter
		{
			get { return cantBreakAfter.GetValue(this); }
			set { cantBreakAfter.SetValue(this, value); }
		}

		/// <summary>
		/// The two overrides below return only the descriptors listed here. The order need not
		/// follow the descriptor numbers; for example, can't-break-after comes before
		/// can't-break-before.
		/// </summary>
		private static readonly ConfigurableProperty[] properties = new ConfigurableProperty[] { thickBorder, mediumBorder, thinBorder, marginAuto, lineHeight, extendedDimensions, lineSpace, alignRlContainers, adjustStdType1, lineGap, fitText, cantBreakAfter, cantBreakBefore };
		/// <summary>
		/// Properties and PropertyList return the same static array instance, so the two lists
		/// always agree.
		/// </summary>
		protected override ConfigurableProperty[] Properties
		{
            get { return properties; }
		}

		protected override ConfigurableProperty[] PropertyList
		{
			get { return properties; }
		}
	}
}
