namespace Dalronia.Drawing
{
	/// <summary>
	/// Maps a four-cornered shape (IBoxGeometry) through a matrix, as ColorGradient does with the
	/// area a gradient must cover.
	/// </summary>
	internal static class Matrix2Geometry
	{
		/// <summary>
		/// Each corner is mapped; a rotation or skew leaves a general quadrilateral, so the result
		/// is a Quadrilateral with the corners in the same order.
		/// </summary>
		public static IBoxGeometry Transform(this Matrix2 matrix, IBoxGeometry shape)
		{
			double x1 = shape.InnerLeft, y1 = shape.InnerTop;
			double x2 = shape.InnerRight, y2 = shape.InnerBottom;
			double x3 = shape.OuterLeft, y3 = shape.OuterTop;
			double x4 = shape.OuterRight, y4 = shape.OuterBottom;
			matrix.Transform(ref x1, ref y1);
			matrix.Transform(ref x2, ref y2);
			matrix.Transform(ref x3, ref y3);
			matrix.Transform(ref x4, ref y4);
			return new Quadrilateral(x1, y1, x2, y2, x3, y3, x4, y4);
		}

		/// <summary>The point mapped through the matrix (the GDI renderers' form of Transform(ref x, ref y)).</summary>
		public static Vector Transform(this Matrix2 matrix, Vector point)
		{
			return matrix.Transform(point.X, point.Y);
		}

		/// <summary>The point mapped through the matrix (the page writers' form).</summary>
		public static PointD Transform(this Matrix2 matrix, PointD point)
		{
			double x = point.X, y = point.Y;
			matrix.Transform(ref x, ref y);
			return new PointD(x, y);
		}

		public static Vector Transform(this Matrix2 matrix, double x, double y)
		{
			matrix.Transform(ref x, ref y);
			return new Vector(x, y);
		}
	}
}
