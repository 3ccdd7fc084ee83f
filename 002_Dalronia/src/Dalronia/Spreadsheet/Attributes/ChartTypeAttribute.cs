/*
 * Parses an attribute limited to the tokens bar and pie, stored as Bar (0) and Pie (1). Parse
 * matches the text against that table with n23AA and falls through to n23AB with line info and
 * context only when n23AA returns false.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class ChartTypeAttribute : EnumAttributeBase {
        public const int Bar = 0;
        public const int Pie = 1;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "bar", 1, "pie" });
        public ChartTypeAttribute() {

        }

        internal ChartTypeAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
