/*
 * Keeps a layout cell's own state, its keyed side store and its measuring and placing steps.
 * Values that have no field live in cellMap and are reached through GetData, GetNullableData,
 * SetData and SetNullableData, and many properties here wrap those calls. On its first run
 * MeasureLayout resolves bounds and margins into a fresh LayoutState, runs ArrangeDispatch and
 * then calls ApplyPlacement to fix Offset and Extents. ArrangePositions builds root child layouts
 * one after another into a TableContext held in PassState, and FinishArrange later closes the last
 * one, applies alignment and calls Process on each child in childGrid. FinishArrange relies on the
 * context that ArrangePositions left behind, so it must run after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalronia.Formatting.Layout {
	using Edge = Dalronia.Side;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using LayoutAction = Dalronia.Formatting.ContentFormatMode;
	using Position = Dalronia.Vector;
	using Span = Dalronia.Formatting.Layout.Direction;
	using Axes = Dalronia.SideHelper;
	using RangeUtil = Dalronia.TextData;
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using ExpandableRange = Dalronia.FlowNode;
    public partial class CellLayout : Track.ITrackOwner {
        /// <summary>
        /// Per-side flags. PrepareBorders uses the entries for the parent span's Start and End to
        /// pick a slice of the current line's extent, and it passes the whole map to
        /// Extents.Prepare.
        /// </summary>
        [Dalronia.CodeMarkers.Tracked]
        internal SideMap<bool> Dirty = new SideMap<bool>();

        /// <summary>
        /// Starts as a NaN vector. MeasureLayout overwrites it through ResolvePosition's out
        /// parameter and then shifts it, and FinishArrange hands it to each child's Process.
        /// </summary>
        protected internal Position Origin = Dalronia.Vector.NaN;

        private readonly SpanOrderComparer spanComparer = new SpanOrderComparer();
        private readonly EndOrderComparer endComparer = new EndOrderComparer();
        private readonly SideMap<BorderDrawing.BorderEdge> emptyLines = new SideMap<BorderDrawing.BorderEdge>();

        /// <summary>
        /// The value that PrepareBorders passes to GetLength. ApplyPlacement treats a scale of -1.0
        /// as "keep the current value", so only Scale can store -1 again after a real value is set.
        /// </summary>
        protected double offset = -1;

        /// <summary>
        /// Copy constructor. Most fields are copied by reference, Extents is cloned for the new
        /// owner, and a new child grid is built, so the copy starts with no children of its own.
        /// </summary>
        protected internal CellLayout([Dalronia.CodeMarkers.Tracked] CellLayout source) {
            Definition = source.Definition;
            style = source.style;
            Parent = source.Parent;
            Content2 = source.Content2;
            Span = source.Span;
            isDirty = source.isDirty;
            hasTrailingSpace = source.hasTrailingSpace;
            xmlSource = source.xmlSource;
            Extents = source.Extents.Clone(this);
            Offset = source.Offset;
            minimumHeight = source.minimumHeight;
            // Definition was assigned on the first line, so it is already set when CreateChildGrid
            // is called with the new cell.
            childGrid = Definition.CreateChildGrid(this);

            // Sized to the source count because at most that many entries are carried over.
            cellMap = new Dalronia.Collections.ChainedDictionary<DataKey, object>(source.cellMap.Count);
            IEnumerator enumerator = source.cellMap.Entries.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    Dalronia.Collections.ChainedDictionary<DataKey, object>.Entry current = ((Dalronia.Collections.ChainedDictionary<DataKey, object>.Entry) enumerator.Current);
                    // Only entries with a non-negative stored hash code whose key is marked
                    // IsCopied survive. All other entries are left out of the copy.
                    if (current.HashCode >= 0 && current.Key.IsCopied) {
                        if (current.Key.IsCloneable) {
                            // Keys marked IsCloneable get their own copy of the value through
                            // ICloneable.Clone, and a null value stays null. A non-null value that
                            // does not implement ICloneable makes the cast throw
                            // InvalidCastException.
                            cellMap.AddEntry(current.HashCode, current.Key, current.value == null ? null : ((System.ICloneable)current.value).Clone());
                        } else {
                            // The same object is now held by both cells, so changing it through
                            // one cell is visible in the other.
                            cellMap.AddEntry(current.HashCode, current.Key, current.value);
                        }
                    }
                }
            } finally {
                // Disposes the enumerator the same way a foreach loop would, even when AddEntry or
                // Clone throws.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a TableContext in PassState the first time it is read, so it never returns null.
        /// The cast throws if PassState already holds some other type.
        /// </summary>
        internal TableContext RenderState {
            get {
                if (PassState == null) {
                    PassState = new TableContext();
                }

                return (TableContext)PassState;
            }
        }

        /// <summary>
        /// Definition is assigned before CreateMargins and CreateChildGrid run, because both are
        /// reached through it and receive this half-built cell. cellMap starts empty here, unlike
        /// in the copy constructor.
        /// </summary>
        protected internal CellLayout(
            [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Contents.ContentFormatter style,
            [Dalronia.CodeMarkers.Tracked] BaseMarginFormatter definition,
            [Dalronia.CodeMarkers.Untracked] CellLayout parent,
            [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Contents.ContentElement content,
            [Dalronia.CodeMarkers.Tracked] Dalronia.Xml.IXmlNode xmlSource,
            [Dalronia.CodeMarkers.Tracked] Span span,
            [Dalronia.CodeMarkers.Tracked] LayoutState state) {
            this.style = style;
            this.Definition = definition;
            this.Parent = parent;
            this.Content2 = content;
            this.Span = span;
            this.xmlSource = xmlSource;
            this.cellMap = new Dalronia.Collections.ChainedDictionary<DataKey, object>();
            Extents = (Definition.CreateMargins(this, state));
            childGrid = (Definition.CreateChildGrid(this));
        }

        /// <summary>
        /// Walks up through Parent to the nearest cell, starting with this one, whose Content2 is
        /// set. Some cell in the chain must have content, or the walk reaches a null Parent and
        /// throws NullReferenceException.
        /// </summary>
        public Dalronia.Formatting.Contents.ContentElement OwningContent {
            get {
                CellLayout area = this;
                while (area.Content2 == null) {
                    area = area.Parent;
                }
                return area.Content2;
            }
        }

        /// <summary>
        /// Starts at OwningContent and climbs ParentElement until an element with a SourceNode is
        /// found. The same precondition holds: some ancestor must carry a node.
        /// </summary>
        public Dalronia.Xml.IXmlNode SourceNode {
            get {
                Dalronia.Formatting.Contents.ContentElement element = OwningContent;
                while (element.SourceNode == null) {
                    element = element.ParentElement;
                }
                return element.SourceNode;
            }
        }

        /// <summary>
        /// The &amp;&amp; parts bind tighter than ||. A block cell counts as continued on its After
        /// side when hasTrailingSpace is false, and on its Before side when isDirty is false.
        /// Inline cells apply the same test to End and Start, and every other kind returns false.
        /// </summary>
        public virtual bool IsContinuedAt(Edge side) {
            if (Definition.IsBlock) {
                return (side == Span.After) && (!hasTrailingSpace) || ((side == Span.Before) && (!isDirty));
            }
            if (Definition.IsInline) {
                return (side == Span.End) && (!hasTrailingSpace) || ((side == Span.Start) && (!isDirty));
            }
            return false;
        }

        /// <summary>
        /// Returns the same grid object as Elements.
        /// </summary>
        [Dalronia.CodeMarkers.Tracked]
        public EmptyEnumerable ChildAreas {
            get { return childGrid; }
        }

        /// <summary>The child grid under the name the report formatter reads it by.</summary>
        public EmptyEnumerable Elements {
            get { return childGrid; }
        }

        /// <summary>
        /// The nearest enclosing cell of kind Region, as found by GetParent.
        /// </summary>
        [Dalronia.CodeMarkers.Tracked]
        public CellLayout Owner {
            get { return GetParent(ElementKind.Region); }
        }

        /// <summary>
        /// Builds a content position for where this cell starts, and sets Length to Offset2 for
        /// every kind except Fixed. Leaf kinds wrap Content2 directly. Text is bounded by the
        /// buffer of the current line's start. Field copies its first child segment's position.
        /// Container-like kinds fall through to the child descent below.
        /// </summary>
        public Dalronia.Formatting.Contents.Positions.Position GetPosition(LayoutState state) {
            Dalronia.Formatting.Contents.Positions.ContentPosition container;
            switch (Definition.Kind) {
                case ElementKind.Image:
                case ElementKind.Tab:
                    Dalronia.Formatting.Contents.Positions.Position leaf = new Dalronia.Formatting.Contents.Positions.LeafPosition(Content2);
                    leaf.Length = Offset2;
                    return leaf;
                case ElementKind.Text:
                    TextSpan line = CurrentLine;
                    Dalronia.Formatting.Contents.Positions.Position bounded = new Dalronia.Formatting.Contents.Positions.BoundedPosition(Content2, Content2.GetStartPosition(line.Start4.Buffer), Content2.GetEndPosition(line.Start4.Buffer), line.Start4);
                    bounded.Length = Offset2;
                    return bounded;
                case ElementKind.Field:
                    // A Field with no child segments gets a new position from its own content.
                    // Otherwise it reuses the first child's position, and that object's Length is
                    // then overwritten.
                    Dalronia.Formatting.Contents.Positions.Position first = ChildSegments.Count == 0 ? Content2.CreatePosition(null, state) : ChildSegments.items[0].GetPosition(state);
                    first.Length = Offset2;
                    return first;
                case ElementKind.Page:
                    // A Page indexes into its parent's content and children, using the text buffer
                    // stored under DataKey.Buffer on the parent, which can be null.
                    container = new Dalronia.Formatting.Contents.Positions.IndexedContentPosition(Parent.Content2, (List<Dalronia.Formatting.Contents.ContentElement>)Parent.Content2.Children2, 0, Parent.GetData<Dalronia.Text.TextBuffer>(DataKey.Buffer, null));
                    break;
                case ElementKind.Container:
                case ElementKind.Row:
                    container = new Dalronia.Formatting.Contents.Positions.ContentPosition(Content2, (List<Dalronia.Formatting.Contents.ContentElement>)Content2.Children2);
                    break;
                case ElementKind.Fixed:
                    // A dirty fixed cell gets a table position without the grid. A clean one
                    // passes childGrid, cast to CellGrid through object, which throws if the grid
                    // is some other type.
                    if (isDirty) {
                        return new Dalronia.Formatting.Contents.Positions.TableContentPosition(Content2);
                    }
                    return new Dalronia.Formatting.Contents.Positions.TableContentPosition(Content2, (CellGrid)(object)childGrid);
                default:
                    throw new System.InvalidOperationException("Invalid AreaContentType.");
            }
            // Descends into the first child segment. The index is where that child's element sits
            // in the container's items, and IndexOf gives -1 if it is absent. When the first child
            // is dirty, the child position is dropped but the index is kept.
            if (ChildSegments.Count > 0) {
                container.childPosition = ChildSegments.items[0].GetPosition(state);
                container.index = container.items.IndexOf(container.childPosition.Element);
                if (ChildSegments.items[0].isDirty) {
                    container.childPosition = null;
                }
            } else {
                container.index = 0;
            }
            // Only container-like kinds get here, because every other case has returned or thrown.
            container.Length = Offset2;
            return container;
        }

        /// <summary>
        /// Leaves the entry in place with a null value. GetData then returns its default, and
        /// GetNullableData returns null.
        /// </summary>
        protected void ClearData([Dalronia.CodeMarkers.Tracked] DataKey key) {
            int hash = cellMap.GetHashCode(key);
            int index = cellMap.FindEntry(key, hash);
            if (index != -1) {
                cellMap.Entries[index].value = null;
            }
        }

        /// <summary>
        /// A missing key and a stored null both give defaultValue. For example, MaxExtent on a
        /// fresh cell reads 0.0. A stored value of another type makes the cast throw.
        /// </summary>
        [Dalronia.CodeMarkers.Untracked]
        protected T GetData<T>([Dalronia.CodeMarkers.Tracked] DataKey.Key<T> key, [Dalronia.CodeMarkers.Untracked] T defaultValue) {
            int hash = cellMap.GetHashCode(key);
            int index = cellMap.FindEntry(key, hash);
            if (index == -1) {
                return defaultValue;
            }
            return (T)(cellMap.Entries[index].value ?? (object)defaultValue);
        }

        /// <summary>
        /// A missing entry or a null value gives null. Otherwise the boxed struct is unboxed, which
        /// throws if the stored type differs.
        /// </summary>
        [Dalronia.CodeMarkers.Untracked]
        protected T? GetNullableData<T>([Dalronia.CodeMarkers.Tracked] DataKey.Key<T> key) where T : struct {
            int hash = cellMap.GetHashCode(key);
            int index = cellMap.FindEntry(key, hash);
            if (index == -1) {
                return null;
            }
            return (T?)cellMap.Entries[index].value;
        }

        /// <summary>
        /// Inserts or overwrites, using the hash computed once for both the lookup and the add.
        /// </summary>
        public void SetData<T>([Dalronia.CodeMarkers.Tracked] DataKey.Key<T> key, [Dalronia.CodeMarkers.Untracked] T value) {
            int hash = cellMap.GetHashCode(key);
            int index = cellMap.FindEntry(key, hash);
            if (index == -1) {
                cellMap.AddEntry(hash, key, value);
                return;
            }
            cellMap.Entries[index].value = value;
        }

        /// <summary>
        /// A null argument is stored as a present entry with a null value, not as a removal.
        /// </summary>
        protected void SetNullableData<T>([Dalronia.CodeMarkers.Tracked] DataKey.Key<T> key, [Dalronia.CodeMarkers.Untracked] T? value) where T : struct {
            int hash = cellMap.GetHashCode(key);
            int index = cellMap.FindEntry(key, hash);
            if (index == -1) {
                cellMap.AddEntry(hash, key, value.HasValue ? (object)value.Value : null);
                return;
            }
            cellMap.Entries[index].value = value.HasValue ? (object)value.Value : null;
        }

        /// <summary>
        /// Runs only in the default mode and only for cells with content. Pending slots are kept on
        /// the root stage's owner, keyed by element id. Each slot gets a layout that is resolved
        /// under this cell with a cloned state, arranged as a block and added to ChildSegments. The
        /// key is then removed, so a slot list is handled once.
        /// </summary>
        internal void ProcessPendingSlots(LayoutState state) {
            if ((state.mode == default(LayoutAction)) && (Content2 != null)) {
                Dalronia.Collections.ChainedDictionary<int, List<ContentSlot>> pending = ((CellLayout)state.Kind.RootStage.Owner).GetData<Dalronia.Collections.ChainedDictionary<int, List<ContentSlot>>>(DataKey.PendingSlots, null);
                if ((pending != null) && (pending.ContainsKey(Content2.ElementId))) {
                    List<ContentSlot> list = pending[Content2.ElementId];
                    foreach (ContentSlot slot in list) {
                        Dalronia.Formatting.Contents.ContentElement element = slot.Position.Element.ParentElement;
                        if (slot.Position.Element.ParentElement.Options.IsInline) {
                            // When the slot's parent element is inline, a new Row element is
                            // created and used in its place. It has an empty child list, is
                            // parented to this cell's content and targets the same element as the
                            // original.
                            element = new Dalronia.Formatting.Contents.ContentElement(element.SourceNode, style, Content2, new List<Dalronia.Formatting.Contents.ContentElement>(), ElementKind.Row, new Dalronia.Formatting.Contents.ContentKind(element.Options.Target, true, false, false));
                        }
                        Dalronia.Formatting.Contents.Positions.Position position = element.CreatePosition(null, null);
                        bool flag = false;
                        // The clone flag is true only when this cell is a Container or a Wrapper.
                        switch (Definition.Kind) {
                            case ElementKind.Container:
                            case ElementKind.Wrapper:
                                flag = true;
                                break;
                        }
                        LayoutState childState = state.Clone(flag);
                        CellLayout area = position.Resolve(this, childState);
                        // Stored before ArrangeBlock so that ArrangeLinkedContent, which reads
                        // DataKey.StartPosition, begins at the slot's own position and not at a
                        // fresh one.
                        area.SetData<Dalronia.Formatting.Contents.Positions.Position>(DataKey.StartPosition, slot.Position);
                        area.ArrangeBlock(childState, position, null);
                        ChildSegments.Add(area);
                    }
                    pending.Remove(Content2.ElementId);
                }
            }
        }

        /// <summary>
        /// Field, Container, Row and Block split through SplitTail, Fixed goes through ApplyMerge,
        /// and any other kind throws. The continuation is pushed past this cell. For example, an
        /// Offset2 of 10 and an After-side size of 40 give the new cell an Offset2 of 50.
        /// </summary>
        [Dalronia.CodeMarkers.Tracked]
        protected internal virtual CellLayout CreateContinuation([Dalronia.CodeMarkers.Tracked] StageRecord record) {
            CellLayout area;
            switch (Definition.Kind) {
                case ElementKind.Field:
                case ElementKind.Container:
                case ElementKind.Row:
                case ElementKind.Block:
                    area = SplitTail(record);
                    break;
                case ElementKind.Fixed:
                    area = ApplyMerge(record);
                    break;
                default:
                    throw new System.InvalidOperationException();
            }
            area.Offset2 = Offset2 + Extents.baseValues.SizeAt(Parent.Span.After);
            return area;
        }

        /// <summary>
        /// Only Measure and Arrange are accepted. A throwaway state is built with a single range as
        /// wide as available, and the stage stack has infinite height so nothing breaks along the
        /// block axis. The result is that range's End-side size after the arrange.
        /// </summary>
        protected internal double MeasureExtent(LayoutAction action, bool stepwise, double available) {
            if ((action != LayoutAction.Measure) && (action != LayoutAction.Arrange)) {
                throw new System.InvalidOperationException();
            }
            LayoutState state = new LayoutState();
            Dalronia.Formatting.Contents.Positions.Position position = Content2.CreatePosition(null, state);
            ExpandableRange range = new ExpandableRange(null, Span.Start, null, 0.0, null, available);
            // Left and right runs share one range object, and the current run is built on top of
            // it, so the arrange widens this shared range and the final SizeAt reads it.
            state.rightRun = state.leftRun = range;
            state.currentRun = new ExpandableRange(range, Span.Start, range, 0.0, range, 0.0);
            state.mode = action;
            state.Kind = new StageStack(double.PositiveInfinity, false);
            // In stepwise mode ArrangeDispatch repeats for as long as position.Overlaps(null) is
            // true. Otherwise a single ArrangeBlock call covers everything.
            if (stepwise) {
                while (position.Overlaps(null)) {
                    ArrangeDispatch(state, position, null);
                }
            } else {
                ArrangeBlock(state, position, null);
            }
            return range.SizeAt(Span.End);
        }

        /// <summary>
        /// Kept in cellMap and null until assigned.
        /// </summary>
        public List<CellLayout> Children {
            get { return this.GetData<List<CellLayout>>(DataKey.Children, null); }
            set { this.SetData<List<CellLayout>>(DataKey.Children, value); }
        }

        /// <summary>
        /// Reads 0.0 until a value has been set.
        /// </summary>
        public double MaxExtent {
            get { return this.GetData<double>(DataKey.MaxExtentKey, 0.0); }
            set { this.SetData<double>(DataKey.MaxExtentKey, value); }
        }

        /// <summary>
        /// The first call sets up the placement state. Left and right runs share one clone of the
        /// base values, the current run is a separate clone, the stack is limited to the After-side
        /// size, and Flagged is taken from Owner.IsAdjustable. Theme is recorded only on that first
        /// call.
        /// </summary>
        protected internal virtual void ArrangePositions([Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Contents.FormatContent content, [Dalronia.CodeMarkers.Tracked] Dalronia.Formatting.Contents.Positions.PositionInfo start, [Dalronia.CodeMarkers.Untracked] Dalronia.Formatting.Contents.Positions.PositionInfo end) {
            TableContext context = RenderState;
            if (context == null) {
                PassState = context = new TableContext();
            }
            if (context.Placement == null) {
                context.Placement = new LayoutState();
                context.Placement.leftRun = (context.Placement.rightRun = Extents.baseValues.Clone());
                context.Placement.currentRun = Extents.baseValues.Clone();
                context.Placement.mode = LayoutAction.Format;
                context.Placement.Kind = new StageStack(Extents.baseValues.SizeAt(Span.After), false);
                context.Placement.Kind.Flagged = Owner.IsAdjustable;
                context.Placement.Kind.Begin(this, Span.After);
                context.Theme = content;
            }
            // A deferred start that is not at its end is not laid out. The call marks overflow,
            // clears the deferral and returns, so the next call proceeds normally.
            if ((!start.AtEnd) && start.IsDeferred) {
                context.HasOverflow = true;
                start.IsDeferred = false;
                return;
            }
            LayoutResult result;
            // Before building each new root layout, the previous one is closed: its pending state
            // is reset, its line extent is appended to the top stage and its stage is ended. The
            // loop goes on while no relayout is requested, Propagate is not set and start still
            // overlaps end.
            do {
                if (context.Parent != null) {
                    context.Parent.ResetPending(context.Placement);
                    context.Placement.Kind.TopStage.Content.Append(context.Parent.LineState.Extent, false);
                    context.Placement.Kind.End(context.Parent);
                    context.Parent = null;
                }
                context.Parent = style.BuildLayout(start.Element, this, context.Placement, start, ElementKind.Root);
                ChildSegments.Add(context.Parent);
                result = context.Parent.ArrangeCells(start, end);
                context.Placement.Kind.Begin(context.Parent, Span.After);
            } while ((!context.NeedsRelayout) && ((result & LayoutResult.Propagate) == 0) && (start.Overlaps(end)));
            // BreakLoop marks overflow and leaves the last root layout open.
            if ((result & LayoutResult.BreakLoop) != 0) {
                context.HasOverflow = true;
                return;
            }
            // A stop, or a last root layout that produced more than one child segment, requests a
            // relayout.
            if (((result & LayoutResult.Stopped) != 0) || (context.Parent.ChildSegments.Count > 1)) {
                context.NeedsRelayout = true;
                return;
            }
            // Reaching the end of the content also requests a relayout. In every return path
            // context.Parent stays open until FinishArrange closes it.
            if (start.AtEnd) {
                context.NeedsRelayout = true;
            }
        }

        /// <summary>
        /// Does nothing when no root layout was built, and then no child is processed either.
        /// Otherwise it closes the last root layout and this cell's stage. Alignment 1 shifts block
        /// children by half the slack and alignment 2 by all of it. For example, an After size of
        /// 100 with content of 60 shifts by 20 or 40. A compact context uses 0, which means no
        /// shift.
        /// </summary>
        private void FinishArrange() {
            TableContext context = RenderState;

            if (context.Parent != null) {
                context.Placement.Kind.TopStage.Content.Append(context.Parent.LineState.Extent, false);
                context.Placement.Kind.End(context.Parent);
                context.Placement.Kind.End(this);
                int align = (context.IsCompact ? 0 : GetAlignKind());

                if ((align == 1) || (align == 2)) {
                    double shift = Extents.baseValues.SizeAt(Span.After);
                    shift = (shift - context.Placement.Kind.RootStage.Content[true, true].GetLength(0.0));
                    switch (align) {
                        case 1:
                            shift = shift / 2.0;
                            break;

                        case 2:
                            break;

                        default:
                            shift = 0;
                            break;
                    }
                    // Trim runs on both branches after the alignment has been worked out.
                    context.Placement.Kind.Trim(0.0);
                    if (shift != 0) {
                        foreach (CellLayout item in childGrid) {
                            if (item.Definition.IsBlock) {
                                item.Offset += shift;
                            }
                        }
                    }
                } else {
                    context.Placement.Kind.Trim(0.0);
                }
                // Each child is given this cell's Origin and a direction of 0 on the span axis.
                foreach (CellLayout area in childGrid) {
                    area.Process(Origin, Dalronia.Formatting.Layout.Direction.Create(0, Span.Axis));
                }
            }
        }

        /// <summary>
        /// Only definitions with inline content can do this. Any other definition throws
        /// InvalidOperationException.
        /// </summary>
        public LayoutResult ArrangeInlineContent(LayoutState state, Dalronia.Formatting.Contents.Positions.Position start, Dalronia.Formatting.Contents.Positions.Position limit) {
            if (Definition.HasInlineContent) {
                return ArrangeInline(state, start, limit);
            }
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Lays out the element that this cell's content targets, and does nothing when there is
        /// none. It starts at the position stored under DataKey.StartPosition, for example by
        /// ProcessPendingSlots, or else at a fresh one. The limit is null, and the resolved cell
        /// must accept inline content or ArrangeInlineContent throws.
        /// </summary>
        private void ArrangeLinkedContent(LayoutState state) {
            Dalronia.Formatting.Contents.ContentElement element = ((Dalronia.Formatting.Contents.ContentElement) Content2.Options.Target);
            if (element == null) {
                return;
            }
            Dalronia.Formatting.Contents.Positions.Position data = this.GetData<Dalronia.Formatting.Contents.Positions.Position>(DataKey.StartPosition, null) ?? element.CreatePosition(null, state);
            Dalronia.Formatting.Contents.Positions.Position limit = null;

            CellLayout area = data.Resolve(this, state);
            area.ArrangeInlineContent(state, data, limit);
            ChildSegments.Add(area);
        }

        /// <summary>
        /// Moves start to limit without laying anything out, and reports the content as done and
        /// handled. Definitions that are not skippable throw.
        /// </summary>
        private LayoutResult SkipContent(LayoutState state, Dalronia.Formatting.Contents.Positions.Position start, Dalronia.Formatting.Contents.Positions.Position limit) {
            if (!Definition.IsSkippable) {
                throw new System.InvalidOperationException();
            }
            start.Apply(limit);
            return LayoutResult.Done | LayoutResult.Handled;
        }

        /// <summary>
        /// The default has no offsets, since every side is NaN, and uses the parent's origin and
        /// base values as the bounds. Overrides can supply real offsets, which MeasureLayout then
        /// applies.
        /// </summary>
        protected virtual LayoutContent ResolvePosition(out LayoutContent offsets, out Position origin, LayoutState state) {
            offsets = new LayoutContent(double.NaN);
            origin = Parent.Origin;
            return Parent.Extents.baseValues;
        }

        /// <summary>
        /// Set by the first run of MeasureLayout.
        /// </summary>
        public bool IsMeasured {
            get { return this.GetData<bool>(DataKey.Measured, false); }
        }

        protected virtual void OnBeforeArrange(LayoutState state) {
        }

        /// <summary>
        /// The first call does the full measure. Later calls only re-resolve the origin, using the
        /// Before offset when it is set and otherwise the After offset, and likewise Start before
        /// End. For example, an origin of 0, a margin of 5, a bound of 10 and an offset of 3 give 0
        /// - 5 + 10 - 3 = 2.
        /// </summary>
        private void MeasureLayout(LayoutState outer) {
            if (IsMeasured) {
                LayoutContent offsets;
                LayoutContent bounds = ResolvePosition(out offsets, out Origin, outer);
                if (!double.IsNaN(offsets[Span.Before])) {
                    Origin[Span.Before] = Origin[Span.Before] - Extents.ComputedMargins[Span.Before] + bounds[Span.Before] - offsets[Span.Before];
                } else if (!double.IsNaN(offsets[Span.After])) {
                    Origin[Span.After] = Origin[Span.After] - Extents.ComputedMargins[Span.After] + bounds[Span.After] - offsets[Span.After];
                }
                if (!double.IsNaN(offsets[Span.Start])) {
                    Origin[Span.Start] = Origin[Span.Start] - Extents.ComputedMargins[Span.Start] + bounds[Span.Start] - offsets[Span.Start];
                } else if (!double.IsNaN(offsets[Span.End])) {
                    Origin[Span.End] = Origin[Span.End] - Extents.ComputedMargins[Span.End] + bounds[Span.End] - offsets[Span.End];
                }
            } else {
                // Set before any layout runs, so a MeasureLayout call reached during the arrange
                // below takes the cheap branch.
                this.SetData<bool>(DataKey.Measured, true);
                LayoutState state = new LayoutState();
                if (outer != null) {
                    state.currentRun = outer.currentRun.Clone();
                }

                LayoutContent offsets;
                SideMap<Interval> axes = AxisValues;
                // Applies each kind's own size rules to the axis intervals before the bounds are
                // resolved.
                switch (Definition.Kind) {
                    case ElementKind.Container:
                        ClampExtent(axes);
                        break;
                    case ElementKind.Fixed:
                        ResolveEndPosition(axes, state);
                        break;
                    case ElementKind.Image:
                        ResolveImageAxes(axes, state);
                        break;
                }
                // Both runs share one clone of the resolved bounds, and the current run gets its
                // own copy so it can be narrowed separately.
                state.leftRun = (state.rightRun = ResolvePosition(out offsets, out Origin, outer).Clone());
                state.currentRun = state.leftRun.Clone();
                state.mode = LayoutAction.Format;
                state.Kind = new StageStack(double.PositiveInfinity, false);
                // Narrows the current run on each side. A star margin measures from the right run
                // and subtracts only the margin and the offset. Other margins measure from the
                // left run and also subtract insets and padding. An offset of NaN counts as 0.
                foreach (Edge side in Axes.All) {
                    double length = double.IsNaN(offsets[side]) ? 0.0 : offsets[side];
                    LengthMargin margin = (LengthMargin) Extents.marginValues[side];
                    if (margin.IsStar) {
                        state.currentRun.ShiftValue(state.rightRun, -margin.Length - length, side);
                    } else {
                        state.currentRun.ShiftValue(state.leftRun, -margin.Length - Extents.GetInsets(side).Length - Extents.GetPadding(side).Length - length, side);
                    }
                }
                foreach (Edge side in Axes.All) {
                    Extents[side] = state.currentRun[side];
                }
                // The After-side size before layout, kept so any later growth can be moved onto
                // the Before edge.
                double length1 = state.currentRun.SizeAt(Span.After);
                // The width is applied to the End edge unless an End offset anchors it, in which
                // case it goes to the Start edge.
                Edge sizeSide = double.IsNaN(offsets[Span.End]) ? Span.End : Span.Start;
                foreach (Edge side in new Edge[] {
                    Span.End,
                    Span.After
                }) {
                    // When no explicit size is set but the offsets give a size on that side, the
                    // current base size is used, clamped into the interval. For example, 120 with
                    // a maximum of 100 gives 100.
                    if (double.IsNaN(axes[side].Value) && (!double.IsNaN(offsets.SizeAt(side)))) {
                        double size = Extents.baseValues.SizeAt(side);
                        if (size < axes[side].Minimum) {
                            size = axes[side].Minimum;
                        }
                        if (size > axes[side].Maximum) {
                            size = axes[side].Maximum;
                        }
                        axes[side].Value = size;
                    }
                }

                // An explicit width comes first, then the maximum if the base is wider, then the
                // minimum if it is narrower. The edge is set to that width minus the opposite
                // edge. For example, 200 with an opposite edge of 10 gives 190.
                if (!double.IsNaN(axes[Span.End].Value)) {
                    Extents[sizeSide] = axes[Span.End].Value - Extents[Axes.Opposite(sizeSide)];
                    state.currentRun[sizeSide] = axes[Span.End].Value - state.currentRun[Axes.Opposite(sizeSide)];
                } else if (Extents.baseValues.SizeAt(sizeSide) > axes[Span.End].Maximum) {
                    Extents[sizeSide] = axes[Span.End].Maximum - Extents[Axes.Opposite(sizeSide)];
                    state.currentRun[sizeSide] = axes[Span.End].Maximum - state.currentRun[Axes.Opposite(sizeSide)];
                } else if (Extents.baseValues.SizeAt(sizeSide) < axes[Span.End].Minimum) {
                    Extents[sizeSide] = axes[Span.End].Minimum - Extents[Axes.Opposite(sizeSide)];
                    state.currentRun[sizeSide] = axes[Span.End].Minimum - state.currentRun[Axes.Opposite(sizeSide)];
                }

                // The content is arranged inside this cell's own stage, and the stage's length is
                // read before the stage is ended and trimmed.
                state.Kind.Begin(this, Span.After);
                Dalronia.Formatting.Contents.Positions.Position position = Content2.CreatePosition(null, state);
                OnBeforeArrange(state);
                ArrangeDispatch(state, position, null);
                double extent = state.Kind.TopStage.Content.GetLength(-1.0);
                state.Kind.End(this);
                state.Kind.Trim(0.0);
                // Kinds other than Container that have no inline content are placed from 0. The
                // others start at the current run's Before edge and subtract it from the extent.
                if ((Definition.Kind != ElementKind.Container) && (!(Definition.HasInlineContent))) {
                    ApplyPlacement(Offset, 0.0, extent, Span.After, -1.0);
                } else {
                    ApplyPlacement(Offset, state.currentRun[Span.Before], extent - state.currentRun[Span.Before], Span.After, -1.0);
                }

                // Moves the origin by how far the current run's Before and Start edges moved from
                // the base values.
                Origin[Span.Before] = Origin[Span.Before] - Extents.baseValues[Span.Before] + state.currentRun[Span.Before];
                Origin[Span.Start] = Origin[Span.Start] - Extents.baseValues[Span.Start] + state.currentRun[Span.Start];

                // Inline cells whose After edge is still unresolved take it from the root stage's
                // content length minus the Before edge.
                if ((Definition.HasInlineContent) && (double.IsNaN(Extents[Span.After]))) {
                    Extents[Span.After] = state.Kind.RootStage.Content[false, false].GetLength(-1.0) - Extents[Span.Before];
                }

                // When the After size changed and the cell is anchored only by an After offset,
                // the difference is moved onto the Before edge. For example, 50 growing to 80 adds
                // 30 to Before and takes 30 from After.
                if ((length1 != Extents.baseValues.SizeAt(Span.After)) && (double.IsNaN(offsets[Span.Before])) && (!double.IsNaN(offsets[Span.After]))) {
                    length1 = Extents.baseValues.SizeAt(Span.After) - length1;
                    Extents[Span.Before] += length1;
                    Extents[Span.After] -= length1;
                }
            }
        }

        /// <summary>
        /// Uses the copy constructor, so the clone inherits its selective copy of cellMap.
        /// </summary>
        protected virtual CellLayout Clone() {
            return new CellLayout(this);
        }

        /// <summary>
        /// Built on first read from GetAnchorOffsets and cached in cellMap. An override that
        /// returns something other than a SideMap&lt;Interval&gt; makes the cast throw.
        /// </summary>
        [Dalronia.CodeMarkers.Tracked]
        public virtual SideMap<Interval> AxisValues {
            get {
                SideMap<Interval> values = this.GetData<SideMap<Interval>>(DataKey.AxisValues, null);
                if (values == null) {
                    this.SetData<SideMap<Interval>>(DataKey.AxisValues, (values = (SideMap<Interval>)GetAnchorOffsets()));
                }
                return values;
            }
            set { this.SetData<SideMap<Interval>>(DataKey.AxisValues, value); }
        }

        /// <summary>
        /// Two NaN intervals, which MeasureLayout reads as "no explicit size".
        /// </summary>
        public virtual IMutableSideValues<Interval> GetAnchorOffsets() {
            return new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));
        }

        /// <summary>
        /// Setting null keeps an entry with a null value, and the getter then returns null.
        /// </summary>
        public virtual Position? ExplicitOrigin {
            get { return this.GetNullableData<Position>(DataKey.Anchor); }
            set { this.SetNullableData<Position>(DataKey.Anchor, value); }
        }

        /// <summary>
        /// Field and Fixed pass true as the third argument to BuildRunInfo, and Field also extends
        /// the range by 0.0. Every other kind passes false.
        /// </summary>
        public Range ProvideRange(Edge side, bool inner) {
            Range range;
            switch (Definition.Kind) {
                case ElementKind.Field:
                    range = this.Extents.BuildRunInfo(side, inner, true);
                    range.Extend(0.0, true);
                    break;
                case ElementKind.Fixed:
                    range = this.Extents.BuildRunInfo(side, inner, true);
                    break;
                default:
                    range = this.Extents.BuildRunInfo(side, inner, false);
                    break;
            }
            return range;
        }

        public virtual void AdjustMode(ref LengthConstraint constraint) {
        }

        /// <summary>
        /// Only Page cells merge their measured size into the constraint, and only when one is
        /// available.
        /// </summary>
        public virtual void ValidateMode(ref LengthConstraint constraint) {
            if (Definition.Kind != ElementKind.Page) {
                return;
            }
            LengthConstraint? measured = MeasuredSize;
            if (measured.HasValue) {
                constraint.Merge(measured.Value);
            }
        }

        public virtual void FinalizeMode(ref LengthConstraint constraint) {
        }

        /// <summary>
        /// For the default kind, the Start and End margins on the parent's span are replaced with
        /// stacked margins. Their lengths come from the current line's extent, as selected by the
        /// Dirty flags, and are evaluated against offset. Extents.Prepare runs for every kind.
        /// </summary>
        public void PrepareBorders() {
            if (Definition.Kind == default(ElementKind)) {
                Range.Data data = (CurrentLine.Extent[Dirty[Parent.Span.Start], Dirty[Parent.Span.End]]);
                if (data.OppositeInner != null) {
                    Extents.marginValues[Parent.Span.Start] = new StackedMargin(RangeUtil.Create(data.OppositeInner.GetLength(offset), data.OppositeInner.Unit, false));
                }
                if (data.OwnInner != null) {
                    Extents.marginValues[Parent.Span.End] = new StackedMargin(RangeUtil.Create(data.OwnInner.GetLength(offset), data.OwnInner.Unit, false));
                }
            }
            Extents.Prepare(Dirty);
        }

        /// <summary>
        /// A scale of -1.0 keeps offset as it is. Each kind then sets Offset and, for most kinds,
        /// the two edges along side from leading and trailing.
        /// </summary>
        public void ApplyPlacement(double start, double leading, double trailing, Edge side, double scale) {
            offset = scale == -1.0 ? offset : scale;
            switch (Definition.Kind) {
                // Page ignores leading and trailing and offsets by its own Before edge.
                case ElementKind.Page:
                    Offset = start + Extents[Span.Before];
                    return;

                // After setting its own edges, the table walks the start anchor, FormatState and
                // the end anchor in that order, skipping nulls. rowOffset starts at minus the
                // route extent and keeps adding row heights across all three grids.
                case ElementKind.Fixed:
                    Offset = start;
                    Extents[Axes.Opposite(side)] = leading;
                    Extents[side] = trailing;
                    Dalronia.Formatting.Contents.TableContent table = (Dalronia.Formatting.Contents.TableContent) Content2.Children2;
                    double rowOffset = 0;

                    rowOffset -= table.Route.Extent;
                    CellGrid[] grids = new CellGrid[3];
                    grids[0] = table.Route.StartAnchor;
                    grids[1] = FormatState;
                    grids[2] = table.Route.EndAnchor;
                    int g;
                    for (g = 0; g < grids.Length; g++) {
                        if (grids[g] != null) {
                            CellGrid grid = grids[g];
                            int row;
                            for (row = grid.FirstRow; row < grid.FirstRow + grid.RowCount; row++) {
                                int column;
                                for (column = 0; column < grid.Columns; column++) {
                                    GridCell<CellLayout> cell = grid[row, column];
                                    // Only the grid slot where a cell begins is handled, so a
                                    // spanning cell is placed once. Its height is the sum of its
                                    // spanned rows. For example, spanned rows of 12 and 8 give 20.
                                    if ((cell != null) && (cell.Row == row) && (cell.Column == column)) {
                                        cell.Item.GetData<StageStack>(DataKey.Constraint, null).Trim(0);
                                        double height = 0;
                                        int spannedRow = cell.Row;
                                        for (; spannedRow < cell.Row + cell.RowSpan; spannedRow++) {
                                            height += grid.GetHeight(spannedRow);
                                        }

                                        // A positive weight moves the cell's block children down
                                        // by that amount.
                                        if (cell.Weight > 0) {
                                            foreach (CellLayout area in cell.Item.ChildAreas) {
                                                if (area.Definition.IsBlock) {
                                                    area.Offset += cell.Weight;
                                                }
                                            }
                                        }

                                        // A cell whose span After side matches this cell's is
                                        // placed recursively, with the Before-edge change as
                                        // leading and the height plus the After-edge change as
                                        // trailing. Any other cell has its After edge and Offset
                                        // set directly.
                                        if (cell.Item.Span.After == Span.After) {
                                            cell.Item.ApplyPlacement(rowOffset, cell.Item.Extents[Span.Before] - cell.Item.Extents.BaseValues[Span.Before], height + cell.Item.Extents[Span.After] - cell.Item.Extents.BaseValues[Span.After], Span.After, -1.0);
                                        } else {
                                            cell.Item.Extents[Span.After] = height + cell.Item.Extents[Span.After] - cell.Item.Extents.BaseValues.SizeAt(Span.After);
                                            cell.Item.Offset = rowOffset + cell.Item.Extents.BaseValues[Span.Before];
                                        }
                                    }
                                }

                                // Added for every row, including rows where no cell begins.
                                rowOffset += grid.GetHeight(row);
                            }
                        }
                    }
                    break;

                // The edges are set only along the After side or under a Fixed parent. Along any
                // other side, the offset also adds the opposite edge.
                case ElementKind.Container:
                    Offset = start;
                    if ((Span.After == side) || (Parent.Definition.Kind == ElementKind.Fixed)) {
                        Extents[Axes.Opposite(side)] = leading;
                        Extents[side] = trailing;
                    }
                    if (Span.After != side) {
                        Offset = Offset + Extents[Axes.Opposite(side)];
                    }
                    break;

                // Each child segment's measure stack is trimmed. The segment's Before edge is set
                // to 0 and its After edge to that slot's root extent, so LineState.Slots must hold
                // at least as many entries as ChildSegments.
                case ElementKind.Root:
                    Offset = start;
                    Extents[Axes.Opposite(side)] = leading;
                    Extents[side] = trailing;
                    for (int i = 0; i < ChildSegments.Count; i++) {
                        LineState.Slots[i].Measure.Trim(0);
                        ChildSegments[i].Extents[Span.Before] = 0;
                        ChildSegments[i].Extents[Span.After] = LineState.Slots[i].Measure.RootStage.Extent[true, true].GetLength(0);
                    }
                    break;

                default:
                    Offset = start;
                    Extents[Axes.Opposite(side)] = leading;
                    Extents[side] = trailing;
                    break;
            }
        }

        /// <summary>
        /// Sets offset directly, and unlike ApplyPlacement it can store -1.
        /// </summary>
        public void Scale(double value) {
            offset = value;
        }

        /// <summary>
        /// The processing context is the one held by the style's Host.
        /// </summary>
        public Dalronia.Publisher.Rendering.IProcessingContext Canvas {
            get { return style.Host; }
        }

        /// <summary>
        /// Visible unless an override says otherwise.
        /// </summary>
        protected virtual bool IsVisible {
            get { return true; }
        }

        /// <summary>
        /// No outline unless an override builds one.
        /// </summary>
        protected virtual Dalronia.Drawing.Graphics.ClipRegion CreateOutline(Position origin) {
            return null;
        }

        /// <summary>
        /// No style box unless an override builds one.
        /// </summary>
        internal virtual Dalronia.Xml.Styles.Style BuildStyleBox() {
            return null;
        }
    }
}
