using Dalronia.Drawing;

namespace Dalronia.Xml.Svg
{
	/// <summary>
	/// Turns SVG coordinates (y down) into the target's (y up) by reflecting y about the line
	/// y = PageHeight / 2: a point's y becomes PageHeight - y, a vertical extent and an angle change
	/// sign. The arc flags are kept: the arc is drawn by Utils.AddSvgArc, which takes them in SVG's
	/// sense and turns them for the flipped frame itself (turned here as well, every arc came out as
	/// the other arc of the ellipse, mirrored). RenderContext sets PageHeight to the sum of the
	/// target's bottom and top (UpdatePageHeight).
	/// </summary>
	internal class MatrixMapping : IPathConverter<double, double>
	{
		public double PageHeight;

		// A matrix carried (the VML renderer's: a flip and scalings, no turn) maps the values in place of the flip.
		public double MapX(double value)
		{
			return transform == null ? value : transform.M11 * value + transform.OffsetX;
		}

		public double MapY(double value)
		{
			return transform == null ? PageHeight - value : transform.M22 * value + transform.OffsetY;
		}

		public double MapDeltaX(double value)
		{
			return transform == null ? value : transform.M11 * value;
		}

		public double MapDeltaY(double value)
		{
			return transform == null ? -value : transform.M22 * value;
		}

		public double MapSize(double value)
		{
			return transform == null ? value : transform.TransformDistance(value);
		}

		public double MapNegate(double value)
		{
			return transform == null || transform.M22 < 0 ? -value : value;
		}

		public bool MapFlag(bool value)
		{
			return value;
		}

		/// <summary>
		/// The box with both corners mapped.
		/// </summary>
		public BoundingBox TransformPoint(BoundingBox box)
		{
			return new BoundingBox(MapX(box.Left), MapY(box.Bottom), MapX(box.Right), MapY(box.Top));
		}

		/// <summary>
		/// A transform given in SVG coordinates, as it acts on target coordinates: unflip, apply,
		/// flip again.
		/// </summary>
		public Matrix2 Conjugate(Matrix2 matrix)
		{
			return ConjugateFlipped(matrix, PageHeight);
		}

		/// <summary>
		/// As Conjugate, for a transform whose input space is flipped about y = height / 2 instead
		/// (the unit square of an objectBoundingBox gradient is flipped with height 1).
		/// </summary>
		public Matrix2 ConjugateFlipped(Matrix2 matrix, double height)
		{
			Matrix2 unflip = new Matrix2(1d, 0d, 0d, -1d, 0d, height);
			Matrix2 flip = new Matrix2(1d, 0d, 0d, -1d, 0d, PageHeight);
			return Matrix2.Multiply(Matrix2.Multiply(unflip, matrix), flip);
		}

		/// <summary>
		/// The matrix the VML renderer (Layout.SvgRenderer) keeps on its mapping: its flip and the
		/// viewport scalings of the shapes it is inside, saved in each shape's state and put back
		/// when the shape ends. The SVG renderer never sets it.
		/// </summary>
		private Matrix2 transform;

		/// <summary>
		/// Puts back a matrix that GetTransform gave (null: none carried).
		/// </summary>
		public void SetTransform(Matrix2 matrix)
		{
			transform = matrix;
		}

		/// <summary>
		/// The matrix carried; the identity while none is (its M22 is then positive: the VML
		/// renderer's outermost viewport sets the flip).
		/// </summary>
		public Matrix2 GetTransform()
		{
			return transform ?? Matrix2.Identity;
		}

		/// <summary>
		/// Applies the matrix before the mapping as it stands: with no matrix carried yet, the
		/// mapping is the flip about y = PageHeight / 2.
		/// </summary>
		public void Concatenate(Matrix2 matrix)
		{
			transform = Matrix2.Multiply(matrix, transform ?? new Matrix2(1d, 0d, 0d, -1d, 0d, PageHeight));
		}
	}

	/// <summary>
	/// The mapping of the geometry pass (RenderShape in Geometry mode, the marker segments): the
	/// geometry stays in SVG user space, as in the Clip and Measure passes (IdentityMapping), because
	/// what is built from it (a marker's placement and clip, a text path's glyph positions) goes
	/// through AppendTransform, IntersectClip and ToDevicePoint, which flip SVG space themselves; a
	/// reflected copy put the markers off the page.
	/// </summary>
	internal sealed class NegatingMapping : IPathConverter<double, double>
	{
		public static readonly NegatingMapping Instance = new NegatingMapping();

		private NegatingMapping()
		{
		}

		public double MapX(double value)
		{
			return value;
		}

		public double MapY(double value)
		{
			return value;
		}

		public double MapDeltaX(double value)
		{
			return value;
		}

		public double MapDeltaY(double value)
		{
			return value;
		}

		public double MapSize(double value)
		{
			return value;
		}

		public double MapNegate(double value)
		{
			return value;
		}

		public bool MapFlag(bool value)
		{
			return value;
		}
	}
}
