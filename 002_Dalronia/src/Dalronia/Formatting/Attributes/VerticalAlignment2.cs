/*
 * Parses a vertical-alignment attribute written as short keywords. "b", "ctr", "dist", "just" and
 * "t" map to 0 to 4 in that order, so "t" (top) gives 4 and "b" (bottom) gives 0.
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
    public class VerticalAlignment2 : EnumAttributeBase
    {
        public const int Bottom = 0; // "b" 
        public const int Center = 1; // "ctr" 
        public const int Distributed = 2; // "dist" 
        public const int Justified = 3; // "just" 
        public const int Top = 4; // "t" 

        /// <summary>
        /// The keywords are the short forms, not the full constant names. Matching "top" or
        /// "center" would fail and be reported as invalid.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> values
            = AttributeFactory.CreateAttributeMap(
                0, "b",
                1, "ctr",
                2, "dist",
                3, "just",
                4, "t");

        internal VerticalAlignment2(Tag name, Tag ns) : base(name, ns)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A failed lookup goes to ReportInvalidValue.
            if (!this.TryReadKeyword(context, node, values))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

}
