using Dalronia.Drawing.Graphics;
using Dalronia.Xml;

namespace Dalronia.Layout
{
    using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    /// <summary>
    /// v:oval: the ellipse inscribed in its CSS style's box, the path it fills and strokes.
    /// </summary>
    internal class VmlOval : VmlRect
    {
        public VmlOval(QualifiedName name, IXmlNode parent, XmlTree content) : base(name, parent, content)
        {
        }

        public static new Components.ElementNode Create(QualifiedName name, IXmlNode parent, XmlTree content)
        {
            return new VmlOval(name, parent, content);
        }

        protected override void AddOutline(ClipPath<LengthAttribute> path, double x, double y, double width, double height)
        {
            path.Ellipse(Points(x + width / 2.0), Points(y + height / 2.0), Points(width / 2.0), Points(height / 2.0));
        }
    }
}
