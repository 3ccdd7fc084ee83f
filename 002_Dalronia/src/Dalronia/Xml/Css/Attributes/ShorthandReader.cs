/*
 * Reads a shorthand value as a comma-separated list. Each list item is a multi-value of eight
 * slots, and each slot is read by one background longhand property taken from the registry.
 */
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
    internal class ShorthandReader : ValueListProperty
    {
        #region Fields

        private readonly ValueListProperty[] readers;

        #endregion

        #region Constructors

        public ShorthandReader (Tag ownerTag, Tag attributeTag, PropertyRegistry registry)
            : base (ownerTag, attributeTag, false, KeywordMode.Keywords)
        {
            // The array order fixes the slot indexes 0 to 7: color, image, repeat, position, size,
            // attachment, clip, origin. Each registry property must be a ValueListProperty, or the
            // cast throws InvalidCastException when the reader is built.
            readers = new ValueListProperty[] {(ValueListProperty)registry.BackgroundColor, (ValueListProperty)registry.BackgroundImage,
                (ValueListProperty)registry.BackgroundRepeat, (ValueListProperty)registry.BackgroundPosition, (ValueListProperty)registry.BackgroundSize,
                (ValueListProperty)registry.BackgroundAttachment, (ValueListProperty)registry.BackgroundClip, (ValueListProperty)registry.BackgroundOrigin};
        }

        #endregion

        #region Protected Members

        protected internal override bool Read (ParseContext context, ref int position, ref int end,
            bool strict, ElementNode node, out AttributeValue value)
        {
            return ReadList(context, ref position, ref end, strict, node, out value, ',');
        }

        protected override bool ReadItem (ParseContext context, ref int position, ref int end,
            bool strict, ElementNode node, out AttributeValue value)
        {
            // The 8 matches the length of readers. ReadMultiItem indexes the array directly, so an
            // index of 8 or more throws IndexOutOfRangeException.
            return ReadMultiValue (context, ref position, ref end, true, node, out value, 8);
        }

        protected override bool ReadMultiItem (ParseContext context, ref int position, ref int end,
            bool strict, ElementNode node, out AttributeValue value, int index)
        {
            return readers [index].Read (context, ref position, ref end, strict, node, out value);
        }

        #endregion
    }
}
