/*
 * Defines an attribute whose value must be an integer. Parse reports an invalid value whenever
 * TryReadInteger fails. The DefaultValue property supplies an integer attribute of 1.
 */
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using DefaultValue2 = Dalronia.Xml.Attributes.IntegerAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class DisplayAttribute : AttributeDefinition
    {
        /// <summary>
        /// One instance per definition, returned to every element that falls back to the default.
        /// </summary>
        private readonly AttributeValue defaultValue
            = new DefaultValue2(1);

        internal DisplayAttribute(Tag elementTag, Tag attributeTag)
            : base(elementTag, attributeTag)
        {
        }

        public override void Parse(CharCursor text,
            XmlNode element, System.Xml.IXmlLineInfo lineInfo,
            XmlTree errors)
        {
            // Only an integer is accepted; when absent, DefaultValue gives a fixed default.
            if (!TryReadInteger(text, element))
                ReportInvalidValue(text, element, lineInfo, errors);
        }

        protected override AttributeValue DefaultValue
        {
            get { return defaultValue; }
        }
    }
}
