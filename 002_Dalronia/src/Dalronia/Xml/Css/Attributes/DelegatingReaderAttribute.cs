/*
 * Reads up to four values through one item reader, the registry's PaddingLeft property. Read
 * passes the count 4 to ReadMultiValue, and ReadMultiItem sends every index to the same reader
 * with nested set to true.
 */
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes {
	using ReaderKind = Dalronia.Xml.Css.Attributes.KeywordMode;
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class DelegatingReaderAttribute : ValueListProperty
	{
		private readonly ValueListProperty itemReader;

		public DelegatingReaderAttribute(Tag tag, Tag parentTag, PropertyRegistry registry)
			: base(tag, parentTag, false, ReaderKind.Shorthand | ReaderKind.Paddings) {
			itemReader = (ValueListProperty) registry.PaddingLeft;
		}

		protected internal override bool Read(ParseContext context, ref int position, ref int end, bool nested, IXmlNode node, out AttributeValue value) {
      return ReadMultiValue(context, ref position, ref end, nested, node, out value, 4);
		}

		protected override bool ReadMultiItem(ParseContext context, ref int position, ref int end, bool nested, IXmlNode node, out AttributeValue value, int index) {
			// The index is ignored, so all four positions are parsed by the same PaddingLeft
			// rules.
			return itemReader.Read(context, ref position, ref end, true, node, out value);
		}
	}
}
