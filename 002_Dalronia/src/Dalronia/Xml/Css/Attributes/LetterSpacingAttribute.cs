using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// Letter spacing takes "inherit", "normal" or a number, and cannot be read as part of a
    /// compound value.
    /// </summary>
    internal class LetterSpacingAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int Normal = 1;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "normal"
        );

        internal LetterSpacingAttribute(Tag tag, Tag parentTag)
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
            // A number is tried only after the keyword lookup fails. Any other input is logged and
            // leaves the node unchanged.
            if (!TryReadKeyword(input, node, keywords) && !TryReadNumber(input, node)) {
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }
    }
}
