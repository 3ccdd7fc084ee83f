/*
 * Parses an attribute whose text is one of the tokens bot or top, held as Bottom (0) and Top (1).
 * Parse first tries n23AA against that choice table and calls n23AB with the line info and context
 * only when n23AA returns false.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class AxisPositionAttribute : EnumAttributeBase {
        public const int Bottom = 0;
        public const int Top = 1;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "bot", 1, "top" });
        public AxisPositionAttribute() {

        }

        internal AxisPositionAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
