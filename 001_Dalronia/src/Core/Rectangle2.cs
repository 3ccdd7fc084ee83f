using System;

namespace Dalronia.Core
{
	/// <summary>
	/// A rectangle given by its left, bottom, right and top edges, as the caller passes them. The
	/// edges are kept as given, so a rectangle built with bottom above top maps with its y axis
	/// flipped, and Width or Height can then be negative.
	/// </summary>
	internal class Rectangle2
	{
		private double left, bottom, right, top;

		public Rectangle2(double left, double bottom, double right, double top)
		{
			this.left = left;
			this.bottom = bottom;
			this.right = right;
			this.top = top;
		}

		public Rectangle2() { }

		public Rectangle2(Rectangle2 other) { CopyFrom(other); }

		public double Left { get { return left; } set { left = value; } }
		public double Bottom { get { return bottom; } set { bottom = value; } }
		public double Right { get { return right; } set { right = value; } }
		public double Top { get { return top; } set { top = value; } }

		/// <summary>
		/// Other names of the edges, as code that grows a rectangle point by point uses them.
		/// </summary>
		public double MinX { get { return left; } set { left = value; } }
		public double MaxX { get { return right; } set { right = value; } }
		public double MinY { get { return bottom; } set { bottom = value; } }
		public double MaxY { get { return top; } set { top = value; } }

		public double Width { get { return right - left; } }
		public double Height { get { return top - bottom; } }

		/// <summary>
		/// Takes the four edges of the other rectangle.
		/// </summary>
		public void CopyFrom(Rectangle2 other)
		{
			left = other.left;
			bottom = other.bottom;
			right = other.right;
			top = other.top;
		}

		/// <summary>
		/// True when the point lies inside or on an edge, whichever way round the edges were given.
		/// </summary>
		public bool Contains(double x, double y)
		{
			return x >= Math.Min(left, right) && x <= Math.Max(left, right)
				&& y >= Math.Min(bottom, top) && y <= Math.Max(bottom, top);
		}

		/// <summary>
		/// The GDI+ rectangle with the same corners: X is Left, Y is Bottom.
		/// </summary>
		public static implicit operator System.Drawing.RectangleF(Rectangle2 rect)
		{
			return new System.Drawing.RectangleF((float)rect.left, (float)rect.bottom, (float)rect.Width, (float)rect.Height);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0} {1} {2} {3}]", left, bottom, right, top);
		}
	}
}
