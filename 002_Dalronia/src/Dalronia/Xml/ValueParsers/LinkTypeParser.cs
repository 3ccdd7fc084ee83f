/*
 * Parses a link-type attribute value. The text is first matched against seven keywords, which map
 * to the integer constants 1 to 7 declared below. Only when no keyword is read does the text go to
 * the inherited general value parser.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.IO;

namespace Dalronia.Xml.ValueParsers
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeParserBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	internal class LinkTypeParser : AttributeParserBase
	{
		public const int Simple = 1;

		public const int Extended = 2;

		public const int Locator = 3;

		public const int Arc = 4;

		public const int Resource = 5;

		public const int Title = 6;

		public const int None = 7;

		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(1, "simple", 2, "extended", 3, "locator", 4, "arc", 5, "resource", 6, "title", 7, "none");

		public LinkTypeParser()
		{
		}

		public LinkTypeParser(Tag namespaceTag, Tag localName)
			: base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// The keyword match is tried first, and ParseValue runs only when TryReadKeyword
			// returns false.
			if (!TryReadKeyword(input, node, keywords))
			{
				ParseValue(input, node, lineInfo, tree);
			}
		}
	}
}
