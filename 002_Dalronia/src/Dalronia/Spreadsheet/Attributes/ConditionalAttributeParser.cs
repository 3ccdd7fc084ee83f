using System.Xml;
using Dalronia.Xml;
using Dalronia.Xml.Formatting;
using Dalronia.Xml.Tags;

namespace Dalronia.Spreadsheet.Attributes
{
	internal class ConditionalAttributeParser : EnumAttributeBase
	{
		/// <summary>
		///	Конструктор по умолчанию.
		/// </summary>
		public ConditionalAttributeParser() : base()
		{
		}

		/// <summary>
		///	Конструктор.
		/// </summary>
		/// <param name="hostTag">
		///	Тэг, которому принадлежит атрибут.
		/// </param>
		/// <param name="parentTag">
		///	Родительский тэг обрабатываемого тэга.
		/// </param>
		internal ConditionalAttributeParser(Tag hostTag, Tag parentTag) : base(hostTag, parentTag)
		{
		}

		public override void Parse(ParserContext convertParams, Dalronia.Xml.XmlNode attribute, IXmlLineInfo info, Dalronia.Xml.ParseContext attributes)
		{
			// Only when TryParseConditional returns false does the standard base-class value
			// parsing run, so a value it handles is never parsed twice.
			if (TryParseConditional(convertParams, attribute) == false)
				ParseValue(convertParams, attribute, info, attributes);
		}
	}
}
