/*
 * Parses an attribute whose text is all, column, none or row, held as All (0), Column (1), None
 * (2) and Row (3).
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class SelectionTypeAttribute : EnumAttributeBase {
        public const int All = 0;
        public const int Column = 1;
        public const int None = 2;
        public const int Row = 3;

        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "all", 1, "column", 2, "none", 3, "row" });
        public SelectionTypeAttribute() {

        }

        internal SelectionTypeAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        /// <summary>
        /// n23AB runs, with line info and context, only when n23AA returns false for the four-entry
        /// table.
        /// </summary>
        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
