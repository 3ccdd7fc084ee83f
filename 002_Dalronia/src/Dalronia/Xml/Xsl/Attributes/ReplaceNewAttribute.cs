/*
 * Parses a two-keyword property, replace or new, mapped to codes 1 and 2 and defaulting to
 * replace; any other text is reported as invalid.
 */
namespace Dalronia.Xml.Xsl.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    class ReplaceNewAttribute : PropertyAttributeBase {
        /// <summary>
        /// The codes start at 1 and must stay equal to the codes paired with each keyword in
        /// choices.
        /// </summary>
        public const int Replace = 1;
        public const int New = 2;
        private readonly Dalronia.Collections.ChoiceCollection<AttributeValue> choices =
            AttributeName.CreateChoices(
                1, @"replace",
                2, @"new");

        internal ReplaceNewAttribute(Tag elementTag, Tag ownerTag)
            : base(elementTag, ownerTag) {
            InitialValue = choices[@"replace"];
        }


        public override void Parse(CharCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context) {
            if (!TryReadKeyword(value, node, choices))
                ReportInvalidValue(value, node, lineInfo, context);
        }
    }
}
