/*
 * Reads a boolean value from an attribute: the keyword map turns "true" or "t" into True (1) and
 * "false" or "f" into False (2), and Parse hands the input to the base fallback parser only when
 * no keyword matches.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Reading.Alt;

namespace Dalronia.Publisher.Alt.Attributes
{
	using CompositeFormat = Dalronia.Xml.ParseContext;
	internal class BooleanAttribute : CssAttributeParser
	{
		public const int True = 1;
		public const int False = 2;

		private readonly KeywordMap<AttributeKeyword> keywords =
			AttributeName.CreateKeywordMap(
				True, "true",
				False, "false",
				True, "t",
				False, "f");

		internal BooleanAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}
		
		public override void Parse(CompositeFormat attributes, IXmlNode node, IXmlLineInfo info, XmlTree context)
		{
			if (!TryReadKeyword(attributes, node, keywords))
				ParseFallback(attributes, node, info, context);
		}
	}
}
