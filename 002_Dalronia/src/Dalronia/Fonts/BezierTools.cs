using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dalronia.Fonts
{
    /// <summary>
    /// Класс, хранящий сегмент квадратичной кривой Безье.
    /// </summary>
    internal class BezierSegment
    {
        public BezierSegment(double P1X, double P1Y, double P2X, double P2Y, double P3X, double P3Y)
        {
            StartX = P1X;
            StartY = P1Y;
            ControlX = P2X;
            ControlY = P2Y;
            EndX = P3X;
            EndY = P3Y;
        }

        public double StartX;
        public double StartY;
        public double ControlX;
        public double ControlY;
        public double EndX;
        public double EndY;
    }

    internal static class BezierMath
    {
        #region Private members

        #region Вспомогательные функции

        private static double SquaredLength(PointF a)
        {
            return a.X * a.X + a.Y * a.Y;
        }

        private static PointF Subtract(ref PointF a, ref PointF b, ref PointF result)
        {
            result.X = a.X - b.X;
            result.Y = a.Y - b.Y;
            return result;
        }

        private static double Dot(PointF a, PointF b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        #endregion

        #region Поиск точки, ближайшей к изучаемой
        /*
		 *  FindClosestPoint
		 *
		 *	Given a 2D point and a 2D Bezier curve, try to find
		 *	the parameter value for the closest point on the 
		 *	curve.
		 *
		 *  Parameters:
		 *		P :  2D point
		 *		V : a B-curve defined by an array of 2D control and end points.
		 *		Number of control points = Degree+1.
		 * */

        private static readonly int MaxDepth = 64;		// Maximum depth for recursion 
        /// <summary>
        /// 2^-(64+1), about 2.7e-20.
        /// </summary>
        private static double Epsilon = Math.Pow(2.0, (-MaxDepth) - 1); // Flatness control value 

        private static readonly int Degree = 3; 	    /*  Cubic Bezier curve		        */
        private static readonly int WDegree = 5; 	    /*  Degree of eqn to find roots of	*/

        /// <summary>
        /// Roots of (B(t) − P)·B′(t) = 0 on [0, 1] give the interior stationary points of the
        /// distance. Both end points are tested too, because the nearest point may lie at t = 0 or
        /// t = 1, where that product need not vanish. Squared distances keep the same order, so no
        /// square root is taken. Returns the curve point, not the parameter.
        /// </summary>
        private static PointF FindClosestPoint(PointF P, List<PointF> V)
        {
            List<PointF> candidates;		        /*  Candidate points						*/
            List<double> parameters = new List<double>(WDegree); /*	Parameter values for point 				*/

            candidates = ConvertToBezierForm(P, V);
            int solutionCount = FindRoots(candidates, WDegree, parameters, 0);

            /* Find parameter value for closest point */
            double min;        /*  Parameter value for closest point		*/
            double dist;        /*  Current closest distance				*/
            double newDist;        /*  Distance to candidate point				*/
            PointF Q; 	                /*  Current closest point		*/
            PointF V0;
            PointF nV = default(PointF);

            /* Check both the end points ! */
            V0 = V[0];
            dist = SquaredLength(Subtract(ref P, ref V0, ref nV));
            // Subtract only writes its third argument, so storing V0 back leaves the list
            // unchanged.
            V[0] = V0;
            min = 0.0;

            for (int i = 0; i < solutionCount; i++)
            {
                Q = EvaluateBezier(V, Degree, parameters[i], null, null);
                newDist = SquaredLength(Subtract(ref P, ref Q, ref nV));
                if (newDist < dist)
                {
                    dist = newDist;
                    min = parameters[i];
                }
            }

            V0 = V[Degree];
            newDist = SquaredLength(Subtract(ref P, ref V0, ref nV));
            V[Degree] = V0;
            if (newDist < dist)
            {
                dist = newDist;
                min = 1.0;
            }
            return EvaluateBezier(V, Degree, min, null, null);
        }

        /*
	     *  ConvertToBezierForm :
         *      Given a point and a Bezier curve, generate a 5th-degree
		 *	    Bezier-format equation whose solution finds the point on the
		 *      curve nearest the user-defined point.
		 *  Parameters:
		 * 		P : point to find t for
		 *		V : curve to find (t CAP) for
		 *		return : array of 6 points defining the equation
         * */

        private static List<PointF> ConvertToBezierForm(PointF P, List<PointF> V)
        {
            int i;

            /* Determine the c's -these are vectors created by subtracting point P from each of the control points	*/
            List<PointF> cVectors = new List<PointF>(Degree + 1);
            // c_i = V_i − P are the control points of B(t) − P.
            for (i = 0; i <= Degree; i++)
            {
                PointF V1 = V[i];
                PointF c = default(PointF);
                Subtract(ref V1, ref P, ref c);
                V[i] = V1;
                cVectors.Add(c);
            }

            /* Determine the d's -these are vectors created by subtracting each control point from the next	  */
            List<PointF> dVectors = new List<PointF>(Degree);
            // d_i = 3(V_{i+1} − V_i) are the control points of the derivative B′(t), a quadratic.
            for (i = 0; i <= Degree - 1; i++)
            {
                PointF next = V[i + 1];
                PointF current = V[i];
                PointF t = default(PointF);
                dVectors.Add(Scale(Subtract(ref next, ref current, ref t), 3.0));
                V[i + 1] = next;
                V[i] = current;
            }

            /* Create the c,d table -this is a table of dot products of the c's and d's */
            List<List<double>> cdTable = new List<List<double>>(3);
            for (int j = 0; j < 3; j++)
            {
                cdTable.Add(new List<double>(4));
            }
            // cdTable[j][i] = d_j · c_i, with row j over the 3 derivative points and column i over
            // the 4 curve points.
            for (int row = 0; row <= Degree - 1; row++)
            {
                for (int column = 0; column <= Degree; column++)
                {
                    cdTable[row].Add(Dot(dVectors[row], cVectors[column]));
                }
            }

            /*  Precomputed coefficients for cubics */
            double[][] z = new double[][] {
                new double[] { 1.0, 0.6, 0.3, 0.1 },
                new double[] { 0.4, 0.6, 0.6, 0.4 },
                new double[] { 0.1, 0.3, 0.6, 1.0 } };

            /*  W (result) is a set of WDegree + 1 points */
            List<PointF> W = new List<PointF>(WDegree + 1);
            // The X of each control point is i/5, its parameter position, so crossings of the
            // polygon with the x-axis read directly as values of t. Y collects the coefficients
            // below.
            for (i = 0; i <= WDegree; i++)
            {
                W.Add(new PointF((float)i / WDegree, 0));
            }

            int n, m;
            n = Degree;
            m = Degree - 1;
            // The product of a degree-3 and a degree-2 Bernstein form has degree 5. Term (i, j)
            // adds to coefficient i + j, weighted by z[j][i] = C(3,i)·C(2,j)/C(5,i+j); for
            // example, z[1][1] = 3·2/10 = 0.6. The bounds lb and ub keep i within 0..3 and j
            // within 0..2.
            for (int k = 0; k <= n + m; k++)
            {
                int lb = Math.Max(0, k - m);
                int ub = Math.Min(k, n);
                for (i = lb; i <= ub; i++)
                {
                    int j = k - i;
                    W[i + j] = new PointF(
                        W[i + j].X,
                        (float)(W[i + j].Y + cdTable[j][i] * z[j][i]));
                }
            }

            return W;
        }

        /*
	     *  FindRoots :
		 *      Given a 5th-degree equation in Bernstein-Bezier form, find
		 *	all of the roots in the interval [0, 1].  Return the number
		 *	of roots found.
         * */

        private static int FindRoots(List<PointF> w, int degree, List<double> t, int depth)
        {
            List<PointF> Left = new List<PointF>(WDegree + 1);
            List<PointF> Right = new List<PointF>(WDegree + 1);
            int leftCount;
            int rightCount;
            List<double> leftT = new List<double>(WDegree + 1);
            List<double> rightT = new List<double>(WDegree + 1);
            /*  Solve w(x) = 0 	*/

            /*  Find the number of zero crossings in the control polygon. Application of Descartes' Rule of Signs	*/
            switch (CrossingCount(w, degree))
            {
                // The number of sign changes is an upper bound on the number of roots, so zero
                // changes proves there is none on this interval.
                case 0: 	    /*  No solutions here	*/
                    return 0;
                case 1: 	    /*  Unique solution		*/
                    /*  Stop recursion when the tree is deep enough */
                    /*  If deep enough, return 1 solution at midpoint  */
                    if (depth >= MaxDepth)
                    {
                        // After 64 halvings the interval is 2^-64 wide. Its parameter range runs
                        // from w[0].X to w[5].X, and its midpoint is taken as the root.
                        t.Add((w[0].X + w[WDegree].X) / 2.0);
                        return 1;
                    }
                    /*  Compute intersection of chord from first control point to last
		            *  with x-axis because the curve is very flat */
                    if (ControlPolygonFlatEnough(w, degree) != 0)
                    {
                        // With one sign change and a flat polygon, the chord's crossing of the
                        // x-axis is taken as the root.
                        t.Add(ComputeXIntercept(w, degree));
                        return 1;
                    }
                    break;
            }

            /*  Otherwise, solve recursively after subdividing control polygon */
            EvaluateBezier(w, degree, 0.5, Left, Right);             /*  Split curve at midpoint  */
            // The left half is solved before the right, so t receives roots in increasing order.
            leftCount = FindRoots(Left, degree, leftT, depth + 1);   /*  Solve left curve         */
            rightCount = FindRoots(Right, degree, rightT, depth + 1);  /*  Solve right curve        */
            for (int i = 0; i < leftCount; i++)
            {
                t.Add(leftT[i]);
            }
            for (int i = 0; i < rightCount; i++)
            {
                t.Add(rightT[i]);
            }
            return leftCount + rightCount;
        }


        /*
         *  CrossingCount :
         *      Count the number of times a Bezier control polygon crosses 0. This number is >= the number of roots.
         *  Parameters:
         * 		V    : Control pts of Bezier curve
         *		degree  : Degree of Bezier curve
         * */

        private static int CrossingCount(List<PointF> V, int degree)
        {
            int i; 		                    /*  Index variable	  */
            int NumberOfZeroCrossings = 0; 	/*  Number of zero-crossings	*/

            int Sa, Sb; 	                /*  Sign of previous and current control point	*/

            PointF pointF = V[0];
            Sb = Sa = Math.Sign(pointF.Y);
            for (i = 1; i <= degree; i++)
            {
                // Math.Sign gives 0 for a zero Y, which differs from both neighbours, so a run of
                // +, 0, − counts as two changes.
                Sb = Math.Sign(V[i].Y);
                if (Sb != Sa)
                {
                    NumberOfZeroCrossings++;
                }
                Sa = Sb;
            }
            return NumberOfZeroCrossings;
        }


        /*
         *  ControlPolygonFlatEnough :
         *      Check if the control polygon of a Bezier curve is flat enough for recursive subdivision to bottom out.
         *  Parameters:
		 * 		V : Control points of the Bezier curve
		 *		degree : Degree of Bezier curve
         * */

        private static int ControlPolygonFlatEnough(List<PointF> V, int degree)
        {
            int i;	            /* Index variable			   */
            List<double> distance = new List<double>(degree + 1);
            distance.Add(0.0);
            double a1;       /* x intercept of line		   */
            double b1;       /* 1 / (slope of the line)	   */
            double distMax, distMin; 			/*  Distances of points from the line	*/

            /* Find the perpendicular distance from each interior control point to the line connecting V[0] and V[degree]	*/
            PointF first = V[0];
            PointF last = V[degree];
            // a·x + b·y + c = 0 is the line through V[0] and V[degree].
            double a = first.Y - last.Y; 	/*  Compute values for line		                                        */
            double b = last.X - first.X;
            double c = first.X * last.Y - last.X * first.Y;

            /* Compute a squared-length unit vector from V[0] to V[degree]	*/
            double abSquared = (a * a) + (b * b);

            for (i = 1; i < degree; i++)                 /*  Compute distance from each of the points to that line	*/
            {
                distance.Add(a * V[i].X + b * V[i].Y + c);
                if (distance[i] > 0.0)
                {
                    // Stores the signed squared distance to that line: value² / (a² + b²), keeping
                    // the sign of the raw value. Only the interior points 1..degree−1 are
                    // measured.
                    distance[i] = (distance[i] * distance[i]) / abSquared;
                }
                if (distance[i] < 0.0)
                {
                    distance[i] = -((distance[i] * distance[i]) / abSquared);
                }
            }

            /* Find the intercepts of the bounding box */
            distMin = 0.0;
            distMax = 0.0;
            for (i = 1; i < degree; i++)
            {
                if (distance[i] < 0.0)
                {
                    distMin = Math.Min(distMin, distance[i]);
                }
                if (distance[i] > 0.0)
                {
                    distMax = Math.Max(distMax, distance[i]);
                }
            }

            /* Solve for new intercepts */
            double det;
            double dInv;
            double cn;
            double a2n;
            double b2n;
            double c2n;
            // (a1, b1, cn) = (0, 1, 0) is the x-axis. Each copy of the chord line, shifted by
            // distMax or distMin, is intersected with it.
            a1 = 0.0;
            b1 = 1.0;
            cn = 0.0;
            a2n = a;
            b2n = b;
            c2n = c + distMax;
            det = a1 * b2n - a2n * b1;
            dInv = 1.0 / det;
            double intercept1 = (b1 * c2n - b2n * cn) * dInv;
            a2n = a;
            b2n = b;
            c2n = c + distMin;
            det = a1 * b2n - a2n * b1;
            dInv = 1.0 / det;
            double intercept2 = (b1 * c2n - b2n * cn) * dInv;

            /* Stop if flat enough -the distance between the intercepts is below the flatness control value  */
            double leftIntercept = Math.Min(intercept1, intercept2);
            double rightIntercept = Math.Max(intercept1, intercept2);
            // This is half the gap between the two crossings. The polygon counts as flat when it
            // is below Epsilon.
            double error = 0.5 * (rightIntercept - leftIntercept);
            if (error < Epsilon)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }


        /*
         *  ComputeXIntercept :
         *      Compute intersection of chord from first control point to last with x-axis.
         *  Parameters:
		 * 		V : Control points
		 *		degree : Degree of curve
         * */

        private static double ComputeXIntercept(List<PointF> V, int degree)
        {
            double a1 = 1.0;
            double b1 = 0.0;
            PointF pointF = V[degree];
            double a2n = pointF.X - V[0].X;
            pointF = V[degree];
            double b2n = pointF.Y - V[0].Y;
            pointF = V[0];
            double c2n = pointF.X - 0.0;
            double cn = V[0].Y - 0.0;
            // Solves for the x where the chord from V[0] to V[degree] meets y = 0: x0 − (xd −
            // x0)·y0/(yd − y0). For (0.2, −1) and (0.4, 1) this is 0.2 + 0.1 = 0.3.
            double det = a2n * b1 - b2n * a1;
            double dInv = 1.0 / det;
            double xnm = (a2n * cn - b2n * c2n) * dInv;
            return 0.0 + a1 * xnm;
        }



        /*
		 *  EvaluateBezier :
		 *      Evaluate a Bezier curve at a particular parameter value.
		 *      Fill in control points for resulting sub-curves if 
		 *      "Left" and "Right" are non-null.
		 *  Parameters:
		 * 		V : Control pts
		 *		degree  : Degree 
		 *		t : Parameter value 0 <= t <= 1
         * */

        private static PointF EvaluateBezier(List<PointF> list, int degree, double t, List<PointF> left, List<PointF> right)
        {
            // De Casteljau evaluation: row i holds degree − i + 1 points, each blending two
            // neighbours of row i − 1 by (1 − t, t). The single point in the last row is the curve
            // point.
            int i, j; 		/*  Index variables			*/
            List<List<PointF>> Vtemp = new List<List<PointF>>(WDegree + 1);

            for (int k = 0; k < WDegree + 1; k++)
            {
                Vtemp.Add(new List<PointF>(WDegree + 1));
            }

            /* Copy array */
            for (j = 0; j <= degree; j++)
            {
                Vtemp[0].Add(list[j]);
            }

            /* Triangle computation */
            for (i = 1; i <= degree; i++)
            {
                Vtemp.Add(new List<PointF>());
                for (j = 0; j <= degree - i; j++)
                {
                    Vtemp[i].Add(new PointF(
                        (float)((1.0 - t) * Vtemp[i - 1][j].X + t * Vtemp[i - 1][j + 1].X),
                        (float)((1.0 - t) * Vtemp[i - 1][j].Y + t * Vtemp[i - 1][j + 1].Y)));
                }
            }

            // The first point of each row gives the left sub-curve's control points, and the last
            // point of each row, taken from the bottom up, gives the right one. Both lists are
            // appended to, so callers pass empty lists.
            if (left != null)
            {
                for (j = 0; j <= degree; j++)
                {
                    left.Add(Vtemp[j][0]);
                }
            }
            if (right != null)
            {
                for (j = 0; j <= degree; j++)
                {
                    right.Add(Vtemp[degree - j][j]);
                }
            }

            return Vtemp[degree][0];
        }
        #endregion

        #region Рассчет контрольных точек и кругов
        private static PointF Scale(PointF v, double s)
        {
            PointF a = new PointF((float)(v.X * s), (float)(v.Y * s));
            return a;
        }

        private static bool IsCloseEnough(double a, double b, double x1, double y1, double x2, double y2, double x3, double y3)
        {
            double x;
            double y;
            // Compares the cubic at the middle parameter of [a, b] with the quadratic at its own t
            // = 0.5, which is (P1 + 2·P2 + P3)/4. For (0,0), (4,8), (8,0) that point is (4,4).
            // Squared distances are compared, so a tolerance of 5 becomes 25.
            double t = (a + b) / 2.0;
            x = ((ax * t + bx) * t + cx) * t + dx;
            y = ((ay * t + by) * t + cy) * t + dy;
            double midX = (x1 + 2.0 * x2 + x3) / 4.0;
            double midY = (y1 + 2.0 * y2 + y3) / 4.0;
            if ((x - midX) * (x - midX) + (y - midY) * (y - midY) < tolerance * tolerance)
            {
                return true;
            }
            return false;
        }

        private static void Approximate(double a, double b, int mode)
        {
            double startTangentX = (3.0 * ax * a + 2.0 * bx) * a + cx; /* Start tangent*/
            double startTangentY = (3.0 * ay * a + 2.0 * by) * a + cy; /* Start tangent*/

            double endTangentX = (3.0 * ax * b + 2.0 * bx) * b + cx; /* End tangent*/
            double endTangentY = (3.0 * ay * b + 2.0 * by) * b + cy; /* End tangent*/

            double startX = ((ax * a + bx) * a + cx) * a + dx; /* Start point*/
            double startY = ((ay * a + by) * a + cy) * a + dy; /* Start point*/

            double c1;
            double a2;
            double b2;
            double c2;
            double a1;
            double b1;

            double endX = ((ax * b + bx) * b + cx) * b + dx; /* End point*/
            double endY = ((ay * b + by) * b + cy) * b + dy; /* End point*/
            // Each tangent becomes a line a·x + b·y + c = 0 through its end point. The quadratic's
            // control point is where the two lines meet, found below by Cramer's rule.
            a1 = startTangentY;
            b1 = -startTangentX;
            c1 = startTangentX * startY - startTangentY * startX;
            a2 = endTangentY;
            b2 = -endTangentX;
            c2 = endTangentX * endY - endTangentY * endX;
            // Mode -1 puts the inflection line on the start side and mode 1 puts it on the end
            // side. Mode 0 keeps both computed tangents.
            if (mode == -1)
            {
                a1 = lineA;
                b1 = lineB;
                c1 = lineC;
            }
            else if (mode == 1)
            {
                a2 = lineA;
                b2 = lineB;
                c2 = lineC;
            }

            double det = a1 * b2 - b1 * a2;
            // Parallel tangents have no intersection, so in that case the interval is always
            // halved.
            if (det != 0.0)
            {
                double controlX = (b1 * c2 - c1 * b2) / det;
                double controlY = (c1 * a2 - a1 * c2) / det;

                if (IsCloseEnough(a, b, startX, startY, controlX, controlY, endX, endY))
                {
                    segments.Add(new BezierSegment(startX, startY, controlX, controlY, endX, endY));
                    return;
                }
            }

            // Only the half that still touches the inflection end keeps the mode. The inner halves
            // go back to plain tangents.
            if (mode == -1)
            {
                Approximate(a, (a + b) / 2.0, mode);
                Approximate((a + b) / 2.0, b, 0);
            }
            else if (mode == 1)
            {
                Approximate(a, (a + b) / 2.0, 0);
                Approximate((a + b) / 2.0, b, mode);
            }
            else
            {
                Approximate(a, (a + b) / 2.0, 0);
                Approximate((a + b) / 2.0, b, 0);
            }
        }
        #endregion

        #endregion

        #region Public members


        /// <summary>
        /// Only V[0]..V[3] are read, so V needs at least four points; any extra points are ignored.
        /// </summary>
        public static PointF FindClosestPoint(Point P, List<Point> V)
        {
            List<PointF> Vpf = new List<PointF>();
            for (int i = 0; i < 4; i++)
            {
                Vpf.Add(new PointF(V[i].X, V[i].Y));
            }

            return FindClosestPoint(new PointF(P.X, P.Y), Vpf);
        }

        public static List<BezierSegment> ApproximateByQuadratics(int x0, int y0, int x1, int y1, int x2, int y2, int x3, int y3)
        {
            // Approximate reads these static fields and appends to segments, so they must all be
            // set here before any call to it. Each call to this method replaces the previous list.
            segments = new List<BezierSegment>();
            // Power-basis coefficients, so that x(t) = ax t³ + bx t² + cx t + dx. For x0..x3 = 0,
            // 1, 2, 3 this gives ax = 0, bx = 0, cx = 3, dx = 0, that is x(t) = 3t.
            ax = x3 - x0 - 3 * (x2 - x1);
            bx = 3 * (x2 - x1) - 3 * (x1 - x0);
            cx = 3 * (x1 - x0);
            dx = x0;
            ay = y3 - y0 - 3 * (y2 - y1);
            by = 3 * (y2 - y1) - 3 * (y1 - y0);
            cy = 3 * (y1 - y0);
            dy = y0;

            // A, B and C are the coefficients of A t² + B t + C, which equals minus the cross
            // product of the first and second derivatives of the cubic. Its roots in (0, 1) are
            // inflection points, and the curve is split there.
            double A = 6.0 * (ax * by - bx * ay);
            double B = 6.0 * (ax * cy - cx * ay);
            double C = 2 * (bx * cy - cx * by);
            double det = B * B - 4.0 * A * C;

            // When all three are zero, the curve is handled as a straight line with the control
            // point at the chord midpoint. These are integer divisions, so x0 = 0, x3 = 5 gives 2.
            if ((A == 0) && (B == 0) && (C == 0))
            {
                segments.Add(new BezierSegment(x0, y0, (x0 + x3) / 2, (y0 + y3) / 2, x3, y3));
            }
            else if ((A == 0) && (B == 0))
            {
                // The equation reduces to a nonzero constant, so there is no inflection. A single
                // quadratic is emitted with its control point at the start plus half of the start
                // derivative (cx, cy).
                segments.Add(new BezierSegment(x0, y0, cx / 2.0 + x0, cy / 2.0 + y0, x3, y3));
            }
            else
            {
                if (A == 0)
                {
                    // With A zero the equation is linear: B t + C = 0.
                    double t1 = -C / B;
                    if ((t1 > 0.0) && (t1 < 1.0))
                    {
                        Approximate(0, t1, 0);
                        Approximate(t1, 1, 0);
                    }
                    else
                    {
                        Approximate(0, 1, 0);
                    }
                }
                else
                {
                    if (det == 0f)
                    {
                        double t1 = -B / (2 * A);
                        if ((t1 >= 0.0) && (t1 <= 1.0))
                        {
                            double ddx = 6.0 * ax * t1 + 2.0 * bx;
                            double ddy = 6.0 * ay * t1 + 2.0 * by;
                            double px = ((ax * t1 + bx) * t1 + cx) * t1 + dx;
                            double py = ((ay * t1 + by) * t1 + cy) * t1 + dy;

                            // The line passes through the curve point at t1 and runs along the
                            // second derivative (ddx, ddy). When ddy is zero, it is taken as the
                            // horizontal line y = py.
                            if (ddy != 0.0)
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

                            // At an end point only one sub-curve exists, so the line replaces the
                            // tangent at that end. Otherwise both pieces share it at t1.
                            if (t1 == 0.0)
                            {
                                Approximate(0, 1, -1);
                            }
                            else if (t1 == 1.0)
                            {
                                Approximate(0, 1, 1);
                            }
                            else
                            {
                                Approximate(0, t1, 1);
                                Approximate(t1, 1, -1);
                            }
                        }
                        else
                        {
                            Approximate(0, 1, 0);
                        }
                    }
                    else if (det > 0.0)
                    {
                        double t1 = (-B - Math.Sqrt(det)) / (2 * A);
                        double t2 = (-B + Math.Sqrt(det)) / (2 * A);

                        // When A is negative, the formula yields the larger root first, so the
                        // roots are ordered before splitting.
                        if (t1 > t2)
                        {
                            double temp = t1;
                            t1 = t2;
                            t2 = temp;
                        }
                        if ((t1 > 0.0) && (t1 < 1.0))
                        {
                            Approximate(0, t1, 0);
                            // Here t2 is greater than t1 and so already above 0, so only the upper
                            // bound needs checking.
                            if (t2 < 1.0)
                            {
                                Approximate(t1, t2, 0);
                                Approximate(t2, 1, 0);
                            }
                            else
                            {
                                Approximate(t1, 1, 0);
                            }
                        }
                        else if ((t2 > 0.0) && (t2 < 1.0))
                        {
                            Approximate(0, t2, 0);
                            Approximate(t2, 1, 0);
                        }
                        else
                        {
                            Approximate(0, 1, 0);
                        }
                    }
                    else
                    {
                        Approximate(0, 1, 0);
                    }
                }
            }

            return segments;
        }

        public static List<BezierSegment> ApproximateByQuadratics(Point p0, Point p1, Point p2, Point p3)
        {
            return ApproximateByQuadratics(p0.X, p0.Y, p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y);
        }

        #endregion

        private static double ax;           // a for first coordinate   
        private static double bx;           // b for first coordinate   
        private static double cx;           // c for first coordinate 
        private static double dx;           // d for first coordinate  
        private static double ay;           // a for second coordinate  
        private static double by;           // b for second coordinate  
        private static double cy;           // c for second coordinate    
        private static double dy;           // d for second coordinate

        // Coefficients of the tangent line at the inflection point
        private static double lineA;
        private static double lineB;
        private static double lineC;

        private static double tolerance = 5.0;      // целевое отклонение

        private static List<BezierSegment> segments;
    }
}
