/*
 * Attribute rule whose Parse accepts the value when either the inherited keyword reader or
 * TryParseXml succeeds, and otherwise reports it through ReportInvalidValue.
 */
namespace Dalronia.Xml.Parsing.Attributes
{
	using ParseHandler = Dalronia.Xml.XmlTree;
	using ParserState = Dalronia.Xml.IXmlNode;
	using TagAttribute = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    using System.Xml;

    internal class XmlAttributeRule : TagAttribute
    {
        internal XmlAttributeRule(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }

        public override void Parse(ParseContext context, ParserState state, IXmlLineInfo lineInfo, ParseHandler handler)
        {
            // The && short-circuits, so TryParseXml runs only after TryReadKeyword returns false,
            // and the report fires only when both fail.
            if (!TryReadKeyword(context, state) && !TryParseXml(context, state))
            {
                ReportInvalidValue(context, state, lineInfo, handler);
            }
        }
    }
}
