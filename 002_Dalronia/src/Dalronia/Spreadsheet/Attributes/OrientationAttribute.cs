/*
 * Parses an attribute accepting landscape or portrait, held as Landscape (0) and Portrait (1).
 * Parse hands the text to n23AA with this two-entry table and calls n23AB with line info and
 * context only when n23AA returns false.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class OrientationAttribute : EnumAttributeBase {
        public const int Landscape = 0;
        public const int Portrait = 1;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "landscape", 1, "portrait" });
        public OrientationAttribute() {

        }

        internal OrientationAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
