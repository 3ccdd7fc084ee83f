/*
 * Parses an attribute value with a keyword-first rule, reusing the reading and error handling of
 * the inherited CSS attribute parser.
 */
namespace Dalronia.Xml.Xsl.Attributes
{
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using AttributeName2 = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class FallbackAttributeParser : PropertyAttributeBase
    {
        #region Constructor ------------------------------


        public FallbackAttributeParser(Tag propertyTag, Tag elementTag)
            : base(propertyTag, elementTag)
        {
        }


        #endregion

        #region Public methods ---------------------------

        public override void Parse(AttributeName2 cursor, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
        {
            // When TryReadKeyword reports success, the value is complete and nothing more runs; on
            // failure, the same cursor, node, line info and tree go to ParseInvalidValue.
            if (!TryReadKeyword(cursor, node))
            {
                ParseInvalidValue(cursor, node, lineInfo, context);
            }
        }

        #endregion
    }
}
