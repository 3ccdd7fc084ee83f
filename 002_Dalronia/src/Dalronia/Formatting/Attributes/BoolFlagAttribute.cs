/*
 * Parses a four-keyword flag attribute into an int code. The values map pairs each constant with
 * its keyword, and Parse hands the map to the inherited TryReadKeyword, reporting through
 * ReportInvalidValue on failure.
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
    public class BoolFlagAttribute : EnumAttributeBase
    {
        public const int F = 0;
        public const int False = 1;
        public const int T = 2;
        public const int True = 3;

        /// <summary>
        /// Instance field, so each parser builds its own map. Arguments alternate code then
        /// keyword, so "t" gives T, 2, and "true" gives True, 3.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                F, "f",
                False, "false",
                T, "t",
                True, "true");

        internal BoolFlagAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A value that does not match, such as "1", is passed to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
