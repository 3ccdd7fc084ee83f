/*
 * DocumentShape draws a rectangle from the placement box and then asks the renderer to draw a
 * document into that box. LineShape draws one straight segment from start and end attributes or
 * from the placement. Both store x, y, width and height in LoadGeometry, and ComputeBounds reads
 * these fields, so Load must run first, as Draw does.
 */
using Dalronia.Publisher.Formats;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Layout.TextPaths;
using Dalronia.Shapes.Attributes;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Shapes.Geometry {
	class DocumentShape : PathShape {
		double x, y, width, height;
		/// <summary>
		/// Passed by ref to DrawDocument, so the renderer can assign a document that stays in this
		/// field for later draws.
		/// </summary>
		Document document = null;
		public DocumentShape(ElementContext context, XmlNode node, ParseContext parseContext) : base(context, node, parseContext) {}
		#region CompositeFactory
		public static new TextElement Create(ElementContext context, XmlNode node, ParseContext parseContext) { return new DocumentShape(context, node, parseContext); }

		internal static new DocumentShape Create(ElementContext context, XmlNode node, ParseContext parseContext, string name, bool flag) { return new DocumentShape(context, node, parseContext); }
		#endregion
		/// <summary>
		/// Position and size come from the placement, with 0 passed for position and 55 for size.
		/// The rectangle path runs from (x, y) to (x + width, y + height).
		/// </summary>
		protected override void LoadGeometry(RenderContext renderer) {
			x = renderer.GetLength(renderer.Placement.X, 0) + renderer.GetLength(renderer.Placement.OffsetX, 0);
			y = renderer.GetLength(renderer.Placement.Y, 0) + renderer.GetLength(renderer.Placement.OffsetY, 0);

			width = renderer.GetLength(renderer.Placement.Width, 55);
			height = renderer.GetLength(renderer.Placement.Height, 55);
			PositionAttribute topLeft = new PositionAttribute(new LengthValue(x, LengthUnit.Point), new LengthValue(y, LengthUnit.Point));
			PositionAttribute bottomRight = new PositionAttribute(new LengthValue(x + width, LengthUnit.Point), new LengthValue(y + height, LengthUnit.Point));
			GraphicsPath2<LengthAttribute> path = new GraphicsPath2<LengthAttribute>();
			path.Rect(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
			PathData = new ListAttribute(new[] { new PathAttribute(path, Canvas.Default) });
		}
		/// <summary>
		/// Has its own sequence with no clip, marks, arrow or labels: style comes before transform,
		/// and the document is drawn after the path.
		/// </summary>
		public override void Draw(RenderContext renderer) {
			renderer.Begin(this);
			Load(renderer);
			ComputeBounds(renderer);
			// Bounds is replaced only when it holds nothing, so a box set by Load's position or
			// size attributes is kept.
			this.Bounds = this.Bounds ?? new Rectangle2(x, y, x + width, y + height);

			renderer.ApplyStyle();
			renderer.ApplyTransform();
			renderer.ApplyFill();
			renderer.ApplyStroke();
			renderer.DrawPath();
			renderer.DrawDocument(ref document, new Rectangle2(x, y, x + width, y + height));

			renderer.End(this);
		}
		protected override void ComputeBounds(RenderContext renderer) {
			Rectangle2 box = new Rectangle2(x, y, x + width, y + height);
			renderer.SetBounds(box.Left, box.Bottom, box.Width, box.Height);
		}
	}

	class LineShape : PathShape {
		double x, y, width, height;
		public LineShape(ElementContext context, XmlNode node, ParseContext parseContext) : base(context, node, parseContext) {}
		#region CompositeFactory
		public static new TextElement Create(ElementContext context, XmlNode node, ParseContext parseContext) { return new LineShape(context, node, parseContext); }

		internal static new LineShape Create(ElementContext context, XmlNode node, ParseContext parseContext, string name, bool flag) { return new LineShape(context, node, parseContext); }
		#endregion
		/// <summary>
		/// These report the stored start and end coordinates. Right and Bottom belong to the end
		/// point, so they can be smaller than Left and Top.
		/// </summary>
		public double Left { get { return x; } }
		public double Top { get { return y; } }
		public double Right { get { return x + width; } }
		public double Bottom { get { return y + height; } }
		protected override void LoadGeometry(RenderContext renderer) {
			GraphicsPath2<LengthAttribute> path = new GraphicsPath2<LengthAttribute>();
			ListAttribute pathData = null;

			PositionAttribute start = this.Attributes.Get(2294) as PositionAttribute;
			PositionAttribute end = this.Attributes.Get(5607) as PositionAttribute;

			// With both attributes present, the segment runs straight between them. Start (10,10)
			// and end (4,30) give width -6 and height 20. Otherwise the placement decides, and the
			// second argument comes from whichever attribute exists, or 0.
			if (start == null || end == null) {
				x = renderer.GetLength(renderer.Placement.X, start != null ? start.GetXLength(renderer) : 0) + renderer.GetLength(renderer.Placement.OffsetX, 0);
				y = renderer.GetLength(renderer.Placement.Y, start != null ? start.GetYLength(renderer) : 0) + renderer.GetLength(renderer.Placement.OffsetY, 0);

				// The end point's width and height lengths, minus the start, give the span passed
				// to the placement lookup.
				width = renderer.GetLength(renderer.Placement.Width, end != null ? end.GetWidthLength(renderer) - x : 0);
				height = renderer.GetLength(renderer.Placement.Height, end != null ? end.GetHeightLength(renderer) - y : 0);
			} else {
				x = start.GetXLength(renderer);
				y = start.GetYLength(renderer);
				width = end.GetXLength(renderer) - x;
				height = end.GetYLength(renderer) - y;
			}

			path.MoveTo(new LengthValue(x, LengthUnit.Point), new LengthValue(y, LengthUnit.Point));
			path.LineTo(new LengthValue(x + width, LengthUnit.Point), new LengthValue(y + height, LengthUnit.Point));
			pathData = new ListAttribute(new[] { new PathAttribute(path, Canvas.Default) });
			this.PathData = pathData;
		}
		/// <summary>
		/// Passes the two corners of the segment, so a reversed line gives a box with its corners
		/// swapped.
		/// </summary>
		protected override void ComputeBounds(RenderContext renderer) {
			Rectangle2 box = new Rectangle2(x, y, x + width, y + height);
			renderer.SetBounds(box.Left, box.Bottom, box.Width, box.Height);
		}
	}
}
