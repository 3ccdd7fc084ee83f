/*
 * Parses an attribute naming one of nine display modes, from difference through runTotal, mapped
 * to the constants 0 through 8.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class PivotShowDataAttribute : EnumAttributeBase {
        public const int Difference = 0;
        public const int Index = 1;
        public const int Normal = 2;
        public const int Percent = 3;
        public const int PercentDiff = 4;
        public const int PercentOfCol = 5;
        public const int PercentOfRow = 6;
        public const int PercentOfTotal = 7;
        public const int RunTotal = 8;
        /// <summary>
        /// Values follow the token order: difference is 0, normal is 2, percentOfTotal is 7 and
        /// runTotal is 8, matching the constants above.
        /// </summary>
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "difference", 1, "index", 2, "normal", 3, "percent", 4, "percentDiff", 5, "percentOfCol", 6, "percentOfRow", 7, "percentOfTotal", 8, "runTotal" });
        public PivotShowDataAttribute() {

        }

        internal PivotShowDataAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        /// <summary>
        /// Falls back to n23AB with line info and context only when n23AA returns false for this
        /// table.
        /// </summary>
        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
