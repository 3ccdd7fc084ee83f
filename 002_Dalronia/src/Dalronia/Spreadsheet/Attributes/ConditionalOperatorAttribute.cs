/*
 * Parses the type of a spreadsheet conditional formatting rule, turning eighteen known texts such
 * as cellIs, colorScale or top10 into the integer codes 0 to 17. The codes follow the alphabetical
 * order of the texts, which is why the constants above run from AboveAverage to UniqueValues.
 * Parse checks the fixed list and hands every other text to the base class's unknown-value
 * handling.
 */
namespace Dalronia.Spreadsheet.Attributes
{
    internal class ConditionalOperatorAttribute : EnumAttributeBase
    {
        #region Constants

        public const int AboveAverage = 0;
        public const int BeginsWith = 1;
        public const int CellIs = 2;
        public const int ColorScale = 3;
        public const int ContainsBlanks = 4;
        public const int ContainsErrors = 5;
        public const int ContainsText = 6;
        public const int DataBar = 7;
        public const int DuplicateValues = 8;
        public const int EndsWith = 9;
        public const int Expression = 10;
        public const int IconSet = 11;
        public const int NotContainsBlanks = 12;
        public const int NotContainsErrors = 13;
        public const int NotContainsText = 14;
        public const int TimePeriod = 15;
        public const int Top10 = 16;
        public const int UniqueValues = 17;

        #endregion

        /// <summary>
        /// Each code precedes its text: for example, (object)16 pairs with "top10" and (object)17
        /// with "uniqueValues", matching Top10 and UniqueValues. A new entry must keep the
        /// code-then-text order and agree with its constant.
        /// </summary>
        private readonly Dalronia.Collections.ChoiceCollection<Dalronia.Xml.AttributeValue> choices = Dalronia.Xml.AttributeName.CreateChoices(new object[]{(object)0, "aboveAverage", (object)1, "beginsWith", (object)2, "cellIs", (object)3, "colorScale", (object)4, "containsBlanks", (object)5, "containsErrors", (object)6, "containsText", (object)7, "dataBar", (object)8, "duplicateValues", (object)9, "endsWith", (object)10, "expression", (object)11, "iconSet", (object)12, "notContainsBlanks", (object)13, "notContainsErrors", (object)14, "notContainsText", (object)15, "timePeriod", (object)16, "top10", (object)17, "uniqueValues"});
        
        #region Constructors

        public ConditionalOperatorAttribute()
            : base() 
		{
		}

		internal ConditionalOperatorAttribute(Tag parentTag, Tag rootTag) 
		:base(parentTag, rootTag)
		{
		}

        #endregion

        #region Public Methods

        public override void Parse(CharCursor cursor,Dalronia.Xml.XmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext context)
		{
			if (!TryParseChoice(cursor,node, this.choices)){
				ParseUnknownValue(cursor,node, lineInfo, context);
	    	}
		}
        #endregion
    }
}
