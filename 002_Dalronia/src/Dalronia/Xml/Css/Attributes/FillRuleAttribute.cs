/*
 * Parses a fill rule from one of three keywords and reports anything else as invalid. The property
 * is inherited, and when no value is given, DefaultValue supplies the nonzero entry of the keyword
 * map.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Css.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    internal class FillRuleAttribute : CssAttributeParser { 
        public const int Inherit = 0; 
        public const int NonZero = 1; 
        public const int EvenOdd = 2; 

        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "nonzero",
            2, "evenodd"
        );

        public FillRuleAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {
        }

        /// <summary>
        /// Looked up by key, so this string must match the map's spelling exactly or the indexer
        /// lookup fails.
        /// </summary>
        protected override AttributeValue DefaultValue =>
            keywords["nonzero"];

        public override bool Inherited => true;

        public override void Parse(ParseInput input, IXmlNode node, IXmlLineInfo lineInfo, XmlTree log) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, log);
            }
        }
    }
}
