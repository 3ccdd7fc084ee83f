/*
 * Reads one of four attribute texts, "allAtOnce", "cust", "p" or "whole", into the codes 0 to 3 in
 * that order. Parse tries the choice table first and falls back to reporting the value as invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of an enumeration
    /// <!-- allAtOnce        	 						-->
    /// <!-- cust 											-->
    /// <!-- p 									        -->
    /// <!-- whole 											-->
    /// </summary>
    internal class BuildTypeParser : EnumAttributeBase
	{
		public const int AllAtOnce = 0;
		public const int Cust = 1;
		public const int Partial = 2;
		public const int Whole = 3;

		/// <summary>
		/// The short text "p" is the one that yields Partial, code 2.
		/// </summary>
		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(AllAtOnce, "allAtOnce",
				  Cust, "cust",
				  Partial, "p",
				  Whole, "whole");

		public BuildTypeParser()
		{
		}

		internal BuildTypeParser(Tag elementTag, Tag attributeTag) :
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
