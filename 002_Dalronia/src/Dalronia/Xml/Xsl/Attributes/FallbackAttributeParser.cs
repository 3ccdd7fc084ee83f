namespace Dalronia.Xml.Xsl.Attributes
{
    internal class FallbackAttributeParser : PropertyAttributeBase
    {
        #region Constructor ------------------------------


        public FallbackAttributeParser(Tag propertyTag, Tag elementTag)
            : base(propertyTag, elementTag)
        {
        }


        #endregion

        #region Public methods ---------------------------

        public override void Parse(AttributeName2 cursor, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext context)
        {
            // Only a value that TryParseKeyword rejects reaches the invalid-value handling, which
            // also receives the source line information.
            if (!TryParseKeyword(cursor, node))
            {
                ParseInvalidValue(cursor, node, lineInfo, context);
            }
        }

        #endregion
    }
}
