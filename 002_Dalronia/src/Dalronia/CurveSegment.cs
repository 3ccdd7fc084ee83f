namespace Dalronia {
	/// <summary>
	/// A piece of a CurvePath: its length and the point at a distance along it, with the angle of
	/// the tangent there. StartDistance is where the piece starts along the whole path.
	/// </summary>
	internal abstract class CurveSegment {
		internal double StartDistance;

		public abstract double Length { get; }

		public abstract Vector GetPointAtDistance(double distance, out double angle);
	}

	/// <summary>
	/// A straight piece of a CurvePath.
	/// </summary>
	internal class LineSegment : CurveSegment {
		private Vector start, end;

		private double length;

		public LineSegment(Vector start, Vector end) {
			this.start = start;
			this.end = end;
			length = System.Math.Sqrt((end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y));
		}

		public override double Length {
			get { return length; }
		}

		/// <summary>
		/// Like CubicBezierSegment: NaN as the angle and a default vector past the end.
		/// </summary>
		public override Vector GetPointAtDistance(double distance, out double angle) {
			angle = double.NaN;
			if (distance > length)
				return default(Vector);
			angle = Dalronia.Xml.UnitMath.SignedAngleBetween(end.X - start.X, end.Y - start.Y, 1, 0);
			return new Vector(start.X + (end.X - start.X) * distance / length, start.Y + (end.Y - start.Y) * distance / length);
		}
	}
}
