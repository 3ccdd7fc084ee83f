/*
 * Records the current point and the start of the current subpath as drawing calls arrive, without
 * storing any geometry. MoveTo sets both points, LineTo and CurveTo move only the current point,
 * and ClosePath returns the current point to the start. The shape methods pass the builder itself
 * to the PathSinkShapes helpers, so any calls those helpers make on the sink reach these virtual
 * methods, where subclasses can intercept them.
 */
namespace Dalronia.Drawing.Sinks
{
	using Utils = Dalronia.Drawing.Sinks.PathSinkShapes;

	internal class PathBuilder : IPathSink<double>
	{
		public virtual void MoveTo(double x, double y)
		{
			// Both points are set here, so a later ClosePath returns to this point.
			originX = currentX = x;
			originY = currentY = y;
		}
		public virtual void LineTo(double x, double y)
		{
			currentX = x;
			currentY = y;
		}

		public virtual void Rect(double x, double y, double width, double height)
		{
			Utils.Rect(this, x, y, width, height);
		}
		public virtual void RoundedRect(double x, double y, double width, double height, double rx, double ry)
		{
			Utils.RoundedRect(this, x, y, width, height, rx, ry);
		}

		public virtual void Circle(double x, double y, double r)
		{
			Utils.Circle(this, x, y, r);
		}
		public virtual void Arc(double x, double y, double r, double startAngle, double endAngle, bool anticlockwise)
		{
			Utils.Arc(this, x, y, r, startAngle, endAngle, anticlockwise);
		}

		public virtual void Ellipse(double x, double y, double rx, double ry)
		{
			Utils.Ellipse(this, x, y, rx, ry);
		}
		public virtual void EllipticArc(double x, double y, double rx, double ry, double startAngle, double endAngle, bool anticlockwise)
		{
			Utils.EllipticArc(this, x, y, rx, ry, startAngle, endAngle, anticlockwise);
		}
		public virtual void ArcTo(
			double x1, double y1,
			double x2, double y2,
			double rx, double ry,
			double rotation,
			bool largeArc,
			bool sweep)
		{
			Utils.ArcTo(this, x1, y1, x2, y2,
				rx, ry, rotation,
				largeArc, sweep);
		}

		/// <summary>
		/// Only the end point changes the tracked position; the two control points are not used.
		/// </summary>
		public virtual void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			currentX = x3;
			currentY = y3;
		}
		public virtual void QuadTo(double x1, double y1, double x2, double y2)
		{
			Utils.QuadTo(this, x1, y1, x2, y2);
		}

		public virtual void ClosePath()
		{
			currentX = originX;
			currentY = originY;
		}
		public virtual void EndPath()
		{ }

		/// <summary>
		/// The four bounds properties expose the two tracked points directly, with no min or max
		/// comparison: MaxX and MaxY read and write the current point, and MinX and MinY read and
		/// write the subpath start.
		/// </summary>
		public virtual double MaxX
		{
			get
			{
				return currentX;
			}
			set
			{
				currentX = value;
			}
		}
		public virtual double MaxY
		{
			get
			{
				return currentY;
			}
			set
			{
				currentY = value;
			}
		}
		public virtual double MinX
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
		public virtual double MinY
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

		/// <summary>
		/// All four values are 0 until the first MoveTo.
		/// </summary>
		protected double currentX = default (double);
		protected double currentY = default (double);
		protected double originX = default (double);
		protected double originY = default (double);
	}
}
