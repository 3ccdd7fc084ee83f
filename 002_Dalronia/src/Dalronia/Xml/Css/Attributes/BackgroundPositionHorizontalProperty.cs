/*
 * Parses the horizontal part of a background position. A value is read as a length if possible,
 * otherwise as one of the keywords left, center or right, stored as 1, 2 and 3. The fallback is a
 * zero length of kind Relative2.
 */
using Dalronia.Xml.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
    internal class BackgroundPositionHorizontalProperty : ValueListProperty
    {
        public const int Left = 0x1;
        public const int Center = 0x2;
        public const int Right = 0x3;
        private readonly KeywordValueCollection keywords = new KeywordValueCollection();
        public BackgroundPositionHorizontalProperty(Tag tag, Tag ownerTag)
            : base(tag, ownerTag, false, KeywordMode.Keywords)
        {
            keywords.Add("left", Left);
            keywords.Add("center", Center);
            keywords.Add("right", Right);
            fallback = new LengthValue(0, Dalronia.Xml.Attributes.AttributeKind.Relative2);
        }
        /// <summary>
        /// Short-circuits, so the keyword reader runs only when no length was read.
        /// </summary>
        protected internal override bool Read(ParseContext context, ref int position, ref int end, bool strict, IXmlNode node, out AttributeValue value)
        {
            return ReadLengthValue(context, ref position, ref end, strict, out value)
                || ReadKeyword(context, ref position, ref end, strict, out value, keywords);
        }
    }
}
