/*
 * Builds line-level iterators over runs of inline content and keeps ordered layout item lists used
 * for marker lookup. BlockIterator's constructor gathers consecutive inline children of its
 * parent, starting at the parent's ChildIndex. It splits any inline that holds a block, hands the
 * gathered nodes to a TextShaper, and moves the parent's ChildIndex to the last child consumed.
 * Next then walks Breaker.Elements one child cursor at a time, while Stop and RefreshFont are
 * called as content is placed. ItemList stores LayoutItem objects, each carrying its Position in
 * the list and its Index in a per-type list, and FindStartMarker and FindEndMarker scan its
 * MarkerItem entries by class name and retrieve position.
 */
using MarkerPositionAttribute = Dalronia.Xml.FO.IAttributeValue;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using ElementName = Dalronia.Xml.PropertyName;
using ElementType = Dalronia.Xml.PropertyName;
using System;
using System.Collections.Generic;
using Dalronia.Xml.FO.Layout.Markers;
using System.Collections;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Unicode;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.IndexRanges;
using Dalronia.Xml.FO.Borders;
using Dalronia.Drawing.Fonts;
using LinkPosition = Dalronia.Xml.FO.Flow.Rules.LinkInline.Position;
using NodePosition = Dalronia.Xml.FO.IndexRanges.PositionNodes.Position;

namespace Dalronia.Xml.FO.Flow.Iterators {
    using AreaKind = Dalronia.Xml.PropertyName;
	/// <summary>
	/// Iterates the shaped elements of one run of inline content; ChildIndex indexes
	/// Breaker.Elements and ChildIterator is the cursor for the element at that index.
	/// </summary>
	internal class BlockIterator : ContentIterator {
		/// <summary>
		/// Index in the parent's Contents of the last child this run consumed, or one past the
		/// parent's ChildIndex when the run shaped nothing.
		/// </summary>
		public int EndIndex;
		/// <summary>
		/// When set, Breaker shapes clones of originalNodes reparented to initialPropertySet, and
		/// originalNodes keeps the uncloned nodes for RefreshFont.
		/// </summary>
		private bool hasInitialPropertySet;
		private FlowNodeList originalNodes;
		private RetrieveMarker initialPropertySet;
		private int startIndex;
		/// <summary>
		/// StopCount counts every Stop call; StopHits counts only the calls made while
		/// state.Floats.Stop is set.
		/// </summary>
		public int StopCount;
		public int StopHits;
		/// <summary>
		/// Widow and orphan counts read from the parent element, defaulting to 2 when unset.
		/// </summary>
		private int widows;
		private int orphans;
		public TextShaper Breaker;
		public ContentIterator Parent;
		private bool canUseInitialProperties = true;
		public int LastPosition = -1;

		/// <summary>
		/// Copy constructor used by Clone: shares the shaper, copies position, widow and orphan
		/// counts and EndIndex, and clones the child cursor with the new iterator as its parent; a
		/// null parent keeps the source's Parent.
		/// </summary>
		private BlockIterator(BlockIterator other, ContentIterator parent) : base(other.ContentElement) {
			Breaker = other.Breaker;
			ChildIndex = other.ChildIndex;
			ChildIterator = other.ChildIterator == null ? null : other.ChildIterator.Clone(this);
			Parent = parent == null ? other.Parent : parent;
			startIndex = other.startIndex;
			widows = other.widows;
			orphans = other.orphans;
			EndIndex = other.EndIndex;
		}

		public BlockIterator(FoElement element, ContentIterator parent, LayoutState state) : base(element) {
			// The NaN default marks an unset value, which selects 2; a value such as 3.0 truncates
			// to 3.
			LengthValue widowsValue = parent.Element[XslFoSchema.WidowsAttribute].ToLength(null, Double.NaN);

			double value = widowsValue.Value;
			if (Double.IsNaN(value))
				widows = 2;
			else
				widows = (int) value;

			value = parent.Element[XslFoSchema.OrphansAttribute].ToLength(null, Double.NaN).Value;
			if (Double.IsNaN(value))
				orphans = 2;
			else
				orphans = (int) value;

			Parent = parent;

			ChildIndex = 0;
			// startIndex records where in the parent's Contents this run begins; index then walks
			// forward from there.
			startIndex = parent.ChildIndex;
			FlowNodeList nodes = new FlowNodeList();
			int index = parent.ChildIndex;
			// Stays true while every node gathered so far is flagged text; a run of only flagged
			// text is discarded below.
			bool onlyFlagged = true;
			while (index < parent.Element.Contents.Count) {
				FoElement child = parent.Element.Contents[index] as FoElement;
				// The run ends at the first child that is not inline-level.
				if (!child.IsInlineLevel)
					break;

				child.Visit(state);
				// An inline-block ends the run if only flagged text precedes it, or if every later
				// sibling, up to the end or the next block that is not inline-level, is another
				// inline-block or flagged text whose IsFlagged is true.
				if (child.IsBlockLevel) {
					if (onlyFlagged)
						break;

					bool blocksFollow = true;
					for (int k = index + 1; k < parent.Element.Contents.Count; k++) {
						FoElement next = parent.Element.Contents[k] as FoElement;
						bool isInlineBlock = false;
						if (next.IsBlockLevel) {
							if (!next.IsInlineLevel)
								break;
							isInlineBlock = true;
						}
						if (!isInlineBlock) {
							FlaggedTextElement flagged = next as FlaggedTextElement;
							if (flagged == null || !flagged.IsFlagged) {
								blocksFollow = false;
								break;
							}
						}
					}
					if (blocksFollow)
						break;
				}

				FoElement splitBlock = null;
				// An inline holding a nested block is cut in two: the child keeps the part before
				// the block, and the block plus a clone holding the remainder are inserted right
				// after it, so the run ends and they are met on later passes. Example: inline [a,
				// B, c] becomes [a], then B, then an inline [c].
				if (FoElement.IsInline(child)) {
					FoElement rest = SplitInline(child, out splitBlock);
					nodes.Add((ITextUnit) parent.Element.Contents[index]);
					index++;
					onlyFlagged = false;
					if (splitBlock != null) {
						parent.Element.Contents.Insert(index, splitBlock);
						parent.Element.Contents.Insert(index + 1, rest);
						break;
					}
					continue;
				}
				if (onlyFlagged) {
					FlaggedTextElement flagged = parent.Element.Contents[index] as FlaggedTextElement;
					if (flagged == null || !flagged.IsFlagged)
						onlyFlagged = false;
				}
				nodes.Add((ITextUnit) parent.Element.Contents[index]);
				index++;
			}

			// A run of only flagged text produces no nodes, so the empty-shaper path below handles
			// it.
			if (onlyFlagged)
				nodes.Clear();

			if (canUseInitialProperties && parent.Element.Name == XslFoSchema.BlockElement)
				initialPropertySet = parent.Element.Get(XslFoSchema.InitialPropSetAttribute) as RetrieveMarker;

			TextFormat format;
			// The initial property set applies only when the first gathered node is inline-level;
			// the nodes are then cloned and reparented to it, and the format is measured from it
			// instead of the parent.
			hasInitialPropertySet = initialPropertySet != null && nodes.Count > 0 && (nodes[0] as FoElement).IsInlineLevel;
			if (hasInitialPropertySet) {
				canUseInitialProperties = false;
				originalNodes = nodes;
				nodes = new FlowNodeList();
				foreach (FoElement node in originalNodes) {
					FoElement copy = node.Clone();
					copy.SetParent(initialPropertySet);
					nodes.Add(copy);
				}
				format = initialPropertySet.Measure(null, state.State.Config.Fonts.FontSize);
				format.Element = initialPropertySet;
			} else {
				format = parent.Element.Measure(null, state.State.Config.Fonts.FontSize);
				format.Element = parent.Element;
			}

			Breaker = new TextShaper(nodes, format, state.Resources, state.Leading.WritingMode, new BidiRunResolver.RunFactory(CloneFlowNode), state.State.Config.Fonts.FontSize);
			// Empty shaper: ChildIndex is placed past the end so Next creates no child cursor, and
			// EndIndex points one past the parent's current child while the parent's ChildIndex
			// stays put.
			if (Breaker.Count == 0 || Breaker.Elements.Count == 0) {
				ChildIndex = Breaker.Elements.Count;
				EndIndex = parent.ChildIndex + 1;
				return;
			}

			IFont font = Breaker[0].Font;
			parent.Element.Font2 = font;
			// The parent's ChildIndex moves to the last consumed child. Example: starting at 3 and
			// consuming three children leaves index at 6, so EndIndex and parent.ChildIndex both
			// become 5.
			EndIndex = parent.ChildIndex = index - 1;

			ChildIterator = ((FoElement) Breaker.Elements[ChildIndex]).CreateLayoutItem(state, this);
		}

		public override bool IsPositioned {
			get {
				return false;
			}
		}

		/// <summary>
		/// Takes over another iterator's position; when that iterator reports false from
		/// IsFinished, Skip is called for as long as this one still reports true.
		/// </summary>
		public void Copy(BlockIterator other) {
			ChildIndex = other.ChildIndex;
			startIndex = other.startIndex;
			if (other.ChildIterator != null) {
				ChildIterator = other.ChildIterator.Clone(this);
			} else {
				ChildIterator = null;
			}
			if (!other.IsFinished()) {
				while (IsFinished()) {
					Skip();
				}
			}
		}

		/// <summary>
		/// Points ChildIndex at element within Breaker.Elements; if it isn't found and the cursor
		/// is a link position, the link's anchor element is looked up instead, and -1 remains when
		/// neither is found, which IsFinished reports as true.
		/// </summary>
		public override void SetChild(ContentCursor cursor, FoElement element) {
			if (element != null && ContentElement != null) {
				ChildIndex = Breaker.Elements.IndexOf(element);
				if (ChildIndex == -1)
					if (cursor is LinkPosition)
						ChildIndex = Breaker.Elements.IndexOf((cursor as LinkPosition).anchorElement);
			} else {
				ChildIndex = 0;
			}

			ChildIterator = cursor;
		}

		/// <summary>
		/// Counts the call, and once Stop hits cover the widow and orphan counts, or when no
		/// elements remain, marks entries of state.Floats unbounded: some counted back from the
		/// end, and the first max-1 of the last StopCount entries. Example with widows=2,
		/// orphans=2, elements remaining, third call: min=max=2, so Floats[Count-1] and
		/// Floats[Count-3] are marked and true is returned.
		/// </summary>
		public bool Stop(LayoutState state) {
			StopCount++;

			// IsFinished reports true while elements remain, so hasMore is true until the run is
			// used up.
			bool hasMore = IsFinished();
			if (state.Floats.Stop) {
				StopHits++;

				if (!hasMore || ((widows <= StopHits) && (StopCount > (widows + orphans - 2)))) {
					int min = Math.Min(StopCount, orphans);
					int max = Math.Min(StopCount, widows);
					for (int k = (hasMore ? 0 : 1); k < (hasMore ? min - 1 : min); k++)
						state.Floats[state.Floats.Count - 1 - k].Constraint.Unbounded = true;
					for (int k = 0; k < max - 1; k++)
						state.Floats[state.Floats.Count - StopCount + k].Constraint.Unbounded = true;
					return true;
				}
			} else if (!hasMore) {
				int min = Math.Min(StopCount, orphans);
				int max = Math.Min(StopCount, widows);
				for (int k = (hasMore ? 0 : 1); k < (hasMore ? min - 1 : min); k++)
					state.Floats[state.Floats.Count - 1 - k].Constraint.Unbounded = true;
				for (int k = hasMore ? 1 : 0; k < (hasMore ? max : max - 1); k++)
					state.Floats[state.Floats.Count - StopCount + k].Constraint.Unbounded = true;
			}

			return false;
		}

		/// <summary>
		/// Recursively finds the first block inside an inline and splits there, returning a clone
		/// of element that holds what follows and setting splitBlock; element itself is truncated
		/// to what precedes. Returns null with a null splitBlock when element isn't inline or
		/// nothing splits.
		/// </summary>
		private static FoElement SplitInline(FoElement element, out FoElement splitBlock) {
			if (!FoElement.IsInline(element)) {
				splitBlock = null;
				return null;
			}

			IList contents = element.Contents;
			if (element.Contents != null) {
				for (int k = 0; k < contents.Count; k++) {
					FoElement child;
					bool isBlock = false;
					// A pure block always splits; an inline-block splits only if a later sibling
					// qualifies.
					if ((child = contents[k] as FoElement).IsBlockLevel) {
						isBlock = true;

						if (child.IsInlineLevel) {
							isBlock = false;

							// An inline-block counts as a block if anything after it is
							// block-level or unflagged flagged text.
							for (int m = k + 1; m < contents.Count; m++) {
								FlaggedTextElement x;
								if ((contents[m] as FoElement).IsBlockLevel || ((x = (contents[m] as FlaggedTextElement)) != null && !x.IsFlagged)) {
									isBlock = true;
									break;
								}
							}
						}
					}

					// Truncating to k also removes the block itself from element, since it is
					// handed back through splitBlock.
					if (isBlock) {
						splitBlock = child;
						System.Collections.ArrayList rest = new System.Collections.ArrayList(contents);
						rest.RemoveRange(0, k + 1);
						FoElement clone = element.Clone(rest);
						while (contents.Count > k) contents.RemoveAt(contents.Count - 1);
						return clone;
					} else {
						// For a nested split, the child's remainder leads the clone and the child
						// stays as element's last content. Example: [a, span[b, B, c], d] yields
						// splitBlock B, a clone holding [span[c], d], and element left as [a,
						// span[b]].
						FoElement inner = SplitInline(child, out splitBlock);
						if (splitBlock != null) {
							System.Collections.ArrayList rest = new System.Collections.ArrayList(contents);
							rest.RemoveRange(0, k + 1);
							rest.Insert(0, inner);
							FoElement clone = element.Clone(rest);
							while (contents.Count > k + 1) contents.RemoveAt(contents.Count - 1);
							return clone;
						}
					}
				}
			}

			splitBlock = null;
			return null;
		}

		/// <summary>
		/// Run factory passed to TextShaper: block-level elements and non-element units are wrapped
		/// in a TableColumn built with the inline element name before being cloned for the bidi
		/// class; other elements are cloned directly.
		/// </summary>
		public static ITextUnit CloneFlowNode(ITextUnit element, BidiClass bidiClass, ICollection runs) {
			FoElement el = element as FoElement;
			if (el != null) {
				if (el.IsBlockLevel)
					return new TableColumn(XslFoSchema.InlineElement, el, null, el).Clone(bidiClass, runs);
				else
					return el.Clone(bidiClass, runs);
			} else {
				return new TableColumn(XslFoSchema.InlineElement, null, null, null).Clone(bidiClass, runs);
			}
		}

		/// <summary>
		/// Returns true while this run has elements left to give out: false for an empty content
		/// element, true for a negative ChildIndex, and with a child cursor, true while the cursor
		/// reports true or while ChildIndex is not the last element.
		/// </summary>
		public override bool IsFinished() {
			if (ContentElement.Contents == null || ContentElement.Contents.Count == 0)
				return false;
			if (ChildIndex < 0)
				return true;
			if (ChildIterator != null) {
				if (ChildIterator.IsFinished())
					return true;
				return ChildIndex < Breaker.Elements.Count - 1;
			}

			return ChildIndex < Breaker.Elements.Count;
		}

		/// <summary>
		/// After the first Stop, rebuilds the shaper from the uncloned nodes with the parent's own
		/// format, so later lines drop the initial property set. The child cursor is moved to the
		/// element at the same index in the new shaper, and on success the flags are cleared so
		/// this runs once.
		/// </summary>
		public void RefreshFont(LayoutState state) {
			if (hasInitialPropertySet && StopCount > 0) {
				Breaker = new TextShaper(originalNodes, Parent.Element.Measure(null, state.State.Config.Fonts.FontSize), state.Resources, state.Leading.WritingMode, new BidiRunResolver.RunFactory(CloneFlowNode), state.State.Config.Fonts.FontSize);
				if (Breaker.Count == 0) {
					ChildIndex = Breaker.Elements.Count;
					return;
				}

				IFont font = Breaker[0].Font;
				Parent.Element.Font2 = font;
				ChildIterator.SetElement(Breaker.Elements[ChildIndex] as FoElement);
				hasInitialPropertySet = false;
				initialPropertySet = null;
			}
		}

		/// <summary>
		/// A child cursor that reports false is dropped and ChildIndex advances; a cursor is then
		/// created for the element at ChildIndex, and null is returned once ChildIndex passes the
		/// end.
		/// </summary>
		public override ContentCursor Next(LayoutState state) {
			if (ChildIterator != null && !ChildIterator.IsFinished()) {
				ChildIterator = null;
				ChildIndex++;
			}

			if (ChildIterator == null && ChildIndex < Breaker.Elements.Count)
				ChildIterator = ((FoElement) Breaker.Elements[ChildIndex]).CreateLayoutItem(state, this);

			return ChildIterator;
		}

		/// <summary>
		/// The initial property set goes only to the first line created, because it is cleared
		/// afterwards.
		/// </summary>
		public override AlignmentContext CreateBox(AlignmentContext parent, LayoutState state) {
			LineArea line = new LineArea(parent, state.State, initialPropertySet);
			initialPropertySet = null;
			return line;
		}

		/// <summary>
		/// Clones never read initial properties again.
		/// </summary>
		public override ContentCursor Clone(ContentCursor parent) {
			BlockIterator clone = new BlockIterator(this, parent as ContentIterator);
			clone.canUseInitialProperties = false;
			return clone;
		}

	}
}

namespace Dalronia.Xml.FO.Layout.Markers {
    using AreaKind = Dalronia.Xml.PropertyName;
	/// <summary>
	/// Type codes returned by LayoutItem.Type and used as keys for ItemList's per-type lists; the
	/// private constructor prevents instances.
	/// </summary>
	internal sealed class Types {
		public const int ElementType = 1;
		public const int PositionType = 2;
		public const int BoxType = 3;
		public const int MarkerType = 4;

		private Types() {
		}
	}

	/// <summary>
	/// Ordered list in which each item's Position equals its index here, and its Index equals its
	/// slot within the matching TypedItems, or -1 when no list exists for its type.
	/// </summary>
	internal class ItemList : IList {
		private ArrayList items = new ArrayList();
		private Hashtable typedLists = new Hashtable();

		public ItemList() {
		}

		public LayoutItem this[int index] {
			get {
				return items[index] as LayoutItem;
			}
		}

		public void Add(LayoutItem item) {
			// Position and Index live on the item itself, so adding the same item to a second list
			// overwrites them; AddRange adds clones.
			item.Position = items.Count;
			item.Index = -1;
			items.Add(item);
			TypedItems typed = typedLists[item.Type] as TypedItems;
			if (typed != null)
				typed.Add(item);
		}

		public void AddRange(ItemList other, int start, int count, bool markersOnly) {
			// Count is clamped to what other holds: start=3 and count=10 on five items copies two.
			count = Math.Min(count, other.Count - start);
			for (int k = start; k < start + count; k++) {
				LayoutItem item = other[k];
				if (!markersOnly || item.Type == Types.MarkerType)
					Add(item.Clone());
			}
		}

		public void AddRange(ItemList other, bool markersOnly) {
			AddRange(other, 0, other.Count, markersOnly);
		}

		/// <summary>
		/// Typed entries are removed back to front so the Index values of earlier items stay valid
		/// while TypedItems.Remove shifts later ones; Positions after the range then drop by count.
		/// Example: removing index 1, count 2 from six items moves positions 3..5 to 1..3.
		/// </summary>
		public void RemoveRange(int index, int count) {
			for (int k = index + count - 1; k > index - 1; k--) {
				LayoutItem item = this[k];
				TypedItems typed = typedLists[item.Type] as TypedItems;
				if (typed != null)
					typed.Remove(item);
			}

			if (count > 0) {
				items.RemoveRange(index, count);
				for (int k = index; k < Count; k++) {
					this[k].Position -= count;
				}
			}
		}

		/// <summary>
		/// Items of one type in list order; the constructor picks up items already present in the
		/// list.
		/// </summary>
		public class TypedItems : ICollection {
			private ArrayList items = new ArrayList();
			private int type;

			public TypedItems (ItemList list, int type) {
				this.type = type;

				foreach (LayoutItem item in list.items)
					if (item.Type == this.type)
						items.Add(item);
			}

			internal void Add(LayoutItem item) {
				item.Index = Count;
				items.Add(item);
			}

			/// <summary>
			/// Lowers the Index of every later item by one before removing, so Index keeps matching
			/// each item's slot.
			/// </summary>
			internal void Remove(LayoutItem item) {
				int index = item.Index;
				for (int k = index + 1; k < Count; k++) {
					this[k].Index--;
				}

				items.RemoveAt(index);
			}

			public int IndexOf(LayoutItem item) {
				return IndexOf(item.Position);
			}

			/// <summary>
			/// Binary search by Position. It works because items are appended in increasing
			/// Position and RemoveRange lowers every later Position by the same amount. Returns -1
			/// when the position is absent.
			/// </summary>
			public int IndexOf(int position) {
				int low = 0;
				int high = items.Count - 1;
				while (low <= high) {
					int middle = (low + high) / 2;
					LayoutItem item = items[middle] as LayoutItem;
					if (item.Position > position) {
						high = middle - 1;
					} else {
						if (item.Position < position) {
							low = middle + 1;
						} else {
							return middle;
						}
					}
				}

				return -1;
			}

			public LayoutItem this[int index] {
				get {
					return items[index] as LayoutItem;
				}
			}

			public void CopyTo(Array array, int index) {
				items.CopyTo(array, index);
			}

			public int Count {
				get {
					return items.Count;
				}
			}

			object ICollection.SyncRoot {
				get {
					return null;
				}
			}

			bool ICollection.IsSynchronized {
				get {
					return false;
				}
			}

			public IEnumerator GetEnumerator() {
				return items.GetEnumerator();
			}
		}

		int IList.Add(object value) {
			LayoutItem item = value as LayoutItem;
			if (item != null)
				Add(item);
			return items.Count;
		}

		bool IList.Contains(object value) {
			return items.Contains(value);
		}

		void IList.Clear() {
			items.Clear();
		}

		/// <summary>
		/// Answers from the item's stored Position rather than searching the list.
		/// </summary>
		int IList.IndexOf(object value) {
			LayoutItem item = value as LayoutItem;
			if (item != null)
				return item.Position;
			return -1;
		}

		/// <summary>
		/// Only Add and RemoveRange keep Position and Index in step; these members throw.
		/// </summary>
		void IList.Insert(int index, object value) {
			throw new NotSupportedException();
		}

		void IList.Remove(object value) {
			throw new NotSupportedException();
		}

		void IList.RemoveAt(int index) {
			throw new NotSupportedException();
		}

		object IList.this[int index] {
			get {
				return items[index];
			}
			set {
			}
		}

		bool IList.IsReadOnly {
			get {
				return false;
			}
		}

		bool IList.IsFixedSize {
			get {
				return false;
			}
		}

		void ICollection.CopyTo(Array array, int index) {
			items.CopyTo(array, index);
		}

		public int Count {
			get {
				return items.Count;
			}
		}

		object ICollection.SyncRoot {
			get {
				return null;
			}
		}

		bool ICollection.IsSynchronized {
			get {
				return false;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return items.GetEnumerator();
		}

		/// <summary>
		/// Returns the element of a marker whose class name matches the retrieve's, with search
		/// direction and kind chosen by its retrieve position; position types not listed return
		/// null.
		/// </summary>
		public FoElement FindStartMarker(FoElement retrieve) {
			ImageMarker classNameValue = retrieve[XslFoSchema.RetrieveClassNameAttribute] as ImageMarker;
			// A missing class name falls back to the name table's empty-name entry, as MarkerItem
			// does for markers without a class name.
			AreaKind className = classNameValue == null ? retrieve.Context.Factory.NameTable[""] : classNameValue.Name;

			MarkerPositionAttribute position = retrieve[XslFoSchema.RetrievePositionAttribute];
			switch (position.Type) {
				// First Start marker in list order; failing that, the first Middle marker.
				case Dalronia.Xml.FO.Attributes.KeepOverlapParser.FirstStartingValue:
					for (int k = 0; k < items.Count; k++) {
						LayoutItem item = items[k] as LayoutItem;
						if (item.Type == Types.MarkerType) {
							MarkerItem marker = item as MarkerItem;
							if (marker.ElementName == className && marker.Kind == MarkerItem.MarkerKind.Start) {
								return marker.Element;
							}
						}
					}
					for (int k = 0; k < items.Count; k++) {
						LayoutItem item = items[k] as LayoutItem;
						if (item.Type == Types.MarkerType) {
							MarkerItem marker = item as MarkerItem;
							if (marker.ElementName == className && marker.Kind == MarkerItem.MarkerKind.Middle) {
								return marker.Element;
							}
						}
					}
					break;
				// First marker that is either Start or Middle.
				case Dalronia.Xml.FO.Attributes.KeepOverlapParser.FirstIncludingCarryoverValue:
					for (int k = 0; k < items.Count; k++) {
						LayoutItem item = items[k] as LayoutItem;
						if (item.Type == Types.MarkerType) {
							MarkerItem marker = item as MarkerItem;
							if (marker.ElementName == className && (marker.Kind == MarkerItem.MarkerKind.Start || marker.Kind == MarkerItem.MarkerKind.Middle)) {
								return marker.Element;
							}
						}
					}
					break;
				// Scans from the end for the last End marker.
				case Dalronia.Xml.FO.Attributes.KeepOverlapParser.LastEndingValue:
					for (int k = items.Count - 1; k > -1; k--) {
						LayoutItem item = items[k] as LayoutItem;
						if (item.Type == Types.MarkerType) {
							MarkerItem marker = item as MarkerItem;
							if (marker.ElementName == className && marker.Kind == MarkerItem.MarkerKind.End) {
								return marker.Element;
							}
						}
					}
					break;
				// Scans from the end for the last Start marker.
				case Dalronia.Xml.FO.Attributes.KeepOverlapParser.LastStartingValue:
					for (int k = items.Count - 1; k > -1; k--) {
						LayoutItem item = items[k] as LayoutItem;
						if (item.Type == Types.MarkerType) {
							MarkerItem marker = item as MarkerItem;
							if (marker.ElementName == className && marker.Kind == MarkerItem.MarkerKind.Start) {
								return marker.Element;
							}
						}
					}
					break;
			}
			return null;
		}

		/// <summary>
		/// Same searches as FindStartMarker, but the position is read from
		/// RetrievePositionWithinTableAttribute.
		/// </summary>
		public FoElement FindEndMarker(FoElement retrieve) {
			ImageMarker classNameValue = retrieve[XslFoSchema.RetrieveClassNameAttribute] as ImageMarker;
			AreaKind className = classNameValue == null ? retrieve.Context.Factory.NameTable[""] : classNameValue.Name;

			MarkerPositionAttribute position = retrieve[XslFoSchema.RetrievePositionWithinTableAttribute];
			switch (position.Type) {
				case Dalronia.Xml.FO.Attributes.KeepOverlapParser.FirstStartingValue:
					for (int k = 0; k < items.Count; k++) {
						LayoutItem item = items[k] as LayoutItem;
						if (item.Type == Types.MarkerType) {
							MarkerItem marker = item as MarkerItem;
							if (marker.ElementName == className && marker.Kind == MarkerItem.MarkerKind.Start) {
								return marker.Element;
							}
						}
					}
					for (int k = 0; k < items.Count; k++) {
						LayoutItem item = items[k] as LayoutItem;
						if (item.Type == Types.MarkerType) {
							MarkerItem marker = item as MarkerItem;
							if (marker.ElementName == className && marker.Kind == MarkerItem.MarkerKind.Middle) {
								return marker.Element;
							}
						}
					}
					break;
				case Dalronia.Xml.FO.Attributes.KeepOverlapParser.FirstIncludingCarryoverValue:
					for (int k = 0; k < items.Count; k++) {
						LayoutItem item = items[k] as LayoutItem;
						if (item.Type == Types.MarkerType) {
							MarkerItem marker = item as MarkerItem;
							if (marker.ElementName == className && (marker.Kind == MarkerItem.MarkerKind.Start || marker.Kind == MarkerItem.MarkerKind.Middle)) {
								return marker.Element;
							}
						}
					}
					break;
				case Dalronia.Xml.FO.Attributes.KeepOverlapParser.LastEndingValue:
					for (int k = items.Count - 1; k > -1; k--) {
						LayoutItem item = items[k] as LayoutItem;
						if (item.Type == Types.MarkerType) {
							MarkerItem marker = item as MarkerItem;
							if (marker.ElementName == className && marker.Kind == MarkerItem.MarkerKind.End) {
								return marker.Element;
							}
						}
					}
					break;
				case Dalronia.Xml.FO.Attributes.KeepOverlapParser.LastStartingValue:
					for (int k = items.Count - 1; k > -1; k--) {
						LayoutItem item = items[k] as LayoutItem;
						if (item.Type == Types.MarkerType) {
							MarkerItem marker = item as MarkerItem;
							if (marker.ElementName == className && marker.Kind == MarkerItem.MarkerKind.Start) {
								return marker.Element;
							}
						}
					}
					break;
			}
			return null;
		}
	}

	/// <summary>
	/// Marker entry recording the marker element, its Start, Middle or End kind, and its class name
	/// taken from MarkerClassNameAttribute.
	/// </summary>
	internal class MarkerItem : LayoutItem {
		private int position;
		private int typeIndex;
		private AreaKind elementName;
		private MarkerKind kind;
		private FoElement element;

		public MarkerItem(FoElement element, MarkerKind kind) {
			this.element = element;
			this.kind = kind;
			ImageMarker className = element[XslFoSchema.MarkerClassNameAttribute] as ImageMarker;
			if (className != null)
				elementName = className.Name;
			else
				elementName = element.Context.Factory.NameTable[String.Empty];
		}

		public AreaKind ElementName {
			get {
				return elementName;
			}
		}

		public MarkerKind Kind {
			get {
				return kind;
			}
		}

		public FoElement Element {
			get {
				return element;
			}
		}

		public int Position {
			get {
				return position;
			}
			set {
				position = value;
			}
		}

		public int Index {
			get {
				return typeIndex;
			}
			set {
				typeIndex = value;
			}
		}

		public int Type {
			get {
				return Types.MarkerType;
			}
		}

		/// <summary>
		/// Copies only the element and kind; Position and Index are reassigned when the clone is
		/// added.
		/// </summary>
		public LayoutItem Clone() {
			return new MarkerItem(element, kind);
		}

		/// <summary>
		/// Markers contribute nothing to measurement or placement.
		/// </summary>
		public void Measure(AlignmentContext area, ref double start, ref double end) {
		}

		public void Apply(AlignmentContext area, double offset) {
		}

		public enum MarkerKind {
			Start,
			Middle,
			End
		}
	}

	/// <summary>
	/// Box entry whose range Apply refreshes from the inner context's float area.
	/// </summary>
	internal class BoxItem : LayoutItem {
		private int position;
		private int typeIndex;
		private BreakChain lines;
		private AlignmentContext context;
		private AlignmentContext inner;
		private FlowBox range;
		private Exclusions.ExclusionFlags rule;

		public BoxItem(FlowBox range, AlignmentContext inner, AlignmentContext context, BreakChain lines, Exclusions.ExclusionFlags rule) {
			this.range = range;
			this.context = context;
			this.lines = lines;
			this.inner = inner;
			this.rule = rule;
		}

		public BreakChain Lines {
			get {
				return lines;
			}
		}

		public FlowBox Range {
			get {
				return range;
			}
		}

		public AlignmentContext Context {
			get {
				return context;
			}
		}

		public AlignmentContext Inner {
			get {
				return inner;
			}
		}

		public Exclusions.ExclusionFlags Rule {
			get {
				return rule;
			}
		}

		public int Position {
			get {
				return position;
			}
			set {
				position = value;
			}
		}

		public int Index {
			get {
				return typeIndex;
			}
			set {
				typeIndex = value;
			}
		}

		public int Type {
			get {
				return Types.BoxType;
			}
		}

		/// <summary>
		/// The clone gets the same range, contexts, lines and rule values.
		/// </summary>
		public LayoutItem Clone() {
			return new BoxItem(range, inner, context, lines, rule);
		}

		/// <summary>
		/// Anchors at offset 0 first so the span is adjusted from current bounds; inner must be a
		/// RelativePosition.
		/// </summary>
		public void Measure(AlignmentContext area, ref double start, ref double end) {
			Apply(area, 0);
			((RelativePosition) inner).AdjustSpan(area, ref start, ref end);
		}

		/// <summary>
		/// Re-anchors inner at offset, then copies the four bounds of its float area into range.
		/// </summary>
		public void Apply(AlignmentContext area, double offset) {
			(inner as RelativePosition).UpdateAnchor(area, offset);
			FlowBox bounds = (inner as RelativePosition).FloatArea;
			range.CrossStart = bounds.CrossStart;
			range.CrossEnd = bounds.CrossEnd;
			range.Start = bounds.Start;
			range.End = bounds.End;
		}
	}

	internal class ElementItem : LayoutItem {
		private int position;
		private int typeIndex;
		private FoElement element;

		public ElementItem(FoElement element) {
			this.element = element;
		}

		public FoElement Element {
			get {
				return element;
			}
		}

		/// <summary>
		/// Creates a new cursor on each read, with no layout state and no parent.
		/// </summary>
		public ContentCursor Node {
			get {
				return element.CreateLayoutItem(null, null);
			}
		}

		public int Position {
			get {
				return position;
			}
			set {
				position = value;
			}
		}

		public int Index {
			get {
				return typeIndex;
			}
			set {
				typeIndex = value;
			}
		}

		public int Type {
			get {
				return Types.ElementType;
			}
		}

		public LayoutItem Clone() {
			return new ElementItem(element);
		}

		public void Apply(AlignmentContext area, double offset) {
		}

		public void Measure(AlignmentContext area, ref double start, ref double end) {
		}
	}

	/// <summary>
	/// Entry that only carries an element; Apply and Measure do nothing.
	/// </summary>
	internal class PositionItem : LayoutItem {
		private int position;
		private int typeIndex;
		private FoElement element;

		public PositionItem(FoElement element) {
			this.element = element;
		}

		public FoElement Element {
			get {
				return element;
			}
		}

		/// <summary>
		/// Each read returns a new NodePosition for the element.
		/// </summary>
		public ContentCursor Node {
			get {
				return new NodePosition(element);
			}
		}

		public int Position {
			get {
				return position;
			}
			set {
				position = value;
			}
		}

		public int Index {
			get {
				return typeIndex;
			}
			set {
				typeIndex = value;
			}
		}

		public int Type {
			get {
				return Types.PositionType;
			}
		}

		public LayoutItem Clone() {
			return new PositionItem(element);
		}

		public void Apply(AlignmentContext area, double offset) {
		}

		public void Measure(AlignmentContext area, ref double start, ref double end) {
		}
	}

}
