/*
 * Parses an attribute value for a tag with one read attempt and reports the value as invalid when
 * that attempt fails.
 */
namespace Dalronia.Formatting.Attributes
{
	using AttributeParserBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    using System.Xml;
    using Dalronia.Xml;

    public class LaxAttributeParser : AttributeParserBase
    {
        internal LaxAttributeParser(Tag _element, Tag _attribute)
            : base(_element, _attribute)
        {
        }

        public override void Parse(ParseContext _reportContext, IXmlNode node, IXmlLineInfo info, XmlTree _expressionProcessor)
        {
            // A failed raw-text read is the only case that gets reported; a successful read leaves
            // nothing more to do.
            if (this.TryReadRawText(_reportContext, node) != true)
            {
                this.ReportInvalidValue(_reportContext, node, info, _expressionProcessor);
            }
        }
    }
}
