using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// Marker style keywords, usable on their own or as a part of a compound value.
    /// </summary>
    internal class MarkerStyleAttribute : CssAttributeParser, CompoundReader {
        public const int Inherit = 0; 
        public const int None = 1; 
        public const int Accent = 2; 
        public const int Dot = 3; 
        public const int Circle = 4; 
        public const int Disc = 5; 

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "none",
            2, "accent",
            3, "dot",
            4, "circle",
            5, "disc"
        );

        internal MarkerStyleAttribute(Tag tag, Tag parentTag)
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
            // Returns null when no marker keyword matches, which lets a compound caller try
            // another reader.
            return ReadKeyedValue(input, ref position, ref kind, node, keywords);
        }
    }
}
