/*
 * Parses an attribute whose value may be a number or raw text, reporting it as invalid only when
 * neither reader accepts it.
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
    public class UnlessEitherAttribute : EnumAttributeBase
    {
        internal UnlessEitherAttribute(Tag tag, Tag ownerTag)
            : base(tag, ownerTag)
        {

        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // The number reader runs first; TryReadRawText is tried only if it fails, because &&
            // short-circuits.
            if (!TryReadNumberOnly(context, node) && !TryReadRawText(context, node))
                ReportInvalidValue(context, node, lineInfo, tree);
        }
    }
}
