/*
 * Accepts any token as the attribute value: Read delegates to ReadToken, so quoted text, url(...)
 * or bare text is kept as a text attribute. The parser is not required and sets no flags.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyValue = Dalronia.Xml.IAttribute;
	namespace Values
	{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyValue = Dalronia.Xml.IAttribute;
		internal class GenericValueParser : Dalronia.Xml.Css.Attributes.AttributeValueParser
		{
			public GenericValueParser(Tag tag, Tag ownerTag)
				: base(tag, ownerTag, false, default(Dalronia.Xml.Css.AttributeFlags))
			{
			}
			protected internal override bool Read(ParseInput input, ref int position, ref int length, bool embedded, IXmlNode node, out PropertyValue value)
			{
				return ReadToken(input, ref position, ref length, embedded, out value, node);
			}
		}
	}
}
