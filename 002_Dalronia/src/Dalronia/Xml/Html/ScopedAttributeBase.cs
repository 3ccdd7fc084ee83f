/*
 * A base attribute parser whose protected constructor just forwards both tags to
 * CssAttributeParser.
 */
namespace Dalronia.Xml.Html
{
    internal class ScopedAttributeBase : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        protected ScopedAttributeBase(Tag tag, Tag alternateTag) : base(tag, alternateTag)
        {
        }
    }
}
