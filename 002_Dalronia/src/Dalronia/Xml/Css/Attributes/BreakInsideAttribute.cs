/*
 * Parses the keywords inherit, auto and avoid into values coded 0 to 2, matching the constants,
 * and reports any other value as invalid.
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
    public class BreakInsideAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int Avoid = 2;

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "avoid");

        internal BreakInsideAttribute(Tag name, Tag parentName) : base(name, parentName)
        {
        }

        /// <summary>
        /// Only a keyword is accepted; no number or length is tried before the value is reported.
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
