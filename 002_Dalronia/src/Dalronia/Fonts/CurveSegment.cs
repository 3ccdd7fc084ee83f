namespace Dalronia.Fonts {
	using System.Drawing;

	/// <summary>
	/// One quadratic piece of a cubic split by CurveMath.ComputeCurveSegments: [0] is the start,
	/// [1] the off-curve control and [2] the end, in whole font units.
	/// </summary>
	internal class CurveSegment {
		private readonly Point[] points;

		public CurveSegment(double x0, double y0, double controlX, double controlY, double x1, double y1) {
			points = new Point[] {
				new Point((int)x0, (int)y0),
				new Point((int)controlX, (int)controlY),
				new Point((int)x1, (int)y1)
			};
		}

		public Point this[int index] {
			get { return points[index]; }
		}
	}
}
