/*
 * Immutable four-corner shape for the IGeometry interface. It keeps the corners as given, derives
 * an axis-aligned bounding box from them, scales and shifts each corner in Transform, and compares
 * by all eight coordinates.
 */
using System;
using Dalronia.Publisher.Helpers;

namespace Dalronia
{
	internal class Quad : IGeometry
	{
		private readonly double x1, y1, x2, y2, x3, y3, x4, y4;
		public Quad(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
		{
			this.x1 = x1; this.y1 = y1;
			this.x2 = x2; this.y2 = y2;
			this.x3 = x3; this.y3 = y3;
			this.x4 = x4; this.y4 = y4;
		}

		public double X1 { get { return x1; } }
		public double Y1 { get { return y1; } }
		public double X2 { get { return x2; } }
		public double Y2 { get { return y2; } }
		public double X3 { get { return x3; } }
		public double Y3 { get { return y3; } }
		public double X4 { get { return x4; } }
		public double Y4 { get { return y4; } }

		public Rectangle2 BBox
		{
			get
			{
				// Takes the smallest and largest x and y over the four corners; corners (0,0),
				// (2,1), (3,4) and (-1,2) give the box from (-1,0) to (3,4).
				return new Rectangle2(Math.Min(Math.Min(x1, x2), Math.Min(x3, x4)),
									Math.Min(Math.Min(y1, y2), Math.Min(y3, y4)),
									Math.Max(Math.Max(x1, x2), Math.Max(x3, x4)),
									Math.Max(Math.Max(y1, y2), Math.Max(y3, y4)));
			}
		}

		public IGeometry Transform(double scaleX, double scaleY, double offsetX, double offsetY)
		{
			// The identity transform returns this instance. Any other transform scales each
			// coordinate and then adds the offset, so x1 = 2 with scale 3 and offset 1 becomes 7.
			if (scaleX == 1 && scaleY == 1 && offsetX == 0 && offsetY == 0) return this;
			return new Quad(x1 * scaleX + offsetX, y1 * scaleY + offsetY, x2 * scaleX + offsetX, y2 * scaleY + offsetY, x3 * scaleX + offsetX, y3 * scaleY + offsetY, x4 * scaleX + offsetX, y4 * scaleY + offsetY);
		}

		public bool Equals(Quad other)
		{
			if (object.ReferenceEquals(other, null))
			{
				return false;
			}

			// double.Equals counts NaN as equal to NaN, unlike ==.
			return object.ReferenceEquals(other, this) || (x1.Equals(other.x1) && y1.Equals(other.y1) && x2.Equals(other.x2) && y2.Equals(other.y2) && x3.Equals(other.x3) && y3.Equals(other.y3) && x4.Equals(other.x4) && y4.Equals(other.y4));
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as Quad);
		}

		public override int GetHashCode()
		{
			// XOR ignores order, so quads holding the same eight coordinates in any arrangement
			// share a hash while still comparing unequal.
			return x1.GetHashCode() ^ y1.GetHashCode() ^ x2.GetHashCode() ^ y2.GetHashCode() ^ x3.GetHashCode() ^ y3.GetHashCode() ^ x4.GetHashCode() ^ y4.GetHashCode();
		}

		public override string ToString()
		{
			TextBuilder str;
			str = new TextBuilder();

			str.Append<double, double, double, double, double, double, double, double>("({0};{1}), ({2};{3}), ({4};{5}), ({6};{7})",
					x1, y1, x2, y2, x3, y3, x4, y4);

			return str.ToString();
		}
	}
}
