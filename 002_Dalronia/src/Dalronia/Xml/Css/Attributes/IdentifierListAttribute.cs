/*
 * Parses either the keyword inherit or none, or a list of identifiers each optionally followed by
 * an integer; for example, "a 2 b" gives [a, 2, b]. The list is stored only when it holds at least
 * one item and no other text follows, and it then also sets bit 8192 in the node's Depth. Any
 * other input is reported as invalid.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class IdentifierListAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int None = 1;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "none"
        );

        internal IdentifierListAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        /// <summary>
        /// Разбор атрибута, содержащий список идентификаторов.
        /// </summary>
        /// <param name="input">Единица чтения, содержащая значение атрибута.</param>
        /// <param name="node">Свойства атрибутов, которые необходимо задать.</param>
        /// <param name="lineInfo">Информации о строке текущего обрабатываемого значения.</param>
        /// <param name="log">Логгер, куда
        ///необходимо выводить сообщения об ошибках.</param>
        public override void Parse(
            ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            if (TryReadKeyword(input, node, keywords)) {
                return;
            }

            int i = 0;
            ListAttribute ff = new ListAttribute();
            // Stops at end of input or at the first position where no identifier starts, leaving i
            // there so the check below sees the leftover text.
            while (input.SkipWhitespace(ref i)) {
                StringAttribute item = ReadIdentifier(input, ref i);
                AttributeValue ari = item;
                if (item == null) {
                    break;
                }

                ff.Items.Add(ari);

                // The integer is optional; when none is read, the next round tries another
                // identifier.
                ari = ReadInteger(input, ref i, node);
                if (ari != null) {
                    ff.Items.Add(ari);
                }
            }

            if (ff.Items.Count > 0 && !input.SkipWhitespace(ref i)) {
                node.Attributes[this] = ff;
                node.Depth |= 8192;
            }
            else {
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }

        /// <summary>
        /// When no identifier starts at position, returns null having skipped only whitespace;
        /// otherwise position moves to just past the identifier.
        /// </summary>
        static StringAttribute ReadIdentifier(ParseInput input, ref int position) {
            input.SkipWhitespace(ref position);

            int l = input.GetIdentifierLength(position);
            int start = position;

            position += l;

            return l > 0 ? new StringAttribute(input.ToString(start, l)) : null;
        }
    }
}
