/*
 * Turns the attribute text "queryTable", "worksheet" or "xml" into the code 0, 1 or 2, and reports
 * text outside these three as an invalid value.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of an enumeration
	/// <!-- queryTable	 						    		-->
    /// <!-- worksheet 										-->
    /// <!-- xml 									        -->
    /// </summary>
    internal class SourceTypeParser : EnumAttributeBase
	{
		public const int QueryTable = 0;
		public const int Worksheet = 1;
		public const int Xml = 2;

		/// <summary>
		/// Constants and texts appear in the same order, so each text's code is its position in the
		/// list.
		/// </summary>
		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(QueryTable, "queryTable",
                  Worksheet, "worksheet",
                  Xml, "xml");

		public SourceTypeParser()
		{
		}

		internal SourceTypeParser(Tag elementTag, Tag attributeTag) :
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
