/*
 * Holds an FO formatter's settings (block and inline border widths and auto margins, a normal
 * line-height coefficient, hyphenation defaults and a debug file path) and moves them to and from
 * the "fo" section of a ConfigElement. Load pushes each configured string through the public
 * setters, so their range checks apply, and swallows any parse or range failure so the prior value
 * stays. Save writes every group back, pairing each length with the unit Load captured. Attributes
 * shape how properties appear in a property browser, empty string properties act as expandable
 * group headers, and two nested editors store picked paths relative to the startup folder.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Dalronia.Core;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Fonts;
using Ug = Dalronia.Core.DynamicTypeDescriptor;

namespace Dalronia.Xml.FO.Formatting
{
    /// <summary>
    /// A ConfigNode whose own settings live in private fields with in-code defaults, so a fresh
    /// instance is usable before Load runs and keeps those defaults for any key the configuration
    /// omits.
    /// </summary>
    internal class FoOptions : ConfigNode
    {
        /// <summary>
        /// Set only by the constructors and never replaced afterwards; GetChild and the Page
        /// property return this same reference.
        /// </summary>
        private PageSetup page;
        /// <summary>
        /// Set only by the constructors; reached through GetChild("font") and the Fonts property.
        /// </summary>
        private FontConfig fonts;
        /// <summary>
        /// Has no initializer, so it stays null until Load or the DebugInfoPath setter assigns it,
        /// and Save then writes that null as the property value.
        /// </summary>
        private string debugPath;
        /// <summary>
        /// Each width or margin below is paired with a unit string; the number is kept in that unit
        /// as read, not converted, and Save writes both back together.
        /// </summary>
        private double blockBorderThickWidth = 10.0;
        private string blockBorderThickUnit = "pt";
        private double blockBorderMediumWidth = 5.0;
        private string blockBorderMediumUnit = "pt";
        private double blockBorderThinWidth = 1.0;
        private string blockBorderThinUnit = "pt";
        /// <summary>
        /// The auto margins follow the same number-plus-unit pairing as the border widths and
        /// default to 10 pt for both block and inline content.
        /// </summary>
        private double autoMarginBlock = 10.0;
        private string autoMarginBlockUnit = "pt";
        private double inlineBorderThickWidth = 10.0;
        private string inlineBorderThickUnit = "pt";
        private double inlineBorderMediumWidth = 5.0;
        private string inlineBorderMediumUnit = "pt";
        private double inlineBorderThinWidth = 1.0;
        private string inlineBorderThinUnit = "pt";
        private double autoMarginInline = 10.0;
        private string autoMarginInlineUnit = "pt";
        /// <summary>
        /// Language and country default to "en" and "US" and are replaced only by non-empty
        /// hyphenation values in the configuration or by the setters.
        /// </summary>
        private string defaultLanguage = "en";
        private string defaultCountry = "US";
        /// <summary>
        /// In C# source "\\" is one backslash, so the stored default is \Resources\ with a trailing
        /// separator, the same shape FolderPathEditor produces.
        /// </summary>
        private string patternPath = "\\Resources\\";
        private bool hyphenateWordsWithDelimeters = true;
        /// <summary>
        /// A coefficient rather than a length, so it has no unit field; the NormalLineHeight setter
        /// keeps it inside [0.8, 1.5], and the default 1.0 lies within that range.
        /// </summary>
        private double normalLineHeight = 1.0;

        /// <summary>
        /// Registered through these attributes as the CanConvertFrom handler for the four group
        /// header properties. A string source answers true with useDefault false, which lets those
        /// headers accept text; any other source type sets useDefault true and returns false, so
        /// the normal converter decides.
        /// </summary>
        [Ug.ConverterMethod(PropertyName = "inline", ConverterRole = Ug.ConverterMember.CanConvertFrom)]
        [Ug.ConverterMethod(PropertyName = "hyphenation", ConverterRole = Ug.ConverterMember.CanConvertFrom)]
        [Ug.ConverterMethod(PropertyName = "block", ConverterRole = Ug.ConverterMember.CanConvertFrom)]
        [Ug.ConverterMethod(PropertyName = "common", ConverterRole = Ug.ConverterMember.CanConvertFrom)]
        private bool CanConvertGroupFrom(PropertyDescriptor property, ITypeDescriptorContext context, Type sourceType, out bool useDefault)
        {
            if (sourceType == typeof(string))
            {
                useDefault = false;
                return true;
            }

            useDefault = true;
            return false;
        }

        /// <summary>
        /// Resolves child configuration nodes by name: "page" and "font" give the objects passed to
        /// the constructor, "fo" gives this instance, and any other name, including a differently
        /// cased one, gives null because the switch compares exactly.
        /// </summary>
        public override ConfigNode GetChild(string name)
        {
            switch (name)
            {
                case "page":
                    return page;
                case "font":
                    return fonts;
                case "fo":
                    return this;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads only what is present: each group and each key is optional, and anything missing or
        /// empty leaves the current field value untouched, so Load can layer a partial
        /// configuration over defaults or over earlier values.
        /// </summary>
        protected override void Load(ConfigElement element)
        {
            ConfigElement fo = element.GetSection("fo", false);
            // With no "fo" section nothing is read at all, and every setting keeps its default or
            // previously loaded value.
            if (fo == null)
                return;

            string text;
            ConfigElement group = fo.GetPropertyGroup("common", false);
            // The false argument goes with this null check: a missing group is skipped rather than
            // treated as an error.
            if (group != null)
            {
                text = group["normal-line-height"];
                if (!string.IsNullOrEmpty(text))
                {
                    // Both a parse failure and a value outside [0.8, 1.5] land in the empty catch.
                    // A value that parses to 2.0 makes the setter throw, and normalLineHeight
                    // stays at its earlier value, 1.0 by default.
                    try { NormalLineHeight = UnitConverter.ParseDouble(text); } catch { }
                }
            }

            group = fo.GetPropertyGroup("block", false);
            if (group != null)
            {
                text = group["thick"];
                if (!string.IsNullOrEmpty(text))
                {
                    // The out argument writes the unit field directly instead of going through the
                    // hidden unit property; the width then goes through the public setter, whose
                    // non-negative check can throw into the empty catch.
                    try { BlockBorderThick = UnitConverter.ParseLength(text, out blockBorderThickUnit); } catch { }
                }
                text = group["medium"];
                if (!string.IsNullOrEmpty(text))
                {
                    try { BlockBorderMedium = UnitConverter.ParseLength(text, out blockBorderMediumUnit); } catch { }
                }
                text = group["thin"];
                if (!string.IsNullOrEmpty(text))
                {
                    try { BlockBorderThin = UnitConverter.ParseLength(text, out blockBorderThinUnit); } catch { }
                }
                text = group["margin"];
                if (!string.IsNullOrEmpty(text))
                {
                    // The "margin" key maps to the auto margin, not to a border width, and is
                    // parsed the same way as the three border keys above.
                    try { BlockMarginAuto = UnitConverter.ParseLength(text, out autoMarginBlockUnit); } catch { }
                }
            }

            group = fo.GetPropertyGroup("inline", false);
            if (group != null)
            {
                text = group["thick"];
                if (!string.IsNullOrEmpty(text))
                {
                    // The inline group mirrors the block group key for key ("thick", "medium",
                    // "thin", "margin") but fills the separate inline fields.
                    try { InlineBorderThick = UnitConverter.ParseLength(text, out inlineBorderThickUnit); } catch { }
                }
                text = group["medium"];
                if (!string.IsNullOrEmpty(text))
                {
                    try { InlineBorderMedium = UnitConverter.ParseLength(text, out inlineBorderMediumUnit); } catch { }
                }
                text = group["thin"];
                if (!string.IsNullOrEmpty(text))
                {
                    try { InlineBorderThin = UnitConverter.ParseLength(text, out inlineBorderThinUnit); } catch { }
                }
                text = group["margin"];
                if (!string.IsNullOrEmpty(text))
                {
                    try { InlineMarginAuto = UnitConverter.ParseLength(text, out autoMarginInlineUnit); } catch { }
                }
            }

            group = fo.GetPropertyGroup("hyphenation", false);
            if (group != null)
            {
                text = group["country"];
                if (!string.IsNullOrEmpty(text))
                {
                    // Country, language and path strings are copied as they are, with no parsing
                    // or validation beyond the non-empty check above.
                    try { DefaultCountry = text; } catch { }
                }
                text = group["language"];
                if (!string.IsNullOrEmpty(text))
                {
                    try { DefaultLanguage = text; } catch { }
                }
                text = group["path"];
                if (!string.IsNullOrEmpty(text))
                {
                    try { ResourcesPath = text; } catch { }
                }
                text = group["delimeters"];
                if (!string.IsNullOrEmpty(text))
                {
                    // Parse2 turns the text into the boolean; if it throws, the flag keeps its
                    // current value, true by default.
                    try { HyphenateWordsWithDelimeters = UnitConverter.Parse2(text); } catch { }
                }
            }

            // Unlike the other groups this one is fetched with GetOrAddPropertyGroup, and its
            // "path" value is assigned without the empty-string filter, so whatever the indexer
            // returns for a missing key replaces debugPath.
            group = fo.GetOrAddPropertyGroup("debug");
            if (group != null)
            {
                try { DebugInfoPath = group["path"]; } catch { }
            }
        }

        /// <summary>
        /// Writes every setting unconditionally, using get-or-add calls so the section, groups and
        /// properties are created when absent and overwritten when present; the output therefore
        /// carries all keys that Load reads.
        /// </summary>
        protected override void Save(ConfigElement element)
        {
            ConfigElement fo = element.GetOrAddSection("fo");

            ConfigElement common = fo.GetOrAddPropertyGroup("common");
            // The line-height coefficient has no unit, so it is written with the numeric argument
            // 2 instead of a unit string.
            common.GetOrAddProperty("normal-line-height").Value = UnitConverter.ToString(normalLineHeight, 2);

            ConfigElement block = fo.GetOrAddPropertyGroup("block");
            // Each length is written together with its stored unit, so a width read as "3mm" goes
            // back out in millimetres instead of being converted to points.
            block.GetOrAddProperty("thick").Value = UnitConverter.ToString(blockBorderThickWidth, blockBorderThickUnit);
            block.GetOrAddProperty("medium").Value = UnitConverter.ToString(blockBorderMediumWidth, blockBorderMediumUnit);
            block.GetOrAddProperty("thin").Value = UnitConverter.ToString(blockBorderThinWidth, blockBorderThinUnit);
            block.GetOrAddProperty("margin").Value = UnitConverter.ToString(autoMarginBlock, autoMarginBlockUnit);

            ConfigElement inline = fo.GetOrAddPropertyGroup("inline");
            inline.GetOrAddProperty("thick").Value = UnitConverter.ToString(inlineBorderThickWidth, inlineBorderThickUnit);
            inline.GetOrAddProperty("medium").Value = UnitConverter.ToString(inlineBorderMediumWidth, inlineBorderMediumUnit);
            inline.GetOrAddProperty("thin").Value = UnitConverter.ToString(inlineBorderThinWidth, inlineBorderThinUnit);
            inline.GetOrAddProperty("margin").Value = UnitConverter.ToString(autoMarginInline, autoMarginInlineUnit);

            ConfigElement hyphenation = fo.GetOrAddPropertyGroup("hyphenation");
            hyphenation.GetOrAddProperty("country").Value = defaultCountry;
            hyphenation.GetOrAddProperty("language").Value = defaultLanguage;
            hyphenation.GetOrAddProperty("path").Value = patternPath;
            // Written through UnitConverter.ToString so that Load can read it back through
            // UnitConverter.Parse2.
            hyphenation.GetOrAddProperty("delimeters").Value = UnitConverter.ToString(hyphenateWordsWithDelimeters);

            // debugPath may still be null here if neither Load nor the setter assigned it.
            fo.GetOrAddPropertyGroup("debug").GetOrAddProperty("path").Value = debugPath;
        }

        /// <summary>
        /// Hidden from the property browser and read-only; it exposes the constructor's PageSetup
        /// so callers can reach page settings through this object.
        /// </summary>
        [Browsable(false)]
        public PageSetup Page
        {
            get
            {
                return page;
            }
        }

        /// <summary>
        /// Hidden from the browser like Page; returns the FontConfig that GetChild also returns for
        /// "font".
        /// </summary>
        [Browsable(false)]
        public FontConfig Fonts
        {
            get
            {
                return fonts;
            }
        }

        /// <summary>
        /// Holds no data: the getter always returns an empty string and the setter discards its
        /// input. Its key "common" marks an expandable header, which the Group = "common" setting
        /// on NormalLineHeight refers to, and CanConvertGroupFrom lets it accept string input.
        /// </summary>
        [DescriptionAttribute("Set of general fo options.")]
        [Ug.DisplayName("Common Options")]
        [Ug.ConfigKey(Key = "common", Expandable = true)]
        [CategoryAttribute("FO Options")]
        private string CommonOptions
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Bounded coefficient for normal line height; setting it outside the range throws, and
        /// Load turns that into a silent no-op.
        /// </summary>
        [CategoryAttribute("FO Options")]
        [DescriptionAttribute("Normal line-height coefficient.")]
        [Ug.ConfigKey(Key = "common.line-height", Group = "common", Type = Ug.PropertyKind.Length)]
        [Ug.DisplayName("Normal Line Height")]
        public double NormalLineHeight
        {
            get
            {
                return normalLineHeight;
            }
            set
            {
                // The bounds are inclusive: 0.8 and 1.5 are accepted, while 0.79 or 1.6 throw
                // ArgumentException and the old value is kept.
                if (value >= 0.8 && value <= 1.5) { normalLineHeight = value; } else
                    throw new ArgumentException("Valid range of values is [0.8;1.5]");
            }
        }

        [DescriptionAttribute("Set of inline fo options.")]
        [CategoryAttribute("FO Options")]
        [Ug.DisplayName("Inline Options")]
        [Ug.ConfigKey(Key = "inline", Expandable = true)]
        private string InlineOptions
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// The Units attributes list conversion factors with pt at 1.0, so each factor reads as
        /// points per unit: in is 72.0, and cm is 28.3464…, which is 72 / 2.54. UnitsProperty
        /// points at the hidden property whose ConfigKey is "inline.thin.units", which holds the
        /// unit the number is expressed in.
        /// </summary>
        [Ug.UnitsProperty("inline.thin.units")]
        [Ug.Units("pt", 1.0)]
        [Ug.Units("mm", 2.834645669291339)]
        [Ug.Units("cm", 28.346456692913385)]
        [Ug.Units("in", 72.0)]
        [Ug.Units("px", 0.7443)]
        [Ug.Units("pc", 12.0)]
        [Ug.ConfigKey(Key = "inline.thin", Group = "inline", Type = Ug.PropertyKind.Length)]
        [DescriptionAttribute("Inline thin border width.")]
        [CategoryAttribute("FO Options")]
        [Ug.DisplayName("Inline Border (Thin)")]
        public double InlineBorderThin
        {
            get
            {
                return inlineBorderThinWidth;
            }
            set
            {
                // Zero is accepted and negatives throw a plain Exception; the value is stored as
                // given in its current unit, with no conversion.
                if (value >= 0) { inlineBorderThinWidth = value; } else
                    throw new Exception("Inline Border (Thin) must be non-negative");
            }
        }

        /// <summary>
        /// Hidden unit companion of InlineBorderThin, linked to it by the "inline.thin.units" key;
        /// it accepts any string with no check against the unit names listed on the width property.
        /// </summary>
        [Ug.ConfigKey(Key = "inline.thin.units")]
        [Browsable(false)]
        private string InlineBorderThinUnit
        {
            get
            {
                return inlineBorderThinUnit;
            }
            set
            {
                inlineBorderThinUnit = value;
            }
        }

        /// <summary>
        /// Same unit table and validation as the thin inline border, in a different attribute
        /// order, and linked to its own "inline.medium.units" companion.
        /// </summary>
        [Ug.UnitsProperty("inline.medium.units")]
        [Ug.Units("pt", 1.0)]
        [Ug.Units("pc", 12.0)]
        [Ug.Units("cm", 28.346456692913385)]
        [Ug.Units("in", 72.0)]
        [Ug.Units("px", 0.7443)]
        [Ug.Units("mm", 2.834645669291339)]
        [Ug.ConfigKey(Key = "inline.medium", Group = "inline", Type = Ug.PropertyKind.Length)]
        [DescriptionAttribute("Inline medium border width.")]
        [CategoryAttribute("FO Options")]
        [Ug.DisplayName("Inline Border (Medium)")]
        public double InlineBorderMedium
        {
            get
            {
                return inlineBorderMediumWidth;
            }
            set
            {
                // Negative input throws and leaves the width unchanged; zero is a valid width.
                if (value >= 0) { inlineBorderMediumWidth = value; } else
                    throw new Exception("Inline Border (Medium) must be non-negative");
            }
        }

        /// <summary>
        /// Hidden companion that holds the unit for InlineBorderMedium; Load can also set the
        /// backing field directly through its out parameter.
        /// </summary>
        [Ug.ConfigKey(Key = "inline.medium.units")]
        [Browsable(false)]
        private string InlineBorderMediumUnit
        {
            get
            {
                return inlineBorderMediumUnit;
            }
            set
            {
                inlineBorderMediumUnit = value;
            }
        }

        /// <summary>
        /// Same unit table as the other lengths, listed in a different attribute order, and linked
        /// to its unit companion through the "inline.thick.units" key.
        /// </summary>
        [Ug.Units("in", 72.0)]
        [Ug.Units("px", 0.7443)]
        [Ug.ConfigKey(Key = "inline.thick", Group = "inline", Type = Ug.PropertyKind.Length)]
        [Ug.UnitsProperty("inline.thick.units")]
        [Ug.DisplayName("Inline Border (Thick)")]
        [DescriptionAttribute("Inline thick border width.")]
        [CategoryAttribute("FO Options")]
        [Ug.Units("pc", 12.0)]
        [Ug.Units("mm", 2.834645669291339)]
        [Ug.Units("pt", 1.0)]
        [Ug.Units("cm", 28.346456692913385)]
        public double InlineBorderThick
        {
            get
            {
                return inlineBorderThickWidth;
            }
            set
            {
                // Rejects only negatives; there is no upper bound, so a thick border may be set
                // smaller than the medium or thin one.
                if (value >= 0) { inlineBorderThickWidth = value; } else
                    throw new Exception("Inline Border (Thick) must be non-negative");
            }
        }

        /// <summary>
        /// Hidden unit companion for InlineBorderThick, found through the UnitsProperty key
        /// "inline.thick.units".
        /// </summary>
        [Browsable(false)]
        [Ug.ConfigKey(Key = "inline.thick.units")]
        private string InlineBorderThickUnit
        {
            get
            {
                return inlineBorderThickUnit;
            }
            set
            {
                inlineBorderThickUnit = value;
            }
        }

        /// <summary>
        /// The auto margin for inline content, with the same unit table and non-negative check as
        /// the inline borders.
        /// </summary>
        [CategoryAttribute("FO Options")]
        [Ug.UnitsProperty("inline.margin.units")]
        [Ug.Units("pt", 1.0)]
        [Ug.Units("mm", 2.834645669291339)]
        [Ug.Units("cm", 28.346456692913385)]
        [Ug.Units("in", 72.0)]
        [Ug.Units("px", 0.7443)]
        [Ug.Units("pc", 12.0)]
        [Ug.ConfigKey(Key = "inline.margin", Group = "inline", Type = Ug.PropertyKind.Length)]
        [Ug.DisplayName("Inline Margin Auto")]
        [DescriptionAttribute("Inline auto margin width.")]
        public double InlineMarginAuto
        {
            get
            {
                return autoMarginInline;
            }
            set
            {
                // Negatives throw; Load swallows the exception, so a negative configured margin
                // keeps the earlier margin.
                if (value >= 0) { autoMarginInline = value; } else
                    throw new Exception("Inline Auto Margin must be non-negative");
            }
        }

        /// <summary>
        /// Hidden unit companion for InlineMarginAuto, linked by "inline.margin.units".
        /// </summary>
        [Browsable(false)]
        [Ug.ConfigKey(Key = "inline.margin.units")]
        private string InlineMarginAutoUnit
        {
            get
            {
                return autoMarginInlineUnit;
            }
            set
            {
                autoMarginInlineUnit = value;
            }
        }

        /// <summary>
        /// A data-free header like CommonOptions: the getter returns an empty string, the setter
        /// ignores input, and the key "block" groups the block border and margin properties.
        /// </summary>
        [Ug.ConfigKey(Key = "block", Expandable = true)]
        [DescriptionAttribute("Set of block fo options.")]
        [Ug.DisplayName("Block Options")]
        [CategoryAttribute("FO Options")]
        private string BlockOptions
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Same points-per-unit table as the inline lengths; UnitsProperty links it to the hidden
        /// "block.thin.units" companion.
        /// </summary>
        [Ug.Units("mm", 2.834645669291339)]
        [DescriptionAttribute("Block thin border width.")]
        [Ug.Units("pt", 1.0)]
        [Ug.Units("cm", 28.346456692913385)]
        [Ug.Units("in", 72.0)]
        [Ug.Units("px", 0.7443)]
        [Ug.Units("pc", 12.0)]
        [Ug.UnitsProperty("block.thin.units")]
        [Ug.DisplayName("Block Border (Thin)")]
        [CategoryAttribute("FO Options")]
        [Ug.ConfigKey(Key = "block.thin", Group = "block", Type = Ug.PropertyKind.Length)]
        public double BlockBorderThin
        {
            get
            {
                return blockBorderThinWidth;
            }
            set
            {
                // Zero or more is stored as given; a negative throws and is swallowed when it
                // comes from Load.
                if (value >= 0) { blockBorderThinWidth = value; } else
                    throw new Exception("Block Border (Thin) must be non-negative");
            }
        }

        /// <summary>
        /// Hidden unit companion for BlockBorderThin; it stores any string without checking it.
        /// </summary>
        [Ug.ConfigKey(Key = "block.thin.units")]
        [Browsable(false)]
        private string BlockBorderThinUnit
        {
            get
            {
                return blockBorderThinUnit;
            }
            set
            {
                blockBorderThinUnit = value;
            }
        }

        /// <summary>
        /// Medium block border, validated and unit-linked like the other lengths, through
        /// "block.medium.units".
        /// </summary>
        [Ug.Units("pt", 1.0)]
        [Ug.Units("mm", 2.834645669291339)]
        [Ug.Units("cm", 28.346456692913385)]
        [Ug.Units("in", 72.0)]
        [DescriptionAttribute("Block medium border width.")]
        [Ug.Units("px", 0.7443)]
        [Ug.Units("pc", 12.0)]
        [Ug.UnitsProperty("block.medium.units")]
        [Ug.DisplayName("Block Border (Medium)")]
        [CategoryAttribute("FO Options")]
        [Ug.ConfigKey(Key = "block.medium", Group = "block", Type = Ug.PropertyKind.Length)]
        public double BlockBorderMedium
        {
            get
            {
                return blockBorderMediumWidth;
            }
            set
            {
                // Negatives throw and leave blockBorderMediumWidth unchanged.
                if (value >= 0) { blockBorderMediumWidth = value; } else
                    throw new Exception("Block Border (Medium) must be non-negative");
            }
        }

        /// <summary>
        /// Hidden unit companion for BlockBorderMedium.
        /// </summary>
        [Browsable(false)]
        [Ug.ConfigKey(Key = "block.medium.units")]
        private string BlockBorderMediumUnit
        {
            get
            {
                return blockBorderMediumUnit;
            }
            set
            {
                blockBorderMediumUnit = value;
            }
        }

        /// <summary>
        /// Thick block border; defaults to 10 pt and is linked to "block.thick.units".
        /// </summary>
        [Ug.Units("pc", 12.0)]
        [DescriptionAttribute("Block thick border width.")]
        [Ug.Units("in", 72.0)]
        [Ug.Units("pt", 1.0)]
        [Ug.Units("mm", 2.834645669291339)]
        [Ug.Units("cm", 28.346456692913385)]
        [Ug.Units("px", 0.7443)]
        [Ug.UnitsProperty("block.thick.units")]
        [Ug.DisplayName("Block Border (Thick)")]
        [Ug.ConfigKey(Key = "block.thick", Group = "block", Type = Ug.PropertyKind.Length)]
        [CategoryAttribute("FO Options")]
        public double BlockBorderThick
        {
            get
            {
                return blockBorderThickWidth;
            }
            set
            {
                // Same non-negative rule as the other widths, with no ordering enforced against
                // the medium or thin values.
                if (value >= 0) { blockBorderThickWidth = value; } else
                    throw new Exception("Block Border (Thick) must be non-negative");
            }
        }

        /// <summary>
        /// Hidden unit companion for BlockBorderThick.
        /// </summary>
        [Ug.ConfigKey(Key = "block.thick.units")]
        [Browsable(false)]
        private string BlockBorderThickUnit
        {
            get
            {
                return blockBorderThickUnit;
            }
            set
            {
                blockBorderThickUnit = value;
            }
        }

        /// <summary>
        /// Block auto margin, with the same unit table, linked to "block.margin.units".
        /// </summary>
        [Ug.Units("cm", 28.346456692913385)]
        [Ug.Units("mm", 2.834645669291339)]
        [Ug.Units("in", 72.0)]
        [Ug.Units("px", 0.7443)]
        [Ug.Units("pc", 12.0)]
        [Ug.UnitsProperty("block.margin.units")]
        [DescriptionAttribute("Block auto margin width.")]
        [Ug.Units("pt", 1.0)]
        [Ug.ConfigKey(Key = "block.margin", Group = "block", Type = Ug.PropertyKind.Length)]
        [Ug.DisplayName("Block Margin Auto")]
        [CategoryAttribute("FO Options")]
        public double BlockMarginAuto
        {
            get
            {
                return autoMarginBlock;
            }
            set
            {
                // Negatives throw and the previous margin stays.
                if (value >= 0) { autoMarginBlock = value; } else
                    throw new Exception("Block Auto Margin must be non-negative");
            }
        }

        /// <summary>
        /// Hidden unit companion for BlockMarginAuto.
        /// </summary>
        [Browsable(false)]
        [Ug.ConfigKey(Key = "block.margin.units")]
        private string BlockMarginAutoUnit
        {
            get
            {
                return autoMarginBlockUnit;
            }
            set
            {
                autoMarginBlockUnit = value;
            }
        }

        /// <summary>
        /// A data-free expandable header under which the four Group = "hyphenation" properties
        /// appear.
        /// </summary>
        [CategoryAttribute("FO Options")]
        [Ug.ConfigKey(Key = "hyphenation", Expandable = true)]
        [Ug.DisplayName("Hyphenation")]
        private string Hyphenation
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Unvalidated string, so any text including null or empty can be set here, although Load
        /// never assigns an empty value.
        /// </summary>
        [Ug.DisplayName("Default Country")]
        [Ug.ConfigKey(Key = "hyphenation.country", Group = "hyphenation")]
        [CategoryAttribute("FO Options")]
        [DescriptionAttribute("Default country")]
        public string DefaultCountry
        {
            get
            {
                return defaultCountry;
            }
            set
            {
                defaultCountry = value;
            }
        }

        /// <summary>
        /// Unvalidated string like DefaultCountry, defaulting to "en".
        /// </summary>
        [DescriptionAttribute("Default language")]
        [Ug.ConfigKey(Key = "hyphenation.language", Group = "hyphenation")]
        [CategoryAttribute("FO Options")]
        [Ug.DisplayName("Default Language")]
        public string DefaultLanguage
        {
            get
            {
                return defaultLanguage;
            }
            set
            {
                defaultLanguage = value;
            }
        }

        /// <summary>
        /// Edited through FolderPathEditor, so a path picked in the browser is stored relative to
        /// the startup folder with a trailing backslash; text typed directly is stored unchanged.
        /// </summary>
        [Editor(typeof(FoOptions.FolderPathEditor), typeof(UITypeEditor))]
        [CategoryAttribute("FO Options")]
        [Ug.ConfigKey(Key = "hyphenation.path", Group = "hyphenation")]
        [DescriptionAttribute("Path to resources")]
        [Ug.DisplayName("Path To Resources")]
        public string ResourcesPath
        {
            get
            {
                return patternPath;
            }
            set
            {
                patternPath = value;
            }
        }

        /// <summary>
        /// Boolean property, saved through UnitConverter.ToString and loaded through Parse2; it
        /// defaults to true.
        /// </summary>
        [Ug.ConfigKey(Key = "hyphenation.delimeters", Group = "hyphenation", Type = Ug.PropertyKind.Boolean)]
        [DescriptionAttribute("Specifies, if the words with delimeters will be hyphenated")]
        [Ug.DisplayName("Hyphen Words With Delimeters")]
        [CategoryAttribute("FO Options")]
        public bool HyphenateWordsWithDelimeters
        {
            get
            {
                return hyphenateWordsWithDelimeters;
            }
            set
            {
                hyphenateWordsWithDelimeters = value;
            }
        }

        /// <summary>
        /// Edited through DebugFileEditor. Its key is "debug", while Load and Save use the "path"
        /// property inside the "debug" group.
        /// </summary>
        [CategoryAttribute("FO Options")]
        [Editor(typeof(FoOptions.DebugFileEditor), typeof(UITypeEditor))]
        [Ug.ConfigKey(Key = "debug")]
        [DescriptionAttribute("Path to the debug info file")]
        [Ug.DisplayName("Debug Info")]
        public string DebugInfoPath
        {
            get
            {
                return debugPath;
            }
            set
            {
                debugPath = value;
            }
        }

        /// <summary>
        /// A modal editor, so the property browser offers a button that calls EditValue; the result
        /// replaces the property value.
        /// </summary>
        private class DebugFileEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // The using block disposes the dialog on both the OK and the cancel path.
                using (var dlg = new OpenFileDialog())
                {
                    dlg.Title = "Select file with debug information";
                    dlg.Multiselect = false;
                    dlg.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
                    // The dialog opens in the startup folder, the same folder the chosen path is
                    // made relative to below.
                    dlg.InitialDirectory = Application.StartupPath;
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        // The trailing backslash makes the base URI a folder; without it
                        // MakeRelative would resolve against the parent folder. With startup
                        // C:\App and file C:\App\debug\info.xml the result is debug/info.xml, and
                        // a file one level up gives ../info.xml.
                        var relUri = new Uri(Application.StartupPath + "\\");
                        // MakeRelative returns an escaped string, so UnescapeDataString turns
                        // sequences such as %20 back into spaces before the path is stored.
                        var isoPath = Uri.UnescapeDataString(relUri.MakeRelative(new Uri(dlg.FileName)));
                        return isoPath.Replace("/", "\\"); // return back slashes. Uri.MakeRelative replaces back slashes with forward slashes.
                    }

                    // A cancelled dialog returns the previous value.
                    return value;
                }
            }
        }
        /// <summary>
        /// A folder counterpart of DebugFileEditor. It builds the relative path the same way and
        /// appends a trailing backslash so the stored value matches the \Resources\ default shape.
        /// </summary>
        private class FolderPathEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // The dialog is created without a using block, unlike the one in DebugFileEditor.
                var dlg = new FolderBrowserDialog();
                dlg.Description = "Select file with debug information";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The base URI again ends in a separator so the picked folder is made relative
                    // to the startup folder itself.
                    var relUri = new Uri(Application.StartupPath + "\\");
                    var isoPath = Uri.UnescapeDataString(relUri.MakeRelative(new Uri(dlg.SelectedPath)));
                    // With startup C:\App and selected folder C:\App\Resources, MakeRelative
                    // yields Resources, which becomes Resources\ after the backslash is appended.
                    return isoPath.Replace("/", "\\") + "\\"; // return back slashes. Uri.MakeRelative replaces back slashes with forward slashes.
                }

                // Cancelling leaves the value unchanged.
                return value;
            }
        }

        #region Constructors
        /// <summary>
        /// Constructs a new <b>FoOptions</b> instance.
        /// </summary>
        /// <param name="page">Page.</param>
        /// <param name="fonts">Font Objects Collection.</param>
        public FoOptions(PageSetup page, FontConfig fonts)
        {
            // page and fonts are stored as given, without a null check, and all settings start
            // from the field initializers.
            this.page = page;
            this.fonts = fonts;
        }

        /// <summary>
        /// Constructs a new <b>FoOptions</b> instance.
        /// </summary>
        /// <param name="page">Page.</param>
        /// <param name="fonts">Font Objects Collection.</param>
        /// <param name="initialConfig">Initial configuration.</param>
        public FoOptions(PageSetup page, FontConfig fonts, FoOptions initialConfig)
        {
            // The field initializers still run, so settings start at their defaults, and
            // initialConfig is only handed to the inherited Parent2 member, not copied into these
            // fields.
            this.page = page;
            this.fonts = fonts;
            this.Parent2 = initialConfig;
        }
        #endregion

    }
}
