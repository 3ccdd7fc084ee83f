namespace Dalronia
{
    /// <summary>
    /// Relations between the four sides of a box: which is opposite, which share an axis, and
    /// the order going round it.
    /// </summary>
    internal static class SideHelper
    {
        /// <summary>The four sides in declaration order: Left, Bottom, Right, Top.</summary>
        public static readonly Side[] All = new Side[] { Side.Left, Side.Bottom, Side.Right, Side.Top };

        public static Side Opposite(Side side)
        {
            switch (side)
            {
                case Side.Left: return Side.Right;
                case Side.Right: return Side.Left;
                case Side.Bottom: return Side.Top;
                case Side.Top: return Side.Bottom;
                default: throw new System.ArgumentException("Invalid side", "side");
            }
        }

        /// <summary>The vector of the given length pointing out of a side (Left is -x, Bottom is -y).</summary>
        public static Vector ToPoint(Side side, double length)
        {
            switch (side)
            {
                case Side.Left: return new Vector(-length, 0d);
                case Side.Right: return new Vector(length, 0d);
                case Side.Bottom: return new Vector(0d, -length);
                case Side.Top: return new Vector(0d, length);
                default: throw new System.ArgumentException("Invalid side", "side");
            }
        }

        public static bool IsOpposite(Side first, Side second)
        {
            return second == Opposite(first);
        }

        /// <summary>True when both sides lie on the same axis: Left/Right, or Bottom/Top.</summary>
        public static bool IsSameAxis(Side first, Side second)
        {
            return first == second || IsOpposite(first, second);
        }

        /// <summary>The next side going clockwise round the box (y up): Left, Top, Right, Bottom.</summary>
        public static Side NextClockwise(Side side)
        {
            switch (side)
            {
                case Side.Left: return Side.Top;
                case Side.Top: return Side.Right;
                case Side.Right: return Side.Bottom;
                case Side.Bottom: return Side.Left;
                default: throw new System.ArgumentException("Invalid side", "side");
            }
        }

        /// <summary>The next side going counter-clockwise round the box (y up): Right, Top, Left, Bottom; with a side it names the corner they share.</summary>
        public static Side NextCounterClockwise(Side side)
        {
            switch (side)
            {
                case Side.Right: return Side.Top;
                case Side.Top: return Side.Left;
                case Side.Left: return Side.Bottom;
                case Side.Bottom: return Side.Right;
                default: throw new System.ArgumentException("Invalid side", "side");
            }
        }

        // The names the layout files call these by (Measure, Axes, EdgeHelper and Sides are this
        // class under other names there).
        public static readonly Side[] AllSides = All;

        public static Side Normal(Side side) { return Opposite(side); }

        public static bool AreOpposite(Side first, Side second) { return IsOpposite(first, second); }

        public static bool AreParallel(Side first, Side second) { return IsSameAxis(first, second); }
        public static bool IsParallel(Side first, Side second) { return IsSameAxis(first, second); }

        public static Vector Along(Side side, double length) { return ToPoint(side, length); }
        public static Vector ToVector(Side side, double length) { return ToPoint(side, length); }
        public static Vector ToOffset(Side side, double length) { return ToPoint(side, length); }
        public static Vector FromSide(Side side, double length) { return ToPoint(side, length); }
        public static Vector Vector(Side side, double length) { return ToPoint(side, length); }

        /// <summary>
        /// The side an edge names: an edge holds every side bit but its opposite's (Edges.Left = 15 ^ Side.Right).
        /// Edges.Fill names no side; Opposite throws for it.
        /// </summary>
        public static Side FromEdge(Edges edge) { return Opposite((Side)(15 ^ (int)edge)); }
        public static Edges ToEdge(Side side) { return (Edges)(15 ^ (int)Opposite(side)); }
    }
}
