using System;
using ContentContext = Dalronia.Drawing.Document.ContentWriter;
using System.Collections;

namespace Dalronia.Drawing.Document
{
    internal class ContentWriter : IDisposable
    {
        protected OutlineLevel ContentLevel;
        protected Page2 ParentElement;
        protected PenStyle CurrentState;
        protected bool disposed;

        /// <summary>
        /// Visibility rules in effect on this level, most recently added on top.
        /// </summary>
        protected Stack PendingOperations = new Stack();

        protected Stack ParentContexts = new Stack();
        protected Stack OperationSnapshots = new Stack();

        /// <summary>
        /// States saved by SaveState, most recent on top.
        /// </summary>
        protected Stack StateStack = new Stack();

        public ContentWriter(Page2 parent, OutlineLevel level)
        {
            ParentElement = parent;
            ContentLevel = level;
            // The flag is true for every parent that is not a PageBase.
            CurrentState = parent.Document.CreateStrokeStyle(!(parent is PageBase));
        }

        /// <summary>
        /// Leaves parent, level and state null. Setters, Begin and an unmatched
        /// RestoreState need them set first.
        /// </summary>
        public ContentWriter()
        {
        }

        public Page2 Parent
        {
            get
            {
                return ParentElement;
            }
        }

        public virtual ContentContext SaveState()
        {
            // The clone becomes the working state and the original goes on the stack. Later
            // setters therefore never touch what RestoreState brings back. Each save is
            // undone by one restore.
            PenStyle copy = CurrentState.Clone();

            StateStack.Push(CurrentState);
            CurrentState = copy;
            return this;
        }

        public virtual ContentContext RestoreState()
        {
            // An unmatched restore keeps the current state and only records a warning on the
            // document report.
            if (StateStack.Count > 0)
            {
                CurrentState = StateStack.Pop() as PenStyle;
            }
            else
            {
                ParentElement.Document.Tracker.Warnings.Add(new Dalronia.Core.Error("Invalid LoadGS - stack is empty.", "Drawing", "LoadGS"));
            }
            return this;
        }

        public virtual ContentContext ApplyState(PenStyle state)
        {
            // Fills the existing state object instead of replacing it, so the object returned by
            // State stays the one in use.
            CurrentState.CopyFrom(state);
            return this;
        }

        public virtual ContentContext SetLineWidth(double width)
        {
            CurrentState.Width = width;
            return this;
        }

        public virtual ContentContext SetDashPattern(double[] dashArray)
        {
            CurrentState.DashArray = dashArray;
            return this;
        }

        public virtual ContentContext SetMiterLimit(double miterLimit)
        {
            CurrentState.MiterLimit = miterLimit;
            return this;
        }

        public virtual ContentContext SetLineJoin(System.Drawing.Drawing2D.LineJoin lineJoin)
        {
            CurrentState.LineJoin = lineJoin;
            return this;
        }

        public virtual ContentContext SetLineCap(System.Drawing.Drawing2D.LineCap lineCap)
        {
            CurrentState.LineCap = lineCap;
            return this;
        }

        public virtual ContentContext SetFillColor(Colors.IColor color)
        {
            CurrentState.Fill = color;
            return this;
        }

        public virtual ContentContext SetFillColor(Colors.RgbColor color)
        {
            // The cast selects the IColor overload; without it this call would resolve to itself
            // and recurse. Overriding the IColor overload covers both.
            return SetFillColor((Colors.IColor)color);
        }


        public virtual ContentContext SetStrokeColor(Colors.IColor color)
        {
            CurrentState.Stroke = color;
            return this;
        }

        /// <summary>
        /// Set stroke color.
        /// </summary>
        /// <param name="color">Color.</param>
        public ContentContext SetStrokeColor(Colors.RgbColor color)
        {
            // The cast picks the IColor overload. This overload is not virtual, so overriding the
            // IColor one covers both.
            return SetStrokeColor((Colors.IColor)color);
        }

        public virtual ContentContext ConcatMatrix(AffineMatrix matrix)
        {
            // Each call multiplies onto the existing transform instead of replacing it, so
            // repeated calls accumulate.
            CurrentState.Transform.Multiply(matrix);
            return this;
        }

        public virtual ContentContext SetImage(Images.ImagePlacement image)
        {
            CurrentState.Image = image;
            return this;
        }

        /// <summary>
        /// The path and drawing hooks here do nothing. Every shape helper funnels into MoveTo,
        /// LineTo and CurveTo, so overriding those three is enough for all shapes.
        /// </summary>
        public virtual ContentContext MoveTo(double x, double y)
        {
            return this;
        }

        public ContentContext MoveTo(Dalronia.Core.Point2D point)
        {
            return MoveTo(point.X, point.Y);
        }

        public ContentContext MoveTo(Dalronia.Core.Point point)
        {
            return MoveTo(point.X, point.Y);
        }

        /// <summary>
        /// Append line.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        public virtual ContentContext LineTo(double x, double y)
        {
            return this;
        }

        public ContentContext LineTo(Dalronia.Core.Point2D point)
        {
            return LineTo(point.X, point.Y);
        }

        public ContentContext LineTo(Dalronia.Core.Point point)
        {
            return LineTo(point.X, point.Y);
        }

        /// <summary>
        /// Draws single line.
        /// </summary>
        public virtual ContentContext DrawLine(double x1, double y1, double x2, double y2)
        {
            return MoveTo(x1, y1).LineTo(x2, y2);
        }

        public virtual ContentContext DrawLine(Dalronia.Core.Point2D start, Dalronia.Core.Point2D end)
        {
            return DrawLine(start.X, start.Y, end.X, end.Y);
        }

        public virtual ContentContext DrawLine(Dalronia.Core.Point start, Dalronia.Core.Point end)
        {
            return DrawLine(start.X, start.Y, end.X, end.Y);
        }

        /// <summary>
        /// Draws multiline.
        /// </summary>
        /// <param name="points">Array of doubles [x1,y1, x2,y2, ].</param>
        public virtual ContentContext PolyLine(params double[] points)
        {
            // An odd-length or empty array draws nothing. With six values: MoveTo(p0, p1), then
            // LineTo(p2, p3) and LineTo(p4, p5).
            if ((points.Length % 2 == 0) && (points.Length > 0))
            {
                MoveTo(points[0], points[1]);
                for (int i = 1; i < points.Length / 2; i++)
                {
                    LineTo(points[2 * i], points[(2 * i) + 1]);
                }
            }
            return this;
        }

        public virtual ContentContext AddRectangle(double x, double y, double width, double height)
        {
            return this;
        }

        public ContentContext AddRectangle(Dalronia.Core.Rectangle2 rect)
        {
            // Left and Bottom are passed as the origin, so the rectangle extends upward from its
            // bottom edge.
            return AddRectangle(rect.Left, rect.Bottom, rect.Width, rect.Height);
        }

        public virtual ContentContext CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            return this;
        }

        public ContentContext CurveTo(Dalronia.Core.Point2D control1, Dalronia.Core.Point2D control2, Dalronia.Core.Point2D end)
        {
            return CurveTo(control1.X, control1.Y, control2.X, control2.Y, end.X, end.Y);
        }

        /// <summary>
        /// Draws ellipse.
        /// </summary>
        public virtual ContentContext AddEllipse(double x, double y, double width, double height)
        {
            return AddEllipse(x, y, width, height, this);
        }

        public static ContentContext AddEllipse(double x, double y, double width, double height, ContentContext context)
        {
            // Turns the bounding box into a centre and radii. x=0, y=0, width=20, height=10 gives
            // centre (10, 5), rx=10, ry=5, kx≈5.52, ky≈2.76.
            width /= 2;
            height /= 2;
            x += width;
            y += height;
            double kx = width * BezierKappa;
            double ky = height * BezierKappa;
            // Four cubic quarters start at the leftmost point and run through bottom, right and
            // top back to the start. MoveTo opens a new subpath, and the path is not closed here.
            return context.MoveTo(x - width, y).CurveTo(x - width, y - ky, x - kx, y - height, x, y - height).CurveTo(x + kx, y - height, x + width, y - ky, x + width, y).CurveTo(x + width, y + ky, x + kx, y + height, x, y + height).CurveTo(x - kx, y + height, x - width, y + ky, x - width, y);
        }

        /// <summary>
        /// Draws an arc by the ellipse curve (a non-rotatable ellipse).
        /// The arc starts in the angle startAngle to the ellipse, and extends almost to the angle endAngle.
        /// These angles are measured counter clockwise from the axis parallel x.
        /// </summary>
        /// <param name="x">The center coordinate x.</param>
        /// <param name="y">The center coordinate y.</param>
        /// <param name="width">The ellipse width.</param>
        /// <param name="height">The ellipse height.</param>
        /// <param name="startAngle">The angle at which the arc begins in rad.</param>
        /// <param name="endAngle">The angle at which it ends the arc in rad.</param>
        /// <returns>The context (for linking).</returns>
        public virtual ContentContext AddArc(double x, double y, double width, double height, double startAngle, double endAngle)
        {
            return AddArc(x, y, width, height, startAngle, endAngle, this);
        }

        /// <summary>
        /// Draws an arc by the ellipse curve (a non-rotatable ellipse).
        /// The arc starts in the angle startAngle to the ellipse, and extends almost to the angle endAngle.
        /// These angles are measured counter clockwise from the axis parallel x.
        /// In this case, the function AddArc(..,..,..,..,..,..,..) does not determine the initial position of the pen on the curve, but connects it to the curve by a line segment.
        /// </summary>
        /// <param name="x">The center coordinate x.</param>
        /// <param name="y">The center coordinate y.</param>
        /// <param name="width">The ellipse width.</param>
        /// <param name="height">The ellipse height.</param>
        /// <param name="startAngle">The angle at which the arc begins in rad.</param>
        /// <param name="endAngle">The angle at which it ends the arc in rad.</param>
        /// <param name="context">The context (for linking).</param>
        /// <returns>The context (for linking).</returns>
        public static ContentContext AddArc(double x, double y, double width, double height, double startAngle, double endAngle, ContentContext context)
        {
            double rx = width / 2;
            double ry = height / 2;
            // Brings both angles into [-π, π) so the tests below see one representation. π itself
            // comes out as -π, and 7π/2 becomes -π/2 after two steps. Angles must be finite: an
            // infinite angle never leaves these loops. Each loop runs once per 2π of excess.
            while (endAngle <= -Math.PI)
            {
                endAngle += 2 * Math.PI;
            }
            while (endAngle >= Math.PI)
            {
                endAngle -= 2 * Math.PI;
            }
            while (startAngle <= -Math.PI)
            {
                startAngle += 2 * Math.PI;
            }
            while (startAngle >= Math.PI)
            {
                startAngle -= 2 * Math.PI;
            }

            // Some start and end combinations are split into two recursive calls. The inner call
            // draws the first piece and returns the context the outer call continues from, so the
            // pieces are emitted in order. The second piece's LineTo lands on the point where the
            // first ended.
            if (startAngle < 0)
            {
                if (!(endAngle > startAngle) || !(endAngle < startAngle + Math.PI))
                {
                    return AddArc(x, y, width, height, startAngle / 2 + endAngle / 2, endAngle, AddArc(x, y, width, height, startAngle, startAngle / 2 + endAngle / 2, context));
                }
            }
            if (startAngle > 0)
            {
                if (endAngle > startAngle - Math.PI && endAngle < startAngle)
                {
                    return AddArc(x, y, width, height, startAngle / 2 + endAngle / 2 + Math.PI, endAngle, AddArc(x, y, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, context));
                }
            }

            double sx = rx * Math.Cos(startAngle);
            double sy = ry * Math.Sin(startAngle);
            double ex = rx * Math.Cos(endAngle);
            double ey = ry * Math.Sin(endAngle);

            // LineTo rather than MoveTo, so the arc continues the current subpath and a current
            // point must already exist.
            context.LineTo(x + sx, y + sy);

            // Handle length per unit radius for one cubic piece, from the sweep d = endAngle -
            // startAngle. For d = π/2: sin d = 1, tan(d/2) = 1, so k = (√7 - 1)/3 ≈ 0.549, close
            // to BezierKappa. On a clockwise sweep sin d is negative, so k turns both handles the
            // other way along the tangent.
            double k = Math.Sin(endAngle - startAngle) / 3 * (Math.Sqrt(4 + 3 * Math.Pow(Math.Tan(endAngle / 2 - startAngle / 2), 2)) - 1);
            // Each handle is its endpoint moved k along the ellipse tangent (-rx sin a, ry cos a):
            // the first goes forward from the start, the second backward from the end.
            double c1x = sx - (k * rx * Math.Sin(startAngle));
            double c1y = sy + (k * ry * Math.Cos(startAngle));
            double c2x = ex + (k * rx * Math.Sin(endAngle));
            double c2y = ey - (k * ry * Math.Cos(endAngle));

            return context.CurveTo(x + c1x, y + c1y, x + c2x, y + c2y, x + ex, y + ey);
        }

        /// <summary>
        /// Draws an arc around the center (x, y) from the point (startX, startY) to the point (endX, endY); width and height set the ellipse size.
        /// Value of the angles is determined by the function atan2.
        /// </summary>
        /// <param name="x">Center x.</param>
        /// <param name="y">Center y.</param>
        /// <param name="width">Ellipse width.</param>
        /// <param name="height">Ellipse height.</param>
        /// <param name="startX">Start point x.</param>
        /// <param name="startY">Start point y.</param>
        /// <param name="endX">End point x.</param>
        /// <param name="endY">End point y.</param>
        /// <returns>The context (for linking).</returns>
        public virtual ContentContext AddArc(double x, double y, double width, double height, double startX, double startY, double endX, double endY)
        {
            return AddArc(x, y, width, height, startX, startY, endX, endY, this);
        }

        /// <summary>
        /// Draws an arc around the center (x, y) from the point (startX, startY) to the point (endX, endY); width and height set the ellipse size.
        /// Value of the angles is determined by the function atan2.
        /// </summary>
        /// <param name="x">Center x.</param>
        /// <param name="y">Center y.</param>
        /// <param name="width">Ellipse width.</param>
        /// <param name="height">Ellipse height.</param>
        /// <param name="startX">Start point x.</param>
        /// <param name="startY">Start point y.</param>
        /// <param name="endX">End point x.</param>
        /// <param name="endY">End point y.</param>
        /// <param name="context">The context (for linking).</param>
        /// <returns>The context (for linking).</returns>
        public static ContentContext AddArc(double x, double y, double width, double height, double startX, double startY, double endX, double endY, ContentContext context)
        {
            double rx = width / 2;
            double ry = height / 2;
            // Atan2 already returns angles within [-π, π], so no normalization loop is needed
            // here.
            double startAngle = Math.Atan2(startY - y, startX - x);   // Возвращают в значение типа double арктангенс от y / x,
            double endAngle = Math.Atan2(endY - y, endX - x);   // используя знак обоих аргументов для определения квадранта результата
            if (startAngle < 0)
            {
                if (!(endAngle > startAngle) || !(endAngle < startAngle + Math.PI))
                {
                    // After a split, both pieces go through the angle overload. The path then ends
                    // on the ellipse at endAngle, not at (endX, endY) as given.
                    return AddArc(x, y, width, height, startAngle / 2 + endAngle / 2 + Math.PI, endAngle, AddArc(x, y, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, context));
                }
            }
            if (startAngle > 0)
            {
                if (endAngle > startAngle - Math.PI && endAngle < startAngle)
                {
                    return AddArc(x, y, width, height, startAngle / 2 + endAngle / 2 + Math.PI, endAngle, AddArc(x, y, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, context));
                }
            }

            // Without a split, the curve starts and ends exactly at the given points even if they
            // are off the ellipse. rx and ry only scale the handles.
            double sx = startX - x;
            double sy = startY - y;
            double ex = endX - x;
            double ey = endY - y;

            context.LineTo(x + sx, y + sy);

            double k = Math.Sin(endAngle - startAngle) / 3 * (Math.Sqrt(4 + (3 * Math.Pow(Math.Tan((endAngle / 2) - (startAngle / 2)), 2))) - 1);
            double c1x = sx - (k * rx * Math.Sin(startAngle));
            double c1y = sy + (k * ry * Math.Cos(startAngle));
            double c2x = ex + (k * rx * Math.Sin(endAngle));
            double c2y = ey - (k * ry * Math.Cos(endAngle));

            return context.CurveTo(x + c1x, y + c1y, x + c2x, y + c2y, x + ex, y + ey);
        }

        /// <summary>
        /// Draws an arc around the center (x, y) from the point (startX, startY) to the point (endX, endY); width and height set the ellipse size.
        /// Value of the angles is determined by the function atan2.
        /// </summary>
        /// <param name="x">Center x.</param>
        /// <param name="y">Center y.</param>
        /// <param name="width">Ellipse width.</param>
        /// <param name="height">Ellipse height.</param>
        /// <param name="startX">Start point x.</param>
        /// <param name="startY">Start point y.</param>
        /// <param name="endX">End point x.</param>
        /// <param name="endY">End point y.</param>
        /// <returns>The context (for linking).</returns>
        public virtual ContentContext AddArcReversed(double x, double y, double width, double height, double startX, double startY, double endX, double endY)
        {
            return AddArcReversed(x, y, width, height, startX, startY, endX, endY, this);
        }

        /// <summary>
        /// Draws an arc around the center (x, y) from the point (startX, startY) to the point (endX, endY); width and height set the ellipse size.
        /// Value of the angles is determined by the function atan2.
        /// </summary>
        /// <param name="x">Center x.</param>
        /// <param name="y">Center y.</param>
        /// <param name="width">Ellipse width.</param>
        /// <param name="height">Ellipse height.</param>
        /// <param name="startX">Start point x.</param>
        /// <param name="startY">Start point y.</param>
        /// <param name="endX">End point x.</param>
        /// <param name="endY">End point y.</param>
        /// <param name="context">The context (for linking).</param>
        /// <returns>The context (for linking).</returns>
        public static ContentContext AddArcReversed(double x, double y, double width, double height, double startX, double startY, double endX, double endY, ContentContext context)
        {
            double rx = width / 2;
            double ry = height / 2;
            double startAngle = Math.Atan2(startY - y, startX - x);   // Возвращают в значение типа double арктангенс от y / x,
            double endAngle = Math.Atan2(endY - y, endX - x);   // используя знак обоих аргументов для определения квадранта результата
            if (startAngle < 0 && endAngle > startAngle && endAngle < startAngle + Math.PI)
            {
                return AddArcReversed(x, y, width, height, startAngle / 2 + endAngle / 2, endAngle + Math.PI, AddArcReversed(x, y, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, context));
            }
            if (startAngle > 0)
            {
                if (!(endAngle > startAngle - Math.PI) || !(endAngle < startAngle))
                {
                    return AddArcReversed(x, y, width, height, startAngle / 2 + endAngle / 2 + Math.PI, endAngle, AddArcReversed(x, y, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, context));
                }
            }

            double sx = startX - x;
            double sy = startY - y;
            double ex = endX - x;
            double ey = endY - y;

            context.LineTo(x + sx, y + sy);

            // Only the split tests differ from AddArc. An unsplit piece is built by the same
            // formula.
            double k = Math.Sin(endAngle - startAngle) / 3 * (Math.Sqrt(4 + (3 * Math.Pow(Math.Tan((endAngle / 2) - (startAngle / 2)), 2))) - 1);
            double c1x = sx - (k * rx * Math.Sin(startAngle));
            double c1y = sy + (k * ry * Math.Cos(startAngle));
            double c2x = ex + (k * rx * Math.Sin(endAngle));
            double c2y = ey - (k * ry * Math.Cos(endAngle));

            return context.CurveTo(x + c1x, y + c1y, x + c2x, y + c2y, x + ex, y + ey);
        }

        /// <summary>
        /// Draws an arc by the ellipse curve (a non-rotatable ellipse).
        /// The arc starts in the angle startAngle to the ellipse, and extends almost to the angle endAngle.
        /// These angles are measured counter clockwise from the axis parallel x.
        /// </summary>
        /// <param name="x">The center coordinate x.</param>
        /// <param name="y">The center coordinate y.</param>
        /// <param name="width">The ellipse width.</param>
        /// <param name="height">The ellipse height.</param>
        /// <param name="startAngle">The angle at which the arc begins in rad.</param>
        /// <param name="endAngle">The angle at which it ends the arc in rad.</param>
        /// <returns>The context (for linking).</returns>
        public virtual ContentContext AddArcReversed(double x, double y, double width, double height, double startAngle, double endAngle)
        {
            return AddArcReversed(x, y, width, height, startAngle, endAngle, this);
        }

        /// <summary>
        /// Draws an arc by the ellipse curve (a non-rotatable ellipse).
        /// The arc starts in the angle startAngle to the ellipse, and extends almost to the angle endAngle.
        /// These angles are measured counter clockwise from the axis parallel x.
        /// In this case, the function AddArcReversed(..,..,..,..,..,..,..) does not determine the initial position of the pen on the curve, but connects it to the curve by a line segment.
        /// </summary>
        /// <param name="x">The center coordinate x.</param>
        /// <param name="y">The center coordinate y.</param>
        /// <param name="width">The ellipse width.</param>
        /// <param name="height">The ellipse height.</param>
        /// <param name="startAngle">The angle at which the arc begins in rad.</param>
        /// <param name="endAngle">The angle at which it ends the arc in rad.</param>
        /// <param name="context">The context (for linking).</param>
        /// <returns>The context (for linking).</returns>
        public static ContentContext AddArcReversed(double x, double y, double width, double height, double startAngle, double endAngle, ContentContext context)
        {
            double rx = width / 2;
            double ry = height / 2;
            while (endAngle <= -Math.PI)
            {
                endAngle += 2 * Math.PI;
            }
            while (endAngle >= Math.PI)
            {
                endAngle -= 2 * Math.PI;
            }
            while (startAngle <= -Math.PI)
            {
                startAngle += 2 * Math.PI;
            }
            while (startAngle >= Math.PI)
            {
                startAngle -= 2 * Math.PI;
            }

            if (startAngle < 0)
            {
                if (endAngle > startAngle && endAngle < startAngle + Math.PI)
                {
                    return AddArcReversed(x, y, width, height, startAngle / 2 + endAngle / 2, endAngle + Math.PI, AddArcReversed(x, y, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, context));
                }
            }
            if (startAngle > 0)
            {
                if (!(endAngle > startAngle - Math.PI) || !(endAngle < startAngle))
                {
                    return AddArcReversed(x, y, width, height, startAngle / 2 + endAngle / 2 + Math.PI, endAngle, AddArcReversed(x, y, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, context));
                }
            }

            double sx = rx * Math.Cos(startAngle);
            double sy = ry * Math.Sin(startAngle);
            double ex = rx * Math.Cos(endAngle);
            double ey = ry * Math.Sin(endAngle);

            context.LineTo(x + sx, y + sy);

            double k = Math.Sin(endAngle - startAngle) / 3 * (Math.Sqrt(4 + (3 * Math.Pow(Math.Tan((endAngle / 2) - (startAngle / 2)), 2))) - 1);
            double c1x = sx - (k * rx * Math.Sin(startAngle));
            double c1y = sy + (k * ry * Math.Cos(startAngle));
            double c2x = ex + (k * rx * Math.Sin(endAngle));
            double c2y = ey - (k * ry * Math.Cos(endAngle));

            return context.CurveTo(x + c1x, y + c1y, x + c2x, y + c2y, x + ex, y + ey);
        }

        public ContentContext AddEllipse(Dalronia.Core.Rectangle2 rect)
        {
            // Left and Bottom are the box origin, as in AddRectangle.
            return AddEllipse(rect.Left, rect.Bottom, rect.Width, rect.Height);
        }

        public virtual ContentContext AddCircle(double x, double y, double radius)
        {
            return AddCircle(x, y, radius, this);
        }

        public static ContentContext AddCircle(double x, double y, double radius, ContentContext context)
        {
              // Unlike AddEllipse, x and y are the centre. For radius 10 the handles sit 5.52 from
              // each point where the curve meets an axis.
              double k = radius * BezierKappa;
            return context.MoveTo(x-radius,y).CurveTo(x-radius,y-k,x-k,y-radius, x,y-radius).
                            CurveTo(x+k, y-radius, x+radius,y-k, x+radius, y).
                            CurveTo(x+radius,y+k, x+k,y+radius, x,y+radius).
                            CurveTo(x-k,y+radius, x-radius,y+k, x-radius,y);
        }

        public ContentContext AddCircle(Dalronia.Core.Circle circle)
        {
            return AddCircle(circle.X, circle.Y, circle.Radius);
        }

        public virtual ContentContext ClosePath()
        {
            return this;
        }

        public virtual ContentContext PaintPath(PageFlags brush)
        {
            return this;
        }

        public virtual ContentContext SetFont(Dalronia.Drawing.Fonts.IFont font, double fontSize)
        {
            CurrentState.Text.Font = font;
            CurrentState.Text.FontSize = fontSize;
            return this;
        }

        public virtual ContentContext SetTextMatrix(AffineMatrix matrix)
        {
            CurrentState.Text.Matrix = matrix;
            return this;
        }

        public virtual ContentContext MoveTextPosition(double x, double y)
        {
            // Translates by the difference from the current offset, treating (x, y) as a target
            // position rather than a step. Offset (100, 700) with MoveTextPosition(100, 686) gives a
            // translation of (0, -14).
            CurrentState.Text.Matrix.Multiply(new AffineMatrix(1, 0, 0, 1, x - CurrentState.Text.Matrix.OffsetX, y - CurrentState.Text.Matrix.OffsetY));
            return this;
        }

        public virtual ContentContext SetTextRenderMode(PageFlags brush)
        {
            CurrentState.Text.RenderMode = brush;
            return this;
        }

        public virtual ContentContext SetCharacterSpacing(double spacing)
        {
            CurrentState.Text.CharSpacing = spacing;
            return this;
        }

        public virtual ContentContext SetWordSpacing(double spacing)
        {
            CurrentState.Text.WordSpacing = spacing;
            return this;
        }

        public virtual ContentContext SetLeading(double leading)
        {
            CurrentState.Text.Leading = leading;
            return this;
        }

        public virtual ContentContext SetTextRise(double rise)
        {
            CurrentState.Text.Rise = rise;
            return this;
        }

        public virtual ContentContext SetHorizontalScale(double scale)
        {
            CurrentState.Text.HorizontalScale = scale;
            return this;
        }

        public virtual ContentContext ShowText(string text)
        {
            return this;
        }

        public virtual ContentContext ShowText(ArrayList texts, ArrayList offsets)
        {
            return this;
        }

        public virtual ContentContext DrawImage(string fileName, Dalronia.Core.Rectangle2 bounds)
        {
            // Image.FromFile throws FileNotFoundException for a missing file and
            // OutOfMemoryException for an unrecognized format. Nothing here catches them.
            return DrawImage(System.Drawing.Image.FromFile(fileName), bounds);
        }

        public virtual ContentContext DrawImage(System.Drawing.Image image, Dalronia.Core.Rectangle2 bounds)
        {
            return this;
        }

        public virtual void Begin()
        {
            // Saves the level that was current and a shallow copy of the rules stack, so End can
            // restore both. ParentContexts and OperationSnapshots grow and shrink together, one
            // entry per Begin.
            ParentContexts.Push(ParentElement.CurrentLevel);
            OperationSnapshots.Push(PendingOperations.Clone());
            if (ParentElement.CurrentLevel != null)
            {
                // The parent's state is copied into this level's state before this level becomes
                // current.
                ApplyState(ParentElement.CurrentLevel.CurrentState);
                // Rules already on this level are keyed in a Hashtable, so a parent rule is
                // inherited at most once. Duplicates are found through the rule's Equals and
                // GetHashCode.
                Hashtable known = new Hashtable();
                foreach (Content.IVisibilityRule rule in PendingOperations)
                {
                    known[rule] = true;
                }
                // Stack enumerates from the top, so inherited rules arrive reversed. A parent
                // stack with A on top of B ends here with B on top of A.
                foreach (Content.IVisibilityRule parentRule in ParentElement.CurrentLevel.PendingOperations)
                {
                    if (!known.ContainsKey(parentRule))
                    {
                        BeginOptionalContent(parentRule);
                    }
                }
            }
            ParentElement.SetCurrentLevel(this);
        }

        public virtual void End()
        {
            // Only counts are compared. Every rule pushed since Begin, inherited or added, is
            // ended from the top, and EndOptionalContent pops it, until the count matches the
            // snapshot. End without a matching Begin throws InvalidOperationException from Pop.
            Stack snapshot = OperationSnapshots.Pop() as Stack;
            while (snapshot.Count < PendingOperations.Count)
            {
                EndOptionalContent(PendingOperations.Peek() as Content.IVisibilityRule);
            }
            // The previous level becomes current only after this level's rules are trimmed.
            ParentElement.SetCurrentLevel(ParentContexts.Pop() as ContentContext);
        }

        public virtual ContentContext BeginOptionalContent(Content.IVisibilityRule rule)
        {
            PendingOperations.Push(rule);
            return this;
        }

        public virtual ContentContext EndOptionalContent(Content.IVisibilityRule rule)
        {
            // Removes the rule only when that same reference is on top; otherwise nothing changes.
            // Peek throws InvalidOperationException on an empty stack.
            if (PendingOperations.Peek() as Content.IVisibilityRule == rule)
            {
                PendingOperations.Pop();
            }
            return this;
        }

        public PenStyle State
        {
            get
            {
                return CurrentState;
            }
        }

        public Stack Operations
        {
            get
            {
                // Returns the live stack; pushing on it directly bypasses BeginOptionalContent and any
                // override of it.
                return PendingOperations;
            }
        }

        public OutlineLevel Level
        {
            get
            {
                return ContentLevel;
            }
        }

        #region Члены IDisposable

        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Only sets the flag, so a second Dispose does nothing. Callers reach it only
                // through IDisposable, because the public member is an explicit implementation.
                disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Shared by AddEllipse and AddCircle; being static and not readonly, a change affects
        /// every context.
        /// </summary>
        protected static double BezierKappa = 0.552; // Value is (4/3)*tan(1/4*PI/2);
    }
}
