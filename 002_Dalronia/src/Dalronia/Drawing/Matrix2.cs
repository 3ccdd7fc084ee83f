using System;
using Dalronia.Xml;
using PageBounds = Dalronia.BoundingBox;

namespace Dalronia.Drawing
{
	/// <summary>
	/// A 2D affine transform [M11 M12 0; M21 M22 0; OffsetX OffsetY 1] that maps a point (x, y) to
	/// (x * M11 + y * M21 + OffsetX, x * M12 + y * M22 + OffsetY). A matrix is not changed once
	/// made: Multiply and Invert return new matrices.
	/// </summary>
	public class Matrix2
	{
		private readonly double m11, m12, m21, m22, offsetX, offsetY;

		/// <summary>The identity transform.</summary>
		public Matrix2()
			: this(1d, 0d, 0d, 1d, 0d, 0d)
		{
		}

		public Matrix2(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
		{
			this.m11 = m11;
			this.m12 = m12;
			this.m21 = m21;
			this.m22 = m22;
			this.offsetX = offsetX;
			this.offsetY = offsetY;
		}

		/// <summary>The linear part m11..m22 with the point as its offset (the SVG text renderer's glyph transforms).</summary>
		public Matrix2(double m11, double m12, double m21, double m22, Dalronia.PointD offset)
			: this(m11, m12, m21, m22, offset.X, offset.Y)
		{
		}

		public static Matrix2 Identity
		{
			get { return new Matrix2(); }
		}

		/// <summary>The GDI+ matrix of the same transform (single precision).</summary>
		public static explicit operator System.Drawing.Drawing2D.Matrix(Matrix2 matrix)
		{
			return new System.Drawing.Drawing2D.Matrix((float) matrix.m11, (float) matrix.m12, (float) matrix.m21, (float) matrix.m22, (float) matrix.offsetX, (float) matrix.offsetY);
		}

		public double M11
		{
			get { return m11; }
		}

		public double M12
		{
			get { return m12; }
		}

		public double M21
		{
			get { return m21; }
		}

		public double M22
		{
			get { return m22; }
		}

		public double OffsetX
		{
			get { return offsetX; }
		}

		public double OffsetY
		{
			get { return offsetY; }
		}

		public static bool IsIdentity(Matrix2 matrix)
		{
			return matrix.m11 == 1d && matrix.m12 == 0d && matrix.m21 == 0d && matrix.m22 == 1d
				&& matrix.offsetX == 0d && matrix.offsetY == 0d;
		}

		public static bool IsNullOrIdentity(Matrix2 matrix)
		{
			return matrix == null || IsIdentity(matrix);
		}

		/// <summary>True when any element is not a number (a transform built from an empty box).</summary>
		public static bool IsNaN(Matrix2 matrix)
		{
			return double.IsNaN(matrix.m11) || double.IsNaN(matrix.m12) || double.IsNaN(matrix.m21)
				|| double.IsNaN(matrix.m22) || double.IsNaN(matrix.offsetX) || double.IsNaN(matrix.offsetY);
		}

		/// <summary>The transform that applies <paramref name="first"/>, then <paramref name="second"/>.</summary>
		public static Matrix2 Multiply(Matrix2 first, Matrix2 second)
		{
			return new Matrix2(
				first.m11 * second.m11 + first.m12 * second.m21,
				first.m11 * second.m12 + first.m12 * second.m22,
				first.m21 * second.m11 + first.m22 * second.m21,
				first.m21 * second.m12 + first.m22 * second.m22,
				first.offsetX * second.m11 + first.offsetY * second.m21 + second.offsetX,
				first.offsetX * second.m12 + first.offsetY * second.m22 + second.offsetY);
		}

		/// <summary>
		/// Prepends: the result applies <paramref name="matrix"/> first, then this transform (as
		/// placing a marker: move it, then rotate it about its vertex).
		/// </summary>
		public Matrix2 Multiply(Matrix2 matrix)
		{
			return Multiply(matrix, this);
		}

		public Matrix2 Multiply(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
		{
			return Multiply(new Matrix2(m11, m12, m21, m22, offsetX, offsetY), this);
		}

		/// <summary>The inverse transform; null when the matrix cannot be inverted.</summary>
		public Matrix2 Invert()
		{
			double det = m11 * m22 - m12 * m21;
			if (det == 0d)
			{
				return null;
			}
			return new Matrix2(
				m22 / det, -m12 / det,
				-m21 / det, m11 / det,
				(m21 * offsetY - m22 * offsetX) / det,
				(m12 * offsetX - m11 * offsetY) / det);
		}

		public void Transform(ref double x, ref double y)
		{
			double newX = x * m11 + y * m21 + offsetX;
			y = x * m12 + y * m22 + offsetY;
			x = newX;
		}

		/// <summary>Maps a distance: the offsets do not apply.</summary>
		public void TransformDistance(ref double dx, ref double dy)
		{
			double newX = dx * m11 + dy * m21;
			dy = dx * m12 + dy * m22;
			dx = newX;
		}

		/// <summary>A length mapped through the matrix: the length of (length, 0) mapped without the offsets.</summary>
		public double TransformDistance(double length)
		{
			double dx = length, dy = 0d;
			TransformDistance(ref dx, ref dy);
			return Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>A matrix is not changed once made, so the copy is the matrix itself.</summary>
		public Matrix2 Clone()
		{
			return this;
		}

		/// <summary>True when every component of the two matrices differs by no more than tolerance.</summary>
		public bool Equals(Matrix2 other, double tolerance)
		{
			return other != null && Math.Abs(other.m11 - m11) <= tolerance && Math.Abs(other.m12 - m12) <= tolerance
				&& Math.Abs(other.m21 - m21) <= tolerance && Math.Abs(other.m22 - m22) <= tolerance
				&& Math.Abs(other.offsetX - offsetX) <= tolerance && Math.Abs(other.offsetY - offsetY) <= tolerance;
		}

		public static Matrix2 Translation(double dx, double dy)
		{
			return new Matrix2(1d, 0d, 0d, 1d, dx, dy);
		}

		/// <summary>Rotation by <paramref name="angle"/> radians about the point (x, y).</summary>
		public static Matrix2 CreateRotation(double angle, double x, double y)
		{
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			return new Matrix2(cos, -sin, sin, cos,
				x * (1d - cos) - y * sin,
				y * (1d - cos) + x * sin);
		}

		/// <summary>
		/// Maps <paramref name="source"/> onto <paramref name="dest"/> by scaling and moving only
		/// (source 0..10 onto 100..120 gives scale 2 and offset 100).
		/// </summary>
		internal static Matrix2 FromRectangles(PageBounds source, PageBounds dest)
		{
			double scaleX = dest.Width / source.Width;
			double scaleY = dest.Height / source.Height;
			return new Matrix2(scaleX, 0d, 0d, scaleY,
				dest.Left - source.Left * scaleX,
				dest.Bottom - source.Bottom * scaleY);
		}

		/// <summary>
		/// Reads six numbers "m11 m12 m21 m22 offsetX offsetY", separated by white space or commas,
		/// as written by the ALT writer. False, with the identity, when the text holds anything else.
		/// </summary>
		public static bool TryParse(ParseContext text, out Matrix2 result)
		{
			result = new Matrix2();
			if (text == null)
			{
				return false;
			}
			double[] values = new double[6];
			int position = 0;
			for (int i = 0; i < values.Length; i++)
			{
				if (i > 0 && !text.SkipOptionalSeparator(',', ref position))
				{
					return false;
				}
				if (!text.TryReadDouble(ref position, out values[i]))
				{
					return false;
				}
			}
			if (text.SkipWhitespace(ref position))
			{
				return false;
			}
			result = new Matrix2(values[0], values[1], values[2], values[3], values[4], values[5]);
			return true;
		}

		public override bool Equals(object obj)
		{
			Matrix2 other = obj as Matrix2;
			return other != null && other.m11 == m11 && other.m12 == m12 && other.m21 == m21
				&& other.m22 == m22 && other.offsetX == offsetX && other.offsetY == offsetY;
		}

		public override int GetHashCode()
		{
			return m11.GetHashCode() ^ m12.GetHashCode() ^ m21.GetHashCode() ^ m22.GetHashCode()
				^ offsetX.GetHashCode() ^ offsetY.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
				m11, m12, m21, m22, offsetX, offsetY);
		}
	}
}
