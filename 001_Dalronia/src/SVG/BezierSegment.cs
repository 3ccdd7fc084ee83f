namespace Dalronia.SVG
{
	using System;
	using System.Collections;

	/// <summary>
	/// A cubic Bezier segment of a parsed path: Start is the start point, Control1 and Control2 the two
	/// control points, End the end point (the names the path parser reads them by).
	/// </summary>
	internal class BezierSegment
	{
		public Dalronia.Core.Point Start;
		public Dalronia.Core.Point Control1;
		public Dalronia.Core.Point Control2;
		public Dalronia.Core.Point End;

		public BezierSegment(Dalronia.Core.Point start, Dalronia.Core.Point control1, Dalronia.Core.Point control2, Dalronia.Core.Point end)
		{
			Start = start;
			Control1 = control1;
			Control2 = control2;
			End = end;
		}

		/// <summary>
		/// Turns an SVG elliptical arc from (x1, y1) to (x2, y2) into cubic segments, one for each
		/// quarter turn or part of one (SVG 1.1, implementation notes F.6.5 and F.6.6). Equal end
		/// points give no segment; a zero radius gives the straight line as one segment. Radii too
		/// small to reach the end point are scaled up.
		/// </summary>
		public static ArrayList FromArc(double x1, double y1, double x2, double y2, double rx, double ry, int largeArcFlag, int sweepFlag, double xAxisRotation)
		{
			ArrayList result = new ArrayList();
			if (x1 == x2 && y1 == y2)
			{
				return result;
			}

			if (rx == 0 || ry == 0)
			{
				result.Add(new BezierSegment(new Dalronia.Core.Point(x1, y1), new Dalronia.Core.Point(x1, y1),
					new Dalronia.Core.Point(x2, y2), new Dalronia.Core.Point(x2, y2)));
				return result;
			}

			rx = Math.Abs(rx);
			ry = Math.Abs(ry);
			double phi = xAxisRotation * Math.PI / 180.0;
			double cosPhi = Math.Cos(phi);
			double sinPhi = Math.Sin(phi);

			double dx = (x1 - x2) / 2.0;
			double dy = (y1 - y2) / 2.0;
			double x1p = cosPhi * dx + sinPhi * dy;
			double y1p = -sinPhi * dx + cosPhi * dy;

			double lambda = (x1p * x1p) / (rx * rx) + (y1p * y1p) / (ry * ry);
			if (lambda > 1)
			{
				double scale = Math.Sqrt(lambda);
				rx *= scale;
				ry *= scale;
			}

			double rx2 = rx * rx;
			double ry2 = ry * ry;
			double numerator = rx2 * ry2 - rx2 * y1p * y1p - ry2 * x1p * x1p;
			double denominator = rx2 * y1p * y1p + ry2 * x1p * x1p;
			double coefficient = denominator == 0 ? 0 : Math.Sqrt(Math.Max(0, numerator / denominator));
			if ((largeArcFlag != 0) == (sweepFlag != 0))
			{
				coefficient = -coefficient;
			}
			double cxp = coefficient * rx * y1p / ry;
			double cyp = -coefficient * ry * x1p / rx;
			double cx = cosPhi * cxp - sinPhi * cyp + (x1 + x2) / 2.0;
			double cy = sinPhi * cxp + cosPhi * cyp + (y1 + y2) / 2.0;

			double theta1 = Angle(1, 0, (x1p - cxp) / rx, (y1p - cyp) / ry);
			double delta = Angle((x1p - cxp) / rx, (y1p - cyp) / ry, (-x1p - cxp) / rx, (-y1p - cyp) / ry);
			if (sweepFlag == 0 && delta > 0)
			{
				delta -= 2 * Math.PI;
			}
			else if (sweepFlag != 0 && delta < 0)
			{
				delta += 2 * Math.PI;
			}

			int count = (int)Math.Ceiling(Math.Abs(delta) / (Math.PI / 2) - 1e-9);
			if (count < 1)
			{
				count = 1;
			}
			double step = delta / count;
			double k = 4.0 / 3.0 * Math.Tan(step / 4);

			Dalronia.Core.Point start = new Dalronia.Core.Point(x1, y1);
			for (int i = 0; i < count; i++)
			{
				double t1 = theta1 + i * step;
				double t2 = t1 + step;
				double cos1 = Math.Cos(t1), sin1 = Math.Sin(t1);
				double cos2 = Math.Cos(t2), sin2 = Math.Sin(t2);

				Dalronia.Core.Point control1 = MapPoint(cx, cy, rx, ry, cosPhi, sinPhi, cos1 - k * sin1, sin1 + k * cos1);
				Dalronia.Core.Point control2 = MapPoint(cx, cy, rx, ry, cosPhi, sinPhi, cos2 + k * sin2, sin2 - k * cos2);
				// The last end point is the one given, so rounding never leaves a gap.
				Dalronia.Core.Point end = i == count - 1
					? new Dalronia.Core.Point(x2, y2)
					: MapPoint(cx, cy, rx, ry, cosPhi, sinPhi, cos2, sin2);

				result.Add(new BezierSegment(start, control1, control2, end));
				start = end;
			}

			return result;
		}

		/// <summary>
		/// Splits the segment into straight lines (LineSegment) in path order, halving it until
		/// both control points lie within tolerance of the chord.
		/// </summary>
		public ArrayList ToLines(BezierSegment segment, double tolerance)
		{
			ArrayList result = new ArrayList();
			Flatten(segment.Start.X, segment.Start.Y, segment.Control1.X, segment.Control1.Y,
				segment.Control2.X, segment.Control2.Y, segment.End.X, segment.End.Y,
				tolerance, 0, result);
			return result;
		}

		private static void Flatten(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3,
			double tolerance, int depth, ArrayList result)
		{
			if (depth >= 16 || (DistanceToChord(x1, y1, x0, y0, x3, y3) <= tolerance && DistanceToChord(x2, y2, x0, y0, x3, y3) <= tolerance))
			{
				result.Add(new LineSegment(new Dalronia.Core.Point(x0, y0), new Dalronia.Core.Point(x3, y3)));
				return;
			}

			double x01 = (x0 + x1) / 2, y01 = (y0 + y1) / 2;
			double x12 = (x1 + x2) / 2, y12 = (y1 + y2) / 2;
			double x23 = (x2 + x3) / 2, y23 = (y2 + y3) / 2;
			double xa = (x01 + x12) / 2, ya = (y01 + y12) / 2;
			double xb = (x12 + x23) / 2, yb = (y12 + y23) / 2;
			double xm = (xa + xb) / 2, ym = (ya + yb) / 2;

			Flatten(x0, y0, x01, y01, xa, ya, xm, ym, tolerance, depth + 1, result);
			Flatten(xm, ym, xb, yb, x23, y23, x3, y3, tolerance, depth + 1, result);
		}

		private static double DistanceToChord(double px, double py, double x0, double y0, double x3, double y3)
		{
			double dx = x3 - x0;
			double dy = y3 - y0;
			double length = Math.Sqrt(dx * dx + dy * dy);
			if (length == 0)
			{
				return Math.Sqrt((px - x0) * (px - x0) + (py - y0) * (py - y0));
			}
			return Math.Abs(dy * (px - x0) - dx * (py - y0)) / length;
		}

		private static double Angle(double ux, double uy, double vx, double vy)
		{
			return Math.Atan2(ux * vy - uy * vx, ux * vx + uy * vy);
		}

		private static Dalronia.Core.Point MapPoint(double cx, double cy, double rx, double ry, double cosPhi, double sinPhi, double u, double v)
		{
			return new Dalronia.Core.Point(cx + rx * u * cosPhi - ry * v * sinPhi, cy + rx * u * sinPhi + ry * v * cosPhi);
		}
	}
}
