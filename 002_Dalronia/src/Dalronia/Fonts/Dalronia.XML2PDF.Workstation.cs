/*
 * Records a glyph outline as a list of absolute-coordinate segments, replays it into drawing sinks
 * and builders, and backs a glyph inspector that shows, selects and extracts parts of it.
 * GlyphData turns pen commands (relative moves, lines, cubic and quadratic curves, flexes and
 * arcs) into segments. While doing so it tracks the pen, the start of the current subpath and,
 * unless fixed bounds were given, a bounding box that includes curve extrema. Process and the
 * IPathBuilder overload of Draw walk the segments in order and turn each one into sink or builder
 * calls, starting a new subpath only where a segment does not begin at the last end point.
 * PathTree maps inspector tree nodes to ranges of segment indexes, and PathNavigator widens such a
 * range to whole contours and builds a separate glyph from them. Process writes the same pen and
 * subpath-start fields the building methods use, so a replay changes the point that later building
 * calls continue from.
 */
using CffOperandReader = Dalronia.Fonts.CharStringDecoder;
namespace Dalronia.Fonts
{
    using Dalronia.Drawing;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Holds one outline: the building methods append segments and move the pen, and the replay and
    /// inspector methods only read Segments, apart from the pen and subpath-start state that replay
    /// shares with building.
    /// </summary>
    internal class GlyphData
    {
        /// <summary>
        /// The decoder the glyph came from; null for a glyph made from bounds. HasOwner and Tree
        /// test it.
        /// </summary>
        private CffOperandReader reader;
        /// <summary>
        /// Set by SetWidth and read through Width; nothing else in this class uses it.
        /// </summary>
        private int width;
        /// <summary>
        /// The segment Process is handing to the sink right now, exposed through ActiveSegment so
        /// sink code can tell what it is replaying.
        /// </summary>
        private PointShape activeSegment;
        /// <summary>
        /// The position of that segment in Segments; it counts every segment kind, Close included.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Created on first use by EnsureSelector.
        /// </summary>
        private PathSelector selector;
        /// <summary>
        /// Built on first read of Tree. Click, ClickNode and the Select methods read this field
        /// directly.
        /// </summary>
        private PathTree tree;
        /// <summary>
        /// True until the first line or cubic adds its own start point to the bounds, so that start
        /// point is counted once.
        /// </summary>
        private bool firstPoint = true;
        /// <summary>
        /// While autoBounds is set, Rectangle.Empty here means that no point has been added yet.
        /// </summary>
        private Rectangle bounds = Rectangle.Empty;
        /// <summary>
        /// Cleared once bounds are fixed by the constructor or SetBounds; ExtendBounds and
        /// ExtendCurveBounds then do nothing.
        /// </summary>
        private bool autoBounds = true;
        /// <summary>
        /// The start of the current subpath, set by MoveTo, MoveRelative and the moves of a replay.
        /// An X of int.MaxValue means there is none, and ClosePath then adds no closing line.
        /// </summary>
        private Point pendingPoint = new Point(0x7fffffff, 0x7fffffff);
        /// <summary>
        /// The pen that backs CurrentPoint; the building methods and Process both write it.
        /// </summary>
        private Point currentPoint = Point.Empty;
        /// <summary>
        /// Segments in drawing order with absolute coordinates; PathTree ranges and PathNavigator
        /// index into this list.
        /// </summary>
        internal List<PointShape> Segments = new List<PointShape>();

        public GlyphData(CffOperandReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// A non-empty rectangle fixes the bounds; Rectangle.Empty leaves them to be gathered from
        /// the segments as they are added.
        /// </summary>
        public GlyphData(Rectangle bounds)
        {
            if (!bounds.IsEmpty)
            {
                this.bounds = bounds;
                this.autoBounds = false;
            }
        }

        /// <summary>
        /// Unlike the constructor, this fixes the bounds even when it is given Rectangle.Empty.
        /// </summary>
        internal void SetBounds(Rectangle bounds)
        {
            this.bounds = bounds;
            this.autoBounds = false;
        }

        /// <summary>
        /// Grows the rectangle to take in the point. For example, bounds (10, 10, 0, 0) and point
        /// (5, 20) give X 5 and Width 5 from the left test, then Height 20 - 10 = 10 from the
        /// bottom test, so the result is (5, 10, 5, 10).
        /// </summary>
        private void ExtendBounds(Point point)
        {
            if (this.autoBounds)
            {
                if (this.bounds.IsEmpty)
                {
                    // The first point gives a zero-size rectangle at that point.
                    this.bounds.X = point.X;
                    this.bounds.Width = 0;
                    this.bounds.Y = point.Y;
                    this.bounds.Height = 0;
                }
                else
                {
                    // The left and top edges are moved first, so the right and bottom tests below
                    // compare against the updated edge.
                    if (this.bounds.Left > point.X)
                    {
                        this.bounds.Width += this.bounds.Left - point.X;
                        this.bounds.X = point.X;
                    }
                    if (this.bounds.Right < point.X)
                    {
                        this.bounds.Width = point.X - this.bounds.Left;
                    }
                    if (this.bounds.Top > point.Y)
                    {
                        this.bounds.Height += this.bounds.Top - point.Y;
                        this.bounds.Y = point.Y;
                    }
                    if (this.bounds.Bottom < point.Y)
                    {
                        this.bounds.Height = point.Y - this.bounds.Top;
                    }
                }
            }
        }

        internal void SetWidth(int width)
        {
            this.width = width;
        }

        /// <summary>
        /// Only X is cleared, because X is the field the sentinel tests in ClosePath and elsewhere
        /// look at.
        /// </summary>
        internal void ResetPending()
        {
            this.pendingPoint.X = 0x7fffffff;
        }

        /// <summary>
        /// The second curve starts where the first one ended, because AddCurve moves the pen.
        /// </summary>
        internal void AddCurveRelative(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3, int dx4, int dy4, int dx5, int dy5, int dx6, int dy6, int flex)
        {
            this.AddCurve(dx1, dy1, dx2, dy2, dx3, dy3);
            this.AddCurve(dx4, dy4, dx5, dy5, dx6, dy6);
        }

        /// <summary>
        /// The names the charstring decoder calls: a flex is two relative curves (the flex depth
        /// only matters to a rasterizer), FlexFromPoints takes the absolute points of AddTwoCurves.
        /// </summary>
        internal void Flex(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3, int dx4, int dy4, int dx5, int dy5, int dx6, int dy6, int flex)
        {
            this.AddCurveRelative(dx1, dy1, dx2, dy2, dx3, dy3, dx4, dy4, dx5, dy5, dx6, dy6, flex);
        }

        internal void FlexFromPoints(int x0, int y0, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, int x5, int y5, int x6, int y6, int flex)
        {
            this.AddTwoCurves(x0, y0, x1, y1, x2, y2, x3, y3, x4, y4, x5, y5, x6, y6, flex);
        }

        internal void RelativeMoveTo(int dx, int dy)
        {
            this.MoveRelative(dx, dy);
        }

        internal void RelativeLineTo(int dx, int dy)
        {
            this.LineRelative(dx, dy);
        }

        internal void RelativeCurveTo(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3)
        {
            this.AddCurve(dx1, dy1, dx2, dy2, dx3, dy3);
        }

        /// <summary>
        /// The side bearing (Type 1 hsbw/sbw) is where the outline starts: the pen's x.
        /// </summary>
        internal void SetSideBearing(int x)
        {
            // Only the x of the pen changes. The subpath start is left as it was.
            this.CurrentPoint = new Point(x, this.CurrentPoint.Y);
        }

        /// <summary>
        /// Turns seven absolute points into the chained deltas AddCurve expects, each point taken
        /// relative to the one before. For example, x0 = 0, x1 = 10, x2 = 25, x3 = 30 give dx 10,
        /// 15, 5.
        /// </summary>
        internal void AddTwoCurves(int x0, int y0, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, int x5, int y5, int x6, int y6, int flex)
        {
            // MoveTo also makes (x0, y0) the subpath start that ClosePath returns to.
            this.MoveTo(x0, y0);
            this.AddCurve(x1 - x0, y1 - y0, x2 - x1, y2 - y1, x3 - x2, y3 - y2);
            this.AddCurve(x4 - x3, y4 - y3, x5 - x4, y5 - y4, x6 - x5, y6 - y5);
        }

        /// <summary>
        /// Angles are in degrees. The end angle is first moved by whole turns so that the sweep
        /// runs forward, or backward when reverse is set. A line from the pen to the arc start is
        /// added, then the arc segment, and the pen ends at the arc's end point. The bounds are not
        /// touched.
        /// </summary>
        internal void AddArc(int x, int y, int r, double startAngle, double endAngle, bool reverse)
        {
            // A negative radius throws, and a zero radius adds nothing and leaves the pen where it
            // is.
            if (r < 0)
            {
                throw new Exception("Incorrect using operator Arc");
            }
            if (r != 0)
            {
                if (!reverse && (endAngle < startAngle))
                {
                    // For example, start 350 and end 10: the difference 340 rounds up to one turn,
                    // so end becomes 370 and the sweep is +20.
                    endAngle += 360.0 * Math.Ceiling((double) ((startAngle - endAngle) / 360.0));
                }
                if (reverse && (startAngle < endAngle))
                {
                    // For example, reverse with start 10 and end 350: end becomes -10 and the
                    // sweep is -20.
                    endAngle -= 360.0 * Math.Ceiling((double) ((endAngle - startAngle) / 360.0));
                }
                // A pen at (0, 0) counts as no position, so no connecting line is added from
                // there.
                if (!this.CurrentPoint.IsEmpty)
                {
                    Point start = new Point((int) (x + (r * Math.Cos((startAngle * 3.1415926535897931) / 180.0))), (int) (y + (r * Math.Sin((startAngle * 3.1415926535897931) / 180.0))));
                    this.Segments.Add(new PointShape(this.CurrentPoint, start));
                }
                // Stored as centre, radius, start angle and sweep; Process and Draw read these
                // back as segment[0], Index, Scale and Offset.
                this.Segments.Add(new PointShape(new Point(x, y), r, startAngle, endAngle - startAngle));
                // The end point is truncated toward zero, so the pen can differ by a unit from the
                // true arc end.
                this.CurrentPoint = new Point((int) (x + (r * Math.Cos((endAngle * 3.1415926535897931) / 180.0))), (int) (y + (r * Math.Sin((endAngle * 3.1415926535897931) / 180.0))));
            }
        }

        /// <summary>
        /// Rounds the corner at (x1, y1) on the way from the pen toward (x2, y2) with a circle of
        /// radius r. It adds a line to the first tangent point, then the arc, and returns both
        /// tangent points. For example, pen (0, 0), corner (100, 0), target (100, 100) and r 20
        /// give tangent points (80, 0) and (100, 20), centre (80, 20), start -90 and sweep 90.
        /// </summary>
        internal void AddArcTo(int x1, int y1, int x2, int y2, int r, out int startX, out int startY, out int endX, out int endY)
        {
            Point corner = new Point(x1, y1);
            Point target = new Point(x2, y2);
            double toTarget = Utils.Distance(this.CurrentPoint, target);
            double toCorner = Utils.Distance(this.CurrentPoint, corner);
            double cornerToTarget = Utils.Distance(corner, target);
            // The law of cosines gives the angle at the corner between the two legs; it is 90
            // degrees in the example.
            double angle = Math.Acos((((cornerToTarget * cornerToTarget) + (toCorner * toCorner)) - (toTarget * toTarget)) / ((2.0 * cornerToTarget) * toCorner));
            // The distance from the corner to each tangent point: 20 / tan(45°) = 20 in the
            // example.
            double tangent = r / Math.Tan(angle / 2.0);
            // The tangent points must lie on the legs, so a leg shorter than this distance throws.
            if (toCorner < tangent)
            {
                throw new Exception("Incorrect using operator ArcT or ArcTo");
            }
            if (cornerToTarget < tangent)
            {
                throw new Exception("Incorrect using operator ArcT or ArcTo");
            }
            // The ratios place each tangent point that distance from the corner. With startRatio
            // 0.2, 0.2 * (0, 0) + 0.8 * (100, 0) gives (80, 0).
            double startRatio = tangent / toCorner;
            double endRatio = tangent / cornerToTarget;
            startX = (int) ((this.CurrentPoint.X * startRatio) + (corner.X * (1.0 - startRatio)));
            startY = (int) ((this.CurrentPoint.Y * startRatio) + (corner.Y * (1.0 - startRatio)));
            endX = (int) ((target.X * endRatio) + (corner.X * (1.0 - endRatio)));
            endY = (int) ((target.Y * endRatio) + (corner.Y * (1.0 - endRatio)));
            this.Segments.Add(new PointShape(this.CurrentPoint, new Point(startX, startY)));
            // The coefficients of the line through the pen and the corner; (A, B) is its normal.
            // In the example this is (0, 100), so the unit normal is (0, 1).
            double lineA = this.CurrentPoint.Y - corner.Y;
            double lineB = corner.X - this.CurrentPoint.X;
            double lineC = (this.CurrentPoint.X * corner.Y) - (this.CurrentPoint.Y * corner.X);
            // The centre lies r along the normal from the first tangent point. The first try is on
            // the minus side, (80, -20) in the example.
            double x = startX - ((lineA / Math.Sqrt((lineA * lineA) + (lineB * lineB))) * r);
            double y = startY - ((lineB / Math.Sqrt((lineA * lineA) + (lineB * lineB))) * r);
            // If the target and the candidate centre lie on opposite sides of the first leg, the
            // centre is moved to the other side, (80, 20) here, so that the circle sits inside the
            // corner.
            if (Math.Sign(((lineA * target.X) + (lineB * target.Y)) + lineC) != Math.Sign(((lineA * x) + (lineB * y)) + lineC))
            {
                x = startX + ((lineA / Math.Sqrt((lineA * lineA) + (lineB * lineB))) * r);
                y = startY + ((lineB / Math.Sqrt((lineA * lineA) + (lineB * lineB))) * r);
            }
            // Both angles are measured from the centre in degrees: atan2(-20, 0) = -90 for the
            // start and atan2(0, 20) = 0 for the end.
            double start = (Math.Atan2((double) (startY - y), (double) (startX - x)) * 180.0) / 3.1415926535897931;
            double end = (Math.Atan2((double) (endY - y), (double) (endX - x)) * 180.0) / 3.1415926535897931;
            // The fourth argument here is the sweep, taken as the shorter turn from start to end.
            double sweep = end - start;
            if (sweep > 180.0)
            {
                sweep -= 360.0;
            }
            else if (sweep < -180.0)
            {
                sweep += 360.0;
            }
            // The centre is truncated to integers; the pen goes to the second tangent point.
            this.Segments.Add(new PointShape(new Point((int) x, (int) y), r, start, sweep));
            this.CurrentPoint = new Point(endX, endY);
        }

        /// <summary>
        /// No segment is recorded. A move only appears in a replay, as a new subpath where the next
        /// segment starts elsewhere.
        /// </summary>
        internal void MoveTo(int x, int y)
        {
            this.CurrentPoint = new Point(x, y);
            this.pendingPoint = this.CurrentPoint;
        }

        internal void MoveRelative(int dx, int dy)
        {
            this.CurrentPoint = new Point(this.CurrentPoint.X + dx, this.CurrentPoint.Y + dy);
            this.pendingPoint = this.CurrentPoint;
        }

        /// <summary>
        /// Records a line, adds its end point to the bounds (and its start point, if it is the
        /// first drawn segment), and moves the pen to the end.
        /// </summary>
        internal void LineRelative(int dx, int dy)
        {
            Point end = new Point(this.CurrentPoint.X + dx, this.CurrentPoint.Y + dy);
            this.Segments.Add(new PointShape(this.CurrentPoint, end));
            if (this.firstPoint)
            {
                this.ExtendBounds(this.CurrentPoint);
                this.firstPoint = false;
            }
            this.ExtendBounds(end);
            this.CurrentPoint = end;
        }

        /// <summary>
        /// Each delta is relative to the point before it, not to the pen: control1 = pen + d1,
        /// control2 = control1 + d2, end = control2 + d3. The bounds are extended before the pen
        /// moves, because ExtendCurveBounds takes the pen as the curve's start point.
        /// </summary>
        internal void AddCurve(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3)
        {
            if (this.firstPoint)
            {
                this.ExtendBounds(this.CurrentPoint);
                this.firstPoint = false;
            }
            this.ExtendCurveBounds(dx1, dy1, dx2, dy2, dx3, dy3);
            Point control1 = new Point(this.CurrentPoint.X + dx1, this.CurrentPoint.Y + dy1);
            Point control2 = new Point(control1.X + dx2, control1.Y + dy2);
            Point end = new Point(control2.X + dx3, control2.Y + dy3);
            this.Segments.Add(new PointShape(this.CurrentPoint, control1, control2, end));
            this.CurrentPoint = end;
        }

        /// <summary>
        /// Records a quadratic both as itself and as the equivalent cubic, whose controls lie two
        /// thirds of the way from each end point toward the quadratic control. Unlike AddCurve, it
        /// leaves the bounds and firstPoint untouched.
        /// </summary>
        internal void AddQuadCurve(int dx1, int dy1, int dx2, int dy2)
        {
            Point control = new Point(this.CurrentPoint.X + dx1, this.CurrentPoint.Y + dy1);
            Point end = new Point((this.CurrentPoint.X + dx1) + dx2, (this.CurrentPoint.Y + dy1) + dy2);
            // The rounding loss of the three truncated cubic steps is added to the last step, so
            // the steps always add up to dx1 + dx2 and the cubic ends exactly at the quadratic's
            // end. For example, dx1 10 and dx2 5 give steps 6, 5 and 3 plus a remainder of 1, so
            // the last step is 4 and the sum is 15.
            int restX = ((((dx1 + dx2) - ((int) (0.6666667f * dx1))) - ((int) (((dx1 + dx2) / 3f)))) - ((int) (0.6666667f * dx2)));
            int restY = ((((dy1 + dy2) - ((int) (0.6666667f * dy1))) - ((int) (((dy1 + dy2) / 3f)))) - ((int) (0.6666667f * dy2)));
            int stepX1 = (int) (0.6666667f * dx1);
            int stepY1 = (int) (0.6666667f * dy1);
            // The middle step reaches the second cubic control: pen + 2/3 dx1 + (dx1 + dx2)/3 =
            // pen + dx1 + dx2/3, which is two thirds of the way back from the end toward the
            // control.
            int stepX2 = (int) ((dx1 + dx2) / 3f);
            int stepY2 = (int) ((dy1 + dy2) / 3f);
            int stepX3 = (int) ((0.6666667f * dx2) + restX);
            int stepY3 = (int) ((0.6666667f * dy2) + restY);
            Point cubicControl1 = new Point(this.CurrentPoint.X + stepX1, this.CurrentPoint.Y + stepY1);
            Point cubicControl2 = new Point((this.CurrentPoint.X + stepX1) + stepX2, (this.CurrentPoint.Y + stepY1) + stepY2);
            Point cubicEnd = new Point(((this.CurrentPoint.X + stepX1) + stepX2) + stepX3, ((this.CurrentPoint.Y + stepY1) + stepY2) + stepY3);
            // Point layout: [0] start, [1] and [2] cubic controls, [3] cubic end, then [4] start,
            // [5] quadratic control and [6] quadratic end for the QuadTo path of Process.
            this.Segments.Add(new PointShape(this.CurrentPoint, cubicControl1, cubicControl2, cubicEnd, this.CurrentPoint, control, end));
            this.CurrentPoint = cubicEnd;
        }

        /// <summary>
        /// Adds nothing when there are no segments or the last segment is already a Close, so
        /// repeated closes add one Close at most.
        /// </summary>
        internal void ClosePath()
        {
            if ((this.Segments.Count != 0) && (this.Segments[this.Segments.Count - 1].Type != PathSegmentType.Close))
            {
                // The Close carries the pen and the subpath start, so a replay can draw the
                // closing line, and the start is cleared so the next close adds no line.
                if ((this.pendingPoint.X != 0x7fffffff) && (this.pendingPoint != this.CurrentPoint))
                {
                    this.Segments.Add(new PointShape(PathSegmentType.Close, this.CurrentPoint, this.pendingPoint));
                    this.pendingPoint.X = 0x7fffffff;
                }
                else
                {
                    // When the pen is already at the subpath start, or there is none, the
                    // no-argument PointShape is added instead; Process draws no closing line for a
                    // Close that holds no points.
                    this.Segments.Add(new PointShape());
                }
            }
        }

        /// <summary>
        /// Replays every segment into the sink in order. closeWithLine draws an explicit line back
        /// to the subpath start before each close that holds points, and quadAsCubic sends
        /// quadratics as their cubic form.
        /// </summary>
        internal void Process(IPathSink<double> sink, bool closeWithLine, bool quadAsCubic)
        {
            // The int.MaxValue sentinel differs from any real start point, so the first segment
            // always begins with a MoveTo.
            this.currentPoint = new Point(0x7fffffff, 0x7fffffff);
            this.currentIndex = 0;
            foreach (PointShape segment in this.Segments)
            {
                this.activeSegment = segment;
                switch (segment.Type)
                {
                    case PathSegmentType.Arc:
                    {
                        // An arc segment keeps its start angle in Scale, its sweep in Offset and
                        // its radius in Index; the end angle is the start angle plus the sweep.
                        double startAngle = segment.Scale;
                        double endAngle = segment.Scale + segment.Offset;
                        int r = segment.Index;
                        Point center = segment[0];
                        Point start = new Point((int) (center.X + (r * Math.Cos((startAngle * 3.1415926535897931) / 180.0))), (int) (center.Y + (r * Math.Sin((startAngle * 3.1415926535897931) / 180.0))));
                        // The arc's start point is recomputed and truncated the same way AddArc
                        // computes it, so an arc following AddArc's connecting line usually needs
                        // no MoveTo.
                        this.currentPoint = this.MoveIfNeeded(sink, this.currentPoint, start);
                        sink.Arc(segment[0].X, segment[0].Y, segment.Index, startAngle, endAngle, false);
                        this.currentPoint = new Point((int) (center.X + (r * Math.Cos((endAngle * 3.1415926535897931) / 180.0))), (int) (center.Y + (r * Math.Sin((endAngle * 3.1415926535897931) / 180.0))));
                        break;
                    }
                    case PathSegmentType.Close:
                        // segment[1] is the subpath start that ClosePath stored. The pen is not
                        // reset after a close, so a following segment that starts at the same
                        // point gets no MoveTo.
                        if (closeWithLine && (segment.Count != 0))
                        {
                            sink.LineTo(segment[1].X, segment[1].Y);
                        }
                        sink.ClosePath();
                        break;

                    case PathSegmentType.Bezier:
                        this.currentPoint = this.MoveIfNeeded(sink, this.currentPoint, segment[0]);
                        sink.CurveTo(segment[1].X, segment[1].Y, segment[2].X, segment[2].Y, segment[3].X, segment[3].Y);
                        this.currentPoint = segment[3];
                        break;

                    case PathSegmentType.Line:
                        this.currentPoint = this.MoveIfNeeded(sink, this.currentPoint, segment[0]);
                        sink.LineTo(segment[1].X, segment[1].Y);
                        this.currentPoint = segment[1];
                        break;

                    case PathSegmentType.Quadratic:
                        this.currentPoint = this.MoveIfNeeded(sink, this.currentPoint, segment[0]);
                        if (!quadAsCubic)
                        {
                            // Points 5 and 6 are the quadratic control and end; the cubic form
                            // below uses points 1 to 3.
                            sink.QuadTo(segment[5].X, segment[5].Y, segment[6].X, segment[6].Y);
                        }
                        else
                        {
                            sink.CurveTo(segment[1].X, segment[1].Y, segment[2].X, segment[2].Y, segment[3].X, segment[3].Y);
                        }
                        // segment[3] equals the quadratic end as well, since AddQuadCurve makes
                        // both ends the same.
                        this.currentPoint = segment[3];
                        break;
                }
                // Advanced after the sink call, so during the call CurrentIndex is the index of
                // ActiveSegment.
                this.currentIndex++;
            }
        }

        /// <summary>
        /// Replays the segments into an outline builder of the SetOrigin generation (the TrueType
        /// glyph builder): each subpath starts with SetOrigin, lines come as MoveTo, cubics as
        /// SetLastPoint and quadratics as QuadraticCurveTo, in the order Process gives them.
        /// </summary>
        internal void Process(Dalronia.Drawing.PathBuilder builder, bool closeWithLine, bool quadAsCubic)
        {
            this.Process(new BuilderSink(builder), closeWithLine, quadAsCubic);
        }

        /// <summary>
        /// The point the next replayed point is measured from: the pen before the segment the sink
        /// is given, (0, 0) before the first one (the int.MaxValue sentinel of Process).
        /// </summary>
        internal Point first
        {
            get
            {
                return (this.currentPoint.X == 0x7fffffff) ? Point.Empty : this.currentPoint;
            }
        }

        /// <summary>
        /// The start of the subpath being replayed, where a closed contour ends.
        /// </summary>
        internal Point pos
        {
            get
            {
                return this.pendingPoint;
            }
        }

        /// <summary>
        /// Hands the sink calls of Process on to a SetOrigin/MoveTo builder.
        /// </summary>
        private sealed class BuilderSink : Dalronia.Drawing.Sinks.PathBuilder
        {
            private readonly Dalronia.Drawing.PathBuilder builder;

            public BuilderSink(Dalronia.Drawing.PathBuilder builder)
            {
                this.builder = builder;
            }

            public override void MoveTo(double x, double y)
            {
                base.MoveTo(x, y);
                this.builder.SetOrigin(x, y);
            }

            public override void LineTo(double x, double y)
            {
                base.LineTo(x, y);
                this.builder.MoveTo(x, y);
            }

            public override void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
            {
                base.CurveTo(x1, y1, x2, y2, x3, y3);
                this.builder.SetLastPoint(x1, y1, x2, y2, x3, y3);
            }

            public override void QuadTo(double x1, double y1, double x2, double y2)
            {
                // This sets the inherited currentX and currentY itself instead of calling the base
                // QuadTo, then forwards the quadratic.
                this.currentX = x2;
                this.currentY = y2;
                this.builder.QuadraticCurveTo(x1, y1, x2, y2);
            }

            public override void ClosePath()
            {
                base.ClosePath();
                this.builder.ClosePath();
            }
        }

        /// <summary>
        /// Starts a new subpath at target only where the pen is elsewhere, and records target as
        /// the subpath start. It always returns target, which becomes the pen.
        /// </summary>
        private Point MoveIfNeeded(IPathSink<double> sink, Point currentPoint, Point target)
        {
            if (currentPoint != target)
            {
                sink.MoveTo(target.X, target.Y);
                this.pendingPoint = target;
            }
            return target;
        }

        /// <summary>
        /// Finds where the cubic's x and y turn back by solving the derivative B'(t)/3 = a t² + b t
        /// + c for t in (0, 1). The endpoints and those extremes then give the two corners passed
        /// to ExtendBounds.
        /// </summary>
        private void ExtendCurveBounds(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3)
        {
            if (this.autoBounds)
            {
                double a;
                double b;
                double c;
                double discriminant;
                double root1;
                double root2;
                int i;
                int j;
                int x0 = this.CurrentPoint.X;
                int x1 = this.CurrentPoint.X + dx1;
                int x2 = (this.CurrentPoint.X + dx1) + dx2;
                int x3 = ((this.CurrentPoint.X + dx1) + dx2) + dx3;
                int y0 = this.CurrentPoint.Y;
                int y1 = this.CurrentPoint.Y + dy1;
                int y2 = (this.CurrentPoint.Y + dy1) + dy2;
                int y3 = ((this.CurrentPoint.Y + dy1) + dy2) + dy3;
                int minX = Math.Min(x0, x3);
                int maxX = Math.Max(x0, x3);
                // a, b and c are the coefficients of the derivative for P0 = x0 to P3 = x3.
                a = (((3 * x1) - x0) - (3 * x2)) + x3;
                b = 2 * ((x0 - (2 * x1)) + x2);
                c = x1 - x0;
                // With a = 0 the derivative is linear and has at most one root. For example, x 0,
                // 30, 30, 0 give a = 0, b = -60 and c = 30, so t = 0.5.
                if (a == 0.0)
                {
                    if (b != 0.0)
                    {
                        double t = -c / b;
                        if ((0.0 < t) && (t < 1.0))
                        {
                            // This is B(t) - x0 = 3c t + (3b/2) t². In the example, (-15 + 30) *
                            // 1.5 = 22.5 over x0, so maxX becomes 22 after truncation.
                            double value = (((b * t) / 2.0) + c) * 3.0;
                            value *= t;
                            value += x0;
                            minX = (int) Math.Min((double) minX, value);
                            maxX = (int) Math.Max((double) maxX, value);
                        }
                    }
                }
                else
                {
                    // A negative discriminant means the derivative has no real root, so the curve
                    // has no turning point and the endpoints give the range.
                    discriminant = (b * b) - ((4.0 * a) * c);
                    if (discriminant >= 0.0)
                    {
                        root1 = (-b + Math.Sqrt(discriminant)) / (2.0 * a);
                        root2 = (-b - Math.Sqrt(discriminant)) / (2.0 * a);
                        double t = root1;
                        for (i = 0; i < 2; i++)
                        {
                            if ((0.0 < t) && (t < 1.0))
                            {
                                // The cubic in power form, ((a t + 3b/2) t + 3c) t + x0, evaluated
                                // at each root inside the open interval.
                                double value = (((((a * t) + ((3.0 * b) / 2.0)) * t) + (3.0 * c)) * t) + x0;
                                minX = (int) Math.Min((double) minX, value);
                                maxX = (int) Math.Max((double) maxX, value);
                            }
                            t = root2;
                        }
                    }
                }
                // The same steps are repeated for y.
                int minY = Math.Min(y0, y3);
                int maxY = Math.Max(y0, y3);
                a = (((3 * y1) - y0) - (3 * y2)) + y3;
                b = 2 * ((y0 - (2 * y1)) + y2);
                c = y1 - y0;
                if (a == 0.0)
                {
                    if (b != 0.0)
                    {
                        double t = -c / b;
                        if ((0.0 < t) && (t < 1.0))
                        {
                            double value = (((b * t) / 2.0) + c) * 3.0;
                            value *= t;
                            value += y0;
                            minY = (int) Math.Min((double) minY, value);
                            maxY = (int) Math.Max((double) maxY, value);
                        }
                    }
                }
                else
                {
                    discriminant = (b * b) - ((4.0 * a) * c);
                    if (discriminant >= 0.0)
                    {
                        root1 = (-b + Math.Sqrt(discriminant)) / (2.0 * a);
                        root2 = (-b - Math.Sqrt(discriminant)) / (2.0 * a);
                        double t = root1;
                        for (j = 0; j < 2; j++)
                        {
                            if ((0.0 < t) && (t < 1.0))
                            {
                                double value = (((((a * t) + ((3.0 * b) / 2.0)) * t) + (3.0 * c)) * t) + y0;
                                minY = (int) Math.Min((double) minY, value);
                                maxY = (int) Math.Max((double) maxY, value);
                            }
                            t = root2;
                        }
                    }
                }
                // The two corners are added one at a time, so the bounds take in the whole extent
                // of the curve.
                this.ExtendBounds(new Point(minX, minY));
                this.ExtendBounds(new Point(maxX, maxY));
            }
        }

        /// <summary>
        /// This forwards to the static PathSelector.SetColors, so it is not tied to this glyph.
        /// </summary>
        public static void SetColors(Color lineColor, Color pointColor, Color controlColor, Color selectionColor)
        {
            PathSelector.SetColors(lineColor, pointColor, controlColor, selectionColor);
        }

        /// <summary>
        /// The selector is created on first use and kept for later calls.
        /// </summary>
        public void Draw(Graphics graphics, Rectangle area, bool showPoints, bool showControls, Color color)
        {
            this.EnsureSelector();
            this.selector.Draw(graphics, area, showPoints, showControls, color);
        }

        public Point SnapPoint(Graphics graphics, Rectangle area, Point point)
        {
            this.EnsureSelector();
            return this.selector.ToLocalPoint(graphics, area, point);
        }

        /// <summary>
        /// Returns whatever the selector hit; hitPoint holds the location only when the hit is a
        /// single point.
        /// </summary>
        private PointShape HitTest(Graphics graphics, Rectangle area, Point location, out Point? hitPoint)
        {
            this.EnsureSelector();
            PointShape hit = this.selector.Click(graphics, area, location);
            if (hit.Type == PathSegmentType.Point)
            {
                hitPoint = new Point?(hit[0]);
                return hit;
            }
            hitPoint = null;
            return hit;
        }

        /// <summary>
        /// This uses the tree field, not Tree, so Tree must have been read before the first call.
        /// </summary>
        public int Click(Graphics graphics, Rectangle area, Point location, out Point? hitPoint)
        {
            return this.tree.IndexOf(this.HitTest(graphics, area, location, out hitPoint));
        }

        public TreeNode ClickNode(Graphics graphics, Rectangle area, Point location, out Point? hitPoint)
        {
            return this.tree.FindNode(this.HitTest(graphics, area, location, out hitPoint));
        }

        /// <summary>
        /// An index outside the tree gives the empty node.
        /// </summary>
        public void SelectIndex(Graphics graphics, Rectangle area, int index)
        {
            this.EnsureSelector();
            this.selector.SetSelection(graphics, area, (PathNode) this.tree.GetNode(index));
        }

        public void SelectNode(Graphics graphics, Rectangle area, TreeNode node)
        {
            this.EnsureSelector();
            this.selector.SetSelection(graphics, area, this.tree.GetNode(node));
        }

        private void EnsureSelector()
        {
            if (this.selector == null)
            {
                this.selector = new PathSelector(this);
            }
        }

        /// <summary>
        /// start and end are segment indexes, widened in place to whole contours; see
        /// PathNavigator.
        /// </summary>
        public Glyph Locate(ref int start, ref int end)
        {
            PathNavigator navigator = new PathNavigator(this);
            return navigator.Locate(ref start, ref end);
        }

        /// <summary>
        /// No closing lines are drawn, and quadratics go to the sink as QuadTo.
        /// </summary>
        public void Render(IPathSink<double> sink)
        {
            this.Process(sink, false, false);
        }

        /// <summary>
        /// Replays the segments into a builder: SetOrigin starts a subpath where a segment does not
        /// begin at the current point, MoveTo draws the lines, SetLastPoint the cubics (quadratics
        /// and arcs as their cubic form) and ResetToOrigin closes.
        /// </summary>
        public void Draw(IPathBuilder<double> path)
        {
            // The sentinel makes the first segment always call SetOrigin.
            Point current = new Point(0x7fffffff, 0x7fffffff);
            foreach (PointShape segment in this.Segments)
            {
                switch (segment.Type)
                {
                    case PathSegmentType.Arc:
                    {
                        double startAngle = (segment.Scale * Math.PI) / 180.0;
                        double sweep = (segment.Offset * Math.PI) / 180.0;
                        int r = segment.Index;
                        Point center = segment[0];
                        double x0 = center.X + (r * Math.Cos(startAngle));
                        double y0 = center.Y + (r * Math.Sin(startAngle));
                        if (current != new Point((int) x0, (int) y0))
                        {
                            path.SetOrigin(x0, y0);
                        }
                        // Each cubic covers at most 90 degrees of the arc. For example, a sweep of
                        // 200 degrees gives 3 pieces of about 66.7 degrees, and a zero sweep still
                        // gives one degenerate piece.
                        int parts = Math.Max(1, (int) Math.Ceiling(Math.Abs(sweep) / (Math.PI / 2)));
                        double step = sweep / parts;
                        // This is the control distance, as a fraction of the radius, for a cubic
                        // that matches a circular arc; for a 90-degree piece it is about 0.5523.
                        double k = (4.0 / 3.0) * Math.Tan(step / 4);
                        for (int i = 0; i < parts; i++)
                        {
                            double a0 = startAngle + (i * step);
                            double a1 = a0 + step;
                            double cos0 = Math.Cos(a0), sin0 = Math.Sin(a0), cos1 = Math.Cos(a1), sin1 = Math.Sin(a1);
                            // Each control lies k * r along the tangent from its end of the piece;
                            // the last point is the piece's end on the circle.
                            path.SetLastPoint(center.X + (r * (cos0 - (k * sin0))), center.Y + (r * (sin0 + (k * cos0))),
                                center.X + (r * (cos1 + (k * sin1))), center.Y + (r * (sin1 - (k * cos1))),
                                center.X + (r * cos1), center.Y + (r * sin1));
                        }
                        current = new Point((int) (center.X + (r * Math.Cos(startAngle + sweep))), (int) (center.Y + (r * Math.Sin(startAngle + sweep))));
                        break;
                    }
                    case PathSegmentType.Close:
                        // After a close the pen is set to the sentinel, so the next segment always
                        // starts a new origin, unlike in Process.
                        path.ResetToOrigin();
                        current = new Point(0x7fffffff, 0x7fffffff);
                        break;

                    case PathSegmentType.Bezier:
                    // Quadratics are sent in their cubic form, points 1 to 3, because this builder
                    // only takes cubics.
                    case PathSegmentType.Quadratic:
                        if (current != segment[0])
                        {
                            path.SetOrigin(segment[0].X, segment[0].Y);
                        }
                        path.SetLastPoint(segment[1].X, segment[1].Y, segment[2].X, segment[2].Y, segment[3].X, segment[3].Y);
                        current = segment[3];
                        break;

                    case PathSegmentType.Line:
                        if (current != segment[0])
                        {
                            path.SetOrigin(segment[0].X, segment[0].Y);
                        }
                        path.MoveTo(segment[1].X, segment[1].Y);
                        current = segment[1];
                        break;
                }
            }
        }

        /// <summary>
        /// True for a glyph made from a charstring decoder.
        /// </summary>
        public bool HasOwner
        {
            get
            {
                return (this.reader != null);
            }
        }

        /// <summary>
        /// Built once and kept. With a decoder, the nodes come from the decoder and its operand
        /// lines; without one, there is one node per segment.
        /// </summary>
        public PathTree Tree
        {
            get
            {
                if (this.tree == null)
                {
                    if (this.reader == null)
                    {
                        this.tree = new PathTree(this);
                    }
                    else
                    {
                        this.tree = new PathTree(this, this.reader, this.reader.Operands);
                    }
                }
                return this.tree;
            }
        }

        internal Rectangle BBox
        {
            get
            {
                return this.bounds;
            }
        }

        internal int Width
        {
            get
            {
                return this.width;
            }
        }

        /// <summary>
        /// The same field that Process writes, so after a replay it holds the last replayed point.
        /// </summary>
        public Point CurrentPoint
        {
            get
            {
                return this.currentPoint;
            }
            set
            {
                this.currentPoint = value;
            }
        }

        public Point PendingPoint
        {
            get
            {
                return this.pendingPoint;
            }
        }

        public PointShape ActiveSegment
        {
            get
            {
                return this.activeSegment;
            }
        }

        public int CurrentIndex
        {
            get
            {
                return this.currentIndex;
            }
        }
    }

    /// <summary>
    /// The segments of a glyph outline that one node of the glyph inspector's tree stands for (the
    /// segments a charstring operator drew), or a single segment or point the selector hit.
    /// </summary>
    internal class PathNode : IEnumerable<PointShape>
    {
        /// <summary>
        /// A copy of the shapes taken at construction, so later changes to the source collection do
        /// not show here.
        /// </summary>
        private readonly List<PointShape> shapes;

        public PathNode(IEnumerable<PointShape> shapes)
        {
            this.shapes = new List<PointShape>(shapes);
        }

        /// <summary>
        /// A hit segment (or point) as a node of its own; the empty shape gives the empty node.
        /// </summary>
        public static explicit operator PathNode(PointShape shape)
        {
            // Both null and an empty shape give a node with no shapes.
            if (shape == null || shape.IsEmpty)
            {
                return new PathNode(new PointShape[0]);
            }
            return new PathNode(new PointShape[] { shape });
        }

        public PointShape this[int index]
        {
            get { return this.shapes[index]; }
        }

        public int Count
        {
            get { return this.shapes.Count; }
        }

        public bool IsEmpty
        {
            get { return this.shapes.Count == 0; }
        }

        /// <summary>
        /// A node that stands for one point of the outline (its location is this[0][0]).
        /// </summary>
        public bool IsPoint
        {
            get { return this.shapes.Count == 1 && this.shapes[0].Type == PathSegmentType.Point; }
        }

        public bool Contains(PointShape shape)
        {
            return this.shapes.Contains(shape);
        }

        public IEnumerator<PointShape> GetEnumerator()
        {
            return this.shapes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// The glyph inspector's tree of a glyph outline. With a charstring, its nodes are the
    /// charstring's operators (a subroutine call holds the operators of the subroutine), each
    /// standing for the segments it drew; without one, a node per segment. Tree indexes count the
    /// nodes in document order.
    /// </summary>
    internal class PathTree : TreeNode
    {
        private readonly GlyphData glyph;
        /// <summary>
        /// Maps each node to its first and last segment index, stored in X and Y of a Point.
        /// </summary>
        private readonly Dictionary<TreeNode, Point> ranges;
        /// <summary>
        /// Every node in depth-first preorder, a parent before its children; tree indexes are
        /// positions in this list.
        /// </summary>
        private readonly List<TreeNode> order = new List<TreeNode>();

        public PathTree(GlyphData glyph)
        {
            this.glyph = glyph;
            this.ranges = new Dictionary<TreeNode, Point>();
            for (int i = 0; i < glyph.Segments.Count; i++)
            {
                // Each node is named after its segment's type and covers only that segment.
                TreeNode node = this.Nodes.Add(glyph.Segments[i].Type.ToString());
                this.ranges[node] = new Point(i, i);
            }
            this.Text = "Outline";
            this.CollectNodes(this.Nodes);
        }

        /// <summary>
        /// The charstring's analysis gives the nodes and the segment range of each (first and last
        /// index); the operator lines are the charstring as it is written.
        /// </summary>
        public PathTree(GlyphData glyph, CharStringDecoder reader, List<string> operands)
        {
            this.glyph = glyph;
            // The decoder adds the nodes to this tree and returns their segment ranges.
            this.ranges = reader.DecodeOperators(this.Nodes);
            this.Text = "Charstring";
            // The operand lines, one per line, become the root's tooltip.
            this.ToolTipText = string.Join(Environment.NewLine, operands.ToArray());
            this.CollectNodes(this.Nodes);
        }

        private void CollectNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                this.order.Add(node);
                this.CollectNodes(node.Nodes);
            }
        }

        /// <summary>
        /// A point matches the segment that starts there (the nodes the selector shows).
        /// </summary>
        private bool Covers(TreeNode node, PointShape shape)
        {
            Point range;
            // Nodes without a range, and null or empty shapes, match nothing.
            if (shape == null || shape.IsEmpty || !this.ranges.TryGetValue(node, out range))
            {
                return false;
            }
            // The range is clipped to the existing segments, and a range whose first index is past
            // its last covers nothing.
            for (int i = Math.Max(range.X, 0); i <= range.Y && i < this.glyph.Segments.Count; i++)
            {
                PointShape segment = this.glyph.Segments[i];
                // A point matches any segment that starts there; any other shape must be equal to
                // a segment in the range.
                if (shape.Type == PathSegmentType.Point ? (segment.Count != 0 && segment[0] == shape[0]) : segment.Equals(shape))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The tree index of the innermost node that drew the shape, -1 if none did.
        /// </summary>
        public int IndexOf(PointShape shape)
        {
            // The scan keeps the last match instead of stopping at the first. In preorder a child
            // follows its parent, so a covering child replaces its parent.
            int found = -1;
            for (int i = 0; i < this.order.Count; i++)
            {
                if (this.Covers(this.order[i], shape))
                {
                    found = i;
                }
            }
            return found;
        }

        public TreeNode FindNode(PointShape shape)
        {
            int index = this.IndexOf(shape);
            return (index < 0) ? null : this.order[index];
        }

        public PathNode GetNode(int index)
        {
            if (index < 0 || index >= this.order.Count)
            {
                // An out-of-range index gives the empty node rather than throwing.
                return (PathNode) PointShape.Empty;
            }
            return this.GetNode(this.order[index]);
        }

        /// <summary>
        /// The segments the node drew; a node that drew none gives the empty node.
        /// </summary>
        public PathNode GetNode(TreeNode node)
        {
            List<PointShape> shapes = new List<PointShape>();
            Point range;
            if (node != null && this.ranges.TryGetValue(node, out range))
            {
                // Clipped the same way as in Covers, so an unknown node or a stale range gives
                // fewer shapes or none.
                for (int i = Math.Max(range.X, 0); i <= range.Y && i < this.glyph.Segments.Count; i++)
                {
                    shapes.Add(this.glyph.Segments[i]);
                }
            }
            return new PathNode(shapes);
        }
    }

    /// <summary>
    /// Finds the whole contours a range of outline segments lies in and gives them as a TrueType
    /// glyph of their own.
    /// </summary>
    internal class PathNavigator
    {
        private readonly GlyphData glyph;

        public PathNavigator(GlyphData glyph)
        {
            this.glyph = glyph;
        }

        /// <summary>
        /// Widens start back to the first segment of its contour and end on to the Close of its
        /// contour, and builds the glyph of the segments between them (bounds from their points).
        /// </summary>
        public Glyph Locate(ref int start, ref int end)
        {
            // With no segments, both indexes become -1 and an empty SimpleGlyph is returned.
            int count = this.glyph.Segments.Count;
            if (count == 0)
            {
                start = end = -1;
                return new SimpleGlyph();
            }
            // Both indexes are clamped to the list, with end no less than start. For example,
            // start 4 and end 3 become 4 and 4.
            start = Math.Min(Math.Max(start, 0), count - 1);
            end = Math.Min(Math.Max(end, start), count - 1);
            // start moves back until the segment before it is a Close or it reaches 0. For
            // segments Line, Line, Close, Line, Bezier, Close and start 4, it stops at 3.
            while (start > 0 && this.glyph.Segments[start - 1].Type != PathSegmentType.Close)
            {
                start--;
            }
            // end moves on to the next Close, or to the last segment when there is none; in the
            // example it reaches 5.
            while (end < count - 1 && this.glyph.Segments[end].Type != PathSegmentType.Close)
            {
                end++;
            }
            Rectangle bounds = Rectangle.Empty;
            bool first = true;
            for (int i = start; i <= end; i++)
            {
                PointShape segment = this.glyph.Segments[i];
                for (int j = 0; j < segment.Count; j++)
                {
                    // Each point becomes a zero-size rectangle, and the union of them all is the
                    // part's bounding box.
                    Rectangle point = new Rectangle(segment[j], Size.Empty);
                    bounds = first ? point : Rectangle.Union(bounds, point);
                    first = false;
                }
            }
            // The computed bounds fix the part's bounds, unless they are Rectangle.Empty, in which
            // case the part gathers none because its segments are added directly.
            GlyphData part = new GlyphData(bounds);
            // The part shares the same segment objects; only the list is new.
            part.Segments.AddRange(this.glyph.Segments.GetRange(start, (end - start) + 1));
            int maxContours = 0;
            int maxPoints = 0;
            // The contour and point counts are passed in as zero by reference.
            return new PathBuilder(part).BuildImage(ref maxContours, ref maxPoints);
        }
    }
}
