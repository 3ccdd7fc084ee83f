/*
 * Approximates one cubic Bezier with a chain of quadratic pieces and passes each piece to
 * Sink.CurveTo as integer offsets. FlattenCurve stores the cubic as polynomial coefficients in
 * shared fields and finds the parameters where the curve's turning direction flips. It hands each
 * span between those parameters to Subdivide. Subdivide builds the quadratic whose control point
 * is where the span's end tangents meet, keeps it if IsCloseEnough accepts it, and otherwise
 * halves the span. Sink must be set before the first call.
 */
using System;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Class for converting a cubic Bezier curve to quadratic segments
	/// </summary>
	internal class BezierFlattener
	{
		/// <summary>
		/// The cubic in power form, x(t) = coefAx t^3 + coefBx t^2 + coefCx t + coefDx for t in
		/// [0,1], and likewise for y. FlattenCurve writes these fields and every helper reads them.
		/// </summary>
		private double coefAx;
		private double coefBx;
		private double coefCx;
		private double coefDx;
		private double coefAy;
		private double coefBy;
		private double coefCy;
		private double coefDy;
		/// <summary>
		/// A line lineA x + lineB y + lineC = 0 that replaces one end tangent of a span at a double
		/// root. Subdivide's collinear argument says which end it replaces.
		/// </summary>
		private double lineA;
		private double lineB;
		private double lineC;
		public CharStringSink Sink;
		/// <summary>
		/// Largest allowed distance between the cubic and its quadratic at the span's middle. It is
		/// compared squared, so 5 accepts a squared error below 25.
		/// </summary>
		private double tolerance = 5;

		public BezierFlattener()
		{
		}

		/// <summary>
		/// Converts a cubic Bezier curve to quadratic segments
		/// </summary>
		/// <param name="startX">x coord of current point</param>
		/// <param name="startY">y coord of current point</param>
		/// <param name="ctrl1X">x coord of first Bezier point</param>
		/// <param name="ctrl1Y">y coord of first Bezier point</param>
		/// <param name="ctrl2X">x coord of second Bezier point</param>
		/// <param name="ctrl2Y">y coord of second Bezier point</param>
		/// <param name="endX">x coord of last Bezier point</param>
		/// <param name="endY">y coord of last Bezier point</param>
		public void FlattenCurve(double startX, double startY, double ctrl1X, double ctrl1Y,
			double ctrl2X, double ctrl2Y, double endX, double endY)
		{
			coefAx = endX - startX - 3 * (ctrl2X - ctrl1X);
			coefBx = 3 * (ctrl2X - ctrl1X) - 3 * (ctrl1X - startX);
			coefCx = 3 * (ctrl1X - startX);
			coefDx = startX;

			coefAy = endY - startY - 3 * (ctrl2Y - ctrl1Y);
			coefBy = 3 * (ctrl2Y - ctrl1Y) - 3 * (ctrl1Y - startY);
			coefCy = 3 * (ctrl1Y - startY);
			coefDy = startY;

			// Up to sign, quadA t^2 + quadB t + quadC is the cross product of the first and second
			// derivatives. Its roots in t are the inflection points.
			double quadA = 6 * (coefAx * coefBy - coefBx * coefAy);
			double quadB = 6 * (coefAx * coefCy - coefCx * coefAy);
			double quadC = 2 * (coefBx * coefCy - coefCx * coefBy);

			double discriminant = quadB * quadB - 4 * quadA * quadC;
			double x1, y1, x2, y2, x, y;

			// When all three are zero the curve never turns, so it is drawn as the segment from
			// start to end with the control at the midpoint. For example, start (0,0) and end
			// (10,4) give CurveTo(5,2,5,2).
			if ((quadA == 0) && (quadB == 0) && (quadC == 0))
			{
				x1 = startX;
				y1 = startY;
				x2 = endX;
				y2 = endY;
				x = (startX + endX) / 2;
				y = (startY + endY) / 2;
				Sink.CurveTo((int)(x - x1), (int)(y - y1),
					(int)(x2 - x), (int)(y2 - y));

				return;
			}

			// A nonzero A would make B and C both parallel to A, which would force quadC to zero.
			// So A is zero here, the curve is an exact quadratic, and its control point is start +
			// C/2.
			if ((quadA == 0) && (quadB == 0))
			{
				x1 = startX;
				y1 = startY;
				x2 = endX;
				y2 = endY;
				x = coefCx / 2 + startX;
				y = coefCy / 2 + startY;
				Sink.CurveTo((int)(x - x1), (int)(y - y1),
					(int)(x2 - x), (int)(y2 - y));

				return;
			}
			double t1;
			double t2;
			if (quadA == 0)
			{
				t1 = -quadC / (double)quadB;
				if (t1 > 0 && t1 < 1)
				{
					Subdivide(0, t1, 0);
					Subdivide(t1, 1, 0);
					return;
				}
				else
				{
					Subdivide(0, 1, 0);
					return;
				}
			}

			// At a double root the derivatives are parallel at t1, so the tangent there is
			// replaced by the line through P(t1) along the second derivative. Only the span ends
			// that touch t1 use that line.
			if (discriminant == 0)
			{
				t1 = -quadB / (2 * quadA);

				if (t1 >= 0 && t1 <= 1)
				{
					double ddx = 6 * coefAx * t1
						+ 2 * coefBx;
					double ddy = 6 * coefAy * t1
						+ 2 * coefBy;
					double px = ((coefAx * t1 + coefBx) * t1
						+ coefCx) * t1 + coefDx;
					double py = ((coefAy * t1 + coefBy) * t1
						+ coefCy) * t1 + coefDy;

					if (ddy != 0)
					{
						lineA = 1;
						lineB = -ddx / ddy;
						lineC = -(lineA * px + lineB * py);
					}
					else
					{
						lineA = 0;
						lineB = 1;
						lineC = -py;
					}
					if (t1 == 0)
					{
						Subdivide(0, 1, -1);
					}
					else if (t1 == 1)
					{
						Subdivide(0, 1, 1);
					}
					else
					{
						Subdivide(0, t1, 1);
						Subdivide(t1, 1, -1);
					}
				}
				else
				{
					Subdivide(0, 1, 0);
				}
				return;
			}

			if (discriminant > 0)
			{
				// The roots come out in either order depending on the sign of quadA, so they are
				// sorted first. The curve is then split at each root strictly inside (0,1).
				t1 = (-quadB - System.Math.Sqrt(discriminant))
					/ (2 * quadA);
				t2 = (-quadB + System.Math.Sqrt(discriminant))
					/ (2 * quadA);

				if (t1 > t2)
				{
					double swap = t1;
					t1 = t2;
					t2 = swap;
				}

				if (t1 > 0 && t1 < 1)
				{
					Subdivide(0, t1, 0);
					if (t2 < 1)
					{
						Subdivide(t1, t2, 0);
						Subdivide(t2, 1, 0);
					}
					else
					{
						Subdivide(t1, 1, 0);
						return;
					}
				}
				else
				{
					if (t2 > 0 && t2 < 1)
					{
						Subdivide(0, t2, 0);
						Subdivide(t2, 1, 0);
					}
					else
					{
						Subdivide(0, 1, 0);
					}
				}
				return;
			}

			Subdivide(0, 1, 0);
		}

		/// <summary>
		/// Partitions the Bezier curve until all segments
		/// are enough small
		/// </summary>
		/// <param name="tStart">bezier variable t at the first interval point</param>
		/// <param name="tEnd">bezier variable t at the last interval point</param>
		/// <param name="collinear">specifies how left and right points of the interval
		/// are collinear
		/// -1 then lineA, lineB and lineC belongs to the left point
		/// +1 then lineA, lineB and lineC belongs to the right point
		/// other lineA, lineB and lineC are not used</param>
		private void Subdivide(double tStart, double tEnd, int collinear)
		{
			double dx0;
			double dy0;
			double dx1;
			double dy1;

			dx0 = (3 * coefAx * tStart + 2 * coefBx)
				* tStart + coefCx;
			dy0 = (3 * coefAy * tStart + 2 * coefBy)
				* tStart + coefCy;
			dx1 = (3 * coefAx * tEnd + 2 * coefBx)
				* tEnd + coefCx;
			dy1 = (3 * coefAy * tEnd + 2 * coefBy)
				* tEnd + coefCy;

			double lineA0, lineA1, lineC1, lineB1;
			double lineC0, det, lineB0;
			double x0 = ((coefAx * tStart + coefBx)
				* tStart + coefCx) * tStart + coefDx;
			double y0 = ((coefAy * tStart + coefBy)
				* tStart + coefCy) * tStart + coefDy;
			double ctrlX;
			double ctrlY;
			double x1 = ((coefAx * tEnd + coefBx)
				* tEnd + coefCx) * tEnd + coefDx;
			double y1 = ((coefAy * tEnd + coefBy)
				* tEnd + coefCy) * tEnd + coefDy;
			// These are the tangent lines through each end, with (a,b) = (dy,-dx). The quadratic
			// that touches both tangents has its control point where the lines cross.
			lineA0 = dy0;
			lineB0 = -dx0;
			lineC0 = dx0 * y0 - dy0 * x0;
			lineA1 = dy1;
			lineB1 = -dx1;
			lineC1 = dx1 * y1 - dy1 * x1;
			if (collinear == -1)
			{
				lineA0 = lineA;
				lineB0 = lineB;
				lineC0 = lineC;
			}
			else if (collinear == 1)
			{
				lineA1 = lineA;
				lineB1 = lineB;
				lineC1 = lineC;
			}
			// The crossing is found by Cramer's rule. det is zero when the tangents are parallel
			// or a derivative vanishes, and then the span is always split.
			det = lineA0 * lineB1 - lineB0 * lineA1;
			if (det != 0)
			{
				ctrlX = (lineB0 * lineC1 - lineC0 * lineB1) / det;
				ctrlY = (lineC0 * lineA1 - lineA0 * lineC1) / det;
				if (IsCloseEnough(tStart, tEnd, x0, y0, ctrlX, ctrlY, x1, y1))
				{
					Sink.CurveTo((int)(ctrlX - x0), (int)(ctrlY - y0),
						(int)(x1 - ctrlX), (int)(y1 - ctrlY));
					return;
				}
			}
			// The substituted line stays only with the half that still owns that endpoint. The new
			// midpoint ends use real tangents.
			if (collinear == -1)
				Subdivide(tStart, (tStart + tEnd) / 2, collinear);
			else
				Subdivide(tStart, (tStart + tEnd) / 2, 0);
			if (collinear == 1)
				Subdivide((tStart + tEnd) / 2, tEnd, collinear);
			else
				Subdivide((tStart + tEnd) / 2, tEnd, 0);
		}

		private bool IsCloseEnough(double tStart, double tEnd, double x0, double y0,
			double ctrlX, double ctrlY, double x1, double y1)
		{
			double midX, midY, approxX, approxY;
			// A quadratic at its own t = 0.5 lies at (P0 + 2Q + P2)/4, and this is compared with
			// the cubic at the span's middle t. For example, an offset of 3 gives 9 < 25, so the
			// piece is accepted.
			double tMid = (tStart + tEnd) / 2;

			midX = ((coefAx * tMid + coefBx) * tMid +
				coefCx) * tMid + coefDx;
			midY = ((coefAy * tMid + coefBy) * tMid +
				coefCy) * tMid + coefDy;

			approxX = (x0 + 2 * ctrlX + x1) / 4;
			approxY = (y0 + 2 * ctrlY + y1) / 4;

			if ((midX - approxX) * (midX - approxX) + (midY - approxY) * (midY - approxY) < tolerance * tolerance)
				return true;

			return false;
		}
	}
}
