using Dalronia.Xml.Collections;
 using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
    // Defines the box that a background is positioned against.
    internal class BackgroundOrigin : ValueListProperty
    {
        // A set of values that identifies an attribute value.
        private readonly Dalronia.Xml.Collections.KeywordValueCollection values = new Dalronia.Xml.Collections.KeywordValueCollection();

        internal BackgroundOrigin(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag, false, KeywordMode.Keywords)
        {
            // Border is kept as the fallback value for the property.
            fallback = values.Add("border", 1);
            values.Add("padding", 2);
        }

        // Read the background origin attribute.
        protected internal override bool Read(ParseContext context, ref int position, ref int limit, bool singleValue, ElementNode node, out AttributeValue value)
        {
            // Read simple value.
            if (singleValue)
                return ReadKeyword(context, ref position, ref limit, true, out value, values);

            // Read multiple value.
            return ReadList(context, ref position, ref limit, singleValue, node, out value, ',');
        }

        // Get an attribute value.
        protected override bool ReadItem(ParseContext context, ref int position, ref int limit, bool singleValue, ElementNode node, out AttributeValue value)
        {
            // Each item is exactly one keyword; any other text makes the item fail.
            return ReadKeyword(context, ref position, ref limit, true, out value, values);
        }
    }
}
