/*
 * Maps the five blend keywords to the codes of the constants declared here and reports any other
 * value as invalid through the inherited parser helpers.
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
	public class BlendModeAttribute : EnumAttributeBase
	{
		public const int Darken = 0;

		public const int Lighten = 1;

		public const int Mult = 2;

		public const int Over = 3;

		public const int Screen = 4;

		/// <summary>
		/// Pairs are code first, keyword second; "mult" maps to 2, the value of Mult.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"darken",
			1,
			"lighten",
			2,
			"mult",
			3,
			"over",
			4,
			"screen"
		});

		internal BlendModeAttribute(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Any text that is not one of the five keywords takes this branch.
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
