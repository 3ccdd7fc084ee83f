/*
 * Parses an attribute whose text is none, pinYin or stroke, held as None (0), PinYin (1) and
 * Stroke (2).
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class PhoneticAttribute : EnumAttributeBase {
        public const int None = 0;
        public const int PinYin = 1;
        public const int Stroke = 2;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "none", 1, "pinYin", 2, "stroke" });
        public PhoneticAttribute() {

        }

        internal PhoneticAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        /// <summary>
        /// n23AB, given line info and context, runs only when n23AA returns false for the
        /// three-entry table.
        /// </summary>
        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
