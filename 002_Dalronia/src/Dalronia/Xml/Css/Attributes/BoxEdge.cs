using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    // Defines which edge of the box is used.
    public class BoxEdge : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        /// <summary>
        /// These codes must match the numbers paired with each keyword in the values map below.
        /// </summary>
        public const int Inherit = 0;
        public const int None = 1;
        public const int MarginEdge = 2;
        public const int BorderEdge = 3;
        public const int PaddingEdge = 4;
        public const int ContentEdge = 5;

        // A set of values that identifies an attribute value.
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "none",
            2, "margin-edge",
            3, "border-edge",
            4, "padding-edge",
            5, "content-edge");

        internal BoxEdge(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag)
        { }

        // Read the box edge attribute.
        public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            // Try to read as a value.
            if (!TryReadKeyword(context, node, values))
            {
                // Only the listed edge keywords are accepted; other input is reported and the node
                // is left unchanged.
                ReportInvalidValue(context, node, lineInfo, errorHandler);
                return;
            }
        }
    }
}
