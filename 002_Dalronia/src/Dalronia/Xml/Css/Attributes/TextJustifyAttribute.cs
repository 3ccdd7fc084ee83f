/*
 * Parses the text-justify keywords into codes 0 to 7 matching the constants: inherit, auto,
 * inter-word, newspaper, inter-ideograph, distribute, inter-cluster and kashida. Any other value
 * is reported as invalid.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    public class TextJustifyAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int InterWord = 2;
        public const int Newspaper = 3;
        public const int InterIdeograph = 4;
        public const int Distribute = 5;
        public const int InterCluster = 6;
        public const int Kashida = 7;

        /// <summary>
        /// Codes and keywords alternate in this call, so adding a keyword means adding both a
        /// constant and a matching pair here.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "inter-word", 3, "newspaper", 4, "inter-ideograph", 5, "distribute", 6, "inter-cluster", 7, "kashida");

        internal TextJustifyAttribute(Tag name, Tag parentName) : base(name, parentName)
        {
        }

        /// <summary>
        /// Only a keyword is accepted; numbers and lengths go straight to the error report.
        /// </summary>
        public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler errors)
        {
            if (!TryReadKeyword(context, element, keywords))
            {
                ReportInvalidValue(context, element, lineInfo, errors);
            }
        }
    }
}
