/*
 * Parses a value that is one of the keywords inherit, auto and sRGB, a URI or data value, or an
 * identifier, tried in that order; anything else is reported as invalid. Because the keyword
 * lookup comes first, these three words are stored as map entries and not as identifiers.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    public class SrgbProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int SRgb = 2;

        private readonly StringKeyDictionary<IAttribute> colorAdjustAttributes = AttributeFactory.CreateAttributeMap(
        Inherit, "inherit",
        Auto, "auto",
        SRgb, "sRGB");

        internal SrgbProperty(Tag setTag, Tag unsetTag) : base(setTag, unsetTag) { }

        public override void Parse(ParseContext l, ElementNode theState, IXmlLineInfo lineInfo, ErrorHandler tagLocker)
        {
            if (!TryReadKeyword(l, theState, colorAdjustAttributes) && !TryReadUriOrData(l, theState) && !TryReadIdentifier(l, theState))
                ReportInvalidValue(l, theState, lineInfo, tagLocker);
        }
    }
}
