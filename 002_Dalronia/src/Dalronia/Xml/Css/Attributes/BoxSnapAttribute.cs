/*
 * Accepts only the five keywords of its map, inherit included; any other text is reported as
 * invalid through the base class, and nothing else is stored here.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class BoxSnapAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int Line = 1;
        public const int Indent = 2;
        public const int Block = 3;
        public const int BlockWithinPage = 4;

        /// <summary>
        /// Each keyword maps to the value of the matching constant above, so code comparing a
        /// stored value against Line, Block and the others relies on these numbers staying in step.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "line",
            2, "indent",
            3, "block",
            4, "block-within-page"
        );

        internal BoxSnapAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }
    }
}
