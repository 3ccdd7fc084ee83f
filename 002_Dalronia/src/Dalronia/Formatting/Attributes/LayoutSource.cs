/*
 * Parses an attribute that names one of two sources, with "layout" mapping to 0 and "parent"
 * mapping to 1. The keyword map is built once for each instance.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
    public class LayoutSource : EnumAttributeBase
    {
        public const int Layout = 0; // "layout" 
        public const int Parent = 1; // "parent" 

        /// <summary>
        /// The pairs must agree with the Layout and Parent constants, because callers test the
        /// parsed number against them.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> values
            = AttributeFactory.CreateAttributeMap(
                0, "layout",
                1, "parent");

        internal LayoutSource(Tag name, Tag ns) : base(name, ns)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Any other text is reported as invalid through ReportInvalidValue.
            if (!this.TryReadKeyword(context, node, values))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

}
