/*
 * Parses an on/off attribute into one of two int codes, Disabled 3 or Enabled 4. Parse gives the
 * values map to the inherited TryReadKeyword and falls back to ReportInvalidValue.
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
    public class BooleanAttribute : EnumAttributeBase
    {
        public const int Disabled = 3;
        public const int Enabled = 4;

        /// <summary>
        /// Six keywords share the two codes: "0", "false" and "off" give 3, while "1", "on" and
        /// "true" give 4.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Disabled, "0",
                Enabled, "1",
                Disabled, "false",
                Disabled, "off",
                Enabled, "on",
                Enabled, "true");

        internal BooleanAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        /// <summary>
        /// lineInfo and tree are read only on the failure path.
        /// </summary>
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Any other spelling, such as "yes", is passed to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
