/*
 * Parses an attribute accepting clip or overflow, held as Clip (0) and Overflow (1). Parse tries
 * n23AA against the two-entry table and falls back to n23AB with line info and context only when
 * that call returns false.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class OverflowAttribute : EnumAttributeBase {
        public const int Clip = 0;
        public const int Overflow = 1;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "clip", 1, "overflow" });
        public OverflowAttribute() {

        }

        internal OverflowAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
