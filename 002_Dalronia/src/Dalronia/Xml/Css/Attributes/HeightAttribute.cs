using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// Height is a number, "auto" or "inherit". It is inherited and defaults to "auto".
    /// </summary>
    internal class HeightAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int Auto = 1;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "auto"
        );

        public HeightAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        /// <summary>
        /// Показывает, наследуется ли значение разбираемого атрибута.
        /// </summary>
        public override bool Inherited => true;

        /// <summary>
        /// Возвращает значение атрибута, используемое при отсутствии
        ///данного атрибута.
        /// </summary>
        protected override AttributeValue DefaultValue => keywords["auto"];

        /// <summary>
        /// Разбор атрибута.
        /// </summary>
        /// <param name="input">Единица чтения, содержащая атрибут.</param>
        /// <param name="node">Свойства атрибутов, которые необходимо задать.</param>
        /// <param name="lineInfo">Информации о строке текущего обрабатываемого значения.</param>
        /// <param name="log">Логгер, куда
        ///необходимо выводить сообщения об ошибках.</param>
        public override void Parse(
            ParseInput input,
            IXmlNode node,
            IXmlLineInfo lineInfo,
            XmlTree log)
        {
            // The number is tried before the keywords, and a value that matches neither is logged.
            if (!TryReadNumber(input, node) && !TryReadKeyword(input, node, keywords))
            {
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }
    }
}
