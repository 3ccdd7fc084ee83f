/*
 * Draws a glyph's outline over a surface for editing and hit-tests clicks against its vertices and
 * segments; the file also holds a property attribute carrying a layout threshold or label anchor.
 * PathOverlay takes the glyph's segments and bounds and hands itself to glyph.Process as the path
 * builder, whose overrides at the end fill a GraphicsPath and the vertex list. Paint, Click,
 * SelectSegment and MapPoint each apply a transform that flips Y and fits the glyph bounds into
 * the target rectangle, work in glyph units, then restore the caller's transform. Pens and brushes
 * are static, so every instance shares them; SetColors rebuilds them and UpdateSizes rescales
 * their widths from the glyph width before each paint or click. The selected point or segment
 * selection persists between calls, and Click and SelectSegment repaint a change in place by
 * drawing over the old selection in the background colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dalronia.Fonts
{
	internal class PathOverlay : Dalronia.Drawing.PathBuilder
	{
		#region Constructor

		public PathOverlay( GlyphData glyph )
		{
			this.glyph = glyph;
			segments = glyph.Segments;
		
			bounds = glyph.Bounds;

			path = new GraphicsPath();

			// path is created before this call because the builder overrides below write into path
			// and points.
			glyph.Process(this, true, true);

		}


		/// <summary>
		/// Scales marker and pen sizes with the glyph width so they look alike at any zoom; for
		/// size 900, pointRadius = 6, hitTolerance = 12, outline width = 4 and handle width = 2.5.
		/// The widths go on static pens, so the last call wins across instances.
		/// </summary>
		private void UpdateSizes(int size)
		{
			pointRadius = size / 300f + 3;
			hitTolerance = pointRadius * 2;
			outlinePen.Width	= size * 2 / 900f + 2;
			selectedPen.Width	= outlinePen.Width;
			outlinePen.LineJoin	= LineJoin.Round;
			selectedPen.LineJoin	= LineJoin.Round;

			handlePen.Width		= size/ 600f + 1;
			handlePen.LineJoin	= LineJoin.Round;

		}

		#endregion


		#region Members
		/// <summary>
		/// Both are in glyph units because they are used under the transform from ApplyTransform.
		/// </summary>
		float pointRadius;
		double hitTolerance;
		private static Color fillColor;
		private static Color outlineColor;
		private static Color pointColor;
		private static Color selectionColor;
		private static Brush fillBrush;
		private static Pen outlinePen;
		private static Brush pointBrush;
		private static Brush selectedPointBrush;
		private static Pen selectedPen;
		private static Pen handlePen;
		private static Brush handleBrush;
		/// <summary>
		/// Defaults are a green fill at alpha 150, black outline and points, and red for the
		/// selection.
		/// </summary>
		static PathOverlay()
		{
			fillColor = Color.FromArgb(150, Color.Green);
			outlineColor = Color.Black;
			pointColor = Color.Black;
			selectionColor = Color.Red;
			CreateTools();
		}
		private readonly GlyphData glyph;
		private readonly GraphicsPath path;
		private bool showOutline = false;
		private bool showFill = false;


		#endregion


		#region Operations

		/// <summary>
		/// Last click in glyph coordinates; while it is Point.Empty, FindPoint and FindSegment
		/// return empty.
		/// </summary>
		private Point clickPoint = Point.Empty;
		/// <summary>
		/// Holds the caller's transform from ApplyTransform until RestoreTransform puts it back.
		/// </summary>
		private Matrix savedTransform = new Matrix();
		private readonly List<PathSegment> segments = new List<PathSegment>();
		/// <summary>
		/// Vertices recorded by the builder overrides, with consecutive duplicates dropped by
		/// AddPoint.
		/// </summary>
		private readonly List<Point> points = new List<Point>();
		private Rectangle bounds = Rectangle.Empty;
		private Point selectedPoint = Point.Empty;
		/// <summary>
		/// Only one of selectedPoint and selection is set by Click or SelectSegment; HideSelection
		/// clears both.
		/// </summary>
		private SegmentSelection selection = (SegmentSelection)PathSegment.Empty;
		private Color backColor = Color.White;
		
		
		private static void CreateTools()
		{
			fillBrush = new SolidBrush(fillColor);
			outlinePen = new Pen(outlineColor);
			pointBrush = new SolidBrush(pointColor);
			selectedPointBrush = new SolidBrush( selectionColor );
			selectedPen	= new Pen(selectionColor);
			handlePen	= new Pen(selectionColor);
			handleBrush	= new SolidBrush( selectionColor );
		}
		/// <summary>
		/// Rebuilds every static tool, which affects all instances; the new pens have width 1 and
		/// default joins until UpdateSizes runs again.
		/// </summary>
		internal static void SetColors(Color fill, Color outline,
			Color point, Color selected)
		{
			fillColor = fill;
			outlineColor = outline;
			pointColor = point;
			selectionColor = selected;
			CreateTools();
		}
		/// <summary>
		/// Inclusive test that value lies between the two bounds in either order, widened by
		/// hitTolerance on each side.
		/// </summary>
		private bool InRange(double first, double  second, double  value)
		{
			
			double min = Math.Min(first, second);
			double max = Math.Max(first, second);
			return min - hitTolerance <=value && value<= max + hitTolerance;
		}
		/// <summary>
		/// Uses the line form a*x + b*y + c = 0 through start and end. Example: start (0,0), end
		/// (10,0), pt (5,2) gives a = 0, b = -10, c = 0 and distance 20 / 10 = 2. The point must be
		/// within half the tolerance of the infinite line and inside the segment's widened bounding
		/// box.
		/// </summary>
		private bool IsNearLine(Point start, Point end, Point pt)
		{
			double a = (end.Y-start.Y);
			double b = (start.X-end.X);
			double c = -start.X*a - start.Y*b;
			double dist =  Math.Abs(a*pt.X+  b*pt.Y + c);
			dist /= Math.Sqrt(a*a + b*b);
			if(dist > hitTolerance/2)
				return false;
			if(InRange(start.X,end.X,pt.X)
				&& InRange(start.Y,end.Y,pt.Y))
				return true;
			return false;
		}


		/// <summary>
		/// Returns the first vertex, in recorded order, whose distance from the click is at most
		/// hitTolerance; squared values are compared.
		/// </summary>
		private Point FindPoint()
		{
			if (clickPoint.IsEmpty)
			{
				return Point.Empty;
			}
			foreach (Point pt in points)
			{
				if (Math.Pow(clickPoint.X - pt.X, 2) + Math.Pow(clickPoint.Y - pt.Y, 2) <= Math.Pow(hitTolerance, 2))
				{
					return pt;
				}
			}
			return Point.Empty;
		}

		/// <summary>
		/// Tests segments in list order and returns the first hit.
		/// </summary>
		private PathSegment FindSegment()
		{
			if (clickPoint.IsEmpty)
			{
				return PathSegment.Empty;
			}
			foreach (PathSegment segment in segments)
			{
				switch (segment.Type)
				{
					case SegmentKind.Arc:
						Point pt = segment[0];
						int radius = segment.R;
						double startAngle = segment.RadiusX;
						double sweepAngle = segment.RadiusY;
						double distance = Utils.Distance(pt, clickPoint);
						// Arcs first require the click to lie within hitTolerance of the circle.
						if (Math.Abs(distance - radius) > hitTolerance)
						{
							break;
						}
						bool found = false;
						// Atan2 gives the angle in the range -180 to 180 degrees after conversion;
						// the +360 and -360 tries catch sweeps that extend past that range. The
						// same tolerance also widens the angle range.
						double tangent = Math.Atan2((double)(clickPoint.Y - pt.Y), (double)(clickPoint.X - pt.X));
						tangent = tangent*180/Math.PI;
						if (InRange(startAngle, startAngle + sweepAngle,tangent))
						{
							found = true;
						}
						if (InRange(startAngle, startAngle + sweepAngle, tangent + 360))
						{
							found = true;
						}
						if (InRange(startAngle, startAngle + sweepAngle, tangent - 360))
						{
							found = true;
						}
						if(found)
						{
							return segment;
						}
						break;
					case SegmentKind.Line:
					case SegmentKind.Close:
						// Line and close segments with no points are skipped.
						if(segment.Count == 0)
							break;
						if (IsNearLine(segment[0],segment[1], clickPoint))
						{							
							return segment;
						}
						break; 
					case SegmentKind.Bezier:
					case SegmentKind.Curve:
						// The first four points are the curve's start, two control points and end,
						// in DrawBezier order.
						List<Point> controlPoints = new List<Point>();
						for (int index = 0; index < 4; index++)
						{
							controlPoints.Add(segment[index]);
						}
						PointF nearest = BezierMath.ClosestPoint(clickPoint, controlPoints);
						if (Math.Pow(nearest.X - clickPoint.X, 2) + Math.Pow(nearest.Y - clickPoint.Y, 2) < Math.Pow(hitTolerance, 2))
						{
							return segment;
						}
						break;
				}
			}
			return PathSegment.Empty;
		}

		/// <summary>
		/// Applies the inverse of the affine matrix to a point. Elements are [m11, m12, m21, m22,
		/// dx, dy], so x' = x*m11 + y*m21 + dx and y' = x*m12 + y*m22 + dy, truncated to int.
		/// Invert acts on the object passed in, since inverse refers to it.
		/// </summary>
		private static Point InverseTransform(Matrix matrix, Point location)
		{
			Matrix inverse = matrix;
			inverse.Invert();
			float[] elements = inverse.Elements;

			Point result = new Point((int)((location.X) * elements[0] + location.Y * elements[2] + elements[4]),
				(int)((location.X) * elements[1] + location.Y * elements[3] + elements[5]));
			return result;
		}
		/// <summary>
		/// Maps glyph units into rect with Y pointing up: flip Y, move the origin to the
		/// rectangle's centre, scale, then move the glyph's centre to the origin.
		/// </summary>
		private void ApplyTransform(Graphics g, Rectangle rect, Rectangle glyphBounds)
		{
			savedTransform = g.Transform;
			rect = new Rectangle(rect.Left, -rect.Top, rect.Width, rect.Height);
			Matrix transform = g.Transform;

			// Mirrors Y and shifts by the rectangle height so glyph coordinates, which grow
			// upward, draw the right way up.
			Matrix flip = new Matrix(1, 0, 0, -1, 0, rect.Height);
			transform.Multiply(flip);
			g.Transform = transform;
			transform.Dispose();
			flip.Dispose();

			g.TranslateTransform((rect.Left + rect.Right) / 2, (rect.Bottom + rect.Top) / 2);
			// The 200 added to each glyph dimension leaves a margin; a 400 by 300 rectangle and an
			// 800 by 600 glyph give min(400/1000, 300/800) = 0.375.
			float scale =(float) Math.Min(rect.Width / ((double)glyphBounds.Width + 200), rect.Height / ((double)glyphBounds.Height + 200));
			g.ScaleTransform(scale, scale);
			g.TranslateTransform(-glyphBounds.Width / 2f - glyphBounds.Left, -glyphBounds.Height / 2f - glyphBounds.Top);
			g.SmoothingMode = SmoothingMode.None;
		}
		private void RestoreTransform(Graphics g)
		{
			g.Transform = savedTransform;
		}



		/// <summary>
		/// Skips a location equal to the previous one, so repeated current points from the builder
		/// add one vertex.
		/// </summary>
		private void AddPoint(Point location)
		{
			if (points.Count == 0 || points[points.Count - 1] != location)
			{
				points.Add(location);
			}
		}
		private void DrawPoint(Graphics g, Point pt, bool selected)
		{
			Brush brush = pointBrush;
			if (selected)
			{
				brush = selectedPointBrush;
			}
			g.FillEllipse(brush, pt.X - pointRadius, pt.Y - pointRadius, 2 * pointRadius, 2 * pointRadius);
		}
		/// <summary>
		/// Draws the line from a knob to a control handle and a dot at the handle end, or erases
		/// both when erase is set.
		/// </summary>
		private void DrawHandle(Graphics g, Point from, 
			Point to, bool erase)
		{
			if (erase)
			{
				EraseHandle(g, from,to);
				return;
			}
			g.DrawLine(handlePen, from, to);
			g.FillEllipse(handleBrush, to.X - pointRadius,to.Y-pointRadius, 
				2*pointRadius,2*pointRadius);

		}

		/// <summary>
		/// Over the fill, the handle is painted in the background colour and then in the fill
		/// colour; elsewhere only in the background colour.
		/// </summary>
		private void EraseHandle(Graphics g, Point from,
			Point to)
		{
			if (showFill
				&& path.IsVisible(to))
			{
				handlePen.Color = backColor;
				g.DrawLine(handlePen, from, to);
				Brush brush =new SolidBrush( backColor);
				g.FillEllipse(brush, to.X - pointRadius, to.Y - pointRadius, 
					2*pointRadius, 2*pointRadius);
					
				handlePen.Color = fillColor;
				g.DrawLine(handlePen, from, to);
				g.DrawLine(handlePen, from, to);
				brush =new SolidBrush(fillColor);
				g.FillEllipse(brush, to.X - pointRadius, to.Y - pointRadius, 
					2*pointRadius, 2*pointRadius);
				g.FillEllipse(brush, to.X - pointRadius, to.Y - pointRadius, 
					2*pointRadius, 2*pointRadius);
	
			}
			else
			{				
				handlePen.Color = backColor;
				g.DrawLine(handlePen, from, to);
				
				g.FillEllipse(
					
					new SolidBrush(backColor)
					, to.X - pointRadius, to.Y - pointRadius, 
					2*pointRadius, 2*pointRadius);
			}				
			
			// handlePen is shared, so its colour goes back to the selection colour after erasing.
			handlePen.Color = selectionColor;
		}


		/// <summary>
		/// Handles are drawn when the pen is selectedPen and erased for any other pen, which is how
		/// HideSelection removes them.
		/// </summary>
		private void DrawSegment(Graphics g, Pen pen, PathSegment segment, bool withHandles)
		{
			switch (segment.Type)
			{
				case SegmentKind.Arc:
					Point center = segment[0];
					int radius = segment.R;
					double startAngle = segment.RadiusX;
					double sweepAngle = segment.RadiusY;
					g.DrawArc(pen, (float)(center.X - radius), (float)(center.Y - radius),
						(float)(2 * radius), (float)(2 * radius), (float) startAngle, (float)sweepAngle);
					break;
				case SegmentKind.Line:
				case SegmentKind.Close:
					if(segment.Count == 0)
						break;
					g.DrawLine(pen, segment[0], segment[1]);
					break;
				case SegmentKind.Curve:
					if (withHandles)
					{
						// Curve segments keep their handles at indices 4 to 6, with index 5 as the
						// point both handles reach; Bezier segments link 0 to 1 and 3 to 2.
						DrawHandle(g,segment[4],segment[5], !(pen == selectedPen));
						DrawHandle(g, segment[6],segment[5], !(pen == selectedPen));
					}
					g.DrawBezier(pen, segment[0], segment[1], segment[2], segment[3]);
					break;
				case SegmentKind.Bezier:
					if (withHandles)
					{
						DrawHandle(g,segment[0],segment[1], !(pen == selectedPen));
						DrawHandle(g,segment[3],segment[2], !(pen == selectedPen));
					}
					g.DrawBezier(pen, segment[0], segment[1], segment[2], segment[3]);

					break;
				case SegmentKind.Point:
					DrawPoint(g, segment[0], true);
					break;
			}
		}
		/// <summary>
		/// With a selected vertex, all segments are drawn plain; otherwise segments in selection
		/// get selectedPen and their handles. Vertices are drawn last, on top.
		/// </summary>
		private void DrawOutline(Graphics g)
		{
			if (!selectedPoint.IsEmpty)
			{
				foreach (PathSegment segment in segments)
				{
					DrawSegment(g, outlinePen, segment, false);
				}
			}
			else
			{
				foreach (PathSegment segment in segments)
				{
					if (!selection.Contains(segment))
					{
						DrawSegment(g, outlinePen, segment, false);
					}
					else
					{
						DrawSegment(g, selectedPen, segment, true);
					}
				}
			}
			foreach (Point pt in points)
			{
				DrawPoint(g, pt, pt == selectedPoint);
			}
		}
		private void Fill (Graphics g)
		{
			g.FillPath(fillBrush, path);
		}


		/// <summary>
		/// Erases the previous selection by redrawing it, handles included, with a
		/// background-coloured pen, but only when the outline is showing.
		/// </summary>
		private void HideSelection (Graphics g)
		{
			selectedPoint = Point.Empty;
			if (!selection.IsEmpty)
			{
				if (showOutline)
				{
					foreach (PathSegment segment in selection)
					{
						DrawSegment(g, new Pen(backColor), segment, true);
					}
				}
				selection = (SegmentSelection)PathSegment.Empty;
			}
		}

#endregion
		/// <summary>
		/// Converts a surface location into glyph units using the same transform as Paint; the
		/// graphics transform is left as it was.
		/// </summary>
		internal Point MapPoint(Graphics g, Rectangle rect, Point location)
		{
			ApplyTransform(g, rect,bounds);
			Point result = InverseTransform(g.Transform,location);
			
			RestoreTransform(g);
			return result;

		}
		/// <summary>
		/// Stores the flags and background colour that later calls to Click and SelectSegment use
		/// when they erase and redraw.
		/// </summary>
		internal void Paint(Graphics g, Rectangle rect,
			bool outline, bool fill, Color background)
		{
			if (bounds.IsEmpty)
			{
				g.DrawString("empty", SystemFonts.DefaultFont, Brushes.Gray, rect.X, rect.Y);
				return;
			}
			showOutline = outline;
			showFill = fill;
			backColor = background;
			UpdateSizes(bounds.Width);
			ApplyTransform(g, rect, bounds);
			if (fill)
			{
				Fill(g);
			}
			if(outline)
			{				
				DrawOutline(g);
			}
			RestoreTransform(g);
		}


		/// <summary>
		/// Vertices are tried before segments, so a click near a vertex selects it even when it
		/// lies on a segment.
		/// </summary>
		internal PathSegment Click(Graphics g, Rectangle rect, Point location)
		{
			if (bounds.IsEmpty)
			{
				return PathSegment.Empty;
			}
			UpdateSizes(bounds.Width);
			ApplyTransform(g, rect, bounds);
			HideSelection(g);
			clickPoint = InverseTransform(g.Transform, location);
			selectedPoint = FindPoint();
			if (selectedPoint.IsEmpty)
			{
				selection = (SegmentSelection)FindSegment();
			}
			if (showOutline)
			{
				
				DrawOutline(g);
			}
			
			RestoreTransform(g);
			// Returns the first selected segment, or a point segment for a selected vertex, or
			// PathSegment.Empty.
			if (!selection.IsEmpty)
			{
				return selection[0];
			}
			if (!selectedPoint.IsEmpty)
			{
				return new PathSegment(selectedPoint);
			}
			return PathSegment.Empty;
		}
		/// <summary>
		/// Sets the selection from outside, as after a list pick, and repaints it; a null or empty
		/// argument only clears the current selection.
		/// </summary>
		internal void SelectSegment(Graphics g, Rectangle rect, SegmentSelection segment)
		{
			if (segment == null)
			{
				return;
			}
			if (bounds.IsEmpty)
			{
				return;
			}
			UpdateSizes(bounds.Width);
			ApplyTransform(g, rect, bounds);
			HideSelection(g);
			if (!segment.IsEmpty)
			{
				if (segment.IsPoint)
				{
					// A point selection carries its vertex as the first point of its first
					// segment.
					selectedPoint = segment[0][0];
				}
				else
				{
					selection = segment;
				}
			}
			if (showOutline)
			{
				DrawOutline(g);
			}
			RestoreTransform(g);
		}



		/// <summary>
		/// Starts a new figure so the path does not join it to the previous contour.
		/// </summary>
		public override void SetOrigin(double x, double y)
		{
			path.StartFigure();
			AddPoint(new Point((int)x, (int)y));
			originX = lastX = x;
			originY = lastY = y;
		}

		/// <summary>
		/// Records glyph.CurrentPoint, the start of the line, as the vertex.
		/// </summary>
		public override void MoveTo(double x, double y)
		{
			path.AddLine(glyph.CurrentPoint.X, glyph.CurrentPoint.Y, (int)x, (int)y);
			AddPoint(glyph.CurrentPoint);
			lastX = x;
			lastY = y;
		}

		/// <summary>
		/// Adds a cubic from the glyph's current point through the two control points to (x3, y3);
		/// lastX and lastY take the second control point.
		/// </summary>
		public override void SetLastPoint(double x1, double y1,
			double x2, double y2, double x3, double y3)
		{
			path.AddBezier(glyph.CurrentPoint.X, glyph.CurrentPoint.Y, 
				(int)x1, (int)y1, (int)x2, (int)y2, 
				(int)x3, (int)y3);
			AddPoint(glyph.CurrentPoint);
			lastX = x2;
			lastY = y2;
		}
	}
	/// <summary>
	/// Property attribute, allowed more than once, holding either a numeric threshold or a label
	/// anchor.
	/// </summary>
	[global::System.AttributeUsage(global::System.AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
	internal sealed class LayoutHintAttribute : global::System.Attribute 
	{ 
		/// <summary>
		/// Defaults of -1 and LabelPosition.None remain when a constructor does not set the field;
		/// each constructor sets at most one.
		/// </summary>
		private double threshold = -1;
		private LabelPosition anchor = LabelPosition.None;

		#region Constructor

		public LayoutHintAttribute()
		{
		}
		public LayoutHintAttribute(double threshold)
		{
			this.threshold = threshold;
		}
		public LayoutHintAttribute(LabelPosition anchor)
		{
			this.anchor = anchor;
		}
		
		
		#endregion
		public double Threshold
		{
			get
			{
				return threshold;
			}
		}
		public LabelPosition Anchor
		{
			get
			{
				return anchor;
			}
		}
	}
}
