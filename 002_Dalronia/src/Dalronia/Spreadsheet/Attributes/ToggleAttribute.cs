/*
 * Parses an attribute accepting def, off or on, held as Default (0), Off (1) and On (2). Parse
 * tries n23AA with that table and calls n23AB with line info and context only when n23AA returns
 * false.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class ToggleAttribute : EnumAttributeBase {
        public const int Default = 0;
        public const int Off = 1;
        public const int On = 2;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "def", 1, "off", 2, "on" });
        public ToggleAttribute() {

        }

        internal ToggleAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
