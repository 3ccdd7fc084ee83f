/*
 * Parses a text-overflow attribute into one of three int codes: "clip" 0, "ellipsis" 1 or
 * "overflow" 2. Parse gives the values map to the inherited TryReadKeyword and calls
 * ReportInvalidValue when that returns false.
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
    public class TextOverflowAttribute : EnumAttributeBase
    {
        public const int Clip = 0;
        public const int Ellipsis = 1;
        public const int Overflow = 2;

        /// <summary>
        /// Only these three keywords are recognised. Anything else is sent to ReportInvalidValue.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Clip, "clip",
                Ellipsis, "ellipsis",
                Overflow, "overflow");

        /// <summary>
        /// Internal, so only this assembly creates it; both tags go unchanged to the base
        /// constructor.
        /// </summary>
        internal TextOverflowAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        /// <summary>
        /// One lookup per call; lineInfo and tree serve only the failure path.
        /// </summary>
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // If lookup fails, ReportInvalidValue handles the value.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
