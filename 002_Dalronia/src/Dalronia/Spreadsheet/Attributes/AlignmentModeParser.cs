/*
 * Turns an enumeration attribute text of "centered" or "match" into the integer code 0 or 1. When
 * the text matches neither choice, Parse passes the node and line information to
 * ReportInvalidValue instead.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of an enumeration
	/// <!-- centered							-->
	/// <!-- match							-->
	/// </summary>
	internal class AlignmentModeParser : EnumAttributeBase
	{
		public const int Centered = 0;
		public const int Match = 1;

		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(Centered, "centered",
				  Match, "match");

		public AlignmentModeParser()
		{
		}

		internal AlignmentModeParser(Tag elementTag, Tag attributeTag) :
			 base(elementTag, attributeTag)
		{
		}

		public override void Parse(CharCursor cursor, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext context)
		{
			// Returning on success keeps a matched value from also being reported.
			if(TryParseChoice(cursor, node, choices)) return;
			ReportInvalidValue(cursor, node, lineInfo, context);
		}
	}
}
