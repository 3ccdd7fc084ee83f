using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// Width takes "inherit", "auto" or a number. As a compound reader it can also be read as part
    /// of a longer value.
    /// </summary>
    internal class WidthAttribute : CssAttributeParser, CompoundReader {
        public const int Inherit = 0;
        public const int Auto = 1;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "auto"
        );

        internal WidthAttribute(Tag tag, Tag parentTag)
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
        public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            // Keywords are tried before numbers, so "auto" is stored as a keyword and not as a
            // failed number.
            if (!TryReadKeyword(input, node, keywords) && !TryReadNumber(input, node)) {
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }

        /// <summary>
        /// Читает атрибут из ридера.
        /// </summary>
        /// <param name="input">Ридер.</param>
        /// <param name="position">Позиция в единице.</param>
        /// <param name="kind">Текущий тип атрибута.</param>
        /// <returns>Атрибут прочитанный из единицы.</returns>
        public AttributeValue Read(ParseInput input, ref int position, ref int kind, IXmlNode node) {
            // When no keyword matches, the same position is handed to the number reader, and its
            // null result marks the part as absent.
            AttributeValue r =
                ReadKeyedValue(input, ref position, ref kind, node, keywords);
            return r ?? ReadNumberValue(input, ref position, node);
        }
    }
}
