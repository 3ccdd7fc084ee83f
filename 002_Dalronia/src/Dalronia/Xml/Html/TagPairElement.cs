/*
 * Passes a start tag and an end tag to a CSS attribute parser base.
 */
namespace Dalronia.Xml.Html {
    internal class TagPairElement : Dalronia.Xml.Css.Attributes.CssAttributeParser {
        protected TagPairElement(Tag startTag, Tag endTag) : base(startTag, endTag) { }
    }
}
