using System;

namespace Dalronia.Formatting
{
	/// <summary>
	/// One length for each side of a box (margins, offsets, extents), measured outward from the box's
	/// origin: a page of width w and height h anchored at its top-left corner is
	/// (left 0, bottom h, right w, top 0). The layout code also names it LayoutContent.
	/// </summary>
	public class EdgeValues : IMutableSideValues<double>, IColorSource, IPositionTrack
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

		/// <summary>Left and right take the horizontal length, bottom and top the vertical one.</summary>
		public EdgeValues(double horizontal, double vertical)
			: this(horizontal, vertical, horizontal, vertical)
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

		/// <summary>The extent across the axis of a side, as its callers read it (the width of a run, the height of a cell).</summary>
		public double GetValue(Side side)
		{
			return GetSize(side);
		}

		/// <summary>The extent across the axis of a side: the side's length plus its opposite's.</summary>
		public double GetSize(Side side)
		{
			return this[side] + this[SideHelper.Opposite(side)];
		}

		public virtual EdgeValues Clone()
		{
			return new EdgeValues(left, bottom, right, top);
		}

		/// <summary>
		/// Two boxes are equal when their four lengths are (NaN, an open side, equals NaN): the cell layouts repeat their
		/// formatting until the resolved segments come out the same on two passes in a row (CellLayout.FormatBlock's
		/// SameSegments, LayoutBox's SameIntervals), and each pass builds new boxes.
		/// </summary>
		public override bool Equals(object obj)
		{
			EdgeValues other = obj as EdgeValues;
			return other != null && left.Equals(other.left) && bottom.Equals(other.bottom) && right.Equals(other.right) && top.Equals(other.top);
		}

		public override int GetHashCode()
		{
			return left.GetHashCode() ^ (bottom.GetHashCode() << 1) ^ (right.GetHashCode() << 2) ^ (top.GetHashCode() << 3);
		}

		/// <summary>A snapshot of the lengths (IColorSource.ToValues): a copy.</summary>
		public EdgeValues ToValues()
		{
			return Clone();
		}

		/// <summary>
		/// The lengths of a box laid out along a direction: before and after along the flow, start
		/// and end across it (e.g. an area that starts pathLength into the flow is before
		/// -pathLength). The layout code also names it FromStartEnd and Create.
		/// </summary>
		public static EdgeValues Create(Dalronia.Formatting.Layout.Direction edges, double before, double after, double start, double end)
		{
			EdgeValues result = new EdgeValues();
			result[edges.Before] = before;
			result[edges.After] = after;
			result[edges.Start] = start;
			result[edges.End] = end;
			return result;
		}

		/// <summary>
		/// The lengths named through a direction's physical sides: its left and right, its top and
		/// bottom (as Dalronia.SideMap.FromLeftTop).
		/// </summary>
		public static EdgeValues FromLeftTop(Dalronia.Formatting.Layout.Direction edges, double left, double bottom, double right, double top)
		{
			EdgeValues result = new EdgeValues();
			result.SetSides(edges.Left, left, right);
			result.SetSides(edges.Top, top, bottom);
			return result;
		}

		/// <summary>Sets a side and its opposite together.</summary>
		public void SetSides(Side side, double value, double opposite)
		{
			this[side] = value;
			this[SideHelper.Opposite(side)] = opposite;
		}

		public static EdgeValues FromStartEnd(Dalronia.Formatting.Layout.Direction edges, double before, double after, double start, double end)
		{
			return Create(edges, before, after, start, end);
		}

		/// <summary>The extent across the axis of a side (GetSize under the gen-A boxes' name).</summary>
		public double GetSide(Side side)
		{
			return GetSize(side);
		}

		public double Get(Side side)
		{
			return this[side];
		}

		public double ValueAt(Side side)
		{
			return this[side];
		}

		/// <summary>The extent across the axis of a side, as GetSize: the width for Start/End.</summary>
		public double GetExtent(Side side)
		{
			return GetSize(side);
		}

		/// <summary>
		/// Sets a side to the reference's length on that side moved by the offset (trimming a margin
		/// measured against the reference box passes the margin's negative length).
		/// </summary>
		public void OffsetSide(EdgeValues reference, double offset, Side side)
		{
			this[side] = reference[side] + offset;
		}

		/// <summary>OffsetSide under the name the cell layout's box model (ContentMargins) calls it by.</summary>
		public void ShiftValue(EdgeValues reference, double amount, Side side)
		{
			OffsetSide(reference, amount, side);
		}

		/// <summary>GetSize as CellLayout.MeasureSize reads the measured run (LayoutBox.MeasureExtent's GetSize).</summary>
		public double SizeAt(Side side)
		{
			return GetSize(side);
		}

		/// <summary>GetSize as the cell layout's two-pass width measurement reads the run (LayoutBox.MeasureExtent, its twin, returns GetSize).</summary>
		public double Shift(Side side)
		{
			return GetSize(side);
		}

		/// <summary>A copy of the current lengths.</summary>
		public EdgeValues ToSides()
		{
			return Clone();
		}

		/// <summary>
		/// The rectangle of the box whose origin is at the given point: left and bottom are taken
		/// away from the origin, right and top added (the sides named through the direction).
		/// </summary>
		public BoundingBox GetBoundingBox(PointD origin, Dalronia.Formatting.Layout.Direction direction)
		{
			return new BoundingBox(origin.X - this[direction.Left], origin.Y - this[direction.Bottom],
			                       origin.X + this[direction.Right], origin.Y + this[direction.Top]);
		}

		public BoundingBox ToBounds(Vector origin, Dalronia.Formatting.Layout.Direction edges)
		{
			return ToRectangle(origin, edges);
		}

		public BoundingBox ToRectangle(Vector origin, Dalronia.Formatting.Layout.Direction edges)
		{
			return new BoundingBox(origin.X - this[edges.Left], origin.Y - this[edges.Bottom],
			                       origin.X + this[edges.Right], origin.Y + this[edges.Top]);
		}

		/// <summary>GetSize under the name the layout areas read a box's height by (LayoutArea.2).</summary>
		public double SizeAlong(Side side)
		{
			return GetSize(side);
		}

		/// <summary>ToRectangle under the names the layout areas paint a box by (LayoutArea.2, LayoutBox.Lines).</summary>
		public BoundingBox ToRect(Vector origin, Dalronia.Formatting.Layout.Direction edges)
		{
			return ToRectangle(origin, edges);
		}

		public BoundingBox GetRect(Vector origin, Dalronia.Formatting.Layout.Direction edges)
		{
			return ToRectangle(origin, edges);
		}

		/// <summary>
		/// Widens the box across a side by moving that side (the cell layout sets a run's size to an
		/// extent with Expand(extent - size, side)).
		/// </summary>
		public void Expand(double amount, Side side)
		{
			this[side] += amount;
		}

		IMutableSideValues<double> IMutableSideValues<double>.Clone(bool deep)
		{
			return Clone();
		}
	}
}
