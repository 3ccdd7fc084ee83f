/*
 * Measures distance along a chain of lines and curves. Each added segment records the path length
 * before it as its Start, so PointAt can find a segment by distance and pass it the remaining
 * offset.
 */
using System;
using System.Collections.Generic;

namespace Dalronia {
	public class SegmentPath {
		PathSegment[] segments;
		int count;
		double length;

		private void EnsureCapacity() {
			if (segments == null) {
				// Starts with four slots and doubles the array whenever it is full.
				segments = new PathSegment[4];
			} else if (segments.Length == count) {
				PathSegment[] tmp = segments;
				segments = new PathSegment[2 * count];
				tmp.CopyTo(segments, 0);
			}
		}

		public void AddLine(PointD start, PointD end) {
			EnsureCapacity();
			segments[count] = new LineSegment(start, end);
			segments[count].Start = length;
			length += segments[count++].Length;
		}

		public void AddLine(double x0, double y0, double x1, double y1) {
			EnsureCapacity();
			segments[count] = new LineSegment(new PointD(x0, y0), new PointD(x1, y1));
			segments[count].Start = length;
			length += segments[count++].Length;
		}

		public void AddCurve(PointD p0, PointD p1, PointD p2, PointD p3) {
			EnsureCapacity();
			segments[count] = new CurveSegment(p0, p1, p2, p3);
			segments[count].Start = length;
			length += segments[count++].Length;
		}

		public void AddCurve(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3) {
			EnsureCapacity();
			segments[count] = new CurveSegment(new PointD(x0, y0), new PointD(x1, y1), new PointD(x2, y2), new PointD(x3, y3));
			segments[count].Start = length;
			length += segments[count++].Length;
		}

		public double Length {
			get {
				return length;
			}
		}

		public PointD PointAt(double dist, out double slope) {
			// A distance past the end is clamped to the end; a negative distance, or a path with
			// no segments, throws below. Example: lengths 3 and 5 give Starts 0 and 3. A distance
			// of 4 picks the second segment at offset 1, and a distance of 10 is clamped to 8,
			// which is offset 5 in that segment.
			if (dist > length) {
				dist = length;
			}

			PathSegment segment = null;

			for (int i = 0; i < count; ++i) {
				if (dist < segments[i].Start) {
					break;
				}

				segment = segments[i];
			}

			if (segment == null)
				throw new ArgumentOutOfRangeException("dist");

			return segment.PointAt(dist - segment.Start, out slope);
		}
	}
}
