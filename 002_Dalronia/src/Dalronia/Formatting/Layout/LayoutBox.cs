/*
 * Lays out one content element as a box inside its parent and records where its content lands.
 * Arrange is the main entry. It resolves the box's inline extent with ResolveConstraints and
 * AdjustPosition, then hands the content to a kind-specific routine through DispatchLayout. In
 * Format mode it brackets that work between Begin and End on context.document, and afterwards pads
 * the stage to a fixed Extent or to the display-alignment target with spacer nodes. MeasureExtent
 * reuses the same path in MinWidth or MaxWidth mode against a throwaway Solver to read a width.
 * ArrangeContent places a box on its own, with a full layout on the first call and only an Origin
 * update afterwards. Per-box values such as Extent, Constraint and Boxes are read and written
 * through GetData and SetData, keyed by DataKeys.
 */
using System;
using System.Collections.Generic;

using Dalronia.Collections;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Xml;
using Dalronia.CodeMarkers;

namespace Dalronia.Formatting.Layout
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using CellOffset = Dalronia.Vector;
	using SideFlags = Dalronia.Alignment2;
	using Measure = Dalronia.SideHelper;
	using ArrangeRequest = Dalronia.Formatting.EdgeValues;
	using ArrangeContext = Dalronia.Formatting.ContextState;
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	using Include = Dalronia.CodeMarkers.UntrackedAttribute;
	using WidthMode = Dalronia.Formatting.FormatOption;
	using RangeItem = Dalronia.Interval;
	using SplitPoint = Dalronia.Formatting.Layout.SplitRequest;
	using Boundary = Dalronia.FlowNode;
	using TableStyle = Dalronia.Formatting.BoxModel;
	using LayoutScope = Dalronia.Formatting.Layout.ChildCollection2;
	using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
	using TableContentPosition = Dalronia.Formatting.Contents.Positions.Fo.TableContentPosition;
    internal partial class LayoutBox : FormatNode.AreaBase
    {
        /// <summary>
        /// Sentinel cast from -1 that Arrange holds in its local side variable until Format mode
        /// replaces it with the root stage's side.
        /// </summary>
        public const Side NoPosition = (Side)(-1);

        /// <summary>
        /// Set from the arrange position's offset, and subtracted from the constraint min, max and
        /// value when Arrange sizes the stage. CreateChild passes it on, increased by this box's
        /// content size along the parent's After side.
        /// </summary>
        protected internal double BaseOffset;
        protected internal readonly IXmlNode Source;
        [Include]
        protected internal LayoutBox Parent;
        protected internal readonly ContentElement Content2;
        [Buffer]
        protected internal readonly ContentLayoutBase Options;
        [Buffer]
        protected internal readonly TableStyle Offsets;
        /// <summary>
        /// True when Arrange was entered at a position that is not at the start of the content.
        /// </summary>
        private bool IsDeferred;
        /// <summary>
        /// Captured after DispatchLayout has advanced the position, so it reflects whether layout
        /// reached the end.
        /// </summary>
        private bool IsReversed;
        [Buffer]
        protected internal readonly Direction Edges;
        [Buffer]
        protected internal readonly ElementDescriptor Style;
        /// <summary>
        /// Receives the leading space when this box owns the root stage, and is later passed to
        /// Place in ArrangeContent.
        /// </summary>
        public double ExtraSpacing;
        private double TrailingSpace;
        [Buffer]
        private LayoutScope children;
        [Buffer]
        private readonly TagMap<DataKeys, object> attachedData;
        protected object CachedData;
        private double ScratchValueA;
        private double ScratchValueB;
        private double ScratchValueC;
        private static double DefaultScratch;
        private double ScratchValueD;

        /// <summary>
        /// Fixes the box's inline extent along the parent's Start and End sides before its content
        /// is laid out, and throws when the style does not accept children. The borders are trimmed
        /// first, then the kind-specific constraint step runs, then Format mode applies parent
        /// alignment. The context's current element then supplies the start and end offsets, and
        /// AdjustPosition makes up any gap between that size and the clamped extent.
        /// </summary>
        protected virtual void ResolveConstraints([Buffer] ArrangeContext context)
        {
            if (!Style.AcceptsChildren)
            {
                throw new InvalidOperationException();
            }
            Direction direction = Parent.Edges;
            IMutableSideValues<RangeItem> constraints = Constraints;
            Offsets.TrimBorder(context, direction.Start);
            Offsets.TrimBorder(context, direction.End);
            // Only Container, Placeholder and Image kinds refine the constraints here; every other
            // kind keeps them as they stand.
            if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Container)
            {
                ApplyWidthLimits(constraints);
            }
            else if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Placeholder)
            {
                ArrangeTable(constraints, context);
            }
            else if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Image)
            {
                ResolveAutoSize(constraints, context);
            }
            if (context.mode == WidthMode.Format)
            {
                ApplyParentAlignment(context, constraints);
            }
            // Copying happens after ApplyParentAlignment, because that call may move the current
            // element's start and end.
            Offsets[direction.Start] = context.currentElement[direction.Start];
            Offsets[direction.End] = context.currentElement[direction.End];
            // The extent starts as the current content size, is replaced by an explicit End value,
            // and is then clamped to min and then max, so max wins when the two conflict. For
            // example, a size of 120 with min 50 and max 100 gives 100.
            double extent = Offsets.content.GetSize(direction.Start);
            if (!double.IsNaN(constraints[direction.End].Value))
            {
                extent = constraints[direction.End].Value;
            }
            if (extent < constraints[direction.End].min)
            {
                extent = constraints[direction.End].min;
            }
            if (extent > constraints[direction.End].max)
            {
                extent = constraints[direction.End].max;
            }
            // A NaN value leaves the After offset undetermined, to be filled in later by layout.
            if (double.IsNaN(constraints[direction.After].Value))
            {
                Offsets[direction.After] = double.NaN;
            }
            else
            {
                Offsets[direction.After] = constraints[direction.After].Value;
            }
            AdjustPosition(context, extent);
        }

        /// <summary>
        /// Grows or shrinks one inline side so that the content size equals the given extent, and
        /// does nothing when they already match. End is moved by default. Start is moved instead
        /// for a terminal box whose constraint's active layer lacks the End bit, or when this box's
        /// After equals the parent's Before and ShouldSkipSpacing agrees. For example, content 80
        /// with extent 100 adds 20 to that side.
        /// </summary>
        protected virtual void AdjustPosition(ArrangeContext context, double extent)
        {
            Direction direction = Parent.Edges;
            if (extent != Offsets.content.GetSize(direction.Start))
            {
                Side side = direction.End;
                if (Style.IsTerminal && ((int)Constraint.ActiveLayer & (int)side) == 0)
                {
                    side = direction.Start;
                }
                if (Edges.After == direction.Before && ShouldSkipSpacing())
                {
                    side = direction.Start;
                }
                // The same difference is applied to the context's current element, so later
                // siblings see the new size.
                Offsets[side] += extent - Offsets.content.GetSize(side);
                if (context.mode == WidthMode.Format)
                {
                    context.currentElement[side] += extent - context.currentElement.GetSize(side);
                    return;
                }
                ((Boundary)context.currentElement).Expand(extent - context.currentElement.GetSize(side), side);
            }
        }

        /// <summary>
        /// Routes layout by content kind and casts the positions to the type that kind produces. A
        /// position of another type fails the cast, and unknown kinds throw. Container and Section
        /// share one overload, while Placeholder uses the table-position overload.
        /// </summary>
        protected virtual ArrangeResult DispatchLayout([Buffer] ArrangeContext context, [Buffer] ContentPosition position, [Include] ContentPosition end)
        {
            switch (Style.Kind)
            {
                case Dalronia.Formatting.Layout.ContentKind.Group:
                    return LayoutChildren(context, (ContainerPosition)position, (ContainerPosition)end, false);
                case Dalronia.Formatting.Layout.ContentKind.Container:
                case Dalronia.Formatting.Layout.ContentKind.Section:
                    return Arrange(context, (ContainerPosition)position, (ContainerPosition)end);
                case Dalronia.Formatting.Layout.ContentKind.Image:
                    return LayoutBlock(context, (LeafContentPosition)position, (LeafContentPosition)end);
                case Dalronia.Formatting.Layout.ContentKind.Inline:
                    return Layout(context, (LineContentPosition)position, (LineContentPosition)end);
                case Dalronia.Formatting.Layout.ContentKind.Block2:
                    return SplitContent(context, (LineContentPosition)position, (LineContentPosition)end);
                case Dalronia.Formatting.Layout.ContentKind.Placeholder:
                    return Arrange(context, (TableContentPosition)position, (TableContentPosition)end);
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Alignment mode for free space along the block axis: 0 puts it after the content, 1
        /// centres it, 2 puts it before, and -1 turns padding off in Arrange.
        /// </summary>
        protected internal virtual int GetDisplayAlign()
        {
            return 0;
        }

        /// <summary>
        /// Chooses the side the new stage grows along: After when going forward, End otherwise. The
        /// choice is kept when there is no root stage or when it matches or is parallel to the root
        /// stage's side. Otherwise the current stage's side is used, so a box whose flow runs
        /// across the root follows the stage it sits in.
        /// </summary>
        private Side PickAnchor(Solver solver, bool forward)
        {
            Side side = forward ? Edges.After : Edges.End;
            if (solver.RootStage == null || side == solver.RootStage.Side || Measure.AreParallel(side, solver.RootStage.Side))
            {
                return side;
            }
            return solver.currentStage.Side;
        }

        /// <summary>
        /// A positive result is stored under DataKeys.Clear and emitted as space ahead of the box
        /// in Arrange.
        /// </summary>
        protected virtual double GetLeadingSpace(ArrangeContext context)
        {
            return 0d;
        }

        /// <summary>
        /// Moves the box's start and end to the first free interval that SplitIntervals reports for
        /// its length. Without a root stage only terminal boxes continue, using their constraint's
        /// context. Image, Container and Placeholder kinds always continue, and other kinds only
        /// when terminal. The length is the content length unless the constraint on the root side
        /// has a value.
        /// </summary>
        protected virtual void ApplyParentAlignment(ArrangeContext context, IMutableSideValues<RangeItem> constraints)
        {
            ArrangeContext target = context;
            if (context.document.RootStage == null)
            {
                if (Style.IsTerminal)
                {
                    target = Constraint.Context;
                }
                else
                {
                    return;
                }
            }
            switch (Style.Kind)
            {
                case Dalronia.Formatting.Layout.ContentKind.Image:
                    break;
                case Dalronia.Formatting.Layout.ContentKind.Container:
                    break;
                case Dalronia.Formatting.Layout.ContentKind.Placeholder:
                    break;
                default:
                    if (!Style.IsTerminal)
                    {
                        return;
                    }
                    break;
            }
            double length = Content2.Length;
            if (!double.IsNaN(constraints[target.document.RootStage.Side].Value))
            {
                length = constraints[target.document.RootStage.Side].Value;
            }
            bool split;
            List<ArrangeRequest> intervals = SplitIntervals(target, length, out split, context.previousElement);
            if (intervals.Count > 0)
            {
                // Each side of the current element moves by the same delta as the previous
                // element. For example, a previous start of 10 and an interval start of 30 raise
                // the current start by 20 and set the previous start to 30.
                context.currentElement[Parent.Edges.Start] -= context.previousElement[Parent.Edges.Start] - intervals[0][Parent.Edges.Start];
                context.previousElement[Parent.Edges.Start] = intervals[0][Parent.Edges.Start];
                context.currentElement[Parent.Edges.End] -= context.previousElement[Parent.Edges.End] - intervals[0][Parent.Edges.End];
                context.previousElement[Parent.Edges.End] = intervals[0][Parent.Edges.End];
            }
        }

        /// <summary>
        /// Lays out this box from position up to end and returns the dispatch result, or Overflow
        /// and Handled when the solver stops during padding. In Format mode it opens a stage,
        /// optionally suspends the solver while content is laid out, then pads the stage to reach a
        /// target length before closing it. Deferred content is replayed ahead of the box's own
        /// content.
        /// </summary>
        public virtual ArrangeResult Arrange([Buffer] ArrangeContext context, [Buffer] ContentPosition position, [Include] ContentPosition end)
        {
            if (!Style.AcceptsChildren)
            {
                throw new InvalidOperationException();
            }
            BaseOffset = position.Offset;
            IsDeferred = !position.IsAtStart;
            IMutableSideValues<RangeItem> constraints = null;
            int firstPoint = -1;
            bool wasSuspended = context.document.Suspended;
            Side side = NoPosition;
            int displayAlign = -1;
            FormatNode stage = null;
            double leadingSpace = 0d;
            // Leading space is read before ResolveConstraints, which may change the context it
            // depends on.
            if (context.mode == WidthMode.Format)
            {
                leadingSpace = GetLeadingSpace(context);
            }
            ResolveConstraints(context);
            if (context.mode == WidthMode.Format)
            {
                if (leadingSpace > 0d)
                {
                    // The root stage's owner keeps the space as ExtraSpacing. Any other box emits
                    // it as a separate pass along the parent's After side, placed ahead of its own
                    // stage.
                    this.SetData<double>(DataKeys.Clear, leadingSpace);
                    if (context.document.RootStage.Owner == this)
                    {
                        ExtraSpacing = leadingSpace;
                    }
                    else
                    {
                        ArrangePass pass = new ArrangePass();
                        context.document.Begin(pass, Parent.Edges.After);
                        context.document.currentStage.Size.Extend(leadingSpace, false);
                        context.document.End(pass);
                    }
                }
                // Points added from this index on belong to this box, so only those are disabled
                // if the content overflows its target.
                firstPoint = context.document.Points.Count;
                stage = context.document.Begin(this, PickAnchor(context.document, true));
                side = context.document.RootStage.Side;
                constraints = Constraints;
                displayAlign = GetDisplayAlign();
                // Padding is skipped when the root-side constraint is NaN, when After runs across
                // that side, or when the display align is -1.
                if (constraints[side].IsNaN || (Edges.After != side && !Measure.AreParallel(Edges.After, side) || displayAlign == -1))
                {
                    constraints = null;
                }
                if (constraints != null)
                {
                    // Suspension lasts until the spacers have been added, and is then set back to
                    // the state saved in wasSuspended.
                    context.document.Suspended = true;
                    stage.GetWritable(side, true).Adjust(0d, false);
                    stage.GetWritable(side, false).Adjust(0d, false);
                    stage.GetWritable(Measure.Opposite(side), true).Adjust(0d, false);
                    stage.GetWritable(Measure.Opposite(side), false).Adjust(0d, false);
                }
            }
            else if (context.currentElement.GetSize(Edges.End) < 0d)
            {
                ((Boundary)context.currentElement).Expand(-context.currentElement.GetSize(Edges.End), Edges.End);
            }
            // In measuring modes a negative size along End has already been expanded back to zero
            // by this point. Replaying deferred content first places it ahead of this box's own
            // content.
            ReplayDeferred(context);
            ArrangeResult result = DispatchLayout(context, position, end);
            IsReversed = position.IsAtEnd;
            if (context.mode == WidthMode.Format)
            {
                // When Extent is stored and the box flows along the root side, any shortfall from
                // the current path length is filled with a constrained pass. For example, Extent
                // 200 with path 150 adds 50.
                double gap = 0d;
                if (Edges.After == context.document.RootStage.Side && attachedData.ContainsKey(DataKeys.Extent))
                {
                    gap = Extent - context.document.GetPathLength(-1d);
                }
                if (gap > 0d)
                {
                    ArrangePass filler = new ArrangePass { Constrained = true };
                    context.document.Begin(filler, Parent.Edges.After);
                    context.document.currentStage.Size.Extend(gap, false);
                    context.document.End(filler);
                }
                if (constraints != null)
                {
                    // The target starts at the used length, is clamped to min and then max with
                    // BaseOffset removed, and an explicit value then overrides it. For example,
                    // used 60, min 100 and BaseOffset 20 give a target of 80, leaving 20 free.
                    double used = context.document.currentStage.Size[false, false].GetLength();
                    double target = used;
                    if (target < constraints[side].min - BaseOffset)
                    {
                        target = constraints[side].min - BaseOffset;
                    }
                    if (target > constraints[side].max - BaseOffset)
                    {
                        target = constraints[side].max - BaseOffset;
                    }
                    if (!double.IsNaN(constraints[side].Value - BaseOffset))
                    {
                        target = constraints[side].Value - BaseOffset;
                    }
                    // When the content exceeds the target, the extent of every split point
                    // recorded since firstPoint is disabled.
                    if (used > target)
                    {
                        for (int i = firstPoint; i < context.document.Points.Count; i++)
                        {
                            context.document.Points[i].Extent.Disabled = true;
                        }
                    }
                    double free = target - used;
                    double before = double.NaN;
                    double after = double.NaN;
                    // A centred container inside a Placeholder ancestor with progression 0 never
                    // gets negative spacers, because its negative free space is reset to zero.
                    if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Container && free < 0d && displayAlign == 1 && GetParent(Dalronia.Formatting.Layout.ContentKind.Placeholder) != null && (int)Edges.Progression == 0)
                    {
                        free = 0d;
                    }
                    // Mode 0 puts all free space after the content. Mode 1 splits it evenly, so
                    // target 100 and used 70 gives 15 before and 15 after. Mode 2 puts it all
                    // before the content.
                    switch (displayAlign)
                    {
                        case 0:
                            after = free;
                            break;
                        case 1:
                            before = after = free / 2d;
                            break;
                        case 2:
                            before = free;
                            break;
                        default:
                            throw new InvalidOperationException("Invalid display align");
                    }
                    // The leading spacer is inserted first, the stage grows by that amount, and
                    // every later node's offset shifts down by the same amount.
                    if (!double.IsNaN(before))
                    {
                        FormatNode spacer = new FormatNode(null, stage, Edges.After);
                        spacer.Size.Extend(before, false);
                        spacer.Extent.Extend(before, false);
                        if (stage.Nodes == null)
                        {
                            stage.Children = new List<FormatNode>();
                        }
                        stage.Nodes.Insert(0, spacer);
                        stage.Size.Adjust(before, false);
                        for (int i = 1; i < stage.Nodes.Count; i++)
                        {
                            stage.Nodes[i].Offset.Adjust(before, false);
                        }
                    }
                    // A trailing spacer is added only when positive. If the stage has a wrapper, a
                    // SplitPoint naming the spacer is registered with the document.
                    if (!double.IsNaN(after) && after > 0d)
                    {
                        FormatNode spacer = new FormatNode(null, stage, Edges.After);
                        if (stage.Wrapper != null)
                        {
                            SplitPoint point = new SplitPoint(stage.Area, stage.Wrapper, spacer, stage.Intermediates);
                            context.document.Points.Add(point);
                        }
                        spacer.Size.Extend(after, false);
                        spacer.Extent.Extend(after, false);
                        stage.Add(spacer);
                        stage.Size.Extend(after, false);
                    }
                    context.document.Suspended = wasSuspended;
                    // When the solver has stopped, the stage is closed and pending content is not
                    // added.
                    if (context.document.Stop)
                    {
                        context.document.End(this);
                        return ArrangeResult.Overflow | ArrangeResult.Handled;
                    }
                }
                context.document.End(this);
                // Inline boxes collect content boxes from all their children and add each one's
                // pending content. A box whose element carries a style node then adds its own.
                if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Inline)
                {
                    List<LayoutBox> boxes = new List<LayoutBox>();
                    foreach (LayoutBox child in ChildNodes)
                    {
                        child.CollectContentBoxes(boxes);
                    }
                    foreach (LayoutBox box in boxes)
                    {
                        box.AddPendingContent(context);
                    }
                }
                if (Content2 != null && Content2.Style.Node != null)
                {
                    AddPendingContent(context);
                }
            }
            // Block2 boxes record their bounds in the nearest Cell ancestor's ContentBounds map,
            // keyed by content id and created on first use, from the current path length.
            // GetStoredPosition reads these entries back.
            if (Style.Type == Dalronia.Formatting.Layout.ContentKind.Block2 && context.document.currentStage != null && Content2 != null)
            {
                LayoutBox cell = GetParent(Dalronia.Formatting.Layout.ContentKind.Cell);
                BoundsMap<ArrangeRequest> bounds = cell.GetData<BoundsMap<ArrangeRequest>>(DataKeys.ContentBounds, null);
                if (bounds == null)
                {
                    cell.SetData<BoundsMap<ArrangeRequest>>(DataKeys.ContentBounds, bounds = new BoundsMap<ArrangeRequest>());
                }
                double pathLength = context.document.GetPathLength(0d);
                bounds[Content2.Id] = ArrangeRequest.Create(cell.Edges, -pathLength, pathLength + context.document.Current.GetLength(0d), 0d, 0d);
            }
            return result;
        }

        /// <summary>
        /// Looks up bounds that Arrange stored in the nearest Cell ancestor, and returns null when
        /// the map or the id is absent.
        /// </summary>
        internal ArrangeRequest GetStoredPosition(int id)
        {
            BoundsMap<ArrangeRequest> bounds = GetParent(Dalronia.Formatting.Layout.ContentKind.Cell).GetData<BoundsMap<ArrangeRequest>>(DataKeys.ContentBounds, null);
            ArrangeRequest stored = null;
            if (bounds != null)
            {
                bounds.TryGetValue(id, out stored);
            }
            return stored;
        }

        /// <summary>
        /// In Format mode only, lays out content deferred under this element's id in the root stage
        /// owner's DeferredContent map. Each snapshot becomes a child box arranged from its cursor
        /// element's parent and added to Children. The entry is removed afterwards, so each
        /// deferred item is replayed once.
        /// </summary>
        internal void ReplayDeferred(ArrangeContext context)
        {
            if (context.mode == WidthMode.Format && Content2 != null)
            {
                TagMap<int, List<CursorSnapshot>> deferred = ((LayoutBox)context.document.RootStage.Owner).GetData<TagMap<int, List<CursorSnapshot>>>(DataKeys.DeferredContent, null);
                if (deferred != null && deferred.ContainsKey(Content2.Id))
                {
                    List<CursorSnapshot> snapshots = deferred[Content2.Id];
                    foreach (CursorSnapshot snapshot in snapshots)
                    {
                        ContentElement element = snapshot.Cursor.Element.Parent3;
                        // A closed parent is replaced by a new empty Group element, built over the
                        // same source and style node, so that layout can start on it again.
                        if (snapshot.Cursor.Element.Parent3.Style.IsClosed)
                        {
                            element = new ContentElement(element.SourceNode, Options, Content2, new List<ContentElement>(), Dalronia.Formatting.Layout.ContentKind.Group, new ContentState(element.Style.Node, true, false, false));
                        }
                        ContentPosition start = element.GetPosition(null, null);
                        bool cloneAll = false;
                        Dalronia.Formatting.Layout.ContentKind kind = Style.Kind;
                        // Container and Frame boxes give the child a full clone of the context,
                        // and other kinds a partial one.
                        if (kind == Dalronia.Formatting.Layout.ContentKind.Container || kind == Dalronia.Formatting.Layout.ContentKind.Frame)
                        {
                            cloneAll = true;
                        }
                        ArrangeContext childContext = context.Clone(cloneAll);
                        LayoutBox box = start.CreateBox(this, childContext);
                        box.SetData<ContentPosition>(DataKeys.SourcePosition, snapshot.Cursor);
                        box.Arrange(childContext, start, null);
                        Children.Add(box);
                    }
                    deferred.Remove(Content2.Id);
                }
            }
        }

        /// <summary>
        /// Builds the continuation box for a split point, using SplitAt for flow kinds and SplitAt2
        /// for Placeholder, and throws for any other kind. The child's BaseOffset adds this box's
        /// content size along the parent's After side. For example, a BaseOffset of 0 and content
        /// of 300 give the child 300.
        /// </summary>
        [Buffer]
        protected internal virtual LayoutBox CreateChild([Buffer] SplitPoint point)
        {
            LayoutBox child;
            switch (Style.Kind)
            {
                case Dalronia.Formatting.Layout.ContentKind.Block2:
                case Dalronia.Formatting.Layout.ContentKind.Container:
                case Dalronia.Formatting.Layout.ContentKind.Group:
                case Dalronia.Formatting.Layout.ContentKind.Ancestor:
                    child = SplitAt(point);
                    break;
                case Dalronia.Formatting.Layout.ContentKind.Placeholder:
                    child = SplitAt2(point);
                    break;
                default:
                    throw new InvalidOperationException();
            }
            child.BaseOffset = BaseOffset + Offsets.content.GetSize(Parent.Edges.After);
            return child;
        }

        /// <summary>
        /// Measures the inline size of the content in MinWidth or MaxWidth mode, and throws for any
        /// other mode. A limited outer Boundary holds an inner current Boundary, and a fresh Solver
        /// has unbounded size. Stepwise calls DispatchLayout until no content remains ahead, which
        /// relies on each call advancing the position. Otherwise one full Arrange runs. The result
        /// is the outer boundary's size along End.
        /// </summary>
        protected internal double MeasureExtent(WidthMode mode, bool stepwise, double limit)
        {
            if (mode != WidthMode.MinWidth && mode != WidthMode.MaxWidth)
            {
                throw new InvalidOperationException();
            }
            ArrangeContext context = new ArrangeContext();
            ContentPosition position = Content2.GetPosition(null, context);
            Boundary boundary = new Boundary(null, Edges.Start, null, 0d, null, limit);
            context.Reference = context.previousElement = boundary;
            context.currentElement = new Boundary(boundary, Edges.Start, boundary, 0d, boundary, 0d);
            context.mode = mode;
            context.document = new Solver(double.PositiveInfinity, false);
            if (stepwise)
            {
                while (position.HasContentAhead(null))
                {
                    DispatchLayout(context, position, null);
                }
            }
            else
            {
                Arrange(context, position, null);
            }
            return boundary.GetSize(Edges.End);
        }

        /// <summary>
        /// Stored box list, which is null until set.
        /// </summary>
        public List<LayoutBox> Boxes
        {
            get
            {
                return this.GetData<List<LayoutBox>>(DataKeys.Boxes, null);
            }
            set
            {
                this.SetData<List<LayoutBox>>(DataKeys.Boxes, value);
            }
        }

        /// <summary>
        /// Fixed length that Arrange pads toward. Reading it gives 0 when unset, so Arrange checks
        /// that the key is present before using it.
        /// </summary>
        public double Extent
        {
            get
            {
                return this.GetData<double>(DataKeys.Extent, 0d);
            }
            set
            {
                this.SetData<double>(DataKeys.Extent, value);
            }
        }

        /// <summary>
        /// Only for deferred styles: skips the content by moving the position to end and reports
        /// Stop and Handled without laying anything out.
        /// </summary>
        protected virtual ArrangeResult ArrangeFixed(ArrangeContext context, ContentPosition position, ContentPosition end)
        {
            if (!Style.IsDeferred)
            {
                throw new InvalidOperationException();
            }
            position.MoveTo(end);
            return ArrangeResult.Stop | ArrangeResult.Handled;
        }

        /// <summary>
        /// By default the reference is the parent's content box and the origin is the parent's
        /// origin, and every fixed offset is NaN. ArrangeContent treats a non-NaN offset as a side
        /// pinned to the reference.
        /// </summary>
        internal virtual ArrangeRequest GetPositionBase(out ArrangeRequest offsets, out CellOffset origin, ArrangeContext context)
        {
            offsets = new ArrangeRequest(double.NaN);
            origin = Parent.Origin;
            return Parent.Offsets.content;
        }

        /// <summary>
        /// Becomes true on the first ArrangeContent call, which makes later calls only reposition
        /// Origin.
        /// </summary>
        public bool IsMeasured
        {
            get
            {
                return this.GetData<bool>(DataKeys.Measured, false);
            }
        }

        protected virtual void OnPrepare(ArrangeContext context)
        {
        }

        /// <summary>
        /// Places the box on its own. On the first call it runs a private Format layout to size the
        /// box, then sets Offsets and Origin. On later calls it only recomputes Origin from the
        /// fixed offsets against the reference. That reference is shifted along Before by any
        /// offset the nearest Ancestor box stores for this content.
        /// </summary>
        protected void ArrangeContent(ArrangeContext context)
        {
            if (IsMeasured)
            {
                ArrangeRequest fixedOffsets;
                ArrangeRequest reference = GetPositionBase(out fixedOffsets, out Origin, context);
                BoundsMap<double> shifts = GetParent(Dalronia.Formatting.Layout.ContentKind.Ancestor).GetData<BoundsMap<double>>(DataKeys.ContentOffsets, null);
                if (Style.Type != Dalronia.Formatting.Layout.ContentKind.Image && shifts != null && shifts.ContainsKey(Content2.Id))
                {
                    reference[Edges.Before] -= shifts[Content2.Id];
                }
                if (!double.IsNaN(fixedOffsets[Edges.Before]))
                {
                    // Before takes precedence over After, and Start over End. For example, margin
                    // 10, reference 5 and fixed 20 reduce Origin by 25.
                    Origin[Edges.Before] -= Offsets.MarginBox[Edges.Before] - reference[Edges.Before] + fixedOffsets[Edges.Before];
                }
                else if (!double.IsNaN(fixedOffsets[Edges.After]))
                {
                    Origin[Edges.After] -= Offsets.MarginBox[Edges.After] - reference[Edges.After] + fixedOffsets[Edges.After];
                }
                if (!double.IsNaN(fixedOffsets[Edges.Start]))
                {
                    Origin[Edges.Start] -= Offsets.MarginBox[Edges.Start] - reference[Edges.Start] + fixedOffsets[Edges.Start];
                }
                else if (!double.IsNaN(fixedOffsets[Edges.End]))
                {
                    Origin[Edges.End] -= Offsets.MarginBox[Edges.End] - reference[Edges.End] + fixedOffsets[Edges.End];
                }
                return;
            }
            this.SetData<bool>(DataKeys.Measured, true);
            // The local context starts from a copy of the caller's current element, which stays
            // untouched.
            ArrangeContext local = new ArrangeContext();
            if (context != null)
            {
                local.currentElement = context.currentElement.Clone();
            }
            IMutableSideValues<RangeItem> constraints = Constraints;
            if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Container)
            {
                ApplyWidthLimits(constraints);
            }
            else if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Image)
            {
                ResolveAutoSize(constraints, local);
            }
            ArrangeRequest insets;
            // Previous element and reference are clones of the position base, so insetting the
            // local current element does not change the parent's box.
            local.previousElement = local.Reference = GetPositionBase(out insets, out Origin, context).Clone();
            local.currentElement = local.previousElement.Clone();
            local.mode = WidthMode.Format;
            local.document = new Solver(double.PositiveInfinity, false);
            // Each side is inset by its margin plus its fixed offset, with NaN counted as 0. A
            // star margin is measured from the reference and skips border and padding. Any other
            // margin also removes border and padding.
            foreach (Side side in Measure.All)
            {
                double inset = double.IsNaN(insets[side]) ? 0d : insets[side];
                LengthMargin margin = (LengthMargin)Offsets.margins[side];
                if (margin.IsStar)
                {
                    local.currentElement.OffsetSide(local.Reference, -margin.Length - inset, side);
                }
                else
                {
                    local.currentElement.OffsetSide(local.previousElement, -margin.Length - Offsets.GetBorder(side).Length - Offsets.GetPadding(side).Length - inset, side);
                }
            }
            if (Style.Kind == Dalronia.Formatting.Layout.ContentKind.Placeholder)
            {
                ArrangeTable(constraints, local);
            }
            foreach (Side side in Measure.All)
            {
                Offsets[side] = local.currentElement[side];
            }
            // Saved so that a change in the After size can be detected once layout has finished.
            double afterSize = local.currentElement.GetSize(Edges.After);
            // With no End inset the box is sized from Start toward End. Otherwise it grows from
            // End back toward Start.
            Side sizedSide = double.IsNaN(insets[Edges.End]) ? Edges.End : Edges.Start;
            foreach (Side side in new Side[] { Edges.End, Edges.After })
            {
                // When a side has no explicit value but both of its insets are set, the space
                // between them, clamped to min and then max, becomes its value.
                if (double.IsNaN(constraints[side].Value) && !double.IsNaN(insets.GetSize(side)))
                {
                    double size = Offsets.content.GetSize(side);
                    if (size < constraints[side].min)
                    {
                        size = constraints[side].min;
                    }
                    if (size > constraints[side].max)
                    {
                        size = constraints[side].max;
                    }
                    constraints[side].Value = size;
                }
            }
            // An explicit width wins, then the max and min limits. The chosen width sets the sized
            // side in both Offsets and the local current element, relative to the opposite side.
            if (!double.IsNaN(constraints[Edges.End].Value))
            {
                Offsets[sizedSide] = constraints[Edges.End].Value - Offsets[Measure.Opposite(sizedSide)];
                local.currentElement[sizedSide] = constraints[Edges.End].Value - local.currentElement[Measure.Opposite(sizedSide)];
            }
            else if (Offsets.content.GetSize(sizedSide) > constraints[Edges.End].max)
            {
                Offsets[sizedSide] = constraints[Edges.End].max - Offsets[Measure.Opposite(sizedSide)];
                local.currentElement[sizedSide] = constraints[Edges.End].max - local.currentElement[Measure.Opposite(sizedSide)];
            }
            else if (Offsets.content.GetSize(sizedSide) < constraints[Edges.End].min)
            {
                Offsets[sizedSide] = constraints[Edges.End].min - Offsets[Measure.Opposite(sizedSide)];
                local.currentElement[sizedSide] = constraints[Edges.End].min - local.currentElement[Measure.Opposite(sizedSide)];
            }
            // Content is laid out in a single stage along After, whose length is read before End
            // and Settle close it.
            local.document.Begin(this, Edges.After);
            ContentPosition position = Content2.GetPosition(null, local);
            OnPrepare(local);
            DispatchLayout(local, position, null);
            double length = local.document.currentStage.Size.GetLength(-1d);
            local.document.End(this);
            local.document.Settle(0d);
            // Container or terminal boxes start the placed content at the current Before offset.
            // Other boxes start it at 0 and span the whole length.
            if (Style.Kind != Dalronia.Formatting.Layout.ContentKind.Container && !Style.IsTerminal)
            {
                Place(ExtraSpacing, 0d, length, Edges.After, -1d);
            }
            else
            {
                Place(ExtraSpacing, local.currentElement[Edges.Before], length - local.currentElement[Edges.Before], Edges.After, -1d);
            }
            Origin[Edges.Before] -= Offsets.content[Edges.Before] - local.currentElement[Edges.Before];
            Origin[Edges.Start] -= Offsets.content[Edges.Start] - local.currentElement[Edges.Start];
            // A terminal box with an undetermined After takes the root stage's length, less its
            // Before offset.
            if (Style.IsTerminal && double.IsNaN(Offsets[Edges.After]))
            {
                Offsets[Edges.After] = local.document.RootStage.Size[false, false].GetLength(-1d) - Offsets[Edges.Before];
            }
            // A box anchored only by an After inset keeps that edge fixed and moves Before by the
            // growth. For example, an After size going from 50 to 80 adds 30 to Before and removes
            // 30 from After.
            if (afterSize != Offsets.content.GetSize(Edges.After) && double.IsNaN(insets[Edges.Before]) && !double.IsNaN(insets[Edges.After]))
            {
                afterSize = Offsets.content.GetSize(Edges.After) - afterSize;
                Offsets[Edges.Before] += afterSize;
                Offsets[Edges.After] -= afterSize;
            }
        }

        /// <summary>
        /// Stored constraint, which is null until set, and is read by AdjustPosition and
        /// ApplyParentAlignment.
        /// </summary>
        public BoxConstraint Constraint
        {
            get
            {
                return this.GetData<BoxConstraint>(DataKeys.Constraint, null);
            }
            set
            {
                this.SetData<BoxConstraint>(DataKeys.Constraint, value);
            }
        }

        /// <summary>
        /// The default owner is the nearest Frame ancestor, with the Fill active layer.
        /// </summary>
        protected virtual BoxConstraint CreateOptions(ArrangeContext context)
        {
            return new BoxConstraint { Owner = GetParent(Dalronia.Formatting.Layout.ContentKind.Frame), ActiveLayer = SideFlags.Fill };
        }

        /// <summary>
        /// Treats two positive infinities as equal, and otherwise compares with ==, so two NaN
        /// values give false.
        /// </summary>
        private static bool SameValue(double a, double b)
        {
            if (double.IsPositiveInfinity(a))
            {
                return double.IsPositiveInfinity(b);
            }
            return a == b;
        }
    }
}
