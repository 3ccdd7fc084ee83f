/*
 * Defines a value-list property read as a multi-value of lengths. Read hands off to ReadMultiValue
 * with 2 as its last argument, and each item comes back through ReadMultiItem.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	internal class RepeatAttribute: ValueListProperty
	{
		internal RepeatAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag, false, KeywordMode.Delegating)
		{}

		protected internal override bool Read(ParseContext context, ref int position, ref int end, bool strict, ElementNode node, out ValueAttribute value)
		{
			return ReadMultiValue(context, ref position, ref end, strict, node, out value, 2);
		}
		
		protected override bool ReadMultiItem(ParseContext context, ref int position, ref int end, bool strict, ElementNode node, out ValueAttribute value, int index)
		{
			// Ignores index and the caller's strict flag, reading every item as a length with
			// strict set to true.
			return ReadLengthValue(context, ref position, ref end, true, out value);
		}
	}
}
