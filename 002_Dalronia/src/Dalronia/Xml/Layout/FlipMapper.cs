namespace Dalronia.Drawing
{
	/// <summary>
	/// Turns SVG coordinates (y down) into the target's (y up) by reflecting y about the line y =
	/// H / 2: a point's y becomes H - y, a vertical extent and an angle change sign, and so does
	/// the sweep flag of an arc. DrawingContext sets H to the sum of the canvas box's bottom and
	/// top before it maps a view box. The same mapping serves the recorded paths (IPathConverter)
	/// and the drawing calls (IValueMapper, whose members name the same mappings by path command).
	/// </summary>
	internal class FlipMapper : IValueMapper<double, double>, IPathConverter<double, double>
	{
		public double H;

		public double MapMoveTo(double x)
		{
			return x;
		}

		public double MapLineTo(double y)
		{
			return H - y;
		}

		public double MapCurveTo(double width)
		{
			return width;
		}

		public double MapArcTo(double height)
		{
			return -height;
		}

		public double MapQuadTo(double size)
		{
			return size;
		}

		public double MapClose(double angle)
		{
			return -angle;
		}

		public bool MapFlag(bool flag)
		{
			return !flag;
		}

		public double MapX(double value)
		{
			return MapMoveTo(value);
		}

		public double MapY(double value)
		{
			return MapLineTo(value);
		}

		public double MapDeltaX(double value)
		{
			return MapCurveTo(value);
		}

		public double MapDeltaY(double value)
		{
			return MapArcTo(value);
		}

		public double MapSize(double value)
		{
			return MapQuadTo(value);
		}

		public double MapNegate(double value)
		{
			return MapClose(value);
		}

		/// <summary>
		/// The box with both corners mapped.
		/// </summary>
		public BoundingBox TransformRect(BoundingBox box)
		{
			return new BoundingBox(MapMoveTo(box.Left), MapLineTo(box.Bottom), MapMoveTo(box.Right), MapLineTo(box.Top));
		}

		/// <summary>
		/// A transform given in SVG coordinates, as it acts on target coordinates: unflip, apply,
		/// flip again.
		/// </summary>
		public AffineMatrix MapMatrix(AffineMatrix matrix)
		{
			return MapMatrixScaled(matrix, H);
		}

		/// <summary>
		/// As MapMatrix, for a transform whose input space is flipped about y = height / 2 instead
		/// (the unit square of an objectBoundingBox gradient is flipped with height 1).
		/// </summary>
		public AffineMatrix MapMatrixScaled(AffineMatrix matrix, double height)
		{
			AffineMatrix unflip = new AffineMatrix(1, 0, 0, -1, 0, height);
			AffineMatrix flip = new AffineMatrix(1, 0, 0, -1, 0, H);
			return AffineMatrix.Multiply(AffineMatrix.Multiply(unflip, matrix), flip);
		}
	}
}
