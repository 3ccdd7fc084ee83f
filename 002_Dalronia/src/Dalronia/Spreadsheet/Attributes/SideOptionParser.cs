/*
 * Parses the side option texts "bothSides", "largest", "left" and "right" into integer codes, and
 * reports any other text as an invalid value.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of an enumeration
	/// <!-- bothSides 		-->
	/// <!-- largest 		-->
	/// <!-- left 			-->
	/// <!-- right 			-->
	/// </summary>
	internal class SideOptionParser : EnumAttributeBase
	{
		/// <summary>
		/// Codes run from 1 to 4 with "bothSides" at 4, so no text yields 0 and the list order does
		/// not match the code order.
		/// </summary>
		public const int BothSides = 4;
		public const int Largest = 1;
		public const int Left = 2;
		public const int Right = 3;

		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(BothSides, "bothSides",
				  Largest, "largest",
				  Left, "left",
				  Right, "right");

		public SideOptionParser()
		{
		}

		internal SideOptionParser(Tag elementTag, Tag attributeTag) :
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
