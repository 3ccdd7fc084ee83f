using System.Xml;
using Dalronia.Xml.Svg.Tables;

namespace Dalronia.Xml.Layout.Attributes2
{
    class ColorProfileAttribute : StyleAttributeBase
    {
        /// <summary>
        /// Keyword codes, each paired with its spelling in the table below.
        /// </summary>
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int SRGB = 2;

        readonly Dalronia.Collections.StringKeyDictionary<KeywordAttribute> keywords
            = AttributeFactory.CreateAttributes(
            Inherit, "inherit",
            Auto, "auto",
            SRGB, "sRGB"
            );

        internal ColorProfileAttribute( Tag tag, Tag parentTag ) : base( tag, parentTag ) { }

        public override void Parse( ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree )
        {
            // Tried in order: keyword, then url, then identifier. The first match wins, so a value
            // spelled like a keyword is never read as an identifier. The value is reported only
            // when all three fail.
            if( !TryReadNamedValue( context, node, keywords ) &&
                !TryReadUrl( context, node ) &&
                !TryReadIdentifier( context, node ) )
            {
                ReportUnknownValue( context, node, lineInfo, tree );
            }
        }
    }
}
