/*
 * Parses a break type keyword, one of three, into its integer code and reports anything else as
 * invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
    public class BreakTypeAttribute : EnumAttributeBase
    {
        /// <summary>
        /// Column is 3 rather than 0; the codes used are 1, 2 and 3, and no keyword gets 0.
        /// </summary>
        public const int Column = 3;

        public const int Page = 1;

        public const int TextWrapping = 2;

        /// <summary>
        /// Code comes before keyword in each pair; "page" maps to 1, like Page.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(new object[]
        {
            3,
            "column",
            1,
            "page",
            2,
            "textWrapping"
        });

        internal BreakTypeAttribute(Tag namespaceTag, Tag localName)
            : base(namespaceTag, localName)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Text outside the three keywords takes this branch.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
