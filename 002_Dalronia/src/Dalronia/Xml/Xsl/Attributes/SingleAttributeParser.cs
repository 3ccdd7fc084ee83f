/*
 * Attribute parser that runs the base parser's n23AB handling unless the base check n3F84 returns
 * true for the value and node.
 */
using System.Xml;

namespace Dalronia.Xml.Xsl.Attributes
{
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using AttributeName2 = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class SingleAttributeParser : PropertyAttributeBase
    {
        public SingleAttributeParser(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag)
        {
        }

        public override void Parse(AttributeName2 value, XmlNode node, IXmlLineInfo lineInfo, XmlTree context)
        {

            // A true result from n3F84 ends this method without any further action.
            if (!n3F84(value, node))
            {
                n23AB(value, node, lineInfo, context);
            }

        }
    }
}
