/*
 * Holds a gradient end point with an optional radius: only the three-argument constructor marks
 * the point radial, and only a radial point lets its radius be read.
 */
using System;
using Vector = Dalronia.Vector;

namespace Dalronia.Drawing.Colors
{
    public class GradientPoint
    {
        private readonly bool isRadial;
        private readonly double radius;
        private readonly double x;
        private readonly double y;

        public GradientPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public GradientPoint(double x, double y, double radius)
        {
            this.x = x;
            this.y = y;
            this.radius = radius;
            isRadial = true;
        }

        public GradientPoint(Vector point) : this(point.X, point.Y)
        {
        }

        public bool IsRadial
        {
            get { return isRadial; }
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        /// <summary>
        /// Throws FieldAccessException for a point built without a radius, so check IsRadial first;
        /// a radial point with radius 0 simply returns 0.
        /// </summary>
        public double R
        {
            get
            {
                if (!isRadial)
                {
                    throw new FieldAccessException("origin isn't radial");
                }
                return radius;
            }
        }
    }
}
