/*
 * Parses a display value made of one keyword from an eighteen-entry map, inherit included. A match
 * is stored by TryReadKeyword and also marks the node with the IsDisplayDefined flag, so later
 * code can tell that display was given explicitly. Any other text is reported as invalid and
 * leaves the flag untouched.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class DisplayAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int Inline = 1;
        public const int Block = 2;
        public const int ListItem = 3;
        public const int RunIn = 4;
        public const int Compact = 5;
        public const int Marker = 6;
        public const int Table = 7;
        public const int InlineTable = 8;
        public const int TableRowGroup = 9;
        public const int TableHeaderGroup = 10;
        public const int TableFooterGroup = 11;
        public const int TableRow = 12;
        public const int TableColumnGroup = 13;
        public const int TableColumn = 14;
        public const int TableCell = 15;
        public const int TableCaption = 16;
        public const int None = 17;

        /// <summary>
        /// The number paired with each keyword equals its public constant; for example,
        /// "table-cell" maps to 15 like TableCell. This numbering differs from
        /// ExtendedDisplayAttribute, where table-cell is 8.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "inline",
            2, "block",
            3, "list-item",
            4, "run-in",
            5, "compact",
            6, "marker",
            7, "table",
            8, "inline-table",
            9, "table-row-group",
            10, "table-header-group",
            11, "table-footer-group",
            12, "table-row",
            13, "table-column-group",
            14, "table-column",
            15, "table-cell",
            16, "table-caption",
            17, "none"
        );

        public DisplayAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        /// <summary>
        /// Разбор атрибута.
        /// </summary>
        /// <param name="input">Единица чтения, содержащая атрибут.</param>
        /// <param name="node">Свойства атрибутов, которые необходимо задать.</param>
        /// <param name="lineInfo">Информации о строке текущего обрабатываемого значения.</param>
        /// <param name="log">Логгер, куда
        ///необходимо выводить сообщения об ошибках.</param>
        public override void Parse(
            ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            // The flag is combined with a bitwise OR, so bits already set on Depth by other
            // attributes are kept.
            if (TryReadKeyword(input, node, keywords)) {
                node.Depth |=
                    AttributeFlags.IsDisplayDefined;
                return;
            }

            // Reached only when no keyword matched; nothing is written to the node on this path.
            ReportInvalidValue(input, node, lineInfo, log);
        }
    }
}
