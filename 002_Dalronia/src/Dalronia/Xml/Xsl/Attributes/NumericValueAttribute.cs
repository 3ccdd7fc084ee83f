/*
 * Parses a property that takes a single plain number, defaulting to 1 with no length unit and
 * marked as inherited.
 */
namespace Dalronia.Xml.Xsl.Attributes {
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    class NumericValueAttribute : PropertyAttributeBase {
        public NumericValueAttribute(Tag elementTag, Tag ownerTag)
            : base(elementTag, ownerTag) {
            InitialValue = new Dalronia.Xml.Attributes.NumberAttribute(1d, Dalronia.Xml.Attributes.LengthUnit.None);
            IsInherited = true;
        }


        public override void Parse(CharCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context) {
            // There is no keyword fallback here: any input TryParseNumber rejects is reported as
            // invalid.
            if (!TryParseNumber(value, node))
                ReportInvalidValue(value, node, lineInfo, context);
        }
    }
}
