/*
 * Parses a date grouping keyword into one of six codes, 0 to 5, assigned by the keywords' ordinal
 * order rather than by unit size. Parse accepts only keywords in the map and otherwise reports an
 * invalid value.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using KeywordAttribute = Dalronia.Xml.IAttribute;
	public class DateGroupingUnit : EnumAttributeBase
	{
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "day",
			1, "hour",
		  2, "minute",
			3, "month",
		  4, "second",
			5, "year");

		public const int Day = 0;
		public const int Hour = 1;
		public const int Minute = 2;
		/// <summary>
		/// Month is 3 while Year is 5 and Second is 4, so the codes do not rank units by length.
		/// </summary>
		public const int Month = 3;
		public const int Second = 4;
		public const int Year = 5;

		internal DateGroupingUnit(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node,
															 System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

}
