using System;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	/// <summary>
	/// Possible values for attribute that controls which lines of clipped text are shown.
	/// </summary>
	public class SelectionModeAttribute2 : EnumAttributeBase
	{
		#region Constants
		/// <summary>
		/// All lines of text
		/// </summary>
		public const int All = 0;
		
		/// <summary>
		/// First line of text only
		/// </summary>
		public const int First = 1;
		
		/// <summary>
		/// Last line of text only
		/// </summary>
		public const int Last = 2;
		#endregion

		/// <summary>
		/// Pairs each constant with its markup keyword, and the numbers must match the constants
		/// above. The field is not static, so every instance builds its own map.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "all", 1, "first", 2, "last");

		internal SelectionModeAttribute2(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			// When TryParseValue fails, ReportInvalidValue gets the line info and tree so the
			// bad value can be located.
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Possible values for the type of a node in an animation timing tree.
	/// </summary>
	public class AnimationNodeTypeAttribute : EnumAttributeBase
	{
		#region Constants
		/// <summary>
		/// Numbers follow the alphabetical order of the keywords, 0 to 8.
		/// </summary>
		public const int AfterEffect = 0;
		public const int AfterGroup = 1;
		public const int ClickEffect = 2;
		public const int ClickPar = 3;
		public const int InteractiveSeq = 4;
		public const int MainSeq = 5;
		public const int TmRoot = 6;
		public const int WithEffect = 7;
		public const int WithGroup = 8;
		#endregion

		/// <summary>
		/// One pair per constant; a new node type needs an entry both here and above.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "afterEffect", 1, "afterGroup", 2, "clickEffect", 3, "clickPar", 4, "interactiveSeq", 5, "mainSeq", 6, "tmRoot", 7, "withEffect", 8, "withGroup");

		internal AnimationNodeTypeAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Possible values for the type of a style.
	/// </summary>
	public class StyleTypeAttribute : EnumAttributeBase
	{
		#region Constants
		public const int ChildStyle = 0;
		/// <summary>
		/// Normal is 1, so zero means childStyle rather than the normal style.
		/// </summary>
		public const int Normal = 1;
		#endregion

		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "childStyle", 1, "normal");

		internal StyleTypeAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Specifies how the overflow beyond the edges of the shape bound is handled.
	/// </summary>
	public class OverflowAttribute : EnumAttributeBase
	{
		#region Constants
		/// <summary>
		/// Overflow should be clipped.
		/// </summary>
		public const int Clip = 0;
		
		/// <summary>
		/// Overflow should be shown.
		/// </summary>
		public const int Overflow = 1;
		#endregion

		/// <summary>
		/// Zero is "clip"; "overflow" must be given as 1.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "clip", 1, "overflow");

		internal OverflowAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Possible values for the border mode.
	/// </summary>
	public class BorderModeAttribute : EnumAttributeBase
	{
		#region Constants
		/// <summary>
		/// "none" maps to 1, not 0; zero means all borders.
		/// </summary>
		public const int All = 0;
		public const int None = 1;
		public const int Small = 2;
		#endregion

		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "all", 1, "none", 2, "small");

		internal BorderModeAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Describes the vertical alignment of text.
	/// </summary>
	public class VerticalAlignAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Numbering starts at 1 here, and no keyword maps to 0.
		/// </summary>
		public const int Auto = 1;
		public const int Baseline = 2;
		public const int Bottom = 3;
		public const int Center = 4;
		public const int Top = 5;

		/// <summary>
		/// Uses CreateAttributeMapFromPairs, unlike the other maps; the pairs must still match the
		/// constants above.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			AttributeFactory.CreateAttributeMap(1, "auto", 2, "baseline", 3, "bottom", 4, "center", 5, "top");

		internal VerticalAlignAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Possible values for attribute controlling the region of the table to which to apply conditional formatting
	/// </summary>
	public class ConditionalFormatAttribute : EnumAttributeBase
	{
		#region Constants
		/// <summary>
		/// Listed alphabetically but numbered by table region: rows 1-2, columns 3-4, vertical
		/// bands 5-6, horizontal bands 7-8, corner cells 9-12, whole table 13. Nothing maps to 0.
		/// </summary>
		public const int Band1Horz = 7;
		public const int Band1Vert = 5;
		public const int Band2Horz = 8;
		public const int Band2Vert = 6;
		public const int FirstCol = 3;
		public const int FirstRow = 1;
		public const int LastCol = 4;
		public const int LastRow = 2;
		public const int NeCell = 9;
		public const int NwCell = 10;
		public const int SeCell = 11;
		public const int SwCell = 12;
		public const int WholeTable = 13;
		#endregion

		/// <summary>
		/// Pairs appear in alphabetical order, not numeric order. Each number must still equal its
		/// constant, e.g. "firstRow" to 1 and "wholeTable" to 13.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			AttributeFactory.CreateAttributeMap(7, "band1Horz", 5, "band1Vert", 8, "band2Horz", 6, "band2Vert", 3, "firstCol", 1, "firstRow", 4, "lastCol", 2, "lastRow", 9, "neCell", 10, "nwCell", 11, "seCell", 12, "swCell", 13, "wholeTable");

		internal ConditionalFormatAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Describes the behavior when one shape overlaps another 
	/// </summary>
	public class OverlapAttribute : EnumAttributeBase
	{
		#region Constants
		/// <summary>
		/// Never overlap
		/// </summary>
		public const int Never = 0;
		
		/// <summary>
		/// May overlap
		/// </summary>
		public const int Overlap = 1;
		#endregion

		/// <summary>
		/// Zero is "never", so an unset value does not allow overlap.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "never", 1, "overlap");

		internal OverlapAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

    /// <summary>
    /// Indicates the kind of external reference to be used.
    /// </summary>
    public class ExternalDataSourceAttribute : EnumAttributeBase
    {
        #region Constants

        /// <summary>
        /// The external reference indicates an external consolidation link. This is
        /// of the form [ExternalBook.xlsx]SheetName!Ref.
        /// </summary>
        public const int Consolidation = 0;

        /// <summary>
        /// The external reference indicates a link to an external, unconsolidated list
        /// of data.
        /// </summary>
        public const int External = 1;

        /// <summary>
        /// The external reference indicates a link to an external, unconsolidated
        /// scenario name.
        /// </summary>
        public const int Scenario = 2;

        /// <summary>
        /// The external reference indicates a link to an external, unconsolidated
        /// regular name.
        /// </summary>
        public const int Worksheet = 3;

        #endregion

        #region Mappings

        /// <summary>
        /// Keywords and numbers follow the constants in order, 0 to 3.
        /// </summary>
        readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
            Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "consolidation", 1, "external", 2, "scenario", 3, "worksheet");

        #endregion

        internal ExternalDataSourceAttribute(Tag start, Tag end) : base(start, end)
        {
        }
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
        {
            if (!TryReadKeyword(reader, attr, values))
                ReportInvalidValue(reader, attr, li, tree);
        }
    }


	/// <summary>
	/// Possible values for tag attribute
	/// </summary>
	public class DateTypeAttribute : EnumAttributeBase
	{
		public const int Date = 0;
		public const int DateTime = 1;
		public const int Text = 2;

		/// <summary>
		/// Zero is "date", and "dateTime" is 1.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			AttributeFactory.CreateAttributeMap(0, "date", 1, "dateTime", 2, "text");

		internal DateTypeAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Provides specification for stock chart styles.
	/// </summary>
	public class ChartStyleAttribute : EnumAttributeBase
	{
		#region Constants
		/// <summary>
		/// High-Low-Close, filled
		/// </summary>
		public const int Filled = 0;

		/// <summary>
		/// High-Low-Close, with markers
		/// </summary>
		public const int Marker = 1;

		/// <summary>
		/// Open-High-Low-Close
		/// </summary>
		public const int Standard = 2;
		#endregion

		/// <summary>
		/// "standard" is 2, not the zero value; zero means "filled".
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			AttributeFactory.CreateAttributeMap(0, "filled", 1, "marker", 2, "standard");

		internal ChartStyleAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}
	
	/// <summary>
	/// Describes the possible values for tag.
	/// </summary>
	public class ChartTypeAttribute : EnumAttributeBase
	{
		public const int Bar = 0;
		public const int Pie = 1;

		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			AttributeFactory.CreateAttributeMap(0, "bar", 1, "pie");

		internal ChartTypeAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Represents possible values for attribute.
	/// </summary>
	public class FontSchemeAttribute : EnumAttributeBase
	{
		#region Constants
		/// <summary>
		/// Default is 1 here, not 0; zero selects "cs".
		/// </summary>
		public const int Cs = 0;
		public const int Default = 1;
		public const int EastAsia = 2;
		#endregion

		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			AttributeFactory.CreateAttributeMap(0, "cs", 1, "default", 2, "eastAsia");

		internal FontSchemeAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Describes the possible values for attribute controls the type of gradient shading applied to a shape fill
	/// </summary>
	public class GradientTypeAttribute : EnumAttributeBase
	{
		#region Constants
		/// <summary>
		/// Linear gradient
		/// </summary>
        public const int Linear = 0;
		
		/// <summary>
		/// Rectangular or circular gradient shading
		/// </summary>
		public const int Path = 1;
		#endregion

		/// <summary>
		/// Zero is "linear"; "path" is 1.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			AttributeFactory.CreateAttributeMap(0, "linear", 1, "path");

		internal GradientTypeAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Represents possible values for attribute.
	/// </summary>
	public class TextSelectionAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Default is 0 here, unlike FontSchemeAttribute where it is 1.
		/// </summary>
		public const int Default = 0;
		public const int Lines = 1;
		public const int LinesAndChars = 2;
		public const int SnapToChars = 3;

		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			AttributeFactory.CreateAttributeMap(0, "default", 1, "lines", 2, "linesAndChars", 3, "snapToChars");

		internal TextSelectionAttribute(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// Flow direction of the children in a group layout diagram.
	/// </summary>
	public class DirectionAttribute2 : EnumAttributeBase
	{
		#region Constants
		/// <summary>
		/// horizontal flow
		/// </summary>
        public const int Horz = 0;
		
		/// <summary>
		/// vertical flow
		/// </summary>
		public const int Vert = 1;
		#endregion

		/// <summary>
		/// Zero is horizontal flow, and 1 is vertical flow.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			AttributeFactory.CreateAttributeMap(0, "horz", 1, "vert");

		internal DirectionAttribute2(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}

	/// <summary>
	/// This simple type describes the possible values for attribute.
	/// </summary>
	internal class BuildOrderAttribute3 : EnumAttributeBase
	{
		public const int One = 0;
		public const int LvlOne = 1;
		public const int LvlAtOnce = 2;
		public const int AllAtOnce = 3;

		/// <summary>
		/// Numbers 0 to 3 follow the constants above; the keyword for each must match its
		/// constant's name apart from the first letter's case.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values =
			AttributeFactory.CreateAttributeMap(0, "one", 1, "lvlOne", 2, "lvlAtOnce", 3, "allAtOnce");

		internal BuildOrderAttribute3(Tag start, Tag end) : base(start, end)
		{
		}
        /// <summary>
        /// Runs the parser for this block of markup.
        /// </summary>
        public override void Parse(ParseContext reader, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!TryReadKeyword(reader, attr, values))
				ReportInvalidValue(reader, attr, li, tree);
		}
	}
}
