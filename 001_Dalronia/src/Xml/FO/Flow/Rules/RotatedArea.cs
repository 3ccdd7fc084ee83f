/*
 * Lays out a reference-oriented container whose content is rotated relative to its parent, on top
 * of the shared FlowContainer layout. The constructor normalises the rotation and builds the
 * container's own writing mode and borders. ResolveDimensions runs trial Width and Format passes
 * on a fresh layout state to fill in any unspecified inline and block dimensions, then converts
 * them into the parent's frame. Format remembers the float items its pass produced, and Complete
 * later uses them to distribute height. Begin sets up a translation, End re-arranges start and end
 * offsets from the measured content, and Process positions the translation before rendering.
 */
using FormatResult = Dalronia.Xml.FO.Flow.Iterators.BreakFlag;
using ISplittableArea = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
namespace Dalronia.Xml.FO.Flow.Rules {
    using AreaKind = Dalronia.Xml.PropertyName;
    using LayoutItem = Dalronia.Xml.FO.Layout.Markers.LayoutItem;
    using Dalronia.Xml.FO.Formatting;

    using System;

    using Dalronia.Drawing.Fonts;
    using Dalronia.Xml.FO.Borders;
    using Dalronia.Xml.FO.Formatting.Elements;
    using Dalronia.Xml.FO.IndexRanges;
    using Dalronia.Xml.FO.Core.PageMasters;
    using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
    using Dalronia.Xml.FO.Layout.Markers;
    using Dalronia.Xml.FO.Attributes;
    using Dalronia.Xml.FO.Flow.Iterators;
    using Dalronia.Core;

    internal class RotatedArea : FlowContainer {
        /// <summary>
        /// The reference orientation in degrees, normalised so that -90 becomes 270 and 450 becomes
        /// 90.
        /// </summary>
        private int rotation;

        /// <summary>
        /// Holds the float chain items appended during the most recent Format call.
        /// </summary>
        private ItemList items;
        /// <summary>
        /// Created in Begin, adjusted in End and positioned in Process, and it is exposed as
        /// RelativeOffset.
        /// </summary>
        private Offset translation;
        /// <summary>
        /// Filled in by ResolveDimensions and finally rewritten in the parent's orientation.
        /// </summary>
        internal LengthSpec inlineDimension;
        internal LengthSpec blockDimension;

        /// <summary>
        /// Remembers the previous Complete result, so that padding and height distribution run only
        /// when the fit changes relative to last.
        /// </summary>
        private bool lastFit = true;

        public RotatedArea(IArea parentArea, FoElement areaElement, FoDocumentRenderer renderer) : base(parentArea, areaElement, renderer) {
            // The orientation length is truncated to int before the +360 modulo 360, so 45.7
            // becomes 45.
            this.rotation = ((int)this.element[XslFoSchema.ReferenceOrientationAttribute].ToLength(this.tracker, double.NaN).ToNumber(this.tracker) + 360) % 360;
            this.writingMode = WritingModeParser.Parse(this.element[XslFoSchema.WritingModeAttribute], this.parent.BlockProgression);
            this.borders = new BoxEdges(this.writingMode);
            // The before and after border spaces serve as the start and end lengths.
            this.startLength = this.borders.BeforeEdge.Space;
            this.endLength = this.borders.AfterEdge.Space;

            this.offsets = Placement.Create(this, null);
        }

        /// <summary>
        /// Counts the float items first so that only those appended by this pass are copied, for
        /// example 4 before and 7 after copies 3 items starting at index 4.
        /// </summary>
        public override FormatResult Format(LayoutState state, ContentCursor cursor) {
            int firstItem = state.Floats.Items.Count;
            FormatResult result = base.Format(state, cursor);
            this.items = new ItemList();
            this.items.AddRange(state.Floats.Items, firstItem, state.Floats.Items.Count - firstItem, false);
            return result;
        }

        public override Offset RelativeOffset {
            get {
                return this.translation;
            }
        }

        /// <summary>
        /// Any dimension left NaN is measured by a throwaway layout, and each pass clears children
        /// so no trial content remains.
        /// </summary>
        public void ResolveDimensions(bool force, bool skipMeasure) {
            inlineDimension = this.tracker.InlineProgressionDimension;
            blockDimension = this.tracker.BlockProgressionDimension;

            // The parent's flow range is taken into this container's writing mode and rotated back
            // by the rotation.
            FlowBox outer = parent.FlowRange.Clone(writingMode, -this.rotation);
            LayoutState state = new LayoutState(tracker.Context);
            // The trial state shares one empty SpaceSpecifier and starts its run at negative
            // infinity.
            state.Initial = state.Working = state.Final = new SpaceSpecifier();
            state.Run = new FloatBounds(Single.NegativeInfinity, Single.NegativeInfinity, Single.NegativeInfinity);
            // Inline measuring is skipped under a reversed ContentArea unless force is set.
            if (!(parent is ContentArea) || !(parent as ContentArea).isReversed || force) {
                if (!skipMeasure) {
                    if (Double.IsNaN(this.inlineDimension.Minimum)) {
                        FlowBox leading = outer.Clone();
                        FlowBox trailing = outer.Clone();
                        // With an infinite start, the trailing box is mirrored from its end,
                        // otherwise from its start, and under a BidiInline the leading box is left
                        // open on that side.
                        if (Double.IsPositiveInfinity(trailing.Start)) {
                            trailing.Start = -trailing.End;
                            if (parent is BidiInline) {
                                leading.Start = Double.PositiveInfinity;
                            }
                        }
                        else {
                            trailing.End = -trailing.Start;
                            if (parent is BidiInline) {
                                leading.End = Double.PositiveInfinity;
                            }
                        }
                        state.Leading = state.Trailing = new ExpandableSpan(leading, trailing);
                        // A measure-only Width pass supplies the minimum inline extent.
                        this.Width(state, new ContentIterator(element), true);
                        this.inlineDimension.Minimum = state.Leading.MainExtent;
                        this.children.Clear();
                    }
                    // The maximum pass limits the narrow box to the measured minimum, for example
                    // Start 10 and Minimum 50 give End 40.
                    if (Double.IsNaN(this.inlineDimension.Maximum)) {
                        FlowBox widest = outer.Clone();
                        FlowBox narrowest = outer.Clone();
                        narrowest.End = this.inlineDimension.Minimum - narrowest.Start;
                        if (parent is BidiInline) {
                            widest.End -= Math.Min(0, narrowest.MainExtent - widest.MainExtent);
                        }
                        state.Leading = state.Trailing = new ExpandableSpan(widest, narrowest);
                        this.Width(state, new ContentIterator(element), false);
                        this.inlineDimension.Maximum = state.Leading.MainExtent;
                        this.children.Clear();
                    }
                    // An unset optimum inline size falls back to the maximum.
                    if (Double.IsNaN(this.inlineDimension.Optimum)) {
                        this.inlineDimension.Optimum = this.inlineDimension.Maximum;
                    }
                }
            }
            // Block size is measured only when rotation changes horizontality relative to the
            // parent and measuring is not skipped.
            if (Orientation.Rotate(this.writingMode, this.rotation).IsHorizontal ^ parent.BlockProgression.IsHorizontal && !skipMeasure) {
                // The minimum block extent comes from a Format at the maximum inline width, and
                // the maximum block extent comes from a Format at the minimum inline width.
                if (Double.IsNaN(this.blockDimension.Minimum)) {
                    state.Floats = new BreakChain.MultiWidthChain(Double.NaN);
                    state.Floats.Add(state.Run, null, this);
                    state.Leading = state.Trailing = outer.Clone();
                    state.Leading.End = this.inlineDimension.Maximum - state.Leading.Start;
                    state.Leading = state.Trailing = state.Leading.Clone(parent.BlockProgression, this.rotation);
                    state.Floats = new BreakChain.MultiWidthChain(Double.NaN);
                    state.Floats.Add(state.Run, null, this);
                    state.Current = new SpaceSpecifier();
                    this.Format(state, new ContentIterator(element));
                    // The measured cross extent plus the minimum before-edge space gives the block
                    // size.
                    this.blockDimension.Minimum = this.offsets.OuterArea.CrossExtent + borders.BeforeEdge.Space.Minimum;
                    this.children.Clear();
                }
                if (Double.IsNaN(this.blockDimension.Maximum)) {
                    state.Floats = new BreakChain.MultiWidthChain(Double.NaN);
                    state.Floats.Add(state.Run, null, this);
                    state.Leading = state.Trailing = outer.Clone();
                    state.Leading.End = this.inlineDimension.Minimum - state.Leading.Start;
                    state.Leading = state.Trailing = state.Leading.Clone(parent.BlockProgression, this.rotation);
                    state.Floats = new BreakChain.MultiWidthChain(Double.NaN);
                    state.Floats.Add(state.Run, null, this);
                    state.Current = new SpaceSpecifier();
                    this.Format(state, new ContentIterator(element));
                    this.blockDimension.Maximum = this.offsets.OuterArea.CrossExtent + borders.BeforeEdge.Space.Minimum;
                    this.children.Clear();
                }
                // An unset optimum block size falls back to the minimum.
                if (Double.IsNaN(this.blockDimension.Optimum)) {
                    this.blockDimension.Optimum = this.blockDimension.Minimum;
                }
            }
            // The box is built in the container's own writing mode, converted to the parent's
            // progression and rotated, and then the dimensions are read back from it.
            BoxArea area = new BoxArea(writingMode, blockDimension, blockDimension, inlineDimension, inlineDimension).Clone(parent.BlockProgression).Rotate(rotation);
            inlineDimension = (LengthSpec)area.Start;
            blockDimension = (LengthSpec)area.Width;
        }

        public override bool Complete(LayoutState state, bool last) {
            bool result = base.Complete(state, last);

            // Skipped inside a BidiInline, and it runs only when completion succeeded and lastFit
            // differs from last.
            if (!(parent is BidiInline) && result && lastFit ^ last) {
                FlowBox min = parent.Placement.OuterArea.Clone(writingMode, rotation);
                // The after edge is padded up to the parent's cross extent, so a cross extent of
                // 80 against 100 adds 20.
                if (this.offsets.OuterArea.CrossExtent < min.CrossExtent) {
                    this.offsets.AfterEdge = this.offsets.AfterEdge + min.CrossExtent - this.offsets.OuterArea.CrossExtent;
                }
                LayoutHelper.DistributeHeight(this, element, items);
            }

            this.lastFit = result;

            return result;
        }

        public override AreaKind Display {
            get {
                // Inline containers and block containers report different reference classes.
                if (element.Name == XslFoSchema.InlineContainerElement) {
                    return AreaClasses.InlineContainerReference;
                }
                return AreaClasses.BlockContainerReference;
            }
        }

        /// <summary>
        /// Always reports floating, unlike the parent-driven IsPositioned.
        /// </summary>
        public override bool IsFloating {
            get {
                return true;
            }
        }

        /// <summary>
        /// Returns the rotation in degrees, and End passes this value on to Orientation.Rotate.
        /// </summary>
        public override int ChildCount {
            get {
                return rotation;
            }
        }

        /// <summary>
        /// No background is painted for this container.
        /// </summary>
        public override void PaintBackground(BackgroundPainter painter, Point2D position) {
        }

        /// <summary>
        /// Offsets the origin by the differences between the final area and the parent's flow range
        /// along the parent's axes, then by the before border along the rotated end vector.
        /// </summary>
        public override void Process(AreaRenderer renderer, Point2D origin) {
            Point2D position = origin
                + (offsets.FinalArea.Start - this.parent.FlowRange.Start) * this.parent.BlockProgression.StartVector
                + (offsets.FinalArea.CrossStart - this.parent.FlowRange.CrossStart) * this.parent.BlockProgression.EndVector
                + (borders.BeforeEdge.Space.Minimum) * Orientation.Rotate(writingMode, this.rotation).EndVector;
            // The translation is positioned relative to the computed position before rendering.
            translation.Position = position + translation * this.writingMode;
            renderer.Render(this, position);
        }

        /// <summary>
        /// The state is marked pending before base layout, and the translation is taken from the
        /// offsets only after base.Begin has set them.
        /// </summary>
        protected override FormatResult Begin(LayoutState state) {
            state.IsPending = true;
            FormatResult result = base.Begin(state);
            translation = new Offset(-this.offsets.Start, -this.offsets.BeforeEdge);
            return result;
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so reference-type members are shared between
        /// clones.
        /// </summary>
        protected override FlowContainer Clone() {
            return MemberwiseClone() as FlowContainer;
        }

        protected override void End(LayoutState state) {
            double before = 0;
            // The after value starts from the current space, consumed with an argument of -1.
            double after = state.Current.Add + state.Current.ConsumeLength(-1);
            BoxItem box;
            foreach (LayoutItem item in state.Floats.Items) {
                // Only BoxItems of type 3 that belong to this container widen before and after.
                if (item.Type == 3) {
                    box = item as BoxItem;
                    if (box.Context == this) {
                        box.Measure(this, ref before, ref after);
                    }
                }
            }
            foreach (IArea child in children) {
                // Non-block children are shifted by the accumulated before amount.
                if (!child.Behavior.IsBlock) {
                    (child as ISplittableArea).Offset += before;
                }
            }
            Orientation rotated = Orientation.Rotate(writingMode, ChildCount);
            // When the rotated direction matches the parent's end direction (for positioned
            // parents) or start direction, the start offset moves into the translation and the
            // whole extent goes to the end side, and otherwise the extent goes to the start side.
            if (this.parent.IsPositioned ? rotated.EndDirection == this.parent.BlockProgression.EndDirection : rotated.StartDirection == this.parent.BlockProgression.StartDirection) {
                this.translation.Y -= this.offsets[startSide];
                this.offsets[startSide] = 0;
                this.offsets[endSide] = before + after;
            }
            else {
                this.offsets[endSide] = 0;
                this.offsets[startSide] = before + after;
            }
            // The area is re-arranged so that the new start and end offsets take effect.
            this.offsets.Arrange(this.offsets.OuterArea, this);
        }

        /// <summary>
        /// Positioning is inherited from the parent.
        /// </summary>
        public override bool IsPositioned {
            get {
                return parent.IsPositioned;
            }
        }
    }
}
