/*
 * Builds a path from line and cubic Bezier segments appended in order. Each segment is stamped
 * with the running total length before it as its start distance. GetPointAtDistance uses those
 * offsets to find the segment that holds a distance, then passes on the distance measured from
 * that segment's start.
 */
namespace Dalronia {
	internal class CurvePath {
		private CurveSegment[] segments;
		private int count;
		private double length;

		/// <summary>
		/// Starts with 4 slots and doubles whenever full (4, 8, 16). On the first call count is
		/// still 0, so returning early is enough.
		/// </summary>
		private void EnsureCapacity() {
			if (segments == null) {
				segments = new CurveSegment[4];
				return;
			}
			if (segments.Length == count) {
				var previous = segments;
				segments = new CurveSegment[2 * count];
				previous.CopyTo(segments, 0);
			}
		}

		public void AddLine(Vector start, Vector end) {
			EnsureCapacity();
			segments[count] = new LineSegment(start, end);
			segments[count].StartDistance = length;
			length += segments[count++].Length;
		}
		public void AddLine(double x1, double y1, double x2, double y2) {
			EnsureCapacity();
			segments[count] = new LineSegment(new Vector(x1, y1), new Vector(x2, y2));
			segments[count].StartDistance = length;
			length += segments[count++].Length;
		}
		public void AddCurve(Vector start, Vector control1, Vector control2, Vector end) {
			EnsureCapacity();
			segments[count] = new CubicBezierSegment(start, control1, control2, end);
			segments[count].StartDistance = length;
			length += segments[count++].Length;
		}
		public void AddCurve(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3) {
			EnsureCapacity();
			segments[count] = new CubicBezierSegment(new Vector(x0, y0), new Vector(x1, y1), new Vector(x2, y2), new Vector(x3, y3));
			segments[count].StartDistance = length;
			length += segments[count++].Length;
		}

		public double Length {
			get { return length; }
		}

		public Vector GetPointAtDistance(double dist, out double angle) {
			// A distance past the end is clamped to the total length.
			if (dist > length) {
				dist = length;
			}
			CurveSegment segment = null;
			// Finds the last segment whose start distance is at most dist. With lengths 3 and 4
			// the starts are 0 and 3, so dist 5 picks the second segment at local distance 2. A
			// negative or NaN dist, or an empty path, matches nothing and throws.
			for (var i = 0; i < count; i++) {
				if (!(dist >= segments[i].StartDistance)) {
					break;
				}
				segment = segments[i];
			}
			if (segment == null)
				throw new System.ArgumentOutOfRangeException("dist");
			return segment.GetPointAtDistance(dist - segment.StartDistance, out angle);
		}
	}
}
