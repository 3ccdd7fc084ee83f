/*
 * Decodes a short position code, "ctr", "dec", "l" or "r", into the codes 0 to 3 for center,
 * decimal, left and right. Text outside the table goes to ReportInvalidValue.
 */
using System;

using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of an enumeration
	/// <!-- ctr  							-->
	/// <!-- dec 										-->
	/// <!-- l 										         -->
	/// <!-- r 										         -->
	/// </summary>
	internal class PositionCodeParser : EnumAttributeBase
	{
		public const int Center = 0;
		public const int Decimal = 1;
		public const int Left = 2;
		public const int Right = 3;

		/// <summary>
		/// Each code pairs with the short text that selects it; adding a value means a new constant
		/// and a new pair here.
		/// </summary>
		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(Center, "ctr",
                  Decimal, "dec",
                  Left, "l",
                  Right, "r");

		public PositionCodeParser()
		{
		}

		internal PositionCodeParser(Tag elementTag, Tag attributeTag) :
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
