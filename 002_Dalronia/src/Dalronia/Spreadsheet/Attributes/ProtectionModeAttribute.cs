/*
 * Parses an attribute whose text is integrated, none, prompt or stored, held as the constants 0
 * through 3 in that order.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class ProtectionModeAttribute : EnumAttributeBase {
        public const int Integrated = 0;
        public const int None = 1;
        public const int Prompt = 2;
        public const int Stored = 3;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "integrated", 1, "none", 2, "prompt", 3, "stored" });
        public ProtectionModeAttribute() {

        }

        internal ProtectionModeAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        /// <summary>
        /// The four-entry table is tried through n23AA first; n23AB gets the line info and context
        /// only when that call returns false.
        /// </summary>
        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
