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

        protected override void DefineGeometry(SvgRenderer renderer)
        {
            renderer.UpdateViewport();
        }
    }
}
