/*
 * Builds and resolves a tree of tracks, each pairing an owner with ranges for two opposite
 * margins, its content and its total extent. Margins are fetched lazily from the owner through
 * ProvideRange, and each track's mode is inherited from its parent and adjusted by its owner.
 * Commit closes a track's extent and adds it to the parent's content, so children must commit
 * before their parent; RecalculateContent later rebuilds the same sums and the children's offsets.
 * Propagate then walks down the tree with a running range of preceding siblings and per-side
 * flags, placing each CellLayout owner and marking its borders dirty.
 */
using System;
using System.Collections.Generic;
using Dalronia.Geometry;
using Dalronia.Core.Codes;

namespace Dalronia.Formatting.Layout
{
	using Edge = Dalronia.Side;
	using Coordinate = Dalronia.Formatting.LengthConstraint;
	using Axes = Dalronia.SideHelper;
	using RangeUtil = Dalronia.TextData;
	using Children = Dalronia.CodeMarkers.UntrackedAttribute;
	using CellSplitMode = Dalronia.Formatting.Layout.ElementKind;
	public class Track
	{
		/// <summary>
		/// EffectiveMode, ToString and Scale dereference this without a null check; the range
		/// getters fall back to a new Range when it is null.
		/// </summary>
		internal Track.ITrackOwner Owner;
		/// <summary>The owner under the names the cell layout reads it by.</summary>
		internal Track.ITrackOwner Key { get { return Owner; } }

		internal Track Parent;

		/// <summary>
		/// Zero for a root, otherwise one more than the parent's depth.
		/// </summary>
		internal readonly int Depth;

		/// <summary>
		/// Null until the first Add; every reader here checks for null first.
		/// </summary>
		[Children]
		internal List<Track> Children;

		/// <summary>
		/// Cache for EffectiveMode; once set it is not recomputed, even if the parent's mode
		/// changes later.
		/// </summary>
		internal Coordinate? ResolvedMode;

		internal Range Extent;

		internal Range Content;

		internal readonly Edge OwnSide;

		/// <summary>
		/// The four margin ranges stay null until first read through Get or GetWritable, which fill
		/// them from the owner.
		/// </summary>
		internal Range OppositeInner;

		internal Range OppositeOuter;

		internal Range OwnInner;

		internal Range OwnOuter;

		/// <summary>
		/// Built from the parent's Extent and Content as they stand when this track is created;
		/// RecalculateContent replaces it with the sum of earlier siblings' extents.
		/// </summary>
		internal Range Offset;

		internal bool IsResolved;

		public Track(ITrackOwner owner, Track parent, Edge ownSide)
		{
			this.Owner = owner;
			this.Parent = parent;
			this.OwnSide = ownSide;
			this.Depth = ((parent != null) ? (parent.Depth + 1) : 0);
			this.Content = new Range();
			this.Extent = new Range();
			// Starts the extent with the margin opposite OwnSide; Commit appends content and the
			// own-side margin after it.
			this.Extent.Append(this.Get(Axes.Opposite(ownSide), false), true);
			if (parent == null)
			{
				this.Offset = new Range();
				return;
			}
			this.Offset = new Range(parent.Extent, false);
			this.Offset.Append(parent.Content, false);
		}

		/// <summary>
		/// Returns a margin range that callers may change; side must be OwnSide or its opposite,
		/// otherwise an ArgumentException is thrown.
		/// </summary>
		internal Range GetWritable(Edge side, bool outer)
		{
			if (side == this.OwnSide)
			{
				if (outer)
				{
					return this.GetWritable(side, outer, ref this.OwnOuter);
				}
				return this.GetWritable(side, outer, ref this.OwnInner);
			}
			else
			{
				if (!Axes.AreOpposite(side, this.OwnSide))
				{
					throw new ArgumentException("Invalid side", "side");
				}
				if (outer)
				{
					return this.GetWritable(side, outer, ref this.OppositeOuter);
				}
				return this.GetWritable(side, outer, ref this.OppositeInner);
			}
		}


		/// <summary>
		/// Same lookup and side check as GetWritable, but the shared Range.Empty may be returned as
		/// is, so callers must not write to the result.
		/// </summary>
		internal Range Get(Edge side, bool outer)
		{
			if (side == this.OwnSide)
			{
				if (outer)
				{
					return this.Get(side, outer, ref this.OwnOuter);
				}
				return this.Get(side, outer, ref this.OwnInner);
			}
			else
			{
				if (!Axes.AreOpposite(side, this.OwnSide))
				{
					throw new ArgumentException("Invalid side", "side");
				}
				if (outer)
				{
					return this.Get(side, outer, ref this.OppositeOuter);
				}
				return this.Get(side, outer, ref this.OppositeInner);
			}
		}

		internal Range GetWritable(Edge side, bool outer, ref Range value)
		{
			if (value == null)
			{
				value = ((this.Owner == null) ? new Range() : this.Owner.ProvideRange(side, outer));
			}
			// Replaces the shared Range.Empty instance with a new Range, so that writes through
			// the result cannot alter the shared instance.
			if (object.ReferenceEquals(value, Range.Empty))
			{
				value = new Range();
			}
			return value;
		}

		internal Range Get(Edge side, bool outer, ref Range value)
		{
			if (value == null)
			{
				value = ((this.Owner == null) ? new Range() : this.Owner.ProvideRange(side, outer));
			}
			return value;
		}

		internal Track LastChild
		{
			get
			{
				if (this.Children != null && this.Children.Count != 0)
				{
					return this.Children[this.Children.Count - 1];
				}
				return null;
			}
		}

		public Coordinate EffectiveMode
		{
			get
			{
				if (!this.ResolvedMode.HasValue)
				{
					// A root starts from Auto and every other track from its parent's effective
					// mode, so reading a deep track resolves and caches all its ancestors first.
					Coordinate mode = (this.Parent == null) ? Coordinate.Auto : this.Parent.EffectiveMode;
					this.Owner.AdjustMode(ref mode);
					this.ResolvedMode = new Coordinate?(mode);
				}
				return this.ResolvedMode.Value;
			}
		}

		internal void Add(Track child)
		{
			if (this.Children == null)
			{
				this.Children = new List<Track>();
			}
			this.Children.Add(child);
		}

		public override string ToString()
		{
			return this.Owner.ToString();
		}

		/// <summary>
		/// A parent must commit after all its children, or its extent misses their extents. The
		/// append flag is true when the own sides differ, the same rule Propagate and
		/// RecalculateContent use.
		/// </summary>
		internal void Commit()
		{
			this.IsResolved = true;
			this.Extent.Append(this.Content, false);
			this.Extent.Append(this.Get(this.OwnSide, false), false);
			if (this.Parent != null)
			{
				this.Parent.Content.Append(this.Extent, this.OwnSide != this.Parent.OwnSide);
			}
		}

		/// <summary>
		/// preceding holds the extents of earlier siblings, and flags tells per side whether that
		/// end is fixed; both are narrowed on the way down, and children are visited only when the
		/// owner is a CellLayout.
		/// </summary>
		internal void Propagate(Edge side, Dalronia.Arabic.ValueSidePair<bool> flags, Range preceding, double scale)
		{
			if (this.Parent != null)
			{
				Range leftMargin = this.Get(Axes.Opposite(this.Parent.OwnSide), false);
				Range rightMargin = this.Get(this.Parent.OwnSide, false);
				// Each of the four ranges along the parent's axis (preceding, left margin,
				// content, right margin) is read with two booleans that combine the incoming flags
				// with whether its neighbours are fixed.
				Range.Data data = preceding[flags[Axes.Opposite(this.Parent.OwnSide)], flags[this.Parent.OwnSide] && leftMargin.IsFixed && this.Content.IsFixed && rightMargin.IsFixed];
				Range.Data data2 = this.Get(Axes.Opposite(this.Parent.OwnSide), false)[flags[this.Parent.OwnSide] && this.Content.IsFixed && rightMargin.IsFixed, flags[Axes.Opposite(this.Parent.OwnSide)] && preceding.IsFixed];
				Range.Data data3 = this.Content[flags[Axes.Opposite(this.Parent.OwnSide)] && preceding.IsFixed && leftMargin.IsFixed, flags[this.Parent.OwnSide] && rightMargin.IsFixed];
				Range.Data data4 = this.Get(this.Parent.OwnSide, false)[flags[Axes.Opposite(this.Parent.OwnSide)] && preceding.IsFixed && leftMargin.IsFixed && this.Content.IsFixed, flags[this.Parent.OwnSide]];
				// Taken before normalization, from Leading when this track's own side differs from
				// the parent's and from Trailing otherwise; it is checked again after
				// normalization below.
				bool flag = ((this.OwnSide != this.Parent.OwnSide) ? data3.Leading : data3.Trailing) != RangeUtil.EmptyData;
				// An exact value replaces the pair. It is kept in Leading for the preceding range
				// and in Trailing for both margins.
				if (data.Exact != null)
				{
					data.Leading = data.Exact;
					data.Trailing = null;
				}
				if (data2.Exact != null)
				{
					data2.Trailing = data2.Exact;
					data2.Leading = null;
					RangeUtil.Data.Normalize(ref data.Leading, ref data2.Trailing);
				}
				else
				{
					RangeUtil.Data.Normalize(ref data.Leading, ref data2.Leading);
				}
				if (data4.Exact != null)
				{
					data4.Trailing = data4.Exact;
					data4.Leading = null;
				}
				// Content is normalized against the left margin, or against the preceding range
				// when that margin holds nothing, and against the right margin; when this track
				// runs opposite its parent, Leading and Trailing swap roles.
				if (this.OwnSide == this.Parent.OwnSide)
				{
					if (data2.Trailing == RangeUtil.EmptyData && data2.Leading == null)
					{
						RangeUtil.Data.Normalize(ref data3.Trailing, ref data.Leading);
					}
					else
					{
						RangeUtil.Data.Normalize(ref data3.Trailing, ref data2.Trailing);
					}
					RangeUtil.Data.Normalize(ref data3.Leading, ref data4.Trailing);
				}
				else
				{
					if (data2.Trailing == RangeUtil.EmptyData && data2.Leading == null)
					{
						RangeUtil.Data.Normalize(ref data3.Leading, ref data.Leading);
					}
					else
					{
						RangeUtil.Data.Normalize(ref data3.Leading, ref data2.Trailing);
					}
					RangeUtil.Data.Normalize(ref data3.Trailing, ref data4.Trailing);
				}
				CellLayout cellLayout = this.Owner as CellLayout;
				// The placement offset is the preceding range followed by the left margin.
				data.Append(data2, true);
				if (cellLayout != null)
				{
					// Text cells move the content's trailing part into the offset and are placed
					// with an empty content length.
					if (cellLayout.Definition.Kind == CellSplitMode.Text)
					{
						data.Append(data3.Trailing);
						data3.Trailing = RangeUtil.EmptyData;
						data3.Leading = RangeUtil.EmptyData;
					}
					cellLayout.ApplyPlacement(data.GetLength(scale), 0.0, data3.GetLength(scale), this.Parent.OwnSide, scale);
				}
				// The dirty flags see this narrowing by preceding, but not the narrowing by the
				// margins that follows.
				flags[Axes.Opposite(this.Parent.OwnSide)] &= preceding.IsFixed;
				if (this.Parent != null && cellLayout != null)
				{
					// A side is marked dirty only when its flag holds and the cell's extent on
					// that side is conditional.
					cellLayout.Dirty[this.OwnSide] = (flags[this.OwnSide] & cellLayout.Extents.IsConditional(this.OwnSide));
					cellLayout.Dirty[Axes.Opposite(this.OwnSide)] = (flags[Axes.Opposite(this.OwnSide)] & cellLayout.Extents.IsConditional(Axes.Opposite(this.OwnSide)));
					cellLayout.PrepareBorders();
				}
				flags[Axes.Opposite(this.Parent.OwnSide)] &= leftMargin.IsFixed;
				flags[this.Parent.OwnSide] &= rightMargin.IsFixed;
				// Reassigning the parameter leaves the caller's range unchanged; this new range
				// becomes the starting preceding range for this track's children.
				preceding = new Range();
				if (flag)
				{
					// When normalization emptied content data that existed before it, children
					// start after RangeUtil.Create(0.0, 2147483647, false).
					if ((this.OwnSide != this.Parent.OwnSide) ? (data3.Leading == RangeUtil.EmptyData) : (data3.Trailing == RangeUtil.EmptyData))
					{
						preceding.Append(RangeUtil.Create(0.0, 2147483647, false), false);
					}
				}
			}
			else
			{
				preceding = new Range();
			}
			if (this.Children != null && this.Children.Count > 0 && this.Owner is CellLayout)
			{
				// Only children from index num onward are told that their own-side end is fixed;
				// num is the last child whose extent is not fixed, 0 when every child's extent is
				// fixed, or -1 when the own side is not fixed.
				int num = -1;
				if (flags[this.OwnSide] && this.Get(this.OwnSide, false).IsFixed)
				{
					num = 0;
					for (int i = this.Children.Count - 1; i >= 0; i--)
					{
						if (!this.Children[i].Extent.IsFixed)
						{
							num = i;
							break;
						}
					}
				}
				// Children start with the own-side flag off and inherit this track's flag for the
				// opposite side.
				Dalronia.Arabic.ValueSidePair<bool> childFlags = new Dalronia.Arabic.ValueSidePair<bool>(false, flags[Axes.Opposite(this.OwnSide)], this.OwnSide);
				for (int j = 0; j < this.Children.Count; j++)
				{
					if (j == num)
					{
						childFlags[this.OwnSide] = true;
					}
					Track child = this.Children[j];
					child.Propagate(side, childFlags, preceding, scale);
					// This extent is appended only after the child's own call, so each child sees
					// just the siblings before it.
					preceding.Append(child.Extent, child.OwnSide != this.OwnSide);
				}
			}
		}

		/// <summary>
		/// A childless track keeps its values. For example, with child extents a, b and c, the
		/// offsets become empty, a and a+b, and the content becomes a+b+c.
		/// </summary>
		public void RecalculateContent()
		{
			if (this.Children != null)
			{
				this.Content = new Range();
				for (int i = 0; i < this.Children.Count; i++)
				{
					this.Children[i].Offset = new Range(this.Content, false);
					this.Content.Append(this.Children[i].Extent, false);
				}
				this.Extent = new Range();
				// Unlike the constructor and Commit, this orders the margins by the parent's own
				// side (a root uses its own side).
				Edge edge = ((this.Parent != null) ? this.Parent : this).OwnSide;
				this.Extent.Append(this.Get(Axes.Opposite(edge), false), true);
				this.Extent.Append(this.Content, this.OwnSide != edge);
				this.Extent.Append(this.Get(edge, false), false);
			}
		}

		/// <summary>
		/// Scales depth first: each child and its offset, then this track's extent, content and all
		/// four margins (created through the owner if not yet read), then the owner.
		/// </summary>
		public void Scale(double scale)
		{
			if (this.Children != null)
			{
				foreach (Track current in this.Children)
				{
					current.Scale(scale);
					current.Offset.Scale(scale);
				}
			}
			this.Extent.Scale(scale);
			this.Content.Scale(scale);
			this.Get(this.OwnSide, true).Scale(scale);
			this.Get(this.OwnSide, false).Scale(scale);
			this.Get(Axes.Opposite(this.OwnSide), true).Scale(scale);
			this.Get(Axes.Opposite(this.OwnSide), false).Scale(scale);
			this.Owner.Scale(scale);
		}

		/// <summary>
		/// Depth-first pre-order search by reference, returning the first match or null.
		/// </summary>
		internal Track Find(ITrackOwner owner)
		{
			if (this.Owner == owner)
			{
				return this;
			}
			if (this.Children != null)
			{
				foreach (Track current in this.Children)
				{
					Track track = current.Find(owner);
					if (track != null)
					{
						return track;
					}
				}
			}
			return null;
		}

		public interface ITrackOwner
		{
			Range ProvideRange(Edge side, bool outer);

			void AdjustMode(ref Coordinate mode);

			void ValidateMode(ref Coordinate mode);

			void FinalizeMode(ref Coordinate mode);

			void Scale(double scale);
		}
	}
}
