/*
 * FlowContainer lays out a block-level container area. The public constructor builds the borders
 * and placement and an empty child list. Width computes the inline extent that the children get
 * and passes it down to them. Begin places the block in the flow: it works out the before-space
 * offset, clearance, indents and the space specifiers stored in the layout state, and it must run
 * before ClipRange gives the laid-out bounds. Split moves the children from a given child onward
 * into a new container, which carries copies of this one's placement, borders and offsets. Three
 * flags (isLayoutPending, isRetained and needsBreak) are exposed through CanBreak, CanStretch and
 * IsDirty respectively.
 */
using FormatResult = Dalronia.Xml.FO.Flow.Iterators.BreakFlag;
using ISplittableArea = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;

using Dalronia.Core;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;

using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Core.PageMasters;

namespace Dalronia.Xml.FO.IndexRanges {
    using AreaKind = Dalronia.Xml.PropertyName;
	
	/// <summary>
	/// Each instance owns its placement (offsets), its borders and its child list. Split hands
	/// cloned copies of these to the new container.
	/// </summary>
	internal class FlowContainer : ContainerAreaBase {
		
		protected bool isLayoutPending;
		
		/// <summary>
		/// This flag is read and written through CanStretch. Split moves it to the copy and clears
		/// it here.
		/// </summary>
		protected bool isRetained;
		
		/// <summary>
		/// Before Begin runs, this is the placeholder box built in the constructor, whose cross end
		/// and end are NaN. After Begin, it holds the bounds that Begin computed.
		/// </summary>
		protected FlowBox currentArea;

        /// <summary>
        /// This holds the block-direction offset computed in Begin. It is read and written through
        /// Offset and copied by Split.
        /// </summary>
        protected double blockOffset;

        protected bool needsBreak;
		
		/// <summary>
		/// This constructor sets only the sides and the writing mode. Borders, placement and
		/// children are left for the caller to fill in, which is what Split does after calling
		/// Clone.
		/// </summary>
		protected
		FlowContainer(FoElement element,
			FoDocumentRenderer renderer, IArea parentArea) : base(parentArea, element, renderer) {
			startSide = Dalronia.Core.SideKind.Backward;
			endSide = Dalronia.Core.SideKind.AfterEdge;
			
			// Without a parent, the writing mode defaults to RightUp; otherwise the parent's block
			// progression is used.
			writingMode = (parent == null ? Dalronia.Core.Orientation.RightUp : parent.BlockProgression);
		}

        public
		FlowContainer(IArea parentArea,
			Dalronia.Xml.FO.Formatting.Elements.FoElement element,
			Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer) : base(parentArea, element, renderer) {
			startSide = Dalronia.Core.SideKind.Backward;
			endSide = Dalronia.Core.SideKind.AfterEdge;
			
			writingMode = (parent == null ? Dalronia.Core.Orientation.RightUp : parent.BlockProgression);

            isRetained = false;

			borders = new Dalronia.Xml.FO.Borders.BoxEdges(this, element);

			// The start and end lengths come from the before and after edge spaces, matching the
			// start and end sides set above.
			startLength = borders.BeforeEdge.Space;
			endLength = borders.AfterEdge.Space;

            // Borders must be set before this call, because CreatePlacement hands the element to
            // Placement.Create.
            CreatePlacement();

            needsBreak = false;
            
            children = new System.Collections.ArrayList();

            // The cross end and end are NaN until Begin replaces this box with real bounds.
            currentArea = FlowBox.Create(writingMode, 0, Double.NaN, 0, Double.NaN);
		}

        
        /// <summary>
        /// Derived containers can override this to build a different placement. It is called from
        /// the public constructor.
        /// </summary>
        protected virtual void CreatePlacement() {
            offsets = Placement.Create(this, element);
		}

		
		public override AreaKind Display {
			get {
				return AreaClasses.Block;
			}
		}

        public override bool CanBreak {
            get {
                return isLayoutPending;
            }
            set {
                isLayoutPending = value;
            }
        }

        public override bool CanStretch {
            get {
                return isRetained;
            }
            set {
                isRetained = value;
            }
        }

        /// <summary>
        /// An empty block that is the only child of a relative parent adds a fixed LengthSpec to
        /// level -1 instead of the levels its base would add.
        /// </summary>
        public override void FillLevels(LevelTable table) {
            if (element != null && element.Name == XslFoSchema.BlockElement
            	&& parent.IsRelative == true && parent.Children.Count == 1
            	&& (children == null || children.Count == 0)) {
                table[-1] += new Dalronia.Xml.FO.Borders.LengthSpec(0, 1000, 1000);
            } else {
                base.FillLevels(table);
            }
        }
        
        /// <summary>
        /// For the same single empty block, this converts that LengthSpec against the available
        /// size and pushes the placement's AfterEdge out by the result.
        /// </summary>
        public override double GetLevelHeight(double available, LevelTable table, int level) {
            if (level == -1 && element != null && element.Name == XslFoSchema.BlockElement
            	&& parent.IsRelative == true && parent.Children.Count == 1) {
				if (children == null || children.Count == 0) {
				
					double extra = new Dalronia.Xml.FO.Borders.LengthSpec(0, 1000, 1000).ToDouble(available);
					
					offsets.AfterEdge += extra;
					return extra;
				}
            }
			
			return base.GetLevelHeight(available, table, level);
        }

        
        public override bool Width(LayoutState state, ContentCursor cursor, bool force) {
        	
			Dalronia.Xml.FO.Borders.ExpandableSpan trailing = (state.Trailing as Dalronia.Xml.FO.Borders.ExpandableSpan);
			Dalronia.Xml.FO.Borders.ExpandableSpan span = (state.Leading as Dalronia.Xml.FO.Borders.ExpandableSpan);
			
            // The span is built from the leading and trailing spans in the state, together with
            // the start and end borders.
            span = new Dalronia.Xml.FO.Borders.ExpandableSpan(span, trailing, borders.Start, borders.End);

            // The first Arrange fixes the spacing and lengths against the full span, before they
            // are subtracted from it.
            offsets.Arrange(span, this);

            // The start edge is reduced by the start spacing width plus the start length, and the
            // end edge is reduced in the same way.
            span.Start -= offsets.Spacing.Start.Width + offsets.Lengths.Start.Length;
            span.End -= offsets.Spacing.End.Width + offsets.Lengths.End.Length;

            // A negative extent is expanded by its own size. For example, an extent of -4 is
            // expanded by 4.
            if (span.MainExtent < 0) {
                span.Expand(-span.MainExtent);
            }

		   // A clone is arranged here, so the placement holds a box separate from the span that
		   // the children then receive as their leading span.
		   offsets.Arrange(span.Clone(), this);
			
			LayoutState childState = (LayoutState) state.Clone();
			childState.Leading = span;
			
			// A floating block confines its children to its own span on both sides. Otherwise the
			// children keep the outer trailing span.
			if (IsFloating) {
				childState.Trailing = span;
			} else {
				childState.Trailing = trailing;
			}

            // Each item taken from the cursor creates a child box, which is given the child state.
            // An item that creates no box is skipped.
            if (cursor.IsFinished()) {
                while (cursor.IsFinished()) {
					ContentCursor item = cursor.Next(state);
					IArea child = item.CreateBox(this, state);
					if (child != null) {
						child.Width(childState, item, force);
					} else {
						cursor.Skip();
					}
				}
            } else {
                cursor.Skip();
            }
			// This always returns false.
			return false;
		}
		
		
		public override FlowBox ClipRange {
            get {
                return currentArea;
            }
		}

		/// <summary>
		/// Before the real bounds are known, the placement is arranged on a zero box so that the
		/// resolved lengths and spacing can be read.
		/// </summary>
		protected override FormatResult Begin(LayoutState state) {

			FlowBox initial = FlowBox.Create(writingMode, 0, 0, 0, 0);
			offsets.Arrange(initial, this);
			

			BoxSpacing lengths = offsets.ResolvedLengths;
			SideSet spacing = offsets.ResolvedSpacing;


			FlowBox bounds = (state.Leading.Clone());
			FuzzyNumber space = borders.BeforeEdge.Space;
			SpaceSpecifier specifier = new SpaceSpecifier(state.Current);

			BorderSpecification before = lengths.Before;
			
			Spacing beforeSpacing = spacing.BlockBefore;

			// Combine receives the before spacing and the before border by reference. The adjusted
			// values it leaves in them are written back below, so later Combine calls see them.
			blockOffset = (state.Current.Add + specifier.Combine(ref beforeSpacing, ref before, space, !isLayoutPending));
			lengths.Before = before;
			spacing.BlockBefore = beforeSpacing;

			// A non-empty before border or spacing, or an existing pending state, keeps the state
			// pending and consumes the pending length into the offset. Otherwise the pending flag
			// is cleared.
			if (!BorderSpecification.IsEmpty(before) || !Spacing.IsZeroWidth(beforeSpacing) || state.IsPending == true) {
				state.IsPending = true;
				
				blockOffset += specifier.ConsumeLength(-1);
			} else {
				state.IsPending = false;
			}
			
			double startOffset = blockOffset;
			double clearance = 0d;
			
			int displace = element[XslFoSchema.IntrusionDisplaceAttribute].Type;
			int clear = Dalronia.Xml.FO.Attributes.SideAttribute.ResolveKind(element[XslFoSchema.Clear], writingMode, state.State.IsOddPage);
			
			LineArea.SegmentList segments = LayoutHelper.ResolveBreakPosition(this, state, blockOffset, state.Leading, clear);
			
			// The stored clearValue is re-applied on top of the offset reached before the break
			// position was resolved.
			blockOffset = startOffset + clearValue;

			// For these displace codes, the block moves down one minimum line height at a time
			// until the break position yields at least one segment. It then narrows the leading
			// edges to the outermost segments.
			if ((displace == 5) || (((IsFloating || IsRelative) && (displace == 1)))) {
				while (segments.Items.Count == 0) {
					clearance += tracker.LineHeight.Minimum;
					blockOffset = startOffset + clearance;

					segments = LayoutHelper.ResolveBreakPosition(this, state, blockOffset + specifier.Value.Minimum, state.Leading, clear);
				}
				clearValue += clearance;
				blockOffset = startOffset + clearValue;
				
				// Math.Min is used, so the leading start and end can only move inward or stay
				// where they are.
				state.Leading.Start = Math.Min(state.Leading.Start, segments[0].Extent.Start);
				state.Leading.End = Math.Min(state.Leading.End, segments[segments.Items.Count - 1].Extent.End);
			}
			
			// The leading box's cross start is reset to 0, and the specifier, with its Add
			// cleared, becomes the state's current specifier for the children.
			state.Leading.CrossStart = 0d;
			
			specifier.Add = 0d;
			state.Current = specifier;
			
				// Initial and Working are replaced with new specifiers whose Add is raised by
				// blockOffset minus their combined before space. Working always passes true for
				// the last flag, while Initial passes true only when no layout is pending.
				state.Initial = new SpaceSpecifier(state.Initial);
				state.Initial.Add += blockOffset - state.Initial.Combine(spacing.BlockBefore, lengths.Before, space, !isLayoutPending);
			
					state.Working = new SpaceSpecifier(state.Working);
					state.Working.Add += blockOffset - state.Working.Combine(spacing.BlockBefore, lengths.Before, space, true);
			
			// The last float's maximum length becomes the initial Add less the initial specifier's
			// minimum value.
			state.Floats.Last.MaximumLength = state.Initial.Add - state.Initial.Value.Minimum;
			
			// The last float is bound to this container only if no destination has been set yet.
			if (state.Floats.Last.Destination == null) {
				state.Floats.Last.Destination = this;
			}
			


			LayoutHelper.AddStartChildren(state, this);


			if (state.Floats.Last.Constraint.Flags >= Dalronia.Core.FloatBounds.StateTwo) { // a forced break (column, page, even or odd page) was set before this block
				state.Floats.Last.MaximumLength += state.Current.ConsumeLength(-1);
			}

			// starting to TAKE CARE of start_indent and end_indent
			Dalronia.Xml.FO.Borders.Dimension.DimensionType startType = borders.Start.Type;
			// An indent start places the leading edge at the trailing start minus the border
			// length, and puts the content bounds inside the spacing and lengths. Other types
			// subtract the minimum start space from both edges.
			if (startType == Dalronia.Xml.FO.Borders.Dimension.DimensionType.Indent) {
				state.Leading.Start = (state.Trailing.Start - borders.Start.Length);
				bounds.Start = (state.Leading.Start + spacing.Start.Width + lengths.Start.Length);
			} else {
				space = borders.Start.Space;
				bounds.Start -= space.Minimum;
				state.Leading.Start -= (space.Minimum + spacing.Start.Width + lengths.Start.Length);
			}

			Dalronia.Xml.FO.Borders.Dimension.DimensionType endType = borders.End.Type;
			if (endType == Dalronia.Xml.FO.Borders.Dimension.DimensionType.Indent) {
				state.Leading.End = (state.Trailing.End - borders.End.Length);
				bounds.End = (state.Leading.End + spacing.End.Width + lengths.End.Length);
		} else {
			space = borders.End.Space;
				
			bounds.End -= space.Minimum;
			state.Leading.End -= (space.Minimum + spacing.End.Width + lengths.End.Length);
		}
			
			// Final is a new specifier whose Add gains blockOffset plus the combined after
			// spacing, after border and after space.
			state.Final = new SpaceSpecifier(state.Final);
			state.Final.Add += blockOffset + state.Final.Combine(spacing.BlockAfter, lengths.After, borders.AfterEdge.Space, true);

			currentArea = bounds;
			
			// A floating block re-expresses its leading span with a negated child count and uses a
			// copy of it as its trailing span.
			if (IsFloating == true) {
				state.Leading = state.Leading.Clone(writingMode, -ChildCount);
				state.Trailing = state.Leading.Clone();
			}
            
            // The last arrange covers the leading span, starting at minus clearValue on the cross
            // axis with an open (NaN) cross end.
            FlowBox arranged = state.Leading.Clone();
            arranged.CrossStart = -clearValue;
            arranged.CrossEnd = Double.NaN;
            offsets.Arrange(arranged, this);
			
			return null;
		}

		public override bool IsDirty {
			get {
				return needsBreak;
			}
			set {
				needsBreak = value;
			}
		}
		
		public override double Offset {
            get {
                return blockOffset;
            }
            set {
                blockOffset = value;
            }
        }

        /// <summary>
        /// This uses the protected constructor, so the copy has no borders, placement or children
        /// until Split sets them.
        /// </summary>
        protected virtual FlowContainer Clone() {
            return new FlowContainer(element, tracker.Context, parent);
        }

        /// <summary>
        /// Split moves every child from next onward into a new container. For example, with
        /// children [a, b, c], previous b and a new child n, the list first becomes [a, b, n, c];
        /// the copy then receives [n, c] and this container keeps [a, b].
        /// </summary>
        public override ISplittableArea Split(IArea previous, IArea next, int index) {
            
            FlowContainer copy = Clone();
			copy.currentArea = currentArea.Clone(writingMode);

            copy.needsBreak = needsBreak;
            // The copy starts with no pending layout, and the retained flag is moved to the copy
            // rather than kept on both containers.
            copy.isLayoutPending = false;
            copy.isRetained = isRetained;
            isRetained = false;

            copy.blockOffset = blockOffset;

            copy.offsets = offsets.Clone();

            copy.borders = borders.Clone();

            copy.children = new ArrayList();
            copy.startLength = startLength;
            copy.endLength = endLength;

            // next is inserted only when it is not already a child. If previous is not found
            // either, IndexOf gives -1 and next is inserted at index 0.
            if (children.IndexOf(next) == -1) {
                children.Insert(children.IndexOf(previous)+1, next);
            }

            IArea child;
            
            // Each moved child is re-parented to the copy, in its original order.
            for (int i = children.IndexOf(next); i < children.Count; i++) {
                child = (children[i] as IArea);
                child.Parent = copy;
                copy.children.Add(child);
            }
            // The moved range is removed from this container only after the copy holds it, so no
            // child is lost in between.
            children.RemoveRange(children.IndexOf(next), children.Count - children.IndexOf(next));
            
            return copy;
        }
	}
}
