/*
 * Parses a vertical-justification attribute into one of five int codes. Parse gives the values map
 * to the inherited TryReadKeyword, and ReportInvalidValue is called when it returns false.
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
    public class VerticalJustifyAttribute : EnumAttributeBase
    {
        /// <summary>
        /// Codes run 1 to 5 with no 0. Bottom, first alphabetically, takes 5, and the rest count up
        /// from Center, 1, so "top" gives 4.
        /// </summary>
        public const int Bottom = 5;
        public const int Center = 1;
        public const int Distributed = 2;
        public const int Justify = 3;
        public const int Top = 4;

        /// <summary>
        /// Keywords must match these strings exactly. Anything else reaches ReportInvalidValue.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Bottom, "bottom",
                Center, "center",
                Distributed, "distributed",
                Justify, "justify",
                Top, "top");

        /// <summary>
        /// Internal; both tags go unchanged to the base constructor.
        /// </summary>
        internal VerticalJustifyAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        /// <summary>
        /// lineInfo and tree are read only on failure.
        /// </summary>
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A value that does not match falls through to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
