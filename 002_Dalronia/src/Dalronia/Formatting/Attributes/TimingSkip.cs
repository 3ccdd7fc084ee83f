/*
 * Parses a two-value attribute, with "none" mapping to 0 and "skipTimed" mapping to 1. The keyword
 * map is built once for each instance.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
    public class TimingSkip : EnumAttributeBase
    {
        public const int None = 0; // "none" 
        public const int SkipTimed = 1; // "skipTimed" 

        /// <summary>
        /// Here "none" is a real keyword with the number 0, not an absent value. The pairs must
        /// match the constants above.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> values
            = AttributeFactory.CreateAttributeMap(
                0, "none",
                1, "skipTimed");

        internal TimingSkip(Tag name, Tag ns) : base(name, ns)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Any other value is handed to ReportInvalidValue.
            if (!this.TryReadKeyword(context, node, values))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

}
