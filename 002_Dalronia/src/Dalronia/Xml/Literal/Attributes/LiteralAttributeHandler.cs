/*
 * Stores an attribute value without checking it: Parse takes the cursor's ToString() result and
 * records it on the element as a StringAttribute, keyed by this handler instance.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.ValueParsers;

namespace Dalronia.Xml.Literal.Attributes {
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementContext = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    class LiteralAttributeHandler : AttributeDefinition {
        public LiteralAttributeHandler() {
        }

        public LiteralAttributeHandler(Tag attr, Tag tag):base(attr, tag) {
        }

        public override void Parse(CharCursor cursor, ElementContext element, System.Xml.IXmlLineInfo lineInfo, ErrorSink errors) {
            // lineInfo and errors go unused, so this handler never reports a value as invalid.
            element.Attributes[this] = new StringAttribute(cursor.ToString());
        }
    }
}
