/*
 * Parses a rotation property that accepts inherit or one of seven fixed angle strings, each paired
 * with an IntegerAttribute of that angle; the default is the 0 entry.
 */
using Dalronia.Xml.Attributes;
namespace Dalronia.Xml.Xsl.Attributes {
	using DefaultValue2 = Dalronia.Xml.Attributes.IntegerAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    class RotationAttribute : PropertyAttributeBase {
        public const int Inherit = 0;
        /// <summary>
        /// Only the listed strings are choices, so an angle such as 45 or 360 goes to
        /// ReportInvalidValue; inherit takes the integer code 0, while the 0 angle is a separate
        /// IntegerAttribute entry.
        /// </summary>
        private readonly Dalronia.Collections.ChoiceCollection<AttributeValue> choices = AttributeName.CreateChoices(
                0, @"inherit", new DefaultValue2(0), @"0",
                new DefaultValue2(90), @"90", new DefaultValue2(180), @"180",
                new DefaultValue2(270), @"270", new DefaultValue2(-90), @"-90",
                new DefaultValue2(-180), @"-180", new DefaultValue2(-270), @"-270");

        public RotationAttribute(Tag elementTag, Tag ownerTag)
            : base(elementTag, ownerTag) {
            InitialValue = choices[@"0"];
        }


        public override void Parse(CharCursor value, XmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree context) {
            if (!TryReadKeyword(value, node, choices))
                ReportInvalidValue(value, node, lineInfo, context);
        }
    }
}
