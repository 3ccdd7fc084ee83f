/*
 * Defines one attribute parser per closed keyword set. Each class maps the keywords an XML
 * attribute may take to small integer codes, and exposes those codes as public constants. The map
 * is built per instance from an object array read as code/keyword pairs, so each constant must
 * equal the integer paired with its keyword. Parse hands the node and the map to the base class's
 * TryReadKeyword. When that returns false, Parse calls ReportInvalidValue with the line
 * information, so the error can be tied to its position in the source. Constructors are internal
 * and only forward the namespace and name tags to the base class.
 */
namespace Dalronia.Formatting.Attributes
{	
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    using Dalronia.Collections;
    using Dalronia.Xml;
    using System;
    using System.Xml;

    /// <summary>
    /// Accepts bestFit, fullPage, none and textFit as codes 0 to 3; as in most classes here, codes
    /// follow the alphabetical order of the keywords, not any ranking of meaning.
    /// </summary>
    public class FitTypeAttribute : EnumAttributeBase
	{
	    public const int BestFit = 0;
	    public const int FullPage = 1;
	    public const int None = 2;
	    public const int TextFit = 3;
		/// <summary>
		/// Pairs put the code first and the keyword second; a new keyword needs both a pair here
		/// and a constant above with the same number, or the two drift apart.
		/// </summary>
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "bestFit", 1, "fullPage", 2, "none", 3, "textFit" });

		internal FitTypeAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// Parse keeps no state and returns nothing; the only visible effect of a failed lookup
			// is the ReportInvalidValue call, which receives the line info so the report can carry
			// a position.
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Only the one-letter forms b, e, n and s appear in the map, as codes 0 to 3.
	/// </summary>
	public class EdgeAttribute : EnumAttributeBase
	{
		public const int Bottom = 0;
		public const int East = 1;
		public const int North = 2;
	    public const int South = 3;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "b", 1, "e", 2, "n", 3, "s" });

		internal EdgeAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Six keywords give codes 0 to 5; None here is 1 while FitTypeAttribute.None is 2, so a code
	/// must always be read through the constant of its own class.
	/// </summary>
	public class ViewModeAttribute3 : EnumAttributeBase
	{
	    public const int MasterPages = 0;
	    public const int None = 1;
	    public const int Normal = 2;
		public const int Outline = 3;
		public const int Print = 4;
	    public const int Web = 5;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "masterPages", 1, "none", 2, "normal", 3, "outline", 4, "print", 5, "web" });

		internal ViewModeAttribute3(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Codes are always 0, never 1 and userSet 2, with the mixed-case keyword userSet stored
	/// exactly as written.
	/// </summary>
	public class ShowPolicyAttribute : EnumAttributeBase
	{
	    public const int Always = 0;
	    public const int Never = 1;
	    public const int UserSet = 2;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "always", 1, "never", 2, "userSet" });

		internal ShowPolicyAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// One-letter keywords d, l, r and u give codes 0 to 3; Left and Right are 1 and 2, the same
	/// numbers as in SideAttribute2 and HorizontalAlignAttribute, but each class keeps its own map.
	/// </summary>
	public class DirectionAttribute : EnumAttributeBase
	{
		public const int Down = 0;
		public const int Left = 1;
		public const int Right = 2;
		public const int Up = 3;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "d", 1, "l", 2, "r", 3, "u" });

		internal DirectionAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Alphabetical order puts nextTo (2) before none (3) because their second letters e and o
	/// compare that way.
	/// </summary>
	public class PositionAttribute : EnumAttributeBase
	{
	    public const int High = 0;
	    public const int Low = 1;
		public const int NextTo = 2;
	    public const int None = 3;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "high", 1, "low", 2, "nextTo", 3, "none" });

		internal PositionAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Major variants take codes 0 to 3 and minor variants 4 to 7 with the same suffix order, so
	/// subtracting 4 maps a minor code onto its major counterpart, e.g. MinorBidi 5 to MajorBidi 1.
	/// </summary>
	public class ThemeFontAttribute : EnumAttributeBase
	{
		public const int MajorAscii = 0;
		public const int MajorBidi = 1;
		public const int MajorEastAsia = 2;
		public const int MajorHAnsi = 3;
		public const int MinorAscii = 4;
		public const int MinorBidi = 5;
		public const int MinorEastAsia = 6;
		public const int MinorHAnsi = 7;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "majorAscii", 1, "majorBidi", 2, "majorEastAsia", 3, "majorHAnsi", 4, "minorAscii", 5, "minorBidi", 6, "minorEastAsia", 7, "minorHAnsi" });

		internal ThemeFontAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Keywords are width x height strings sorted as text, so codes do not follow size: 1024x768 is
	/// 0, 544x376 is 7 and 800x600 is 10.
	/// </summary>
	public class ScreenSizeAttribute : EnumAttributeBase
	{
	    public const int Size1024x768 = 0;
	    public const int Size1152x882 = 1;
		public const int Size1152x900 = 2;
	    public const int Size1280x1024 = 3;
	    public const int Size1600x1200 = 4;
	    public const int Size1800x1440 = 5;
	    public const int Size1920x1200 = 6;
	    public const int Size544x376 = 7;
	    public const int Size640x480 = 8;
	    public const int Size720x512 = 9;
	    public const int Size800x600 = 10;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "1024x768", 1, "1152x882", 2, "1152x900", 3, "1280x1024", 4, "1600x1200", 5, "1800x1440", 6, "1920x1200", 7, "544x376", 8, "640x480", 9, "720x512", 10, "800x600" });

		internal ScreenSizeAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Codes are maximized 0, minimized 1 and restored 2.
	/// </summary>
	public class WindowStateAttribute : EnumAttributeBase
	{
		public const int Maximized = 0;
		public const int Minimized = 1;
		public const int Restored = 2;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "maximized", 1, "minimized", 2, "restored" });

		internal WindowStateAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	public class SectionTypeAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Codes run 1 to 5 with no 0: continuous takes 5 while the other four keep 1 to 4 in
		/// alphabetical order, so this map never yields a zero code.
		/// </summary>
		public const int Continuous = 5;
		public const int EvenPage = 1;
		public const int NextColumn = 2;
		public const int NextPage = 3;
		public const int OddPage = 4;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 5, "continuous", 1, "evenPage", 2, "nextColumn", 3, "nextPage", 4, "oddPage" });

		internal SectionTypeAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Codes are data 0, field 1 and selection 2.
	/// </summary>
	public class SelectionModeAttribute : EnumAttributeBase
	{
		public const int Data = 0;
		public const int Field = 1;
		public const int Selection = 2;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "data", 1, "field", 2, "selection" });

		internal SelectionModeAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Only two codes exist, text 1 and page 2; 0 is unused and the constants are declared in name
	/// order rather than code order.
	/// </summary>
	public class TargetTypeAttribute : EnumAttributeBase
	{
		public const int Page = 2;
		public const int Text = 1;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 2, "page", 1, "text" });

		internal TargetTypeAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Codes are default 0, landscape 1 and portrait 2; default is an ordinary keyword here,
	/// matched like the others.
	/// </summary>
	public class OrientationAttribute : EnumAttributeBase
	{
	    public const int Default = 0;
	    public const int Landscape = 1;
		public const int Portrait = 2;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "default", 1, "landscape", 2, "portrait" });

		internal OrientationAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// The keyword null is the literal text null in the attribute, stored as a string entry with
	/// code 1, not a C# null.
	/// </summary>
	public class DataSourceAttribute : EnumAttributeBase
	{
		public const int DbColumn = 0;
		public const int Null = 1;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "dbColumn", 1, "null" });

		internal DataSourceAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Holds the two-letter keyword tr (4) next to the single letters b, l, r and t (0 to 3); t and
	/// tr are separate map entries.
	/// </summary>
	public class SideAttribute2 : EnumAttributeBase
	{
		public const int Bottom = 0;
		public const int Left = 1;
		public const int Right = 2;
		public const int Top = 3;
		public const int TopRight = 4;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "b", 1, "l", 2, "r", 3, "t", 4, "tr" });

		internal SideAttribute2(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Codes are parallel 0 and perspective 1.
	/// </summary>
	public class ProjectionAttribute : EnumAttributeBase
	{
	    public const int Parallel = 0;
		public const int Perspective = 1;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "parallel", 1, "perspective" });

		internal ProjectionAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// The constants Paragraph and PageGroup are paired with the short keywords p and pg, codes 1
	/// and 2, after content at 0.
	/// </summary>
	public class ContentTypeAttribute : EnumAttributeBase
	{
		public const int Content = 0;
		public const int Paragraph = 1;
		public const int PageGroup = 2;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "content", 1, "p", 2, "pg" });

		internal ContentTypeAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Codes are array 0, dataTable 1, normal 2 and shared 3.
	/// </summary>
	public class FormulaTypeAttribute : EnumAttributeBase
	{
	    public const int Array = 0;
	    public const int DataTable = 1;
		public const int Normal = 2;
		public const int Shared = 3;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "array", 1, "dataTable", 2, "normal", 3, "shared" });

		internal FormulaTypeAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Codes are ctr 0 (Counter), lvl 1 (Level) and none 2.
	/// </summary>
	public class ListLevelAttribute : EnumAttributeBase
	{
	    public const int Counter = 0;
	    public const int Level = 1;
		public const int None = 2;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "ctr", 1, "lvl", 2, "none" });

		internal ListLevelAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}

	/// <summary>
	/// Codes are center 0, left 1 and right 2.
	/// </summary>
	public class HorizontalAlignAttribute : EnumAttributeBase
	{
		public const int Center = 0;
		public const int Left = 1;
		public const int Right = 2;
		readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = AttributeFactory.CreateAttributeMap(new object[] { 0, "center", 1, "left", 2, "right" });

		internal HorizontalAlignAttribute(Tag namespaceTag, Tag nameTag) : base(namespaceTag, nameTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.values))
			{
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
