using Dalronia.Xml.Collections;
 using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
    // Defines whether a background scrolls with its box or stays fixed; a comma list gives one value per layer.
    internal class BackgroundAttachmentProperty : ValueListProperty
    {
        // The keyword values; Style casts the value type straight to BackgroundAttachment.
        private readonly Dalronia.Xml.Collections.KeywordValueCollection values = new Dalronia.Xml.Collections.KeywordValueCollection();

        internal BackgroundAttachmentProperty(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag, false, KeywordMode.Keywords)
        {
            // Scroll is kept as the fallback value for the property.
            fallback = values.Add("scroll", 1);
            values.Add("fixed", 2);
        }

        // Read the background attachment attribute.
        protected internal override bool Read(ParseContext context, ref int position, ref int limit, bool singleValue, ElementNode node, out AttributeValue value)
        {
            if (singleValue)
                return ReadKeyword(context, ref position, ref limit, true, out value, values);

            return ReadList(context, ref position, ref limit, singleValue, node, out value, ',');
        }

        // Each item is exactly one keyword.
        protected override bool ReadItem(ParseContext context, ref int position, ref int limit, bool singleValue, ElementNode node, out AttributeValue value)
        {
            return ReadKeyword(context, ref position, ref limit, true, out value, values);
        }
    }
}
