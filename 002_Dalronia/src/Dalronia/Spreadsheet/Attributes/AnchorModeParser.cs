/*
 * Maps the attribute text "fixed" to code 0 and "relative" to code 1 through a choice table, and
 * reports any other text as an invalid value with its line information.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of an enumeration
	/// <!-- fixed  							-->
	/// <!-- relative 										-->
	/// </summary>
	internal class AnchorModeParser : EnumAttributeBase
	{
		public const int Fixed = 0;
		public const int Relative = 1;

		/// <summary>
		/// Built once per parser instance; field initializers run for both constructors, so each
		/// constructor gets the same table.
		/// </summary>
		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(Fixed, "fixed",
                  Relative, "relative");

		public AnchorModeParser()
		{
		}

		internal AnchorModeParser(Tag elementTag, Tag attributeTag) :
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
