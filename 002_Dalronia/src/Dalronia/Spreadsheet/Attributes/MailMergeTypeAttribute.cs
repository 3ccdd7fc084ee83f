/*
 * Parses an attribute naming one of six kinds (catalog, email, envelopes, fax, formLetters or
 * mailingLabels), stored as the constants 0 through 5 in that order.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class MailMergeTypeAttribute : EnumAttributeBase {
        public const int Catalog = 0;
        public const int Email = 1;
        public const int Envelopes = 2;
        public const int Fax = 3;
        public const int FormLetters = 4;
        public const int MailingLabels = 5;
        /// <summary>
        /// Each integer in the array is followed by its token, and the integers line up with the
        /// constants above, which callers compare against.
        /// </summary>
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "catalog", 1, "email", 2, "envelopes", 3, "fax", 4, "formLetters", 5, "mailingLabels" });
        public MailMergeTypeAttribute() {

        }

        internal MailMergeTypeAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
