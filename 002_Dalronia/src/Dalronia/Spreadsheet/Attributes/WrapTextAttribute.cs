/*
 * Parses an attribute accepting around, auto, none, notBeside, through or tight, held as the
 * constants 0 through 5 in that order.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class WrapTextAttribute : EnumAttributeBase {
        public const int Around = 0;
        public const int Auto = 1;
        public const int None = 2;
        public const int NotBeside = 3;
        public const int Through = 4;
        public const int Tight = 5;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "around", 1, "auto", 2, "none", 3, "notBeside", 4, "through", 5, "tight" });
        public WrapTextAttribute() {

        }

        internal WrapTextAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        /// <summary>
        /// n23AA is tried first against the six-entry table; only when it returns false does n23AB
        /// get the cursor, node, line info and context.
        /// </summary>
        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
