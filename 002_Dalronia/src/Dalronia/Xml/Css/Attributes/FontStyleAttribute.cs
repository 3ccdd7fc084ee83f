using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// Font style keywords. The value is inherited and defaults to "normal".
    /// </summary>
    internal class FontStyleAttribute : CssAttributeParser, CompoundReader {
        public const int Inherit = 0;
        public const int Normal = 1;
        public const int Oblique = 2;
        public const int Italic = 3;
        public const int Backslant = 4;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "normal",
            2, "oblique",
            3, "italic",
            4, "backslant"
        );

        public FontStyleAttribute() { }

        public FontStyleAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        /// <summary>
        /// Показывает, наследуется ли значение разбираемого атрибута.
        /// </summary>
        public override bool Inherited => true;

        /// <summary>
        /// The default is looked up by keyword, so it depends on "normal" staying in the map.
        /// </summary>
        protected override AttributeValue DefaultValue => keywords["normal"];

        /// <summary>
        /// Разбор текущего атрибута, содержащего стиль начертания.
        /// </summary>
        /// <param name="input">Единица чтения, содержащая атрибут.</param>
        /// <param name="node">Свойства атрибутов, которые необходимо задать.</param>
        /// <param name="lineInfo">Информации о строке текущего обрабатываемого значения.</param>
        /// <param name="log">Логгер, куда
        ///необходимо выводить сообщения об ошибках.</param>
        public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            // DefinesValue is set only after a successful parse. A value that is logged leaves the
            // flag clear.
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, log);
                return;
            }

            ApplyFlags(node);
        }

        /// <summary>
        /// Читает комплексный атрибут из ридера.
        /// </summary>
        /// <param name="input">Ридер.</param>
        /// <param name="position">Позиция в единице.</param>
        public AttributeValue Read(ParseInput input, ref int position, ref int kind, IXmlNode node) {
            // The compound path does not set DefinesValue. A caller such as the font shorthand
            // does that itself.
            return ReadKeyedValue(input, ref position, ref kind, node, keywords);
        }

        /// <summary>
        /// Помечает значение текущего атрибута указанный как заданный явно.
        /// </summary>
        /// <param name="node">Свойства атрибутов, к которым относится
        ///текущий тэг.</param>
        public override void ApplyFlags(IXmlNode node) {
            node.Depth |= AttributeFlags.DefinesValue;
        }
    }
}
