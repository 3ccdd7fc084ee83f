/*
 * Maps the fourteen border line-style texts of a spreadsheet attribute, dashDot through thin, to
 * the codes 0 to 13. Parse tries this fixed choice list first and passes any other text on to the
 * shared unknown-value handling.
 */
namespace Dalronia.Spreadsheet.Attributes
{
    internal class BorderStyleAttribute : EnumAttributeBase
    {
        #region Constants

        public const int DashDot = 0;
        public const int DashDotDot = 1;
        public const int Dashed = 2;
        public const int Dotted = 3;
        public const int Double = 4;
        public const int Hair = 5;
        public const int Medium = 6;
        public const int MediumDashDot = 7;
        public const int MediumDashDotDot = 8;
        public const int MediumDashed = 9;
        public const int None = 10;
        public const int SlantDashDot = 11;
        public const int Thick = 12;
        public const int Thin = 13;

        #endregion

        /// <summary>
        /// The codes follow the same alphabetical order as the constants above, so "medium" gives 6
        /// and "none" gives 10. Adding a style means updating both the constants and this list.
        /// </summary>
        private readonly Dalronia.Collections.ChoiceCollection<Dalronia.Xml.AttributeValue> choices = Dalronia.Xml.AttributeName.CreateChoices(new object[]{(object) 0, "dashDot", (object) 1, "dashDotDot", (object) 2, "dashed", (object) 3, "dotted", (object) 4, "double", (object) 5, "hair", (object) 6, "medium", (object) 7, "mediumDashDot", (object) 8, "mediumDashDotDot", (object) 9, "mediumDashed", (object) 10, "none", (object) 11, "slantDashDot", (object) 12, "thick", (object) 13, "thin"});
        
        #region Constructors

        public BorderStyleAttribute()
            : base() 
		{
		}

		internal BorderStyleAttribute(Tag parentTag, Tag rootTag) 
		:base(parentTag, rootTag)
		{
		}

        #endregion

        #region Public Methods

        public override void Parse(CharCursor cursor,Dalronia.Xml.XmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext context)
		{
			// Text outside the list goes to ParseUnknownValue together with the line info and
			// context.
			if (!TryParseChoice(cursor,node, this.choices)){
				ParseUnknownValue(cursor,node, lineInfo, context);
	    	}
		}
        #endregion
    }
}
