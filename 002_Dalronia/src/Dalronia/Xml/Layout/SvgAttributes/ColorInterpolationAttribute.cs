/*
 * Parses the SVG color-interpolation style attribute. Only the four keywords mapped to the integer
 * codes below are accepted; any other value is reported as invalid.
 */
using System.Xml;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using KeywordAttribute = Dalronia.Xml.IAttribute;
    class ColorInterpolationAttribute : StyleAttributeBase
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int SRGB = 2;
        public const int LinearRGB = 3;

        readonly Dalronia.Collections.StringKeyDictionary<KeywordAttribute> keywords
            = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Auto, "auto",
            SRGB, "sRGB",
            LinearRGB, "linearRGB"
            );

        internal ColorInterpolationAttribute( Tag tag, Tag parentTag ) : base( tag, parentTag ) { }

        public override void Parse( ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree )
        {
            // A value such as "linearRGB" maps to LinearRGB (3); anything not in the map goes to
            // ReportInvalidValue.
            if( !TryReadKeyword( context, node, keywords ) )
            {
                ReportInvalidValue( context, node, lineInfo, tree );
            }
        }
    }
}
