/*
 * Builds a rectangle path with rounded corners from the renderer's frame attributes and reports
 * its extent. BuildPath resolves position and size into fields and derives one corner radius from
 * the Radius attribute and the shorter side. It then stores the path as PathData. UpdateBounds
 * reads the same fields, so BuildPath must run first.
 */
using System.Security;

using Dalronia.Charting2;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Xml.Attributes;

using Dalronia.Charting.Attributes;
using Dalronia.Drawing.Shapes;
using Dalronia.Xml.Attributes.Functions;

namespace Dalronia.Drawing.Shapes
{
	internal class RoundRectShape : ShapeBase
	{
		double x;
		double y;
		double width;
		double height;

		public RoundRectShape(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node, Dalronia.Xml.XmlTree tree)
			: base(definition, node, tree)
		{
		}

		public static ElementBase Create(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node, Dalronia.Xml.XmlTree tree)
		{
			return new RoundRectShape(definition, node, tree);
		}

		internal static RoundRectShape CreateInstance(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node,
			Dalronia.Xml.XmlTree tree,
			string name, bool flag)
		{
			return new RoundRectShape(definition, node, tree);
		}

		protected override void BuildPath(Dalronia.Charting2.ShapeRenderer renderer)
		{
			ClipPath<ExpressionAttribute> a = new ClipPath<ExpressionAttribute>();

			x = renderer.GetLength(renderer.FrameAttributes.X, 0d) + renderer.GetLength(renderer.FrameAttributes.OffsetX, 0d);
			y = renderer.GetLength(renderer.FrameAttributes.Y, 0d) + renderer.GetLength(renderer.FrameAttributes.OffsetY, 0d);

			// Width and height fall back to 55. No Length attribute is read, and a zero width is
			// kept as is.
			width = renderer.GetLength(renderer.FrameAttributes.Width, 55d);
			height = renderer.GetLength(renderer.FrameAttributes.Height, 55d);

			PointAttribute topLeft = new PointAttribute(new NumberAttribute(x, AttributeKind.Scale), new NumberAttribute(y, AttributeKind.Scale));
			// Holds width and height, not a corner; the far corner is formed by adding topLeft
			// when the path is built.
			PointAttribute r = new PointAttribute(new NumberAttribute(width, AttributeKind.Scale), new NumberAttribute(height, AttributeKind.Scale));

			ExpressionAttribute radius = this.Attributes.Get(Dalronia.Xml.AttributeName.Radius) as ExpressionAttribute;
			// Radius is a fraction of the shorter side, not a length. With no Radius, width 100
			// and height 40, the corner radius is 0.5 * 0.2 * 40 = 4, and a Radius of 1 gives 20,
			// half the shorter side.
			double factor = (radius != null) ? radius.GetLength(AttributeKind.None, null, 1) : 0.2;
			radius = 0.5 * factor * (ExpressionAttribute)new Min(r.X, r.Y);

			// The same radius is passed for both corner axes.
			a.AddRoundedRectangle(topLeft.X, topLeft.Y, r.X + topLeft.X, r.Y + topLeft.Y, radius, radius);
			PathData = new ListAttribute(new VmlPathAttribute(a, PaintMode.StrokeAndFill));
		}

		protected override void UpdateBounds(Dalronia.Charting2.ShapeRenderer renderer)
		{
			BoundingBox bounds = new BoundingBox(x, y, x + width, y + height);
			renderer.SetBounds(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
		}
	}
}
