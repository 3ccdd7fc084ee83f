/*
 * Parses a flip value given as one of the keywords none, x, xy or y, and reports it as invalid
 * when it is none of them.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ValueAttribute = Dalronia.Xml.IAttribute;
    internal class FlipProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int None = 0;
        public const int X = 1;
        public const int XY = 2;
        public const int Y = 3;
        /// <summary>
        /// Keyword map whose codes 0 to 3 match the None, X, XY and Y constants.
        /// </summary>
        private readonly global::Dalronia.Collections.StringKeyDictionary<ValueAttribute> values = global::Dalronia.Xml.AttributeFactory.CreateAttributeMap(
            0, 
            "none", 
            1, 
            "x", 
            2, 
            "xy", 
            3, 
            "y");

        internal FlipProperty(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            // When no keyword matches, the error is reported through the handler together with the
            // line info.
            if (!TryReadKeyword(
                context,
                node,
                values))
            {
                ReportInvalidValue(
                    context,
                    node,
                    lineInfo,
                    errorHandler);
            }
        }
    }
}
