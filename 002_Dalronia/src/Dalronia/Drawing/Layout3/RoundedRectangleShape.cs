/*
 * Builds a rounded rectangle as path data from the renderer's view box, and draws it through the
 * shape sequence inherited from ShapeBase. LoadView computes the box, stores it in the four fields
 * and sets overflow to the path. DefineGeometry later reads those fields to set the viewport, so
 * LoadView must have run before it.
 */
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
	internal class RoundedRectangleShape : ShapeBase
	{
		/// <summary>
		/// Top-left corner and size in absolute units, written by LoadView and read by
		/// DefineGeometry.
		/// </summary>
		double x;
		double y;
		double width;
		double height;

		public RoundedRectangleShape(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo) : base(qualifiedName, parentNode, lineInfo)
		{
			;
		}

		public static ElementNode Create(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo)
		{
			return new RoundedRectangleShape(qualifiedName, parentNode, lineInfo);
		}

		protected override void LoadView(SvgRenderer renderer)
		{
			ClipPath<LengthAttribute> path = new ClipPath<LengthAttribute>();
			

			x = renderer.GetLength(renderer.ViewBox.Left, 0.0d) + renderer.GetLength(renderer.ViewBox.MarginLeft, 0.0d);
			y = renderer.GetLength(renderer.ViewBox.Top, 0.0d) + renderer.GetLength(renderer.ViewBox.MarginTop, 0.0d);
			// 55 is passed as the default for width and height, and 0 for each offset and margin.
			width	= renderer.GetLength(renderer.ViewBox.Width, 55.0d);
			height = renderer.GetLength(renderer.ViewBox.Height, 55.0d);





			LengthPair origin = new LengthPair(new NumberAttribute(x, AttributeKind.Absolute2), new NumberAttribute(y, AttributeKind.Absolute2));
			LengthPair extent = new LengthPair(new NumberAttribute(width, AttributeKind.Absolute2), new NumberAttribute(height, AttributeKind.Absolute2));
			LengthAttribute cornerRadius = Attributes.Get(renderer.AttributeNames.ArcSize) as LengthAttribute;
			// arcSize is a fraction of the shorter side; when the attribute is missing or is not a
			// length, it is 0.2.
			double arcSize = (cornerRadius == null ? 0.2d : cornerRadius.GetLength(AttributeKind.None, null, 1));

			// The radius is half that fraction of the shorter side: 55 by 30 with 0.2 gives 0.5 ×
			// 0.2 × 30 = 3.
			cornerRadius = 0.5d * arcSize * (LengthAttribute)new Dalronia.Xml.Attributes.Functions.Min(extent.X, extent.Y);

			// The rectangle is given by its corners, so right and bottom are origin plus extent: x
			// 10 with width 55 gives right 65. The same radius is used on both axes.
			path.RoundedRect(origin.X, origin.Y, extent.X + origin.X, extent.Y + origin.Y, cornerRadius, cornerRadius);
			


			overflow = new ListAttribute(new PathDataAttribute(path,  PenStyle.Default2));
		}

		protected override void DefineGeometry(SvgRenderer renderer)
		{
			// Bounds come from the fields stored by LoadView, not from the path.
			LayoutRect bounds = new LayoutRect(x, y, x + width, y + height);
			renderer.SetViewport(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
		}

	}
}
