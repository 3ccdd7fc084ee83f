namespace Dalronia.Core {
	/// <summary>
	/// A point of the drawing code (paths, markers, gradients). A class, so a list of points can be
	/// read back with 'as'. n0170 and n0171 are the coordinates that X and Y read and write.
	/// </summary>
	internal class Point {
		public double n0170;
		public double n0171;

		public Point() {
		}

		public Point(double x, double y) {
			n0170 = x;
			n0171 = y;
		}

		public double X {
			get { return n0170; }
			set { n0170 = value; }
		}

		public double Y {
			get { return n0171; }
			set { n0171 = value; }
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
		public void n0026(Point source) {
			n0170 = source.n0170;
			n0171 = source.n0171;
		}
	}
}
