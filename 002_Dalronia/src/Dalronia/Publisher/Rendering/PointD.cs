namespace Dalronia
{
    /// <summary>
    /// A point on the page in double precision: where a box starts, a path passes or a circle
    /// has its centre. Vector is the offset between two such points.
    /// </summary>
    public struct PointD
    {
        private double x;
        private double y;

        public PointD(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X { get { return x; } set { x = value; } }

        public double Y { get { return y; } set { y = value; } }

        public static readonly PointD Zero = new PointD(0d, 0d);

        /// <summary>A point reached by the offset v from the origin (the matrices map points as Vector).</summary>
        public static implicit operator PointD(Vector v)
        {
            return new PointD(v.X, v.Y);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
