/*
 * Finds page and column break positions along a chain of candidate break points kept in document
 * order. Each chain holds every point but the newest in Children and the newest in LastNode, so
 * most loops treat LastNode as position Children.Count, sometimes appending it to Children for the
 * loop and removing it again before returning. Subclasses decide whether a point qualifies at a
 * given threshold (TryLimitExtent) and whether it fits (IsResolvedWithin). FindSplits starts the
 * threshold at negative infinity and raises it until some point both qualifies and fits, then
 * returns the resulting Split objects; Stop reports whether the content already overflows.
 * ColumnChain also lays out footnotes and before-floats as items arrive, records their cost per
 * point, merges positioned boxes and can binary-search a balanced column width.
 */
using AreaBase = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.IndexRanges;
using Dalronia.Xml.FO.Layout.Columns;
using Dalronia.Xml.FO.Layout.Markers;
namespace Dalronia.Xml.FO.Flow.Iterators {
	/// <summary>
	/// Base for the chain variants; CreateNode fixes the point type that Add produces, and
	/// FindSplits and Stop carry the break search.
	/// </summary>
	internal abstract class BreakChain {
		protected BreakChain() {
		}
		/// <summary>
		/// All points except the newest, oldest first; Children[0] is the reference point whose
		/// MaximumLength marks the start of the measured run.
		/// </summary>
		protected internal ArrayList Children = new ArrayList();
		/// <summary>
		/// Layout items appended alongside the points; a point's Index is the ItemList count when
		/// it was created, so it marks which items come before it.
		/// </summary>
		protected ItemList ItemList = new ItemList();
		/// <summary>
		/// Newest point, kept apart from Children; it is null only while the chain is empty or
		/// after PopLast or RemoveRange empties it.
		/// </summary>
		protected LayoutItem LastNode;
		protected abstract LayoutItem CreateNode(FloatBounds constraint, object source, object destination);
		public abstract bool Stop {
			get;
		}
		public abstract Split[] FindSplits(out float threshold, bool balance, AreaBase container);
		public int Count {
			get {
				// Example: three points in Children plus a last node gives 4; with no last node
				// the children alone are counted.
				return (LastNode == null ? 0 : 1) + Children.Count;
			}
		}
		public LayoutItem Last {
			get {
				return LastNode;
			}
		}
		public LayoutItem this[int index] {
			get {
				// Positions past Count return null rather than throwing, which lets callers walk
				// with index + 1 and stop on null.
				if(index < Children.Count) {
					return Children[index] as LayoutItem; 
				}
				else if(index == Children.Count) {
					return LastNode;
				}
				return null;
			}
		}
		public void AppendItem(Dalronia.Xml.FO.Layout.Markers.LayoutItem item) {
			ItemList.Add(item);
		}
		public virtual void AppendItemPositioned(Dalronia.Xml.FO.Layout.Markers.LayoutItem item) {
			// When a last node exists its Index is moved past the new item, so the item counts as
			// coming before that point.
			ItemList.Add(item);
			if(LastNode != null) {
				LastNode.Index = ItemList.Count;
			}
		}
		public ItemList Items {
			get {
				return ItemList;
			}
		}
		public virtual LayoutItem Add(FloatBounds constraint, object source, object destination) {
			// The previous newest point is moved into Children before the new one takes its place,
			// keeping document order.
			if(LastNode != null) {
				Children.Add(LastNode);
			}
			LastNode = CreateNode(constraint, source, destination);
			// Index records how many items precede this point; later code uses it to tell which
			// items belong before a break.
			LastNode.Index = ItemList.Count;
			return LastNode;
		}
		public LayoutItem Add(FloatBounds constraint) {
			return Add(constraint, null, null);
		}
		public void Add(LayoutItem node) {
			if(LastNode != null) {
				Children.Add(LastNode);
			}
			LastNode = node;
		}
		/// <summary>
		/// Undoes Add: the latest child becomes the last node again, or the chain becomes empty.
		/// </summary>
		public void PopLast() {
			if(Children.Count > 0) {
				LastNode = Children[Children.Count - 1] as LayoutItem;
				Children.RemoveAt(Children.Count - 1);
			}
			else {
				LastNode = null;
			}
		}
		/// <summary>
		/// Reuses the current last node when there is one and fills in its Destination only if none
		/// is set; otherwise starts a new point with this area as destination.
		/// </summary>
		public LayoutItem GetOrAddLast(FloatBounds constraint, IArea area) {
			LayoutItem result = LastNode;
			if(result == null) {
				result = Add(constraint, null, area);
			}
			else if(result.Destination == null) {
				result.Destination = area;
			}
			return result;
		}
		public double BaseWeight {
			get {
				// The length at which the run starts: the first child's MaximumLength, or the last
				// node's when it is the only point.
				if(Children.Count > 0) {
					return (Children[0] as LayoutItem).MaximumLength;
				}
				return LastNode.MaximumLength;
			}
		}
		/// <summary>
		/// Keeps the points before start. The last node is first appended so positions match the
		/// indexer, then the last survivor is moved back into LastNode; with start 0 the chain ends
		/// up empty.
		/// </summary>
		public void RemoveRange(int start) {
			if(start < Count) {
				Children.Add(LastNode);
				Children.RemoveRange(start, Children.Count - start);
				LastNode = null;
				if(Children.Count > 0) {
					LastNode = Children[Children.Count - 1] as LayoutItem;
					Children.RemoveAt(Children.Count - 1);
				}
			}
		}
		public LayoutItem[] ToArray() {
			LayoutItem[] result = new LayoutItem[Count];
			Children.CopyTo(result);
			result[Children.Count] = LastNode;
			return result;
		}
		/// <summary>
		/// Variant whose points qualify by Constraint.Minimum alone, measured against one fixed
		/// width.
		/// </summary>
		public class SingleWidthChain : BreakChain {
			private double Width;
			public SingleWidthChain(double width) {
				Width = width;
			}
			protected override LayoutItem CreateNode(FloatBounds constraint, object source, object destination) {
				return new SingleWidthChain.Point(this, constraint, source, destination);
			}
			/// <summary>
			/// True when the last point runs past Width from the first child's start and some point
			/// has a Minimum not above float.MaxValue, so a break at such a point could still be
			/// taken.
			/// </summary>
			public override bool Stop {
				get {
					if(LastNode != null && Children.Count > 0) {
						// The limit is absolute: Width added to the start length of the run, so
						// ResolvedLength values can be compared directly.
						double limit = Width + (Children[0] as Point).MaximumLength;
						float threshold = float.PositiveInfinity;
						Point point = (LastNode as Point);
						if(!point.IsResolvedWithin(limit)) {
							if(point.TryLimitExtent(float.MaxValue, ref threshold)) {
								return true;
							}
							for(int i = 1; i < Children.Count; i++) {
								point = Children[i] as Point;
								if(point.TryLimitExtent(float.MaxValue, ref threshold)) {
									return true;
								}
							}
						}
					}
					return false;
				}
			}
			/// <summary>
			/// Returns null when no break is needed; otherwise a single split at the furthest child
			/// that qualifies and fits, found at the lowest threshold where one exists.
			/// </summary>
			public override Split[] FindSplits(out float threshold, bool balance, AreaBase container) {
				threshold = float.NegativeInfinity;
				if(Children.Count > 0) {
					LayoutItem first = (Children[0] as LayoutItem);
					double limit = Width + first.MaximumLength;
					float nextThreshold = float.PositiveInfinity;
					// Everything fits and the last point qualifies even at negative infinity, so
					// the whole run stays together.
					if(Last.IsResolvedWithin(limit) && Last.TryLimitExtent(float.NegativeInfinity, ref nextThreshold)) {
						return null;
					}
					nextThreshold = float.PositiveInfinity;
					LayoutItem best = null;
					// Each pass collects the smallest Minimum above the current threshold into
					// nextThreshold; if no fitting child qualifies, that becomes the next
					// threshold. Example: Minimums 0 and 5 on children 1 and 2 try thresholds
					// negative infinity, then 0, then 5.
					while(!float.IsPositiveInfinity(threshold)) {
						nextThreshold = float.PositiveInfinity;
						best = null;
						for(int i = 1; i < Children.Count;i++) {
							Point point = (Children[i] as Point);
							// A child with Flags 1 and Minimum -1 is accepted at every threshold;
							// later qualifying children overwrite best, so the furthest one wins.
							if(point.TryLimitExtent(threshold, ref nextThreshold) || (point.Constraint.Flags == 1 && point.Constraint.Minimum == -1f)) {
								if(point.IsResolvedWithin(limit)) {
									best = point;
								}
							}
						}
						if(best != null) {
							break;
						}
						threshold = nextThreshold;
					}
					if(best != null) {
						// No split is made if the last point fits and its Minimum is no greater
						// than the chosen child's, since ending the run there is at least as good.
						if(Last.IsResolvedWithin(limit) && Last.TryLimitExtent(best.Constraint.Minimum, ref nextThreshold)) {
							return null;
						}
						Split[] result = new Split[1];
						result[0] = Split.Create(best);
						return result;
					}
				}
				return null;
			}
			private class Point : LayoutItem {
				public Point(BreakChain chain, FloatBounds constraint, object source, object destination) : base(chain, constraint, source, destination) {
				}
				/// <summary>
				/// Passes when Minimum is at or below threshold; otherwise lowers next to Minimum
				/// so the caller learns the next threshold worth trying.
				/// </summary>
				public override bool TryLimitExtent(float threshold, ref float next) {
					if(Constraint.Minimum > threshold) {
						next = Math.Min(next, Constraint.Minimum);
						return false;
					}
					return true;
				}
				public override bool IsResolvedWithin(double limit) {
					return !(ResolvedLength > limit);
				}
			}
		}
		/// <summary>
		/// Variant whose points qualify only when both LowerExtent and UpperExtent are within the
		/// threshold.
		/// </summary>
		public class MultiWidthChain : BreakChain {
			protected double Width;
			public MultiWidthChain(double width) {
				Width = width;
			}
			/// <summary>
			/// Returns the length from the run start to the first point after start that qualifies
			/// at threshold, falling back to the last node; 0 when there are no children.
			/// </summary>
			public double GetCostToNext(int start, float threshold, ref float next) {
				if(Children.Count > 0) {
					for(int i = start + 1; i < Children.Count; i++) {
						MultiWidthChain.Point point = Children[i] as MultiWidthChain.Point;
						if(point.TryLimitExtent(threshold, ref next)) {
							return point.ResolvedLength - BaseWeight; 
						}
					}
					return LastNode.ResolvedLength - BaseWeight;
				}
				return 0.0;
			}
			/// <summary>
			/// Returns null when the last node qualifies and fits within limit; otherwise a split
			/// at the furthest qualifying child that fits, or at the first qualifying child when
			/// threshold is positive infinity and none fits yet.
			/// </summary>
			public Split SplitAt(double limit, float threshold) {
				float next = float.PositiveInfinity;
				if(LastNode != null && LastNode.TryLimitExtent(threshold, ref next) && LastNode.IsResolvedWithin(limit)) {
					return null;
				}
				if(Children.Count > 0) {
					int best = 0;
					// The last node is appended only so the loop visits it, and is removed before
					// a result is chosen; a best that lands on the last node gives no split.
					Children.Add(LastNode);
					// The caller's limit is relative to the run start, so it is shifted by
					// BaseWeight into the same scale as ResolvedLength.
					limit += BaseWeight;
					for(int i = 1;i < Children.Count;i++) {
						MultiWidthChain.Point point = Children[i] as MultiWidthChain.Point;
						if(point.TryLimitExtent(threshold, ref next)) {
							if((best == 0 && float.IsPositiveInfinity(threshold)) || point.IsResolvedWithin(limit)) {
								best = i;
							}
						}
					}
					Children.RemoveAt(Children.Count - 1);
					if(best > 0 && best < Children.Count) {
						MultiWidthChain.Point splitPoint = Children[best] as MultiWidthChain.Point;
						return Split.Create(splitPoint);
					}
				}
				return null;
			}
			public class Point : LayoutItem {
				public Point(BreakChain chain, FloatBounds constraint, object source, object destination) : base(chain, constraint, source, destination) {
				}
				/// <summary>
				/// Lower extent is checked first, so next receives LowerExtent whenever that alone
				/// blocks the point, and UpperExtent only when the lower one already passes.
				/// </summary>
				public override bool TryLimitExtent(float threshold, ref float next) {
					if(Constraint.LowerExtent > threshold) {
						next = Math.Min(next, Constraint.LowerExtent);
						return false;
					}
					if(Constraint.UpperExtent > threshold) {
						next = Math.Min(next, Constraint.UpperExtent);
						return false;
					}
					return true;
				}
				public override bool IsResolvedWithin(double limit) {
					return !(ResolvedLength > limit);
				}
			}
			protected override LayoutItem CreateNode(FloatBounds constraint, object source, object destination) {
				return new MultiWidthChain.Point(this, constraint, source, destination);
			}
			public override Split[] FindSplits(out float threshold, bool balance, AreaBase container) {
				threshold = float.NegativeInfinity;
				if(Children.Count > 0) {
					LayoutItem first = (Children[0] as LayoutItem);
					double limit = Width + first.MaximumLength;
					float nextThreshold = float.PositiveInfinity;
					if(Last.IsResolvedWithin(limit) && Last.TryLimitExtent(float.NegativeInfinity, ref nextThreshold)) {
						return null;
					}
					LayoutItem best = null;
					// Same threshold raising as in SingleWidthChain, but a child must pass on both
					// extents and fit to count.
					while(threshold != float.PositiveInfinity) {
						nextThreshold = float.PositiveInfinity;
						best = null;
						for(int i = 1; i < Children.Count;i++) {
							MultiWidthChain.Point point = (Children[i] as MultiWidthChain.Point);
							if(point.TryLimitExtent(threshold, ref nextThreshold) && point.IsResolvedWithin(limit)) {
								best = point;
							}
						}
						if(best != null) {
							break;
						}
						threshold = nextThreshold;
					}
					if(best != null) {
						Split[] result = new Split[1];
						result[0] = Split.Create(best);
						return result;
					}
				}
				return null;
			}
			public override bool Stop {
				get {
					if(LastNode != null && Children.Count > 0) {
						double limit = Width + (Children[0] as MultiWidthChain.Point).MaximumLength;
						float threshold = float.PositiveInfinity;
						MultiWidthChain.Point point = (LastNode as MultiWidthChain.Point);
						if(!point.IsResolvedWithin(limit)) {
							if(point.TryLimitExtent(float.MaxValue, ref threshold)) {
								return true;
							}
							for(int i = 1;i < Children.Count;i++) {
								point = Children[i] as MultiWidthChain.Point;
								if(point.TryLimitExtent(float.MaxValue, ref threshold)) {
									return true;
								}
							}
						}
					}
					return false;
				}
			}
		}
		/// <summary>
		/// MultiWidthChain whose points also remember the table column, row group and cell current
		/// when they were created.
		/// </summary>
		public class ConstrainedChain : MultiWidthChain {
			private TableLayout table;
			public ConstrainedChain(double width, TableLayout table) : base(width) {
				this.table = table;
			}
			public class Point : MultiWidthChain.Point {
				private Dalronia.Xml.FO.IndexRanges.InlineArea cell;
				public bool Forced;
				private int column;
				private IArea rowGroup;
				/// <summary>
				/// The table state is read at construction, so points must be created while the
				/// table is positioned at the matching cell.
				/// </summary>
				public Point(BreakChain chain, FloatBounds constraint, object source, object destination, TableLayout table) : base(chain, constraint, source, destination) {
					column = table.currentColumn;
					rowGroup = table.lastRowGroup;
					cell = table.lastCell;
				}
				/// <summary>
				/// Raises the collector's split column to the highest seen and records this point's
				/// row group with it; isTrailing stays true only while every visited point is
				/// Forced. Fixed-width cells return -1 instead of their column.
				/// </summary>
				public override int IndexOf(LayoutHelper.ColumnBalancer.SplitCollector collector) {
					if(column > collector.splitIndex) {
						collector.splitIndex = column;
						collector.splitLimit = rowGroup;
					}
					collector.isTrailing &= Forced;
					if(cell.IsFixedWidth) {
						return -1;
					}
					return column;
				}
			}
			protected override LayoutItem CreateNode(FloatBounds constraint, object source, object destination) {
				return new ConstrainedChain.Point(this, constraint, source, destination, table);
			}
		}
		/// <summary>
		/// Chain for multi-column areas: each point also reserves space for the footnotes and
		/// before-floats laid out up to it, and breaks are computed for ColumnCount columns at
		/// once.
		/// </summary>
		public class ColumnChain : BreakChain {
			public bool AllowLeadingBreak = true;
			protected BalancedColumnArea Column;
			protected int ColumnCount;
			/// <summary>
			/// Per column, the chain position where that column ends, or -1 for columns left unused
			/// after the content ran out or a forced break.
			/// </summary>
			protected int[] ColumnBreaks;
			protected double Width;
			protected int BreakIndex;
			protected int BestIndex;
			/// <summary>
			/// Float and footnote cost of the chosen end point, subtracted from every column's
			/// capacity in ComputeBreaks.
			/// </summary>
			protected double Offset;
			private bool forcedBreak;
			public ColumnChain(BalancedColumnArea column, double width, int columnCount, bool suppressLeadingBreak) {
				ColumnCount = columnCount;
				ColumnBreaks = new int[columnCount];
				Width = width;
				AllowLeadingBreak = !suppressLeadingBreak;
				Column = column;
			}
			/// <summary>
			/// After the base update, only the newly appended item is laid out into the column's
			/// footnote or before-float areas.
			/// </summary>
			public override void AppendItemPositioned(Dalronia.Xml.FO.Layout.Markers.LayoutItem item) {
				base.AppendItemPositioned(item);
				(LastNode as Point).ApplyItems(Column, ItemList.Count - 1);
			}
			protected override LayoutItem CreateNode(FloatBounds constraint, object source, object destination) {
				return new ColumnChain.Point(this, constraint, source, destination, Column);
			}
			/// <summary>
			/// Unlike the base Add, the point is built directly, and its constructor lays out items
			/// since the previous point; Offset is then refreshed from the new last point's
			/// CostDelta.
			/// </summary>
			public override LayoutItem Add(FloatBounds constraint, object source, object destination) {
				if(LastNode != null) {
					Children.Add(LastNode);
				}
				LastNode = new ColumnChain.Point(this, constraint, source, destination, Column);
				LastNode.Index = ItemList.Count;
				Offset = GetCostDelta(-1);
				return LastNode;
			}
			/// <summary>
			/// Combines a chain point with a merged point: the copy keeps the smaller MaximumLength
			/// and the larger ResolvedLength, treating NaN on the chain point as unset, and
			/// combines constraints and Allowed flags; takePending copies the other point's Source
			/// list as PendingItems.
			/// </summary>
			private static ColumnChain.Point MergeNode(ColumnChain.Point point, LayoutItem other, bool takePending) {
				ColumnChain.Point result = point.Clone(true);
				if(other != null) {
					if(double.IsNaN(point.MaximumLength) || point.MaximumLength > other.MaximumLength) {
						result.MaximumLength = other.MaximumLength;
					}
					if(double.IsNaN(point.ResolvedLength) || point.ResolvedLength < other.ResolvedLength) {
						result.ResolvedLength = other.ResolvedLength;
					}
					result.Constraint.Combine(ref other.Constraint);
					result.Constraint.Allowed &= other.Constraint.Allowed;
					if(takePending) {
						result.PendingItems = other.Source as ArrayList;
					}
				}
				return result;
			}
			public override Split[] FindSplits(out float threshold, bool balance, AreaBase container) {
				System.Collections.ArrayList positioned = new System.Collections.ArrayList();
				// Only positioned boxes whose Context is this container are merged; other boxes
				// are handled as pending items in ToSplit.
				foreach(Dalronia.Xml.FO.Layout.Markers.LayoutItem option in Items) {
					if(option.Type == 3) {
						if(((RelativePosition)(option as BoxItem).Inner).IsPositioned)
						{
							BoxItem box = (option as BoxItem);
							if(box.Context == container) {
								positioned.Add(box.Inner);
							}
						}
					}
				}
				BreakChain merged = LayoutHelper.ColumnBalancer.MergeColumns(positioned, container);
				if(merged.Count > 0) {
					System.Collections.ArrayList points = new ArrayList();
					int index = 1;
					ColumnChain.Point next = this[index] as ColumnChain.Point;
					ColumnChain.Point current = this[0] as ColumnChain.Point;
					int mergedIndex = 0;
					LayoutItem item = merged[mergedIndex];
					LayoutItem previous = null;
					// Walks the chain with current and next while consuming merged points in
					// order; the 0.001 tolerance treats nearly equal lengths as the same position.
					// Merged points lying before next are folded into copies of current, one copy
					// each.
					while(current != null) {
						bool matched = false;
						if(item != null && (next == null || double.IsNaN(item.ResolvedLength) || next.ResolvedLength - 0.001 > item.ResolvedLength && (double.IsNaN(current.ResolvedLength) || current.ResolvedLength < item.ResolvedLength + 0.001))) {
							matched = true;
							while(item != null && (next == null || double.IsNaN(item.ResolvedLength) || next.ResolvedLength > item.ResolvedLength)) {
								points.Add(MergeNode(current, item, true));
								previous = item;
								mergedIndex++;
								item = merged[mergedIndex];
							}
						}
						else if(previous != null) {
							matched = true;
							// A point with no merged point in its span inherits the last merged
							// one, taking its pending items only if that merged point still ends
							// before next.
							points.Add(MergeNode(current, previous, next == null || double.IsNaN(previous.ResolvedLength) || next.ResolvedLength > previous.ResolvedLength));
						}
						else {
							points.Add(current.Clone(false));
						}
						// Forced break kinds (Flags above 1) are cleared by MergeNode, so they are
						// put back on the copy: the first copy for the chain's first two points,
						// otherwise the latest one.
						if(matched && current.Constraint.Flags > 1) {
							(((index <= 1) ? points[0] : points[points.Count - 1]) as ColumnChain.Point).Constraint.Flags = current.Constraint.Flags;
						}
						current = next;
						index++;
						next = (this[index] as ColumnChain.Point);
					}
					// The merged list replaces the chain; its final point becomes LastNode again
					// to restore the Children and LastNode split.
					Children = points;
					if(Children.Count > 0) {
						LastNode = (Children[Children.Count - 1] as ColumnChain.Point);
						Children.RemoveAt(Children.Count - 1);
					}
					else {
						LastNode = null;
					}
				}
				threshold = float.NegativeInfinity;
				if(Children.Count > 0) {
					int i = Children.Count;
					float nextThreshold = float.PositiveInfinity;
					// For each threshold, i walks down from the last position looking for an end
					// point whose own CostDelta, used as Offset, still lets the breaks reach it;
					// points sharing one CostDelta are skipped together. Reaching i = 0 means
					// failure, so the threshold is raised.
					while(!float.IsPositiveInfinity(threshold)) {
						nextThreshold = float.PositiveInfinity;
						i = Children.Count;
						while(i >= 0) {
							Offset = GetCostDelta(i);
							ComputeBreaks(threshold, ref nextThreshold, -1);
							if(BreakIndex >= i) {
								break;
							}
							ColumnChain.Point point = (i < Children.Count) ? (Children[i] as ColumnChain.Point) : (LastNode as ColumnChain.Point);
							while(i > BreakIndex) {
								i--;
								ColumnChain.Point candidate = (Children[i] as ColumnChain.Point);
								if(candidate.CostDelta != point.CostDelta) {
									break;
								}
							}
						}
						if(i > 0) {
							break;
						}
						threshold = nextThreshold;
					}
					nextThreshold = float.PositiveInfinity;
					// Balancing binary-searches the smallest Width that still reaches i. The lower
					// bound is the shortest column content found, or Offset when a column is
					// unused. The search stops once the bounds are within 0.001, and Width keeps
					// the result afterwards.
					if(balance && ColumnCount > 1) {
						Children.Add(LastNode);
						double low = Width;
						int j = 0;
						while(j < ColumnCount) {
							if(ColumnBreaks[j] != -1) {
								low = Math.Min(low, (Children[ColumnBreaks[j]] as ColumnChain.Point).ResolvedLength - (Children[(j != 0) ? ColumnBreaks[j - 1] : 0] as ColumnChain.Point).MaximumLength + Offset);
							}
							else {
								low = Offset;
							}
							j++;
						}
						double high = Width;
						Children.RemoveAt(Children.Count - 1);
						// Setting every bound of the last node to negative infinity makes it
						// qualify at any threshold during the search.
						LastNode.Constraint = new FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
						while(high - low > 0.001) {
							Width = (high + low) / 2.0;
							ComputeBreaks(threshold, ref nextThreshold, i);
							if(BreakIndex < i) {
								low = Width;
							}
							else {
								high = Width;
							}
						}
						Width = high;
					}
					ComputeBreaks(threshold, ref nextThreshold, i);
					Split[] splits = new Split[ColumnCount];
					// Unused columns get Split.Terminal; a break at the last node or at a point
					// without Destination yields null.
					for(int k = 0;k < ColumnCount;k++) {
						if(ColumnBreaks[k] != -1) {
							if(ColumnBreaks[k] < Children.Count) {
								ColumnChain.Point breakPoint = (Children[ColumnBreaks[k]] as ColumnChain.Point); 
								if(breakPoint.Destination != null) {
									splits[k] = breakPoint.ToSplit();
								}
								else {
									splits[k] = null;
								}
							}
							else {
								splits[k] = null;
							}
						}
						else {
							splits[k] = Split.Terminal;
						}
					}
					return splits;
				}
				return null;
			}
			/// <summary>
			/// Returns 2 for a forced break, 1 for a soft break of kind 2 that does not start the
			/// column, and 0 otherwise; kinds 3 to 5 at position 0 force a break only when the page break
			/// may not lead the column (3), or the page has the wrong parity for an even-page (4) or
			/// odd-page (5) break.
			/// </summary>
			private int ClassifyBreak(ColumnChain.Point point, int position, int offset) {
				if(point != null) {
					switch(point.Constraint.Flags) {
						case 3:
							if(position != 0 || !AllowLeadingBreak) {
								return 2;
							}
							break;
						case 4:
							if(position != 0 || Column.Properties.Context.IsOddPage) {
								return 2;
							}
							break;
						case 5:
							if(position != 0 || Column.Properties.Context.IsEvenPage) {
								return 2;
							}
							break;
						case 2:
							if(offset != 0) {
								return 1;
							}
							break;
					}
				}
				return 0;
			}
			/// <summary>
			/// -1 and positions past Children stand for the last node.
			/// </summary>
			private double GetCostDelta(int index) {
				ColumnChain.Point point;
				if(index == -1 || index >= Children.Count) {
					point = LastNode as ColumnChain.Point;
				}
				else {
					point = Children[index] as ColumnChain.Point;
				}
				return point.CostDelta;
			}
			/// <summary>
			/// Fills ColumnBreaks from the current Width, Offset and threshold, considering
			/// positions up to index, or up to the last node when index is negative. BreakIndex
			/// ends at the last chosen break and BestIndex at the furthest position seen that fits.
			/// </summary>
			private void ComputeBreaks(float threshold, ref float next, int index) {
				if(Children.Count > 0) {
					Children.Add(LastNode);
					if(index < 0) {
						index = Children.Count - 1;
					}
					BreakIndex = 0;
					BestIndex = 0;
					int i = 0;
					forcedBreak = false;
					while(i < ColumnCount)
					{
						int start = BreakIndex;
						int best = BreakIndex;
						// Column capacity: the start point's length plus Width, minus the space
						// reserved for floats and footnotes.
						double limit = ((Children[BreakIndex] as ColumnChain.Point).MaximumLength + Width) - Offset;
						bool stop = false;
						while(BreakIndex <= index) {
							ColumnChain.Point point = (Children[BreakIndex] as ColumnChain.Point);
							switch(ClassifyBreak(point, BreakIndex, BreakIndex - start))
							{
								case 1:
									// A soft or forced break ends the column; the point is taken
									// if the column is still empty or it fits, and forcedBreak is
									// set only when a forced break is actually taken.
									if(best == start || point.IsResolvedWithin(limit)) {
										best = BreakIndex;
										BestIndex = best;
									}
									stop = true;
									break;
								case 2:
									if(best == start || point.IsResolvedWithin(limit)) {
										best = BreakIndex;
										BestIndex = best;
										forcedBreak = true;
									}
									stop = true;
									break;
								default:
									// Position 0 never becomes a break. A point that does not
									// qualify but fits only advances BestIndex, the fallback used
									// below.
									if(point.TryLimitExtent(threshold, ref next) && BreakIndex != 0) {
										if((best == start && float.IsPositiveInfinity(threshold)) || point.IsResolvedWithin(limit)) {
											best = BreakIndex;
											BestIndex = best;
										}
									}
									else if((best == start && float.IsPositiveInfinity(threshold)) || point.IsResolvedWithin(limit)) {
										BestIndex = BreakIndex;
									}
									break;
							}
							if(stop) {
								break;
							}
							BreakIndex++;
						}
						// When the scan hits the end without a usable break, the column ends at
						// the furthest fitting point, or one past its start, so each column moves
						// forward by at least one.
						if(BreakIndex >= index && best == start && index != 0) {
							if(BestIndex == start) {
								best = start + 1;
							}
							else {
								best = BestIndex;
							}
						}
						BreakIndex = (ColumnBreaks[i] = best);
						// After a forced break or reaching the end, the remaining columns are
						// marked unused.
						if(forcedBreak || BreakIndex >= index) {
							i++;
							while(i < ColumnCount) {
								ColumnBreaks[i] = -1;
								i++;
							}
							break;
						}
						i++;
					}
					BestIndex = Math.Max(BreakIndex, BestIndex);
					Children.RemoveAt(Children.Count - 1);
				}
			}
			/// <summary>
			/// Computes breaks at the most lenient threshold; true when a forced break was taken or
			/// the furthest reachable position is before the last node, meaning the content no
			/// longer fits.
			/// </summary>
			public override bool Stop {
				get {
					if(Children.Count > 0) {
						float next = float.PositiveInfinity;
						ComputeBreaks(float.MaxValue, ref next, -1);
						return forcedBreak || BestIndex < Count - 1;
					}
					return false;
				}
			}
			private class Point : LayoutItem {
				public int LineStartIndex;
				public int ColumnStartIndex;
				public int LineEndIndex;
				public int ColumnEndIndex;
				public ArrayList PendingItems;
				public double CostDelta;
				public Point(BreakChain chain, FloatBounds constraint, object source, object destination, BalancedColumnArea column) : base(chain, constraint, source, destination) {
					// The chain still holds the previous newest point here, because LastNode is
					// assigned only after this constructor returns.
					ColumnChain.Point previous = (chain.Last as ColumnChain.Point);
					Init(previous, column, chain);
				}
				public void Init(Point previous, BalancedColumnArea column, BreakChain chain) {
					// Float counts before this point's items are laid out; together with the
					// counts set in ApplyItems they bound the floats and footnotes this point
					// adds.
					LineEndIndex = column.BeforeFloat.Floats.Count;
					LineStartIndex = column.Footnote.Floats.Count;
					ApplyItems(column, (previous == null) ? 0 : previous.Index);
				}
				public void ApplyItems(BalancedColumnArea column, int start)
				{
					float next = float.PositiveInfinity; 
					// Item type 1 goes to the footnote area and type 2 to the before-float area;
					// other types are skipped.
					for(int i = start;i < Parent.Items.Count;i++) {
						Dalronia.Xml.FO.Layout.Markers.LayoutItem item = Parent.Items[i];
						if(item.Type == 1) {
							column.Footnote.LayoutContent((item as ElementItem).Node);
						}
						else if(item.Type == 2) {
							column.BeforeFloat.LayoutContent((item as PositionItem).Node);
						}
					}
					ColumnStartIndex = column.Footnote.Floats.Count;
					ColumnEndIndex = column.BeforeFloat.Floats.Count;
					// Cost of the floats and footnotes added since the recorded start counts, each
					// measured from its own start position, summed into one reserved length.
					CostDelta = (column.BeforeFloat.Floats.GetCostToNext(LineEndIndex, float.NegativeInfinity, ref next) + column.Footnote.Floats.GetCostToNext(LineStartIndex, float.NegativeInfinity, ref next));
				}
				public override bool TryLimitExtent(float threshold, ref float next) {
					if(Constraint.LowerExtent > threshold) {
						next = Math.Min(next, Constraint.LowerExtent);
						return false;
					}
					if(Constraint.UpperExtent > threshold) {
						next = Math.Min(next, Constraint.UpperExtent);
						return false;
					}
					return true;
				}
				public override bool IsResolvedWithin(double limit) {
					return !(ResolvedLength > limit);
				}
				/// <summary>
				/// Wraps the break with its kind and the float and footnote ranges. Non-positioned
				/// boxes before this point become pending items with unbounded constraints, placed
				/// ahead of any pending items already on the point.
				/// </summary>
				public Split ToSplit() {
					WrappedSplit split = new WrappedSplit(null, Constraint.Flags);
					if(Source != null && Destination != null) {
						split.inner = Split.Create(this);
					}
					else {
						split.inner = AreaSplit.Create(Source as AreaBase, Destination as AreaBase, null, Index);
					}
					split.Owner = split.inner.Owner;
					split.SplitOrder = Index;
					split.ColumnStart = ColumnStartIndex;
					split.ColumnEnd = ColumnEndIndex;
					split.LineStart = LineStartIndex;
					split.LineEnd = LineEndIndex;
					split.PendingItems = this.PendingItems;
					ArrayList pending = null;
					foreach(Dalronia.Xml.FO.Layout.Markers.LayoutItem item in ParentBox.ItemList) {
						if(item.Position < Index && item.Type == 3 && !((RelativePosition)(item as BoxItem).Inner).IsPositioned) {
							if(pending == null) {
								pending = new ArrayList();
							}
							pending.Add(new LayoutItem(ParentBox, new FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity), (item as BoxItem).Inner, null));
						}
					}
					if(pending != null) {
						if(this.PendingItems != null) {
							pending.AddRange(this.PendingItems);
						}
						split.PendingItems = pending;
					}
					return split;
				}
				/// <summary>
				/// MemberwiseClone is shallow, so reference fields such as PendingItems are shared
				/// with the original; resetFlags clears forced break kinds (Flags above 1).
				/// </summary>
				public Point Clone(bool resetFlags) {
					Point copy = MemberwiseClone() as Point;
					if(resetFlags && copy.Constraint.Flags > 1) {
						copy.Constraint.Flags = 0;
					}
					return copy;
				}
			}
			/// <summary>
			/// Split that adds column break data around an inner split and hands Next on to it.
			/// </summary>
			public class WrappedSplit : Split {
				internal Split inner;
				public byte SplitKind;
				public int ColumnStart;
				public int ColumnEnd;
				public int LineStart;
				public int LineEnd;
				public ArrayList PendingItems;
				public WrappedSplit(Split split, byte kind) : base(split == null ? null : split.Owner) {
					inner = split;
					SplitKind = kind;
				}
				public override Split Next() {
					return inner.Next();
				}
			}
		}
	}
}
