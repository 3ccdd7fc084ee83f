/*
 * Reads a value made of up to three parts, taking each part in turn from the registry's
 * left-border width, style and color properties. Read passes the count 3 to ReadMultiValue, and
 * ReadMultiItem sends each index to the matching part with nested set to true.
 */
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes {
	using ReaderKind = Dalronia.Xml.Css.Attributes.KeywordMode;
	using AttributeValue = Dalronia.Xml.IAttribute;
	internal class ChoiceAttribute : ValueListProperty
	{
		private readonly ValueListProperty[] parts;
		
		public ChoiceAttribute(Tag tag, Tag parentTag, PropertyRegistry registry)
			: base(tag, parentTag, false, ReaderKind.Delegating) {
			// The order fixes which index maps to which reader (0 is width, 1 is style, 2 is
			// color), and its length must match the 3 passed in Read. Each cast throws if a
			// registry entry is not a ValueListProperty.
			parts = new ValueListProperty[] {
				(ValueListProperty) registry.BorderLeftWidth,
				(ValueListProperty) registry.BorderLeftStyle,
				(ValueListProperty) registry.BorderLeftColor
			};
		}

		protected internal override bool Read(ParseContext context, ref int position, ref int end, bool nested, IXmlNode node, out AttributeValue value) {
			return ReadMultiValue(context, ref position, ref end, nested, node, out value, 3);
		}

		protected override bool ReadMultiItem(ParseContext context, ref int position, ref int end, bool nested, IXmlNode node, out AttributeValue value, int index) {
			return parts[index].Read(context, ref position, ref end, true, node, out value);
		}
	}
}
