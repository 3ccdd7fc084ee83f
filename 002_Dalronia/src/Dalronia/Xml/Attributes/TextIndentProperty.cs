/*
 * Parses an attribute value by trying TryReadInherit and then TryReadLength on the cursor,
 * accepting the value when either returns true; otherwise it passes the cursor, element, line info
 * and error sink to ReportInvalidValue.
 */
using System.Xml;

namespace Dalronia.Xml.Attributes {
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementContext = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    class TextIndentProperty : AttributeDefinition {

        public TextIndentProperty(Tag attr, Tag tag) : base(attr, tag) {
        }

        public override void Parse(CharCursor cursor, ElementContext element, IXmlLineInfo lineInfo, ErrorSink errors) {
            // Inherit is tried first; length parsing runs only when that fails.
            if (TryReadInherit(cursor, element) || TryReadLength(cursor, element))
                return;
            // Reached only when both readers return false, and this is the only place that uses
            // lineInfo and errors.
            ReportInvalidValue(cursor, element, lineInfo, errors);
        }
    }
}
