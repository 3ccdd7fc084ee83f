/*
 * Maps the keyword strings of XML formatting attributes to small integer constants, with one
 * parser class per attribute. Each class builds a string-keyed map with
 * AttributeFactory.CreateAttributeMap from alternating constant and keyword arguments. Each class
 * also overrides Parse, which tries TryReadKeyword against that map and calls ReportInvalidValue
 * when the check returns false. RepeatCount also accepts a number after its keyword check, and
 * ToggleKind tries TryReadInherit before its keywords. Constants are local to each class, so one
 * name can carry different values in different classes, such as Text being 2 in DataType and 8 in
 * MailMergeSource.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml;

using System.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using KeywordAttribute = Dalronia.Xml.IAttribute;
    /// <summary>
    /// ViewKind and every class below derive from CssAttributeParser through the EnumAttributeBase
    /// alias, and their maps hold IAttribute values through the KeywordAttribute alias.
    /// </summary>
    public class ViewKind : EnumAttributeBase
    {
        /// <summary>
        /// The constructor only forwards tag and parentTag to the base parser, and every class here
        /// has the same one. Because it is internal, only code with internal access to the assembly
        /// can create these parsers.
        /// </summary>
        internal ViewKind(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        public const int HandoutView = 0;
        public const int NotesMasterView = 1;
        public const int NotesView = 2;
        public const int OutlineView = 3;
        public const int SlideMasterView = 4;
        public const int SlideSorterView = 5;
        public const int SlideThumbnailView = 6;
        public const int SlideView = 7;

        /// <summary>
        /// The keys use short forms such as "sldView" and "sldMasterView", while the constant names
        /// spell the words out. The constants 0 to 7 follow the sort order of these keywords.
        /// </summary>
        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            HandoutView, "handoutView",
            NotesMasterView, "notesMasterView",
            NotesView, "notesView",
            OutlineView, "outlineView",
            SlideMasterView, "sldMasterView",
            SlideSorterView, "sldSorterView",
            SlideThumbnailView, "sldThumbnailView",
            SlideView, "sldView");

        /// <summary>
        /// Parse checks the node's value against values. The line info and the tree are only handed
        /// on, to ReportInvalidValue, when TryReadKeyword returns false.
        /// </summary>
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class RepeatCount : EnumAttributeBase
    {
        internal RepeatCount(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// This is the only keyword, so any other value Parse accepts has to come from
        /// TryParseNumber.
        /// </summary>
        public const int Infinite = 0;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(Infinite, "infinite");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // The keyword is tried first and TryParseNumber only when that check returns false, so
            // "infinite" never reaches number parsing. A value like "5" fails the keyword lookup
            // and can be accepted only by TryParseNumber. ReportInvalidValue runs only when both
            // checks return false.
            if (!TryReadKeyword(context, node, values) && !TryParseNumber(context, node)) ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class RotationDirection : EnumAttributeBase
    {
        internal RotationDirection(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// Counterclockwise takes 0 because its key "ccw" sorts before "cw".
        /// </summary>
        public const int Counterclockwise = 0;
        public const int Clockwise = 1;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Counterclockwise, "ccw",
            Clockwise, "cw");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class DataType : EnumAttributeBase
    {
        internal DataType(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// The constants stand for the abbreviated keys "clr", "num" and "str". A spelled-out value
        /// such as "numeric" or "text" is not a key of this map.
        /// </summary>
        public const int Clr = 0;
        public const int Numeric = 1;
        public const int Text = 2;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Clr, "clr",
            Numeric, "num",
            Text, "str");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class DurationUnit : EnumAttributeBase
    {
        internal DurationUnit(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// The unit keys are plural, so a singular such as "day" is not a key here. The numbers 0
        /// to 2 follow keyword order.
        /// </summary>
        public const int Days = 0;
        public const int Months = 1;
        public const int Years = 2;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Days, "days",
            Months, "months",
            Years, "years");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class TextDirection : EnumAttributeBase
    {
        internal TextDirection(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// Numbering starts at 1 here, so no keyword of this attribute maps to 0. A trailing V on a
        /// name matches a trailing "V" in its keyword, so "lrTb" gives 2 and "lrTbV" gives 3.
        /// </summary>
        public const int BtLr = 1;
        public const int LrTb = 2;
        public const int LrTbV = 3;
        public const int TbLrV = 4;
        public const int TbRl = 5;
        public const int TbRlV = 6;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            BtLr, "btLr",
            LrTb, "lrTb",
            LrTbV, "lrTbV",
            TbLrV, "tbLrV",
            TbRl, "tbRl",
            TbRlV, "tbRlV");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class NumberingScheme : EnumAttributeBase
    {
        internal NumberingScheme(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// There are forty-one constants, 0 to 40, and each keyword is its constant's name with a
        /// lower-case first letter. The numbers follow the keywords' sort order, so "arabic1Minus"
        /// is 6 and comes before "arabicDbPeriod" at 8, because the digit sorts before the capital.
        /// </summary>
        public const int AlphaLcParenBoth = 0;
        public const int AlphaLcParenR = 1;
        public const int AlphaLcPeriod = 2;
        public const int AlphaUcParenBoth = 3;
        public const int AlphaUcParenR = 4;
        public const int AlphaUcPeriod = 5;
        public const int Arabic1Minus = 6;
        public const int Arabic2Minus = 7;
        public const int ArabicDbPeriod = 8;
        public const int ArabicDbPlain = 9;
        public const int ArabicParenBoth = 10;
        public const int ArabicParenR = 11;
        public const int ArabicPeriod = 12;
        public const int ArabicPlain = 13;
        public const int CircleNumDbPlain = 14;
        public const int CircleNumWdBlackPlain = 15;
        public const int CircleNumWdWhitePlain = 16;
        public const int Ea1ChsPeriod = 17;
        public const int Ea1ChsPlain = 18;
        public const int Ea1ChtPeriod = 19;
        public const int Ea1ChtPlain = 20;
        public const int Ea1JpnChsDbPeriod = 21;
        public const int Ea1JpnKorPeriod = 22;
        public const int Ea1JpnKorPlain = 23;
        public const int Hebrew2Minus = 24;
        public const int HindiAlpha1Period = 25;
        public const int HindiAlphaPeriod = 26;
        public const int HindiNumParenR = 27;
        public const int HindiNumPeriod = 28;
        public const int RomanLcParenBoth = 29;
        public const int RomanLcParenR = 30;
        public const int RomanLcPeriod = 31;
        public const int RomanUcParenBoth = 32;
        public const int RomanUcParenR = 33;
        public const int RomanUcPeriod = 34;
        public const int ThaiAlphaParenBoth = 35;
        public const int ThaiAlphaParenR = 36;
        public const int ThaiAlphaPeriod = 37;
        public const int ThaiNumParenBoth = 38;
        public const int ThaiNumParenR = 39;
        public const int ThaiNumPeriod = 40;

        /// <summary>
        /// Each constant appears exactly once, so the map has 41 entries, one per number.
        /// </summary>
        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            AlphaLcParenBoth, "alphaLcParenBoth",
            AlphaLcParenR, "alphaLcParenR",
            AlphaLcPeriod, "alphaLcPeriod",
            AlphaUcParenBoth, "alphaUcParenBoth",
            AlphaUcParenR, "alphaUcParenR",
            AlphaUcPeriod, "alphaUcPeriod",
            Arabic1Minus, "arabic1Minus",
            Arabic2Minus, "arabic2Minus",
            ArabicDbPeriod, "arabicDbPeriod",
            ArabicDbPlain, "arabicDbPlain",
            ArabicParenBoth, "arabicParenBoth",
            ArabicParenR, "arabicParenR",
            ArabicPeriod, "arabicPeriod",
            ArabicPlain, "arabicPlain",
            CircleNumDbPlain, "circleNumDbPlain",
            CircleNumWdBlackPlain, "circleNumWdBlackPlain",
            CircleNumWdWhitePlain, "circleNumWdWhitePlain",
            Ea1ChsPeriod, "ea1ChsPeriod",
            Ea1ChsPlain, "ea1ChsPlain",
            Ea1ChtPeriod, "ea1ChtPeriod",
            Ea1ChtPlain, "ea1ChtPlain",
            Ea1JpnChsDbPeriod, "ea1JpnChsDbPeriod",
            Ea1JpnKorPeriod, "ea1JpnKorPeriod",
            Ea1JpnKorPlain, "ea1JpnKorPlain",
            Hebrew2Minus, "hebrew2Minus",
            HindiAlpha1Period, "hindiAlpha1Period",
            HindiAlphaPeriod, "hindiAlphaPeriod",
            HindiNumParenR, "hindiNumParenR",
            HindiNumPeriod, "hindiNumPeriod",
            RomanLcParenBoth, "romanLcParenBoth",
            RomanLcParenR, "romanLcParenR",
            RomanLcPeriod, "romanLcPeriod",
            RomanUcParenBoth, "romanUcParenBoth",
            RomanUcParenR, "romanUcParenR",
            RomanUcPeriod, "romanUcPeriod",
            ThaiAlphaParenBoth, "thaiAlphaParenBoth",
            ThaiAlphaParenR, "thaiAlphaParenR",
            ThaiAlphaPeriod, "thaiAlphaPeriod",
            ThaiNumParenBoth, "thaiNumParenBoth",
            ThaiNumParenR, "thaiNumParenR",
            ThaiNumPeriod, "thaiNumPeriod");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class ScreenSize : EnumAttributeBase
    {
        internal ScreenSize(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// The numbers follow the string order of the keywords, not pixel size. "544x376" sorts
        /// after "1920x1200" because '5' comes after '1', so Resolution544x376 is 7 and not 0.
        /// </summary>
        public const int Resolution1024x768 = 0;
        public const int Resolution1152x882 = 1;
        public const int Resolution1152x900 = 2;
        public const int Resolution1280x1024 = 3;
        public const int Resolution1600x1200 = 4;
        public const int Resolution1800x1440 = 5;
        public const int Resolution1920x1200 = 6;
        public const int Resolution544x376 = 7;
        public const int Resolution640x480 = 8;
        public const int Resolution720x512 = 9;
        public const int Resolution800x600 = 10;

        /// <summary>
        /// Keys are literal width-x-height strings with a lower-case x and no spaces. A value
        /// written with an upper-case X or with spaces is not a key here.
        /// </summary>
        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Resolution1024x768, "1024x768",
            Resolution1152x882, "1152x882",
            Resolution1152x900, "1152x900",
            Resolution1280x1024, "1280x1024",
            Resolution1600x1200, "1600x1200",
            Resolution1800x1440, "1800x1440",
            Resolution1920x1200, "1920x1200",
            Resolution544x376, "544x376",
            Resolution640x480, "640x480",
            Resolution720x512, "720x512",
            Resolution800x600, "800x600");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class DateStyle : EnumAttributeBase
    {
        internal DateStyle(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// Long, Medium and Short are 0 to 2 in keyword order. The Medium and Small constants in
        /// other classes of this namespace are separate members with their own values.
        /// </summary>
        public const int Long = 0;
        public const int Medium = 1;
        public const int Short = 2;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Long, "long",
            Medium, "medium",
            Short, "short");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class EffectKind : EnumAttributeBase
    {
        internal EffectKind(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// Inside EffectKind, and in any class derived from it, the unqualified names Double and
        /// Single refer to these constants and hide System.Double and System.Single. Those types
        /// must then be written as double, float or with the System prefix.
        /// </summary>
        public const int Double = 0;
        public const int Emboss = 1;
        public const int Perspective = 2;
        public const int Single = 3;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Double, "double",
            Emboss, "emboss",
            Perspective, "perspective",
            Single, "single");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class FootnoteNumbering : EnumAttributeBase
    {
        internal FootnoteNumbering(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// EachSect is keyed by the shortened "eachSect", while EachPage uses the full "eachPage".
        /// </summary>
        public const int Continuous = 0;
        public const int EachPage = 1;
        public const int EachSect = 2;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Continuous, "continuous",
            EachPage, "eachPage",
            EachSect, "eachSect");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class LengthRule : EnumAttributeBase
    {
        internal LengthRule(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// Exact also exists in LineSpacingRule, where it is 3, and in ToggleKind, where it is 12;
        /// Relative also exists in ToggleKind, where it is 13. A stored number must therefore be
        /// read against the class that produced it.
        /// </summary>
        public const int Exact = 0;
        public const int Relative = 1;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Exact, "exact",
            Relative, "rel");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class MarginKind : EnumAttributeBase
    {
        internal MarginKind(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// BottomMargin is 8 while the other constants run from 1 to 7, so no keyword of this
        /// attribute yields 0.
        /// </summary>
        public const int BottomMargin = 8;
        public const int InsideMargin = 1;
        public const int Line = 2;
        public const int Margin = 3;
        public const int OutsideMargin = 4;
        public const int Page = 5;
        public const int Paragraph = 6;
        public const int TopMargin = 7;

        /// <summary>
        /// List order does not set the numbers. "bottomMargin" is listed first yet maps to 8,
        /// because each key takes the constant written beside it.
        /// </summary>
        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            BottomMargin, "bottomMargin",
            InsideMargin, "insideMargin",
            Line, "line",
            Margin, "margin",
            OutsideMargin, "outsideMargin",
            Page, "page",
            Paragraph, "paragraph",
            TopMargin, "topMargin");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class ShapeKind : EnumAttributeBase
    {
        internal ShapeKind(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// The lower-case names "circle", "rect" and "shape" map to 0, 1 and 2.
        /// </summary>
        public const int Circle = 0;
        public const int Rect = 1;
        public const int Shape = 2;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Circle, "circle",
            Rect, "rect",
            Shape, "shape");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class ColorMode : EnumAttributeBase
    {
        internal ColorMode(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// None is an ordinary keyword with value 4, read from "none", so an explicit "none" is
        /// distinct from 0, which is Darken.
        /// </summary>
        public const int Darken = 0;
        public const int DarkenLess = 1;
        public const int Lighten = 2;
        public const int LightenLess = 3;
        public const int None = 4;
        public const int Norm = 5;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Darken, "darken",
            DarkenLess, "darkenLess",
            Lighten, "lighten",
            LightenLess, "lightenLess",
            None, "none",
            Norm, "norm");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class PageOrder : EnumAttributeBase
    {
        internal PageOrder(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// Only these two orders exist, so any other value goes to ReportInvalidValue in Parse.
        /// </summary>
        public const int DownThenOver = 0;
        public const int OverThenDown = 1;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            DownThenOver, "downThenOver",
            OverThenDown, "overThenDown");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class StyleFlag : EnumAttributeBase
    {
        internal StyleFlag(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// G, T and V are keyed by their own lower-case letters. Mid, Small and Wide use the single
        /// letters "m", "s" and "w", which do not match their names in full.
        /// </summary>
        public const int G = 0;
        public const int Mid = 1;
        public const int Small = 2;
        public const int T = 3;
        public const int V = 4;
        public const int Wide = 5;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
           G, "g",
           Mid, "m",
           Small, "s",
           T, "t",
           V, "v",
           Wide, "w");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class MailMergeSource : EnumAttributeBase
    {
        internal MailMergeSource(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// Text is 8 in this class, unlike Text in DataType. Document1 and Document2 are separate
        /// keywords with the adjacent values 2 and 3.
        /// </summary>
        public const int AddressBook = 0;
        public const int Database = 1;
        public const int Document1 = 2;
        public const int Document2 = 3;
        public const int Email = 4;
        public const int Legacy = 5;
        public const int Master = 6;
        public const int Native = 7;
        public const int Text = 8;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            AddressBook, "addressBook",
            Database, "database",
            Document1, "document1",
            Document2, "document2",
            Email, "email",
            Legacy, "legacy",
            Master, "master",
            Native, "native",
            Text, "text");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class SizeCode : EnumAttributeBase
    {
        internal SizeCode(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// Keys are short forms: "lg" is 0, "med" is 1 and "sm" is 2.
        /// </summary>
        public const int Large = 0;
        public const int Medium = 1;
        public const int Small = 2;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
           Large, "lg",
           Medium, "med",
           Small, "sm");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class HorizontalAlignment2 : EnumAttributeBase
    {
        internal HorizontalAlignment2(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// The eight alignments take 0 to 7 in keyword order, which puts "centerContinuous" and
        /// "distributed" between "center" and "fill".
        /// </summary>
        public const int Center = 0;
        public const int CenterContinuous = 1;
        public const int Distributed = 2;
        public const int Fill = 3;
        public const int General = 4;
        public const int Justify = 5;
        public const int Left = 6;
        public const int Right = 7;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Center, "center",
            CenterContinuous, "centerContinuous",
            Distributed, "distributed",
            Fill, "fill",
            General, "general",
            Justify, "justify",
            Left, "left",
            Right, "right");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword( context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class LineSpacingRule : EnumAttributeBase
    {
        internal LineSpacingRule(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// Numbering starts at 1, so this map never produces 0. Exact is 3 here, against 0 in
        /// LengthRule.
        /// </summary>
        public const int AtLeast = 1;
        public const int Auto = 2;
        public const int Exact = 3;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            AtLeast, "atLeast",
            Auto, "auto",
            Exact, "exact");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    /// <summary>
    /// Unlike the other classes this one is internal, so only code with internal access to the
    /// assembly can name it or its constants.
    /// </summary>
    internal class ToggleKind : EnumAttributeBase
    {
        internal ToggleKind(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// Constants 0 to 13 each have exactly one keyword, while On (14) and Off (15) are reached
        /// through several spellings.
        /// </summary>
        public const int Normal = 0;
        public const int Reverse = 1;
        public const int LeftAlign = 2;
        public const int R = 3;
        public const int Hang = 4;
        public const int Standard = 5;
        public const int Init = 6;
        public const int None = 7;
        public const int One = 8;
        public const int Branch = 9;
        public const int Level = 10;
        public const int Centered = 11;
        public const int Exact = 12;
        public const int Relative = 13;
        public const int On = 14;
        public const int Off = 15;

        /// <summary>
        /// The map has 24 entries for 16 constants. "false", "off", "f", "0" and "no" all give Off
        /// (15), and "true", "t", "on", "1" and "yes" all give On (14).
        /// </summary>
        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Normal, "norm",
            Reverse, "rev",
            LeftAlign, "l",
            R, "r",
            Hang, "hang",
            Standard, "std",
            Init, "init",
            None, "none",
            One, "one",
            Branch, "branch",
            Level, "lvl",
            Centered, "ctr",
            Exact, "exact",
            Relative, "rel",
            Off, "false",
            Off, "off",
            Off, "f",
            Off, "0",
            Off, "no",
            On, "true",
            On, "t",
            On, "on",
            On, "1",
            On, "yes");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // TryReadInherit is tried before the keyword map, so an inherit value is settled
            // without a lookup. TryReadKeyword runs only when that check returns false, and
            // ReportInvalidValue only when both return false.
            if (!TryReadInherit(context, node) && !TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class SurfaceStyle : EnumAttributeBase
    {
        internal SurfaceStyle(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// BoundingCube, Solid and WireFrame take 0 to 2 in keyword order.
        /// </summary>
        public const int BoundingCube = 0;
        public const int Solid = 1;
        public const int WireFrame = 2;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            BoundingCube, "boundingCube",
            Solid, "solid",
            WireFrame, "wireFrame");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class ThemeTarget : EnumAttributeBase
    {
        internal ThemeTarget(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// The keys are "bg" and "sp". Shape is 1 here, while ShapeKind.Shape is 2.
        /// </summary>
        public const int Background = 0;
        public const int Shape = 1;

        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Background, "bg",
            Shape, "sp");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

    public class ThemeColorSlot : EnumAttributeBase
    {
        internal ThemeColorSlot(Tag tag, Tag parentTag) : base(tag, parentTag) { }

        /// <summary>
        /// There are twelve slots, numbered in keyword order: the accents are 0 to 5, the dark pair
        /// 6 and 7, the hyperlink pair 8 and 9, and the light pair 10 and 11.
        /// </summary>
        public const int Accent1 = 0;
        public const int Accent2 = 1;
        public const int Accent3 = 2;
        public const int Accent4 = 3;
        public const int Accent5 = 4;
        public const int Accent6 = 5;
        public const int Dark1 = 6;
        public const int Dark2 = 7;
        public const int FollowedHyperlink = 8;
        public const int Hyperlink = 9;
        public const int Light1 = 10;
        public const int Light2 = 11;

        /// <summary>
        /// These keys are full words, unlike the abbreviated keys of ThemeTarget or SizeCode.
        /// </summary>
        private readonly StringKeyDictionary<KeywordAttribute> values = AttributeFactory.CreateAttributeMap(
            Accent1, "accent1",
            Accent2, "accent2",
            Accent3, "accent3",
            Accent4, "accent4",
            Accent5, "accent5",
            Accent6, "accent6",
            Dark1, "dark1",
            Dark2, "dark2",
            FollowedHyperlink, "followedHyperlink",
            Hyperlink, "hyperlink",
            Light1, "light1",
            Light2, "light2");

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }
}
