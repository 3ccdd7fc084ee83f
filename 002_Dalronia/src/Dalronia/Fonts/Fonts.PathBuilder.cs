/*
 * Turns the outline callbacks that GlyphData.Process makes during construction into a simple glyph
 * record. Each point is stored as an X and Y delta from the previous point, with a flag byte: 1
 * for a point on the outline, 0 for a curve's control point. Contour ends are kept as point
 * indexes. BuildImage then writes all of this big-endian into a stream and parses it back with
 * Glyph.Create, so it relies on the constructor having replayed the whole outline.
 */
using System.Collections.Generic;

namespace Dalronia.Fonts {
	class PathBuilder : Dalronia.Drawing.PathBuilder {
		readonly GlyphData glyphData;
		int contourCount;
		System.Drawing.Rectangle bounds;

		List<int> X = new List<int>();
		List<int> Y = new List<int>();
		List<byte> Commands = new List<byte>();
		List<int> contourEnds = new List<int>();

		public PathBuilder(GlyphData glyphData) {
			this.glyphData = glyphData;
			bounds = glyphData.BBox;
			glyphData.Process(this, false, false);
		}

		private System.Drawing.Point BeginContour() {
			System.Drawing.Point prev = glyphData.first;
			if (contourCount != 0) {
				// When the pen is back at the contour's start, the last recorded point repeats it
				// and is dropped. prev is then rebuilt by subtracting that point's delta, so the
				// next contour's first delta starts from the last point that was kept.
				if (glyphData.first == glyphData.pos) {
					prev = new System.Drawing.Point(
						glyphData.first.X - X[X.Count - 1],
						glyphData.first.Y - Y[Y.Count - 1]);

					// remove last command

					X.RemoveAt(X.Count - 1);
					Y.RemoveAt(Y.Count - 1);
					Commands.RemoveAt(Commands.Count - 1);
				}
				contourEnds.Add(X.Count - 1);
			}
			contourCount++;
			return prev;
		}

		public Glyph BuildImage(ref int maxContours, ref int maxPoints) {
			if (contourCount == 0) {
				return new SimpleGlyph();
			}

			BeginContour();
			// BeginContour closed the final contour but also counted a new one that never starts,
			// so the count is taken back.
			contourCount--;

			System.IO.MemoryStream stream = new System.IO.MemoryStream(100);

			// size

			BigEndianWriter.WriteInt16(stream, contourCount);

			// box

			BigEndianWriter.WriteInt16(stream, bounds.Left);
			BigEndianWriter.WriteInt16(stream, bounds.Top);
			BigEndianWriter.WriteInt16(stream, bounds.Right);
			BigEndianWriter.WriteInt16(stream, bounds.Bottom);

			// For example, an origin plus one curve gives three points and one contour ending at
			// index 2.
			int count = X.Count;
			// The ref values keep running maxima across every glyph the caller builds.
			maxContours = System.Math.Max(maxContours, contourCount);
			maxPoints = System.Math.Max(maxPoints, count);

			for (int i = 0; i < contourCount; ++i) {
				BigEndianWriter.WriteUInt16(stream, (uint)contourEnds[i]);
			}

			BigEndianWriter.WriteUInt16(stream, 0);

			for (int i = 0; i < count; ++i) {
				stream.WriteByte(Commands[i]);
			}

			for (int i = 0; i < count; ++i) {
				BigEndianWriter.WriteInt16(stream, X[i]);
			}

			for (int i = 0; i < count; ++i) {
				BigEndianWriter.WriteInt16(stream, Y[i]);
			}


			stream.Seek(0, System.IO.SeekOrigin.Begin);

			return Glyph.Create(stream, null);
		}

		public override void SetOrigin(double x, double y) {
			System.Drawing.Point first = BeginContour();

			X.Add((int)x - first.X);
			Y.Add((int)y - first.Y);

			Commands.Add(1);

			originX = lastX = x;
			originY = lastY = y;
		}

		public override void MoveTo(double x, double y) {
			Commands.Add(1);

			X.Add((int)x - (int)lastX);
			Y.Add((int)y - (int)lastY);

			lastX = x;
			lastY = y;
		}

		public override void SetLastPoint(double x0, double y0, double x1, double y1, double x2, double y2) {
			List<CurveSegment> segments = CurveMath.ComputeCurveSegments((int)lastX, (int)lastY, (int)x0, (int)y0, (int)x1, (int)y1, (int)x2, (int)y2);

			// Each returned segment is stored as one quadratic curve, which adds two points.
			foreach (CurveSegment segment in segments) {
				AddCurve(segment[0], segment[1], segment[2]);
			}
		}

		private void AddCurve(System.Drawing.Point a, System.Drawing.Point b, System.Drawing.Point c) {
			Commands.Add(0); // Curve
			Commands.Add(1); // Figure

			X.Add(b.X - a.X);
			X.Add(c.X - b.X);

			Y.Add(b.Y - a.Y);
			Y.Add(c.Y - b.Y);

			lastX = c.X;
			lastY = c.Y;
		}

		public override void QuadraticCurveTo(double x0, double y0, double x1, double y1) {
			AddCurve(new System.Drawing.Point((int)lastX, (int)lastY), new System.Drawing.Point((int)x0, (int)y0), new System.Drawing.Point((int)x1, (int)y1));
		}
	}
}
