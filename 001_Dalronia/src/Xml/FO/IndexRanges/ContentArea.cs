/*
 * Lays out a container area that owns exactly one RotatedArea child, created in the constructor,
 * and positions that child either inside an isolated nested LayoutState or directly in the
 * caller's state. Create chooses between the plain container and two leader subclasses from the
 * type of the absolute-position attribute. Width and Format compute isReversed, which Layout,
 * OnPaintPass and FillLevels later read to decide whether to fall back to FlowContainer behaviour.
 * The leader subclasses find an anchor box by walking up the parent chain, set startAnchored or
 * endAnchored in Complete before calling Format, and in Process render relative to the anchor box
 * that Complete stored.
 */
using FormatResult = Dalronia.Xml.FO.Flow.Iterators.BreakFlag;
using ISplittableArea = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Content;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Flow.Rules;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Layout.Columns;
namespace Dalronia.Xml.FO.IndexRanges
{
    using AreaKind = Dalronia.Xml.PropertyName;
    /// <summary>
    /// Container whose content lives entirely in the RotatedArea held at children[0]; the overrides
    /// below act on that child rather than on a list of block children.
    /// </summary>
    internal class ContentArea : FlowContainer
    {
        /// <summary>
        /// Cached reference to children[0]; it has to be re-read after Split and in OnPaintPass,
        /// because a MemberwiseClone copy would otherwise keep pointing at another instance's
        /// child.
        /// </summary>
        private RotatedArea rotatedArea;
        /// <summary>
        /// True exactly when one of two conditions holds: the writing mode is horizontal, or the
        /// rotated child's orientation is vertical. It is recomputed at the start of Width and
        /// Format and read by Layout, OnPaintPass and FillLevels.
        /// </summary>
        internal bool isReversed;
        /// <summary>
        /// Set only by LeaderArea.Complete and passed as the second argument to every
        /// ResolveDimensions call.
        /// </summary>
        protected bool startAnchored;
        /// <summary>
        /// Set only by LeaderArea.Complete; when true, Format always takes the nested-state branch
        /// and passes true as the first argument to ResolveDimensions.
        /// </summary>
        protected bool endAnchored;
        public ContentArea(IArea parent, FoElement element, FoDocumentRenderer renderer) : base(parent, element, renderer)
        {
            // Adding the rotated child to children right away makes it index 0, and Split and
            // OnPaintPass depend on that.
            this.rotatedArea = new RotatedArea(this, element, renderer);
            base.children.Add(this.rotatedArea);
        }
        /// <summary>
        /// This area never adjusts for the offered space, whether forced or not.
        /// </summary>
        public override bool Adjust(bool force, FuzzyNumber space, bool isStart)
        {
            return false;
        }
        public static IArea Create(FoElement element, IArea parent, LayoutState state)
        {
            // Dispatches on the integer type of the absolute-position attribute: value 2 builds a
            // PageLeaderArea, value 3 builds a LeaderArea, and any other value builds a plain
            // ContentArea.
            switch ((int) element[XslFoSchema.AbsolutePositionAttribute].Type)
            {
                case 2:
                    return new ContentArea.PageLeaderArea(parent, element, state.State);
                case 3:
                    return new ContentArea.LeaderArea(parent, element, state.State);
                default:
                    return new ContentArea(parent, element, state.State);
            }
        }
        public override AreaKind Display
        {
            get
            {
                return AreaClasses.BlockContainerViewport;
            }
        }
        /// <summary>
        /// Reporting true makes this area the point where PageLeaderArea.GetAnchorArea stops
        /// climbing.
        /// </summary>
        public override bool IsRelative
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Builds a span from the leading and trailing boxes and the start and end borders, shrinks
        /// it by the resolved lengths and spacing on each side, then grows it toward the child's
        /// inline dimension. For example, with MainExtent 50, Minimum 80 and Value 100, the span
        /// grows to 80 and, when minimal is false, to 100; the Maximum check only grows it further
        /// if Maximum is larger. It returns false on every path.
        /// </summary>
        public override bool Width(LayoutState state, ContentCursor cursor, bool minimal)
        {
            ExpandableSpan trailing = state.Trailing as ExpandableSpan;
            ExpandableSpan span = state.Leading as ExpandableSpan;
            state.IsPending = true;
            // Rotating the block progression by the negated child count gives the orientation to
            // compare against the writing mode.
            this.isReversed = this.writingMode.IsHorizontal ^ Orientation.Rotate(this.rotatedArea.BlockProgression, -this.rotatedArea.ChildCount).IsVertical;
            span = new ExpandableSpan(span, trailing, this.borders.Start, this.borders.End);
            // Arrange runs twice: first with the full span, then with the span reduced by the
            // resolved lengths and spacing, so the second arrangement sees the inner span. Each
            // call gets a clone, so Arrange never holds the span that is mutated here.
            this.offsets.Arrange(span.Clone(), this);
            span.Start -= this.offsets.Lengths.Start.Length + this.offsets.Spacing.Start.Width;
            span.End -= this.offsets.Lengths.End.Length + this.offsets.Spacing.End.Width;
            this.offsets.Arrange(span.Clone(), this);
            this.offsets.End = double.PositiveInfinity;
            // Width always passes true as the first argument, whereas Format passes endAnchored.
            this.rotatedArea.ResolveDimensions(true, this.startAnchored);
            if (span.MainExtent < this.rotatedArea.inlineDimension.Minimum)
            {
                span.Expand(this.rotatedArea.inlineDimension.Minimum - span.MainExtent);
            }
            if (!minimal && span.MainExtent < this.rotatedArea.inlineDimension.Value)
            {
                span.Expand(this.rotatedArea.inlineDimension.Value - span.MainExtent);
            }
            if (!minimal && span.MainExtent < this.rotatedArea.inlineDimension.Maximum)
            {
                span.Expand(this.rotatedArea.inlineDimension.Maximum - span.MainExtent);
            }
            do {
                cursor.Skip();
            } while (cursor.IsFinished());
            return false;
        }
        /// <summary>
        /// Has two layout paths. The nested path registers this area in the parent's float chain,
        /// formats the child in an isolated state and sizes FinalArea from the child's fixed
        /// dimensions or its clip range. The flowed path formats the child in the caller's state
        /// and records the child's extent as the pending space.
        /// </summary>
        public override FormatResult Format(LayoutState state, ContentCursor cursor)
        {
            // CanBreak is true only when the cursor has nothing after the current item;
            // CreateCursor then returns null, and Layout applies keep-with-previous instead of
            // keep-together.
            this.CanBreak = !cursor.HasNext();
            state.IsPending = true;
            this.Begin(state);
            this.isReversed = this.writingMode.IsHorizontal ^ Orientation.Rotate(this.rotatedArea.BlockProgression, -this.rotatedArea.ChildCount).IsVertical;
            // The final area's cross end is the leading cross end minus the block offset and the
            // after-side spacing and length.
            this.offsets.FinalArea.CrossEnd = state.Leading.CrossEnd - this.blockOffset - this.offsets.Spacing.BlockAfter.Width - this.offsets.Lengths.After.Length;
            this.rotatedArea.ResolveDimensions(this.endAnchored, this.startAnchored);
            // The nested path runs when the area is not reversed, when it has a fixed block
            // dimension, or when it is end-anchored. Only a reversed area with an automatic block
            // dimension and no end anchoring flows directly in the caller's state.
            if (!this.isReversed || !double.IsNaN(this.rotatedArea.blockDimension.Value) || this.endAnchored)
            {
                state.Floats.Add(state.Run, this, null);
                // The registered float's length is the final added space plus the minimum of the
                // final value combined with the after-edge border space, using the final
                // conditionality.
                state.Floats.Last.ResolvedLength = state.Final.Add + FuzzyNumber.Combine(state.Final.Value, this.borders.AfterEdge.Space, state.Final.IsConditional).Minimum;
                if (state.Floats.Stop)
                {
                    // Returns false because the chain stopped before any content was formatted,
                    // unlike the later interruption, which returns true.
                    return FormatResult.Create(false, FormatResultType.Interrupted);
                }
                // The inner state starts with fresh space specifiers, a run at negative infinity
                // and a new chain that names this area as its owner, so pending spaces and floats
                // from the outer flow do not reach the child.
                LayoutState inner = state.Clone();
                inner.Initial = (inner.Working = (inner.Final = new SpaceSpecifier()));
                inner.Current = new SpaceSpecifier();
                inner.Run = new FloatBounds(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
                inner.Floats = new BreakChain.MultiWidthChain(double.NaN);
                inner.Floats.Add(inner.Run, null, this);
                // Cloning Leading keeps the limits set below from changing the outer state's box.
                inner.Leading = inner.Leading.Clone();
                if (!double.IsNaN(this.rotatedArea.blockDimension.Value))
                {
                    // A fixed block dimension caps the cross range; for example, a Value of 200
                    // with CrossStart 10 gives CrossEnd 190.
                    inner.Leading.CrossEnd = this.rotatedArea.blockDimension.Value - inner.Leading.CrossStart;
                }
                if (!double.IsNaN(this.rotatedArea.inlineDimension.Value))
                {
                    inner.Leading.End = this.rotatedArea.inlineDimension.Value - inner.Leading.Start;
                }
                this.rotatedArea.Format(inner, cursor);
                // Empty specifiers are applied at both the start and the end so the child gets no
                // extra space on either side.
                this.rotatedArea.ApplySpace(new SpaceSpecifier(), true);
                this.rotatedArea.ApplySpace(new SpaceSpecifier(), false);
                // The outer Leading gets a copy of FinalArea taken before FinalArea is resized
                // below.
                state.Leading = this.offsets.FinalArea.Clone();
                // An automatic inline size (NaN) takes the extent the child actually used from its
                // clip range; otherwise the fixed value sets the end.
                if (double.IsNaN(this.rotatedArea.inlineDimension.Value))
                {
                    this.offsets.FinalArea.End = ((IArea) this.rotatedArea).ClipRange.MainExtent - this.offsets.FinalArea.Start;
                }
                else
                {
                    this.offsets.FinalArea.End = this.rotatedArea.inlineDimension.Value - this.offsets.FinalArea.Start;
                }
                if (double.IsNaN(this.rotatedArea.blockDimension.Value))
                {
                    this.offsets.FinalArea.CrossEnd = ((IArea) this.rotatedArea).ClipRange.CrossExtent - this.offsets.FinalArea.CrossStart;
                }
                else
                {
                    this.offsets.FinalArea.CrossEnd = this.rotatedArea.blockDimension.Value - this.offsets.FinalArea.CrossStart;
                }
                // CrossEnd takes the extent computed before CrossStart is zeroed, so these two
                // assignments must stay in this order.
                this.offsets.FinalArea.CrossEnd = this.offsets.FinalArea.CrossExtent;
                this.offsets.FinalArea.CrossStart = 0;
                this.offsets.Arrange(this.offsets.FinalArea, this);
                // isRetained records whether content is left for a later area; the result below
                // still reports Completed in that case.
                this.isRetained = !cursor.IsFinished();
                return FormatResult.Create(true, FormatResultType.Completed);
            }
            // Flowed path: the width limit is written straight into the caller's Leading, because
            // no nested state exists here.
            if (!double.IsNaN(this.rotatedArea.inlineDimension.Value))
            {
                state.Leading.End = this.rotatedArea.inlineDimension.Value - state.Leading.Start;
            }
            this.rotatedArea.Format(state, cursor);
            // The space that follows is the child's offset plus its cross extent, and no space
            // value is carried on.
            state.Current.Add = this.rotatedArea.Offset + ((IArea) this.rotatedArea).ClipRange.CrossExtent;
            state.Current.Value = FuzzyNumber.None;
            this.End(state);
            if (!double.IsNaN(this.rotatedArea.inlineDimension.Value))
            {
                this.offsets.FinalArea.End = this.rotatedArea.inlineDimension.Value - this.offsets.FinalArea.Start;
            }
            this.isRetained = !cursor.IsFinished();
            // Here the interruption is reported after the content has been formatted, so the first
            // argument is true.
            if (state.Floats.Stop)
            {
                return FormatResult.Create(true, FormatResultType.Interrupted);
            }
            return FormatResult.Create(true, FormatResultType.Completed);
        }
        /// <summary>
        /// Uses FlowContainer layout for the reversed automatic-height case that Format flowed
        /// directly. Otherwise it folds this area's offset, outer area and resolved spacing and
        /// lengths into the space on the chosen side, and reports the resulting position through
        /// value.
        /// </summary>
        public override void Layout(SpaceSpecifier space, ref FloatBounds run, bool applyKeeps, ref double value, bool isStart, LayoutState state)
        {
            if (this.isReversed && double.IsNaN(this.rotatedArea.blockDimension.Value))
            {
                base.Layout(space, ref run, applyKeeps, ref value, isStart, state);
                return ;
            }
            space = new SpaceSpecifier(space);
            // Always false here, so Combine is never told that the space came from a child.
            bool createdByChild = false;
            if (isStart)
            {
                space.Add += this.Offset - this.offsets.ResolvedOuterArea[this.startSide] - space.Combine(this.offsets.ResolvedSpacing[this.startSide], this.offsets.ResolvedLengths[this.startSide], this.startLength, createdByChild);
                // At the start side, value is the added space minus the minimum of the space
                // value.
                value = space.Add - space.Value.Minimum;
                if (applyKeeps)
                {
                    // An area whose content ended in Format keeps with the previous area;
                    // otherwise the whole area is kept together.
                    if (this.CanBreak)
                    {
                        this.tracker.ApplyKeepWithPrevious(ref run);
                    }
                    else
                    {
                        this.tracker.ApplyKeepTogether(ref run);
                    }
                }
            }
            else
            {
                space.Add += this.Offset - this.offsets.ResolvedOuterArea[this.startSide] + space.Combine(this.offsets.ResolvedSpacing[this.endSide], this.offsets.ResolvedLengths[this.endSide], this.endLength, createdByChild);
                // At the end side, value also includes the final area's extent along the start
                // side.
                value = space.Add + this.offsets.FinalArea.GetExtent(this.startSide) + space.Value.Minimum;
                if (applyKeeps)
                {
                    // A stretchable area keeps with the next area; otherwise it keeps with the
                    // previous one.
                    if (this.CanStretch)
                    {
                        this.tracker.ApplyKeepWithNext(ref run);
                    }
                    else
                    {
                        this.tracker.ApplyKeepWithPrevious(ref run);
                    }
                }
            }
        }
        /// <summary>
        /// No border or padding combination allows a break inside this area.
        /// </summary>
        protected override bool AcceptsBreak(BorderSpecification border, Spacing padding)
        {
            return false;
        }
        /// <summary>
        /// Re-reads the child from children[0], then sets the before or after border edge. The edge
        /// is removed only when the side's length and the space are both normal and the space is
        /// conditional; otherwise it is created from that side's length.
        /// </summary>
        public override void OnPaintPass(SpaceSpecifier space, bool isStart, bool last)
        {
            this.rotatedArea = this.children[0] as RotatedArea;
            // After the base call, execution continues into the edge assignments below, because
            // this branch does not return.
            if (this.isReversed && double.IsNaN(this.rotatedArea.blockDimension.Value))
            {
                base.OnPaintPass(space, isStart, last);
            }
            if (isStart)
            {
                if (this.startLength.IsNormal && space.Value.IsNormal && space.IsConditional)
                {
                    this.borders.BeforeEdge = Dimension.None;
                    return ;
                }
                this.borders.BeforeEdge = Dimension.Create(this.startLength);
                return ;
            }
            else
            {
                if (this.endLength.IsNormal && space.Value.IsNormal && space.IsConditional)
                {
                    this.borders.AfterEdge = Dimension.None;
                    return ;
                }
                this.borders.AfterEdge = Dimension.Create(this.endLength);
                return ;
            }
        }
        /// <summary>
        /// The piece returned by the base split gets its cached child re-read from its own
        /// children, so it does not share the original area's RotatedArea reference.
        /// </summary>
        public override ISplittableArea Split(IArea first, IArea second, int index)
        {
            ContentArea area = base.Split(first, second, index) as ContentArea;
            area.rotatedArea = area.children[0] as RotatedArea;
            return area;
        }
        protected override FlowContainer Clone()
        {
            // MemberwiseClone is shallow, so the copy shares reference fields such as rotatedArea
            // until they are reassigned, as Split does.
            return MemberwiseClone() as FlowContainer;
        }
        /// <summary>
        /// Returns null when Format found nothing after the current item; otherwise the rotated
        /// child builds the cursor.
        /// </summary>
        public override ContentCursor CreateCursor(LayoutState state, ContentCursor parent)
        {
            if (this.CanBreak)
            {
                return null;
            }
            return this.rotatedArea.CreateCursor(state, parent);
        }
        /// <summary>
        /// Reversed areas with no fixed block-progression dimension use the base level filling;
        /// every other case adds only the final area's cross extent to level 0.
        /// </summary>
        public override void FillLevels(LevelTable table)
        {
            if (double.IsNaN(this.tracker.BlockProgressionDimension.Value) && this.isReversed)
            {
                base.FillLevels(table);
                return ;
            }
            table[0] = table[0] + new LengthSpec(this.offsets.FinalArea.CrossExtent);
        }
        /// <summary>
        /// Positioned variant: Format and Width only advance the cursor, and the real layout
        /// happens in Complete, which computes the position against an anchor box and then runs
        /// ContentArea.Format on a fresh cursor.
        /// </summary>
        public class LeaderArea : ContentArea
        {
            private FlowBox position;
            private FlowBox anchorBox;
            public LeaderArea(IArea parent, FoElement element, FoDocumentRenderer renderer) : base(parent, element, renderer)
            {
            }
            public override IAreaBehavior Behavior
            {
                get
                {
                    return BreakKind.Strong;
                }
            }
            public override bool Adjust(bool force, FuzzyNumber space, bool isStart)
            {
                return false;
            }
            public override FormatResult Format(LayoutState state, ContentCursor cursor)
            {
                // Setting both flags makes CreateCursor return null and makes Layout choose
                // keep-with-previous at the start and keep-with-next at the end.
                this.CanBreak = (this.CanStretch = true);
                // Both branches call Skip at least once; the loop repeats only while the cursor
                // reports finished.
                if (cursor.IsFinished())
                {
                    while (cursor.IsFinished())
                    {
                        cursor.Skip();
                    }
                }
                else
                {
                    cursor.Skip();
                }
                return FormatResult.Create(true, FormatResultType.Completed);
            }
            public override bool Width(LayoutState state, ContentCursor cursor, bool minimal)
            {
                do {
                    cursor.Skip();
                } while (cursor.IsFinished());
                return false;
            }
            /// <summary>
            /// Collects the ancestors below the nearest Page, starts from the page's clip range and
            /// maps it inward from the outermost collected ancestor to the direct parent, so the
            /// result is expressed in the parent's coordinates.
            /// </summary>
            virtual protected FlowBox GetAnchorArea()
            {
                IArea area = this.parent;
                ArrayList path = new ArrayList();
                for (; area != null && !(area is Page); area = area.Parent)
                {
                    path.Add(area);
                }
                FlowBox box = area.ClipRange;
                for (int index = path.Count - 1; index > -1; index--)
                {
                    area = (path[index] as IArea);
                    box = area.ToInner(box);
                }
                return box;
            }
            /// <summary>
            /// Resolves left and right against the anchor width and top and bottom against the
            /// anchor height. NaN marks a side with no position, and the checks below depend on
            /// that.
            /// </summary>
            private void ResolvePosition()
            {
                this.position = FlowBox.Create(this.element[XslFoSchema.Left].ToLength(this.tracker, this.anchorBox.Width).ToNumber(null), this.element[XslFoSchema.Right].ToLength(this.tracker, this.anchorBox.Width).ToNumber(null), this.element[XslFoSchema.Bottom].ToLength(this.tracker, this.anchorBox.Height).ToNumber(null), this.element[XslFoSchema.Top].ToLength(this.tracker, this.anchorBox.Height).ToNumber(null), this.writingMode);
                switch (this.borders.Start.Type)
                {
                    // An indent-type border supplies a missing start position; any other border
                    // type adds its minimum space, and a NaN position stays NaN after the
                    // addition.
                    case Dimension.DimensionType.Indent:
                        if (double.IsNaN(this.position.Start))
                        {
                            this.position.Start = this.borders.Start.Length;
                        }
                        break;
                    default:
                        this.position.Start = this.position.Start + this.borders.Start.Space.Minimum;
                        break;
                }
                switch (this.borders.End.Type)
                {
                    case Dimension.DimensionType.Indent:
                        if (double.IsNaN(this.position.End))
                        {
                            this.position.End = this.borders.End.Length;
                        }
                        break;
                    default:
                        this.position.End = this.position.End + this.borders.End.Space.Minimum;
                        break;
                }
                // The cross sides always add their border's minimum space, whatever the border
                // type.
                this.position.CrossStart = this.position.CrossStart + this.borders.BeforeEdge.Space.Minimum;
                this.position.CrossEnd = this.position.CrossEnd + this.borders.AfterEdge.Space.Minimum;
            }
            /// <summary>
            /// Runs the positioning only on the first, unresolved call and always finishes with the
            /// base Complete. The anchor box stored here is reused by Process.
            /// </summary>
            public override bool Complete(LayoutState state, bool resolved)
            {
                if (!resolved)
                {
                    this.anchorBox = this.GetAnchorArea();
                    LayoutState inner;
                    (inner = new LayoutState(this.tracker.Context)).Trailing = this.anchorBox.Clone();
                    this.ResolvePosition();
                    FlowBox box = this.anchorBox.Clone();
                    // Each specified side pulls the box in by its offset and clears the matching
                    // border, so that border's space is not applied a second time.
                    if (!double.IsNaN(this.position.Left))
                    {
                        box.Left -= this.position.Left;
                        this.borders.Left = Dimension.None;
                    }
                    if (!double.IsNaN(this.position.Right))
                    {
                        box.Right -= this.position.Right;
                        this.borders.Right = Dimension.None;
                    }
                    if (!double.IsNaN(this.position.Top))
                    {
                        box.Top -= this.position.Top;
                        this.borders.Top = Dimension.None;
                    }
                    if (!double.IsNaN(this.position.Bottom))
                    {
                        box.Bottom -= this.position.Bottom;
                        this.borders.Bottom = Dimension.None;
                    }
                    // The inner leading box spans 0 to the box's cross extent across, and the
                    // box's start to end inline.
                    inner.Leading = FlowBox.Create(box.WritingMode, 0, box.CrossExtent, box.Start, box.End);
                    inner.Run = state.Run;
                    inner.Floats = new BreakChain.MultiWidthChain(double.NaN);
                    inner.Floats.Add(inner.Run, null, null);
                    inner.Working = (inner.Initial = (inner.Final = new SpaceSpecifier()));
                    inner.Current = new SpaceSpecifier();
                    // Picks the axis whose two positions are compared. If exactly one of the two
                    // positions on that axis is given, the area is end-anchored; if both or
                    // neither are given, it is start-anchored.
                    if (Orientation.Rotate(this.rotatedArea.BlockProgression, this.rotatedArea.ChildCount).IsHorizontal ^ this.writingMode.IsVertical)
                    {
                        if (!double.IsNaN(this.position.Start) ^ !double.IsNaN(this.position.End))
                        {
                            this.endAnchored = true;
                        }
                        else
                        {
                            this.startAnchored = true;
                        }
                    }
                    else if (!double.IsNaN(this.position.CrossStart) ^ !double.IsNaN(this.position.CrossEnd))
                    {
                        this.endAnchored = true;
                    }
                    else
                    {
                        this.startAnchored = true;
                    }
                    // Calling the base Format with a new cursor lays out the element's content;
                    // with endAnchored set, this always takes the nested-state path.
                    base.Format(inner, this.element.CreateLayoutItem(state, null));
                    // If both inline positions are given and the width is automatic, the area
                    // stretches to fill the box. If the width is fixed, it is shifted by d =
                    // box.Start - offsets.Start - minimum border space, or the matching end-side
                    // difference, keeping its width. For example, with box.Start 30, offsets.Start
                    // 10 and space 5, d is 15, so Start grows by 15 and End shrinks by 15.
                    if (!double.IsNaN(this.position.Start) && !double.IsNaN(this.position.End) && double.IsNaN(this.rotatedArea.inlineDimension.Value))
                    {
                        this.offsets.End = box.End;
                        this.offsets.Start = box.Start;
                    }
                    else if (!double.IsNaN(this.rotatedArea.inlineDimension.Value))
                    {
                        if (!double.IsNaN(this.position.Start))
                        {
                            this.offsets.End -= box.Start - this.offsets.Start - this.borders.Start.Space.Minimum;
                            this.offsets.Start += box.Start - this.offsets.Start - this.borders.Start.Space.Minimum;
                        }
                        else if (!double.IsNaN(this.position.End))
                        {
                            this.offsets.Start -= box.End - this.offsets.End - this.borders.End.Space.Minimum;
                            this.offsets.End += box.End - this.offsets.End - this.borders.End.Space.Minimum;
                        }
                        else if (this.borders.Start.Type == Dimension.DimensionType.Indent)
                        {
                            this.offsets.End -= box.Start - this.offsets.Start - this.borders.Start.Space.Minimum;
                            this.offsets.Start += box.Start - this.offsets.Start - this.borders.Start.Space.Minimum;
                        }
                        else if (this.borders.End.Type == Dimension.DimensionType.Indent)
                        {
                            this.offsets.Start -= box.End - this.offsets.End - this.borders.End.Space.Minimum;
                            this.offsets.End += box.End - this.offsets.End - this.borders.End.Space.Minimum;
                        }
                        else
                        {
                            this.offsets.End -= box.Start - this.offsets.Start - this.borders.Start.Space.Minimum;
                            this.offsets.Start += box.Start - this.offsets.Start - this.borders.Start.Space.Minimum;
                        }
                    }
                    // The same stretch-or-shift rule applies across. A shift happens only when the
                    // box's cross extent differs from the child's clip-range main extent.
                    if (!double.IsNaN(this.position.CrossStart) && !double.IsNaN(this.position.CrossEnd) && double.IsNaN(this.rotatedArea.blockDimension.Value))
                    {
                        this.offsets.AfterEdge = box.CrossEnd;
                        this.offsets.BeforeEdge = box.CrossStart;
                    }
                    else if (box.CrossExtent != ((IArea) this.rotatedArea).ClipRange.MainExtent)
                    {
                        if (!double.IsNaN(this.position.CrossStart))
                        {
                            this.offsets.AfterEdge -= box.CrossStart - this.offsets.BeforeEdge - this.borders.BeforeEdge.Space.Minimum;
                            this.offsets.BeforeEdge += box.CrossStart - this.offsets.BeforeEdge - this.borders.BeforeEdge.Space.Minimum;
                        }
                        else if (!double.IsNaN(this.position.CrossEnd))
                        {
                            this.offsets.BeforeEdge -= box.CrossEnd - this.offsets.AfterEdge - this.borders.AfterEdge.Space.Minimum;
                            this.offsets.AfterEdge += box.CrossEnd - this.offsets.AfterEdge - this.borders.AfterEdge.Space.Minimum;
                        }
                        else
                        {
                            this.offsets.AfterEdge -= box.CrossStart - this.offsets.BeforeEdge - this.borders.BeforeEdge.Space.Minimum;
                            this.offsets.BeforeEdge += box.CrossStart - this.offsets.BeforeEdge - this.borders.BeforeEdge.Space.Minimum;
                        }
                    }
                }
                return base.Complete(state, resolved);
            }
            /// <summary>
            /// Without a z-index the area is rendered directly. With one, rendering is wrapped in
            /// an outline level whose last component is replaced by the z-index, and, if a layer
            /// exists for that z-index, in an optional content group named after the layer.
            /// </summary>
            public override void Process(AreaRenderer renderer, Point2D origin)
            {
                double zIndex = this.tracker.ZIndex;
                if (!double.IsNaN(zIndex))
                {
                    DocumentContext document = renderer.Output.CurrentDocument.Parent.Document;
                    OutlineLevel level = renderer.Output.CurrentDocument.Level;
                    double[] values = new double[level.Depth];
                    int index;
                    // Copies every level value except the last, then puts the z-index in the last
                    // slot; for example, values 1, 4, 2 with z-index 7 become 1, 4, 7.
                    for (index = 0; index < level.Depth - 1; index++)
                    {
                        values[index] = level.GetValue(index);
                    }
                    values[index] = zIndex;
                    level = new OutlineLevel(values);
                    renderer.Output.CurrentDocument.Parent[level].Begin();
                    OptionalContentGroup group = null;
                    FoElement layer = this.Properties.Context.GetLayer(zIndex);
                    if (layer != null)
                    {
                        string levelName = ((layer[XslFoSchema.LevelNameAttribute] as Dalronia.Xml.ElementTree.String).Value);
                        ViewPrintAttribute showState = layer[XslFoSchema.ShowStateAttribute] as ViewPrintAttribute;
                        // An existing entry under the same name is reused, so each name ends up
                        // with a single group.
                        if (document.Layers.Entries[levelName] == null)
                        {
                            // A layer with no show-state attribute is both visible and printable.
                            group = new OptionalContentGroup(levelName, showState == null || showState.View, showState == null || showState.Print);
                            document.Layers.Entries.Add(group);
                        }
                        else
                        {
                            group = document.Layers.Entries[levelName].Layer;
                        }
                        renderer.Output.CurrentDocument.BeginOptionalContent(group);
                    }
                    FlowBox anchor = this.GetAnchorArea();
                    // The origin is shifted by the difference between the anchor now and the
                    // anchor stored by Complete, with X and Y using opposite signs. For example,
                    // origin (100, 200), current anchor Left 10 and Top 50, and stored Left 15 and
                    // Top 40 give (105, 210).
                    Point2D position = new Point2D(origin.X - anchor.Left + this.anchorBox.Left, origin.Y + anchor.Top - this.anchorBox.Top);
                    renderer.Render(this, position);
                    if (group != null)
                    {
                        renderer.Output.CurrentDocument.EndOptionalContent(group);
                    }
                    renderer.Output.CurrentDocument.End();
                }
                else
                {
                    FlowBox anchor = this.GetAnchorArea();
                    Point2D position = new Point2D(origin.X - anchor.Left + this.anchorBox.Left, origin.Y + anchor.Top - this.anchorBox.Top);
                    renderer.Render(this, position);
                }
            }
        }
        /// <summary>
        /// Variant whose anchor is the nearest ancestor reporting IsRelative, such as any
        /// ContentArea, rather than the page.
        /// </summary>
        public class PageLeaderArea : ContentArea.LeaderArea
        {
            public PageLeaderArea(IArea parent, FoElement element, FoDocumentRenderer renderer) : base(parent, element, renderer)
            {
            }
            public override IAreaBehavior Behavior
            {
                get
                {
                    return BreakKind.Absolute;
                }
            }
            override protected FlowBox GetAnchorArea()
            {
                IArea area = this.parent;
                ArrayList path = new ArrayList();
                // The walk stops at the first ancestor whose IsRelative is true, and that
                // ancestor's clip range becomes the starting box.
                for (; area != null && !area.IsRelative; area = area.Parent)
                {
                    path.Add(area);
                }
                FlowBox box = area.ClipRange;
                for (int index = path.Count - 1; index > -1; index--)
                {
                    area = (path[index] as IArea);
                    box = area.ToInner(box);
                }
                return box;
            }
        }
    }
}
