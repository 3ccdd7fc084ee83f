/*
 * Parses a border width as a length, or else as one of the keywords thin, medium or thick, with
 * medium registered as the fallback value.
 */
using Dalronia.Xml.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
    // Defines the width of border edges.
    public class BorderWidth : ValueListProperty
    {
        /// <summary>
        /// These codes match the numbers registered with the keywords in the constructor.
        /// </summary>
        public const int Thin = 1;
        public const int Medium = 2;
        public const int Thick = 3;

        // A set of values that identifies an attribute value.
        private readonly Dalronia.Xml.Collections.KeywordValueCollection values = new Dalronia.Xml.Collections.KeywordValueCollection();

        public BorderWidth(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag, false, KeywordMode.Delegating)
        {
            values.Add("thin", Thin);
            // Medium is the value kept as the fallback.
            fallback = values.Add("medium", Medium);
            values.Add("thick", Thick);
        }

        // Read the border width attribute.
        protected internal override bool Read(ParseContext context, ref int position, ref int limit, bool singleValue, ElementNode node, out AttributeValue value)
        {
            // The length is tried first, and the || means the keywords are only tried when that
            // fails; "thick" is not a length, so it resolves through the keyword set to Thick (3).
            return
                ReadLengthValue(context, ref position, ref limit, singleValue, out value) ||
                ReadKeyword(context, ref position, ref limit, singleValue, out value, values);
        }
    }
}
