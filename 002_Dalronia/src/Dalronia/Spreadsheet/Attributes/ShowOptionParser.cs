/*
 * Maps the attribute text "always" to code 0 and "none" to code 1, and reports any other text as
 * invalid together with its line information.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of an enumeration
	/// <!-- always  	 						-->
	/// <!-- none 											-->
	/// </summary>
	internal class ShowOptionParser : EnumAttributeBase
	{
		public const int Always = 0;
		public const int None = 1;

		/// <summary>
		/// The table is an instance field, built once for each parser when it is created.
		/// </summary>
		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(Always, "always",
				  None, "none");

		public ShowOptionParser()
		{
		}

		internal ShowOptionParser(Tag elementTag, Tag attributeTag) :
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
