/*
 * Parses the inner display type from one keyword of a five-entry map; a match is stored by
 * TryReadKeyword, and any other text is reported as invalid.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class DisplayInsideAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int InlineInside = 1;
        public const int BlockInside = 2;
        public const int Table = 3;
        public const int Ruby = 4;

        /// <summary>
        /// Keyword values match the constants above; "table" is 3 here, not the value of
        /// DisplayAttribute.Table.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "inline-inside",
            2, "block-inside",
            3, "table",
            4, "ruby"
        );

        internal DisplayInsideAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        public override void Parse(
            ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }
    }
}
