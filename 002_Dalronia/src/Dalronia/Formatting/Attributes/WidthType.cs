/*
 * Parses a width-kind attribute into the numbers 1 to 4: "auto" gives 1, "dxa" gives 2, "nil"
 * gives 3 and "pct" gives 4. No keyword maps to 0.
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
    public class WidthType : EnumAttributeBase
    {
        public const int Auto = 1; // "auto" 
        public const int Dxa = 2; // "dxa" 
        public const int Nil = 3; // "nil" 
        public const int Percent = 4; // "pct" 

        /// <summary>
        /// Because numbering starts at 1, a stored 0 cannot have come from a successful parse. Keep
        /// the pairs equal to the constants.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> values
            = AttributeFactory.CreateAttributeMap(
                1, "auto",
                2, "dxa",
                3, "nil",
                4, "pct");

        internal WidthType(Tag name, Tag ns) : base(name, ns)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // When the text is not one of the four keywords, ReportInvalidValue records it.
            if (!this.TryReadKeyword(context, node, values))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

}
