/*
 * Parses a property whose value must be one of four keywords, each mapped to an integer code; the
 * default is max-height and IsInherited is set.
 */
namespace Dalronia.Xml.Xsl.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    class LineHeightAttribute : PropertyAttributeBase {
        public const int Inherit = 0;
        public const int LineHeight = 1;
        public const int FontHeight = 2;
        public const int MaxHeight = 3;
        /// <summary>
        /// Each code here equals the public constant of the same name, so the two lists must be
        /// changed together.
        /// </summary>
        private readonly Dalronia.Collections.ChoiceCollection<AttributeValue> choices =
            AttributeName.CreateChoices(
                0, @"inherit",
                1, @"line-height",
                2, @"font-height",
                3, @"max-height");

        internal LineHeightAttribute(Tag elementTag, Tag ownerTag)
            : base(elementTag, ownerTag) {
            // The initial value is looked up by its keyword text, so renaming that keyword in
            // choices means updating this lookup too.
            InitialValue = choices[@"max-height"];
            IsInherited = true;
        }


        public override void Parse(CharCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context) {
            if (!TryReadKeyword(value, node, choices))
                ReportInvalidValue(value, node, lineInfo, context);
        }
    }
}
