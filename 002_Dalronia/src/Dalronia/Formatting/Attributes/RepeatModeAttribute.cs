/*
 * Maps the repeat mode keywords "cycle", "repeat" and "span" to codes 0 to 2 and reports other
 * text as invalid.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class RepeatModeAttribute : EnumAttributeBase
	{
		public const int Cycle = 0;

		public const int Repeat = 1;

		public const int Span = 2;

		/// <summary>
		/// Pairs are code, then keyword; "span" gives 2, as Span does.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"cycle",
			1,
			"repeat",
			2,
			"span"
		});

		internal RepeatModeAttribute(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Reached for any value outside the three keywords, which then gets no code from this
			// table.
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
