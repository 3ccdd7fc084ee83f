namespace Dalronia.Core
{
	/// <summary>
	/// A point with double coordinates. Unlike Point2D it is a class, so a Circle can extend it
	/// and a point is shared, not copied. n0170 and n0171 are other names for X and Y.
	/// </summary>
	internal class Point
	{
		public double X;
		public double Y;

		public Point()
		{
		}

		public Point(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double n0170
		{
			get { return X; }
			set { X = value; }
		}

		public double n0171
		{
			get { return Y; }
			set { Y = value; }
		}
	}
}
