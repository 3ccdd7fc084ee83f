/*
 * Parses an attribute whose text is one of circle, comma, dot, none or underDot, mapped to the
 * constants 0 through 4 in that order.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class EmphasisMarkAttribute : EnumAttributeBase {
        public const int Circle = 0;
        public const int Comma = 1;
        public const int Dot = 2;
        public const int None = 3;
        public const int UnderDot = 4;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "circle", 1, "comma", 2, "dot", 3, "none", 4, "underDot" });
        public EmphasisMarkAttribute() {

        }

        internal EmphasisMarkAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        /// <summary>
        /// n23AA is tried first against the five-entry table; n23AB receives the line info and
        /// context only when that call returns false.
        /// </summary>
        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
