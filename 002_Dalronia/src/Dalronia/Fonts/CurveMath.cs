/*
 * Two independent tools for cubic Bézier curves. ComputeCurveSegments approximates a cubic by
 * quadratic segments: it stores power-basis coefficients, and sometimes a line, in static fields,
 * splits the parameter range at inflection points, and lets Subdivide halve each piece until
 * IsCloseEnough accepts it, collecting results in the shared segments list. ClosestPointOnCurve
 * turns (B(t)−P)·B′(t)=0 into a degree-five Bézier, finds its roots by recursive de Casteljau
 * splitting in FindRoots, and compares those candidates with both end points. ComputeCurveSegments
 * must set the static state before any Subdivide call.
 */
namespace Dalronia.Fonts{
    using System.Drawing;
    using System.Collections.Generic;
	internal static class CurveMath {
	    /// <summary>
	    /// Output of the current ComputeCurveSegments call; replaced by a new list at the start of
	    /// each call and filled by Subdivide.
	    /// </summary>
	    private static List<CurveSegment> segments;
		/// <summary>
		/// Power-basis coefficients of the cubic being split: x(t) = ((ax·t + bx)·t + cx)·t + dx,
		/// and the same for y with ay..dy; written by ComputeCurveSegments, read by Subdivide and
		/// IsCloseEnough.
		/// </summary>
		private static double ax;
		private static double bx;
		private static double cx;
		private static double dx;
		private static double ay;
		private static double by;
		private static double cy;
		private static double dy;
		/// <summary>
		/// Line a·x + b·y + c = 0 that replaces one end tangent in Subdivide when its side argument
		/// is −1 or 1; set only in the double-root branch.
		/// </summary>
		private static double lineA, lineB, lineC;
		/// <summary>
		/// Recursion limit for FindRoots; at this depth a single crossing is accepted without a
		/// flatness test.
		/// </summary>
		private static readonly int MaxDepth = 64;
		/// <summary>
		/// Equals 2^−65; ControlPolygonFlatEnough reports flat once the half-width of its x-axis
		/// interval falls below this.
		/// </summary>
		private static double Epsilon = System.Math.Pow(2.0, -MaxDepth - 1.0);
		private static readonly int Degree = 3;
		/// <summary>
		/// Degree of (B(t)−P)·B′(t) for a cubic B: 3 + 2.
		/// </summary>
		private static readonly int WDegree = 5;
		/// <summary>
		/// Largest distance, in input units, allowed between a cubic and its quadratic at the
		/// middle parameter; IsCloseEnough compares squared distances against 25.
		/// </summary>
		private static double tolerance = 5.0;

		private static double SquaredLength(PointF a) {
			return ((a.X * a.X) + (a.Y * a.Y));
		}
		/// <summary>
		/// Writes a − b into result and also returns it, so the difference can be passed straight
		/// into another call.
		/// </summary>
		private static PointF Subtract(ref PointF a, ref PointF b, ref PointF result) {
			result.X = a.X - b.X;
			result.Y = a.Y - b.Y;
			return result;
		}
		private static double Dot(PointF a, PointF b) {
			return (a.X * b.X) + (a.Y * b.Y);
		}
		/// <summary>
		/// Candidates are t = 0, each root of the degree-five form, and t = 1, checked in that
		/// order; a later candidate wins only when strictly closer, so ties keep the earlier one.
		/// The answer is the curve evaluated at the winning t.
		/// </summary>
		private static PointF ClosestPointOnCurve(PointF P, List<PointF> V) {
			List<PointF> W;
			List<double> T = new List<double>(WDegree);
			int N, i;
			double t;
			double min, dist;
			PointF pt, AA;
			AA = new PointF();
			W = ConvertToBezierForm(P, V);
			// T receives the parameters where the squared distance has zero derivative; N is how
			// many were found.
			N = FindRoots(W, WDegree, T, 0);

			PointF X = V[0];
			min = SquaredLength(Subtract(ref P, ref X, ref AA));
			V[0] = X;
			t = 0.0;
			for (i = 0; i < N; i++) {
				pt = EvaluateBezier(V, Degree, T[i], null, null);
				dist = SquaredLength(Subtract(ref P, ref pt, ref AA));
				if (dist < min) {
					min = dist;
					t = T[i];
				}
			}
			X = V[Degree];
			dist = SquaredLength(Subtract(ref P, ref X, ref AA));
			V[Degree] = X;
			if (dist < min) {
				min = dist;
				t = 1.0;
			}
			return EvaluateBezier(V, Degree, t, null, null);
		}

		/// <summary>
		/// Builds the degree-five Bézier whose y values equal (B(t)−P)·B′(t): cV holds the cubic's
		/// points shifted by −P, dV the control points of B′ (differences times 3), and each dot
		/// product of a dV and a cV term is added into slot i + j, weighted by the fixed table z.
		/// The x values are spaced 0, 0.2, …, 1, so W is a function of t and its x-axis crossings
		/// are the wanted parameters.
		/// </summary>
		private static List<PointF> ConvertToBezierForm(PointF P, List<PointF> V) {
			int i, j;
			int m, n, lbound, ubound;
			List<PointF> cV = new List<PointF>(Degree + 1);
			List<PointF> dV = new List<PointF>(Degree);
			List<List<double>> cP = new List<List<double>>(3);
			for (int jj = 0; jj < 3; jj++) {
				cP.Add(new List<double>(4));
			}
			double[][] z = {
			                   new double[] { 1.0, 0.6, 0.3, 0.1 },
			                   new double[] { 0.4, 0.6, 0.6, 0.4 },
			                   new double[] { 0.1, 0.3, 0.6, 1.0 }
			               };
			for (i = 0; i <= Degree; i++) {
				PointF cVi = V[i];
				PointF temp;
				temp = new PointF();
				Subtract(ref cVi, ref P, ref temp);
				V[i] = cVi;
				cV.Add(temp);
			}
			for (i = 0; i <= Degree - 1; i++) {
				PointF Vip1 = V[i + 1];
				PointF Vi = V[i];
				PointF temp;
				temp = new PointF();
				dV.Add(Scale(Subtract(ref Vip1, ref Vi, ref temp), Degree));
				V[i + 1] = Vip1;
				V[i] = Vi;
			}
			for (i = 0; i <= Degree - 1; i++) {
				for (j = 0; j <= Degree; j++) {
					cP[i].Add(Dot(dV[i], cV[j]));
				}
			}
			PointF[] W = new PointF[WDegree + 1];
			for (i = 0; i <= WDegree; i++) {
				W[i] = new PointF((float)i / WDegree, 0f);
			}
			m = Degree;
			n = Degree - 1;
			// k runs over output degrees 0..5; lbound and ubound keep i in 0..3 and j = k − i in
			// 0..2, so k = 4 visits (i, j) = (2, 2) and (3, 1).
			for (int k = 0; k <= m + n; k++) {
				lbound = System.Math.Max(0, k - n);
				ubound = System.Math.Min(k, m);
				for (i = lbound; i <= ubound; i++) {
					j = k - i;
					W[i + j] = new PointF(W[i + j].X, (float)(W[i + j].Y + (cP[j][i] * z[j][i])));
				}
			}
			return new List<PointF>(W);
		}

		/// <summary>
		/// No sign change in the control polygon means no root in this piece, since the curve stays
		/// inside the polygon's convex hull. One change records a root when the depth limit is
		/// reached or the polygon is flat; otherwise, and whenever there are two or more changes,
		/// the piece is split at t = 0.5 and both halves are searched, with left-half roots
		/// appended before right-half ones.
		/// </summary>
		private static int FindRoots(List<PointF> w, int degree, List<double> t, int depth) {
			int i;
			List<PointF> left = new List<PointF>(WDegree + 1);
			List<PointF> right = new List<PointF>(WDegree + 1);
			int left_count, right_count;
			List<double> left_t = new List<double>(WDegree + 1);
			List<double> right_t = new List<double>(WDegree + 1);
			switch (CrossingCount(w, degree)) {
			case 0:
				return 0;
			case 1:
				if (depth >= MaxDepth) {
					// The middle of this piece's x range is used as the root.
					t.Add((w[0].X + w[WDegree].X) / 2.0);
					return 1;
				}
				if (ControlPolygonFlatEnough(w, degree) != 0) {
					t.Add(ComputeXIntercept(w, degree));
					return 1;
				}
				break;
			}
			EvaluateBezier(w, degree, 0.5, left, right);
			left_count = FindRoots(left, degree, left_t, depth + 1);
			right_count = FindRoots(right, degree, right_t, depth + 1);
			for (i = 0; i < left_count; i++) {
				t.Add(left_t[i]);
			}
			for (i = 0; i < right_count; i++) {
				t.Add(right_t[i]);
			}
			return left_count + right_count;
		}

		/// <summary>
		/// Counts sign changes along the control polygon's y values; Math.Sign gives 0 for zero, so
		/// y values (1, 0, −1) count as two changes.
		/// </summary>
		private static int CrossingCount(List<PointF> V, int degree) {
			int i;
			int n = 0, old_sign, sign;
			PointF temp = V[0];
			old_sign = sign = System.Math.Sign(temp.Y);
			for (i = 1; i <= degree; i++) {
				sign = System.Math.Sign(V[i].Y);
				if (sign != old_sign) {
					n++;
				}
				old_sign = sign;
			}
			return n;
		}
		/// <summary>
		/// Returns 1 when the chord may stand in for the curve. Interior points get a signed
		/// squared distance to the chord a·x + b·y + c0 = 0 through the first and last points; the
		/// largest positive and most negative values shift c0 to give two parallel lines, whose
		/// x-axis crossings bound the root, and half that interval is compared with Epsilon.
		/// </summary>
		private static int ControlPolygonFlatEnough(List<PointF> V, int degree) {
			int i;
			List<double> c = new List<double>(degree + 1);
			c.Add(0.0);
			double a, b, c0, d0, d3;
			double L, xmin, xmax;
			PointF borm = V[degree];
			PointF posm = V[0];
			PointF pos0 = V[0];
			a = pos0.Y - borm.Y;
			b = borm.X - posm.X;
			c0 = posm.X * borm.Y - borm.X * posm.Y;
			d3 = a * a + b * b;
			for (i = 1; i < degree; i++) {
				c.Add(a * V[i].X + b * V[i].Y + c0);
				if (c[i] > 0) {
					c[i] = (c[i] * c[i]) / d3;
				}
				if (c[i] < 0) {
					c[i] = -((c[i] * c[i]) / d3);
				}
			}
			d0 = 0.0;
			d3 = 0.0;
			for (i = 1; i < degree; i++) {
				if (c[i] < 0) {
					d3 = System.Math.Min(d3, c[i]);
				}
				if (c[i] > 0) {
					d0 = System.Math.Max(d0, c[i]);
				}
			}
			double xA, xB, xC, yA, yB, yC, det, detInv;
			double x, y;
			xA = 0.0;
			xB = 1.0;
			xC = 0.0;
			yA = a;
			yB = b;
			// Meets a·x + b·y + (c0 + d0) = 0 with y = 0 by Cramer's rule, giving x = −(c0 +
			// d0)/a.
			yC = c0 + d0;
			det = (xA * yB) - (yA * xB);
			detInv = 1.0 / det;
			x = ((xB * yC) - (yB * xC)) * detInv;
			yA = a;
			yB = b;
			yC = c0 + d3;
			det = (xA * yB) - (yA * xB);
			detInv = 1.0 / det;
			y = ((xB * yC) - (yB * xC)) * detInv;
			xmin = System.Math.Min(x, y);
			xmax = System.Math.Max(x, y);
			L = 0.5 * (xmax - xmin);
			if (L < Epsilon) {
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// Where the chord from the first to the last control point crosses the x-axis; ends (0.2,
		/// −1) and (0.4, 1) give 0.3.
		/// </summary>
		private static double ComputeXIntercept(List<PointF> V, int degree) {
			double a, b, x0, y0, det, detInv, x_intercept;
			double XLK = 1.0, YLK = 0.0;
			PointF borm = V[degree];
			PointF pos0 = V[0];
			a = borm.X - pos0.X;
			b = borm.Y - pos0.Y;
			x0 = pos0.X - 0.0;
			y0 = pos0.Y - 0.0;
			det = a * YLK - b * XLK;
			detInv = 1.0 / det;
			x_intercept = (a * y0 - b * x0) * detInv;
			return 0.0 + XLK * x_intercept;
		}
		/// <summary>
		/// de Casteljau evaluation: row i holds degree − i + 1 points, each a (1 − t, t) blend of
		/// neighbours in row i − 1, and the single point of the last row is B(t). When given, Left
		/// gets the first point of each row and Right the last point of each row from the bottom
		/// up, which are the control points of the two halves split at t. Degree 1, points (0, 0)
		/// and (2, 4), t = 0.5 gives (1, 2).
		/// </summary>
		private static PointF EvaluateBezier(List<PointF> V, int degree, double t, List<PointF> Left, List<PointF> Right) {
			int i, j;
			List<List<PointF>> vtemp = new List<List<PointF>>(WDegree + 1);
			for (int k = 0; k < WDegree + 1; k++) {
				vtemp.Add(new List<PointF>(WDegree + 1));
			}
			j = 0;
			for (; j <= degree; j++) {
				vtemp[0].Add(V[j]);
			}
			for (i = 1; i <= degree; i++) {
				vtemp.Add(new List<PointF>());
				j = 0;
				for (; j <= degree - i; j++) {
					vtemp[i].Add(new PointF((float)((((1 - t) * vtemp[i - 1][j].X) + (t * vtemp[i - 1][j + 1].X))), (float)((((1 - t) * vtemp[i - 1][j].Y) + (t * vtemp[i - 1][j + 1].Y)))));
				}
			}
			if (Left != null) {
				j = 0;
				for (; j <= degree; j++) {
					Left.Add(vtemp[j][0]);
				}
			}
			if (Right != null) {
				j = 0;
				for (; j <= degree; j++) {
					Right.Add(vtemp[degree - j][j]);
				}
			}
			return vtemp[degree][0];
		}
		private static PointF Scale(PointF v, double s) {
			PointF result = new PointF((float)(v.X * s), (float)(v.Y * s));
			return result;
		}
		/// <summary>
		/// Compares the cubic at the middle parameter u with the quadratic at its own parameter
		/// 0.5, which is (start + 2·control + end)/4; true when their squared distance is under
		/// tolerance².
		/// </summary>
		private static bool IsCloseEnough(double t0, double t1, double startX, double startY, double ctrlX, double ctrlY, double endX, double endY) {
			double x1, y1, x2, y2;
			double u = (t0 + t1) / 2.0;
			x1 = ((((ax * u) + bx) * u + cx) * u) + dx;
			y1 = ((((ay * u) + by) * u + cy) * u) + dy;
			x2 = (startX + (2.0 * ctrlX) + endX) / 4.0;
			y2 = (startY + (2.0 * ctrlY) + endY) / 4.0;
			if ((((x1 - x2) * (x1 - x2)) + ((y1 - y2) * (y1 - y2))) < (tolerance * tolerance)) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Fits one quadratic to the cubic on [t0, t1], taking as control point the meeting of the
		/// tangent lines at both ends, each built from the derivative there. side −1 replaces the
		/// start tangent with the stored line, side 1 the end tangent. On failure the range is
		/// halved; the stored line stays with the half that still touches that end, and the other
		/// half gets side 0.
		/// </summary>
		private static void Subdivide(double t0, double t1, int side) {
			double dx0, dy0, dx1, dy1, x0, y0, x1, y1, det, u;
			dx0 = ((3.0 * ax * t0) + (2.0 * bx)) * t0 + cx;
			dy0 = ((3.0 * ay * t0) + (2.0 * by)) * t0 + cy;
			dx1 = ((3.0 * ax * t1) + (2.0 * bx)) * t1 + cx;
			dy1 = ((3.0 * ay * t1) + (2.0 * by)) * t1 + cy;
			x0 = ((((ax * t0) + bx) * t0 + cx) * t0) + dx;
			y0 = ((((ay * t0) + by) * t0 + cy) * t0) + dy;
			x1 = ((((ax * t1) + bx) * t1 + cx) * t1) + dx;
			y1 = ((((ay * t1) + by) * t1 + cy) * t1) + dy;
			double a0 = dy0;
			double b0 = -dx0;
			double c0 = (dx0 * y0) - (dy0 * x0);
			double a1 = dy1;
			double b1 = -dx1;
			double c1 = (dx1 * y1) - (dy1 * x1);
			double controlX, controlY;
			if (side == -1) {
				a0 = lineA;
				b0 = lineB;
				c0 = lineC;
			} else if (side == 1) {
				a1 = lineA;
				b1 = lineB;
				c1 = lineC;
			}
			det = (a0 * b1) - (b0 * a1);
			// A zero det means the lines are parallel and have no meeting point, so the range is
			// split instead.
			if (det != 0.0) {
				controlX = ((b0 * c1) - (c0 * b1)) / det;
				controlY = ((c0 * a1) - (a0 * c1)) / det;
				if (IsCloseEnough(t0, t1, x0, y0, controlX, controlY, x1, y1)) {
					segments.Add(new CurveSegment(x0, y0, controlX, controlY, x1, y1));
					return;
				}
			}
			if (side == -1) {
				u = (t0 + t1) / 2.0;
				Subdivide(t0, u, side);
				Subdivide(u, t1, 0);
			} else if (side == +1) {
				u = (t0 + t1) / 2.0;
				Subdivide(t0, u, 0);
				Subdivide(u, t1, side);
			} else {
				u = (t0 + t1) / 2.0;
				Subdivide(t0, u, 0);
				Subdivide(u, t1, 0);
			}
		}
		/// <summary>
		/// Reads exactly the first four entries of V as control points, so V needs at least four.
		/// </summary>
		public static PointF ClosestPointOnCurve(Point P, List<Point> V) {
			List<PointF> tmpPts = new List<PointF>();
			for (int i = 0; i < 4; i++) {
				tmpPts.Add(new PointF(V[i].X, (float)(V[i].Y)));
			}
			return ClosestPointOnCurve(new PointF((float)P.X, (float)(P.Y)), tmpPts);
		}
		/// <summary>
		/// Sets the static coefficients, then picks split points from the roots of qa·u² + qb·u +
		/// qc, which are zero where the cross product of the first and second derivatives vanishes,
		/// i.e. at inflection points. Pieces are passed to Subdivide in order, so segments come out
		/// from start to end.
		/// </summary>
		public static List<CurveSegment> ComputeCurveSegments(int x0, int y0, int x1, int y1, int x2, int y2, int x3, int y3) {
			segments = new List<CurveSegment>();
			ax = x3 - x0 - 3 * (x2 - x1);
			bx = 3 * (x2 - x1) - 3 * (x1 - x0);
			cx = 3 * (x1 - x0);
			dx = x0;
			ay = y3 - y0 - 3 * (y2 - y1);
			by = 3 * (y2 - y1) - 3 * (y1 - y0);
			cy = 3 * (y1 - y0);
			dy = y0;
			double qa = 6 * (ax * by - bx * ay);
			double qb = 6 * (ax * cy - cx * ay);
			double qc = 2 * (bx * cy - cx * by);
			double disc = (qb * qb) - 4 * qa * qc;
			// All three zero means the cross product is zero everywhere, so the curve lies on a
			// line and one segment with its control at the integer midpoint of the ends covers it.
			if (qa == 0 && qb == 0 && qc == 0) {
				segments.Add(new CurveSegment(x0, y0, (x0 + x3) / 2, (y0 + y3) / 2, x3, y3));
			} else if (qa == 0 && qb == 0) {
				segments.Add(new CurveSegment(x0, y0, cx / 2.0 + x0, cy / 2.0 + y0, x3, y3));
			} else {
				double ul, u0, u1, temp;
				// Linear case: its one root splits the range only when strictly inside (0, 1).
				if (qa == 0) {
					ul = (-qc / qb);
					if ((ul > 0) && (ul < 1)) {
						Subdivide(0, ul, 0);
						Subdivide(ul, 1, 0);
					} else {
						Subdivide(0, 1, 0);
					}
				} else if (disc == 0) {
					ul = (-qb / (2 * qa));
					if ((ul >= 0) && (ul <= 1)) {
						double p1x, p2x, p1y, p2y;
						p2x = 6 * ax * ul + 2 * bx;
						p2y = 6 * ay * ul + 2 * by;
						p1x = ((ax * ul + bx) * ul + cx) * ul + dx;
						p1y = ((ay * ul + by) * ul + cy) * ul + dy;
						if (p2y != 0) {
							lineA = 1.0;
							lineB = -p2x / p2y;
							lineC = -(lineA * p1x + lineB * p1y);
						} else {
							lineA = 0.0;
							lineB = 1.0;
							lineC = -p1y;
						}
						if (ul == 0) {
							Subdivide(0, 1, -1);
						} else if (ul == 1) {
							Subdivide(0, 1, 1);
						} else {
							Subdivide(0, ul, 1);
							Subdivide(ul, 1, -1);
						}
					} else {
						Subdivide(0, 1, 0);
					}
				} else if (disc > 0) {
					u0 = (-qb - System.Math.Sqrt(disc)) / (2.0 * qa);
					u1 = (-qb + System.Math.Sqrt(disc)) / (2.0 * qa);
					if (u0 > u1) {
						temp = u0;
						u0 = u1;
						u1 = temp;
					}
					if ((u0 > 0) && (u0 < 1)) {
						Subdivide(0, u0, 0);
						if ((u1 < 1)) {
							Subdivide(u0, u1, 0);
							Subdivide(u1, 1, 0);
						} else {
							Subdivide(u0, 1, 0);
						}
					} else if ((u1 > 0) && (u1 < 1)) {
						Subdivide(0, u1, 0);
						Subdivide(u1, 1, 0);
					} else {
						Subdivide(0, 1, 0);
					}
				} else {
					Subdivide(0, 1, 0);
				}
			}
			return segments;
		}
		public static List<CurveSegment> ComputeCurveSegments(Point p0, Point p1, Point p2, Point p3) {
			return ComputeCurveSegments(p0.X, p0.Y, p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y);
		}
	}
}
