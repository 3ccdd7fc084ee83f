/*
 * Parses the alignment attribute of a spreadsheet element, turning the texts center, left and
 * right into the codes 0, 1 and 2, which match the constants below.
 */
namespace Dalronia.Spreadsheet.Attributes
{
    internal class AlignmentAttribute : EnumAttributeBase
    {
        #region Constants

        public const int Center = 0;
        public const int Left = 1;
        public const int Right = 2;

        #endregion

        private readonly Dalronia.Collections.ChoiceCollection<Dalronia.Xml.AttributeValue> choices = Dalronia.Xml.AttributeName.CreateChoices(new object[]{(object) 0, "center", (object) 1, "left", (object) 2, "right"});
        
        #region Constructors

        public AlignmentAttribute()
            : base() 
		{
		}

		internal AlignmentAttribute(Tag parentTag, Tag rootTag) 
		:base(parentTag, rootTag)
		{
		}

        #endregion

        #region Public Methods

        public override void Parse(CharCursor cursor,Dalronia.Xml.XmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext context)
		{
			// Any text other than the three choices is passed to ParseUnknownValue with the line
			// info and context instead of being rejected here.
			if (!TryParseChoice(cursor,node, this.choices)){
				ParseUnknownValue(cursor,node, lineInfo, context);
	    	}
		}
        #endregion
    }
}
