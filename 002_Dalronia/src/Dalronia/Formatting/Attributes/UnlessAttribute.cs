/*
 * Parses an attribute that accepts only a number, reporting any other value as invalid.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Collections;
using System.Drawing.Design;
using System.ComponentModel.Design;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    public class UnlessAttribute : EnumAttributeBase
    {
        internal UnlessAttribute(Tag tag, Tag ownerTag)
            : base(tag, ownerTag)
        {

        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {         
            // No fallback form is tried here, so a value that TryReadNumberOnly rejects goes
            // straight to ReportInvalidValue.
            if (!TryReadNumberOnly(context, node))           
                ReportInvalidValue(context, node, lineInfo, tree);            
        }
    }
}
