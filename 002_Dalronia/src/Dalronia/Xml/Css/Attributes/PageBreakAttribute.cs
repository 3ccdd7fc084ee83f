using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// Break keywords. As a compound reader it also accepts them inside a longer value.
    /// </summary>
    internal class PageBreakAttribute : CssAttributeParser, CompoundReader {
        public const int Inherit = 0;
        public const int Before = 1;
        public const int After = 2;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "before",
            2, "after"
        );

        internal PageBreakAttribute(Tag tag, Tag parentTag)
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
            if (!TryReadKeyword(input, node, keywords)) {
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
            // Only the keywords are accepted, and null means no keyword at this position.
            return ReadKeyedValue(input, ref position, ref kind, node, keywords);
        }
    }
}
