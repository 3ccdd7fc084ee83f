/*
 * Supplies an XML line-info object that makes up positions as they are read, and a two-dimensional
 * double vector whose components can be read, set and shifted by Side. The Side indexer and Move
 * share one sign rule: Left and Bottom address the negated x and y, while Right and Top address
 * the raw values. Combine relies on that rule to build a vector from two others.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;


namespace Dalronia.Arabic
{
    internal class LineTracker : System.Xml.IXmlLineInfo
    {
        /// <summary>
        /// The counters change only when the properties are read, so the reported numbers depend on
        /// how often a consumer asks for them.
        /// </summary>
        int lineNumber = 0;
        int linePosition = 0;
        public bool HasLineInfo() { return false; }
        /// <summary>
        /// Each read starts a new line: the count goes up by one and the position resets, so the
        /// next LinePosition read yields 1.
        /// </summary>
        public int LineNumber { get { lineNumber++; linePosition = 0; return lineNumber; } }
        public int LinePosition { get { linePosition++; return linePosition; } }
    }
}
namespace Dalronia
{
    public struct Vector
    {
        private double x;
        private double y;

        public Vector(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X { get { return x; } set { x = value; } }

        public double Y { get { return y; } set { y = value; } }

        public double Length()
        {
            return Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Gives the signed extent toward a side. For (3, 5), Left reads -3 and Top reads 5. The
        /// setter uses the same sign, so setting Left to 2 stores x = -2.
        /// </summary>
        public double this[Side side]
        {
            get
            {
                switch (side)
                {
                    case Side.Left:   return -x;
                    case Side.Bottom: return -y;
                    case Side.Right:  return x;
                    case Side.Top:    return y;
                    default:           throw new ArgumentException("Invalid side", "side");
                }
            }
            set
            {
                switch (side)
                {
                    case Side.Left:   x = -value; break;
                    case Side.Bottom: y = -value; break;
                    case Side.Right:  x = value; break;
                    case Side.Top:    y = value; break;
                    default:           throw new ArgumentException("Invalid side", "side");
                }
            }
        }

        public double Angle()
        {
            return Utils.GetAngle(x, y, 1, 0);
        }

        public bool HasNaN()
        {
            return double.IsNaN(x) || double.IsNaN(y);
        }

        /// <summary>
        /// A positive distance moves toward the side, so Left with 2 turns x = 3 into 1.
        /// </summary>
        public void Move(Side side, double distance)
        {
            switch (side)
            {
                case Side.Left:   x -= distance; break;
                case Side.Bottom: y -= distance; break;
                case Side.Right:  x += distance; break;
                case Side.Top:    y += distance; break;
                default:           throw new ArgumentException("Invalid side", "a");
            }
        }

        public static Vector Undefined = new Vector(double.NaN, double.NaN);

        public static Vector NaN { get { return new Vector(double.NaN, double.NaN); } }

        /// <summary>
        /// Starts from zero and moves toward each side by that vector's own extent there. First (3,
        /// 5) with Left and second (7, 2) with Top give (3, 2). Two sides on one axis add their
        /// components.
        /// </summary>
        public static Vector Combine(Vector first, Side firstSide, Vector second, Side secondSide)
        {
            Vector result = new Vector();
            result.Move(firstSide, first[firstSide]);
            result.Move(secondSide, second[secondSide]);
            return result;
        }

        public static bool IsNaN(Vector other)
        {
            return double.IsNaN(other.x) || double.IsNaN(other.y);
        }

        public static Vector operator +(Vector first, Vector second)
        {
            return new Vector(first.x + second.x, first.y + second.y);
        }

        public static Vector operator -(Vector first, Vector second)
        {
            return new Vector(first.x - second.x, first.y - second.y);
        }

        public static Vector operator *(Vector first, double factor)
        {
            return new Vector(first.x * factor, first.y * factor);
        }

        /// <summary>
        /// double.Equals counts NaN as equal to NaN, so two NaN vectors compare equal.
        /// </summary>
        public bool Equals(Vector other)
        {
            return x.Equals(other.x) && y.Equals(other.y);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            return obj is Vector && Equals((Vector)obj);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode();
        }

        public override string ToString()
        {
            TextBuilder builder = new TextBuilder();
            builder.Append(x);
            builder.Append(' ');
            builder.Append(y);
            return builder.ToString();
        }
    }
}
