/*
 * Parses attributes whose value must be one keyword out of a fixed set, turning that keyword into
 * a small integer code. Every class follows the same pattern. Public Int32 constants name the
 * codes, and a readonly map built by AttributeFactory.CreateAttributeMap pairs each code with its
 * keyword. Parse hands that map to TryReadKeyword, inherited from CssAttributeParser (aliased here
 * as EnumAttributeBase), and a false result sends the node to ReportInvalidValue with its line
 * information and tree. The codes belong to each class alone, so one name such as None carries
 * different numbers in different classes.
 */
using System;
using Dalronia.Xml;
using Dalronia.Collections;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using IAttribute = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Codes run 0 to 2, with None in the middle at 1. In VersionChange, None is 2, so callers must
    /// compare only against this class's own constants.
    /// </summary>
    public class ArgumentDirection : EnumAttributeBase
    {
        /// <summary>
        /// These are the values callers compare a parsed result against. They are compile-time
        /// consts, so code built against them keeps the number it was compiled with.
        /// </summary>
        public const Int32 In = 0;
        public const Int32 None = 1;
        public const Int32 Out = 2;

        /// <summary>
        /// Arguments alternate between code and keyword, so each pair must stay together; moving a
        /// keyword without its code changes which code that keyword yields. The map is keyed by the
        /// keyword string, the text a document must contain. It is an instance field, so each
        /// parser object builds its own copy, and as a field initializer it exists before the base
        /// constructor runs.
        /// </summary>
        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            In, "in",
            None, "none",
            Out, "out"
        );

        /// <summary>
        /// Internal, so only code in this assembly can create the parser. Both tags pass straight
        /// to the base class and are not read again in this file.
        /// </summary>
        internal ArgumentDirection(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        /// <summary>
        /// The map passed in is this class's own, which is how one inherited TryReadKeyword accepts
        /// a different keyword set in every class.
        /// </summary>
        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // When n2F3A returns false, the node goes on to ReportInvalidValue. Every enum attribute in this
            // file follows this same two-step order.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// Same pattern with codes 0 to 2 for bevel, miter and round. Round is 2 here but 1 in
    /// LineCap2, so the constants of the two classes are not interchangeable.
    /// </summary>
    public class LineJoin2 : EnumAttributeBase
    {
        public const Int32 Bevel = 0;
        public const Int32 Miter = 1;
        public const Int32 Round = 2;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Bevel, "bevel",
            Miter, "miter",
            Round, "round"
        );

        internal LineJoin2(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    public class LineCap2 : EnumAttributeBase
    {
        public const Int32 Flat = 0;
        public const Int32 Round = 1;
        public const Int32 Square = 2;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Flat, "flat",
            Round, "round",
            Square, "square"
        );

        internal LineCap2(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// Six codes, 0 to 5, in the listed order. The keys "coneToMax" and "pyramidToMax" are stored
    /// exactly as written, with inner capitals; whether other casings match depends on the map's
    /// key comparison, not on this class.
    /// </summary>
    public class SurfaceShape : EnumAttributeBase
    {
        public const Int32 Box = 0;
        public const Int32 Cone = 1;
        public const Int32 ConeToMax = 2;
        public const Int32 Cylinder = 3;
        public const Int32 Pyramid = 4;
        public const Int32 PyramidToMax = 5;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Box, "box",
            Cone, "cone",
            ConeToMax, "coneToMax",
            Cylinder, "cylinder",
            Pyramid, "pyramid",
            PyramidToMax, "pyramidToMax"
        );

        internal SurfaceShape(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// Full is 0 and None is 1, so a zero code means the full fill, not the absence of one.
    /// </summary>
    public class BackgroundFill : EnumAttributeBase
    {
        public const Int32 Full = 0;
        public const Int32 None = 1;
        public const Int32 TextAndBackground = 2;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Full, "full",
            None, "none",
            TextAndBackground, "textAndBackground"
        );

        internal BackgroundFill(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// All is 0 and None is 1, the same numbers ClipboardFormat gives its All and None, although
    /// the third code stands for a different keyword in each class.
    /// </summary>
    public class PlaceholderVisibility : EnumAttributeBase
    {
        public const Int32 All = 0;
        public const Int32 None = 1;
        public const Int32 Placeholders = 2;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            All, "all",
            None, "none",
            Placeholders, "placeholders"
        );

        internal PlaceholderVisibility(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// Only two codes: 0 for "autoText" and 1 for "text".
    /// </summary>
    public class AutoTextMode : EnumAttributeBase
    {
        public const Int32 AutoText = 0;
        public const Int32 Text = 1;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            AutoText, "autoText",
            Text, "text"
        );

        internal AutoTextMode(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    public class ClipboardFormat : EnumAttributeBase
    {
        public const Int32 All = 0;
        public const Int32 None = 1;
        public const Int32 Rtf = 2;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            All, "all",
            None, "none",
            Rtf, "rtf"
        );

        internal ClipboardFormat(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// Unlike the other classes, the codes here run 1 to 3 with no 0. Margin is listed first but is
    /// 3, Page is 1 and Text is 2. Code that treats 0 as a default, or uses the code as an index
    /// from 0, will not line up with these values.
    /// </summary>
    public class PageRegion : EnumAttributeBase
    {
        public const Int32 Margin = 3;
        public const Int32 Page = 1;
        public const Int32 Text = 2;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Margin, "margin",
            Page, "page",
            Text, "text"
        );

        internal PageRegion(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// Several keywords are shorter than their constant names: Count reads "cnt", Position "pos",
    /// RevPosition "revPos" and Variable "var". A search for the constant name will therefore not
    /// find the attribute text. Codes 0 to 7 follow the listed order; for example, "posOdd" yields
    /// 5.
    /// </summary>
    public class CounterKind : EnumAttributeBase
    {
        public const Int32 Count = 0;
        public const Int32 Depth = 1;
        public const Int32 MaxDepth = 2;
        public const Int32 Position = 3;
        public const Int32 PosEven = 4;
        public const Int32 PosOdd = 5;
        public const Int32 RevPosition = 6;
        public const Int32 Variable = 7;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Count, "cnt",
            Depth, "depth",
            MaxDepth, "maxDepth",
            Position, "pos",
            PosEven, "posEven",
            PosOdd, "posOdd",
            RevPosition, "revPos",
            Variable, "var"
        );

        internal CounterKind(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// Reference and ReferenceError are spelled "ref" and "refError" in the document text. The
    /// other three keywords match their constant names with a lowercase first letter.
    /// </summary>
    public class AreaMeasure : EnumAttributeBase
    {
        public const Int32 Area = 0;
        public const Int32 AreaError = 1;
        public const Int32 ComputedArea = 2;
        public const Int32 Reference = 3;
        public const Int32 ReferenceError = 4;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Area, "area",
            AreaError, "areaError",
            ComputedArea, "computedArea",
            Reference, "ref",
            ReferenceError, "refError"
        );

        internal AreaMeasure(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// Here None is the last code, 2, after Major 0 and Minor 1.
    /// </summary>
    public class VersionChange : EnumAttributeBase
    {
        public const Int32 Major = 0;
        public const Int32 Minor = 1;
        public const Int32 None = 2;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Major, "major",
            Minor, "minor",
            None, "none"
        );

        internal VersionChange(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// Sibling is read from the short keyword "sib", and Tree from "tree".
    /// </summary>
    public class HierarchyScope : EnumAttributeBase
    {
        public const Int32 Sibling = 0;
        public const Int32 Tree = 1;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Sibling, "sib",
            Tree, "tree"
        );

        internal HierarchyScope(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// The keyword for OrgChart is all lowercase, "orgchart", unlike camelCase keys elsewhere in
    /// this file such as "coneToMax".
    /// </summary>
    public class SmartArtLayout : EnumAttributeBase
    {
        public const Int32 Bullseye = 0;
        public const Int32 Canvas = 1;
        public const Int32 Cycle = 2;
        public const Int32 OrgChart = 3;
        public const Int32 Radial = 4;
        public const Int32 Stacked = 5;
        public const Int32 Venn = 6;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Bullseye, "bullseye",
            Canvas, "canvas",
            Cycle, "cycle",
            OrgChart, "orgchart",
            Radial, "radial",
            Stacked, "stacked",
            Venn, "venn"
        );

        internal SmartArtLayout(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// Five codes, 0 to 4, in alphabetical order, with None at 2 between Curly and Round.
    /// </summary>
    public class BracketStyle : EnumAttributeBase
    {
        public const Int32 Angle = 0;
        public const Int32 Curly = 1;
        public const Int32 None = 2;
        public const Int32 Round = 3;
        public const Int32 Square = 4;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            Angle, "angle",
            Curly, "curly",
            None, "none",
            Round, "round",
            Square, "square"
        );

        internal BracketStyle(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }

    /// <summary>
    /// The largest set here: eighteen keywords mapped to 0 through 17. Each code is a literal
    /// passed next to its keyword, so the position of a pair in the map does not set the number;
    /// for example, "top10" yields 16 and "uniqueValues" yields 17.
    /// </summary>
    public class ConditionalFormatType : EnumAttributeBase
    {
        public const Int32 AboveAverage = 0;
        public const Int32 BeginsWith = 1;
        public const Int32 CellIs = 2;
        public const Int32 ColorScale = 3;
        public const Int32 ContainsBlanks = 4;
        public const Int32 ContainsErrors = 5;
        public const Int32 ContainsText = 6;
        public const Int32 DataBar = 7;
        public const Int32 DuplicateValues = 8;
        public const Int32 EndsWith = 9;
        public const Int32 Expression = 10;
        public const Int32 IconSet = 11;
        public const Int32 NotContainsBlanks = 12;
        public const Int32 NotContainsErrors = 13;
        public const Int32 NotContainsText = 14;
        public const Int32 TimePeriod = 15;
        public const Int32 Top10 = 16;
        public const Int32 UniqueValues = 17;

        readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
            AboveAverage, "aboveAverage",
            BeginsWith, "beginsWith",
            CellIs, "cellIs",
            ColorScale, "colorScale",
            ContainsBlanks, "containsBlanks",
            ContainsErrors, "containsErrors",
            ContainsText, "containsText",
            DataBar, "dataBar",
            DuplicateValues, "duplicateValues",
            EndsWith, "endsWith",
            Expression, "expression",
            IconSet, "iconSet",
            NotContainsBlanks, "notContainsBlanks",
            NotContainsErrors, "notContainsErrors",
            NotContainsText, "notContainsText",
            TimePeriod, "timePeriod",
            Top10, "top10",
            UniqueValues, "uniqueValues"
        );

        internal ConditionalFormatType(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
