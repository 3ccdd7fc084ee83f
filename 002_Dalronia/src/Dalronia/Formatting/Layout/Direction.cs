using System;

namespace Dalronia.Formatting.Layout
{
	/// <summary>
	/// The layout context of a box: its reference orientation (degrees, counter-clockwise, a multiple
	/// of 90) and its writing mode, and from these the physical side of each relative side. The Xml
	/// formatters name it LayoutContext.
	/// The writing mode is kept in Justification's values: Unspecified lr-tb, Centered rl-tb,
	/// Trailing tb-rl, Scaled tb-lr, Stretched bt-lr, Distributed bt-rl, Justified lr-bt, Leading rl-bt
	/// (the writing-mode codes XslFoFormatter.GetLayoutContext maps, and the start sides
	/// LayoutBox's text placement gives them).
	/// The instances are shared: one for each orientation and writing mode.
	/// </summary>
	public sealed class Direction
	{
		// start, end, before, after of each writing mode at orientation 0, indexed by the mode
		private static readonly Side[][] sides = new Side[][] {
			new Side[] { Side.Left, Side.Right, Side.Top, Side.Bottom },	// Unspecified: lr-tb
			new Side[] { Side.Right, Side.Left, Side.Top, Side.Bottom },	// Centered: rl-tb
			new Side[] { Side.Left, Side.Right, Side.Bottom, Side.Top },	// Justified: lr-bt
			new Side[] { Side.Right, Side.Left, Side.Bottom, Side.Top },	// Leading: rl-bt
			new Side[] { Side.Top, Side.Bottom, Side.Right, Side.Left },	// Trailing: tb-rl
			new Side[] { Side.Bottom, Side.Top, Side.Right, Side.Left },	// Distributed: bt-rl
			new Side[] { Side.Top, Side.Bottom, Side.Left, Side.Right },	// Scaled: tb-lr
			new Side[] { Side.Bottom, Side.Top, Side.Left, Side.Right }		// Stretched: bt-lr
		};

		private static readonly Direction[,] instances = new Direction[4, 8];

		private static readonly Direction defaultDirection = Create(0, Justification.Unspecified);

		private readonly int orientation;
		private readonly Justification mode;
		private readonly Side start;
		private readonly Side end;
		private readonly Side before;
		private readonly Side after;
		private readonly Side left;
		private readonly Side bottom;
		private readonly Side right;
		private readonly Side top;

		private Direction(int orientation, Justification mode)
		{
			this.orientation = orientation;
			this.mode = mode;
			int quarters = orientation / 90;
			Side[] relative = sides[(int)mode];
			this.start = Rotate(relative[0], quarters);
			this.end = Rotate(relative[1], quarters);
			this.before = Rotate(relative[2], quarters);
			this.after = Rotate(relative[3], quarters);
			this.left = Rotate(Side.Left, quarters);
			this.bottom = Rotate(Side.Bottom, quarters);
			this.right = Rotate(Side.Right, quarters);
			this.top = Rotate(Side.Top, quarters);
		}

		/// <summary>
		/// The side a content side faces once the content is turned counter-clockwise by the given
		/// quarter turns: Side's bits run Left, Bottom, Right, Top, so a quarter turn is the next bit
		/// (the top of the content faces the parent's left).
		/// </summary>
		private static Side Rotate(Side side, int quarters)
		{
			int index = 0;
			while ((1 << index) != (int)side)
			{
				index++;
			}
			return (Side)(1 << ((index + quarters) % 4));
		}

		/// <summary>
		/// The shared context for an orientation (any multiple of 90, negative too) and a writing mode.
		/// </summary>
		internal static Direction Create(int orientation, Justification mode)
		{
			int normalized = ((orientation % 360) + 360) % 360;
			if (normalized % 90 != 0)
			{
				throw new ArgumentException("The orientation must be a multiple of 90 degrees.", "orientation");
			}
			int quarters = normalized / 90;
			lock (instances)
			{
				Direction direction = instances[quarters, (int)mode];
				if (direction == null)
				{
					direction = new Direction(normalized, mode);
					instances[quarters, (int)mode] = direction;
				}
				return direction;
			}
		}

		internal static Direction Create(int orientation, PathCommandKind mode)
		{
			return Create(orientation, (Justification)mode);
		}

		/// <summary>The writing mode as the text graphics carry it.</summary>
		internal PathCommandKind Progression
		{
			get { return (PathCommandKind)mode; }
		}

		/// <summary>Orientation 0, lr-tb.</summary>
		public static Direction Default
		{
			get { return defaultDirection; }
		}

		/// <summary>The reference orientation in degrees, 0, 90, 180 or 270.</summary>
		public int Orientation
		{
			get { return orientation; }
		}

		/// <summary>The writing mode.</summary>
		internal Justification Mode
		{
			get { return mode; }
		}

		internal Justification WritingMode
		{
			get { return mode; }
		}

		/// <summary>True when the inline progression runs across the page (start and end are left and right).</summary>
		public bool IsHorizontal
		{
			get { return start == Side.Left || start == Side.Right; }
		}

		/// <summary>
		/// The side that meets the given one at the corner next to it going round the content's
		/// sides Before, Start, After, End (Before meets Start, Start After, After End, End
		/// Before), so each of the four sides names one corner: a box's border corners are painted
		/// from these pairs.
		/// </summary>
		public Side Orthogonal(Side side)
		{
			if (side == before) return start;
			if (side == start) return after;
			if (side == after) return end;
			if (side == end) return before;
			throw new ArgumentException("Invalid side", "side");
		}

		/// <summary>
		/// True when the writing mode, at the given reference orientation, runs its inline progression
		/// from the content's right (rl-tb, rl-bt): text-align left then means end and right means start.
		/// </summary>
		public bool IsReversed(int orientation)
		{
			Direction turned = Create(orientation, mode);
			return turned.Start == turned.Right;
		}

		public Side Start
		{
			get { return start; }
		}

		public Side End
		{
			get { return end; }
		}

		public Side Before
		{
			get { return before; }
		}

		public Side After
		{
			get { return after; }
		}

		public Side StartSide
		{
			get { return start; }
		}

		public Side BeginSide
		{
			get { return before; }
		}

		public Side EndSide
		{
			get { return after; }
		}

		/// <summary>The writing mode under the name the box layout reads it by (Edges.Axis).</summary>
		internal Justification Axis
		{
			get { return mode; }
		}

		/// <summary>True when the inline progression runs up or down the page.</summary>
		public bool IsVertical
		{
			get { return !IsHorizontal; }
		}

		public Side BlockStart
		{
			get { return before; }
		}

		public Side BlockEnd
		{
			get { return after; }
		}

		/// <summary>
		/// The sides a line's ascent and descent lie toward (the line metrics index the text layout
		/// by them): before and after.
		/// </summary>
		public Side Ascent
		{
			get { return before; }
		}

		public Side Descent
		{
			get { return after; }
		}

		/// <summary>The side the blocks progress toward: a box's block size is measured across it.</summary>
		public Side Block
		{
			get { return after; }
		}

		/// <summary>
		/// The stage stack's names for the block axis: a measured length runs along toward after and
		/// is laid from before (StageStack.AssignPositions: the extent along is the measured length
		/// less the extent across); a border line is offset across it (BorderLinePainter).
		/// </summary>
		public Side Along
		{
			get { return after; }
		}

		public Side Across
		{
			get { return before; }
		}

		/// <summary>Along and Across under the names the solver's twin of AssignPositions uses (Center, Middle).</summary>
		public Side Center
		{
			get { return after; }
		}

		public Side Middle
		{
			get { return before; }
		}

		/// <summary>The before side under the name the table cell box reads its above-baseline extent by.</summary>
		public Side Inline
		{
			get { return before; }
		}

		/// <summary>Before and after under the names the box model's trimming uses for the cross sides.</summary>
		public Side CrossStart
		{
			get { return before; }
		}

		public Side CrossEnd
		{
			get { return after; }
		}

		public Side Leading
		{
			get { return before; }
		}

		public Side Trailing
		{
			get { return after; }
		}

		/// <summary>The side the content's left faces in the parent.</summary>
		public Side Left
		{
			get { return left; }
		}

		public Side Bottom
		{
			get { return bottom; }
		}

		public Side Right
		{
			get { return right; }
		}

		public Side Top
		{
			get { return top; }
		}
	}
}
