/*
 * Attribute parser built on CssAttributeParser. Its Parse method tries two checks on the node in
 * turn and reports an invalid value when neither accepts it.
 */
using System.Xml;
using System.Text;
using Dalronia.Xml;
using Dalronia.Charting;

namespace Dalronia.Xml.AttributeParsers
{
	using XmlAttributeNode = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using CompositeFormat = Dalronia.Xml.ParseContext;
	class AttributeParser : XmlAttributeNode
	{
        public AttributeParser()
		{ }

        /// <summary>
        /// Passes both tags unchanged to the base constructor.
        /// </summary>
        internal AttributeParser(
            Dalronia.n7058.Tag openTag, 
            Dalronia.n7058.Tag closeTag
            )
            : base(openTag, closeTag)
		{ }

        public override void Parse(
            CompositeFormat context, 
            IXmlNode node, 
            IXmlLineInfo lineInfo,
            XmlTree tree
            )
        {
            // n6D5A runs only when n5072 returns false, and ReportInvalidValue runs only when both
            // return false.
            if (n5072(context, node))
            {
            }
            else if (n6D5A(context, node))
            {
            }
            else
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }
}
