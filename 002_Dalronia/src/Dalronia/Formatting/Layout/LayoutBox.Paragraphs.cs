/*
 * Drives a box through layout and painting. Layout keeps a ParagraphState in CachedData, opens a
 * Solver for the box and adds Cell-kind child boxes, leaving the last child open. FlushPending
 * then calls ApplyAlignment, which closes that child and the box, settles the solver and hands out
 * leftover extent before the children are processed. SplitContent and MarkOverflowPoints share
 * KeepOptions in the same CachedData slot: the first records an anchor point and arranges inline
 * children, the second enables or disables the solver points recorded after that anchor.
 * ArrangeAligned makes each aligned item its ancestor's PendingStage, so ApplyAlignmentOffset
 * applies that item's shift when the next aligned item arrives. RenderDecorations paints fill
 * cells or lines for tab-kind boxes, and LayoutTable builds a grid of border corner points for a
 * table's visible rows before painting borders and cells.
 */
namespace Dalronia.Formatting.Layout
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using CellOffset = Dalronia.Vector;
	using Measure = Dalronia.SideHelper;
	using ArrangeContext = Dalronia.Formatting.ContextState;
    using System;
    using System.Collections.Generic;
    using Dalronia.Formatting.Contents;
    using Dalronia.Formatting.Contents.Positions;
    using Dalronia.Text;
    using NodeKind = Dalronia.Formatting.Layout.ContentKind;
    using CellSection = Dalronia.Formatting.Contents.ContentLayout;
    using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
    using PositionInfo = Dalronia.Formatting.Contents.Positions.Fo.PositionInfo;

	using WidthMode = Dalronia.Formatting.FormatOption;
    internal partial class LayoutBox : FormatNode.AreaBase
    {
        #region Properties

        /// <summary>
        /// Stored in the box's data table under DataKeys.ItemNumber; null means no number has been
        /// assigned.
        /// </summary>
        public System.Nullable<Dalronia.Publisher.PageNumber> ItemNumber
        {
            get
            {
                return this.GetNullableData<Dalronia.Publisher.PageNumber>(DataKeys.ItemNumber);
            }
            set
            {
                this.SetNullableData<Dalronia.Publisher.PageNumber>(DataKeys.ItemNumber, value);
            }
        }

        /// <summary>
        /// True when the item number is even, for example 4. Requires ItemNumber to be set, since
        /// reading Value of an empty nullable throws InvalidOperationException.
        /// </summary>
        public bool CanWrap
        {
            get
            {
                return (this.ItemNumber.Value.Value % 2 == 0);
            }
        }

        /// <summary>
        /// True when the item number leaves remainder 1 when divided by 2, for example 7. It has
        /// the same precondition as CanWrap.
        /// </summary>
        public bool CanBreak
        {
            get
            {
                return (this.ItemNumber.Value.Value % 2 == 1);
            }
        }

        /// <summary>
        /// Lazily puts a ParagraphState into CachedData and returns it. CachedData is one slot that
        /// Wrap also uses for KeepOptions, so if the slot already holds another type, the cast
        /// throws InvalidCastException.
        /// </summary>
        internal ParagraphState RenderContextOwner
        {
            get
            {
                if (this.CachedData == null)
                {
                    this.CachedData = new ParagraphState();
                }
                return (ParagraphState)this.CachedData;
            }
        }

        /// <summary>
        /// Views the children collection as table state; LayoutTable reads header, footer and
        /// visible body rows from it. The cast throws unless the children field holds a
        /// TableLayoutState.
        /// </summary>
        [Dalronia.CodeMarkers.Tracked]
        protected TableLayoutState Cells
        {
            get
            {
                return (TableLayoutState)this.children;
            }
        }

        #endregion Properties
        #region Layout

        /// <summary>
        /// Can be called repeatedly: the first call creates the ParagraphState and its context, and
        /// later calls reuse them. Each pass adds Cell-kind children until the range is used up, a
        /// Break flag comes back or the state is open. The last child stays open in the solver, and
        /// FlushPending closes it, so FlushPending must run after the final Layout call.
        /// </summary>
        protected internal virtual void Layout([Dalronia.CodeMarkers.Tracked] ContentSource source, [Dalronia.CodeMarkers.Tracked] PositionInfo start, [Dalronia.CodeMarkers.Untracked] PositionInfo end)
        {
            ParagraphState state = (ParagraphState)this.CachedData;
            if (state == null)
            {
                this.CachedData = state = new ParagraphState();
            }
            // The context is built once per state, so repeated calls continue with the same solver
            // rather than starting a new one.
            if (state.Context == null)
            {
                state.Context = new ArrangeContext();
                // previousElement and Reference share one clone, while currentElement gets its
                // own, so moving currentElement does not disturb the reference point.
                state.Context.previousElement = state.Context.Reference = this.Offsets.content.Clone();
                state.Context.currentElement = this.Offsets.content.Clone();
                state.Context.mode = WidthMode.Format;
                // The solver is sized to the content extent along the After edge and is locked
                // when the container reports CanBreak.
                state.Context.document = new Solver(this.Offsets.content.GetExtent(this.Edges.After), false)
                                        {
                                            Locked = this.Container.CanBreak
                                        };
                // Opening this box in the solver here is matched by the End(this) call in
                // ApplyAlignment.
                state.Context.document.Begin(this, this.Edges.After);
                state.Padding = source;
            }
            // A deferred start that is not yet at its end skips layout for this call; the else
            // branch marks the state dirty and clears Deferred, so the next call does lay out.
            if (start.AtEnd || !start.Deferred)
            {
                ArrangeResult result;
                do
                {
                    // Closes the child created by the previous iteration: its columns are
                    // balanced, the current stage grows by the extra column width, and the solver
                    // stage is ended before a new child replaces it.
                    if (state.Layout != null)
                    {
                        state.Layout.BalanceColumns(state.Context);
                        state.Context.document.currentStage.Bounds.Extend(state.Layout.ExtraColumnData.Width, false);
                        state.Context.document.End(state.Layout);
                        state.Layout = null;
                    }
                    // A new Cell-kind box is created for the element at start. CreateLayoutInfo is
                    // expected to advance start; that advance is what lets the loop condition
                    // reach end.
                    state.Layout = this.Options.LayoutBox(start.Element, this, state.Context, start, NodeKind.Cell);
                    this.Children.Add(state.Layout);
                    result = state.Layout.CreateLayoutInfo(start, end);
                    // The new child is opened in the solver and stays open after the loop ends.
                    state.Context.document.Begin(state.Layout, this.Edges.After);
                }
                while (!state.IsOpen && (result & ArrangeResult.Break) == 0 && start.IsBefore(end));
                // Retry leaves IsOpen unchanged and only marks the state dirty, so the caller can
                // lay the box out again from where start now stands.
                if ((result & ArrangeResult.Retry) != 0)
                {
                    state.IsDirty = true;
                    return;
                }
                // Overflow marks the state open, so later calls make only the first iteration of
                // the do-while.
                if ((result & ArrangeResult.Overflow) != 0)
                {
                    state.IsOpen = true;
                    return;
                }
                // Reaching the end of the source without overflow also opens the state.
                if (start.AtEnd)
                {
                    state.IsOpen = true;
                }
            }
            else
            {
                state.IsDirty = true;
                start.Deferred = false;
            }
        }

        /// <summary>
        /// Does nothing until Layout has created a child. Otherwise it closes the pending child and
        /// the box in the solver through ApplyAlignment. It then processes every child from this
        /// box's origin, using a direction created from 0 and the box's edge mode.
        /// </summary>
        private void FlushPending()
        {
            ParagraphState state = this.RenderContextOwner;
            if (state.Layout != null)
            {
                this.ApplyAlignment(state);
                foreach (LayoutBox child in this.children)
                {
                    child.Process(this.Origin, Direction.Create(0, this.Edges.Mode));
                }
            }
        }

        /// <summary>
        /// Must be called while state.Layout is still open. It ends that child and then this box,
        /// matching the Begin calls made in Layout, and then settles the solver at 0 on both
        /// branches.
        /// </summary>
        public void ApplyAlignment(ParagraphState state)
        {
            state.Context.document.currentStage.Bounds.Extend(state.Layout.ExtraColumnData.Width, false);
            state.Context.document.End(state.Layout);
            state.Context.document.End(this);
            int displayAlign;
            // A resolved state skips display alignment by forcing the value to 0.
            if (state.IsResolved)
            {
                displayAlign = 0;
            }
            else
            {
                displayAlign = this.GetDisplayAlign();
            }
            if (displayAlign == 1 || displayAlign == 2)
            {
                // The remaining extent is the content extent along After minus the length of the
                // solver's root stage bounds. Example: an extent of 100 and a laid-out length of
                // 60 give 40; value 1 halves it to 20, and value 2 keeps 40.
                double alignRest = this.Offsets.content.GetExtent(this.Edges.After) - state.Context.document.RootStage.Bounds[true, true].GetLength(0);
                switch (displayAlign)
                {
                    case 1:
                        alignRest /= 2;
                        break;
                    case 2:
                        break;
                    // Cannot be reached, because the outer test admits only 1 and 2.
                    default:
                        alignRest = 0;
                        break;
                }
                // Settle runs before the remainder is added to the children's spacing.
                state.Context.document.Settle(0);
                if (alignRest != 0)
                {
                    // Only children whose style accepts children receive the remainder as extra
                    // spacing; the other children keep their spacing.
                    foreach (LayoutBox subStage in this.children)
                    {
                        if (subStage.Style.AcceptsChildren)
                        {
                            subStage.ExtraSpacing += alignRest;
                        }
                    }
                }
            }
            else
            {
                state.Context.document.Settle(0);
            }
        }

        #endregion Layout
        #region Wrapping

        /// <summary>
        /// Keep settings for Block2 boxes, created lazily in CachedData through CreateWrapState;
        /// any other kind throws InvalidOperationException. It shares the CachedData slot with
        /// RenderContextOwner, so a Block2 box cannot also hold a ParagraphState there.
        /// </summary>
        public KeepOptions Wrap
        {
            get
            {
                if (Style.Kind != NodeKind.Block2)
                {
                    throw new InvalidOperationException();
                }
                return (KeepOptions)(CachedData ?? (CachedData = CreateWrapState()));
            }
        }

        /// <summary>
        /// Overridable factory, so derived boxes can supply their own KeepOptions. Wrap stores the
        /// result and reuses it while CachedData is set.
        /// </summary>
        protected virtual KeepOptions CreateWrapState()
        {
            return new KeepOptions();
        }

        /// <summary>
        /// Arranges the content between start and end as inline child boxes, one per iteration, and
        /// counts overflows against the keep settings. Anchor records the index of the last solver
        /// point before this paragraph, or -1 when there is none; MarkOverflowPoints later counts
        /// the paragraph's points from that anchor.
        /// </summary>
        public virtual ArrangeResult SplitContent([Dalronia.CodeMarkers.Tracked] ArrangeContext context, [Dalronia.CodeMarkers.Tracked] LineContentPosition start, [Dalronia.CodeMarkers.Untracked] LineContentPosition end)
        {
            KeepOptions keep = this.Wrap;
            keep.Anchor = context.document.Points.Count - 1;
            // The line is kept both on the context and in the box's data table under
            // DataKeys.TextLine.
            context.text = start.Line;
            this.SetData<TextLine>(DataKeys.TextLine, start.Line);
            {
                var rowCount = 0;
                if (start.IsBefore(end))
                {
                    do
                    {
                        // Each child is created with kind Inline at the current start. Its Arrange
                        // call is expected to move start forward; otherwise the do-while would not
                        // end.
                        var stage = this.Content2.Context.LayoutBox(null, this, context, start, NodeKind.Inline);
                        // The child arranges on a clone, so its changes stay local, except for
                        // offset, which is copied back below when it grew.
                        var childContext = context.Clone(false);
                        var result = stage.Arrange(childContext, (Dalronia.Formatting.Contents.Positions.Fo.ContentPosition)start, end);
                        // Keeps the largest offset reached by any child; for example, offsets 12
                        // then 9 leave 12.
                        if (context.offset < childContext.offset)
                        {
                            context.offset = childContext.offset;
                        }
                        // A child is added to this box only when it reports Handled and the
                        // context is in Render mode; otherwise it is dropped after arranging.
                        if ((result & ArrangeResult.Handled) != 0 && context.mode == WidthMode.Render)
                        {
                            this.Children.Add(stage);
                        }
                        if ((result & ArrangeResult.Overflow) != 0)
                        {
                            rowCount++;
                            // Returns once the overflow count passes OrphanLines + WidowLines - 2
                            // or the range is used up. With 2 orphan lines and 2 widow lines the
                            // limit is 2, so the first two overflows continue and the third
                            // returns.
                            if (keep.OrphanLines + keep.WidowLines - 2 < rowCount || !start.IsBefore(end))
                            {
                                return (result | ArrangeResult.Handled);
                            }
                        }
                        // Retry is returned at once with Handled added, leaving start where the
                        // child left it.
                        if ((result & ArrangeResult.Retry) != 0)
                        {
                            return (result | ArrangeResult.Handled);
                        }
                    }
                    while (start.IsBefore(end));
                }
                else if (start.Items.Count == 0)
                {
                    // A start that holds no items and is not before end is moved to end, so the
                    // range reads as consumed.
                    start.AssignFrom(end);
                }
                // Reached when the range is consumed without an early return, or when start was
                // not before end.
                return (ArrangeResult.Stop | ArrangeResult.Handled);
            }
        }

        /// <summary>
        /// Turns the solver points recorded after the anchor on or off according to the widow and
        /// orphan counts. It returns whether the paragraph has more points than both counts
        /// together. It requires Wrap's KeepOptions in CachedData with Anchor set by SplitContent,
        /// and the split stage must be owned by this box.
        /// </summary>
        protected bool MarkOverflowPoints([Dalronia.CodeMarkers.Tracked] FormatNode paragraphStage, [Dalronia.CodeMarkers.Tracked] ArrangeContext context)
        {
            if (Style.Kind != NodeKind.Block2)
            {
                throw new InvalidOperationException();
            }
            if (!object.ReferenceEquals(this, paragraphStage.Owner))
            {
                throw new ArgumentException("Wrong split stage.", "paragraphStage");
            }
            KeepOptions keep = (KeepOptions)CachedData;
            int startRow = keep.Anchor, rowCount = context.document.Points.Count;
            for (int i = startRow + 1; i < rowCount; i++)
            {
                // Points after the anchor that lie below Anchor + WidowLines or above Count -
                // OrphanLines are disabled, and the rest are enabled. Example: with Anchor 4,
                // Count 12, WidowLines 2 and OrphanLines 3, point 5 and points 10 and 11 are
                // disabled, and points 6 to 9 are enabled.
                if (i < startRow + keep.WidowLines || i > rowCount - keep.OrphanLines)
                {
                    context.document.Points[i].Extent.Disabled = true;
                }
                else
                {
                    context.document.Points[i].Extent.Disabled = false;
                }
            }
            // With the same numbers, 12 - 4 = 8 exceeds 2 + 3, so the result is true.
            return rowCount - startRow > keep.WidowLines + keep.OrphanLines;
        }

        #endregion Wrapping
        #region Alignment

        /// <summary>
        /// Alignment data set by ArrangeAligned and read back by ApplyAlignmentOffset and
        /// RenderDecorations; it is null until ArrangeAligned has run.
        /// </summary>
        public AlignmentInfo Alignment
        {
            get
            {
                return this.GetData<AlignmentInfo>(DataKeys.Alignment, null);
            }
            set
            {
                this.SetData<AlignmentInfo>(DataKeys.Alignment, value);
            }
        }

        /// <summary>
        /// The base implementation throws, so any box that reaches ArrangeAligned must override it.
        /// </summary>
        protected virtual AlignmentInfo CreateAlignmentInfo(ArrangeContext context)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Walks up from the parent, not from this box, and returns the first ancestor whose style
        /// kind equals kind, or null when the chain ends without a match.
        /// </summary>
        [Dalronia.CodeMarkers.Tracked]
        public LayoutBox GetParent(NodeKind kind)
        {
            LayoutBox resultStage = this.Parent;
            while (resultStage != null && resultStage.Style.Kind != kind)
            {
                resultStage = resultStage.Parent;
            }
            return resultStage;
        }

        /// <summary>
        /// Returns the nearest ancestor of kind NodeKind.Inline. ArrangeAligned uses it to hold
        /// PendingStage, and RenderDecorations uses it for the Line collection.
        /// </summary>
        [Dalronia.CodeMarkers.Tracked]
        protected LayoutBox FindBlockParent()
        {
            return GetParent(NodeKind.Inline);
        }

        /// <summary>
        /// Arranges an aligned item as one unit, consuming the whole range from start to end at
        /// once. Shifts are deferred: this item's shift is applied when the next aligned item under
        /// the same ancestor arrives, using that item's solver measure.
        /// </summary>
        protected virtual ArrangeResult ArrangeAligned(ArrangeContext context, LeafContentPosition start, LeafContentPosition end)
        {
            if (start.IsBefore(end))
            {
                LayoutBox blockParent = this.FindBlockParent();
                // Finishes the previous pending item under the same ancestor before this item
                // records its own alignment. blockParent must not be null here.
                if (blockParent.PendingStage != null)
                {
                    blockParent.PendingStage.ApplyAlignmentOffset(context);
                }
                // Source remembers the solver stage that is current at this point;
                // ApplyAlignmentOffset later grows that stage and passes the change upward.
                AlignmentInfo info = Alignment = CreateAlignmentInfo(context);
                info.Source = context.document.currentStage;
                // Start placement reserves Width minus Height2 now. Center and End reserve nothing
                // here, because their shift is added later. Fill appends a flexible length with
                // the rounding minimum, value and maximum.
                switch (Alignment.Placement)
                {
                    case Alignment2.Start:
                        context.document.currentStage.Bounds.Extend((info.Width) - (info.Height2), false);
                        break;
                    case Alignment2.Center:
                    case Alignment2.End:
                        context.document.currentStage.Bounds.Extend(0, false);
                        break;
                    case Alignment2.Fill:
                        context.document.currentStage.Bounds.AppendLength(info.Rounding.min, info.Rounding.Value, info.Rounding.max);
                        break;
                }
                // Consumes the whole range, so from here on start refers to the end position,
                // including for the element test below.
                start.AssignFrom(end);
                ContainerPosition contentPosition;
                ArrangeContext measureContext;
                // For content decoration in Render mode, children are measured in an unbounded
                // solver on a cloned context, leaving the main solver untouched. The settled
                // solver is kept in info.Stream, where RenderDecorations reads the width of one
                // fill cell.
                if (info.Decoration == ContentKind.Content && context.mode == WidthMode.Render)
                {
                    contentPosition = new ContainerPosition(this.Content2, (List<ContentElement>)this.Content2.Children3);
                    measureContext = context.Clone(false);
                    measureContext.document = new Solver(double.PositiveInfinity, true);
                    measureContext.document.Begin(this, Edges.End);
                    this.LayoutChildren(measureContext, contentPosition, null, true);
                    measureContext.document.End(this);
                    measureContext.document.Settle(0);
                    info.Stream = measureContext.document;
                }
                // The box becomes the ancestor's pending item unless the element's source node
                // matches both fixed identifiers tested here; in that case no later shift is
                // applied to it.
                if (start.Element.SourceNode.Name.Id != 83889054 || start.Element.SourceNode.Attributes.Get(2978) == null)
                {
                    blockParent.PendingStage = this;
                }
                // Overflow is reported when the solver has set Stop, otherwise Stop; both include
                // Handled.
                return context.document.Stop == false ? (ArrangeResult.Stop | ArrangeResult.Handled) : (ArrangeResult.Overflow | ArrangeResult.Handled);
            }
            else
            {
                // An empty range returns Stop without Handled.
                return ArrangeResult.Stop;
            }
        }

        /// <summary>
        /// Applies the deferred shift for Center and End placements; Start, Fill and any other
        /// placement return without change. The measured length comes from the solver passed in,
        /// that is, from the context of the item that triggered the call.
        /// </summary>
        protected virtual void ApplyAlignmentOffset(ArrangeContext context)
        {
            double deltaShift;
            switch (Alignment.Placement)
            {
                default:
                    return;
                case Alignment2.Center:
                    // Example: Width 100, a measured length of 60 and Height2 20 give 100 - 30 -
                    // 10 = 60; negative results are raised to 0.
                    deltaShift = Alignment.Width - context.document.Measure(0) / 2 - Alignment.Height2 / 2;
                    if (deltaShift < 0)
                    {
                        deltaShift = 0;
                    }
                    break;
                case Alignment2.End:
                    // End uses the full remaining width, for example 100 - 60 = 40, with no lower
                    // bound.
                    deltaShift = Alignment.Width - context.document.Measure(0);
                    break;
                case Alignment2.Fill:
                    return;
            }
            FormatNode containerStage = Alignment.Source;
            // Grows the stage that was current when the item was arranged.
            containerStage.Bounds.Extend(deltaShift, false);
            // Climbs while the stage has a parent and is flexible; a fixed stage or the root stops
            // the propagation.
            while (containerStage.Parent != null && containerStage.IsFlexible)
            {
                // The stage's size is rebuilt from its bounds and widened by its extents on both
                // axes, taken relative to the parent's axis.
                containerStage.Size = new MetricNode(containerStage.Bounds, containerStage.Axis != containerStage.Parent.Axis);
                containerStage.Size.Expand(containerStage.Get(Measure.Opposite(containerStage.Parent.Axis), false), true);
                containerStage.Size.Extend(containerStage.Get(containerStage.Parent.Axis, false), false);
                // A running end position starts at this stage's position plus its new size. Each
                // later sibling is placed at that running end, which then grows by the sibling's
                // size, so the siblings stay packed one after another.
                MetricNode strSaved = new MetricNode(containerStage.Position, false);
                strSaved.Extend(containerStage.Size, false);
                for (int i = containerStage.Parent.Nodes.IndexOf(containerStage) + 1; i < containerStage.Parent.Nodes.Count; i++)
                {
                    containerStage.Parent.Nodes[i].Position = new MetricNode(strSaved, false);
                    strSaved.Extend(containerStage.Parent.Nodes[i].Size, false);
                }
                // The parent's bounds become the end of the last sibling before the climb
                // continues with the parent.
                containerStage.Parent.Bounds = strSaved;
                containerStage = containerStage.Parent;
            }
        }

        #endregion Alignment
        #region Decorations

        /// <summary>
        /// Paints the decoration of a tab-kind box from the AlignmentInfo stored by ArrangeAligned:
        /// repeated fill cells for content decoration, or a border grid for nested decoration. If
        /// CreateRenderer returns settings with a top line, it also adds a line to the block
        /// ancestor's Line collection. Nothing is drawn during a preliminary pass.
        /// </summary>
        private void RenderDecorations()
        {
            if (this.Style.Kind != NodeKind.Tab)
            {
                throw new InvalidOperationException();
            }
            if (this.Options.IsPreliminary)
            {
                return;
            }
            AlignmentInfo info = this.GetData<AlignmentInfo>(DataKeys.Alignment, null);
            switch (info.Decoration)
            {
                case ContentKind.Content:
                    {
                        double x = 0;
                        // One fill cell is as wide as the measured stream's root bounds, unless a
                        // ratio that is not NaN is given.
                        double cellSize = info.Stream.RootStage.Bounds[false, false].GetLength(0);
                        if (!double.IsNaN(info.Ratio))
                        {
                            cellSize = info.Ratio;
                        }
                        // get begin x
                        double delta = 0;
                        if (info.Owner != null)
                        {
                            // delta is how far the owner's start lies beyond this box's start. x
                            // is stepped in whole cells to the first multiple at or past delta, so
                            // the cells line up with the owner's grid. Example: a cell of 5 and a
                            // delta of 12 give x = 15.
                            delta = info.Owner.Origin[this.Edges.Start] + info.Owner.Offsets[this.Edges.Start] -
                                    this.Origin[this.Edges.Start] - this.Offsets[this.Edges.Start];
                            while (x < delta)
                            {
                                x += cellSize;
                            }
                        }
                        // fill until
                        if (x + cellSize - delta < this.Offsets.content.GetExtent(this.Edges.End))
                        {
                            // fast filling
                            if (this.Children.Count == 1 && this.Children[0].Style.Kind == NodeKind.Text &&
                                this.Children[0].CurrentSegment.ToString().Length == 1)
                            {
                                // get char
                                char chFill = this.Children[0].CurrentSegment.ToString()[0];
                                // The text origin is the box's start offset reduced by x - delta,
                                // which is 3 in the example above.
                                CellOffset p = this.Origin + Measure.Along(
                                    this.Edges.Start, this.Offsets[this.Edges.Start] - (x - delta));
                                System.Text.StringBuilder csFill = new System.Text.StringBuilder();
                                // Appends one fill character per cell while a whole cell still
                                // fits inside the content extent. Continuing the example with an
                                // extent of 20, the tests 8, 13 and 18 pass and 23 fails, so three
                                // characters are added.
                                for (; x + cellSize - delta < this.Offsets.content.GetExtent(this.Edges.End);
                                       x += cellSize)
                                {
                                    csFill.Append(chFill);
                                }
                                TextLayoutBuilder builder = new TextLayoutBuilder();
                                TextCursor firstCursor = builder.Cursor;
                                // The cursors taken before and after appending mark the fill text
                                // for spacing and drawing.
                                builder.AppendText(csFill.ToString(), this.Children[0].Content2.Layout);
                                TextCursor lastCursor = builder.Cursor;
                                builder.Build(0, false, this.Publisher.Factory.Resources.Resolver);
                                this.Options.Renderer.Source.enabled = true;
                                this.Children[0].ApplyColorStyle();
                                // charRight is the advance of one glyph, from the cursor's font
                                // size, style width and scale. Setting the spacing to cellSize -
                                // charRight makes each glyph occupy exactly one cell.
                                double charRight = lastCursor.FontSize * lastCursor.Style.Width(Direction.Default) *
                                                   lastCursor.Scale;
                                TextCursor.SetCharSpacing(cellSize - charRight, firstCursor, lastCursor);
                                Dalronia.Publisher.Graphics.TextGraphic g = this.Options.Renderer.Source.DrawText(
                                    Dalronia.Text.TextLine.ToBufferRange(firstCursor, lastCursor), p.X, p.Y, this.Edges.Progression);
                                // The graphic's width is set to the number of cells times the cell
                                // size, independent of the shaped text width.
                                g.Width = cellSize * csFill.Length;
                            }
                            else
                            {
                                // slow filling
                                foreach (LayoutBox sa in this.children)
                                {
                                    // Used for any other content: the children are first shifted
                                    // to the first cell, then processed once per cell, with their
                                    // spacing advanced by one cell each time. The added spacing
                                    // stays on the children after painting.
                                    sa.ExtraSpacing += x - delta;
                                }
                                Direction start1 = Direction.Create(0, this.Edges.Mode);
                                for (; x + cellSize - delta < this.Offsets.content.GetExtent(this.Edges.End); x += cellSize)
                                {
                                    foreach (LayoutBox sa in this.children)
                                    {
                                        sa.Process(this.Origin, start1);
                                        sa.ExtraSpacing += cellSize;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case ContentKind.Nested:
                    {
                        // Two entries, one at the box's start offset and one at its end offset,
                        // carry the same border segment in different slots. Paint receives them as
                        // a one-row grid spanning the box.
                        CellBorders[,] fld = new CellBorders[1, 2];
                        BorderLines.BorderSegment segment = new BorderLines.BorderSegment(new Border(info.Offset, info.Tint,
                                                                          info.EdgeStyle, false),
                                                               0, this.Edges.Before, this.Edges, this.Edges.Before);
                        CellOffset tp = this.Origin + Measure.Along(this.Edges.Start, this.Offsets[this.Edges.Start]);
                        fld[0, 0] = new CellBorders(tp, SideMap<BorderLines.BorderSegment>.FromStartEnd(
                                                            this.Edges, null, null, null, segment));
                        CellOffset tp1 = this.Origin + Measure.Along(this.Edges.End, this.Offsets[this.Edges.End]);
                        fld[0, 1] = new CellBorders(tp1, SideMap<BorderLines.BorderSegment>.FromStartEnd(
                                                             this.Edges, null, null, segment, null));
                        CellBorders.Paint(fld, this.Edges, this.Publisher.Source);
                        break;
                    }
            }

            // When CreateRenderer returns settings, a line is added to the Inline ancestor's Line
            // collection, in that ancestor's coordinates.
            BorderSettings borders = CreateRenderer();
            if (borders != null)
            {
                LayoutBox listStage = this.FindBlockParent();
                BorderLines2 doc = listStage.Line;
                // begX is this box's start relative to the ancestor's start; endX adds the content
                // extent along the ancestor's End edge.
                double begX = listStage.Offsets[listStage.Edges.Start] + listStage.Origin[listStage.Edges.Start] -
                              this.Offsets[listStage.Edges.Start] - this.Origin[listStage.Edges.Start];
                double endX = begX + this.Offsets.content.GetExtent(listStage.Edges.End);
                if (borders.HasTop)
                {
                    // get size
                    double sizeH = this.Content2.Length;
                    Dalronia.Fonts.Font fntFile = null;
                    double fontScale;
                    // With exactly one content element, that element's length and font are used.
                    // Otherwise, or if no font came back, the box's own content length and layout
                    // font are used.
                    if (this.Content2.Children3.Count == 1)
                    {
                        IEnumerator<ContentElement> ien = this.Content2.Children3.GetEnumerator();
                        if (ien.MoveNext())
                        {
                            sizeH = ien.Current.Length;
                            fntFile = this.Options.Renderer.Factory.Resources.Resolver.ChooseFont(new Dalronia.Fonts.FontSpec(ien.Current.Layout.FontDescriptor.Families, ien.Current.Layout.FontDescriptor.Weight, ien.Current.Layout.FontDescriptor.Style, ien.Current.Layout.FontDescriptor.Size, Dalronia.Fonts.FontWidth.Normal, Dalronia.Fonts.FontQuality.Normal, false), 9, out fontScale);
                        }
                    }
                    if (fntFile == null)
                    {
                        fntFile = this.Options.Renderer.Factory.Resources.Resolver.ChooseFont(new Dalronia.Fonts.FontSpec(this.Content2.Layout.FontDescriptor.Families, this.Content2.Layout.FontDescriptor.Weight, this.Content2.Layout.FontDescriptor.Style, this.Content2.Layout.FontDescriptor.Size, Dalronia.Fonts.FontWidth.Normal, Dalronia.Fonts.FontQuality.Normal, false), 9, out fontScale);
                    }
                    // Underline position and thickness are stored in font units and scaled by size
                    // over UnitsPerEm. Example: position -100, thickness 50, UnitsPerEm 1000 and
                    // size 12 give -1.2 and 0.6.
                    double w = ((double)fntFile.UnderlinePosition / (double)fntFile.UnitsPerEm * sizeH);
                    double h = ((double)fntFile.UnderlineThickness / (double)fntFile.UnitsPerEm * sizeH);
                    // Without a top color, the renderer's current fill color is used.
                    Dalronia.Drawing.Colors.ColorValue color = borders.TopColor ?? this.Publisher.Source.State.FillColor;
                    doc.AddLine(begX, endX, w, borders.TopStyle, h, color, true, 0);
                }
            }
        }

        #endregion Decorations

        /// <summary>
        /// Paints a table's visible part: the header rows, VisibleRowCount body rows from FirstRow,
        /// and the footer rows. It first builds a grid of corner points, resolving each corner's
        /// borders from its left and upper neighbours, and paints them. It then paints each cell
        /// once, where its own row and column match the loop position.
        /// </summary>
        protected void LayoutTable(CellOffset origin, Direction startRange, Direction endRange)
        {
            // pointers
            var parent = this.Content2;
            var borderTable = parent.Children3 as TableContent;
            var borderTop = TableBorderFactory.GetTopBorder(this.Content2);
            var borderBottom = TableBorderFactory.GetBottomBorder(this.Content2);
            var tableInfo = this.Cells;
            // borders
            int countRow = borderTable.HeaderRowCount + tableInfo.VisibleRowCount + borderTable.FooterRowCount;
            var border1 = new CellBorders[countRow + 1, borderTable.Columns + 1];
            // begin position
            Direction startArea = Direction.Create(0, this.Edges.Mode);
            // The grid starts at the origin plus the content box's start and before offsets, plus
            // the table state's top offset.
            var tmpShift = origin + Measure.Along(startArea.Start, this.Offsets.ContentBox[this.Edges.Start]) +
                              Measure.Along(startArea.Before, this.Offsets.ContentBox[this.Edges.Before]) +
                              Measure.Along(startArea.Before, tableInfo.TopOffset);
            // virtual mapping of the visible rows to the table rows
            int countAC = borderTable.Columns;
            // rowAC maps each painted row to its table row index. Example: 1 header row, FirstRow
            // 3, 2 visible rows, 10 body rows and 1 footer row give [0, 4, 5, 11].
            int[] rowAC = new int[countRow];
            int[] indA = new int[countRow];
            // indA0 is the first body row after a header, and indA1 the last body row before a
            // footer; each stays -1 when its section is absent. In the example they are 1 and 2.
            int indA0 = -1;
            int indA1 = -1;
            if (borderTable.HeaderRowCount > 0)
            {
                for (int i = 0; i < borderTable.HeaderRowCount; i++)
                {
                    rowAC[i] = i;
                    indA[i] = 0;
                }
                indA0 = borderTable.HeaderRowCount;
            }
            int indC = borderTable.HeaderRowCount;
            for (int i = 0; i < tableInfo.VisibleRowCount; i++)
            {
                rowAC[indC + i] = indC + tableInfo.FirstRow + i;
                indA[indC + i] = borderTable.HeaderRowCount;
            }
            indC += tableInfo.VisibleRowCount;
            if (borderTable.FooterRowCount > 0)
            {
                indA1 = indC - 1;
                for (int i = 0; i < borderTable.FooterRowCount; i++)
                {
                    rowAC[i + indC] = borderTable.HeaderRowCount + borderTable.BodyRowCount + i;
                    indA[i + indC] = borderTable.HeaderRowCount + borderTable.BodyRowCount;
                }
            }
            CellBorderResolver calcFunc;
            // Shrinkable tables resolve corners with ResolveCornerBorders, and all other modes use
            // ResolveSideBorders.
            if (borderTable.ColumnMode == TableContent.ColumnWidthMode.Shrinkable)
            {
                calcFunc = new CellBorderResolver(this.ResolveCornerBorders);
            }
            else
            {
                calcFunc = new CellBorderResolver(this.ResolveSideBorders);
            }
            // height rows
            double[] rowHeights = new double[countRow];
            int rowInfoIndex = 0;
            if (borderTable.HeaderRowCount > 0)
            {
                // The header and footer loops use the row counts of the header and footer states.
                // These counts must match the table's header and footer counts for the array to be
                // filled exactly.
                for (int i = 0; i < this.Cells.Header.RowCount; i++)
                {
                    rowHeights[rowInfoIndex++] = this.Cells.Header.GetRowHeight(i);
                }
            }
            for (int i = 0; i < tableInfo.VisibleRowCount; i++)
            {
                rowHeights[rowInfoIndex++] = tableInfo.GetRowHeight(i + tableInfo.FirstRow);
            }
            if (borderTable.FooterRowCount > 0)
            {
                for (int i = 0; i < this.Cells.Footer.RowCount; i++)
                {
                    rowHeights[rowInfoIndex++] = this.Cells.Footer.GetRowHeight(i);
                }
            }
            // draw top borders
            CellOffset shiftXLine = tmpShift;
            // minus half size of first col border
            if (borderTable.ColumnMode == TableContent.ColumnWidthMode.Collapsed && borderTable.Rows[rowAC[0]].HasBorder)
            {
                // In collapsed mode with a bordered first row, the top line moves by half the
                // table's before-edge border. When that row is table row 0, it also moves by half
                // that row's before border.
                if (borderTable.EdgeBorders[this.Edges.Before] != null)
                {
                    shiftXLine.Move(startArea.Before, borderTable.EdgeBorders[this.Edges.Before].Length / 2d);
                }
                if (rowAC[0] == 0)
                {
                    shiftXLine.Move(startArea.Before, borderTable.Rows[rowAC[0]].BorderBefore / 2d);
                }
            }
            // minimal shift by first line 
            double yOline = 0.0;
            // Centered placement shifts the first column line by half the grid's TotalWidth.
            if (borderTable.LinePlacement == TableContent.LinePlacementMode.Centered)
            {
                yOline = borderTable.GridState.TotalWidth / 2d;
            }
            // minimal shift by last line
            double yOrline = 0;
            // If table row 0 has a border, the last column line shifts by half that row's after
            // border, plus half of TotalHeight in centered placement.
            if (borderTable.Rows[0].HasBorder)
            {
                if (borderTable.LinePlacement == TableContent.LinePlacementMode.Centered)
                {
                    yOrline = borderTable.GridState.TotalHeight / 2d;
                    yOrline += borderTable.Rows[0].BorderAfter / 2d;
                }
                else
                {
                    yOrline += borderTable.Rows[0].BorderAfter / 2d;
                }
            }
            CellOffset shiftYLine = shiftXLine;
            shiftYLine.Move(startArea.End, yOline);
            // first left
            BorderCell rightBorder;
            BorderCell bottomBorder;
            // Top-row corners take the padding-grid entry as one input. An entry that has a border
            // but no color is replaced by the table's top border, using that border's width, color
            // and style.
            rightBorder = borderTable.GridState.PaddingGrid[rowAC[0], 0];
            if (rightBorder != null && rightBorder.Border != null && rightBorder.Border.Color == null &&
                borderTop != null)
            {
                rightBorder = new BorderCell(new Border(borderTop.Width, borderTop.color, borderTop.Style, false), null, null,
                                        Side.Top);
            }
            bottomBorder = borderTable.GridState.BorderGrid[rowAC[0], 0];
            // Corner (0,0) has no left or upper neighbour, so both of those inputs are null and
            // the type is 0.
            border1[0, 0] = new CellBorders(shiftYLine, calcFunc(null, null, bottomBorder, rightBorder, 0));
            // first horisontal
            for (int i = 1; i < countAC; i++)
            {
                rightBorder = borderTable.GridState.PaddingGrid[rowAC[0], i];
                if (rightBorder != null && rightBorder.Border != null && rightBorder.Border.Color == null &&
                    borderTop != null)
                {
                    rightBorder = new BorderCell(new Border(borderTop.Width, borderTop.color, borderTop.Style, false), null,
                                            null, Side.Top);
                }
                bottomBorder = borderTable.GridState.BorderGrid[rowAC[0], i];
                CellOffset tmpShiftYLine = shiftXLine;
                // Each column line is placed from the same base by Sizes[i], so Sizes holds
                // offsets from the table start rather than widths; Sizes[countAC] is the far edge.
                tmpShiftYLine.Move(startArea.End, borderTable.GridState.Sizes[i]);
                // Each corner passes in the End-side border of its left neighbour, so corners must
                // be built left to right.
                border1[0, i] = new CellBorders(tmpShiftYLine,
                                                calcFunc(border1[0, i - 1][this.Edges.End], null, bottomBorder,
                                                         rightBorder, 0));
            }
            // first right
            CellOffset shiftYrLine = shiftXLine;
            shiftYrLine.Move(startArea.End, borderTable.GridState.Sizes[countAC] + yOrline);
            border1[0, countAC] = new CellBorders(shiftYrLine,
                                                  calcFunc(border1[0, countAC - 1][this.Edges.End], null,
                                                           borderTable.GridState.BorderGrid[rowAC[0], countAC], null, 0));
            // all others
            CellOffset rowLine = tmpShift;
            // Inner rows: each row line advances by the previous row's height. Each corner also
            // takes its upper neighbour's After-side border, so rows must be built top to bottom.
            for (int i = 1; i < countRow; i++)
            {
                rowLine.Move(startArea.After, rowHeights[i - 1]);
                // borderType is 1 on row indA0 and -1 on row indA1, otherwise 0. Since i starts at
                // 1, a missing section's -1 index never matches.
                int borderType = 0; // 1 - top, -1 - bottom
                if (i == indA0)
                {
                    borderType = 1;
                }
                else if (i == indA1)
                {
                    borderType = -1;
                }
                // all left
                shiftYLine = rowLine;
                shiftYLine.Move(startArea.End, yOline);
                border1[i, 0] = new CellBorders(shiftYLine,
                                                calcFunc(null, border1[i - 1, 0][this.Edges.After],
                                                         borderTable.GridState.BorderGrid[rowAC[i], 0],
                                                         borderTable.GridState.PaddingGrid[rowAC[i], 0], borderType));
                // all horisontal
                for (int j = 1; j < countAC; j++)
                {
                    CellOffset tmpShiftYLine = rowLine;
                    tmpShiftYLine.Move(startArea.End,
                                       borderTable.GridState.Sizes[j]);
                    border1[i, j] = new CellBorders(tmpShiftYLine, calcFunc(border1[i, j - 1][this.Edges.End],
                                                                            border1[i - 1, j][this.Edges.After],
                                                                            borderTable.GridState.BorderGrid[rowAC[i], j],
                                                                            borderTable.GridState.PaddingGrid[rowAC[i], j],
                                                                            borderType));
                }
                // all right
                CellOffset shiftYrLines = rowLine;
                shiftYrLines.Move(startArea.End, borderTable.GridState.Sizes[countAC] + yOrline);
                border1[i, countAC] = new CellBorders(shiftYrLines,
                                                      calcFunc(border1[i, countAC - 1][this.Edges.End],
                                                               border1[i - 1, countAC][this.Edges.After],
                                                               borderTable.GridState.BorderGrid[rowAC[i], countAC], null,
                                                               borderType));
            }
            // last line
            rowLine.Move(startArea.After, rowHeights[rowHeights.Length - 1]);
            // The bottom line gets half-width adjustments like the top line's, applied after the
            // last row's height.
            if (borderTable.Rows[rowAC[rowAC.Length - 1]].HasBorder)
            {
                if (rowAC[rowAC.Length - 1] == borderTable.GridState.ColumnIndex - 1)
                {
                    rowLine.Move(startArea.After,
                                    borderTable.Rows[borderTable.GridState.ColumnIndex - 1].BorderBefore / 2d);
                }
                if (borderTable.EdgeBorders[this.Edges.After] != null)
                {
                    rowLine.Move(startArea.After, borderTable.EdgeBorders[this.Edges.After].Length / 2d);
                }
            }
            // bottom left
            int rowInd = rowAC[rowAC.Length - 1] + 1;
            CellOffset shiftYlLine = rowLine;
            shiftYlLine.Move(startArea.End, yOline);
            // Bottom corners read the padding grid one row below the last painted table row, so
            // PaddingGrid must have that row. A colorless entry is replaced by the table's bottom
            // border.
            rightBorder = borderTable.GridState.PaddingGrid[rowInd, 0];
            if (rightBorder != null && rightBorder.Border != null && rightBorder.Border.Color == null &&
                borderBottom != null)
            {
                rightBorder = new BorderCell(new Border(borderBottom.Width, borderBottom.color, borderBottom.Style, false),
                                        null, null, Side.Top);
            }
            // The closing row passes null for the border-grid entry, since no painted row lies
            // below it.
            border1[countRow, 0] = new CellBorders(shiftYlLine,
                                                   calcFunc(null, border1[countRow - 1, 0][this.Edges.After], null,
                                                            rightBorder, 0));
            // bottom horisontal
            for (int i = 1; i < countAC; i++)
            {
                CellOffset tmpShiftYLine = rowLine;
                tmpShiftYLine.Move(startArea.End,
                                   borderTable.GridState.Sizes[i]);
                rightBorder = borderTable.GridState.PaddingGrid[rowInd, i];
                if (rightBorder != null && rightBorder.Border != null && rightBorder.Border.Color == null &&
                    borderBottom != null)
                {
                    rightBorder = new BorderCell(
                        new Border(borderBottom.Width, borderBottom.color, borderBottom.Style, false), null, null,
                        Side.Top);
                }
                border1[countRow, i] = new CellBorders(tmpShiftYLine,
                                                       calcFunc(border1[countRow, i - 1][this.Edges.End],
                                                                border1[countRow - 1, i][this.Edges.After],
                                                                null, rightBorder, 0));
            }
            // last right
            CellOffset shiftYlrLine = rowLine;
            shiftYlrLine.Move(startArea.End, borderTable.GridState.Sizes[countAC] + yOrline);
            border1[countRow, countAC] = new CellBorders(shiftYlrLine,
                                                         calcFunc(border1[countRow, countAC - 1][this.Edges.End],
                                                                  border1[countRow - 1, countAC][this.Edges.After], null,
                                                                  null,
                                                                  0));
            // draw
            CellBorders.Paint(border1, this.Edges, this.Publisher.Source);

            // draw cells content
            CellRenderer cldDraw;
            // Collapsed tables paint their cells through PaintMergedRowBorders, and other tables
            // through PaintCellBorders.
            if (borderTable.ColumnMode == TableContent.ColumnWidthMode.Collapsed)
            {
                cldDraw = new CellRenderer(PaintMergedRowBorders);
            }
            else
            {
                cldDraw = new CellRenderer(PaintCellBorders);
            }
            // Cell painting restarts at the grid origin and advances by each row's height.
            rowLine = tmpShift;
            if (borderTable.HeaderRowCount > 0)
            {
                for (int i = 0; i < borderTable.HeaderRowCount; i++)
                {
                    for (int j = 0; j < borderTable.Columns; j++)
                    {
                        var stage = borderTable.GetCell(i, j, CellSection.Header);
                        // A cell is painted only where its own row and column equal the loop
                        // position, so a cell returned for several positions is painted once.
                        if (stage != null && stage.Row == i && stage.Column == j)
                        {
                            // The second argument is the first table row index of the section: 0
                            // for the header, HeaderRowCount for the body, and the header plus
                            // body count for the footer.
                            cldDraw(stage, 0, this.Cells.Header, rowLine);
                        }
                    }
                    rowLine.Move(startArea.After, this.Cells.Header.GetRowHeight(i));
                }
            }
            int indC5 = borderTable.HeaderRowCount;
            for (int i5 = tableInfo.FirstRow; i5 < tableInfo.FirstRow + tableInfo.VisibleRowCount; i5++)
            {
                for (int j = 0; j < borderTable.Columns; j++)
                {
                    // Body cells are looked up by table row index i5, unlike header and footer
                    // cells, which GetCell looks up by section-relative indices.
                    var stage = borderTable[i5, j];
                    if (stage != null && stage.Row == i5 && stage.Column == j)
                    {
                        cldDraw(stage, indC5, tableInfo, rowLine);
                    }
                }
                rowLine.Move(startArea.After, tableInfo.GetRowHeight(i5));
            }
            indC5 = borderTable.HeaderRowCount + borderTable.BodyRowCount;
            if (borderTable.FooterRowCount > 0)
            {
                for (int i = 0; i < borderTable.FooterRowCount; i++)
                {
                    for (int j = 0; j < borderTable.Columns; j++)
                    {
                        var stage = borderTable.GetCell(i, j, CellSection.Footer);
                        if (stage != null && stage.Row == i && stage.Column == j)
                        {
                            cldDraw(stage, indC5, this.Cells.Footer, rowLine);
                        }
                    }
                    rowLine.Move(startArea.After, this.Cells.Footer.GetRowHeight(i));
                }
            }
        }
    }
}
