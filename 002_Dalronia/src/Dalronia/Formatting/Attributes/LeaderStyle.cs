/*
 * Parses a leader-character attribute into one of five numbers. Keywords are listed alphabetically
 * and numbered 0 to 4, so "dot" is 0 and "underscore" is 4. "none" is an ordinary value (3), not a
 * missing one.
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
    public class LeaderStyle : EnumAttributeBase
    {
        public const int Dot = 0; // "dot" 
        public const int Hyphen = 1; // "hyphen" 
        public const int MiddleDot = 2; // "middleDot" 
        public const int None = 3; // "none" 
        public const int Underscore = 4; // "underscore" 

        /// <summary>
        /// Adding a keyword means adding both a pair here and a matching constant. Renumbering
        /// breaks callers that store or compare these numbers.
        /// </summary>
        private readonly StringKeyDictionary<EnumValueAttribute> values
            = AttributeFactory.CreateAttributeMap(
                0, "dot",
                1, "hyphen",
                2, "middleDot",
                3, "none",
                4, "underscore");

        internal LeaderStyle(Tag name, Tag ns) : base(name, ns)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node,
            System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A value missing from the map is sent to ReportInvalidValue.
            if (!this.TryReadKeyword(context, node, values))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }

}
