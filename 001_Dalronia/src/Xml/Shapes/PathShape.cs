/*
 * Turns a parsed path of command and value segments into drawing calls on a ContentWriter. Init
 * stores the path and passes the stroked, filled and arrow flags to the owner's Glow and Fill.
 * Draw walks the segments and hands each command to a handler that reads its arguments from the
 * following indices, maps points through the owner's transform and writes moves, lines, Bézier
 * curves or arcs. The untransformed CurrentPoint carries the position between handlers for
 * relative and quadrant commands. While the entry right after a command's argument group has
 * command value 0, the handler calls itself again for another group.
 */
using System;
using System.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Point = Dalronia.Core.Point;

namespace Dalronia.XML.Shapes
{
    using AttributeKey = Dalronia.XML.QualifiedName;
    using NodeContext = Dalronia.XML.IXmlNode;
    using NodeSource = Dalronia.XML.ElementInfo;
    using Token = Dalronia.XML.Token;
    internal class PathShape : DrawingElement
	{
		#region Поля и свойства

        /// <summary>
        /// Attribute ids compared with each key's Id in Init; the path has two ids that fill the
        /// same field.
        /// </summary>
        private const int AttrArrowOk = 38;
        private const int AttrFilled = 227;
        private const int AttrOn = 406;
        private const int AttrPath = 464;
        private const int AttrStroked = 582;
        private const int AttrPathAlt = 641;
        private const int TrueToken = 2;

        private FormulaShape context;
		private PathData2 pathData;
        /// <summary>
        /// CurrentPoint and PreviousPoint stay in untransformed path coordinates; only the values
        /// handed to the writer are transformed.
        /// </summary>
        private Point currentPoint;

        private Point previousPoint;
        private AffineMatrix transform;
		private bool isVisible = true;
		/// <summary>
		/// Share of the distance to the corner point at which the quadrant curves place their
		/// control points.
		/// </summary>
		private double curveFactor = 0.552;
		
		public FormulaShape Context
		{
            get { return context; }
            set { context = value; }
		}
		public PathData2 PathData
		{
			get { return pathData; }
			set { pathData = value; }
		}
		public Point CurrentPoint
		{
			get { return currentPoint; }
			// The setter copies the incoming point and moves a copy of the old current point into
			// PreviousPoint; on the first assignment, with no current point yet, PreviousPoint is
			// left as it is.
			set
			{
				if (this.currentPoint != null) previousPoint = new Point(currentPoint.X, currentPoint.Y);
				currentPoint = new Point(value.X, value.Y);
			}
		}
		public Point PreviousPoint
		{
			get { return previousPoint; }
			set { previousPoint = value; }
		}
		public AffineMatrix Transform
		{
			get { return transform; }
			set { transform = value; }
		}
		public bool IsVisible
		{
			get { return this.isVisible; }
			set { isVisible = value; }
		}

		#endregion

		#region Конструкторы

        public PathShape(AttributeKey name, NodeContext parent, NodeSource source)
            : base(name, parent, source)
		{}

        public PathShape()
        {}

		#endregion

		#region Служебные методы

		#region IAttributes
        /// <summary>
        /// The owner must be stored first because the stroked, filled and arrow cases write into
        /// its Glow and Fill objects rather than into this element.
        /// </summary>
        internal virtual void Init(FormulaShape owner)
		{
            context = owner;
            foreach (DictionaryEntry entry in Attributes)
			{
                switch (((AttributeKey)entry.Key).Id)
				{
                    case AttrPath:
                    case AttrPathAlt: pathData = (PathData2)entry.Value; break;
                    case AttrStroked: context.Glow.IsEnabled = (((Token)entry.Value).Type == TrueToken); break;
                    case AttrOn: isVisible = (((Token)entry.Value).Type == TrueToken); break;
                    case AttrFilled: context.Fill.Fill = (((Token)entry.Value).Type == TrueToken); break;
                    case AttrArrowOk: context.Glow.Arrow = (((Token)entry.Value).Type == TrueToken); break;
				}
			}
		}

		#endregion

		#region Отрисовка

        internal virtual void Draw(ContentWriter doc)
		{
            // The transform is taken from the owner on every call, so a value assigned to
            // Transform beforehand is replaced here.
            transform = context.Transform;

			// Nothing is written when there is no path, the element is switched off, or the
			// shape's text path is on (the text then takes the place of the outline).
			if (pathData == null || !IsVisible || context.Connections.Enabled) return;
			
			int first;

            foreach (PathSegment2 segment in pathData.segments)
            {
                // IndexOf gives the segment's position in the list, which the handlers pass to
                // GetValue and GetCommand as the start of their argument group.
                first = pathData.segments.IndexOf(segment);
                switch (segment.Command)
                {
                    case PathCommand.Arc: DrawAngleArc(doc, pathData, first); break;
                    case PathCommand.ArcEllipse: DrawArcEllipse(doc, pathData, first); break;
                    case PathCommand.ArcRelative: this.DrawArc(doc, pathData, first); break;
                    case PathCommand.ArcTo: DrawArcTo(doc, pathData, first); break;
                    case PathCommand.ClockwiseArcRelative: DrawClockwiseArcRelative(doc, pathData, first); break;
                    case PathCommand.ClockwiseArc: DrawClockwiseArc(doc, pathData, first); break;
                    case PathCommand.Close: DrawClose(doc, pathData, first); break;
                    case PathCommand.CurveControl: DrawCurve(doc, pathData, first); break;
                    case PathCommand.QuadraticX: DrawQuadrantX(doc, pathData, first); break;
                    case PathCommand.QuadraticY: DrawQuadrantY(doc, pathData, first); break;
                    case PathCommand.End: DrawEnd(doc, pathData, first); break;
                    case PathCommand.LineTo: DrawLineTo(doc, pathData, first); break;
                    case PathCommand.MoveTo: DrawMoveTo(doc, pathData, first); break;
                    case PathCommand.NoFill: DrawNoFill(doc, pathData, first); break;
                    case PathCommand.RelativeCurveTo: DrawRelativeCurve(doc, pathData, first); break;
                    case PathCommand.RelativeLineTo: DrawRelativeLine(doc, pathData, first); break;
                    default: break;
                }
            }
		}
        /// <summary>
        /// Reads centre x and y, width, height, start angle and end angle. Each angle is first
        /// brought into the range -360 to 360 in steps of 360, then divided by 4, turned into
        /// radians and shifted by π/2. For centre (100, 100), width 40, height 20 and start 0, the
        /// start angle becomes π/2, giving the start point (100 + 20·cos π/2, 100 − 10·sin π/2) =
        /// (100, 90).
        /// </summary>
        private void DrawAngleArc(ContentWriter doc, PathData2 data, int index)
		{
			double x1 = data.GetValue(index, this.context);
			double y1 = data.GetValue(index + 1, this.context);
			double width = data.GetValue(index + 2, this.context);
			double height = data.GetValue(index + 3, this.context);
			double startAngle = data.GetValue(index + 4, this.context);
			double endAngle = data.GetValue(index + 5, this.context);

			while (endAngle > 360) endAngle -= 360;
			while (endAngle < -360) endAngle += 360;
			while (startAngle > 360) startAngle -= 360;
			while (startAngle < -360) startAngle += 360;
			
			startAngle = startAngle/4*Math.PI/180 + (Math.PI/2);
			endAngle = endAngle/4*Math.PI/180 + (Math.PI/2);

			double px = x1 + width/2*Math.Cos(startAngle);
			double py = y1 - height/2*Math.Sin(startAngle);

            currentPoint = new Point(px, py);

			// The top-left corner is transformed along with the centre so the box size can be
			// measured again after transformation; height is taken as an absolute value so a
			// transform that reverses y still gives a positive size.
			Point lt = new Point(x1 - width/2, y1 - height/2);

            Transform.Transform(ref x1, ref y1);
            lt = Transform.Transform(lt);
            Transform.Transform(ref px, ref py);

            width = (x1 - lt.X) * 2;
            height = Math.Abs((y1 - lt.Y) * 2);

            // The arc is attached to the MoveTo at the transformed start point; another group of
            // six values repeats the arc.
            ContentWriter.AddArc(x1, y1, width, height, startAngle, endAngle, doc.MoveTo(px, py));
			if ((int)data.GetCommand(index + 6) == 0)
				DrawAngleArc(doc, data, index + 6);
		}
        private void DrawArcEllipse(ContentWriter doc, PathData2 data, int index)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// All three points are offsets from the current point as it was on entry, not chained to
        /// each other. With current point (10, 10) and values 1, 0, 2, 0, 3, 3, the curve uses (11,
        /// 10), (12, 10) and (13, 13).
        /// </summary>
        private void DrawRelativeCurve(ContentWriter doc, PathData2 data, int index)
		{
            Point p1 = new Point(data.GetValue(index, this.context), data.GetValue(index + 1, this.context)) + currentPoint;
            Point p2 = new Point(data.GetValue(index + 2, this.context), data.GetValue(index + 3, this.context)) + currentPoint;
            Point p3 = new Point(data.GetValue(index + 4, this.context), data.GetValue(index + 5, this.context)) + currentPoint;

			// After these two assignments, PreviousPoint holds the second control point and
			// CurrentPoint holds the end point.
			CurrentPoint = p2;
			CurrentPoint = p3;

            p1 = Transform.Transform(p1);
            p2 = Transform.Transform(p2);
            p3 = Transform.Transform(p3);

            doc.CurveTo(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y);

			if ((int)data.GetCommand(index + 6) == 0)
				DrawRelativeCurve(doc, data, index + 6);
		}
        /// <summary>
        /// Draws to the current point plus the offset, then advances the current point by the same
        /// offset; from (5, 5) with values 2 and -1, the line ends at (7, 4), and a next pair
        /// starts from there.
        /// </summary>
        private void DrawRelativeLine(ContentWriter doc, PathData2 data, int index)
		{
            var p = new Point(data.GetValue(index, this.Context), 0);
			p.Y = data.GetValue(index + 1, this.Context);
				
			doc.LineTo(Transform.Transform(p + CurrentPoint));
			CurrentPoint += p;

			if ((int)data.GetCommand(index + 2) == 0)
				DrawRelativeLine(doc, data, index + 2);
		}
        private void DrawNoFill(ContentWriter doc, PathData2 data, int index)
		{
		}
        /// <summary>
        /// Each extra pair after the first starts a new subpath with another MoveTo rather than
        /// drawing a line.
        /// </summary>
        private void DrawMoveTo(ContentWriter doc, PathData2 data, int index)
		{
            Point p = new Point(data.GetValue(index, this.Context), 0);
			p.Y = data.GetValue(index + 1, this.Context);
				
			doc.MoveTo(Transform.Transform(p));
            CurrentPoint = p;

			if ((int)data.GetCommand(index + 2) == 0)
				DrawMoveTo(doc, data, index + 2);
		}
        /// <summary>
        /// Absolute line target; the untransformed point becomes the current point for later
        /// relative commands.
        /// </summary>
        private void DrawLineTo(ContentWriter doc, PathData2 data, int index)
		{
            Point p = new Point(data.GetValue(index, this.Context), 0);
			p.Y = data.GetValue(index + 1, this.Context);
				
			doc.LineTo(Transform.Transform(p));

			CurrentPoint = p;

			if ((int)data.GetCommand(index + 2) == 0)
				DrawLineTo(doc, data, index + 2);
		}
        /// <summary>
        /// Paints the path built so far using the owner's flags, in which ApplyLineStyle sets or
        /// clears PageFlags.Left.
        /// </summary>
        private void DrawEnd(ContentWriter doc, PathData2 data, int index)
        {
            doc.PaintPath(this.context.Owner);
        }
		/// <summary>
		/// Можно ли рисовать путь. Для FreeForm при отрисовке использует новые значения переменных,
		/// если GetLength дает NaN, значит не все необходимые переменные созданы и рисовать путь нельзя
		/// </summary>
        internal bool IsDataValid()
        {
            // Shapes of type GeometryShape pass without any check; for other shapes, a missing
            // path or segment list fails.
            if (context is GeometryShape) return true;
            if (pathData == null || pathData.segments == null) return false;

            foreach (PathSegment2 segment in this.pathData.segments)
            {
                // Only End, Close and NoFill segments may lack a value, since their handlers read
                // no arguments.
                if (segment.Value == null)
                {
                    if (segment.Command == PathCommand.End || segment.Command == PathCommand.Close || segment.Command == PathCommand.NoFill) continue;

                    return false;
                }
                if (Double.IsNaN(segment.Value.GetLength(LengthContext.None, this.context)))
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Quarter curve that leaves the current point vertically and reaches the target
        /// horizontally, through the corner (current X, target Y). From (0, 0) to (10, 10) with an
        /// identity transform, the corner is (0, 10), dx = -10 and dy = 10, so the control points
        /// are (0, 5.52) and (4.48, 10). A following pair is handed to DrawQuadrantX, so the
        /// directions alternate.
        /// </summary>
        private void DrawQuadrantY(ContentWriter doc, PathData2 data, int index)
		{
            Point cp = CurrentPoint;
            Point p = new Point(data.GetValue(index, this.context), data.GetValue(index + 1, this.context));
            Point cp1 = new Point(cp.X, p.Y);
			CurrentPoint = p;

            // The corner and both ends are transformed before dx and dy are taken, so the control
            // offsets are measured in output coordinates.
            cp1 = Transform.Transform(cp1);
            p = Transform.Transform(p);
            cp = Transform.Transform(cp);

            double dx = (cp1-p).X;
            double dy = (cp1-cp).Y;

            doc.CurveTo(cp.X, cp.Y + (dy * curveFactor), p.X + (dx * curveFactor), p.Y, p.X, p.Y);

			if ((int)data.GetCommand(index + 2) == 0)
				DrawQuadrantX(doc, data, index + 2);
		}
        /// <summary>
        /// Mirror of DrawQuadrantY: the curve leaves horizontally and passes through the corner
        /// (target X, current Y). From (0, 0) to (10, 10), the control points are (5.52, 0) and
        /// (10, 4.48); a following pair goes to DrawQuadrantY.
        /// </summary>
        private void DrawQuadrantX(ContentWriter doc, PathData2 data, int index)
		{
			Point cp = CurrentPoint;
            Point p = new Point(data.GetValue(index, this.context), data.GetValue(index + 1, this.context));
            Point cp1 = new Point(p.X, cp.Y);
			currentPoint = p;

            cp1 = Transform.Transform(cp1);
            p = Transform.Transform(p);
            cp = Transform.Transform(cp);

            double dx = (cp1-cp).X;
            double dy = (cp1-p).Y;

            doc.CurveTo(cp.X + (dx * curveFactor), cp.Y, p.X, p.Y + (dy * curveFactor), p.X, p.Y);

			if ((int)data.GetCommand(index + 2) == 0)
				DrawQuadrantY(doc, data, index + 2);
		}
        /// <summary>
        /// Absolute cubic curve made of two control points and then the end point, six values per
        /// group.
        /// </summary>
        private void DrawCurve(ContentWriter doc, PathData2 data, int index)
		{
            Point p = new Point(data.GetValue(index, this.context), data.GetValue(index + 1, this.context));
            Point p1 = new Point(data.GetValue(index + 2, this.context), data.GetValue(index + 3, this.context));
            Point p2 = new Point(data.GetValue(index + 4, this.context), data.GetValue(index + 5, this.context));
			CurrentPoint = p1;
			CurrentPoint = p2;

            p = Transform.Transform(p);
            p1 = Transform.Transform(p1);
            p2 = Transform.Transform(p2);

            doc.CurveTo(p.X, p.Y, p1.X, p1.Y, p2.X, p2.Y);

			if ((int)data.GetCommand(index + 6) == 0)
                DrawCurve(doc, data, index + 6);
		}
        private void DrawClose(ContentWriter doc, PathData2 data, int index)
		{
            doc.ClosePath();
		}
        /// <summary>
        /// Reads eight values: two corners of the ellipse box, the start point and the end point.
        /// After transformation, the box centre is the midpoint of the corners, width is x2 − x1
        /// and height is y1 − y2. A line is drawn to the start point and the arc is added from
        /// there; CurrentPoint becomes the untransformed start point.
        /// </summary>
        private void DrawClockwiseArc(ContentWriter doc, PathData2 data, int index)
		{
			double x1 = data.GetValue(index, this.context);
			double y1 = data.GetValue(index + 1, this.context);
			double x2 = data.GetValue(index + 2, this.context);
			double y2 = data.GetValue(index + 3, this.context);
			double x3 = data.GetValue(index + 4, this.context);
			double y3 = data.GetValue(index + 5, this.context);
			double x4 = data.GetValue(index + 6, this.context);
			double y4 = data.GetValue(index + 7, this.context);
			
			currentPoint = new Point(x3, y3);
			
            Transform.Transform(ref x1, ref y1);
            Transform.Transform(ref x2, ref y2);
            Transform.Transform(ref x3, ref y3);
            Transform.Transform(ref x4, ref y4);

            double a = (x2 / 2) + (x1 / 2);
            double b = (y1 / 2) + (y2 / 2);
            double width = x2 - x1;
            double height = y1 - y2;

            ContentWriter.AddArc(a, b, width, height, x3, y3, x4, y4, doc.LineTo(x3, y3));

			if ((int) data.GetCommand(index + 8) == 0)
			{
				this.DrawClockwiseArc(doc, data, index + 8);
			}
		}
        /// <summary>
        /// Uses the same eight-value layout as DrawClockwiseArc, but moves to the start point
        /// without a line and adds the arc through AddArcReversed.
        /// </summary>
        private void DrawClockwiseArcRelative(ContentWriter doc, PathData2 data, int index)
		{
			double x1 = data.GetValue(index, this.context);
			double y1 = data.GetValue(index + 1, this.context);
			double x2 = data.GetValue(index + 2, this.context);
			double y2 = data.GetValue(index + 3, this.context);
			double x3 = data.GetValue(index + 4, this.context);
			double y3 = data.GetValue(index + 5, this.context);
			double x4 = data.GetValue(index + 6, this.context);
			double y4 = data.GetValue(index + 7, this.context);

            currentPoint = new Point(x3, y3);

            Transform.Transform(ref x1, ref y1);
            Transform.Transform(ref x2, ref y2);
            Transform.Transform(ref x3, ref y3);
            Transform.Transform(ref x4, ref y4);

            double a = (x2 / 2) + (x1 / 2);
            double b = (y1 / 2) + (y2 / 2);
            double width = x2 - x1;
            double height = y1 - y2;

            ContentWriter.AddArcReversed(a, b, width, height, x3, y3, x4, y4, doc.MoveTo(x3, y3));

			if ((int) data.GetCommand(index + 8) == 0)
			{
				this.DrawClockwiseArcRelative(doc, data, index + 8);
			}
		}
        /// <summary>
        /// Same layout and writer calls as DrawClockwiseArc: a line to the start point, then
        /// AddArc.
        /// </summary>
        private void DrawArcTo(ContentWriter doc, PathData2 data, int index)
		{
			double x1 = data.GetValue(index, this.context);
			double y1 = data.GetValue(index + 1, this.context);
			double x2 = data.GetValue(index + 2, this.context);
			double y2 = data.GetValue(index + 3, this.context);
			double x3 = data.GetValue(index + 4, this.context);
			double y3 = data.GetValue(index + 5, this.context);
			double x4 = data.GetValue(index + 6, this.context);
			double y4 = data.GetValue(index + 7, this.context);

			currentPoint = new Point(x3, y3);
			
            Transform.Transform(ref x1, ref y1);
            Transform.Transform(ref x2, ref y2);
            Transform.Transform(ref x3, ref y3);
            Transform.Transform(ref x4, ref y4);
            
			double a = (x2/2) + (x1/2);
			double b = (y1/2) + (y2/2);
			double width = x2 - x1;
			double height = y1 - y2;

            ContentWriter.AddArc(a, b, width, height, x3, y3, x4, y4, doc.LineTo(x3, y3));
			
			if ((int)data.GetCommand(index + 8) == 0)
			{
				this.DrawArcTo(doc, data, index + 8);
			}
		}

		/// <summary>
		/// Same eight-value layout, but the start point is reached with MoveTo, so no connecting
		/// line is drawn.
		/// </summary>
		void DrawArc(ContentWriter doc, PathData2 data, int index)
		{
			double x1 = data.GetValue(index, this.context);
			double y1 = data.GetValue(index + 1, this.context);
			double x2 = data.GetValue(index + 2, this.context);
			double y2 = data.GetValue(index + 3, this.context);
			double x3 = data.GetValue(index + 4, this.context);
			double y3 = data.GetValue(index + 5, this.context);
			double x4 = data.GetValue(index + 6, this.context);
			double y4 = data.GetValue(index + 7, this.context);

			currentPoint = new Point(x3, y3);
			Transform.Transform(ref x1, ref y1);
			Transform.Transform(ref x2, ref y2);
			Transform.Transform(ref x3, ref y3);
			Transform.Transform(ref x4, ref y4);

			double a = (x2/2) + (x1/2);
			double b = (y1/2) + (y2/2);
			double width = x2 - x1;
			double height = y1 - y2;

            ContentWriter.AddArc(a, b, width, height, x3, y3, x4, y4, doc.MoveTo(x3, y3));

			if ((int)data.GetCommand(index + 8) == 0)
			{
				DrawArcTo(doc, data, index + 8);
			}
		}
		#endregion

		#endregion
	}
}
