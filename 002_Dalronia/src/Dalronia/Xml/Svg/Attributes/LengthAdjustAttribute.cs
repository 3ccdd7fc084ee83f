/*
 * Parses an attribute that accepts only the two keywords in its map. Any text not found in the map
 * goes to the base class's invalid-value report, and no default value is set here.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout;
using Dalronia.Xml.Svg.Attributes;


namespace Dalronia.Xml.Svg.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class LengthAdjustAttribute : AttributeDefinition
    {
        internal LengthAdjustAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

        public const int Auto = 1;
        public const int ExactValue = 2;

        /// <summary>
        /// Ids 1 and 2 are the same values as Auto and ExactValue, so a keyword added here needs a
        /// matching constant.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            1, "auto",
            2, "exact");

        public override void Parse(ParseInput s, Node tag, IXmlLineInfo xt, NodeStyle errors)
        {
            if (!TryReadKeyword(s, tag, keywords))
                ReportInvalidValue(s, tag, xt, errors);
        }
    }
}
