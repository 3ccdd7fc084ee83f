/*
 * Parses an attribute value against the keys of BooleanAttribute2.BooleanLiterals, reporting it as
 * invalid when TryReadKeyedList cannot read it.
 */
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    using System.Xml;

    public class NotReservedAttributeParser : EnumAttributeBase {
        internal NotReservedAttributeParser(Tag tag, Tag ownerTag) : base(tag, ownerTag) {}

        public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node,
                IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree) {
            if(!TryReadKeyedList(context, node, BooleanAttribute2.BooleanLiterals)) {
                // The line info passed here lets the report point at the attribute's position in
                // the source XML.
                ReportInvalidValue(context, node, lineInfo, tree);
            } //if
        } //Parse
    } //Attribute
} //namespace
