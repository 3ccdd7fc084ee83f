/*
 * Parses an attribute naming one of seventeen theme color slots, such as accent1, bg1, dk1, hlink,
 * lt1, phClr or tx1, mapped to the integer constants declared here.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class ThemeColorAttribute : EnumAttributeBase {
        /// <summary>
        /// Accent1 takes 17 rather than 0, so the values run from 1 through 17 with no 0; accent2
        /// through tx2 hold 1 through 16 in the listed order.
        /// </summary>
        public const int Accent1 = 17;
        public const int Accent2 = 1;
        public const int Accent3 = 2;
        public const int Accent4 = 3;
        public const int Accent5 = 4;
        public const int Accent6 = 5;
        public const int Background1 = 6;
        public const int Background2 = 7;
        public const int Dark1 = 8;
        public const int Dark2 = 9;
        public const int FollowedHyperlink = 10;
        public const int Hyperlink = 11;
        public const int Light1 = 12;
        public const int Light2 = 13;
        public const int PlaceholderColor = 14;
        public const int Text1 = 15;
        public const int Text2 = 16;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 17, "accent1", 1, "accent2", 2, "accent3", 3, "accent4", 4, "accent5", 5, "accent6", 6, "bg1", 7, "bg2", 8, "dk1", 9, "dk2", 10, "folHlink", 11, "hlink", 12, "lt1", 13, "lt2", 14, "phClr", 15, "tx1", 16, "tx2" });
        public ThemeColorAttribute() {

        }

        internal ThemeColorAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        /// <summary>
        /// n23AB, given line info and context, runs only when n23AA returns false for the
        /// seventeen-entry table.
        /// </summary>
        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }

    }
}
