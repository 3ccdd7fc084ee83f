namespace Dalronia.Layout.Attributes
{
	using FormatTemplate = Dalronia.Xml.ParseContext;
	using NamedAttributeParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using Dalronia.Xml;
	using Dalronia.Xml.Attributes;

	/// <summary>
	/// <![CDATA[Класс для анализа атрибута, значение которого задано списком операндов через запятую.]]>
	/// </summary>
	internal class AttributeListParser : NamedAttributeParser
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="AttributeListParser" />.
		/// </summary>
		/// <param name="prefix">Префикс пространства имён.</param>
		/// <param name="localName">Имя атрибута.</param>
		internal AttributeListParser(Tag prefix, Tag localName)
			: base(prefix, localName)
		{
		}

		/// <summary>
		/// Анализирует значение атрибута как список операндов, разделённых запятыми.
		/// Количество операндов должно быть кратно четырём, иначе значение считается некорректным.
		/// </summary>
		/// <param name="value">Объект, в котором находится значение атрибута.</param>
		/// <param name="node">Каркасный элемент.</param>
		/// <param name="lineInfo">Информация о строке.</param>
		/// <param name="tree">Дерево, в которое следует добавить сообщения
		/// об ошибках в случае некорректного значения атрибута.</param>
		public override void Parse(FormatTemplate value, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			int position = 0;
			OperandListAttribute list = new OperandListAttribute();
			while (value.SkipSeparator(',', ref position))
			{
				OperandAttribute operand;
				// A null operand ends the loop; operands read before it stay in the list and are
				// counted below.
				if ((operand = GuideValueAttribute.ParseOperandNoName(value, ref position)) == null)
					break;
				list.Items.Add(operand);
			}
			// Zero operands passes this check, so an empty value stores an empty list. A count
			// such as 3 or 5 reports an error and leaves the node's attribute unset.
			if (list.Items.Count % 4 != 0)
			{
				ReportUnknownValue(value, node, lineInfo, tree);
				return;
			}
			node.Attributes[this] = list;
		}
	}
}
