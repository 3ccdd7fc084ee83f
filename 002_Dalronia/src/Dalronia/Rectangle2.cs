/*
 * Mutable axis-aligned rectangle stored as two corners (x1, y1) and (x2, y2), kept in whatever
 * order they were given. Left, Right, Bottom, Top, Width and Height sort the corners out with min,
 * max and absolute value. Infinite() starts an empty box that Include and IncludeStroke grow point
 * by point. TryParse and ToString both use the text form left, bottom, width, height.
 */
using System;
using Dalronia.LineInfo;
using Dalronia.Publisher.Helpers;
using ParseContext = Dalronia.Xml.ParseContext;
using Formatter = Dalronia.StringFormatter;

namespace Dalronia
{
	internal class Rectangle2 : IGeometry, IShape
	{
		/// <summary>
		/// These are not readonly: Include changes them in place. Because BBox and the identity
		/// Transform return this, the change shows through every holder of the reference.
		/// </summary>
		private double x1, y1, x2, y2;

		public Rectangle2(double x1, double y1, double x2, double y2)
		{
			this.x1 = x1; this.y1 = y1;
			this.x2 = x2; this.y2 = y2;
		}

		public static bool TryParse(ParseContext reader, out Rectangle2 result)
		{
			result = null;

			if (reader == null)
			{
				return false;
			}

			int position = 0;
			double left, bottom, width, height;
			// Succeeds only if four numbers are read and the final HasMore is false; any failed
			// step leaves result null.
			if (
				reader.HasMore(ref position)
				&& reader.TryReadNumber(ref position, out left)
				&& reader.HasMore(ref position)
				&& reader.TryReadNumber(ref position, out bottom)
				&& reader.HasMore(ref position)
				&& reader.TryReadNumber(ref position, out width)
				&& reader.HasMore(ref position)
				&& reader.TryReadNumber(ref position, out height)
				&& !reader.HasMore(ref position))
			{
				// Width and height are added to the first corner, so "1 2 3 4" gives corners (1,2)
				// and (4,6).
				result = new Rectangle2(left, bottom, left + width, bottom + height);

				return true;
			}

			return false;
		}

		public static Rectangle2 Infinite()
		{
			// The minimum starts at +∞ and the maximum at −∞, so the first Include of (3,5) makes
			// the box exactly (3,5,3,5).
			return new Rectangle2(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);
		}

		public static Rectangle2 Undefined()
		{
			// Math.Min and Math.Max return NaN when either argument is NaN, so Include never grows
			// an Undefined box.
			return new Rectangle2(double.NaN, double.NaN, double.NaN, double.NaN);
		}

		public static bool HasInfinity(Rectangle2 rectangle)
		{
			// True while a coordinate still holds its Infinite() starting value, such as before
			// any Include.
			return double.IsPositiveInfinity(rectangle.x1) || double.IsPositiveInfinity(rectangle.y1) || double.IsNegativeInfinity(rectangle.x2) || double.IsNegativeInfinity(rectangle.y2);
		}

		public void Include(Vector point)
		{
			// Treats (x1, y1) as the low corner and (x2, y2) as the high corner.
			x1 = Math.Min(point.X, x1);
			y1 = Math.Min(point.Y, y1);
			x2 = Math.Max(point.X, x2);
			y2 = Math.Max(point.Y, y2);
		}

		public double Left
		{
			get { return Math.Min(x1, x2); }
		}

		public double Right
		{
			get { return Math.Max(x1, x2); }
		}

		public double Bottom
		{
			get { return Math.Min(y1, y2); }
		}

		public double Top
		{
			get { return Math.Max(y1, y2); }
		}

		public double Width
		{
			get { return Math.Abs(x1 - x2); }
		}

		public double Height
		{
			get { return Math.Abs(y1 - y2); }
		}

		double IGeometry.X1
		{
			get { return x1; }
		}

		double IGeometry.Y1
		{
			get { return y1; }
		}

		double IGeometry.X2
		{
			get { return x2; }
		}

		double IGeometry.Y2
		{
			// The corners are listed as (x1, y1), (x2, y1), (x2, y2), (x1, y2), so Y2 is y1.
			get { return y1; }
		}

		double IGeometry.X3
		{
			get { return x2; }
		}

		double IGeometry.Y3
		{
			get { return y2; }
		}

		double IGeometry.X4
		{
			get { return x1; }
		}

		double IGeometry.Y4
		{
			get { return y2; }
		}

		Rectangle2 IGeometry.BBox
		{
			get { return this; }
		}

		IGeometry IGeometry.Transform(double scaleX, double scaleY, double offsetX, double offsetY)
		{
			return this.Transform(scaleX, scaleY, offsetX, offsetY);
		}

		public Rectangle2 Transform(double scaleX, double scaleY, double offsetX, double offsetY)
		{
			if (scaleX == 1 && scaleY == 1 && offsetX == 0 && offsetY == 0) return this;
			return new Rectangle2(x1 * scaleX + offsetX, y1 * scaleY + offsetY, x2 * scaleX + offsetX, y2 * scaleY + offsetY);
		}

		public bool Equals(Rectangle2 rectangle)
		{
			if (object.ReferenceEquals(rectangle, null))
			{
				return false;
			}

			// Because double.Equals is used, two Undefined() rectangles compare equal.
			return object.ReferenceEquals(rectangle, this) || (x1.Equals(rectangle.x1) && y1.Equals(rectangle.y1) && x2.Equals(rectangle.x2) && y2.Equals(rectangle.y2));
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as Rectangle2);
		}

		public override int GetHashCode()
		{
			return x1.GetHashCode() ^ y1.GetHashCode() ^ x2.GetHashCode() ^ y2.GetHashCode();
		}

		public override string ToString()
		{
			return Formatter.Format<double, double, double, double>("{0} {1} {2} {3}", this.Left, this.Bottom, this.Width, this.Height);
		}

		public void IncludeStroke(Vector start, Vector end, double width)
		{
			// With no end point, or an end equal to start, a square of side width is centred on start.
			if (end.HasNaN() || (end.X == start.X && end.Y == start.Y))
			{
				// For start (0,0) and width 2, this includes (1,1) and (-1,-1).
				Include(new Vector(start.X + width / 2, start.Y + width / 2));
				Include(new Vector(start.X - width / 2, start.Y - width / 2));
			}
			else
			{
				// b and cos are the sine and cosine of the stroke direction. The four points are
				// offset by half the width at right angles at each end. Start and end differ
				// here, so l is not 0.
				double l = Math.Sqrt((end.Y - start.Y) * (end.Y - start.Y) + (end.X - start.X) * (end.X - start.X));
				double b = (end.Y - start.Y) / l;
				double cos = (end.X - start.X) / l;

				// For a stroke from (0,0) to (4,0) with width 2, l is 4, b is 0 and cos is 1,
				// which gives (0,-1), (0,1), (4,-1) and (4,1).
				Include(new Vector(start.X + width / 2 * b, start.Y - width / 2 * cos));

				Include(new Vector(start.X - width / 2 * b, start.Y + width / 2 * cos));

				Include(new Vector(end.X + width / 2 * b, end.Y - width / 2 * cos));

				Include(new Vector(end.X - width / 2 * b, end.Y + width / 2 * cos));

			}
		}
	}
}
