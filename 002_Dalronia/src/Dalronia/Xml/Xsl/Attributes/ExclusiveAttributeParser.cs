/*
 * Attribute parser that runs the base parser's n23AB handling only when the base checks n2FBB and
 * n28DF both return false for the value and node.
 */
using Dalronia.Xml.ValueParsers;
using System.Xml;

namespace Dalronia.Xml.Xsl.Attributes
{
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using AttributeName2 = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class ExclusiveAttributeParser : PropertyAttributeBase
    {
        public ExclusiveAttributeParser(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag)
        {
        }

        public override void Parse(AttributeName2 value, XmlNode node, IXmlLineInfo lineInfo, XmlTree context)
        {

            // Evaluation stops at the first check that returns true, and in that case n23AB is
            // skipped entirely.
            if (!n2FBB(value, node) && !n28DF(value, node))
            {
                n23AB(value, node, lineInfo, context);
            }

        }
    }
}
