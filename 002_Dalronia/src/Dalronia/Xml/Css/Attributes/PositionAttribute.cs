/*
 * Parses a position value as inherit, static, relative, absolute or fixed, coded 0 to 4. A
 * successful Parse calls ApplyFlags, which sets bit value 64 in the node's Depth, and a failed one
 * calls ReportInvalidValue. The default value is the table entry for static, fetched once in the
 * constructor.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Collections;
    using Dalronia.Xml.Styles;

    public class PositionAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Static = 1;
        public const int Relative = 2;
        public const int Absolute = 3;
        public const int Fixed = 4;
        private readonly AttributeValue defaultValue;
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(new object[] { 0, "inherit", 1, "static", 2, "relative", 3, "absolute", 4, "fixed" });

        public PositionAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {
            this.defaultValue = this.keywords["static"];
        }

        public override void Parse(ParseContext text, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            if (this.TryReadKeyword(text, node, this.keywords))
            {
                this.ApplyFlags(node);
            }
            else
            {
                this.ReportInvalidValue(text, node, lineInfo, errorHandler);
            }
        }

        public override void ApplyFlags(ElementNode node)
        {
            // 64 is a different bit from the 4 set by the font parsers, so both can be present in
            // Depth at once.
            node.Depth |= 64;
        }

        protected override AttributeValue DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
        }
    }
}
