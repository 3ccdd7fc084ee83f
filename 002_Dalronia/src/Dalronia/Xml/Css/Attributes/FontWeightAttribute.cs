using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// Font weight keywords. The nine weights from 100 to 900 are also keyword entries that carry
    /// integer values.
    /// </summary>
    internal class FontWeightAttribute : CssAttributeParser, CompoundReader { 
        public const int Inherit = 0; 
        public const int Normal = 1; 
        public const int Bold = 2; 
        public const int Bolder = 3; 
        public const int Lighter = 4; 

        /// <summary>
        /// Numbers are matched as text, so only those nine exact spellings are accepted. "450" and
        /// "0700" fail.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "normal",
            2, "bold",
            3, "bolder",
            4, "lighter",
            new IntegerAttribute(100), "100",
            new IntegerAttribute(200), "200",
            new IntegerAttribute(300), "300",
            new IntegerAttribute(400), "400",
            new IntegerAttribute(500), "500",
            new IntegerAttribute(600), "600",
            new IntegerAttribute(700), "700",
            new IntegerAttribute(800), "800",
            new IntegerAttribute(900), "900"
        );

        public FontWeightAttribute() { }

        public FontWeightAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        /// <summary>
        /// Показывает, наследуется ли значение разбираемого атрибута.
        /// </summary>
        public override bool Inherited => true;

        /// <summary>
        /// Разбор атрибута, содержащий насыщенность шрифта.
        /// </summary>
        /// <param name="input">Единица чтения, содержащая атрибут.</param>
        /// <param name="node">Свойства атрибутов, которые необходимо задать.</param>
        /// <param name="lineInfo">Информации о строке текущего обрабатываемого значения.</param>
        /// <param name="log">Логгер, куда
        ///необходимо выводить сообщения об ошибках.</param>
        public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            // DefinesValue is set only after a keyword is accepted, and a rejected value is
            // logged.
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
            // Returns null when no keyword or listed weight matches, so other readers can try that
            // position.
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
