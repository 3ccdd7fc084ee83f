/*
 * Parses an attribute whose text is both, bottom, center or top, mapped to the constants declared
 * here.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class VerticalAlignAttribute : EnumAttributeBase {
        /// <summary>
        /// Values run from 1 to 4 with no 0; Both is listed first in the table yet holds 4.
        /// </summary>
        public const int Bottom = 1;
        public const int Center = 2;
        public const int Top = 3;
        public const int Both = 4;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 4, "both", 1, "bottom", 2, "center", 3, "top" });
        public VerticalAlignAttribute() {

        }

        internal VerticalAlignAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        /// <summary>
        /// Falls back to n23AB only when n23AA returns false.
        /// </summary>
        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
