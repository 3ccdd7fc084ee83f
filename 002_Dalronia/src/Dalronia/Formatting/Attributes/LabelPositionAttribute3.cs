/*
 * Parses a label-position attribute into one of six int codes through the values map. Parse passes
 * the map to the inherited TryReadKeyword before falling back to ReportInvalidValue.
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
    public class LabelPositionAttribute3 : EnumAttributeBase
    {
        /// <summary>
        /// Codes run 1 to 6 with no 0. Bottom, first alphabetically, takes 6, and the others count
        /// up from Center, 1.
        /// </summary>
        public const int Bottom = 6;
        public const int Center = 1;
        public const int Inline = 2;
        public const int Inside = 3;
        public const int Outside = 4;
        public const int Top = 5;

        /// <summary>
        /// Code then keyword: "top" gives Top, 5, and "bottom" gives Bottom, 6. The map is built
        /// per instance.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Bottom, "bottom",
                Center, "center",
                Inline, "inline",
                Inside, "inside",
                Outside, "outside",
                Top, "top");

        /// <summary>
        /// Internal; tags go unchanged to the base.
        /// </summary>
        internal LabelPositionAttribute3(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // If the value does not match a known keyword, it is handed to ReportInvalidValue instead of being
            // dropped.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
