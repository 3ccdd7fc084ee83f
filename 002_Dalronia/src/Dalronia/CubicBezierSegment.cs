/*
 * A single cubic Bezier piece of a path, whose arc length comes from a closed-form estimate rather
 * than numeric integration. The constructor bisects the curve once and stores the sum of the two
 * halves' estimates as Length. GetPointAtDistance keeps bisecting toward the requested distance,
 * re-estimating each half with the same GetLength, and returns the point along with its tangent
 * angle.
 */
namespace Dalronia {
	internal class CubicBezierSegment : CurveSegment {
#region Fields
		private Vector start, control1, control2, end;

		private double length;
#endregion

		public CubicBezierSegment(Vector start, Vector control1, Vector control2, Vector end) {
			this.start = start;
			this.control1 = control1;
			this.control2 = control2;
			this.end = end;
			// De Casteljau split at t = 0.5. The left half is start, m01, m012, split, and the
			// right half is split, m123, m23, end.
			var m01 = (start + control1) * 0.5;
			var m12 = (control1 + control2) * 0.5;
			var m23 = (control2 + end) * 0.5;
			var m012 = (m01 + m12) * 0.5;
			var m123 = (m12 + m23) * 0.5;
			var split = (m012 + m123) * 0.5;
			var leftLength = GetLength(start.X, start.Y, m01.X, m01.Y, m012.X, m012.Y, split.X, split.Y);
			var rightLength = GetLength(split.X, split.Y, m123.X, m123.Y, m23.X, m23.Y, end.X, end.Y);
			length = leftLength + rightLength;
		}

		private double GetLength(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3) {
			// c4 down to c0 are the coefficients of t^4 to t^0 in the squared speed |B'(t)|^2,
			// where B'(t) = a + bt + ct^2 with a = 3(p1 - p0), b = 6(p0 - 2p1 + p2) and c = 3(-p0
			// + 3p1 - 3p2 + p3). So c0 = |a|^2 and c4 = |c|^2.
			var c4 = System.Math.Pow(9 * x1 - 3 * x0 - 9 * x2 + 3 * x3, 2) + System.Math.Pow(9 * y1 - 3 * y0 - 9 * y2 + 3 * y3, 2);
			var c3 = 2 * (6 * y0 - 12 * y1 + 6 * y2) * (9 * y1 - 3 * y0 - 9 * y2 + 3 * y3) + 2 * (6 * x0 - 12 * x1 + 6 * x2) * (9 * x1 - 3 * x0 - 9 * x2 + 3 * x3);
			var c2 = 2 * (-3 * y0 + 3 * y1) * (9 * y1 - 3 * y0 - 9 * y2 + 3 * y3) + System.Math.Pow(6 * y0 - 12 * y1 + 6 * y2, 2) + 2 * (-3 * x0 + 3 * x1) * (9 * x1 - 3 * x0 - 9 * x2 + 3 * x3) + System.Math.Pow(6 * x0 - 12 * x1 + 6 * x2, 2);
			var c1 = 2 * (-3 * x0 + 3 * x1) * (6 * x0 - 12 * x1 + 6 * x2) + 2 * (-3 * y0 + 3 * y1) * (6 * y0 - 12 * y1 + 6 * y2);
			var c0 = System.Math.Pow(-3 * x0 + 3 * x1, 2) + System.Math.Pow(-3 * y0 + 3 * y1, 2);
			var c4Sq = c4 * c4;
			var c4Cube = c4Sq * c4;
			var c3Sq = c3 * c3;
			var c3Cube = c3Sq * c3;
			var c2Sq = c2 * c2;
			var c2Cube = c2Sq * c2;
			var c1Sq = c1 * c1;
			var c1Cube = c1Sq * c1;
			var c0Sq = c0 * c0;
			var c0Cube = c0Sq * c0;
			var scale = 1.0 / 480.0;
			var sum = 884224 * c4 * c0 * c1 * c3 +
				956416 * c1Cube * c2 +
				7864320 * c0Cube * c0 +
				12124160 * c0Sq * c1 * c2 +
				3100672 * c2Sq * c0Sq +
				524288 * c2Cube * c0 +
				729088 * c2Sq * c1Sq +
				245760 * c2Cube * c1 +
				3055616 * c2Sq * c0 * c1 +
				8192000 * c0Cube * c2 +
				15728640 * c0Cube * c1 +
				4423680 * c0Cube * c3 +
				11714560 * c0Sq * c1Sq +
				3850240 * c0 * c1Cube +
				5957632 * c1Sq * c2 * c0 +
				224256 * c4Sq * c0 * c1 +
				2506752 * c4 * c0Cube +
				281600 * c4 * c1Cube +
				4572 * c4 * c3Cube +
				34560 * c4 * c2Cube +
				11840 * c4Cube * c0 +
				5216 * c4Cube * c1 +
				1240 * c4Cube * c3 +
				2480 * c4Cube * c2 +
				212992 * c4Sq * c0Sq +
				54528 * c4Sq * c1Sq +
				3580 * c4Sq * c3Sq +
				13840 * c4Sq * c2Sq +
				160 * c4Cube * c4 +
				2169 * c3Cube * c3 +
				467200 * c1Cube * c1 +
				829440 * c3Sq * c0Sq +
				76992 * c3Cube * c0 +
				198880 * c3Sq * c1Sq +
				34896 * c3Cube * c1;
			var total = sum + 17008 * c3Cube * c2 +
				49600 * c3Sq * c2Sq +
				64000 * c3 * c2Cube +
				508160 * c1Cube * c3 +
				1761280 * c4 * c0 * c1 * c2 +
				466432 * c4 * c0 * c3 * c2 +
				214976 * c4 * c1 * c3 * c2 +
				3224576 * c3 * c2 * c0 * c1 +
				29472 * c4Sq * c1 * c3 +
				56064 * c4Sq * c1 * c2 +
				65920 * c4Sq * c0 * c3 +
				121600 * c4Sq * c0 * c2 +
				14192 * c4Sq * c3 * c2 +
				27064 * c4 * c3Sq * c2 +
				52928 * c4 * c3 * c2Sq +
				55840 * c4 * c1 * c3Sq +
				419712 * c4 * c1Sq * c2 +
				209920 * c4 * c1 * c2Sq +
				212160 * c4 * c1Sq * c3 +
				3629056 * c4 * c0Sq * c1 +
				866304 * c4 * c0Sq * c3 +
				1773568 * c4 * c0Sq * c2 +
				1766400 * c4 * c0 * c1Sq +
				123840 * c4 * c0 * c3Sq +
				451072 * c4 * c0 * c2Sq +
				834048 * c3Sq * c0 * c1 +
				435840 * c3Sq * c0 * c2 +
				200960 * c3Sq * c1 * c2 +
				3256320 * c3 * c2 * c0Sq +
				830464 * c3 * c2Sq * c0 +
				767744 * c3 * c2 * c1Sq +
				386560 * c3 * c2Sq * c1 +
				6488064 * c1 * c3 * c0Sq +
				30720 * c2Cube * c2 +
				3177472 * c1Sq * c3 * c0;
			// The base is 16 times the squared speed at t = 0.5. Worked case: points (0,0), (1,0),
			// (2,0), (3,0) give c0 = 9 and every other coefficient 0, so only 7864320·c0^4
			// remains. Dividing by 144^3.5 = 12^7 and then by 480 gives 3, the exact length.
			var denominator = System.Math.Pow(c4 + 16 * c0 + 8 * c1 + 2 * c3 + 4 * c2, -3.5);
			var product = total * denominator;
			return scale * product;
		}

		public override double Length {
			get { return length; }
		}

		/// <summary>
		/// Absolute tolerance, in the curve's own units, for accepting a split point as the target.
		/// </summary>
		private static readonly double Tolerance = 1e-9;
		public override Vector GetPointAtDistance(double distance, out double angle) {
			angle = double.NaN;
			// A distance past the estimated length gives the default vector and a NaN angle, not
			// the end point.
			if (distance > length)
				return default(Vector);
			var p0 = start;
			var p1 = control1;
			var p2 = control2;
			var p3 = end;
			Vector m01, m012, split;
			split = default(Vector);
			var currentLength = length;
			for (var iteration = 0; iteration < 100; iteration++) {
				m01 = (p0 + p1) * 0.5;
				var m12 = (p1 + p2) * 0.5;
				var m23 = (p2 + p3) * 0.5;
				m012 = (m01 + m12) * 0.5;
				var m123 = (m12 + m23) * 0.5;
				split = (m012 + m123) * 0.5;
				var leftLength = GetLength(p0.X, p0.Y, m01.X, m01.Y, m012.X, m012.Y, split.X, split.Y);
				var rightLength = GetLength(split.X, split.Y, m123.X, m123.Y, m23.X, m23.Y, p3.X, p3.Y);
				// The two halves' estimates can add up to something other than the parent's
				// estimate, so the remaining distance is rescaled by that ratio. On the straight
				// curve above, 1.5 gives halves of 1.5 each, so nothing is scaled and (1.5, 0) is
				// returned on the first pass.
				distance *= (leftLength + rightLength) / currentLength;
				if (System.Math.Abs(distance - leftLength) < Tolerance) {
					// The tangent at the split point runs from m012 to split, and its angle is
					// measured against the x axis.
					angle = Dalronia.Xml.UnitMath.SignedAngleBetween(split.X - m012.X, split.Y - m012.Y, 1, 0);
					return split;
				}
				if (distance < leftLength) {
					p1 = m01;
					p2 = m012;
					p3 = split;
					currentLength = leftLength;
				} else {
					// Once the right half is kept, the distance is counted from the split point.
					distance -= leftLength;
					p0 = split;
					p1 = m123;
					p2 = m23;
					currentLength = rightLength;
				}
			}
			// After 100 bisections with no match, the last split point is returned with the angle
			// of the kept sub-curve's first control leg.
			angle = Dalronia.Xml.UnitMath.SignedAngleBetween(p1.X - p0.X, p1.Y - p0.Y, 1, 0);
			return split;
		}
	}
}
