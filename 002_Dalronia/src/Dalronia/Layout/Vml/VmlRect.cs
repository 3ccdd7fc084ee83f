/*
 * Builds the drawn outline of a VML rectangle from the viewport box the renderer holds. LoadView
 * reads the box position and size in points, and AddOutline adds a rectangle to a fresh clip path.
 * That path, set to fill and stroke, becomes the overflow attribute. Subclasses can override
 * AddOutline to draw another outline inside the same box.
 */
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Layout.Attributes;
using Dalronia.Xml;

namespace Dalronia.Layout
{
    using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
    using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    /// <summary>
    /// v:rect: the rectangle of its CSS style's box, the path it fills and strokes (as RoundedRectangleShape gives
    /// v:roundrect its path).
    /// </summary>
    internal class VmlRect : VmlShape
    {
        public VmlRect(QualifiedName name, IXmlNode parent, XmlTree content) : base(name, parent, content)
        {
        }

        /// <summary>
        /// Hides the base factory with one that builds a VmlRect from the same arguments.
        /// </summary>
        public static new Components.ElementNode Create(QualifiedName name, IXmlNode parent, XmlTree content)
        {
            return new VmlRect(name, parent, content);
        }

        /// <summary>
        /// Example: Left 10, MarginLeft 5, Top 20, MarginTop 0, Width 100 and Height 40 give x 15
        /// and y 20, and a rectangle from (15, 20) to (115, 60); GetLength is passed 0 for the
        /// offsets and 55 for the size.
        /// </summary>
        protected override void LoadView(SvgRenderer renderer)
        {
            // The box SvgRenderer.UpdateViewport sets, in points.
            double x = renderer.GetLength(renderer.ViewBox.Left, 0.0) + renderer.GetLength(renderer.ViewBox.MarginLeft, 0.0);
            double y = renderer.GetLength(renderer.ViewBox.Top, 0.0) + renderer.GetLength(renderer.ViewBox.MarginTop, 0.0);
            double width = renderer.GetLength(renderer.ViewBox.Width, 55.0);
            double height = renderer.GetLength(renderer.ViewBox.Height, 55.0);
            ClipPath<LengthAttribute> path = new ClipPath<LengthAttribute>();
            AddOutline(path, x, y, width, height);
            // The path is wrapped in a one-item list and replaces whatever overflow held before.
            overflow = new ListAttribute(new PathDataAttribute(path, PenStyle.FillStroke));
        }

        protected virtual void AddOutline(ClipPath<LengthAttribute> path, double x, double y, double width, double height)
        {
            // path.Rect takes two opposite corners, not a width and height, so the far corner is
            // computed here.
            path.Rect(Points(x), Points(y), Points(x + width), Points(y + height));
        }

        protected static LengthAttribute Points(double value)
        {
            // Every coordinate becomes a number attribute of kind Absolute2.
            return new NumberAttribute(value, AttributeKind.Absolute2);
        }
    }
}
