/*
 * Parses a table-layout attribute into one of two int codes, "autofit" 0 or "fixed" 1. Parse hands
 * the values map to the inherited TryReadKeyword and calls ReportInvalidValue when it returns
 * false.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Collections;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using IAttribute = Dalronia.Xml.IAttribute;
    public class TableLayoutAttribute : EnumAttributeBase
    {
        public const int Autofit = 0;
        public const int Fixed = 1;

        /// <summary>
        /// Arguments alternate code and keyword; each parser instance builds its own map.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Autofit, "autofit",
                Fixed, "fixed");

        /// <summary>
        /// Internal; both tags pass unchanged to the base.
        /// </summary>
        internal TableLayoutAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A value that does not match is passed on to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
