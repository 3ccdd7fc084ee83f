/*
 * Tracks a current point and a path origin in doubles, and hands each shape request to a static
 * Utils helper along with this builder. SetOrigin sets both the origin and the current point.
 * MoveTo and SetLastPoint move only the current point, and ResetToOrigin copies the origin back
 * into it, so SetOrigin has to run first for ResetToOrigin to return a chosen point. Every member
 * is virtual, so a derived builder can replace any step.
 */
namespace Dalronia.Drawing
{
    public class PathBuilder : IPathBuilder<double>
    {
        /// <summary>
        /// Current point, written directly by SetOrigin, MoveTo, SetLastPoint, ResetToOrigin and
        /// the LastX/LastY setters.
        /// </summary>
        protected double lastX;
        protected double lastY;
        /// <summary>
        /// Origin that ResetToOrigin returns to; within this class only SetOrigin and the
        /// OriginX/OriginY setters change it, and MoveTo leaves it alone.
        /// </summary>
        protected double originX;
        protected double originY;

        public virtual void SetOrigin(double x, double y)
        {
            originX = lastX = x;
            originY = lastY = y;
        }

        public virtual void MoveTo(double x, double y)
        {
            lastX = x;
            lastY = y;
        }

        /// <summary>
        /// Passes the four coordinates unchanged to Utils.AddRectangle with this builder as the
        /// first argument; no field is touched here.
        /// </summary>
        public virtual void LineTo(double x1, double y1, double x2, double y2)
        {
            Utils.AddRectangle(this, x1, y1, x2, y2);
        }

        public virtual void CubicCurveTo(double x1, double y1,
            double x2, double y2, double x3, double y3)
        {
            Utils.AddRoundedRectangle(this, x1, y1, x2, y2, x3, y3);
        }

        public virtual void AddCircle(double x, double y, double radius)
        {
            Utils.AddCircle(this, x, y, radius);
        }

        public virtual void AddArc(double x, double y,
            double radius, double startAngle, double endAngle, bool anticlockwise)
        {
            Utils.AddCircleArc(this, x, y, radius, startAngle, endAngle, anticlockwise);
        }

        public virtual void AddRectangle(double x, double y, 
                    double width, double height)
        {
            Utils.AddEllipse(this, x, y, width, height);
        }

        public virtual void AddRoundedRectangle(double x, double y,
            double width, double height, double startAngle, double endAngle, bool anticlockwise)
        {
            Utils.AddEllipseArc(this, x, y, width, height, startAngle, endAngle, anticlockwise);
        }

        public virtual void AddSvgArc(double x1, double y1,
            double x2, double y2, double radiusX, double radiusY,
            double rotation, bool largeArc, bool sweep)
        {
            Utils.AddSvgArc(this, x1, y1, x2, y2, radiusX,
                radiusY, rotation, largeArc, sweep);
        }

        /// <summary>
        /// Keeps only the end point and ignores both control points, so SetLastPoint(0, 0, 5, 5,
        /// 10, 20) leaves lastX at 10 and lastY at 20.
        /// </summary>
        public virtual void SetLastPoint(double controlX1, double controlY1,
            double controlX2, double controlY2, double x, double y)
        {
            lastX = x;
            lastY = y;
        }

        public virtual void QuadraticCurveTo(double controlX, double controlY,
            double x, double y)
        {
            Utils.AddQuadBezier(this, controlX, controlY, x, y);
        }

        public virtual void ResetToOrigin()
        {
            lastX = originX;
            lastY = originY;
        }

        /// <summary>
        /// Empty here, so closing a path neither returns the current point to the origin nor
        /// changes any other state; a derived builder can override it.
        /// </summary>
        public virtual void ClosePath()
        {
        }

        public virtual double LastX
        {
            get
            {
                return lastX;
            }
            set
            {
                lastX = value;
            }
        }

        public virtual double LastY
        {
            get
            {
                return lastY;
            }
            set
            {
                lastY = value;
            }
        }

        public virtual double OriginX
        {
            get
            {
                return originX;
            }
            set
            {
                originX = value;
            }
        }

        public virtual double OriginY
        {
            get
            {
                return originY;
            }
            set
            {
                originY = value;
            }
        }
    }
}
