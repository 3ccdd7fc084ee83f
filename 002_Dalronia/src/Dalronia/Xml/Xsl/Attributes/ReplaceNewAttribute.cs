namespace Dalronia.Xml.Xsl.Attributes {
    class ReplaceNewAttribute : PropertyAttributeBase {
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


        public override void Parse(CharCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext context) {
            if (!TryParseChoice(value, node, choices))
                ReportInvalidValue(value, node, lineInfo, context);
        }
    }
}
