/*
 * Parses an attribute with ten possible tokens, from bullseye to twoCell, each mapped to one of
 * the integer constants declared here.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class DiagramTypeAttribute : EnumAttributeBase {
        /// <summary>
        /// Values run from 1 to 10 with no 0. Bullseye takes 7 even though it is listed first, and
        /// canvas through venn hold 1 to 6.
        /// </summary>
        public const int Bullseye = 7;
        public const int Canvas = 1;
        public const int Cycle = 2;
        public const int OrgChart = 3;
        public const int Radial = 4;
        public const int Stacked = 5;
        public const int Venn = 6;
        public const int Absolute = 8;
        public const int OneCell = 9;
        public const int TwoCell = 10;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 7, "bullseye", 1, "canvas", 2, "cycle", 3, "orgchart", 4, "radial", 5, "stacked", 6, "venn", 8, "absolute", 9, "oneCell", 10, "twoCell" });
        public DiagramTypeAttribute() {

        }

        internal DiagramTypeAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        /// <summary>
        /// Falls back to n23AB, with line info and context, only when n23AA returns false for the
        /// table.
        /// </summary>
        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
