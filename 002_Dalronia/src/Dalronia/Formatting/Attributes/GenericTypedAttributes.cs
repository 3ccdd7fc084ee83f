/*
 * Defines enumerated attribute parsers that map fixed attribute spellings to small integer codes.
 * Each class exposes its codes as int constants and builds a per-instance lookup map by passing
 * alternating code and spelling pairs to AttributeFactory.CreateAttributeMap. In Parse it hands
 * that map to the inherited ParseEnumAttribute. When that call returns false, the attribute goes
 * to ParseUnrecognizeAttribute with the same context, node, line info and tree. The constructors
 * are internal and pass both tags straight to the base parser, and no class holds state beyond its
 * map.
 */
#region Using directives

using System;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;

#endregion

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Wrap modes. The codes start at 1 and None is 5, so no spelling maps to 0. Apart from none,
    /// the codes follow the alphabetical order of the spellings.
    /// </summary>
    public class WrapTextAttribute : EnumAttributeBase {
        public const int None = 5;
        public const int Square = 1;
        public const int Through = 2;
        public const int Tight = 3;
        public const int TopAndBottom = 4;

        /// <summary>
        /// Pairs are read as code then spelling, for example 4 with "topAndBottom" yields
        /// TopAndBottom. Each code here must equal the constant of the same name above, since only
        /// the repeated literals keep the two in step.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        5, "none",
        1, "square",
        2, "through",
        3, "tight",
        4, "topAndBottom"});
        /// <summary>
        /// Internal, so only code in this assembly creates these parsers; tagNext and tagError
        /// reach the base unchanged.
        /// </summary>
        internal WrapTextAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        /// <summary>
        /// The lookup runs first, and the unrecognized-attribute path runs only when
        /// ParseEnumAttribute returns false.
        /// </summary>
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Anchor reference codes run from 1 to 3, so no spelling maps to 0.
    /// </summary>
    public class RelativeAnchorAttribute : EnumAttributeBase {
        public const int Margin = 3;
        public const int Page = 1;
        public const int Text = 2;

        /// <summary>
        /// Listed alphabetically by spelling, which is why margin comes first although it is coded
        /// 3 and page is coded 1.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        3, "margin",
        1, "page",
        2, "text"});
        internal RelativeAnchorAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Corner codes 0 to 3 are spelled as two letters: l or r first, then d or u. For example, "ru"
    /// gives RightUp (3) and "ld" gives LeftDown (0).
    /// </summary>
    public class CornerAlignmentAttribute : EnumAttributeBase {
        public const int LeftDown = 0;
        public const int LeftUp = 1;
        public const int RightDown = 2;
        public const int RightUp = 3;

        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "ld",
        1, "lu",
        2, "rd",
        3, "ru"});
        internal CornerAlignmentAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Two orientations: "landscape" gives 0 and "portrait" gives 1.
    /// </summary>
    public class OrientationAttribute2 : EnumAttributeBase {
        public const int Landscape = 0;
        public const int Portrait = 1;
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "landscape",
        1, "portrait"});
        internal OrientationAttribute2(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// The keys "Content" and "Icon" begin with capital letters, unlike most maps in this file.
    /// </summary>
    public class ObjectDisplayAttribute : EnumAttributeBase {
        public const int Content = 0;
        public const int Icon = 1;
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "Content",
        1, "Icon"});
        internal ObjectDisplayAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Same capitalized-key shape as ObjectDisplayAttribute: "Embed" gives 0 and "Link" gives 1.
    /// </summary>
    public class EmbedOrLinkAttribute : EnumAttributeBase {
        public const int Embed = 0;
        public const int Link = 1;

        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "Embed",
        1, "Link"});
        internal EmbedOrLinkAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Four send targets coded 0 to 3 in the alphabetical order of their spellings, from email
    /// through printer.
    /// </summary>
    public class SendTargetAttribute : EnumAttributeBase {
        public const int Email = 0;
        public const int Fax = 1;
        public const int NewDocument = 2;
        public const int Printer = 3;

        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "email",
        1, "fax",
        2, "newDocument",
        3, "printer"});
        internal SendTargetAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// The codes follow the alphabetical order of the spellings, so the two continuation kinds take
    /// 0 and 1, normal takes 2 and separator takes 3.
    /// </summary>
    public class FootnoteSeparatorAttribute : EnumAttributeBase {
        public const int ContinuationNotice = 0;
        public const int ContinuationSeparator = 1;
        public const int Normal = 2;
        public const int Separator = 3;

        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "continuationNotice",
        1, "continuationSeparator",
        2, "normal",
        3, "separator"});
        internal FootnoteSeparatorAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// None here is 2, the last code, while WrapTextAttribute.None is 5; each class's constants are
    /// separate values used only with that class's own map.
    /// </summary>
    public class VersionUpgradeAttribute : EnumAttributeBase {
        public const int Major = 0;
        public const int Minor = 1;
        public const int None = 2;
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "major",
        1, "minor",
        2, "none"});
        internal VersionUpgradeAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// One-letter spellings: "b" gives Bottom (0) and "t" gives Top (1).
    /// </summary>
    public class TopBottomAttribute : EnumAttributeBase {
        public const int Bottom = 0;
        public const int Top = 1;
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "b",
        1, "t"});
        internal TopBottomAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Six cell value types with short spellings. Here "b" means Boolean (0), while
    /// TopBottomAttribute maps the same "b" to Bottom, because each class looks up only its own
    /// map.
    /// </summary>
    public class CellTypeAttribute : EnumAttributeBase {
        public const int Boolean = 0;
        public const int Error = 1;
        public const int InlineString = 2;
        public const int Number = 3;
        public const int SharedString = 4;
        public const int String = 5;
        /// <summary>
        /// The keys "s" and "str" are separate entries: "s" gives SharedString (4) and "str" gives
        /// String (5).
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "b",
        1, "e",
        2, "inlineStr",
        3, "n",
        4, "s",
        5, "str"});
        internal CellTypeAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Chart grouping codes 0 to 3 in alphabetical order: clustered, percentStacked, stacked,
    /// standard.
    /// </summary>
    public class ChartGroupingAttribute2 : EnumAttributeBase {
        public const int Clustered = 0;
        public const int PercentStacked = 1;
        public const int Stacked = 2;
        public const int Standard = 3;

        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "clustered",
        1, "percentStacked",
        2, "stacked",
        3, "standard"});

        internal ChartGroupingAttribute2(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }
    }
    /// <summary>
    /// Start and end markers for grammar and spelling ranges; each End constant is one less than
    /// its matching Start.
    /// </summary>
    public class ProofErrorTypeAttribute : EnumAttributeBase {
        public const int GramEnd = 0;
        public const int GramStart = 1;
        public const int SpellEnd = 2;
        public const int SpellStart = 3;

        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "gramEnd",
        1, "gramStart",
        2, "spellEnd",
        3, "spellStart"});

        internal ProofErrorTypeAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el,
            IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }
    }
    /// <summary>
    /// Nine print choices coded 0 to 8. The handout constants are named after the number in their
    /// spelling, not their code: handouts1 to handouts4 take 0 to 3, handouts6 takes 4 and
    /// handouts9 takes 5.
    /// </summary>
    public class PrintWhatAttribute : EnumAttributeBase {
        public const int Handouts1 = 0;
        public const int Handouts2 = 1;
        public const int Handouts3 = 2;
        public const int Handouts4 = 3;
        public const int Handouts6 = 4;
        public const int Handouts9 = 5;
        public const int Notes = 6;
        public const int Outline = 7;
        public const int Slides = 8;

        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "handouts1",
        1, "handouts2",
        2, "handouts3",
        3, "handouts4",
        4, "handouts6",
        5, "handouts9",
        6, "notes",
        7, "outline",
        8, "slides"});

        internal PrintWhatAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }
    }
    /// <summary>
    /// Seven animation effects coded 0 to 6 in alphabetical order, which places none at 4.
    /// </summary>
    public class TextAnimationAttribute : EnumAttributeBase {
        public const int AntsBlack = 0;
        public const int AntsRed = 1;
        public const int BlinkBackground = 2;
        public const int Lights = 3;
        public const int None = 4;
        public const int Shimmer = 5;
        public const int Sparkle = 6;

        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "antsBlack",
        1, "antsRed",
        2, "blinkBackground",
        3, "lights",
        4, "none",
        5, "shimmer",
        6, "sparkle"});

        internal TextAnimationAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }
    }
    /// <summary>
    /// Sixteen paper and screen sizes coded 0 to 15. The spelling "35mm" begins with digits, so its
    /// constant is named Mm35.
    /// </summary>
    public class PaperSizeAttribute : EnumAttributeBase {
        public const int Mm35 = 0;
        public const int A3 = 1;
        public const int A4 = 2;
        public const int B4Iso = 3;
        public const int B4Jis = 4;
        public const int B5Iso = 5;
        public const int B5Jis = 6;
        public const int Banner = 7;
        public const int Custom = 8;
        public const int HagakiCard = 9;
        public const int Ledger = 10;
        public const int Letter = 11;
        public const int Overhead = 12;
        public const int Screen16x10 = 13;
        public const int Screen16x9 = 14;
        public const int Screen4x3 = 15;

        /// <summary>
        /// Codes follow the ordinal string order of the spellings (digits, then upper case, then
        /// lower case). That is why "35mm" is 0, the upper-case A and B sizes take 1 to 6, and
        /// screen16x10 (13) comes before screen16x9 (14).
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "35mm",
        1, "A3",
        2, "A4",
        3, "B4ISO",
        4, "B4JIS",
        5, "B5ISO",
        6, "B5JIS",
        7, "banner",
        8, "custom",
        9, "hagakiCard",
        10, "ledger",
        11, "letter",
        12, "overhead",
        13, "screen16x10",
        14, "screen16x9",
        15, "screen4x3"});

        internal PaperSizeAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }
    }
    /// <summary>
    /// Three colour modes with short spellings: "bw" gives 0, "clr" gives 1 and "gray" gives 2.
    /// </summary>
    public class ColorModeAttribute2 : EnumAttributeBase {
        public const int Bw = 0;
        public const int Clr = 1;
        public const int Gray = 2;
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "bw",
        1, "clr",
        2, "gray"});
        internal ColorModeAttribute2(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Three scale steps: "full" gives 0, "half" gives 1 and "quarter" gives 2.
    /// </summary>
    public class ScaleAttribute : EnumAttributeBase {
        public const int Full = 0;
        public const int Half = 1;
        public const int Quarter = 2;
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "full",
        1, "half",
        2, "quarter"});
        internal ScaleAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Nine label positions. The four sides use one-letter spellings and centre is "ctr", so "l"
    /// gives Left (5) and "t" gives Top (8).
    /// </summary>
    public class LabelPositionAttribute2 : EnumAttributeBase {
        public const int Bottom = 0;
        public const int BestFit = 1;
        public const int Center = 2;
        public const int InBase = 3;
        public const int InEnd = 4;
        public const int Left = 5;
        public const int OutEnd = 6;
        public const int Right = 7;
        public const int Top = 8;
        /// <summary>
        /// Ordinal order again fixes the codes: "b" (0) sorts before "bestFit" (1), and "inBase"
        /// (3) before "inEnd" (4).
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "b",
        1, "bestFit",
        2, "ctr",
        3, "inBase",
        4, "inEnd",
        5, "l",
        6, "outEnd",
        7, "r",
        8, "t"});
        internal LabelPositionAttribute2(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Eight validation kinds coded 0 to 7 in alphabetical order, which places none at 4.
    /// </summary>
    public class DataValidationTypeAttribute : EnumAttributeBase {
        public const int Custom = 0;
        public const int Date = 1;
        public const int Decimal = 2;
        public const int List = 3;
        public const int None = 4;
        public const int TextLength = 5;
        public const int Time = 6;
        public const int Whole = 7;
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "custom",
        1, "date",
        2, "decimal",
        3, "list",
        4, "none",
        5, "textLength",
        6, "time",
        7, "whole"});
        internal DataValidationTypeAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
    /// <summary>
    /// Each spelling is a width and a height joined by a comma with no space; for example,
    /// "800,600" gives Resolution800x600 (5).
    /// </summary>
    public class ScreenResolutionAttribute : EnumAttributeBase {
        public const int Resolution1024x768 = 0;
        public const int Resolution1152x862 = 1;
        public const int Resolution544x376 = 2;
        public const int Resolution640x480 = 3;
        public const int Resolution720x512 = 4;
        public const int Resolution800x600 = 5;
        /// <summary>
        /// The codes follow the string order of the spellings, not the screen size, so "1024,768"
        /// is 0 while "544,376" is 2.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> attrs =
        AttributeFactory.CreateAttributeMap(new object[] {
        0, "1024,768",
        1, "1152,862",
        2, "544,376",
        3, "640,480",
        4, "720,512",
        5, "800,600"});
        internal ScreenResolutionAttribute(Tag tagNext, Tag tagError)
            : base(tagNext, tagError){

            }
        public override void Parse(ParseContext context, IXmlNode el, IXmlLineInfo src, XmlTree tree) {
            if (!ParseEnumAttribute(context, el, attrs)) {
                ParseUnrecognizeAttribute(context, el, src, tree);
            }
        }

    }
}
