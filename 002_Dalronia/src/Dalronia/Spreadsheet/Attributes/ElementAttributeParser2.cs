namespace Dalronia.Spreadsheet.Attributes {
	internal class ElementAttributeParser2: EnumAttributeBase {
		public ElementAttributeParser2() {
		}

		internal ElementAttributeParser2(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) {
		}

		/// <summary>
		/// Этот метод вызывается парсером для анализа специфического тега.
		/// </summary>
		/// <param name="context">Runtime-контекст.</param>
		/// <param name="node">Узел XML-документа.</param>
		/// <param name="lineInfo">Интерфейс для запроса информации об ошибках.</param>
		/// <param name="parseContext">Текущий контекст парсинга.</param>
		public override void Parse(ParserContext context, Dalronia.Xml.XmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext parseContext) {
			// Order matters: the indirect reading runs only when the direct one returns false, and
			// the general parse runs only when both return false.
			if (!TryParseDirect(context, node) && !TryParseIndirect(context, node)) {
				ParseFallback(context, node, lineInfo, parseContext);
			}
		}
	}
}
