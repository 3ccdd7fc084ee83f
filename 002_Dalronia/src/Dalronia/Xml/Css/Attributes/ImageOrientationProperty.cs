/*
 * Parses an image orientation value as the keyword inherit or auto, coded 0 and 1, or else as a
 * number through TryReadNumber. The keyword table is tried first, and ReportInvalidValue is called
 * only when both readers fail.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Xml.Styles;
    using System.Xml;

    public class ImageOrientationProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto");

        internal ImageOrientationProperty(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {
        }

        public override void Parse(ParseContext text, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            if (!this.TryReadKeyword(text, node, this.keywords) && !this.TryReadNumber(text, node))
            {
                this.ReportInvalidValue(text, node, lineInfo, errorHandler);
            }
        }
    }
}
