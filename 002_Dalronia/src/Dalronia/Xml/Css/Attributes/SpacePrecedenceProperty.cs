/*
 * Parses a space precedence value either as the keyword force, stored as 1, or as a number.
 */
using Dalronia.Xml.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;
namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
    public class SpacePrecedenceProperty : ValueListProperty
    {
        public const int ForceValue = 1;
        private readonly KeywordValueCollection keywords = new KeywordValueCollection();
        public SpacePrecedenceProperty(Tag tag, Tag ownerTag)
            : base(tag, ownerTag, false, KeywordMode.KeywordsOrNumber)
        {
            keywords.Add("force", ForceValue);
        }
        /// <summary>
        /// The keyword is tried first, so a number is read only when force did not match.
        /// </summary>
        protected internal override bool Read(ParseContext context, ref int position, ref int end, bool strict, IXmlNode node, out AttributeValue value)
        {
            return ReadKeyword(context, ref position, ref end, strict, out value, keywords)
                || ReadNumber(context, ref position, ref end, strict, out value);
        }
    }
}
