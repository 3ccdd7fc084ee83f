/*
 * Converts the attribute text "indent" or "margin" into an integer code, and reports any other
 * text as invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of an enumeration
	/// <!-- indent 							 -->
	/// <!-- margin 								 -->
	/// </summary>
	internal class IndentMarginParser : EnumAttributeBase
	{
		/// <summary>
		/// Codes are not zero-based: "indent" yields 2 and "margin" yields 1, and no text here
		/// yields 0.
		/// </summary>
		public const int Indent = 2;
		public const int Margin = 1;

		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(Indent, "indent",
				  Margin, "margin");

		public IndentMarginParser()
		{
		}

		internal IndentMarginParser(Tag elementTag, Tag attributeTag) :
			 base(elementTag, attributeTag)
		{
		}

		public override void Parse(CharCursor cursor, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext context)
		{
			if(TryParseChoice(cursor, node, choices)) return;
			ReportInvalidValue(cursor, node, lineInfo, context);
		}
	}
}
