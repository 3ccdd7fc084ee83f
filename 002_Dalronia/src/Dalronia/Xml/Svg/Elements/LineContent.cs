/*
 * Builds a line element from its x1, y1, x2 and y2 attributes: the first point becomes the origin,
 * the second the point moved to, and the element's default is set to stroke.
 */
namespace Dalronia.Xml.Svg.Elements {
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
    using System.Xml;
    using Dalronia.Formatting;
    using Dalronia.Formatting.Layout;
    using Dalronia.Drawing;
    using Dalronia.Xml.Svg.Elements;
    using Dalronia.Xml.Markup.Core;

    internal class LineContent : RenderableElement {

        private LineContent(SvgElementContext context, SvgNode parent, SvgDocumentContext document) : 
            base(context, parent, document) {
        }

        /// <summary>
        /// The constructor is private, so this factory is the only way to create the element.
        /// </summary>
        internal static ISvgElement CreateElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document) {
            return new LineContent(context, parent, document);
        }

        public override void DefineAttributes() {
            styleList.SetOrigin(Get(ISvgElement.Schema.X1), Get(ISvgElement.Schema.Y1));
            styleList.MoveTo(Get(ISvgElement.Schema.X2), Get(ISvgElement.Schema.Y2));
            defaultAlignment = PenStyle.Stroke;

        }

    }
}
