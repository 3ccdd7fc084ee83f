/*
 * Maps the six conditional value type keywords to integer codes 0 to 5 and reports any other
 * attribute text as invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class ConditionalValueAttribute : EnumAttributeBase
	{
		public const int Formula = 0;

		public const int Max = 1;

		public const int Min = 2;

		public const int Num = 3;

		public const int Percent = 4;

		public const int Percentile = 5;

		/// <summary>
		/// Each code sits before its keyword; "percentile" follows 5, matching Percentile, and the
		/// two must stay in step if either changes.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"formula",
			1,
			"max",
			2,
			"min",
			3,
			"num",
			4,
			"percent",
			5,
			"percentile"
		});

		internal ConditionalValueAttribute(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// The report carries the line info and tree, which only this branch uses.
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
