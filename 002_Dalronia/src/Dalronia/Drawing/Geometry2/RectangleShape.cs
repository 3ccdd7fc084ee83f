/*
 * Builds an axis-aligned rectangle path from the renderer's frame attributes and reports its
 * extent. BuildPath resolves position and size into the four fields and emits a two-corner
 * rectangle with zero corner radii as PathData. UpdateBounds reuses those fields, so BuildPath has
 * to run first for the same shape.
 */
using System.Security;

using Dalronia.Charting2;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Xml.Attributes;

using Dalronia.Charting.Attributes;
using Dalronia.Drawing.Shapes;

namespace Dalronia.Drawing.Geometry2
{
	internal class RectangleShape : ShapeBase
	{
		/// <summary>
		/// Set by BuildPath and read by UpdateBounds; x and y are the frame position plus its
		/// offset.
		/// </summary>
		double x;
		double y;
		double width;
		double height;

		public RectangleShape(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node, Dalronia.Xml.XmlTree tree)
			: base(definition, node, tree)
		{
		}

		public static ElementBase Create(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node, Dalronia.Xml.XmlTree tree)
		{
			return new RectangleShape(definition, node, tree);
		}

		internal static RectangleShape CreateInstance(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node,
			Dalronia.Xml.XmlTree tree,
			string name, bool flag)
		{
			return new RectangleShape(definition, node, tree);
		}

		protected override void BuildPath(Dalronia.Charting2.ShapeRenderer renderer)
		{
			ClipPath<ExpressionAttribute> a = new ClipPath<ExpressionAttribute>();

			x = renderer.GetLength(renderer.FrameAttributes.X, 0d) + renderer.GetLength(renderer.FrameAttributes.OffsetX, 0d);
			y = renderer.GetLength(renderer.FrameAttributes.Y, 0d) + renderer.GetLength(renderer.FrameAttributes.OffsetY, 0d);

            // Length takes precedence over Width. Its -1 fallback marks it as unset, and only a
            // negative result falls through to Width, whose fallback is 55.
            width = renderer.GetLength(renderer.FrameAttributes.Length, -1);
            if (width < 0)
            {
                width = renderer.GetLength(renderer.FrameAttributes.Width, 55d);
            }
            // A zero width becomes 55, for example when Length is unset and Width is 0; height
            // gets no such replacement.
            if (width == 0)
            {
                width = 55;
            }
			height = renderer.GetLength(renderer.FrameAttributes.Height, 55d);

			PointAttribute topLeft = new PointAttribute(new NumberAttribute(x, AttributeKind.Scale), new NumberAttribute(y, AttributeKind.Scale));
			// This is the opposite corner, so x 10, y 5, width 55 and height 20 give a path from
			// (10, 5) to (65, 25).
			PointAttribute r = new PointAttribute(new NumberAttribute(x + width, AttributeKind.Scale), new NumberAttribute(y + height, AttributeKind.Scale));

			a.AddRoundedRectangle(topLeft.X, topLeft.Y, r.X, r.Y, new NumberAttribute(0d), new NumberAttribute(0d));
			PathData = new ListAttribute(new VmlPathAttribute(a, PaintMode.StrokeAndFill));
		}

		protected override void UpdateBounds(Dalronia.Charting2.ShapeRenderer renderer)
		{
			BoundingBox bounds = new BoundingBox(x, y, x + width, y + height);
			renderer.SetBounds(bounds.Left, bounds.Bottom, bounds.Width, bounds.Height);
		}
	}
}
