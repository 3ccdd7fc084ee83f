/*
 * Defines an attribute whose value must be a number. Parse reports an invalid value whenever
 * TryParseNumber fails. DefaultValue returns the number passed to the constructor, so each place
 * that creates this definition chooses its own default.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

using IXmlLineInfo = System.Xml.IXmlLineInfo;

namespace Dalronia.Xml.Layout.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class PositionAttribute : AttributeDefinition
    {
        private readonly NumberAttribute defaultValue;

        internal PositionAttribute(Tag elementTag, Tag attributeTag, NumberAttribute defaultValue)
            : base(elementTag, attributeTag)
        {
            // Stored as given and returned unchanged by DefaultValue.
            this.defaultValue = defaultValue;
        }

        public override void Parse(
            CharCursor text,
            XmlNode element,
            IXmlLineInfo lineInfo,
            XmlTree errors)
        {
            if (!TryParseNumber(text, element))
                ReportInvalidValue(text, element, lineInfo, errors);
        }

        protected override AttributeValue DefaultValue
        {
            get { return defaultValue; }
        }
    }
}
