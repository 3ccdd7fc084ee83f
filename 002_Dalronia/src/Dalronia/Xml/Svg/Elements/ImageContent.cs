/*
 * Defines an SVG container element, built only through its factory, whose rendering wraps a
 * DrawImage call on its stored PageBuilder between the visitor's Begin and End.
 */
#region Using directives

#endregion 

namespace Dalronia.Xml.Svg.Elements {
	using ISvgVisitor = Dalronia.Xml.Svg.RenderContext;
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
    internal class ImageContent : ContainerElement {
        /// <summary>
        /// Passed by ref to DrawImage, so the render context can assign or replace it during each
        /// Accept.
        /// </summary>
        private Dalronia.Publisher.Layout.PageBuilder content;

        private ImageContent(SvgElementContext context, SvgNode node, SvgDocumentContext document)
            : base(context, node, document) {
        }

        /// <summary>
        /// The constructor is private, so every instance comes from this factory.
        /// </summary>
        internal static ISvgElement CreateElement(SvgElementContext context, SvgNode node, SvgDocumentContext document) {
            return new ImageContent(context, node, document);
        }

        public override void Accept(ISvgVisitor visitor) {
            visitor.Begin(this);
            visitor.DrawImage(ref content);
            visitor.End(this);
            // After End the element inherits from its own parent again (ContainerElement.FinishRender).
            FinishRender(visitor);
        }
    }
}
