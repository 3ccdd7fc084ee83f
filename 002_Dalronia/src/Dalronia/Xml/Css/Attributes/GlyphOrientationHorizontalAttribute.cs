/*
 * Parses this attribute's value by trying a number, then the inherit keyword, and reports an
 * invalid value when neither is accepted.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    public class GlyphOrientationHorizontalAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public GlyphOrientationHorizontalAttribute(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }

        public override void Parse(ParseContext context, ElementNode element, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            // The inherit read runs only when the number read fails, so an error is reported only
            // if both fail.
            if (!TryReadNumber(context, element) && !TryReadInherit(context, element))
                ReportInvalidValue(context, element, lineInfo, errorHandler);
        }
    }
}
