/*
 * Turns a comparison keyword into one of four integer codes and reports other text as invalid
 * through the base parser.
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
	public class ComparisonOperatorAttribute : EnumAttributeBase
	{
		public const int Equ = 0;

		public const int Gte = 1;

		public const int Lte = 2;

		public const int None = 3;

		/// <summary>
		/// Code precedes keyword in each pair, 0 to 3 in order; "gte" gives 1, the value of Gte.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"equ",
			1,
			"gte",
			2,
			"lte",
			3,
			"none"
		});

		internal ComparisonOperatorAttribute(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// A value outside the four keywords is passed to ReportInvalidValue.
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
