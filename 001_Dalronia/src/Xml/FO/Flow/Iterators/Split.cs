/*
 * Models chains of split points, each tied to an owning area and reached through Next; the chain
 * ends at the shared Terminal, whose Next is null. Create builds a split from a layout item, and
 * MeasureWidth steps a chain past a given area while measuring what that area's kept block
 * children take up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalronia.Core;

namespace Dalronia.Xml.FO.Flow.Iterators {
	internal abstract class Split {
		public static readonly Split Terminal = new TerminalSplit();
		private class TerminalSplit : Split {
			public TerminalSplit() : base(null) {
			}

			public override Split Next() {
				return null;
			}
		}

		/// <summary>
		/// The chain must reach a link owned by area, and split is left one link past it. Children
		/// are scanned from last to first: boxes whose Adjust succeeds merge their edge spaces into
		/// the running space and are marked dirty, and the first box not absorbed this way gives
		/// the result.
		/// </summary>
		public static double MeasureWidth(AlignmentContext area, ref Split split) {
			if (split != null && !ReferenceEquals(split, Terminal)) {
				while(!ReferenceEquals(split.Owner, area)) split = split.Next();
				split = split.Next();
			}
			SpaceSpecifier space = new SpaceSpecifier();
			double result = 0.0;
			IList segments = area.Children as IList;
			for(int i = area.Children.Count - 1; i > -1; --i) {
				AreaBase box = segments[i] as AreaBase;
				if(box != null && box.Behavior.IsBlock) {
					box.ApplySpace(space,false);
					if (box.Adjust(space.IsConditional,space.Value,false)) {
						space.MergeLengths(new FuzzyNumber[] { box.Edges.Start.Space, box.Edges.End.Space });
						box.IsDirty = true;
					} else {
						// Width is the kept box's offset plus its content's after edge plus the smallest
						// combined end space; 0.0 is returned when every box was discarded.
						result = box.Offset + box.ContentArea.CrossEnd + FuzzyNumber.Combine(box.Edges.End.Space, space.Value, true).Minimum;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null when source or destination is missing or no case matches; a SplitCollector
		/// source takes precedence over the area pair, and SplitOrder is then set from the item's
		/// index.
		/// </summary>
		public static Split Create(LayoutItem item) {
			if(item.Source != null && item.Destination != null) {
				Split result = null;
				if(item.Source is AreaBase && item.Destination is AreaBase)
					result = new AreaSplit(item.Source as AreaBase,item.Destination as AreaBase,item.Index);
				if(item.Source is LayoutHelper.ColumnBalancer.SplitCollector) result = item.Source as Split;
				if (result != null) result.SplitOrder = item.Index;
				return result;
			} else return null;
		}

		protected AreaBase Box;

		public AreaBase Owner {
			get { return Box; }
			set { Box = value; }
		}

		public int SplitOrder;

		public abstract Split Next();

		protected Split(AreaBase box) {
			Box = box;
		}
	}
}
