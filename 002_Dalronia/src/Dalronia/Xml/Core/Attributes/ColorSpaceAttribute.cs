/*
 * Parses a colour space attribute value. It accepts the keywords inherit, auto and sRGB, or
 * failing those a name or a URI. When none of the three reads succeeds, the value is reported as
 * invalid.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

using IXmlLineInfo = System.Xml.IXmlLineInfo;

namespace Dalronia.Xml.Core.Attributes
{
	using ValueChoiceFactory = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementScope = Dalronia.Xml.IXmlNode;
    internal class ColorSpaceAttribute : StyleAttributeBase
    {
        /// <summary>
        /// Each code is paired with its keyword in choices, with inherit taking 0.
        /// </summary>
        public const Int32 Inherit = 0x0;
        public const Int32 Auto = 0x1;
        public const Int32 SRgb = 0x2;
        private readonly ChoiceCollection<AttributeValue> choices
            = ValueChoiceFactory.Create(
                Inherit, "inherit",
                Auto, "auto",
                SRgb, "sRGB");

        /// <summary>
        /// Both tags go to StyleAttributeBase unchanged; no default value or inheritance flag is
        /// set here.
        /// </summary>
        internal ColorSpaceAttribute(Tag elementTag, Tag attributeTag)
            : base(elementTag, attributeTag)
        {
        }

        public override void Parse(
            ParseContext text,
            ElementScope element,
            IXmlLineInfo lineInfo,
            ErrorSink errors)
        {
            // Tried in order: a keyword, then a name, then a URI; only if all fail is the value
            // reported as invalid.
            if (!TryReadKeyword(text, element, choices) &&
                !TryParseName(text, element) &&
                !TryParseUri(text, element))
                ReportInvalidValue(text, element, lineInfo, errors);
        }
    }
}
