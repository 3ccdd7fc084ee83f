namespace Dalronia.Core {
	/// <summary>
	/// A point of the drawing code (paths, markers, gradients). A class, so a list of points can be
	/// read back with 'as'. xValue and yValue are the coordinates that X and Y read and write.
	/// </summary>
	internal class Point {
		public double xValue;
		public double yValue;

		public Point() {
		}

		public Point(double x, double y) {
			xValue = x;
			yValue = y;
		}

		public double X {
			get { return xValue; }
			set { xValue = value; }
		}

		public double Y {
			get { return yValue; }
			set { yValue = value; }
		}

		public static Point operator +(Point a, Point b) {
			return new Point(a.X + b.X, a.Y + b.Y);
		}

		public static Point operator -(Point a, Point b) {
			return new Point(a.X - b.X, a.Y - b.Y);
		}

		/// <summary>
		/// Kind of point class; a subclass with more fields returns a higher kind, and its Equals
		/// decides when two kinds are compared.
		/// </summary>
		protected virtual int GetKind() {
			return 0;
		}

		/// <summary>
		/// Takes the coordinates of the other point.
		/// </summary>
		public void CopyFrom(Point source) {
			xValue = source.xValue;
			yValue = source.yValue;
		}
	}
}
