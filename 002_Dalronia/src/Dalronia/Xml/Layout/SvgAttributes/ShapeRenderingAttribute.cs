/*
 * Parses the SVG shape-rendering style attribute against a five-keyword map and reports any value
 * outside it as invalid.
 */
using System.Xml;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using KeywordAttribute = Dalronia.Xml.IAttribute;
    class ShapeRenderingAttribute : StyleAttributeBase
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int OptimizeSpeed = 2;
        public const int CrispEdges = 3;
        public const int GeometricPrecision = 4;

        /// <summary>
        /// Each keyword string is paired with the integer code before it, so "crispEdges" maps to
        /// CrispEdges (3). The map is an instance field, so each attribute object builds its own
        /// copy.
        /// </summary>
        readonly Dalronia.Collections.StringKeyDictionary<KeywordAttribute> keywords
            = AttributeFactory.CreateAttributeMap( new object[] {
            Inherit, "inherit",
            Auto, "auto",
            OptimizeSpeed, "optimizeSpeed",
            CrispEdges, "crispEdges",
            GeometricPrecision, "geometricPrecision"
            } );

        internal ShapeRenderingAttribute( Tag tag, Tag parentTag ) : base( tag, parentTag ) { }

        public override void Parse( ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree )
        {
            if( !TryReadKeyword( context, node, keywords ) )
            {
                ReportInvalidValue( context, node, lineInfo, tree );
            }
        }
    }
}
