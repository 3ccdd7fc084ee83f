/*
 * Parses the SVG color-profile style attribute. The value is tried as one of three keywords, then
 * as a URI or data value, then as an identifier. It is reported invalid only when all three
 * readers fail.
 */
using System.Xml;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using KeywordAttribute = Dalronia.Xml.IAttribute;
    class ColorProfileAttribute : StyleAttributeBase
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int SRGB = 2;

        readonly Dalronia.Collections.StringKeyDictionary<KeywordAttribute> keywords
            = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Auto, "auto",
            SRGB, "sRGB"
            );

        internal ColorProfileAttribute( Tag tag, Tag parentTag ) : base( tag, parentTag ) { }

        public override void Parse( ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree )
        {
            // The && chain stops at the first reader that succeeds, so a keyword match wins over
            // the URI and identifier forms.
            if( !TryReadKeyword( context, node, keywords ) &&
                !TryReadUriOrData( context, node ) &&
                !TryReadIdentifier( context, node ) )
            {
                ReportInvalidValue( context, node, lineInfo, tree );
            }
        }
    }
}
