/*
 * Presents a base position track widened by per-side offsets without combining them up front.
 * Every read adds the offset to the base value at that moment, so later changes to either show
 * through. The scaled indexer, the rectangle conversion and ToSides all build on the same sum,
 * with ToSides taking a snapshot of it.
 */
using Dalronia.Xml.Css;

namespace Dalronia.Formatting
{
	using CellOffset = Dalronia.Vector;
	using Measure = Dalronia.SideHelper;
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using ContentBuilder = Dalronia.Formatting.EdgeValues;
	internal class OffsetBox : IPositionTrack, ISideValues<double>
	{
		internal IPositionTrack baseBox;
		internal ContentBuilder offset;

		public OffsetBox (IPositionTrack baseBox, ContentBuilder offset)
		{
			this.baseBox = baseBox;
			this.offset = offset;
		}

		#region IPositionTrack Members

		public CellOffset this[Side side, double scale, double crossScale]
		{
			get
			{
				Side crossSide = Measure.NextCounterClockwise (side);

				// The offsets of the side and of its neighbour on the other axis are scaled
				// separately (as in OffsetCoordinates), so the point is their corner. For example,
				// scale 0 gives the bare base edge.
				return Measure.ToVector (side, baseBox[side] + scale * offset[side]) +
				       Measure.ToVector (crossSide, baseBox[crossSide] + crossScale * offset[crossSide]);
			}
		}

		public IPositionTrack Base
		{
			get { return baseBox; }
		}

		public ContentBuilder Offset
		{
			get { return offset; }
		}

		#endregion

		#region ISideValues<double> Members

		public double this[Side side]
		{
			get
			{
				// For example, a base left of 10 and an offset of 2 give 12.
				return baseBox[side] + offset[side];
			}
		}

		public double GetExtent (Side side)
		{
			return baseBox.GetExtent (side) + offset.GetExtent (side);
		}

		public double Get (Side side) { return this[side]; }
		public double GetValue (Side side) { return this[side]; }
		/// <summary>
		/// Unlike Get and GetValue, GetSide returns the summed extent rather than the side value.
		/// </summary>
		public double GetSide (Side side) { return GetExtent(side); }

		#endregion

		public BoundingBox ToRectangle (CellOffset origin, CellRange edges)
		{
			// Left and bottom are subtracted from the origin and right and top are added. With
			// origin (100, 50), left 12, bottom 5, right 8 and top 7, the box spans 88 to 108 and
			// 45 to 57.
			return new BoundingBox (origin.X - baseBox[edges.Left] - offset[edges.Left],
			                  origin.Y - baseBox[edges.Bottom] - offset[edges.Bottom],
			                  origin.X + baseBox[edges.Right] + offset[edges.Right],
			                  origin.Y + baseBox[edges.Top] + offset[edges.Top]);
		}

		public ContentBuilder ToSides ()
		{
			ContentBuilder box = new ContentBuilder ();

			foreach (Side side in Measure.All)
				box[side] = this[side];

			return box;
		}
	}
}
