/*
 * Parses an attribute that accepts six direction keywords, three hyphenated and three single. Text
 * that matches none of them is reported as an invalid value, and no default is declared.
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
    internal class WritingModeAttribute : AttributeDefinition
    {
        internal WritingModeAttribute (Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

        public const int LrTbValue = 1;
        public const int RlTbValue = 2;
        public const int TbRlValue = 3;
        public const int LrValue = 4;
        public const int RlValue = 5;
        public const int TbValue = 6;

        /// <summary>
        /// Ids 1 to 6 follow the constants LrTbValue through TbValue in order, so the keys and
        /// constants must stay paired.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            1, "lr-tb",
            2, "rl-tb",
            3, "tb-rl",
            4, "lr",
            5, "rl",
            6, "tb");

        public override void Parse(ParseInput s, Node tag, IXmlLineInfo xt, NodeStyle errors)
        {
            if (!TryReadKeyword(s, tag, keywords))
                ReportInvalidValue(s, tag, xt, errors);
        }
    }
}
