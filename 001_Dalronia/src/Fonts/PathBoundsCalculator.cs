/*
 * Computes a glyph's bounding box from the path commands it receives, while tracking the current
 * point that every relative command moves. A Begin call arms resetBounds, so the first line or
 * curve drawn seeds the box from its start point. Each later segment widens the box, and curves
 * add their real extrema, found from the zeros of the derivative, rather than their control
 * points. Save stops collecting and Restore resumes it at the saved point, so drawing between them
 * moves the pen but leaves the box alone. Width and Bounds hold the result once the commands have
 * been replayed.
 */
namespace Dalronia.Fonts
{
    using System;
    using System.Linq;

    internal class PathBoundsCalculator : CharStringSink
    {
        private int width;
        /// <summary>
        /// Layout is [minX, minY, maxX, maxY] in path units; the four slots are updated in place
        /// and never reallocated.
        /// </summary>
        private int[] bounds;
        /// <summary>
        /// Set by every Begin so the next line or curve replaces the box with its start point
        /// instead of merging into stale values.
        /// </summary>
        private bool resetBounds = false;
        /// <summary>
        /// False until a Begin and between Save and Restore; while false, segments only advance the
        /// current point.
        /// </summary>
        private bool collecting = false;

        public int Width
        {
            get { return width; }
        }

        /// <summary>
        /// Returns the same array the calculator keeps writing to, so a caller holding it sees
        /// later updates rather than a snapshot.
        /// </summary>
        public int[] Bounds
        {
            get { return bounds; }
        }

        public PathBoundsCalculator()
        {
            bounds = new int[4];
        }

        /// <summary>
        /// Moves never touch the box. For lines, a moved-to point counts only through the seeding
        /// step after Begin; curves fold in their own start point.
        /// </summary>
        public override void RMoveTo(int dx, int dy)
        {
            CurrentX += dx;
            CurrentY += dy;
        }

        public override void MoveTo(int x, int y)
        {
            CurrentX = x;
            CurrentY = y;
        }

        public override void RLineTo(int dx, int dy)
        {
            if (collecting)
            {
                if (resetBounds)
                {
                    // Seeds all four sides from the segment's start point, so any values
                    // Begin(width, bounds) copied in are dropped once a line or curve is drawn.
                    bounds[0] = bounds[2] = CurrentX;
                    bounds[1] = bounds[3] = CurrentY;
                    resetBounds = false;
                }

                CurrentX += dx;
                CurrentY += dy;
                // Only the end point is folded in here; the start is already in the box when it is
                // the previous segment's end or the seed.
                bounds[0] = bounds[0] < (CurrentX) ? bounds[0] : CurrentX;
                bounds[1] = bounds[1] < (CurrentY) ? bounds[1] : CurrentY;
                bounds[2] = bounds[2] > (CurrentX) ? bounds[2] : CurrentX;
                bounds[3] = bounds[3] > (CurrentY) ? bounds[3] : CurrentY;
            }
            else
            {
                CurrentX += dx;
                CurrentY += dy;
            }
        }

        public override void RCurveTo(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3)
        {
            double root1, root2;
            double a, b, c, q, t, extremum;

            if (collecting)
            {
                if (resetBounds)
                {
                    bounds[0] = bounds[2] = CurrentX;
                    bounds[1] = bounds[3] = CurrentY;
                    resetBounds = false;
                }

                // Absolute control points P0..P3 built from chained relative offsets; each offset
                // is relative to the previous point, not to P0.
                int px = CurrentX;
                int px1 = CurrentX + dx1;
                int px2 = CurrentX + dx1 + dx2;
                int px3 = CurrentX + dx1 + dx2 + dx3;

                int py = CurrentY;
                int py1 = CurrentY + dy1;
                int py2 = CurrentY + dy1 + dy2;
                int py3 = CurrentY + dy1 + dy2 + dy3;

                // A cubic always passes through its end points, so they start the range; only
                // interior extrema can push it further.
                int minX = Math.Min(px, px3);
                int maxX = Math.Max(px, px3);

                // a, b and c are the coefficients of the x derivative divided by three, a·t² + b·t
                // + c, for the cubic with control values px..px3.
                a = 3 * px1 - px - 3 * px2 + px3;
                b = 2 * (px - 2 * px1 + px2);
                c = px1 - px;

                // With a at zero the derivative is linear and has at most one zero; if b is also
                // zero the derivative is constant and the end points already bound x.
                if (a == 0)
                {
                    if (b != 0)
                    {
                        // Example: x control values 0, 30, 30, 0 give a = 0, b = -60, c = 30, so t
                        // = 0.5 and the extremum below is 3·(-15 + 30)·0.5 = 22.5.
                        t = -c / b;
                        if (0 < t && t < 1)
                        {
                            // The point is evaluated only for a zero strictly inside the curve.
                            // The endpoints are already covered by minX and maxX.
                            extremum = 3 * (b * t / 2 + c) * t + px;
                            // The cast truncates toward zero, so a fractional extremum such as
                            // 22.5 becomes 22 and the box can sit inside the true curve by less
                            // than one unit.
                            minX = (int)Math.Min(minX, extremum);
                            maxX = (int)Math.Max(maxX, extremum);
                        }
                    }
                }
                else
                {
                    // A negative discriminant means the derivative never reaches zero, so x is
                    // monotonic and the end points suffice.
                    q = b * b - 4 * a * c;
                    if (q >= 0)
                    {
                        root1 = (-b + Math.Sqrt(q)) / (2 * a);
                        root2 = (-b - Math.Sqrt(q)) / (2 * a);

                        t = root1;
                        // Runs the same test on root1 and then on root2; roots outside the open
                        // interval (0, 1) lie off the drawn segment and are ignored.
                        for (int k1 = 0; k1 < 2; k1++)
                        {
                            if (0 < t && t < 1)
                            {
                                // Evaluates x(t) - P0 = a·t³ + 1.5·b·t² + 3·c·t in Horner form and
                                // adds P0 back.
                                extremum = ((a * t + 3 * b / 2) * t + 3 * c) * t + px;
                                minX = (int)Math.Min(minX, extremum);
                                maxX = (int)Math.Max(maxX, extremum);
                            }
                            t = root2;
                        }
                    }
                }

                // The y axis repeats the same steps on its own, because a curve's x and y extrema
                // usually fall at different t.
                int minY = Math.Min(py, py3);
                int maxY = Math.Max(py, py3);

                a = 3 * py1 - py - 3 * py2 + py3;
                b = 2 * (py - 2 * py1 + py2);
                c = py1 - py;

                if (a == 0)
                {
                    if (b != 0)
                    {
                        t = -c / b;
                        if (0 < t && t < 1)
                        {
                            extremum = 3 * (b * t / 2 + c) * t + py;
                            minY = (int)Math.Min(minY, extremum);
                            maxY = (int)Math.Max(maxY, extremum);
                        }
                    }
                }
                else
                {
                    q = b * b - 4 * a * c;
                    if (q >= 0)
                    {
                        root1 = (-b + Math.Sqrt(q)) / (2 * a);
                        root2 = (-b - Math.Sqrt(q)) / (2 * a);

                        t = root1;
                        for (int k1 = 0; k1 < 2; k1++)
                        {
                            if (0 < t && t < 1)
                            {
                                extremum = ((a * t + 3 * b / 2) * t + 3 * c) * t + py;
                                minY = (int)Math.Min(minY, extremum);
                                maxY = (int)Math.Max(maxY, extremum);
                            }
                            t = root2;
                        }
                    }
                }

                bounds[0] = bounds[0] < minX ? bounds[0] : minX;
                bounds[1] = bounds[1] < minY ? bounds[1] : minY;
                bounds[2] = bounds[2] > maxX ? bounds[2] : maxX;
                bounds[3] = bounds[3] > maxY ? bounds[3] : maxY;
            }

            // The pen advances whether or not collecting is on, so the relative commands that
            // follow stay correctly placed.
            CurrentX += dx1 + dx2 + dx3;
            CurrentY += dy1 + dy2 + dy3;
        }

        /// <summary>
        /// Quadratic from the current point through one control point. Its only possible extremum
        /// per axis is where the derivative 2·(P1 - P0) + 2·c·t vanishes, at t = (P0 - P1) / c.
        /// </summary>
        public override void CurveTo(int dx1, int dy1, int dx2, int dy2)
        {
            double t, extremum;
            double c;

            if (collecting)
            {
                if (resetBounds)
                {
                    bounds[0] = bounds[2] = CurrentX;
                    bounds[1] = bounds[3] = CurrentY;
                    resetBounds = false;
                }

                int px = CurrentX;
                int px1 = CurrentX + dx1;
                int px2 = CurrentX + dx1 + dx2;

                int py = CurrentY;
                int py1 = CurrentY + dy1;
                int py2 = CurrentY + dy1 + dy2;

                int minX = Math.Min(px, px2);
                int maxX = Math.Max(px, px2);
                c = px - 2 * px1 + px2;
                if (c != 0)
                {
                    // Example: x values 0, 10, 0 give c = -20 and t = (0 - 10) / -20 = 0.5, so the
                    // extremum is (-10 + 20)·0.5 = 5 and maxX becomes 5.
                    t = (px - px1) / c;
                    if (0 < t && t < 1)
                    {
                        extremum = (c * t + 2 * (px1 - px)) * t + px;
                        minX = (int)Math.Min(minX, extremum);
                        maxX = (int)Math.Max(maxX, extremum);
                    }
                }

                int minY = Math.Min(py, py2);
                int maxY = Math.Max(py, py2);
                c = py - 2 * py1 + py2;
                if (c != 0)
                {
                    t = (py - py1) / c;
                    if (0 < t && t < 1)
                    {
                        extremum = (c * t + 2 * (py1 - py)) * t + py;
                        minY = (int)Math.Min(minY, extremum);
                        maxY = (int)Math.Max(maxY, extremum);
                    }
                }

                bounds[0] = bounds[0] < minX ? bounds[0] : minX;
                bounds[1] = bounds[1] < minY ? bounds[1] : minY;
                bounds[2] = bounds[2] > maxX ? bounds[2] : maxX;
                bounds[3] = bounds[3] > maxY ? bounds[3] : maxY;
            }

            CurrentX += dx1 + dx2;
            CurrentY += dy1 + dy2;
        }

        /// <summary>
        /// Folds in the current point regardless of collecting or resetBounds, so a ClosePath
        /// reached before any segment merges that point into whatever the box held.
        /// </summary>
        public override void ClosePath()
        {
            bounds[0] = bounds[0] < CurrentX ? bounds[0] : CurrentX;
            bounds[1] = bounds[1] < CurrentY ? bounds[1] : CurrentY;
            bounds[2] = bounds[2] > CurrentX ? bounds[2] : CurrentX;
            bounds[3] = bounds[3] > CurrentY ? bounds[3] : CurrentY;
        }

        public override void ClosePathMarker()
        {
        }

        /// <summary>
        /// The incoming array must have at least four entries. Its values are copied, not kept, and
        /// they stay in the box only until the first line or curve reseeds it.
        /// </summary>
        public override void Begin(int width, int[] bounds)
        {
            resetBounds = true;
            this.width = width;
            for (int i0 = 0; i0 < 4; i0++)
            {
                this.bounds[i0] = bounds[i0];
            }
            collecting = true;
        }

        public override void Begin(int width)
        {
            resetBounds = true;
            this.width = width;

            collecting = true;
        }

        /// <summary>
        /// Leaves the box as it was; with resetBounds set, the first segment still replaces it.
        /// </summary>
        public override void Begin()
        {
            width = 0;
            resetBounds = true;
            collecting = true;
        }

        public override void EndChar()
        {
        }

        public override void HStem(int y, int dy)
        {
        }

        public override void VStem(int x, int dx)
        {
        }

        public override void HintMask(byte[] mask, byte length)
        {
        }

        public override void CounterMask(byte[] mask, byte length)
        {
        }

        /// <summary>
        /// Returns the pen to the point Save stored and turns collection back on, together with the
        /// inherited Emitting flag.
        /// </summary>
        public override void Restore()
        {
            CurrentX = SavedX;
            CurrentY = SavedY;
            collecting = true;
            Emitting = true;
        }

        /// <summary>
        /// Stores the pen and pauses collection, so segments until Restore move the pen without
        /// widening the box.
        /// </summary>
        public override void Save()
        {
            SavedX = CurrentX;
            SavedY = CurrentY;
            Emitting = false;
            collecting = false;
        }
    }
}
