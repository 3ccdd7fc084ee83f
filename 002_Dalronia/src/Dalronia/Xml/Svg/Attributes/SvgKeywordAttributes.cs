/*
 * Holds two SVG attribute parsers built on CssAttributeParser. ArabicFormAttribute accepts only
 * four glyph-form keywords. InheritedNoneAttribute first tries a URI or data reference and then
 * the keywords inherit and none; it is always inherited and defaults to none. Anything neither
 * parser accepts goes to ReportInvalidValue.
 */
namespace Dalronia.Xml.Svg.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    using Dalronia.Xml.Layout;

    internal class ArabicFormAttribute : AttributeDefinition {
        public const int Initial = 1;
        public const int Medial = 2;
        public const int Terminal = 3;
        public const int Isolated = 4;
        /// <summary>
        /// The keyword codes match the public constants above; keep the two in sync.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(1, "initial", 2, "medial", 3, "terminal", 4, "isolated");
        internal ArabicFormAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        /// <summary>
        /// No DefaultValue or Inherited override is given here, unlike the class below.
        /// </summary>
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            if (!TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
    internal class InheritedNoneAttribute : AttributeDefinition {
        public const int Inherit = 0;
        public const int None = 1;
        /// <summary>
        /// The literals 0 and 1 stand for the Inherit and None constants above.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "none");
        internal InheritedNoneAttribute(Tag name, Tag ns) : base(name, ns) {
        }
        protected override AttributeValue DefaultValue {
            get {
                // The default is looked up by keyword on each read and gives code 1.
                return keywords["none"];
            }
        }
        public override bool Inherited {
            get {
                return true;
            }
        }
        public override void Parse(ParseInput input, Node node, System.Xml.IXmlLineInfo lineInfo, NodeStyle style) {
            // A reference is tried before the keywords, so "none" and "inherit" are read as
            // keywords only after TryReadUriOrData fails on them.
            if (!TryReadUriOrData(input, node) && !TryReadKeyword(input, node, keywords)) {
                ReportInvalidValue(input, node, lineInfo, style);
            }
        }
    }
}
