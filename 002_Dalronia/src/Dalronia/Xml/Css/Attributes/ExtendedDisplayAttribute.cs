/*
 * Parses one keyword from a nineteen-entry display map that adds the four ruby keywords and has no
 * table, inline-table or marker entries. A match is stored by TryReadKeyword, and anything else is
 * reported as invalid. Unlike DisplayAttribute, no flag is set on the node.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class ExtendedDisplayAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int None = 1;
        public const int Block = 2;
        public const int Inline = 3;
        public const int ListItem = 4;
        public const int RunIn = 5;
        public const int Compact = 6;
        public const int TableRow = 7;
        public const int TableCell = 8;
        public const int TableRowGroup = 9;
        public const int TableHeaderGroup = 10;
        public const int TableFooterGroup = 11;
        public const int TableColumn = 12;
        public const int TableColumnGroup = 13;
        public const int TableCaption = 14;
        public const int RubyText = 15;
        public const int RubyBase = 16;
        public const int RubyBaseGroup = 17;
        public const int RubyTextGroup = 18;

        /// <summary>
        /// The codes differ from DisplayAttribute even for shared keywords: none is 1 here and 17
        /// there, inline is 3 here and 1 there, and only block is 2 in both. A value produced by
        /// one parser must be compared only with that parser's own constants.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "none",
            2, "block",
            3, "inline",
            4, "list-item",
            5, "run-in",
            6, "compact",
            7, "table-row",
            8, "table-cell",
            9, "table-row-group",
            10, "table-header-group",
            11, "table-footer-group",
            12, "table-column",
            13, "table-column-group",
            14, "table-caption",
            15, "ruby-text",
            16, "ruby-base",
            17, "ruby-base-group",
            18, "ruby-text-group"
        );

        internal ExtendedDisplayAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        public override void Parse(
            ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }
    }
}
