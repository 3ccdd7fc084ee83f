/*
 * Parses a sort-direction attribute into seven numbers. The ascending family is 0 to 2, the
 * descending family is 3 to 5, and "none" is 6. Within each family the order is plain, then
 * "Alpha", then "Natural", so "descendingAlpha" gives 4.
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
    public class SortOrder : EnumAttributeBase
    {
        public const int Ascending = 0; // "ascending" 
        public const int AscendingAlpha = 1; // "ascendingAlpha" 
        public const int AscendingNatural = 2; // "ascendingNatural" 
        public const int Descending = 3; // "descending" 
        public const int DescendingAlpha = 4; // "descendingAlpha" 
        public const int DescendingNatural = 5; // "descendingNatural" 
        public const int None = 6; // "none" 

        /// <summary>
        /// The keyword spellings must match exactly what the lookup expects. The numbers must stay
        /// equal to the constants, because stored results depend on them.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> values
            = AttributeFactory.CreateAttributeMap(
                0, "ascending",
                1, "ascendingAlpha",
                2, "ascendingNatural",
                3, "descending",
                4, "descendingAlpha",
                5, "descendingNatural",
                6, "none");

        internal SortOrder(Tag name, Tag ns) : base(name, ns)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // If no keyword matches, ReportInvalidValue records the problem instead of raising an
            // exception.
            if (!this.TryReadKeyword(context, node, values))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

}
