/*
 * Defines the fo-input configuration section and its default-value settings. Each setting is a
 * static descriptor holding its key, slot number, default and display text, and for some an
 * allowed range or list of choices. The instance properties read and write through their
 * descriptor, passing this section as the value store. One shared array answers both AllProperties
 * and SerializedProperties. The constructors also keep page, font and formatting objects, which
 * are exposed read-only, and the second constructor attaches a parent section.
 */
using System.ComponentModel;
using Dalronia.Xml;
using Inflate = Dalronia.Xml.Attributes;

namespace Dalronia.Publisher.Configuration {
  public class FoInput : ConfigSection {
    private readonly PageSettings page;
		private readonly FontSettings fonts;
    private readonly FormattingContext formatting;

    /// <summary>
    /// The arguments are the stored key, the slot number and the default, here 10 in Absolute2
    /// units; Minimum and Maximum bound the value to 0–100.
    /// </summary>
    private static readonly MeasureProperty borderThick = new MeasureProperty("border-thick", 0, new Inflate.NumberAttribute(10.0, Inflate.AttributeKind.Absolute2))
    {
      DisplayName = "Border (Thick)",
      Description = "Thick border width.",
      Category = "Default Values",
      Minimum = 0.0,
      Maximum = 100.0
    };

    /// <summary>
    /// Same range as the thick border, with a default of 5.
    /// </summary>
    private static readonly MeasureProperty borderMedium = new MeasureProperty("border-medium", 1, new Inflate.NumberAttribute(5.0, Inflate.AttributeKind.Absolute2))
    {
      DisplayName = "Border (Medium)",
      Description = "Medium border width.",
      Category = "Default Values",
      Minimum = 0.0,
      Maximum = 100.0
    };

    /// <summary>
    /// Default 1, the thinnest of the three border presets.
    /// </summary>
    private static readonly MeasureProperty borderThin = new MeasureProperty("border-thin", 2, new Inflate.NumberAttribute(1, Inflate.AttributeKind.Absolute2))
    {
      DisplayName = "Border (Thin)",
      Description = "Thin border width.",
      Category = "Default Values",
      Minimum = 0.0,
      Maximum = 100.0
    };

    /// <summary>
    /// Allows a much wider range than the border presets, up to 10000, with a default of 10.
    /// </summary>
    private static readonly MeasureProperty marginAuto = new MeasureProperty("margin-auto", 3, new Inflate.NumberAttribute(10.0, Inflate.AttributeKind.Absolute2))
    {
      DisplayName = "Margin Auto",
      Description = "Auto margin width.",
      Category = "Default Values",
      Minimum = 0.0,
      Maximum = 10000.0
    };

    /// <summary>
    /// A plain coefficient rather than a measure, so it uses Min and Max instead of Minimum and
    /// Maximum and is read without a cast; the default is 1.0, within 0.8–1.5.
    /// </summary>
    private static readonly DoubleProperty lineHeight = new DoubleProperty("line-height", 4, 1.0)
    {
      DisplayName = "Normal Line Height",
      Description = "Normal line-height coefficient.",
      Category = "Default Values",
      Min = 0.8,
      Max = 1.5
    };

    /// <summary>
    /// Boolean settings take only a key, a slot and a default, and each boolean setting in this
    /// class defaults to false.
    /// </summary>
    private static readonly BooleanProperty extendedDimensions = new BooleanProperty("extended-dimensions", 5, false)
    {
      DisplayName = "Extended Dimensions",
      Description = "Allows using dimension attributes like width or height on <fo:block../>.",
      Category = "Default Values"
    };

    /// <summary>
    /// StandardValuesExclusive limits the value to the listed choices none, before or after; the
    /// default is none.
    /// </summary>
    private static readonly StringProperty lineSpace = new StringProperty("line-space", 6, "none")
    {
      DisplayName = "Line Space",
      Description = "Allows to use both half-leadings before or after line content.",
      Category = "Default Values",
      StandardValues = new [] {
        "none",
        "before",
        "after"
      },
      StandardValuesExclusive = true
    };

    private static readonly BooleanProperty lineSpaceNegative = new BooleanProperty("line-space-negative", 7, false)
    {
      DisplayName = "Allow Negative Line Space",
      Description = "Allows to use negative line leadings.",
      Category = "Default Values"
    };

    private static readonly BooleanProperty alignRlContainers = new BooleanProperty("align-rl-containers", 9, false)
    {
      DisplayName = "Align RL Containers",
      Description = "Allows to align containers with block-direction='r-l' to right.",
      Category = "Default Values"
    };

    private static readonly BooleanProperty adjustStdType1 = new BooleanProperty("adjust-std-type1", 10, false)
    {
      DisplayName = "Adjust PDF Standard Type1 Fonts",
      Description = "Adjust vertical metrics in PDF Type1 standard fonts with system fonts.",
      Category = "Default Values"
    };

    /// <summary>
    /// An exclusive choice among none, altitude, depth and both, with a default of none.
    /// </summary>
    private static readonly StringProperty lineGap = new StringProperty("line-gap", 11, "none")
    {
      DisplayName = "Use Line Gap",
      Description = "Adds font's line gap to it's ascent.",
      Category = "Default Values",
      StandardValues = new [] {
          "none",
          "altitude",
          "depth",
          "both"
        },
      StandardValuesExclusive = true
    };

    private static readonly BooleanProperty fitText = new BooleanProperty("fit-text", 12, false)
    {
      DisplayName = "Fit Text",
      Description = "Causes text overflows scaling to fit available space.",
      Category = "Default Values"
    };

    /// <summary>
    /// The default is the empty string, and unlike lineSpace and lineGap no StandardValues are set.
    /// </summary>
    private static readonly StringProperty cantBreakBefore = new StringProperty("cant-break-before", 13, "")
    {
      DisplayName = "Unicode Can't Break Before",
      Description = "",
      Category = "Default Values"
    };

    private static readonly StringProperty cantBreakAfter = new StringProperty("cant-break-after", 14, "")
    {
      DisplayName = "Unicode Can't Break After",
      Description = "",
      Category = "Default Values"
    };

    /// <summary>
    /// Entries are in declaration order except the last two. The marker comments give each
    /// descriptor's slot number, which is not its array index: alignRlContainers, slot 9, sits at
    /// index 7.
    /// </summary>
    private static readonly ConfigProperty[] properties =
      new ConfigProperty[] {
        /*0*/  borderThick,
        /*1*/  borderMedium,
        /*2*/  borderThin,
        /*3*/  marginAuto,
        /*4*/  lineHeight,
        /*5*/  extendedDimensions,
        /*6*/  lineSpace,
        /*9*/  alignRlContainers,
        /*10*/ adjustStdType1,
        /*11*/ lineGap,
        /*12*/ fitText,
        /*14*/ cantBreakAfter,
        /*13*/ cantBreakBefore
    };

    /// <summary>
    /// Measure settings go through ReadNumber and WriteNumber with this section as the store, and
    /// the read result is cast to double.
    /// </summary>
    public double BorderThick
    {
      get { return (double)borderThick.ReadNumber(this); }
      set { borderThick.WriteNumber(this, value); }
    }

    public double BorderMedium
    {
      get { return (double)borderMedium.ReadNumber(this); }
      set { borderMedium.WriteNumber(this, value); }
    }

    public double BorderThin
    {
      get { return (double)borderThin.ReadNumber(this); }
      set { borderThin.WriteNumber(this, value); }
    }

    public double MarginAuto
    {
      get { return (double)marginAuto.ReadNumber(this); }
      set { marginAuto.WriteNumber(this, value); }
    }

    /// <summary>
    /// Typed settings use GetValue and SetValue, whose results need no cast here.
    /// </summary>
    public double LineHeight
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

    public bool LineSpaceNegative
    {
      get { return lineSpaceNegative.GetValue(this); }
      set { lineSpaceNegative.SetValue(this, value); }
    }

    public bool AlignRlContainers
    {
      get { return alignRlContainers.GetValue(this); }
      set { alignRlContainers.SetValue(this, value); }
    }

    public bool AdjustStdType1
    {
      get { return adjustStdType1.GetValue(this); }
      set { adjustStdType1.SetValue(this, value); }
    }

    public string LineGap
    {
      get { return lineGap.GetValue(this); }
      set { lineGap.SetValue(this, value); }
    }

    public bool FitText
    {
      get { return fitText.GetValue(this); }
      set { fitText.SetValue(this, value); }
    }

    public string CantBreakBefore
    {
      get { return cantBreakBefore.GetValue(this); }
      set { cantBreakBefore.SetValue(this, value); }
    }

    public string CantBreakAfter
    {
      get { return cantBreakAfter.GetValue(this); }
      set { cantBreakAfter.SetValue(this, value); }
    }

    /// <summary>
    /// This is the same array as SerializedProperties, so every listed setting is also serialized.
    /// </summary>
    protected override ConfigProperty[] AllProperties
    {
      get { return properties; }
    }

    protected override ConfigProperty[] SerializedProperties
    {
      get { return properties; }
    }

		/// <summary>
		/// Creates a section with no parent; the three dependencies are stored exactly as given.
		/// </summary>
		public FoInput(PageSettings page, FontSettings fonts, FormattingContext formatting) : base("fo-input")
    {
      this.page = page;
			this.fonts = fonts;
      this.formatting = formatting;
    }

		/// <summary>
		/// Same as the first constructor, but also passes parent to the base section.
		/// </summary>
		public FoInput(PageSettings page, FontSettings fonts, FormattingContext formatting, ConfigSection parent) : base("fo-input", parent)
    {
      this.page = page;
			this.fonts = fonts;
      this.formatting = formatting;
    }

    public PageSettings Page
    {
			get { return page; }
    }

		/// <summary>
		/// Returns the FontSettings passed to the constructor, whatever the property name suggests.
		/// </summary>
		public FontSettings OwnerInput
		{
			get { return fonts; }
		}

    public FormattingContext Formatting
    {
      get { return formatting; }
    }
  }
}
