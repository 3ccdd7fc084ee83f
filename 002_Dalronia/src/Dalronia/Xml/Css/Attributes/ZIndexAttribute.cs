using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// Parses a stacking order value, either a keyword or a whole number. It also serves as one
    /// part of a compound value.
    /// </summary>
    internal class ZIndexAttribute : CssAttributeParser, CompoundReader {
        public const int Inherit = 0;
        public const int Auto = 1;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "auto"
        );

        internal ZIndexAttribute(Tag tag, Tag parentTag)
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
            // A keyword is tried first, so "auto" and "inherit" are never read as numbers.
            // Anything else must be a whole number.
            if (!TryReadKeyword(input, node, keywords) && !TryReadInteger(input, node)) {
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
            // Keywords come before integers here too, and the order matches Parse. A null result
            // tells the compound caller that this part is absent.
            AttributeValue r = ReadKeyedValue(
                input, ref position, ref kind, node, keywords);
            if (r != null) {
                return r;
            }
            int value;
            if (input.TryReadInteger(ref position, out value)) {
                return new IntegerAttribute(value);
            }

            return null;
        }
    }
}
