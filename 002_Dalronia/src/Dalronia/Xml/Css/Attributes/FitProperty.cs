/*
 * Parses an attribute whose value must be one of five keywords, inherit, fill, none, meet or
 * slice, coded 0 to 4 to match the public constants. Parse calls ReportInvalidValue when
 * TryReadKeyword finds no match, and unlike the list style parsers this class defines no Read
 * method of its own.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Collections;
    using Dalronia.Xml.Styles;
    using System.Xml;

    public class FitProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Fill = 1;
        public const int None = 2;
        public const int Meet = 3;
        public const int Slice = 4;
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(new object[] { 0, "inherit", 1, "fill", 2, "none", 3, "meet", 4, "slice" });

        internal FitProperty(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {
        }

        public override void Parse(ParseContext text, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            if (!this.TryReadKeyword(text, node, this.keywords))
            {
                this.ReportInvalidValue(text, node, lineInfo, errorHandler);
            }
        }
    }
}
