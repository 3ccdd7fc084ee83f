/*
 * Parses an attribute that takes one of five placement keywords. The numbers do not start at zero:
 * "inside" through "right" map to 1 to 4, while "center" maps to 5.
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
    public class FloatAlignment : EnumAttributeBase
    {
        public const int Center = 5; // "center" 
        public const int Inside = 1; // "inside" 
        public const int Left = 2; // "left" 
        public const int Outside = 3; // "outside" 
        public const int Right = 4; // "right" 

        /// <summary>
        /// No keyword maps to 0, so 0 never comes from a successful parse. Keep these numbers in
        /// step with the constants.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> values
            = AttributeFactory.CreateAttributeMap(
                5, "center",
                1, "inside",
                2, "left",
                3, "outside",
                4, "right");

        internal FloatAlignment(Tag name, Tag ns) : base(name, ns)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // An unmatched keyword goes to ReportInvalidValue instead of stopping the parse.
            if (!this.TryReadKeyword(context, node, values))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

}
