using Dalronia.Xml;

namespace Dalronia.Layout
{
    /// <summary>
    /// A VML shape whose box is its CSS style's (left/top, margin-left/margin-top, width, height; SvgRenderer.UpdateViewport),
    /// the geometry ShapeBase leaves to its subclasses; its path, fill, stroke and v:imagedata are drawn by ShapeBase.Render.
    /// </summary>
    internal class VmlShape : ShapeBase
    {
        public VmlShape(QualifiedName name, IXmlNode parent, XmlTree content) : base(name, parent, content)
        {
        }

        public static Components.ElementNode Create(QualifiedName name, IXmlNode parent, XmlTree content)
        {
            return new VmlShape(name, parent, content);
        }

        /// <summary>
        /// The path of a v:shape (in its coordsize): its v:path's v, else its own path attribute, as LayoutBox.LoadView reads
        /// them (ShapeBase leaves the path to its subclasses).
        /// </summary>
        protected override void LoadView(SvgRenderer renderer)
        {
            Components.ElementNode view = FindChild(renderer.AttributeNames.View);
            if (view != null)
                overflow = view.Attributes.Get(renderer.AttributeNames.Overflow) as Dalronia.Xml.Attributes.ListAttribute;
            overflow = overflow ?? Attributes.Get(renderer.AttributeNames.RootOverflow) as Dalronia.Xml.Attributes.ListAttribute;
        }

        protected override void DefineGeometry(SvgRenderer renderer)
        {
            renderer.UpdateViewport();
        }
    }
}
