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
    }
}
