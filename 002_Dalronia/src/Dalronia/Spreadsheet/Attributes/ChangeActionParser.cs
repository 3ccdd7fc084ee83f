/*
 * Accepts the attribute text "add" or "delete", yielding code 0 or 1, and reports anything else as
 * invalid through the base class's ReportInvalidValue.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of an enumeration
	/// <!-- add													              -->
	/// <!-- delete												          -->
	/// </summary>
	internal class ChangeActionParser : EnumAttributeBase
	{
		public const int Add = 0;
		public const int Delete = 1;

		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(Add, "add",
				  Delete, "delete");

		public ChangeActionParser()
		{
		}

		internal ChangeActionParser(Tag elementTag, Tag attributeTag) :
			 base(elementTag, attributeTag)
		{
		}

		public override void Parse(CharCursor cursor, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext context)
		{
			// Only a failed TryParseChoice reaches the error report; a matched value returns at
			// once.
			if(TryParseChoice(cursor, node, choices)) return;
			ReportInvalidValue(cursor, node, lineInfo, context);
		}
	}
}
