/*
 * Parses an attribute whose value must be one of four keywords and turns it into the numbers 0 to
 * 3. Some keywords are short, so "cust" gives 1 and "p" gives 2.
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
    public class BuildStyle : EnumAttributeBase
    {
        public const int AllAtOnce = 0; // "allAtOnce" 
        public const int Custom = 1; // "cust" 
        public const int Paragraph = 2; // "p" 
        public const int Whole = 3; // "whole" 

        /// <summary>
        /// Each number here must equal its public constant. Callers see the number, not the keyword
        /// text.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> values
            = AttributeFactory.CreateAttributeMap(
                0, "allAtOnce",
                1, "cust",
                2, "p",
                3, "whole");

        internal BuildStyle(Tag name, Tag ns) : base(name, ns)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // When no keyword matches, ReportInvalidValue records the bad value and the node is
            // left without a parsed result.
            if (!this.TryReadKeyword(context, node, values))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

}
