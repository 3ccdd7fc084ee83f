/*
 * Parses a data type attribute whose text names a type such as bool, bstr, i4, r8 or variant,
 * giving the codes 0 to 16 defined below. Parse matches the fixed choices and otherwise defers to
 * ParseUnknownValue.
 */
namespace Dalronia.Spreadsheet.Attributes
{
    internal class DataTypeAttribute : EnumAttributeBase
    {
        #region Constants

        public const int Bool = 0;
        public const int BStr = 1;
        public const int Cy = 2;
        public const int Date = 3;
        public const int Decimal = 4;
        public const int Error = 5;
        public const int I1 = 6;
        public const int I2 = 7;
        public const int I4 = 8;
        public const int Int = 9;
        public const int R4 = 10;
        public const int R8 = 11;
        public const int UI1 = 12;
        public const int UI2 = 13;
        public const int UI4 = 14;
        public const int UInt = 15;
        public const int Variant = 16;

        #endregion

        /// <summary>
        /// The texts are lower-case, and each is preceded by its code; for example, "ui4" gives 14
        /// and "uint" gives 15, the values of UI4 and UInt. The list must keep the code-then-text
        /// order.
        /// </summary>
        private readonly Dalronia.Collections.ChoiceCollection<Dalronia.Xml.AttributeValue> choices = Dalronia.Xml.AttributeName.CreateChoices(new object[]{(object) 0, "bool", (object) 1, "bstr", (object) 2, "cy", (object) 3, "date", (object) 4, "decimal", (object) 5, "error", (object) 6, "i1", (object) 7, "i2", (object) 8, "i4", (object) 9, "int", (object) 10, "r4", (object) 11, "r8", (object) 12, "ui1", (object) 13, "ui2", (object) 14, "ui4", (object) 15, "uint", (object) 16, "variant"});
        
        #region Constructors

        public DataTypeAttribute()
            : base() 
		{
		}

		internal DataTypeAttribute(Tag parentTag, Tag rootTag) 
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
