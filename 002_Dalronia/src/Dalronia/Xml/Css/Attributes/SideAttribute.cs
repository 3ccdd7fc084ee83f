/*
 * Parses a side or placement keyword, inherit and none included, from a ten-entry map; a match is
 * stored by TryReadKeyword, and anything else is reported as invalid.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class SideAttribute : CssAttributeParser {
        public const int Inherit = 0;
        public const int Left = 1;
        public const int Right = 2;
        public const int Top = 3;
        public const int Bottom = 4;
        public const int Inside = 5;
        public const int Outside = 6;
        public const int Start = 7;
        public const int End = 8;
        public const int None = 9;

        /// <summary>
        /// Top and right are listed out of numeric order, but each keyword still carries its own
        /// constant's value, right 2 and top 3, because pairing is by name and not by position in
        /// the list.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "left",
            3, "top",
            2, "right",
            4, "bottom",
            5, "inside",
            6, "outside",
            7, "start",
            8, "end",
            9, "none"
        );

        internal SideAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }
    }
}
