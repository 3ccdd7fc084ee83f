namespace Dalronia.Formatting.Attributes {
    using System.Xml;
    using Dalronia.Xml;
    using Dalronia.n2738;
    
    public class StrictAttributeParser : AttributeParserBase {
        
        internal StrictAttributeParser(Tag element, Tag attribute) : 
                base(element, attribute) {
        }
        
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
            // Number is tried first so numeric values stay numeric; text is read only if that
            // fails, and the fallback runs only if both fail.
            if (((this.TryReadUnitlessNumber(context, node) != true) 
                        && (this.TryReadAnyText(context, node) != true))) {
                this.ParseFallback(context, node, lineInfo, tree);
            }
        }
    }
}
