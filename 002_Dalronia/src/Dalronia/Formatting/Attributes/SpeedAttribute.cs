/*
 * Parses a speed attribute into one of three int codes: "fast" 0, "med" 1 or "slow" 2. Parse hands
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
    public class SpeedAttribute : EnumAttributeBase
    {
        public const int Fast = 0;
        public const int Med = 1;
        public const int Slow = 2;

        /// <summary>
        /// Each pair is code then keyword; each parser instance builds its own map.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Fast, "fast",
                Med, "med",
                Slow, "slow");

        /// <summary>
        /// Internal; both tags go unchanged to the base.
        /// </summary>
        internal SpeedAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Any other value is sent to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
