/*
 * ArcShape and BezierShape each build one path in LoadGeometry and wrap it as the only entry of
 * PathData. ComputeBounds then gives the renderer a box from fields that LoadGeometry stored.
 * PathShape calls Load before ComputeBounds, which gives the required order. Because of Load's
 * once-only guard, the stored fields keep their first values.
 */
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Layout.TextPaths;
using Dalronia.Shapes.Attributes;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Shapes.Geometry {
	class ArcShape : PathShape {
		PositionAttribute size;
		PositionAttribute origin;
		public ArcShape(ElementContext context, XmlNode node, ParseContext parseContext) : base(context, node, parseContext) {}
		#region CompositeFactory
		public static new TextElement Create(ElementContext context, XmlNode node, ParseContext parseContext) { return new ArcShape(context, node, parseContext); }

		internal static new ArcShape Create(ElementContext context, XmlNode node, ParseContext parseContext, string name, bool flag) { return new ArcShape(context, node, parseContext); }
		#endregion
		/// <summary>
		/// Position comes from the placement's X plus OffsetX, with 0 passed as the second
		/// argument. Size comes from Width and Height, with 55 passed as the second argument. The
		/// ellipse sits inside that box: with x 10 and width 55, the centre x is 37.5 and the
		/// radius is 27.5.
		/// </summary>
		protected override void LoadGeometry(RenderContext renderer) {
			GraphicsPath2<LengthAttribute> path = new GraphicsPath2<LengthAttribute>();
			double beginX = renderer.GetLength(renderer.Placement.X, 0) + renderer.GetLength(renderer.Placement.OffsetX, 0);
			double beginY = renderer.GetLength(renderer.Placement.Y, 0) + renderer.GetLength(renderer.Placement.OffsetY, 0);
			double width = renderer.GetLength(renderer.Placement.Width, 55);
			double height = renderer.GetLength(renderer.Placement.Height, 55);
			origin = new PositionAttribute(new LengthValue(beginX, LengthUnit.Point), new LengthValue(beginY, LengthUnit.Point));
			size = new PositionAttribute(new LengthValue(width, LengthUnit.Point), new LengthValue(height, LengthUnit.Point));

			// The start and end angles come from the same attribute, with 0 and 90 degrees used
			// when it is absent.
			path.Arc(origin.X + 0.5 * size.X, origin.Y + 0.5 * size.Y, 0.5 * size.X, 0.5 * size.Y,
				this.Attributes.Get(5091) as LengthAttribute ?? new LengthValue(0, LengthUnit.Degree),
				this.Attributes.Get(5091) as LengthAttribute ?? new LengthValue(90, LengthUnit.Degree), true);

			PathData = new ListAttribute(new[] { new PathAttribute(path, Canvas.Default) });
		}
		protected override void ComputeBounds(RenderContext renderer) {
			// The box runs from origin to origin plus size, and the renderer receives its left,
			// bottom, width and height.
			double x = origin.X.GetLength(LengthUnit.Point, renderer, Drawing.Dimension.Axis.R);
			double left = x;
			double y = origin.Y.GetLength(LengthUnit.Point, renderer, Drawing.Dimension.Axis.R);
			double top = y;
			Rectangle2 box = new Rectangle2(x, y,
				left + size.X.GetLength(LengthUnit.Point, renderer, Drawing.Dimension.Axis.R),
				top + size.Y.GetLength(LengthUnit.Point, renderer, Drawing.Dimension.Axis.R));
			renderer.SetBounds(box.Left, box.Bottom, box.Width, box.Height);
		}
	}

	class BezierShape : PathShape {
		PositionAttribute start = null;
		PositionAttribute control1, control2, end;

		public BezierShape(ElementContext context, XmlNode node, ParseContext parseContext) : base(context, node, parseContext) {}
		#region CompositeFactory
		public static new TextElement Create(ElementContext context, XmlNode node, ParseContext parseContext) { return new BezierShape(context, node, parseContext); }

		internal static new BezierShape Create(ElementContext context, XmlNode node, ParseContext parseContext, string name, bool flag) { return new BezierShape(context, node, parseContext); }
		#endregion
		/// <summary>
		/// Each of the four points falls back to a default when its attribute is missing or is not
		/// a position. The defaults are start (0,0), controls (10,10) and (20,0), and end (30,20).
		/// </summary>
		protected override void LoadGeometry(RenderContext renderer) {
			GraphicsPath2<LengthAttribute> path = new GraphicsPath2<LengthAttribute>();
			start = this.Attributes.Get(2294) as PositionAttribute ?? new PositionAttribute(new LengthValue(0), new LengthValue(0));
			control1 = this.Attributes.Get(1106) as PositionAttribute ?? new PositionAttribute(new LengthValue(10), new LengthValue(10));
			control2 = this.Attributes.Get(1107) as PositionAttribute ?? new PositionAttribute(new LengthValue(20), new LengthValue(0));
			end = this.Attributes.Get(5607) as PositionAttribute ?? new PositionAttribute(new LengthValue(30), new LengthValue(20));
			
			path.MoveTo(start.X, start.Y);
			path.CurveTo(control1.X, control1.Y, control2.X, control2.Y, end.X, end.Y);
			PathData = new ListAttribute(new[] { new PathAttribute(path, Canvas.Default) });
		}
		/// <summary>
		/// The box covers the start, end and both control points. A cubic Bézier curve lies within
		/// the hull of its control points, so the box covers the curve. With the defaults, the
		/// points span x 0 to 30 and y 0 to 20.
		/// </summary>
		protected override void ComputeBounds(RenderContext renderer) {
			Rectangle2 box = Rectangle2.Infinite();
			box.Include(new Vector(start.GetXLength(renderer), start.GetYLength(renderer)));
			box.Include(new Vector(control1.GetXLength(renderer), control1.GetYLength(renderer)));
			box.Include(new Vector(control2.GetXLength(renderer), control2.GetYLength(renderer)));
			box.Include(new Vector(end.GetXLength(renderer), end.GetYLength(renderer)));
			renderer.SetBounds(box.Left, box.Bottom, box.Width, box.Height);
		}
	}
}
