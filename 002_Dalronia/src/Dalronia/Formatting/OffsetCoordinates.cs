/*
 * Presents a base coordinate source shifted by per-side offsets, adding the two wherever a side
 * value is read. The indexer with factors applies only part of each offset to build a corner
 * point. The bounding-box methods place the summed sides around an origin, and ToValues copies the
 * sums into a plain vector.
 */
using Dalronia.Text;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Xml;

namespace Dalronia.Formatting
{
	using PageBounds = Dalronia.BoundingBox;
	using SideNames = Dalronia.Formatting.Layout.Direction;
	using Vector = Dalronia.Formatting.EdgeValues;
	public class OffsetCoordinates : IColorSource, ISideValues<double>
	{
		internal IColorSource	baseCoordinates;
		internal Vector	offsets;

		public OffsetCoordinates(IColorSource baseCoordinates, Vector offsets)
		{
			this.baseCoordinates = baseCoordinates;
			this.offsets = offsets;
		}

		#region IIndexedReadOnly Members
		public PointD this[Side side, double startFactor, double endFactor]
		{
			get
			{
				// The neighbouring side on the other axis, so the two components name a corner.
				Side adjacent = SideHelper.NextCounterClockwise(side);

				// For example, a side with base 10 and offset 4 and a startFactor of 0.5 gives 12
				// along that side's axis. The adjacent side adds its own scaled value on the other
				// axis.
				Dalronia.Vector point = SideHelper.ToPoint(side, baseCoordinates[side] + startFactor * offsets[side]) +
					SideHelper.ToPoint(adjacent, baseCoordinates[adjacent] + endFactor * offsets[adjacent]);
				return new PointD(point.X, point.Y);
			}
		}

		public IColorSource Base
		{
			get { return baseCoordinates; }
		}

		public Vector Offset
		{
			get { return offsets; }
		}

		#endregion
		#region IColorSource Members

		public double this[Side side]
		{
			// For example, a base of 10 and an offset of 3 give 13.
			get { return baseCoordinates[side] + offsets[side]; }
		}

		/// <summary>The side's length plus its opposite's, as EdgeValues.GetSize.</summary>
		public double GetSize(Side side)
		{
			return this[side] + this[SideHelper.Opposite(side)];
		}

		public double SizeAt(Side side)
		{
			return GetSize(side);
		}

		public double GetValue(Side side)
		{
			// Uses GetValue on both parts instead of the indexer, so the result follows whatever
			// each source's GetValue returns.
			return baseCoordinates.GetValue(side) + offsets.GetValue(side);
		}

		public PageBounds ToBounds(Dalronia.Vector origin, SideNames edges)
		{
			return GetBoundingBox(new PointD(origin.X, origin.Y), edges);
		}

		public PageBounds GetBoundingBox(PointD origin, SideNames direction)
		{
			// Left and bottom sums are subtracted from the origin and right and top sums are
			// added, with direction naming which side is which. For example, origin x 100 with a
			// left sum of 10 and a right sum of 20 spans x from 90 to 120.
			return new PageBounds(
				origin.X - baseCoordinates[direction.Left] - offsets[direction.Left],
				origin.Y - baseCoordinates[direction.Bottom] - offsets[direction.Bottom],
				origin.X + baseCoordinates[direction.Right] + offsets[direction.Right],
				origin.Y + baseCoordinates[direction.Top] + offsets[direction.Top]);
		}
		#endregion
		public Vector ToValues()
		{
			Vector rv = new Vector();
			foreach (Side side in SideHelper.All)
				rv[side] = this[side];

			return rv;
		}
	}
}
