/*
 * Builds an open polyline path from the element's PolylinePoints list and reports the bounds of
 * its points. BuildPath stores the list, or a two-point default, in the points field. It moves to
 * the first point and draws a line to each later one in list order. UpdateBounds then evaluates
 * every stored point, so it needs BuildPath to have run first or points is still null.
 */
using System.Security;

using Dalronia.Charting2;
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;

using Dalronia.Charting.Attributes;
using Dalronia.Drawing.Shapes;
using Dalronia.Drawing.Graphics;

namespace Dalronia.Drawing.Shapes
{
	internal class PolylineShape : ShapeBase
	{
		Dalronia.Xml.Attributes.ListAttribute points;

		public PolylineShape(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node, Dalronia.Xml.XmlTree tree)
			: base(definition, node, tree)
		{
		}
		
		public static ElementBase Create(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node, Dalronia.Xml.XmlTree tree)
		{
			return new PolylineShape(definition, node, tree);
		}

		internal static PolylineShape CreateInstance(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode node,
			Dalronia.Xml.XmlTree tree,
			string name, bool flag)
		{
			return new PolylineShape(definition, node, tree);
		}

		protected override void BuildPath(Dalronia.Charting2.ShapeRenderer renderer)
		{
			ClipPath<ExpressionAttribute> a = new ClipPath<ExpressionAttribute>();

			points = Attributes.Get(Dalronia.Xml.AttributeName.PolylinePoints) as Dalronia.Xml.Attributes.ListAttribute;
            // With no points attribute, or one with no items, a single segment from (0, 0) to (10, 10) is drawn.
            if (points == null || points.Items.Count == 0)
            {
                points = new Dalronia.Xml.Attributes.ListAttribute();
                points.Items.Add(new PointAttribute(0, 0));
                points.Items.Add(new PointAttribute(10, 10));
            }

			ClipPath<ExpressionAttribute> path = a;
			// Every item must be a PointAttribute or the cast throws.
			PointAttribute point = (PointAttribute)points.Items[0];
			// A list with only one point yields just this MoveTo and no segment.
			path.MoveTo(point.X, point.Y);
			for (int i = 1; i < points.Items.Count; i++)
			{
				path = a;
				point = (PointAttribute)points.Items[i];
				// Each LineTo extends the same path from the previous point, so list order fixes
				// the drawing order.
				path.LineTo(point.X, point.Y);
			}
			PathData = new ListAttribute(new VmlPathAttribute(a, PaintMode.StrokeAndFill));
		}
		
		protected override void UpdateBounds(Dalronia.Charting2.ShapeRenderer renderer)
		{
            BoundingBox a = BoundingBox.Empty();
			// Starts from an empty box and grows it to cover every point after ComputeX and
			// ComputeY evaluate it through the renderer; the default list covers whatever (0, 0)
			// and (10, 10) resolve to.
			foreach (PointAttribute point in points.Items)
			{
				a.Include(new Vector(
					point.ComputeX(renderer),
					point.ComputeY(renderer)
					));
			}

			renderer.SetBounds(
				a.Left,
				a.Bottom,
				a.Width,
				a.Height
				);
		}
	}
}
