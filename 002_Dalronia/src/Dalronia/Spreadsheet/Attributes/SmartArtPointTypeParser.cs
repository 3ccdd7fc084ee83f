/*
 * Reads a point type attribute whose text is one of six short names, "asst", "doc", "node",
 * "parTrans", "pres" or "sibTrans", into the codes 0 to 5 in that order. Any other text is
 * reported as an invalid value.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of an enumeration
	/// <!-- asst													        -->
	/// <!-- doc													            -->
	/// <!-- node 														        -->
	/// <!-- parTrans										    -->
	/// <!-- pres													    -->
	/// <!-- sibTrans											    -->
	/// </summary>
	internal class SmartArtPointTypeParser : EnumAttributeBase
	{
		public const int Assistant = 0;
		public const int Document = 1;
		public const int Node = 2;
		public const int ParTrans = 3;
		public const int Presentation = 4;
		public const int SibTrans = 5;

		/// <summary>
		/// The abbreviated texts pair with the longer constant names, for example "asst" with
		/// Assistant and "pres" with Presentation.
		/// </summary>
		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(Assistant, "asst",
				  Document, "doc",
				  Node, "node",
				  ParTrans, "parTrans",
				  Presentation, "pres",
				  SibTrans, "sibTrans");

		public SmartArtPointTypeParser()
		{
		}

		internal SmartArtPointTypeParser(Tag elementTag, Tag attributeTag) :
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
