/*
 * Mutable two-dimensional point or offset whose coordinates can also be read and set by side. Left
 * and Bottom read as the negated x and y, while Right and Top read as x and y. Move and Combine
 * build on that sign rule, NaN coordinates mark a missing vector, and the operators work per
 * component.
 */
using System;
using System.Diagnostics;

using Dalronia;
using Dalronia.LineInfo;
using Dalronia.Publisher.Helpers;

namespace Dalronia
{
	[DebuggerDisplay("{ToString()}")]
	internal struct Vector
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
		/// Setting and then reading the same side gives the value back; setting Left to 3 makes x
		/// equal -3.
		/// </summary>
		public double this[Edge side]
		{
			get
			{
				switch (side)
				{
					case Edge.Left: return -x;
					case Edge.Bottom: return -y;
					case Edge.Right: return x;
					case Edge.Top: return y;
					default: throw new ArgumentException("Invalid side", "side");
				}
			}
			set
			{
				switch (side)
				{
					case Edge.Left: x = -value; return;
					case Edge.Bottom: y = -value; return;
					case Edge.Right: x = value; return;
					case Edge.Top: y = value; return;
					default: throw new ArgumentException("Invalid side", "side");
				}
			}
		}

		public double Angle()
		{
			return Utils.Angle(x, y, 1, 0);
		}

		public bool HasNaN()
		{
			return double.IsNaN(x) || double.IsNaN(y);
		}

		/// <summary>
		/// Move(Left, 2) on x = 5 gives 3; a negative distance moves the other way.
		/// </summary>
		public void Move(Edge side, double distance)
		{
			switch (side)
			{
				case Edge.Left:
					x -= distance;
					break;
				case Edge.Bottom:
					y -= distance;
					break;
				case Edge.Right:
					x += distance;
					break;
				case Edge.Top:
					y += distance;
					break;
				default:
					throw new ArgumentException("Invalid side", "a");
			}
		}

		public static Vector Combine(Vector a, Edge sideA, Vector b, Edge sideB)
		{
			Vector r;
			r = new Vector();

			// r starts at (0,0), so each Move copies one coordinate: a = (5,7) with Left and b =
			// (2,9) with Top give (5,9). Sides on the same axis add, so Left with Right gives x =
			// a.x + b.x.
			r.Move(sideA, a[sideA]);
			r.Move(sideB, b[sideB]);

			return r;
		}

		public bool Equals(Vector other)
		{
			// double.Equals makes two NaN vectors equal.
			return x.Equals(other.x) && y.Equals(other.y);
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(obj, null))
			{
				return false;
			}
			else
			{
				// Only a boxed Vector can match.
				return (obj is Vector) ? Equals((Vector)obj) : false;
			}
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ y.GetHashCode();
		}

		public override string ToString()
		{
			TextBuilder str;
			str = new TextBuilder();

			str.Append(x);
			str.Append(' ');
			str.Append(y);

			return str.ToString();
		}

		public static Vector NaN
		{
			get { return new Vector(double.NaN, double.NaN); }
		}

		public static bool IsNaN(Vector other)
		{
			return double.IsNaN(other.x) || double.IsNaN(other.y);
		}

		public static Vector operator +(Vector a, Vector b)
		{
			return new Vector(a.x + b.x, a.y + b.y);
		}

		public static Vector operator -(Vector a, Vector b)
		{
			return new Vector(a.x - b.x, a.y - b.y);
		}

		public static Vector operator *(Vector a, double factor)
		{
			return new Vector(a.x * factor, a.y * factor);
		}

		/// <summary>
		/// Holds the same NaN pair as the NaN property.
		/// </summary>
		public static Vector Invalid = new Vector(double.NaN, double.NaN);
	}
}
