/*
 * Lays out, aligns and draws one line of inline content inside a block. Format asks the float
 * exclusions for the free horizontal segments at the current line height and fills each segment
 * with child areas from the block iterator. It repeats this until the segment list stops changing,
 * because block alignment can change the height and so the segments. It then registers layout
 * items for the line in the shared float chain. Complete places children along each segment by
 * text alignment and applies the final block alignment. Width measures the extent the content
 * needs. Process and DrawCellBorder render the line and its underline, overline and strike runs.
 */
namespace Dalronia.Xml.FO.IndexRanges {
    using AreaKind = Dalronia.Xml.PropertyName;
	using System;
	using System.Collections;
	using Dalronia.Xml.FO.Formatting;
	using Dalronia.Xml.FO.Attributes;
	using Dalronia.Xml.FO.Formatting.Elements;
	using Dalronia.Xml.FO.Borders;
	using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
	using Dalronia.Xml.FO.Core.PageMasters;
	using Dalronia.Xml.FO.Flow.Iterators;
	using Dalronia.Drawing.Fonts;
	using Dalronia.Core;
	using Dalronia.Drawing.Document;
	using Dalronia.Unicode;

	/// <summary>
	/// One line area. The expected order is Format (which may loop internally), then Complete, then
	/// the rendering calls; segments stays null until Format has run.
	/// </summary>
	internal class LineArea : AreaBase, AlignmentContext {
		/// <summary>
		/// Ordered list of Segment objects. Items exposes the segments themselves, but Count,
		/// enumeration and the flattened Children view all work over the child areas of every
		/// segment. Equality looks only at segment extents.
		/// </summary>
		public class SegmentList : ICollection, ICloneable {
			/// <summary>
			/// One horizontal run of the line that is free of floats. It holds its extent, the
			/// child areas placed in it, and the alignment results (Overhang, LeadingSpace,
			/// TrailingSpace) that LayoutSegment writes.
			/// </summary>
			public class Segment : ICloneable {
				private ArrayList children;

				private FlowBox extent;
				private double overhang;
				private double leadingSpace;
				private double trailingSpace;


				/// <summary>
				/// A null list is replaced by an empty one, so PlaceArea and the enumerator start
				/// from a list; the Children setter can still assign null.
				/// </summary>
				public Segment(ArrayList items, FlowBox box) {
					children = items;
					extent = box;
					if(children == null) {
						children = new ArrayList();
					}
				}

				public Segment() {
					children = new ArrayList();
				}

				public ArrayList Children { get { return children; } set { children = value; } }

				public FlowBox Extent { get { return extent; } set { extent = value; } }

				public double Overhang { get { return overhang; } set { overhang = value; } }

				public double LeadingSpace { get { return leadingSpace; } set { leadingSpace = value; } }

				public double TrailingSpace { get { return trailingSpace; } set { trailingSpace = value; } }


				/// <summary>
				/// ArrayList.Clone is shallow, so the copy shares the child areas. Only the
				/// children and the cloned extent are carried over, so Overhang and the leading and
				/// trailing spaces start at zero in the copy.
				/// </summary>
				public object Clone() {
					return new Segment((ArrayList)children.Clone(), extent.Clone());
				}
			}

			private ArrayList items;
			public SegmentList() {
				items = new ArrayList();
			}

			/// <summary>
			/// Wraps the given list as is; Clone passes it a shallow copy.
			/// </summary>
			protected SegmentList(ArrayList list) {
				items = list;
			}

			public IList Items { get { return items; } }

			/// <summary>
			/// Uses an "as" cast, so an element that is not a Segment comes back as null.
			/// </summary>
			public Segment this[int index] {
				get { return items[index] as Segment; }
			}

			public void CopyTo(Array array, int index) { }

			/// <summary>
			/// Counts child areas, not segments. For example, segments holding 2 and 3 children
			/// give 5, and a segment whose Children is null adds nothing. Format tests this count
			/// to decide whether the line has content.
			/// </summary>
			public int Count {
				get {
					int count = 0;
					if(items != null) {
						foreach(
							LineArea.SegmentList.Segment segment in items
						) {
							if(segment.Children != null) {
								count += segment.Children.Count;
							}
						}
					}
					return count;
				}
			}

			public bool IsSynchronized { get { return false; } }
			public object SyncRoot { get { return null; } }

			/// <summary>
			/// Yields the children of all segments in order, as one flat sequence.
			/// </summary>
			public IEnumerator GetEnumerator() {
				return new SegmentEnumerator(items);
			}

			/// <summary>
			/// The outer list is copied, but the Segment objects inside it are shared with the
			/// original.
			/// </summary>
			public object Clone() {
				return new LineArea.SegmentList((ArrayList)items.Clone());
			}

			/// <summary>
			/// Two lists are equal when they have the same number of segments and each pair's Start
			/// and End differ by no more than 0.0001; children are ignored. For example, extents
			/// 10.00005–90 and 10–90 compare equal. Format uses this to stop re-laying the line
			/// once the recomputed segments match the accepted ones.
			/// </summary>
			public override bool Equals(object o) {
				LineArea.SegmentList other = o as LineArea.SegmentList;
				if(other != null && other.items.Count == items.Count) {
					for(int i = 0 ; i < items.Count ; i++) {
						LineArea.SegmentList.Segment a = items[i] as LineArea.SegmentList.Segment;
						LineArea.SegmentList.Segment b = other.items[i] as LineArea.SegmentList.Segment;
						if(
							(Math.Abs(a.Extent.Start - b.Extent.Start) > 0.0001)
							||
							(Math.Abs(a.Extent.End - b.Extent.End) > 0.0001)
						) {
							return false;
						}
					}
					return true;
				}
				return false;
			}

			/// <summary>
			/// Equal lists have the same segment count, so this hash agrees with Equals.
			/// </summary>
			public override int GetHashCode() {
				return items.Count;
			}

			/// <summary>
			/// Flattening enumerator. outer walks the segments and current walks the children of
			/// the segment being read.
			/// </summary>
			private class SegmentEnumerator : IEnumerator {
				private IEnumerator current;
				private IEnumerator outer;
				public SegmentEnumerator(IEnumerable source) {
					current = null;
					outer = source.GetEnumerator();
				}

				/// <summary>
				/// Valid only after MoveNext has returned true; before that, current is null.
				/// </summary>
				public object Current { get { return current.Current; } }

				/// <summary>
				/// First drains the current segment's children, then advances to the next segment.
				/// A segment with null Children leaves current null, so the loop moves on to the
				/// next one. The enumerator ends at the last segment, or at the first element that
				/// is not a Segment.
				/// </summary>
				public bool MoveNext() {
					while(true) {
						if(current != null) {
							if(current.MoveNext()) {
								return true;
							}
							current = null;
						}
						if(!outer.MoveNext()) {
							break;
						}
						LineArea.SegmentList.Segment segment;
						if((segment = outer.Current as LineArea.SegmentList.Segment) == null) {
							break;
						}
						if(segment.Children != null) {
							if((current = segment.Children.GetEnumerator()) == null) {
								break;
							}
						}
					}
					return false;
				}

				/// <summary>
				/// Clears the inner enumerator and rewinds the outer one, so the next MoveNext
				/// starts again at the first segment.
				/// </summary>
				public void Reset() {
					current = null;
					outer.Reset();
				}
			}
		}

		/// <summary>
		/// Containing block context. It supplies the element whose white-space, text-align and
		/// colour attributes drive this line, and the font and font size.
		/// </summary>
		protected AlignmentContext parentArea;

		/// <summary>
		/// Block-progression orientation, taken from the parent at construction. It supplies the
		/// start and end vectors used when drawing.
		/// </summary>
		protected Orientation context;
		/// <summary>
		/// Created in the constructor as a LineHeightLength. It supplies line height, text indent
		/// and last-line end indent.
		/// </summary>
		protected BlockProperties lineProperties;
		/// <summary>
		/// Placement of the line's boxes. It is built from the owner element when there is one,
		/// otherwise it is an empty placement without lengths.
		/// </summary>
		protected Placement boxLayout;

		/// <summary>
		/// Set in Format once the iterator reports no more content; exposed as CanStretch.
		/// </summary>
		private bool isFinished;
		/// <summary>
		/// Chooses text-align-last over text-align in ApplyTextAlignment. It is set by a Fixed
		/// format result or when the content runs out.
		/// </summary>
		private bool isLastLine;
		/// <summary>
		/// True when the cursor had no next item at the start of Format; only then is the text
		/// indent applied. Exposed as CanBreak.
		/// </summary>
		private bool isContinued;

		internal IDictionary cache = new Hashtable();
		/// <summary>
		/// Bounds snapshots restored into the float layout items before and after the line, and
		/// into the caller's bounds by Layout.
		/// </summary>
		private FloatBounds beforeBounds;
		private FloatBounds afterBounds;

		/// <summary>
		/// Segment list accepted by the last pass of Format. Complete, alignment and drawing all
		/// read it.
		/// </summary>
		private SegmentList segments;

		/// <summary>
		/// Spaces written by ApplyBlockAlignment and read by Layout and ApplySpace.
		/// </summary>
		private FuzzyNumber spaceBefore;
		private FuzzyNumber spaceAfter;
		/// <summary>
		/// Position of the line along the block progression. Format computes it, GetLevelHeight
		/// adds stretch to it, and Process and ToOuter/ToInner measure it against the parent's flow
		/// range.
		/// </summary>
		private double offset;

		private BoxEdges spacing;
		/// <summary>
		/// Stores the last result of Complete, so text alignment is not applied again once every
		/// child has completed.
		/// </summary>
		private bool arranged;

		/// <summary>
		/// Set only by block-alignment strategy 3; FillLevels and GetLevelHeight hand it out as
		/// stretchable space.
		/// </summary>
		private FuzzyNumber extraSpace;

		/// <summary>
		/// Copy of the cursor taken at the start of Format. Each pass restarts from it, and
		/// CreateCursor returns it.
		/// </summary>
		private BlockIterator resumeCursor;

		private double baselineOffset;
		/// <summary>
		/// The marker passed to the constructor. When it is null, no placement lengths, background
		/// or position offset apply.
		/// </summary>
		private FoElement ownerElement;


		/// <summary>
		/// The before and after bounds both start at negative infinity in all three values.
		/// </summary>
		public LineArea(AlignmentContext parent, FoDocumentRenderer renderer, RetrieveMarker marker) {
			parentArea = parent;
			context = parent.BlockProgression;
			ownerElement = marker;

			lineProperties = new LineHeightLength(this, renderer, marker);

			if(ownerElement != null) {
				boxLayout = Placement.Create(this, ownerElement);
			}
			else {
				boxLayout = Placement.CreateEmpty();
			}

			spacing = new BoxEdges(context);

			// Both snapshots start with every value at negative infinity.
			afterBounds = beforeBounds = new FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
		}

		/// <summary>
		/// Negative of the alignment baseline, computed in ApplyBlockAlignment. Decorations are
		/// drawn relative to it.
		/// </summary>
		public double BaselineOffset { get { return baselineOffset; } }

		public virtual double Clear { get { return 0D; } set { } }

		/// <summary>
		/// Works on a new SpaceSpecifier built from the argument. Before the line, value is the
		/// accumulated add minus the minimum of the combined before space. After the line, value
		/// also adds the outer cross extent plus that minimum. When updateBounds is set, the
		/// matching bounds snapshot is restored into the caller's bounds.
		/// </summary>
		public void Layout(SpaceSpecifier space, ref FloatBounds bounds, bool updateBounds, ref double value, bool before, LayoutState state) {
			space = new SpaceSpecifier(space);
			if(before) {
				space.Add += offset - boxLayout.OuterArea.CrossStart - space.Combine(boxLayout.Spacing.BlockBefore, boxLayout.Lengths.Before, spaceBefore, false);
				value = space.Add - space.Value.Minimum;
				if(updateBounds) {
					bounds.Restore(ref beforeBounds);
				}
			}
			else {
				space.Add += offset - boxLayout.OuterArea.CrossStart + space.Combine(boxLayout.Spacing.BlockAfter, boxLayout.Lengths.After, spaceAfter, false);
				value = space.Add + boxLayout.OuterArea.CrossExtent + space.Value.Minimum;
				if(updateBounds) {
					bounds.Restore(ref afterBounds);
				}
			}
		}

		/// <summary>
		/// If the line's own space is marked normal and the incoming space is conditional, the edge
		/// is dropped. Otherwise the edge takes the line's computed space.
		/// </summary>
		public void ApplySpace(SpaceSpecifier space, bool before) {
			if(before) {
				if(spaceBefore.IsNormal && space.IsConditional) {
					spacing.BeforeEdge = Dimension.None;
				}
				else {
					spacing.BeforeEdge = Dimension.Create(spaceBefore);
				}
			}
			else {
				if(spaceAfter.IsNormal && space.IsConditional) {
					spacing.AfterEdge = Dimension.None;
				}
				else {
					spacing.AfterEdge = Dimension.Create(spaceAfter);
				}
			}
		}

		/// <summary>
		/// A line area is never split; any call throws.
		/// </summary>
		public AreaBase Split(AlignmentContext area, AlignmentContext parent, int index) {
			throw new Exception("Line can not be splitted");
		}

		/// <summary>
		/// Adds the line's final cross extent to level 0 of the parent's table, plus the
		/// stretchable extraSpace when strategy 3 produced one.
		/// </summary>
		public void FillLevels(LevelTable table) {
			table[0] += boxLayout.FinalArea.CrossExtent;
			if(extraSpace != null) {
				table[0] += extraSpace;
			}
		}

		/// <summary>
		/// Splits the stretch that extraSpace yields at this ratio evenly between both edges and
		/// the offset. For example, a distance of 6 adds 3 before, 3 after and 3 to the offset, and
		/// returns 6 as consumed. Levels other than 0, or no extraSpace, consume nothing.
		/// </summary>
		public double GetLevelHeight(double ratio, LevelTable table, int level) {
			if(extraSpace != null && level == 0) {
				double half = extraSpace.DistanceFromMinimum(ratio) / 2D;
				boxLayout.BeforeEdge += half;
				boxLayout.AfterEdge += half;
				offset += half;
				return half * 2D;
			}
			return 0D;
		}

		/// <summary>
		/// The line never absorbs adjacent space, so callers fall back to their pending-space path.
		/// </summary>
		public bool Adjust(bool conditional, FuzzyNumber length, bool before) {
			return false;
		}

		/// <summary>
		/// Reads as false; setting it to true throws, because a line cannot be discarded.
		/// </summary>
		public bool IsDirty {
			get { return false; }
			set {
				if(value) {
					throw new Exception("Line area can not be discarded");
				}
			}
		}

		public double Offset { get { return offset; } set { offset = value; } }

		public AlignmentContext Parent { get { return parentArea; } set { parentArea = value; } }

		public IAreaBehavior Behavior { get { return BreakKind.Normal; } }

		public AreaKind Display { get { return AreaClasses.Line; } }

		public Orientation BlockProgression { get { return context; } }

		public bool IsFloating { get { return true; } }

		public bool IsRelative { get { return false; } }

		public bool IsPositioned { get { return true; } }

		/// <summary>
		/// Both flags are derived from Format results: isContinued feeds CanBreak and isFinished
		/// feeds CanStretch.
		/// </summary>
		public bool CanBreak { get { return isContinued; } }

		public bool CanStretch { get { return isFinished; } }

		public BoxEdges Edges { get { return spacing; } }

		public FlowBox ContentArea { get { return boxLayout.FinalArea; } }

		public FlowBox FlowRange { get { return boxLayout.OuterArea; } }

		public Placement Placement { get { return boxLayout; } }

		public virtual FoElement Element { get { return parentArea.Element; } }

		public FlowBox ClipRange { get { return boxLayout.OuterArea; } }

		public BlockProperties Properties { get { return lineProperties; } }

		/// <summary>
		/// Ignores its arguments and returns the cursor copy saved at the start of the last Format,
		/// or null before any Format.
		/// </summary>
		public ContentCursor CreateCursor(LayoutState state, ContentCursor cursor) {
			return resumeCursor;
		}

		/// <summary>
		/// Asks the exclusions for the free segments at this line height and applies the indents.
		/// NaN indents count as 0, and the owner's start and end lengths and spacing are added to
		/// them. When intrusion is 1–5, a negative start indent raises the first segment's Start to
		/// at least start − startIndent (start 0, indent −10 gives at least 10). A positive start
		/// indent lowers a segment's Start to at most start − startIndent (indent 12 gives at most
		/// −12). End indents act the same way on End.
		/// </summary>
		private SegmentList ComputeSegments(LayoutState state, double startIndent, double endIndent, int intrusion, double lineHeight, out bool hasFloats, Exclusions exclusions) {
			if(double.IsNaN(startIndent)) {
				startIndent = 0D;
			}
			if(double.IsNaN(endIndent)) {
				endIndent = 0D;
			}
			if(ownerElement != null) {
				startIndent += boxLayout.Lengths.Start.Length + boxLayout.Spacing.Start.Width;
				endIndent += boxLayout.Lengths.End.Length + boxLayout.Spacing.End.Width;
			}
			double position = 0D;
			// Fitting always begins at cross position 0 of the leading span, and position is
			// passed by reference from 0.
			state.Leading.CrossStart = 0D;
			// The last argument is false only when intrusion equals 2.
			SegmentList result = exclusions.FitArea(state.Leading, ref position, lineHeight, Exclusions.ExclusionFlags.None, out hasFloats, !(intrusion == 2));
			// With no fit, one fallback segment is built from the leading extent narrowed by both
			// indents, and hasFloats is reported false so the line lays out without float
			// handling.
			if(result == null) {
				state.State.Progress.Warnings.Add(new Warning("Inconsistent floats - some floats can disappear.", "FO", ErrorLocation.Create(this)));
				result = new SegmentList();
				SegmentList.Segment fallback = new SegmentList.Segment(null, state.Leading.Clone());
				fallback.Extent.Start -= startIndent;
				fallback.Extent.End -= endIndent;
				result.Items.Add(fallback);
				hasFloats = false;
				return result;
			}
			double start = state.Leading.Start;
			double end = state.Leading.End;
			if(result.Items.Count > 0 && intrusion >= 1 && intrusion <= 5) {
				// For intrusion 4, indents are measured from the outer edges of the first and last
				// segments rather than from the leading span.
				if(intrusion == 4) {
					start = (result.Items[0] as SegmentList.Segment).Extent.Start;
					end = (result.Items[result.Items.Count - 1] as SegmentList.Segment).Extent.End;
				}
				if(startIndent < 0D) {
					SegmentList.Segment first = result.Items[0] as SegmentList.Segment;
					first.Extent.Start = Math.Max(first.Extent.Start, start - startIndent);
				}
				if(endIndent < 0D) {
					SegmentList.Segment last = result.Items[result.Items.Count - 1] as SegmentList.Segment;
					last.Extent.End = Math.Max(last.Extent.End, end - endIndent);
				}
				for(int i = 0; i < result.Items.Count; i++) {
					SegmentList.Segment segment = result.Items[i] as SegmentList.Segment;
					// A segment that lies entirely inside an indent is dropped. A lone segment
					// with no floats is kept instead and a warning is issued. The i-- keeps the
					// loop on the element that moves into the removed slot.
					if(segment.Extent.End < startIndent - start || segment.Extent.Start < endIndent - end) {
						if(result.Items.Count == 1 && !hasFloats) {
							state.Settings.Warnings.Add(new Warning("Text-indent value is too large.", "FO", ErrorLocation.Create(this)));
						}
						else {
							result.Items.RemoveAt(i--);
						}
					}
					else {
						if(startIndent > 0D) {
							segment.Extent.Start = Math.Min(segment.Extent.Start, start - startIndent);
						}
						if(endIndent > 0D) {
							segment.Extent.End = Math.Min(segment.Extent.End, end - endIndent);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Walks the element tree depth first. Each page-number element is visited and reshaped, so
		/// its text matches the page the line is being formatted on.
		/// </summary>
		private void UpdatePageNumbers(FoElement element, LayoutState state, TextShaper shaper) {
			if(element.Name.Name == "page-number") {
				element.Visit(state);
				shaper.ReplaceElement(element, state.Resources);
			}
			if(element.Contents != null) {
				foreach(FoElement child in element.Contents) {
					UpdatePageNumbers(child, state, shaper);
				}
			}
		}

		/// <summary>
		/// Appends the area to the segment, creating the list if needed; a null area is ignored.
		/// Block-behaviour areas are first laid out before and after against the float chain. If
		/// the chain's last item is still the one passed in, a new item is added for the area;
		/// otherwise that item's source becomes the area.
		/// </summary>
		private void PlaceArea(SegmentList.Segment segment, AlignmentContext area, LayoutState state, LayoutItem item, FloatBounds bounds) {
			if(area != null) {
				if(area.Behavior.IsBlock) {
					FormattingObject child = area as FormattingObject;

					item.Constraint.Restore(ref bounds);

					child.Layout(state.Initial, ref item.Constraint, true, ref item.MaximumLength, true, state);
					if(state.Floats.Last == item) {
						state.Floats.Add(state.Run, area, null);
					}
					else {
						state.Floats.Last.Source = child;
					}
					state.Floats.Last.Constraint.Restore(ref state.Run);
					child.Layout(state.Final, ref state.Floats.Last.Constraint, true, ref state.Floats.Last.ResolvedLength, false, state);
					// When the child can absorb the current space, it is marked dirty and its edge
					// spaces merge into the running specifier. Otherwise the space becomes
					// pending, anchored at the child's offset plus its content end, and the
					// initial specifier is reset to the working one.
					if(child.Adjust(state.Current.IsConditional, state.Current.Value, true)) {
						child.IsDirty = true;
						state.Current.MergeLengths(new FuzzyNumber[] { area.Edges.End.Space, area.Edges.Start.Space });
					}
					else {
						state.IsPending = true;
						state.Current.Add = child.Offset + area.ContentArea.End;
						state.Current.IsConditional = false;
						state.Current.Value = area.Edges.End.Space;
						state.Initial = state.Working;
					}
				}
				if(segment.Children == null) {
					segment.Children = new ArrayList();
				}
				segment.Children.Add(area);
			}
		}

		/// <summary>
		/// Returns a disabled Completed flag after skipping when the cursor's IsFinished reports
		/// false. Otherwise it re-lays the line until the segment list is stable. Then it registers
		/// the line in the float chain and reports Stopped, Completed or Continued. A line with no
		/// children and no floats returns a disabled Continued and restores the float destination.
		/// </summary>
		public BreakFlag Format(LayoutState state, ContentCursor cursor) {
			if(!cursor.IsFinished()) {
				cursor.Skip();
				return BreakFlag.Create(false, FormatResultType.Completed);
			}

			(cursor as BlockIterator).RefreshFont(state);
			// Every pass restarts from this copy, so content consumed in a rejected pass is laid
			// out again.
			resumeCursor = cursor.Clone(null) as BlockIterator;

			SegmentList segmentList;

			// Read through Element, which returns the parent area's element.
			int intrusion = Element[XslFoSchema.IntrusionDisplaceAttribute].Type;

			FuzzyNumber lineHeight = lineProperties.LineHeight;
			// The first pass uses the minimum line height; later passes use the height measured
			// after block alignment.
			double height = lineHeight.Minimum;

			// The text indent applies only when the cursor has no next item, which also sets
			// isContinued. endIndent stays NaN until the last line is detected.
			double startIndent = (isContinued = !cursor.HasNext()) ? lineProperties.TextIndent : 0D;
			double endIndent = double.NaN;

			boxLayout.Arrange(state.Leading.Clone(), this);

			bool hasFloats;
			// Saved so that an empty line can hand the float destination back.
			object destination = state.Floats.Last.Destination;

			LayoutItem floatItem = state.Floats.GetOrAddLast(state.Run, this);
			floatItem.Constraint.Restore(ref beforeBounds);

			SpaceSpecifier space = new SpaceSpecifier(state.Current);

			space.Add += space.Combine(Dalronia.Xml.FO.Borders.Spacing.None, BorderSpecification.None, spacing.BeforeEdge.Space, false);

			offset = space.Add + space.ConsumeLength(-1D);
			// The maximum length runs from the line's offset through the initial add, less the
			// minimum of the initial space combined with the before edge.
			floatItem.MaximumLength = offset + state.Initial.Add - FuzzyNumber.Combine(state.Initial.Value, spacing.BeforeEdge.Space, state.Initial.IsConditional).Minimum;

			Split split = null;
			LayoutState lineState = null;

			Exclusions exclusions = state.CollectExclusions(this);

			// segments is null on the first pass, so the loop body runs at least once. Each later
			// pass uses the height from the previous block alignment, and the loop ends when the
			// segment extents no longer change.
			while(!(segmentList = ComputeSegments(state, startIndent, endIndent, intrusion, height, out hasFloats, exclusions)).Equals(segments)) {
				split = null;
				BlockIterator iterator = resumeCursor.Clone(null) as BlockIterator;

				isLastLine = false;

				// Each segment gets a fresh layout state, with the float chain sized to the
				// segment's main extent and zeroed space specifiers.
				foreach(SegmentList.Segment segment in segmentList.Items) {
					split = null;
					lineState = state.Clone();
					lineState.HasOverflow = !hasFloats;
					lineState.IsSplitting = hasFloats;
					int treatment = parentArea.Element[XslFoSchema.WhiteSpaceTreatmentAttribute].Type;

					// Whitespace treatment values 4 and 5 make the initial and current specifiers
					// conditional; values 3 and 5 make the final one conditional.
					lineState.Initial = lineState.Working = new SpaceSpecifier(0D, (treatment == 4 || treatment == 5), FuzzyNumber.None);
					lineState.Final = new SpaceSpecifier(0D, (treatment == 3 || treatment == 5), FuzzyNumber.None);
					lineState.Current = new SpaceSpecifier(0D, (treatment == 4 || treatment == 5), FuzzyNumber.None);

					lineState.Leading = segment.Extent.Clone();
					lineState.Breaker = iterator.Breaker;
					lineState.Trailing = segment.Extent.Clone();
					lineState.Floats = new BreakChain.SingleWidthChain(segment.Extent.MainExtent);
					lineState.Run = new FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

					LayoutItem item = lineState.Floats.Last;
					if(item == null) {
						item = lineState.Floats.Add(lineState.Run, null, null);
					}
					FloatBounds bounds = lineState.Floats.Last.Constraint;

					// Keeps pulling children while the iterator's IsFinished reports true;
					// children that create no box are skipped.
					while(iterator.IsFinished()) {
						ContentCursor child = iterator.Next(lineState);

						UpdatePageNumbers(child.Element, lineState, lineState.Breaker);

						FormattingObject area = child.CreateBox(this, lineState) as FormattingObject;
						if(area != null) {
							item = lineState.Floats.Last;
							bounds = lineState.Floats.Last.Constraint;

							// The child formats in a cloned state, so a rejected result does not
							// disturb lineState.
							LayoutState childState = lineState.Clone();
							BreakFlag result = area.Format(childState, child);
							if(result.Enabled) {
								PlaceArea(segment, area, lineState, item, bounds);
							}
							// A Fixed result ends the line after this segment and selects the
							// last-line alignment.
							if((result.Type & FormatResultType.Fixed) != 0) {
								isLastLine = true;
							}
							if(result.IsClearing) {
								float weight;
								Split[] splits = lineState.Floats.FindSplits(out weight, false, null);
								// Only a single split is handled. The split chain is walked to
								// this line's own split, then the iterator resumes at the second
								// area, and children after the first area are cut back to the next
								// non-block child.
								if(splits != null && splits.Length == 1 && splits[0] != null) {
									Split current = split = splits[0];
									while(current.Owner != this) {
										current = current.Next();
									}
									AreaSplit areaSplit = current as AreaSplit;
									child = areaSplit.SecondArea.CreateCursor(lineState, iterator);
									iterator.SetChild(child, areaSplit.SecondArea.Element);
									int index = segment.Children.IndexOf(areaSplit.FirstArea) + 1;
									while(index < segment.Children.Count && !(segment.Children[index] as AlignmentContext).Behavior.IsBlock) {
										index++;
									}
									segment.Children.RemoveRange(index, segment.Children.Count - index);
								}
								// Conditional spaces are suppressed from the start of the segment,
								// moving forward until a child refuses to absorb space.
								space = new SpaceSpecifier(0D, (treatment == 4 || treatment == 5), FuzzyNumber.None);
								foreach(FormattingObject first in LayoutHelper.FilterNodes(segment.Children)) {
									first.ApplySpace(space, true);
									if(!first.Adjust(space.IsConditional, space.Value, true)) {
										break;
									}
									first.IsDirty = true;
									space.MergeLengths(new FuzzyNumber[] { first.Edges.Start.Space, first.Edges.End.Space });
								}
								// The same suppression runs from the end of the segment backwards,
								// using the trailing conditionality.
								space = new SpaceSpecifier(0D, (treatment == 3 || treatment == 5), FuzzyNumber.None);
								foreach(FormattingObject last in LayoutHelper.ReverseNodes(segment.Children)) {
									last.ApplySpace(space, false);
									if(!last.Adjust(space.IsConditional, space.Value, false)) {
										break;
									}
									last.IsDirty = true;
									space.MergeLengths(new FuzzyNumber[] { last.Edges.Start.Space, last.Edges.End.Space });
								}
								// A clearing result ends this segment; the remaining content
								// continues in the next segment or pass.
								break;
							}
						}
						else {
							iterator.Skip();
						}
					}

					if(isLastLine) {
						break;
					}
				}

				boxLayout.Arrange(state.Leading.Clone(), this);
				segments = segmentList;

				ApplyBlockAlignment(state, true, lineProperties.LineHeight);
				// Height for the next ComputeSegments call: the final cross extent plus the
				// minimum before and after spacing.
				height = boxLayout.FinalArea.CrossExtent + spacing.BeforeEdge.Space.Minimum + spacing.AfterEdge.Space.Minimum;

				(cursor as BlockIterator).Copy(iterator);

				// When the content runs out, this is the last line. Setting endIndent to the
				// last-line end indent can change the segments and force one more pass.
				if(isFinished = !iterator.IsFinished()) {
					isLastLine = true;
					if(Double.IsNaN(endIndent)) {
						endIndent = lineProperties.LastLineEndIndent;
					}
				}
			}
			{
				BlockIterator blockIterator = cursor as BlockIterator;

				// Count is the number of children across segments, so a line with only floats
				// still registers.
				if(segments.Count > 0 || hasFloats) {
					space = new SpaceSpecifier(state.Current);
					space.Add += space.Combine(Dalronia.Xml.FO.Borders.Spacing.None, BorderSpecification.None, spacing.BeforeEdge.Space, false);

					// Recomputed with the final cross start, because block alignment may have
					// moved the content area.
					offset = space.Add + space.ConsumeLength(-1D) + boxLayout.FinalArea.CrossStart;
					floatItem.MaximumLength = offset - boxLayout.FinalArea.CrossStart + state.Initial.Add - FuzzyNumber.Combine(state.Initial.Value, spacing.BeforeEdge.Space, state.Initial.IsConditional).Minimum;

					if(lineState != null) {
						// Copies the last segment's float items into the shared chain: the first
						// SplitOrder items when a split occurred, otherwise all of them.
						state.Floats.Items.AddRange(lineState.Floats.Items, 0, (split == null ? lineState.Floats.Items.Count : split.SplitOrder), true);
					}

					LayoutItem lineItem = state.Floats.Add(state.Run, this, null);
					lineItem.Constraint.Restore(ref afterBounds);

					// The resolved length ends at the content's cross end plus the minimum of the
					// final space combined with the after edge.
					lineItem.ResolvedLength = offset + boxLayout.FinalArea.CrossEnd + FuzzyNumber.Combine(state.Final.Value, spacing.AfterEdge.Space, state.Final.IsConditional).Minimum + state.Final.Add;

					// Enumerating segments yields the child areas of every segment.
					foreach(FormattingObject child in segments) {
						child.AddBreaks(state.Floats);
					}

					if(blockIterator.Stop(state)) {
						// The stop counters are reset before reporting Stopped.
						blockIterator.StopCount = blockIterator.StopHits = 0;

						return BreakFlag.Create(true, FormatResultType.Stopped);
					}

					if(isFinished) {
						return BreakFlag.Create(true, FormatResultType.Completed);
					}

					return BreakFlag.Create(true, FormatResultType.Continued);
				}
				else {
					if(state.Floats.Last.Destination == this) {
						state.Floats.Last.Destination = destination;
					}
					return BreakFlag.Create(false, FormatResultType.Continued);
				}
			}
		}

		/// <summary>
		/// Positions the children of one segment along its main axis. A LevelTable is built from
		/// the children's spaces and levels, a stretch ratio is found per level against the segment
		/// width, and offsets are assigned. Leftover space then goes to the leading side according
		/// to textAlign.
		/// </summary>
		protected virtual void LayoutSegment(SegmentList.Segment segment, int textAlign) {
			if(segment.Children != null) {
				LevelTable table = new LevelTable();
				int treatment = parentArea.Element[XslFoSchema.WhiteSpaceTreatmentAttribute].Type;
				bool suppress = (treatment == 5 || treatment == 4);
				FuzzyNumber pending = FuzzyNumber.None;
				foreach(AreaBase child in LayoutHelper.FilterNodes(segment.Children)) {
					// Dirty children give up their spaces, which fold into the pending space
					// carried to the next real child.
					if(child.IsDirty) {
						pending = FuzzyNumber.Combine(suppress, new FuzzyNumber[] { pending, child.Edges.Start.Space, child.Edges.End.Space });
					}
					else {
						table[0] += FuzzyNumber.Combine(pending, child.Edges.Start.Space, suppress);
						suppress = false;
						child.FillLevels(table);
						pending = child.Edges.End.Space;
					}
				}
				// The trailing space is dropped only when it is normal and treatment is 5 or 3.
				if(!(pending.IsNormal && (treatment == 5 || treatment == 3))) {
					table[0] += pending;
				}

				double total = 0;

				foreach(LengthSpec length in table.Values) {
					total += length.Minimum;
				}


				double available = segment.Extent.MainExtent;
				double position = 0;

				IList keys = table.GetKeyList();
				IList values = table.GetValueList();

				// Levels are processed from the highest key down. Level 0 is processed last, so
				// its pass sets the final offsets.
				for(int i = table.Count - 1 ; i > -1 ; i--) {
					int level = (int)keys[i];
					LengthSpec length = (LengthSpec)values[i];

					// Raises each level's minimum to the total of all levels and shifts its
					// optimum and maximum by the same amount. For example, a level with minimum 30
					// and a total of 50 gains 20 on all three.
					length.Maximum = length.Maximum + (total - length.Minimum);
					length.Optimum = length.Optimum + (total - length.Minimum);
					length.Minimum = total;

					double ratio = length.GetRatio(available);

					// Except for alignment code 4, level 0 and below may only shrink. The ratio is
					// capped at 0 and recorded as the segment's overhang.
					if(level <= 0 && textAlign != 4) {
						segment.Overhang = ratio = Math.Min(ratio, 0);
					}

					position = -segment.Extent.Start + boxLayout.OuterArea.Start;

					pending = FuzzyNumber.None;

					foreach(FormattingObject child in LayoutHelper.FilterNodes(segment.Children) ) {
						if(child.IsDirty) {
							pending = FuzzyNumber.Combine(false, new FuzzyNumber[] { pending, child.Edges.Start.Space, child.Edges.End.Space });
						}
						else {
							pending = FuzzyNumber.Combine(pending, child.Edges.Start.Space, false);

							if(level == 0) {
								double value = pending.ToDouble(ratio);
								available -= value - pending.Minimum;
								position += value;
							}
							else {
								position += pending.Minimum;
							}

							// The child's offset is the running position plus its content start
							// plus its Clear value.
							child.Offset = position + child.ContentArea.Start + child.Clear;
							available -= child.GetLevelHeight(ratio, table, level);
							position += child.ContentArea.MainExtent;
							pending = child.Edges.End.Space;
						}
					}
					if(level == 0) {
						available -= pending.DistanceFromMinimum(ratio);
						position += pending.ToDouble(ratio);
					}
					else {
						position += pending.Minimum;
					}
				}

				// Free space equals available minus total. For example, with available 100, total
				// 80 and code 2, the leading space is 10 and every child shifts right by 10.
				double free = available - total;

				switch(textAlign) {
					case 2:
					case 3:
						if(textAlign == 2) {
							free /= 2;
						}
						// Negative free space is clamped to 0, so an overfull segment is not
						// shifted backwards.
						free = Math.Max(0, free);
						segment.LeadingSpace = free;
						segment.TrailingSpace = segment.Extent.MainExtent - position - free;
						foreach(FormattingObject child in LayoutHelper.FilterNodes(segment.Children)) {
							child.Offset += free;
						}
						break;
					case 1:
					case 4:
						segment.LeadingSpace = 0;
						segment.TrailingSpace = segment.Extent.MainExtent - position;
						break;
				}
			}
		}

		/// <summary>
		/// Uses code 1 when the parent has no element. The last line reads text-align-last with
		/// text-align as fallback; other lines read text-align. Page parity is passed in as well.
		/// </summary>
		protected virtual void ApplyTextAlignment() {
			int textAlign = 1;

			if(parentArea.Element != null) {
				if(isLastLine) {
					textAlign = AlignmentParser2.MapAlignmentCodeFallback(
						parentArea.Element[XslFoSchema.TextAlignLastAttribute],
						parentArea.Element[XslFoSchema.TextAlign],
						context,
						lineProperties.Context.IsOddPage
					);
				}
				else {
					textAlign = AlignmentParser2.MapAlignmentCode(
						parentArea.Element[XslFoSchema.TextAlign],
						context,
						lineProperties.Context.IsOddPage
					);
				}
			}

			foreach(SegmentList.Segment segment in segments.Items) {
				LayoutSegment(segment, textAlign);
			}
		}

		/// <summary>
		/// Computes the line's before and after extents from the font's ascent and descent plus the
		/// aligned block children. It stores them as box edges, then distributes line-height
		/// leading according to the WhiteSpaceCollapse strategy value.
		/// </summary>
		protected virtual void ApplyBlockAlignment(LayoutState state, bool final, FuzzyNumber lineHeight) {
			IFont font = parentArea.Font;

			bool created;
			// A missing parent font is resolved through the resources and stored on the element's
			// Font2.
			if(font == null) {
				created = false;
				font = lineProperties.Context.Resources.GetFont(parentArea.Element.Font, 97, context.IsVertical, ref created);
				parentArea.Element.Font2 = font;
			}

			int adjustment = parentArea.Properties.Hyphenate;

			Alignment alignment = Alignment.CreateFromContext(this);

			baselineOffset = -alignment.Baseline[MetricKey.None];

			if(lineHeight == null) {
				lineHeight = lineProperties.LineHeight;
			}

			double score = 0;

			// Depth and altitude are the font's descent and ascent scaled by font size, each
			// shifted by the baseline offset.
			double depth = -parentArea.Properties.ResolveTextDepth(font.Metrics.GetDescent() * parentArea.FontSize) + baselineOffset;
			double altitude = parentArea.Properties.ResolveTextAltitude(font.Metrics.GetAscent() * parentArea.FontSize) - baselineOffset;

			double before = altitude;
			double after = depth;

			double maxBefore = double.NegativeInfinity;
			double maxAfter = double.NegativeInfinity;

			foreach(FormattingObject child in LayoutHelper.FilterNodes(segments)) {
				if(child.Behavior.IsBlock) {
					child.Align(alignment, ref before, ref after, ref maxBefore, ref maxAfter, ref score, lineHeight.Minimum, 0, adjustment);
				}
			}

			// Widens the extents to fit the tallest child. For example, with before 8, after 2 and
			// maxBefore 12, after becomes max(2, 12 − 8) = 4. Without maxBefore, before grows to
			// cover maxAfter − after.
			if(!Double.IsNegativeInfinity(maxBefore)) {
				after = Math.Max(after, Math.Max(maxBefore, maxAfter) - before);
			}
			else if(!Double.IsNegativeInfinity(maxAfter)) {
				before = Math.Max(before, maxAfter - after);
			}

			foreach(FormattingObject child in LayoutHelper.FilterNodes(segments)) {
				if(child.Behavior.IsBlock) {
					child.SetIndents(alignment.Baseline, before, after);
				}
			}

			int strategy = parentArea.Properties.WhiteSpaceCollapse;

			// Justify starts again from the font extents; its results become the box edges.
			before = altitude;
			after = depth;

			foreach(FormattingObject child in LayoutHelper.FilterNodes(segments)) {
				if(child.Behavior.IsBlock) {
					child.Justify(alignment.Baseline, ref before, ref after, strategy, adjustment, 0);
				}
			}

			boxLayout.BeforeEdge = before;
			boxLayout.AfterEdge = after;

			((LineHeightLength)lineProperties).usesParentFontSize = true;

			switch(strategy) {
				// Half of the leading, clamped at 0, goes on each side. For example, line height
				// 14 with extent 10 gives 2 before and 2 after.
				case 1: {
					double extent = before + after;
					spaceAfter = new SumLength(
						FuzzyNumber.Create(
							(Math.Max(lineHeight.Minimum - extent, 0) * 0.5D),
							(Math.Max(lineHeight.Peak - extent, 0) * 0.5D),
							(Math.Max(lineHeight.Maximum - extent, 0) * 0.5D),
							lineHeight.Level,
							lineHeight.IsNormal
						),
						FuzzyNumber.None
					);
					spaceBefore = spaceAfter;
					spacing.BeforeEdge = spacing.AfterEdge = Dimension.Create(spaceBefore);
					break;
				}
				case 2: {
					// Measures against the font extents only and does not clamp. For example, line
					// height 12 with extent 14 gives −1 on each side.
					double extent = depth + altitude;
					spaceBefore = new SumLength(
						FuzzyNumber.Create(
							((lineHeight.Minimum - extent) * 0.5D),
							((lineHeight.Peak - extent) * 0.5D),
							((lineHeight.Maximum - extent) * 0.5D),
							lineHeight.Level,
							lineHeight.IsNormal
						),
						FuzzyNumber.None
					);
					spaceAfter = spaceBefore;
					spacing.BeforeEdge = spacing.AfterEdge = Dimension.Create(spaceBefore);
					break;
				}
				// The shortfall is kept as stretchable extraSpace instead of spacing, and half of
				// any positive gap at the optimum height is added to each box edge.
				case 3: {
					double extent = before + after;
					extraSpace = FuzzyNumber.Create(
						Math.Max(lineHeight.Minimum - extent, 0),
						Math.Max(lineHeight.Peak - extent, 0),
						Math.Max(lineHeight.Maximum - extent, 0),
						lineHeight.Level,
						lineHeight.IsNormal
					);
					double half = (lineHeight.ToDouble(-1) - extent) * 0.5D;
					if(half > 0) {
						boxLayout.BeforeEdge += half;
						boxLayout.AfterEdge += half;
					}
					spaceBefore = spaceAfter = FuzzyNumber.None;
					spacing.BeforeEdge = spacing.AfterEdge = Dimension.None;
					break;
				}
				// Re-reads the line height and places all the leading after the line, with nothing
				// before it.
				case 4: {
					lineHeight = lineProperties.LineHeight;
					double extent = before + after;
					spaceBefore = FuzzyNumber.None;
					spaceAfter = new SumLength(
						FuzzyNumber.Create(
							Math.Max(lineHeight.Minimum - extent, 0),
							Math.Max(lineHeight.Peak - extent, 0),
							Math.Max(lineHeight.Maximum - extent, 0),
							lineHeight.Level,
							lineHeight.IsNormal
						),
						FuzzyNumber.None
					);
					spacing.BeforeEdge = Dimension.None;
					spacing.AfterEdge = Dimension.Create(spaceAfter);
					break;
				}
			}
		}

		/// <summary>
		/// Completes every child with a shared cloned state, even after one fails. Text alignment
		/// runs once done or final is true and the line is not yet arranged; block alignment also
		/// runs when final is true. arranged stays false until every child completes.
		/// </summary>
		public bool Complete(LayoutState state, bool final) {
			LayoutState childState = state.Clone();
			bool done = true;
			foreach(AlignmentContext child in segments) {
				if(!child.Complete(
					childState, final
				)) {
					done = false;
				}
			}
			if(done || final) {
				if(!arranged) {
					ApplyTextAlignment();
					if(final) {
						ApplyBlockAlignment(state, false, null);
					}
				}
			}
			return arranged = done;
		}

		/// <summary>
		/// Measures the width the content needs. All content is laid out into one segment spanning
		/// the span, in a locked state, and each child is placed when its own Width returns true.
		/// The largest gap across the float chain is then computed and the span is expanded to it.
		/// The cursor is skipped, and the method always returns false.
		/// </summary>
		public bool Width(LayoutState state, ContentCursor cursor, bool useLimits) {
			ExpandableSpan span = state.Leading as ExpandableSpan;
			BlockIterator iterator = cursor as BlockIterator;

			LayoutState lineState = new LayoutState(state.State);

			lineState.Leading = span.Clone();
			lineState.Trailing = span.Clone();

			int treatment = parentArea.Element[XslFoSchema.WhiteSpaceTreatmentAttribute].Type;

			lineState.Initial = lineState.Working = new SpaceSpecifier(0, (treatment == 4 || treatment == 5), FuzzyNumber.None);
			lineState.Final = new SpaceSpecifier(0, (treatment == 3 || treatment == 5), FuzzyNumber.None);
			lineState.Current = new SpaceSpecifier(0, (treatment == 4 || treatment == 5), FuzzyNumber.None);
			lineState.Breaker = iterator.Breaker;

			lineState.HasOverflow = true;
			lineState.IsSplitting = false;

			lineState.IsPending = false;

			BreakChain.SingleWidthChain chain = new BreakChain.SingleWidthChain(double.NaN);
			chain.Add(state.Run);
			lineState.Floats = chain;
			lineState.Run = state.Run;

			lineState.IsLocked = true;

			SegmentList.Segment segment = new SegmentList.Segment(new ArrayList(), span.Clone());

			while(iterator.IsFinished()) {
				ContentCursor child = iterator.Next(lineState);
				AlignmentContext area = child.CreateBox(this, lineState);

				if(area != null) {
					LayoutState childState = lineState.Clone();
					LayoutItem item = chain.Last;
					FloatBounds bounds = item.Constraint;
					if(area.Width(childState, child, useLimits)) {
						PlaceArea(segment, area, lineState, item, bounds);
					}
				}
				else {
					iterator.Skip();
				}
			}

			LayoutItem previous = null;
			double maxGap = 0;
			// A non-negative indent shortens the first item's maximum length. A negative indent
			// lengthens it and drops leading items while more than two remain and the second is
			// unbounded and ends before the new limit. The last item gains the last-line end
			// indent.
			if(chain.Count > 0) {
				double indent = lineProperties.TextIndent;
				if(indent >= 0) {
					chain[0].MaximumLength -= indent;
				}
				else {
					double limit = chain[0].MaximumLength - indent;
					while(chain.Count > 2 && (chain[1].ResolvedLength < limit && !chain[1].Constraint.IsBounded)) {
						chain.Children.RemoveAt(0);
					}
					chain[0].MaximumLength = limit;
				}
				chain.Last.ResolvedLength += lineProperties.LastLineEndIndent;
			}

			int count = chain.Count;
			if(useLimits) {
				for(int i = 0; i < count; i++) {
					LayoutItem current = chain[i];
					// Under useLimits, items count when their constraint minimum is at most
					// float.MaxValue; otherwise only bounded items count. The first and last items
					// are always counted.
					if(current.Constraint.Minimum <= float.MaxValue || i == count-1 || i == 0) {
						if(previous != null) {
							maxGap = Math.Max(maxGap, current.ResolvedLength - previous.MaximumLength);
						}
						previous = current;
					}
				}
			}
			else {
				for(int i = 0; i < count; i++) {
					LayoutItem current = chain[i];
					if(current.Constraint.IsBounded || i == count-1 || i == 0) {
						if(previous != null) {
							maxGap = Math.Max(maxGap, current.ResolvedLength - previous.MaximumLength);
						}
						previous = current;
					}
				}
			}

			// A small margin is added. For example, gaps of 40 and 55 give 55.002, and a span of
			// 50 is expanded by 5.002.
			maxGap += 0.002;

			if(span.MainExtent < maxGap) {
				span.Expand(maxGap - span.MainExtent);
			}
			cursor.Skip();
			return false;
		}

		/// <summary>
		/// The line is rendered at the origin moved along the end vector by its offset relative to
		/// the parent flow range's cross start, after any position offset of the owner element.
		/// </summary>
		public void Process(AreaRenderer renderer, Point2D origin) {
			if(ownerElement != null) {
				LayoutHelper.ApplyPositionOffset(ref origin, ownerElement, this);
			}

			Point2D position = origin + (offset - parentArea.FlowRange.CrossStart) * context.EndVector;
			renderer.Render(this, position);
		}

		/// <summary>
		/// Only a line with an owner element paints a background.
		/// </summary>
		public void PaintBackground(BackgroundPainter painter, Point2D origin) {
			if(ownerElement != null) {
				painter.PaintBackground(origin, boxLayout.BorderArea, ownerElement);
			}
		}

		/// <summary>
		/// Draws the owner border when lengths are set, then text decorations for each segment. The
		/// tracks span from the leading space to the main extent minus the trailing space, both
		/// shifted by boxLayout.Start − Extent.Start. The underline, overline and strike passes
		/// differ only in the font metric used: bottom, top or baseline.
		/// </summary>
		public void DrawCellBorder(BorderRenderer renderer, Point2D origin) {
			if(boxLayout.Lengths != BoxSpacing.None) {
				renderer.DrawCellBorder(origin, boxLayout.BorderArea, boxLayout.PaddedArea, boxLayout.Lengths);
			}

			double fontSize = lineProperties.Context.Config.Fonts.FontSize;
			if(segments != null) {
				foreach(SegmentList.Segment segment in segments.Items) {
					DecorationBuilder decorations = new DecorationBuilder(segment.Overhang, fontSize);

					decorations.SetupTracks(
							parentArea.Element,
							segment.LeadingSpace + boxLayout.Start - segment.Extent.Start,
							segment.Extent.MainExtent - segment.TrailingSpace - segment.Extent.Start + boxLayout.Start,
							baselineOffset,
							context.IsVertical
						);

					foreach(FormattingObject child in LayoutHelper.FilterNodes(segment.Children)) {
						if(child != null && child.Behavior.IsBlock) {
							child.ApplyDecorations(decorations, 0, 1, baselineOffset);
						}
					}

					decorations.EndElement(parentArea.Element);

					IList underlines = decorations.GetUnderlineRuns();
					if(underlines.Count > 0 && parentArea.Font != null) {
						ColorAttribute color = parentArea.Element[XslFoSchema.Color] as ColorAttribute;
						if(color != null) {
							renderer.Output.CurrentDocument.SetStrokeColor(color.Create(renderer.Output.CurrentDocument.Parent.Document.Resources));
						}
						// By default runs sit at the parent font's metric scaled by font size plus
						// the baseline offset. A run whose element has its own font uses that
						// font, its computed size and the run length. Line width is font size /
						// 20, so 12 gives 0.6.
						double basePosition = parentArea.Font.Metrics.GetBottom(context.IsVertical) * parentArea.FontSize + baselineOffset;
						foreach(Span run in underlines) {
							double position = basePosition;
							if(run.Element != null) {
								if(run.Element.Font2 != null) {
									position = run.Element.Font2.Metrics.GetBottom(context.IsVertical) * run.Element.ComputeFontSize(fontSize) + run.Length;
									renderer.Output.CurrentDocument.SetLineWidth((run.Element.ComputeFontSize(fontSize) / 20D));
								}
								else {
									renderer.Output.CurrentDocument.SetLineWidth((parentArea.FontSize / 20D));
								}
								ColorAttribute runColor = run.Element[XslFoSchema.Color] as ColorAttribute;
								if(runColor != null) {
									renderer.Output.CurrentDocument.SetStrokeColor(runColor.Create(renderer.Output.CurrentDocument.Parent.Document.Resources));
								}
							}
							// The run starts at run.Start − boxLayout.Start along the start
							// vector, moved against the end vector by the computed position.
							Point2D start = origin + context.StartVector * (run.Start - boxLayout.Start) - context.EndVector * position;
							Point2D end = start + context.StartVector * (run.End - run.Start);
							renderer.Output.CurrentDocument.MoveTo(start).LineTo(end).PaintPath(PageFlags.Left);
						}
					}
					IList overlines = decorations.GetOverlineRuns();
					if(overlines.Count > 0 && parentArea.Font != null) {
						ColorAttribute color = parentArea.Element[XslFoSchema.Color] as ColorAttribute;
						if(color != null) {
							renderer.Output.CurrentDocument.SetStrokeColor(color.Create(renderer.Output.CurrentDocument.Parent.Document.Resources));
						}
						double basePosition = parentArea.Font.Metrics.GetTop(context.IsVertical) * parentArea.FontSize + baselineOffset;
						foreach(Span run in overlines) {
							double position = basePosition;
							if(run.Element != null) {
								if(run.Element.Font2 != null) {
									position = run.Element.Font2.Metrics.GetTop(context.IsVertical) * run.Element.ComputeFontSize(fontSize) + run.Length;
									renderer.Output.CurrentDocument.SetLineWidth((run.Element.ComputeFontSize(fontSize) / 20D));
								}
								else {
									renderer.Output.CurrentDocument.SetLineWidth((parentArea.FontSize / 20D));
								}
								ColorAttribute runColor = run.Element[XslFoSchema.Color] as ColorAttribute;
								if(runColor != null) {
									renderer.Output.CurrentDocument.SetStrokeColor(runColor.Create(renderer.Output.CurrentDocument.Parent.Document.Resources));
								}
							}
							Point2D start = origin + context.StartVector * (run.Start - boxLayout.Start) - context.EndVector * position;
							Point2D end = start + context.StartVector * (run.End - run.Start);
							renderer.Output.CurrentDocument.MoveTo(start).LineTo(end).PaintPath(PageFlags.Left);
						}
					}
					IList strikes = decorations.GetStrikeRuns();
					if(strikes.Count > 0 && parentArea.Font != null) {
						ColorAttribute color = parentArea.Element[XslFoSchema.Color] as ColorAttribute;
						if(color != null) {
							renderer.Output.CurrentDocument.SetStrokeColor(color.Create(renderer.Output.CurrentDocument.Parent.Document.Resources));
						}
						double basePosition = parentArea.Font.Metrics.GetBaseline(context.IsVertical) * parentArea.FontSize + baselineOffset;
						foreach(Span run in strikes) {
							double position = basePosition;
							if(run.Element != null) {
								if(run.Element.Font2 != null) {
									position = run.Element.Font2.Metrics.GetBaseline(context.IsVertical) * run.Element.ComputeFontSize(fontSize) + run.Length;
									renderer.Output.CurrentDocument.SetLineWidth((run.Element.ComputeFontSize(fontSize) / 20D));
								}
								else {
									renderer.Output.CurrentDocument.SetLineWidth((parentArea.FontSize / 20D));
								}
								ColorAttribute runColor = run.Element[XslFoSchema.Color] as ColorAttribute;
								if(runColor != null) {
									renderer.Output.CurrentDocument.SetStrokeColor(runColor.Create(renderer.Output.CurrentDocument.Parent.Document.Resources));
								}
							}
							Point2D start = origin + context.StartVector * (run.Start - boxLayout.Start) - context.EndVector * position;
							Point2D end = start + context.StartVector * (run.End - run.Start);
							renderer.Output.CurrentDocument.MoveTo(start).LineTo(end).PaintPath(PageFlags.Left);
						}
					}
				}
			}
		}

		/// <summary>
		/// Enumerating this yields the child areas of all segments, while ChildCount reports 0.
		/// </summary>
		public ICollection Children { get { return segments; } }

		public virtual double FontSize { get { return parentArea.FontSize; } }

		public virtual IFont Font { get { return parentArea.Font; } }

		public int ChildCount { get { return 0; } }

		public Offset RelativeOffset { get { return null; } }

		/// <summary>
		/// Moves the cross range by the line's offset relative to the parent. For example, offset
		/// 30 and parent cross start 10 give a shift of 20: CrossStart +20 and CrossEnd −20.
		/// ToInner applies the opposite shift.
		/// </summary>
		public FlowBox ToOuter(FlowBox bounds) {
			double shift = offset - parentArea.FlowRange.CrossStart;

			bounds = bounds.Clone();
			bounds.CrossStart += shift;
			bounds.CrossEnd -= shift;

			return bounds;
		}

		public FlowBox ToInner(FlowBox bounds) {
			double shift = offset - parentArea.FlowRange.CrossStart;

			bounds = bounds.Clone();
			bounds.CrossStart -= shift;
			bounds.CrossEnd += shift;

			return bounds;
		}
	}
}
