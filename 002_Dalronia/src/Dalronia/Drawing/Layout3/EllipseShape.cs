using Dalronia.Xml;
using ElementNode = Dalronia.Components.ElementNode;
using Dalronia.Layout.Attributes;
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing.Graphics;
using Dalronia.Components;
using Dalronia.Layout;

namespace Dalronia.Drawing.Layout3
{
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using LayoutRect = Dalronia.BoundingBox;
	internal class EllipseShape : ShapeBase
	{
		LengthPair position;
		LengthPair size;

		public EllipseShape(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo) : base(qualifiedName, parentNode, lineInfo)
		{
			;
		}

		public static ElementNode Create(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
		{
			return new EllipseShape(qualifiedName, parentNode, lineInfo);
		}

		protected override void LoadView(SvgRenderer renderer)
		{
			ClipPath<LengthAttribute> path = new ClipPath<LengthAttribute>();
			

			double left = renderer.GetLength(renderer.ViewBox.Left, 0.0d) + renderer.GetLength(renderer.ViewBox.MarginLeft, 0.0d);
			double top = renderer.GetLength(renderer.ViewBox.Top, 0.0d) + renderer.GetLength(renderer.ViewBox.MarginTop, 0.0d);
			double width = renderer.GetLength(renderer.ViewBox.Width, 55.0d);
			double height = renderer.GetLength(renderer.ViewBox.Height, 55.0d);

			// Kept as absolute lengths so DefineGeometry can resolve them through the renderer
			// later.
			position = new LengthPair(new NumberAttribute(left, AttributeKind.Absolute2), new NumberAttribute(top, AttributeKind.Absolute2));
			size = new LengthPair(new NumberAttribute(width, AttributeKind.Absolute2), new NumberAttribute(height, AttributeKind.Absolute2));

			// The centre is the position plus half the size, and the radii are half the size. At
			// the origin with defaults, the centre is (27.5, 27.5) and both radii are 27.5. When
			// the attribute is absent the angles fall back to 0 and 90 degrees. VML measures them
			// clockwise from the top, the arc from the right (y down): each is turned back by 90
			// degrees, and the arc, started at the point of its start angle, runs clockwise.
			LengthAttribute start = Attributes.Get(renderer.AttributeNames.StartAngle) as LengthAttribute ?? new NumberAttribute(0.0d, AttributeKind.Degree);
			LengthAttribute end = Attributes.Get(renderer.AttributeNames.EndAngle) as LengthAttribute ?? new NumberAttribute(90.0d, AttributeKind.Degree);
			double a = start.GetLength(AttributeKind.Degree, renderer, UnitResolverBase.LengthProperty.Auto) - 90.0d;
			double b = end.GetLength(AttributeKind.Degree, renderer, UnitResolverBase.LengthProperty.Auto) - 90.0d;
			path.SetOrigin(new NumberAttribute(left + 0.5d * width * (1.0d + System.Math.Cos(a * System.Math.PI / 180.0d)), AttributeKind.Absolute2), new NumberAttribute(top + 0.5d * height * (1.0d + System.Math.Sin(a * System.Math.PI / 180.0d)), AttributeKind.Absolute2));
			path.EllipticArc(position.X + 0.5d * size.X, position.Y + 0.5d * size.Y, 0.5d * size.X, 0.5d * size.Y, new NumberAttribute(a, AttributeKind.Degree), new NumberAttribute(b, AttributeKind.Degree), false);

			


			overflow = new ListAttribute(new PathDataAttribute(path, PenStyle.Default2));
		}

		protected override void DefineGeometry(SvgRenderer renderer)
		{
			double x = position.X.GetLength(AttributeKind.Absolute2, renderer, UnitResolverBase.LengthProperty.Radius);
			double y = position.Y.GetLength(AttributeKind.Absolute2, renderer, UnitResolverBase.LengthProperty.Radius);
			// The right and bottom edges are the resolved position plus the resolved size, so the
			// viewport covers the full ellipse box whatever the arc's angles.
			LayoutRect bounds = new LayoutRect(x, y, x + size.X.GetLength(AttributeKind.Absolute2, renderer, UnitResolverBase.LengthProperty.Radius), y + size.Y.GetLength(AttributeKind.Absolute2, renderer, UnitResolverBase.LengthProperty.Radius));
			renderer.SetViewport(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
		}

	}
}
