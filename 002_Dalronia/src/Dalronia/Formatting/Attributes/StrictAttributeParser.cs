/*
 * Parses an attribute value by trying a number read and then a raw-text read, and reports it as
 * invalid only when both fail.
 */
namespace Dalronia.Formatting.Attributes {
	using AttributeParserBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    using System.Xml;
    using Dalronia.Xml;
    
    public class StrictAttributeParser : AttributeParserBase {
        
        internal StrictAttributeParser(Tag element, Tag attribute) : 
                base(element, attribute) {
        }
        
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
            // The raw-text read runs only if the number read fails, because && short-circuits.
            if (((this.TryReadNumberOnly(context, node) != true) 
                        && (this.TryReadRawText(context, node) != true))) {
                this.ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
