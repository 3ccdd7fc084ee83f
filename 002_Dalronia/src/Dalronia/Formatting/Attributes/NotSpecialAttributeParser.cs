/*
 * Parses an attribute value against the keys of ScopeAttribute2.ScopeNames and reports it through
 * ReportInvalidValue when TryReadKeyedList fails.
 */
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    using System.Xml;

    public class NotSpecialAttributeParser : EnumAttributeBase {
        internal NotSpecialAttributeParser(Tag tag, Tag ownerTag) : base(tag, ownerTag) {}

        public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node,
                IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree) {
            // Only a false result triggers the report; a successful read leaves nothing more for
            // Parse to do.
            if(!TryReadKeyedList(context, node, ScopeAttribute2.ScopeNames)) {
                ReportInvalidValue(context, node, lineInfo, tree);
            } //if
        } //Parse
    } //Attribute
} //namespace
