/*
 * Parses one keyword from a five-entry map covering inherit, fill, none, meet and slice. A match
 * is stored by TryReadKeyword, and any other text is reported through ReportInvalidValue.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class PreserveAspectRatioAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int Fill = 1;
        public const int None = 2;
        public const int Meet = 3;
        public const int Slice = 4;

        /// <summary>
        /// Values equal the constants above, so callers can compare a stored keyword's value with
        /// Meet, Slice and the others.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "fill",
            2, "none",
            3, "meet",
            4, "slice"
        );

        internal PreserveAspectRatioAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }
    }
}
