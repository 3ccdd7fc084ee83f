using System;

namespace Dalronia.Formatting
{
	/// <summary>
	/// One length for each side of a box (margins, offsets, extents), measured outward from the box's
	/// origin: a page of width w and height h anchored at its top-left corner is
	/// (left 0, bottom h, right w, top 0). The layout code also names it LayoutContent.
	/// </summary>
	public class EdgeValues : IMutableSideValues<double>
	{
		private double left;
		private double bottom;
		private double right;
		private double top;

		public EdgeValues()
		{
		}

		/// <summary>The same length on every side (e.g. NaN for "not set yet").</summary>
		public EdgeValues(double value)
			: this(value, value, value, value)
		{
		}

		public EdgeValues(double left, double bottom, double right, double top)
		{
			this.left = left;
			this.bottom = bottom;
			this.right = right;
			this.top = top;
		}

		public double this[Side side]
		{
			get
			{
				switch (side)
				{
					case Side.Left: return left;
					case Side.Bottom: return bottom;
					case Side.Right: return right;
					case Side.Top: return top;
					default: throw new ArgumentException("Invalid side", "side");
				}
			}
			set
			{
				switch (side)
				{
					case Side.Left: left = value; break;
					case Side.Bottom: bottom = value; break;
					case Side.Right: right = value; break;
					case Side.Top: top = value; break;
					default: throw new ArgumentException("Invalid side", "side");
				}
			}
		}

		public double GetValue(Side side)
		{
			return this[side];
		}

		/// <summary>The extent across the axis of a side: the side's length plus its opposite's.</summary>
		public double GetSize(Side side)
		{
			return this[side] + this[SideHelper.Opposite(side)];
		}

		public EdgeValues Clone()
		{
			return new EdgeValues(left, bottom, right, top);
		}

		IMutableSideValues<double> IMutableSideValues<double>.Clone(bool deep)
		{
			return Clone();
		}
	}
}
