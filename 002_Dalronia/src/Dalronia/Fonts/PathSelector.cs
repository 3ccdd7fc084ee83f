/*
 * Shows a glyph outline in a Graphics area and lets the user pick one of its vertices or segments
 * with the mouse. The constructor copies the glyph's segment list and bounds, then passes itself
 * to path.Process as a sink; the MoveTo, LineTo and CurveTo overrides build the GraphicsPath used
 * for filling and the vertex list drawn as dots. Draw, Click and SetSelection each wrap their work
 * in SetTransform and RestoreTransform, which map glyph units into the target rectangle with y
 * pointing up. Hit tests run in glyph units after the mouse location is mapped back. Draw stores
 * outlineVisible, fillVisible and backColor, which Click and SetSelection later use to erase the
 * old selection by painting over it in the background colour.
 */
namespace Dalronia.Fonts
{
    using Dalronia.Drawing;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    internal class PathSelector : Dalronia.Drawing.Sinks.PathBuilder
    {
        /// <summary>
        /// The fill colour has alpha 150, so the glyph fill stays partly transparent over the
        /// background.
        /// </summary>
        private static Color fillColor = Color.FromArgb(150, Color.Green);
        private static Color lineColor = Color.Black;
        private static Color pointColor = Color.Black;
        private static Color selectionColor = Color.Red;

        private GlyphData path;
        /// <summary>
        /// Radius of vertex dots in glyph units; UpdateSizes recomputes it from the glyph width.
        /// </summary>
        private float pointRadius;
        /// <summary>
        /// Hit radius in glyph units, shared by the vertex, line, curve and arc tests.
        /// </summary>
        private double tolerance;
        /// <summary>
        /// Last click in glyph coordinates; Point.Empty is (0,0), so a click that maps exactly to
        /// the origin counts as no click.
        /// </summary>
        private Point clickPoint = Point.Empty;
        private Matrix savedTransform = new Matrix();
        private List<PointShape> segments = new List<PointShape>();
        private List<Point> points = new List<Point>();
        private Rectangle bounds = Rectangle.Empty;
        private Point selectedPoint = Point.Empty;
        /// <summary>
        /// Selected segments; empty when nothing is selected or when a vertex is selected instead.
        /// </summary>
        private PathNode selectedSegments = (PathNode)PointShape.Empty;
        private GraphicsPath graphicsPath;
        /// <summary>
        /// Copied from the last Draw call so that Click and SetSelection only repaint the outline
        /// if it is shown.
        /// </summary>
        private bool outlineVisible;
        private bool fillVisible;
        private static Brush fillBrush;
        private static Pen linePen;
        private static Brush pointBrush;
        private static Brush selectedPointBrush;
        private static Pen selectionPen;
        private static Pen handlePen;
        private static Brush handleBrush;
        private Color backColor = Color.White;

        /// <summary>
        /// Setting segments and bounds before Process matters, because the sink overrides run
        /// during Process and graphicsPath must already exist for them.
        /// </summary>
        public PathSelector(GlyphData path)
        {
            this.path = path;
            segments = path.Segments;
            bounds = path.BBox;

            graphicsPath = new GraphicsPath();
            path.Process(this, true, true);
        }

        /// <summary>
        /// Sizes are in glyph units because drawing happens after ScaleTransform, so they grow with
        /// the glyph. For example, a width of 900 gives pointRadius 6, tolerance 12, line width 4
        /// and handle width 2.5. At a zoom of 0.4 the line is then about 1.6 pixels wide.
        /// </summary>
        private void UpdateSizes(int size)
        {
            pointRadius = size / 300f + 3f;
            tolerance = pointRadius * 2f;

            // Pens are shared static objects, so their widths must be reset before each use.
            // SetColors replaces the pens with new ones at the default width.
            linePen.Width = size * 2f / 900f + 2f;
            selectionPen.Width = linePen.Width;
            linePen.LineJoin = LineJoin.Round;
            selectionPen.LineJoin = LineJoin.Round;

            handlePen.Width = size / 600f + 1f;
            handlePen.LineJoin = LineJoin.Round;
        }

        static PathSelector()
        {
            CreateTools();
        }

        /// <summary>
        /// Builds every brush and pen from the current static colours; both the static constructor
        /// and SetColors go through here.
        /// </summary>
        private static void CreateTools()
        {
            fillBrush = new SolidBrush(fillColor);
            linePen = new Pen(lineColor);
            pointBrush = new SolidBrush(pointColor);
            selectedPointBrush = new SolidBrush(selectionColor);
            selectionPen = new Pen(selectionColor);
            handlePen = new Pen(selectionColor);
            handleBrush = new SolidBrush(selectionColor);
        }

        /// <summary>
        /// Changes the colours for all instances, because the colours and the tools made from them
        /// are static.
        /// </summary>
        internal static void SetColors(Color fill, Color line, Color point, Color selection)
        {
            fillColor = fill;
            lineColor = line;
            pointColor = point;
            selectionColor = selection;
            CreateTools();
        }

        /// <summary>
        /// Accepts value when it lies in the span between from and to, in either order, widened by
        /// tolerance at both ends. For example, from 10, to 0 and tolerance 12 accept -12 through
        /// 22.
        /// </summary>
        private bool InRange(double from, double to, double value)
        {
            double left = Math.Min(from, to);
            double right = Math.Max(from, to);

            return (left - tolerance) <= value && value <= (right + tolerance);
        }

        /// <summary>
        /// Writes the line through start and end as ai·x + bi·y + ci = 0 and takes the
        /// perpendicular distance of p from it. For example, start (0,0) and end (100,0) give ai 0,
        /// bi -100 and ci 0. For p (50,4) the distance is 400/100 = 4.
        /// </summary>
        private bool IsNearLine(Point start, Point end, Point p)
        {
            double ai = end.Y - start.Y;
            double bi = start.X - end.X;
            // ci is chosen so that start satisfies the equation.
            double ci = -start.X * ai - start.Y * bi;

            double mod = Math.Abs(ai * p.X + bi * p.Y + ci);
            mod = mod / Math.Sqrt(ai * ai + bi * bi);

            // Only half the tolerance is allowed across the line. With tolerance 12, the distance
            // of 4 from the example passes.
            if (mod > tolerance / 2) return false;


            if (InRange(start.X, end.X, p.X) && InRange(start.Y, end.Y, p.Y)) return true;
            
            return false;
        }

        /// <summary>
        /// Returns the first vertex in insertion order within tolerance of the click, comparing
        /// squared distances to avoid a square root.
        /// </summary>
        private Point FindPoint()
        {
            if (clickPoint.IsEmpty) return Point.Empty;
            foreach (Point v in points)
            {
                if (Math.Pow(clickPoint.X - v.X, 2) + Math.Pow(clickPoint.Y - v.Y, 2) <= Math.Pow(tolerance, 2))
                {
                    return v;
                }
            }
            return Point.Empty;
        }

        /// <summary>
        /// Returns the first segment in list order whose geometry passes within tolerance of the
        /// click, or Empty if none does.
        /// </summary>
        private PointShape FindSegment()
        {
            if (clickPoint.IsEmpty) return PointShape.Empty;
            foreach (PointShape shape in segments)
            {
                switch (shape.Type)
                {
                    case PathSegmentType.Arc:
                        // Arc shapes reuse fields: Index holds the radius, Scale the start angle
                        // and Offset the sweep in degrees.
                        Point center = shape[0];
                        int r = shape.Index;
                        double startAngle = shape.Scale;
                        double sweepAngle = shape.Offset;
                        double modArc = Utils.Distance(center, clickPoint);

                        // The click must lie within tolerance of the circle itself before the
                        // angle is checked.
                        if (Math.Abs(modArc - r) > tolerance) break;

                        bool b = false;

                        // Atan2 gives -180 to 180 degrees, while the arc span can extend past that
                        // range or run backwards. The extra ±360 tests catch this. For example,
                        // start 90 and sweep 180 cover 90 to 270, and a click at -120 matches as
                        // 240. The same tolerance number widens this span in degrees.
                        double alpha = Math.Atan2(clickPoint.Y - center.Y, clickPoint.X - center.X);
                        alpha = alpha * 180 / Math.PI;

                        if (InRange(startAngle, startAngle + sweepAngle, alpha)) b = true;
                        if (InRange(startAngle, startAngle + sweepAngle, alpha + 360)) b = true;
                        if (InRange(startAngle, startAngle + sweepAngle, alpha - 360)) b = true;

                        if (b) return shape;

                        break;

                    case PathSegmentType.Line:
                    case PathSegmentType.Close:
                        // A Close segment with no points has nothing to test.
                        if (shape.Count == 0) break;
                        if (IsNearLine(shape[0], shape[1], clickPoint)) return shape;

                        break;
                    case PathSegmentType.Bezier:
                    case PathSegmentType.Quadratic:
                        // Both curve kinds keep four cubic control points in their first four
                        // slots, so one closest-point search serves both.
                        List<Point> pts = new List<Point>();

                        for (int i = 0; i < 4; i++) pts.Add(shape[i]);

                        PointF res = BezierMath.FindClosestPoint(clickPoint, pts);
                        if (Math.Pow(res.X - clickPoint.X, 2) + Math.Pow(res.Y - clickPoint.Y, 2) < Math.Pow(tolerance, 2)) return shape;

                        break;
                }
            }
            return PointShape.Empty;
        }

        /// <summary>
        /// Invert works in place on the matrix it is given. Callers pass graphics.Transform, whose
        /// getter returns a copy, so the Graphics transform is not changed. Elements are m11, m12,
        /// m21, m22, dx, dy, and the results are truncated toward zero by the int cast.
        /// </summary>
        private static Point InverseTransform(Matrix m, Point p)
        {
            Matrix m1 = m;
            m1.Invert();
            float[] e = m1.Elements;
            Point prev = new Point((int)(p.X * e[0] + p.Y * e[2] + e[4]), (int)(p.X * e[1] + p.Y * e[3] + e[5]));
            return prev;
        }

        /// <summary>
        /// Must be paired with RestoreTransform. The flip matrix is prepended, so y is mirrored
        /// within rect height first. Negating rect.Top makes the centre translation land back on
        /// the centre of the original rectangle.
        /// </summary>
        private void SetTransform(Graphics graphics, Rectangle rect, Rectangle box)
        {
            savedTransform = graphics.Transform;

            rect = new Rectangle(rect.Left, -rect.Top, rect.Width, rect.Height);
            Matrix m = graphics.Transform;
            Matrix m1 = new Matrix(1, 0, 0, -1, 0, rect.Height);
            m.Multiply(m1);

            graphics.Transform = m;
            m.Dispose();
            m1.Dispose();

            graphics.TranslateTransform((rect.Left + rect.Right) / 2, (rect.Bottom + rect.Top) / 2);

            // The 200-unit margin leaves 100 units on each side. For example, a 400×400 rect and
            // an 800×600 box give min(400/1000, 400/800) = 0.4.
            float zoom = (float)Math.Min((rect.Width / (box.Width + 200d)), (rect.Height / (box.Height + 200d)));

            graphics.ScaleTransform(zoom, zoom);
            // Moves the glyph box centre to the origin, which the earlier translation placed at
            // the rect centre.
            graphics.TranslateTransform(-box.Width / 2f - box.Left, -box.Height / 2f - box.Top);

            graphics.SmoothingMode = SmoothingMode.None;
        }

        private void RestoreTransform(Graphics graphics)
        {
            graphics.Transform = savedTransform;
        }

        /// <summary>
        /// Skips only a point equal to the one just added. A repeat that is not adjacent, such as a
        /// return to a figure's start, is kept and drawn again.
        /// </summary>
        private void AddPoint(Point pt)
        {
            if (points.Count == 0 || points[points.Count - 1] != pt)
                points.Add(pt);
        }

        private void DrawPoint(Graphics graphics, Point p, bool selected)
        {
            Brush brush = pointBrush;
            if (selected) brush = selectedPointBrush;

            graphics.FillEllipse(brush, p.X - pointRadius, p.Y - pointRadius, 2 * pointRadius, 2 * pointRadius);
        }

        /// <summary>
        /// With erase, the same line and dot are painted over in background colours instead of the
        /// selection colour.
        /// </summary>
        private void DrawHandle(Graphics graphics, Point start, Point end, bool erase)
        {
            if (erase)
            {
                EraseHandle(graphics, start, end); return;
            }
            graphics.DrawLine(handlePen, start, end);
            graphics.FillEllipse(handleBrush, end.X - pointRadius, end.Y - pointRadius, 2 * pointRadius, 2 * pointRadius);
        }

        /// <summary>
        /// The shared handlePen is recoloured temporarily and set back to selectionColor at the
        /// end. If the handle end lies inside the filled glyph, that area is repainted in fillColor
        /// after clearing, so it matches the fill. IsVisible tests in glyph units, the same units
        /// as end.
        /// </summary>
        private void EraseHandle(Graphics graphics, Point start, Point end)
        {
            if (fillVisible && graphicsPath.IsVisible(end))
            {
                handlePen.Color = backColor;
                graphics.DrawLine(handlePen, start, end);
                Brush brush = new SolidBrush(backColor);
                graphics.FillEllipse(brush, end.X - pointRadius, end.Y - pointRadius, 2 * pointRadius, 2 * pointRadius);
                handlePen.Color = fillColor;
                graphics.DrawLine(handlePen, start, end);
                graphics.DrawLine(handlePen, start, end);
                brush = new SolidBrush(fillColor);
                graphics.FillEllipse(brush, end.X - pointRadius, end.Y - pointRadius, 2 * pointRadius, 2 * pointRadius);
                graphics.FillEllipse(brush, end.X - pointRadius, end.Y - pointRadius, 2 * pointRadius, 2 * pointRadius);
            }
            else
            {
                handlePen.Color = backColor;
                graphics.DrawLine(handlePen, start, end);
                graphics.FillEllipse(new SolidBrush(backColor), end.X - pointRadius, end.Y - pointRadius, 2 * pointRadius, 2 * pointRadius);
            }
            handlePen.Color = selectionColor;
        }

        /// <summary>
        /// A pen other than selectionPen, such as the background pen used by HideSelection, makes
        /// the handles erase rather than draw.
        /// </summary>
        private void DrawSegment(Graphics graphics, Pen pen, PointShape shape, bool withHandles)
        {
            switch (shape.Type)
            {
                case PathSegmentType.Arc:
                    Point center = shape[0];
                    int r = shape.Index;
                    double startAngle = shape.Scale;
                    double sweepAngle = shape.Offset;

                    // DrawArc takes the bounding square of the circle, from centre minus radius
                    // with side 2r.
                    graphics.DrawArc(pen, (float)(center.X - r), (float)(center.Y - r),
                                     2 * r, 2 * r,
														 (float)startAngle, (float)sweepAngle);
                    break;
                case PathSegmentType.Line:
                case PathSegmentType.Close:
                    if (shape.Count == 0) return;
                    graphics.DrawLine(pen, shape[0], shape[1]);
                    break;
                case PathSegmentType.Quadratic:
                    // In a quadratic, slots 4 and 6 are joined to slot 5, so both handle lines
                    // meet at the single control point, which gets the dot. The curve itself is
                    // drawn from the four cubic slots.
                    if (withHandles)
                    {
                        DrawHandle(graphics, shape[4], shape[5], pen != selectionPen);
                        DrawHandle(graphics, shape[6], shape[5], pen != selectionPen);
                    }
                    graphics.DrawBezier(pen, shape[0], shape[1], shape[2], shape[3]);
                    break;
                case PathSegmentType.Bezier:
                    List<Point> pts = new List<Point>();

                    for (int i = 0; i < 4; i++) pts.Add(shape[i]);

                    if (withHandles)
                    {
                        DrawHandle(graphics, shape[0], shape[1], pen != selectionPen);
                        DrawHandle(graphics, shape[3], shape[2], pen != selectionPen);
                    }

                    graphics.DrawBezier(pen, shape[0], shape[1], shape[2], shape[3]);
                    break;
                case PathSegmentType.Point:
                    DrawPoint(graphics, shape[0], true);
                    break;
            }
        }

        /// <summary>
        /// When a vertex is selected, every segment is drawn plain; otherwise the selected segments
        /// get the selection pen and handles. Vertices are drawn last so the dots sit on top of the
        /// lines.
        /// </summary>
        private void DrawOutline(Graphics graphics)
        {
            if (!selectedPoint.IsEmpty)
            {
                foreach (PointShape shape in segments)
                {
                    DrawSegment(graphics, linePen, shape, false);
                }
            }
            else
            {
                foreach (PointShape shape in segments)
                {
                    if (!selectedSegments.Contains(shape))
                    {
                        DrawSegment(graphics, linePen, shape, false);
                    }
                    else
                    {
                        DrawSegment(graphics, selectionPen, shape, true);
                    }
                }
            }
            foreach (Point pt in points)
            {
                DrawPoint(graphics, pt, (pt == selectedPoint));
            }
        }

        private void Fill(Graphics graphics)
        {
            graphics.FillPath(fillBrush, graphicsPath);
        }

        /// <summary>
        /// Must run while the glyph transform is active. It paints the selected segments, with
        /// handles, in the background colour, but only if the outline is shown. It then clears both
        /// kinds of selection.
        /// </summary>
        private void HideSelection(Graphics graphics)
        {
            selectedPoint = Point.Empty;
            if (!selectedSegments.IsEmpty)
            {
                if (outlineVisible)
                {
                    foreach (PointShape shape in selectedSegments)
                    {
                        DrawSegment(graphics, new Pen(backColor), shape, true);
                    }
                }
                selectedSegments = (PathNode)PointShape.Empty;
            }
        }

        /// <summary>
        /// Maps a device point into glyph units with the same transform that Draw uses, and leaves
        /// the Graphics transform as it was.
        /// </summary>
        internal Point ToLocalPoint(Graphics graphics, Rectangle rect, Point p)
        {
            SetTransform(graphics, rect, bounds);
            Point p1 = InverseTransform(graphics.Transform, p);
            RestoreTransform(graphics);
            return p1;
        }

        /// <summary>
        /// Fill is painted before the outline so that lines and dots stay visible on top of it.
        /// </summary>
        internal void Draw(Graphics graphics, Rectangle rect, bool showOutline, bool showFill, Color background)
        {
            if (bounds.IsEmpty)
            {
                graphics.DrawString("empty", SystemFonts.DefaultFont, Brushes.Gray, rect.X, rect.Y);
                return;
            }

            outlineVisible = showOutline;
            fillVisible = showFill;
            backColor = background;

            UpdateSizes(bounds.Width);
            SetTransform(graphics, rect, bounds);
            if (showFill)
            {
                Fill(graphics);
            }
            if (showOutline)
            {
                DrawOutline(graphics);
            }
            RestoreTransform(graphics);
        }

        /// <summary>
        /// Sizes are updated first because tolerance drives the hit tests. The old selection is
        /// cleared before the search, and a vertex hit takes precedence over a segment hit. Returns
        /// the first selected segment, a new shape wrapping the vertex, or Empty.
        /// </summary>
        internal PointShape Click(Graphics graphics, Rectangle rect, Point location)
        {
            if (bounds.IsEmpty) return PointShape.Empty;

            UpdateSizes(bounds.Width);
            SetTransform(graphics, rect, bounds);
            HideSelection(graphics);

            clickPoint = InverseTransform(graphics.Transform, location);
            selectedPoint = FindPoint();

            if (selectedPoint.IsEmpty)
            {
                selectedSegments = (PathNode)FindSegment();
            }

            // Repaints only when the last Draw showed the outline; otherwise the selection changes
            // without any drawing.
            if (outlineVisible) DrawOutline(graphics);

            RestoreTransform(graphics);

            if (!selectedSegments.IsEmpty) return selectedSegments[0];
            if (!selectedPoint.IsEmpty) return new PointShape(selectedPoint);
            return PointShape.Empty;
        }

        /// <summary>
        /// A null node changes nothing, an empty node clears the selection, and a point node
        /// selects the first point of its first shape.
        /// </summary>
        internal void SetSelection(Graphics graphics, Rectangle rect, PathNode node)
        {
            if (node == null) return;
            if (bounds.IsEmpty) return;

            UpdateSizes(bounds.Width);
            SetTransform(graphics, rect, bounds);
            HideSelection(graphics);

            if (!node.IsEmpty)
            {
                if (node.IsPoint)
                {
                    selectedPoint = node[0][0];
                }
                else
                {
                    selectedSegments = node;
                }
            }
            if (outlineVisible) DrawOutline(graphics);

            RestoreTransform(graphics);
        }
#region Path sink

        #region MoveTo
        /// <summary>
        /// Starts a new figure so that no connecting line joins it to the previous contour, then
        /// records the start vertex truncated to integer units.
        /// </summary>
        public override void MoveTo(double x, double y)
        {
            graphicsPath.StartFigure();
            AddPoint(new Point((int)x, (int)y));
            originX = currentX = x;
            originY = currentY = y;
        }


        #endregion

        #region LineTo
        public override void LineTo(double x, double y)
        {
            // The line starts from the glyph's current point rather than currentX, and that point
            // is what goes into the vertex list.
            graphicsPath.AddLine(path.CurrentPoint.X, path.CurrentPoint.Y, (int)x, (int)y);
            AddPoint(path.CurrentPoint);
            currentX = x;
            currentY = y;
        }


        #endregion

        #region CurveTo
        public override void CurveTo(double x2, double y2, double x3, double y3, double x4, double y4)
        {
            // Adds a cubic from the glyph's current point through the two control points to (x4,
            // y4), and records the current point as a vertex.
            graphicsPath.AddBezier(path.CurrentPoint.X, path.CurrentPoint.Y, (int)x2, (int)y2, (int)x3, (int)y3, (int)x4, (int)y4);
            AddPoint(path.CurrentPoint);
            currentX = x3;
            currentY = y3;
        }


        #endregion

#endregion
    }

}
