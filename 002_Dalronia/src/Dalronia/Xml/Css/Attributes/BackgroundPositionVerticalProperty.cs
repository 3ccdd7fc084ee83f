using Dalronia.Xml.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
    /// <summary>
    /// background-position-vertical: a length, or top, center or bottom. The counterpart of
    /// BackgroundPositionHorizontalProperty (PairValueProperty reads the two as one pair and treats
    /// code 2 as center on both axes).
    /// </summary>
    internal class BackgroundPositionVerticalProperty : ValueListProperty
    {
        public const int Top = 0x1;
        public const int Center = 0x2;
        public const int Bottom = 0x3;
        private readonly KeywordValueCollection keywords = new KeywordValueCollection();
        public BackgroundPositionVerticalProperty(Tag tag, Tag ownerTag)
            : base(tag, ownerTag, false, KeywordMode.Keywords)
        {
            keywords.Add("top", Top);
            keywords.Add("center", Center);
            keywords.Add("bottom", Bottom);
            // The initial value, as for the horizontal position: a zero length of kind Relative2.
            fallback = new LengthValue(0, Dalronia.Xml.Attributes.AttributeKind.Relative2);
        }
        protected internal override bool Read(ParseContext context, ref int position, ref int end, bool strict, IXmlNode node, out AttributeValue value)
        {
            return ReadLengthValue(context, ref position, ref end, strict, out value)
                || ReadKeyword(context, ref position, ref end, strict, out value, keywords);
        }
    }
}
