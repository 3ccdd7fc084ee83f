/*
 * Keeps a layout box's per-side edge positions in one shared edge-value object, along with a
 * per-side margin table. In this base form the content, padding and border boxes are that same
 * object, so writes through the indexer, the ContentBox setter or OffsetSide move all three. Only
 * MarginBox is computed, anew on each read, by adding margins outward from the border box. Trim
 * and TrimBorder pull sides back by their margin lengths, measured from either a reference edge
 * set or the previous one.
 */
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Xml.Css;
using Dalronia.Drawing;

namespace Dalronia.Formatting
{
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using Measure = Dalronia.SideHelper;
	using ContentBuilder = Dalronia.Formatting.EdgeValues;
	internal class BoxModel : IMutableSideValues<double>, ISideValues<double>
	{
		public BoxModel (LayoutBox owner, ContentBuilder content, IMutableSideValues<Margin> margins)
		{
			this.owner = owner;
			this.content = content;
			this.margins = margins;
		}

		internal readonly ContentBuilder content;
		internal readonly LayoutBox owner;

		internal IMutableSideValues<Margin> margins;

		public ContentBuilder ContentBox
		{
			get
			{
				return content;
			}
			set
			{
				// Copies the sides into the existing content object as two pairs, left with right
				// and bottom with top, instead of replacing it, so the border and padding boxes
				// that return this object see the new values.
				content.SetSides (Side.Left, value[Side.Left], value[Side.Right]);
				content.SetSides (Side.Bottom, value[Side.Bottom], value[Side.Top]);
			}
		}

		public ContentBuilder MarginBox
		{
			get
			{
				ContentBuilder box = new ContentBuilder ();

				foreach (Side side in Measure.All)
				{
					// A fixed length margin adds its length and a stacked margin adds its
					// content's measured length. A star margin or any other margin kind adds
					// nothing. For example, a border left edge of 10 with a length margin of 5
					// gives a margin left edge of 15.
					Margin margin = Margins[side];

					if (margin is LengthMargin && !((LengthMargin)margin).IsStar)
						box[side] = BorderBox[side] + ((LengthMargin)margin).Length;
					else if (margin is StackedMargin)
						box[side] = BorderBox[side] + margin.Content.GetLength (false, false, -1);
					else
						box[side] = BorderBox[side];
				}

				return box;
			}
		}

		public virtual IPositionTrack PaddingBox { get { return content; } }

		/// <summary>
		/// The border edge (Outer) and the padding edge (Inner) under the names the box layout reads
		/// them by (the gen B twins read ContentMargins.BaseValues/EmptyValues at the same steps).
		/// </summary>
		public IPositionTrack Outer { get { return BorderBox; } }
		public IPositionTrack Inner { get { return PaddingBox; } }

		public virtual void ApplyMask (SideMap<bool> mask) { }

		public virtual bool CanSplit { get { return true; } }

		public virtual IPositionTrack BorderBox
		{
			get
			{
				return content;
			}
		}

		public IPositionTrack GetBox (Region2 region)
		{
			switch (region)
			{
				case Region2.Border:
					return BorderBox;
				case Region2.Content:
					return ContentBox;
				case Region2.Margin:
					return MarginBox;
				default:
					// Any region other than border, content or margin falls back to the padding
					// box.
					return PaddingBox;
			}
		}

		public virtual Padding GetPadding (Side side)
		{
			return Padding.Empty;
		}

		public virtual Border GetBorder (Side side)
		{
			return Border.Empty;
		}

		public static readonly IMutableSideValues<Padding> EmptyPaddings = new SingleValue<Padding> (Padding.Empty);
		public static readonly IMutableSideValues<Border> EmptyBorders = new SingleValue<Border> (Border.Empty);

		public IMutableSideValues<Margin> Margins { get { return margins; } }

		/// <summary>
		/// Whether the margin on the side is conditional: a stacked margin whose space is negated (it
		/// drops out at an edge). A plain length margin is never conditional. Twin: ContentMargins.IsConditional.
		/// </summary>
		public bool IsConditional (Side side)
		{
			StackedMargin margin = margins[side] as StackedMargin;
			return margin != null && margin.Content.IsNegated;
		}

		public virtual BoxModel Clone (LayoutBox newOwner)
		{
			return new BoxModel (newOwner, content.Clone (), margins.Clone (true)); 
		}

		public virtual void TrimBorder (ContextState state, Side side)
		{
			// The side's margin must be a LengthMargin, since the cast throws for a stacked one.
			// Unmeasured margins leave the current element as it is, and a star margin is removed
			// relative to the state's reference edges.
			LengthMargin margin = (LengthMargin)margins[side];

			if (margin.IsMeasured)
			{
				if (margin.IsStar)
					state.currentElement.OffsetSide (state.Reference, -margin.Length, side);
				else
					state.currentElement.OffsetSide (state.previousElement, -margin.Length, side);
			}
		}

		public virtual MetricNode GetSpacing (Side side, bool isFirst, bool isLast)
		{
			// Only a stacked margin with non-empty content adds spacing; a length margin, or none,
			// gives an empty node.
			Margin margin = margins[side] as StackedMargin;

			MetricNode result = new MetricNode ();

			if (margin != null && !margin.Content.IsEmpty)
				result.Add (margin.Content, false);

			return result;
		}

		#region IMutableSideValues<double> Members

		IMutableSideValues<double> IMutableSideValues<double>.Clone (bool deep)
		{
			// Cloning through this interface always throws; copies are made with Clone(LayoutBox),
			// which also binds the new owner.
			throw new System.InvalidOperationException ();
		}

		public virtual double this[Side side]
		{
			get
			{
				return content[side];
			}
			set
			{
				content[side] = value;
			}
		}

		public virtual void OffsetSide (ContentBuilder reference, double offset, Side side)
		{
			content.OffsetSide (reference, offset, side);
		}

		public virtual void Trim (ContentBuilder previous, ContentBuilder reference, CellRange range, bool keepCrossMargins, bool keepMainMargins)
		{
			if (!keepMainMargins)
			{
				// Main-axis margins follow TrimBorder's star rule: a star margin of length 4 moves
				// its side by -4 from the reference edges, and any other margin moves it by -4
				// from the previous ones. Every margin read here must be a LengthMargin.
				LengthMargin margin = (LengthMargin)margins[range.Start];

				if (margin.IsStar)
					content.OffsetSide (reference, -margin.Length, range.Start);
				else
					content.OffsetSide (previous, -margin.Length, range.Start);

				margin = (LengthMargin)margins[range.End];

				if (margin.IsStar)
					content.OffsetSide (reference, -margin.Length, range.End);
				else
					content.OffsetSide (previous, -margin.Length, range.End);
			}

			if (!keepCrossMargins)
			{
				// Cross-axis margins ignore the star flag and are always measured from the
				// previous edge set.
				content.OffsetSide (previous, -((LengthMargin)margins[range.CrossStart]).Length, range.CrossStart);
				content.OffsetSide (previous, -((LengthMargin)margins[range.CrossEnd]).Length, range.CrossEnd);
			}
		}

		#endregion
	}
}
