/*
 * Defines a value-list property, created with the Length and Paddings keyword modes combined,
 * whose Read takes a single length value and passes the caller's strict flag through unchanged.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	public class ValueReaderAttribute2: ValueListProperty
	{
		public ValueReaderAttribute2(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag, false, KeywordMode.Length | KeywordMode.Paddings)
		{}

		protected internal override bool Read(ParseContext context, ref int position, ref int end, bool strict, ElementNode node, out ValueAttribute value)
		{
			return ReadLengthValue(context, ref position, ref end, strict, out value);
		}
	}
}
