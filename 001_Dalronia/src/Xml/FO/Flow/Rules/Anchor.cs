/*
 * Lays out an anchor that stands in the flow for a footnote or float element and takes up no space
 * there. Format records the anchor's offset, arranges a zero-sized placement and, depending on the
 * float attribute and the parent, either registers the anchor as a float destination or queues the
 * out-of-flow content. CollectOutOfFlow does the queuing and has two modes: during Format it
 * receives the layout state and writes to state.Floats, and through AddBreaks it receives an
 * explicit BreakChain. Process later draws the anchor at the recorded offset. Most layout and
 * splitting members are empty or return constants.
 */
using FoAttribute = Dalronia.Xml.FO.IAttributeValue;
using FormatResult = Dalronia.Xml.FO.Flow.Iterators.BreakFlag;
using ISplittableArea = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
namespace Dalronia.Xml.FO.Flow.Rules {
    using AreaKind = Dalronia.Xml.PropertyName;
    using Dalronia.Xml.FO.Formatting;

    using System;
    using System.Collections;

    using Dalronia.Drawing.Fonts;
    using Dalronia.Xml.FO.Borders;
    using Dalronia.Xml.FO.Formatting.Elements;
    using Dalronia.Xml.FO.IndexRanges;
    using Dalronia.Xml.FO.Layout.Markers;
    using Dalronia.Xml.FO.Core.PageMasters;
    using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
    using Dalronia.Xml.FO.Layout.Columns;
    using Dalronia.Xml.FO.Attributes;
    using Dalronia.Xml.FO.Flow.Iterators;
    using Dalronia.Core;
    using Dalronia.Unicode;

    /// <summary>
    /// The area is both an alignment context and a splittable area, but nearly all of its splitting
    /// and alignment members are no-ops.
    /// </summary>
    internal class Anchor : FormattingObject, IArea, ISplittableArea {
        /// <summary>
        /// Can be replaced through IArea.Parent, but writingMode and borders are taken from the
        /// parent given to the constructor and are not refreshed.
        /// </summary>
        private IArea parent;

        private BlockProperties properties;
        private FoElement element;

        private Orientation writingMode;
        private BoxEdges borders;

        /// <summary>
        /// Stays null until Format copies state.Breaker into it, and it is exposed through
        /// FormattingObject.Shaper.
        /// </summary>
        private TextShaper script;

        /// <summary>
        /// Set only by Format, and it switches the Behavior the anchor reports.
        /// </summary>
        private bool isFloat;

        private Placement placement;

        /// <summary>
        /// Holds the block offset of the current space at format time, and both Process and the
        /// float length bookkeeping use it.
        /// </summary>
        private double offset;

        /// <summary>
        /// Only CollectOutOfFlow adds entries here, and it adds RelativePosition objects, while
        /// ChildCount still reports 0.
        /// </summary>
        private ArrayList children = new ArrayList();

        public Anchor(IArea parentArea, FoElement areaElement, FoDocumentRenderer renderer) {
            this.parent = parentArea;
            this.properties = new BlockProperties(this, renderer);
            this.element = areaElement;
            this.writingMode = this.parent.BlockProgression;
            this.borders = new BoxEdges(this.writingMode);

            // The placement stays empty until Format arranges it.
            this.placement = Placement.CreateEmpty();
        }

        /// <summary>
        /// Factory with its parameters reordered, passing state.State on as the renderer.
        /// </summary>
        public static IArea Create(FoElement areaElement, IArea parentArea, LayoutState state) {
            return new Anchor(parentArea, areaElement, state.State);
        }

        IArea IArea.Parent {
            get {
                return parent;
            }
            set {
                parent = value;
            }
        }

        /// <summary>
        /// A plain anchor reports Anchor behavior, and once Format has marked it as a float it
        /// reports Normal.
        /// </summary>
        IAreaBehavior IArea.Behavior {
            get {
                if (!isFloat) {
                    return BreakKind.Anchor;
                }
                return BreakKind.Normal;
            }
        }

        /// <summary>
        /// Footnote elements report the Footnote class, and every other element name falls through
        /// to AnyArea.
        /// </summary>
        AreaKind IArea.Display {
            get {
                string name;
                switch (name = element.Name.Name) {
                    case "footnote":
                        return AreaClasses.Footnote;
                }
                return AreaClasses.AnyArea;
            }
        }

        Orientation IArea.BlockProgression {
            get {
                return writingMode;
            }
        }

        /// <summary>
        /// Reports false even after Format sets isFloat, so float status is visible only through
        /// Behavior.
        /// </summary>
        bool IArea.IsFloating {
            get {
                return false;
            }
        }

        bool IArea.IsRelative {
            get {
                return false;
            }
        }

        bool IArea.IsPositioned {
            get {
                return false;
            }
        }

        bool IArea.CanBreak {
            get {
                return true;
            }
        }

        bool IArea.CanStretch {
            get {
                return true;
            }
        }

        BoxEdges IArea.Edges {
            get {
                return borders;
            }
        }

        /// <summary>
        /// Both the content area and the flow range come from the placement, which Format arranges
        /// from a zero-sized box.
        /// </summary>
        FlowBox IArea.ContentArea {
            get {
                return this.placement.FinalArea;
            }
        }

        FlowBox IArea.FlowRange {
            get {
                return this.placement.OuterArea;
            }
        }

        Placement IArea.Placement {
            get {
                return placement;
            }
        }

        FoElement IArea.Element {
            get {
                return element;
            }
        }

        FlowBox IArea.ClipRange {
            get {
                return null;
            }
        }

        BlockProperties IArea.Properties {
            get {
                return properties;
            }
        }

        /// <summary>
        /// No cursor is created, so the anchor's content is not iterated as normal flow.
        /// </summary>
        ContentCursor IArea.CreateCursor(LayoutState state, ContentCursor cursor) {
            return null;
        }

        FormatResult IArea.Format(LayoutState state, ContentCursor cursor) {
            this.script = state.Breaker;
            // For example, Current.Add 3 and Current.Value.Minimum 2 give an offset of 5.
            this.offset = state.Current.Add + state.Current.Value.Minimum;
            // Arranging a zero-sized box keeps the anchor from taking space in the flow.
            this.placement.Arrange(FlowBox.Create(writingMode, 0d, 0d, 0d, 0d), this);
            // Advances past entries the cursor already reports as finished.
            while (cursor.IsFinished()) {
                cursor.Skip();
            }
            // The float path is taken only outside line breaking (no Breaker) and only when the
            // float attribute's type is 9.
            if (state.Breaker == null && element[XslFoSchema.FloatAttribute].Type == 9) {
                this.isFloat = true;
                // The float entry that is last so far gets this anchor as its destination, and its
                // maximum length is offset plus Initial.Add, so offset 5 with Initial.Add 2 gives
                // 7.
                state.Floats.Last.Destination = this;
                state.Floats.Last.MaximumLength = this.offset + state.Initial.Add;
                // Out-of-flow content is queued before the new float entry is added, and
                // ResolvedLength is set after the Add on whatever entry is Last by then.
                if (!(this.parent is LineArea) && this.parent.IsPositioned) {
                    CollectOutOfFlow(state, null);
                }
                state.Floats.Add(state.Run, this, null);
                state.Floats.Last.ResolvedLength = this.offset + state.Final.Add;
            } else if (!(this.parent is LineArea) && this.parent.IsPositioned) {
                CollectOutOfFlow(state, null);
            }
            if (cursor != null) {
                if (!cursor.HasNext()) {
                    cursor.Skip();
                }
            }
            // Always reports completion, so the anchor is never split across breaks.
            return FormatResult.Create(true, FormatResultType.Completed);
        }

        bool IArea.Complete(LayoutState state, bool last) {
            return LayoutHelper.RegisterIndexEntries(this, state, last);
        }

        /// <summary>
        /// Skips at least one cursor entry plus any further finished ones, and it contributes no
        /// width.
        /// </summary>
        bool IArea.Width(LayoutState state, ContentCursor cursor, bool measureOnly) {
            do {
                cursor.Skip();
            } while (cursor.IsFinished());
            return false;
        }

        /// <summary>
        /// Applies the element's position offset, then shifts by the stored offset along the
        /// parent's end vector when the parent is positioned, and along its start vector otherwise.
        /// </summary>
        void IArea.Process(AreaRenderer renderer, Point2D origin) {
            LayoutHelper.ApplyPositionOffset(ref origin, element, this);
            renderer.Render(this, origin + this.offset * (this.parent.IsPositioned ? this.parent.BlockProgression.EndVector : this.parent.BlockProgression.StartVector));
        }

        /// <summary>
        /// Anchors paint no background and no cell borders.
        /// </summary>
        void IArea.PaintBackground(BackgroundPainter painter, Point2D position) {
        }

        void IArea.DrawCellBorder(BorderRenderer painter, Point2D position) {
        }

        ICollection IArea.Children {
            get {
                return children;
            }
        }

        /// <summary>
        /// Font size is computed from the element against the configured default size.
        /// </summary>
        double IArea.FontSize {
            get {
                return this.element.ComputeFontSize(properties.Configuration.Fonts.FontSize);
            }
        }

        IFont IArea.Font {
            get {
                return this.element.Font2;
            }
        }

        int IArea.ChildCount {
            get {
                return 0;
            }
        }

        Offset IArea.RelativeOffset {
            get {
                return null;
            }
        }

        /// <summary>
        /// No borders or padding are applied, so both conversions return the box unchanged.
        /// </summary>
        FlowBox IArea.ToOuter(FlowBox box) {
            return box;
        }

        FlowBox IArea.ToInner(FlowBox box) {
            return box;
        }

        TextShaper FormattingObject.Shaper {
            get {
                return this.script;
            }
        }

        /// <summary>
        /// The anchor contains no lines, so indenting, alignment and justification do nothing.
        /// </summary>
        void FormattingObject.SetIndents(ScaledLength length, double start, double end) {
        }

        void FormattingObject.Align(Alignment alignment, ref double start, ref double end, ref double spacing, ref double leading, ref double trailing, double available, double lineHeight, int count) {
        }

        void FormattingObject.Justify(ScaledLength length, ref double start, ref double end, int first, int last, double lineHeight) {
        }

        /// <summary>
        /// Queues content into the given chain with no layout state.
        /// </summary>
        void FormattingObject.AddBreaks(BreakChain chain) {
            CollectOutOfFlow(null, chain);
        }

        /// <summary>
        /// When chain is non-null the items go into the chain, and otherwise they go into
        /// state.Floats, so each call must supply at least one of the two.
        /// </summary>
        private void CollectOutOfFlow(LayoutState state, BreakChain chain) {
            if (this.element != null) {
                switch (this.element.Name.Name) {
                    case "footnote": {
                            // The footnote body is looked up as a child of the anchor element.
                            // If none is found, nothing is queued.
                            FoElement footnote = this.element[0, XslFoSchema.FootnoteBodyElement] as FoElement;
                            if (footnote != null) {
                                if (chain != null) {
                                    // Positioned append into a supplied chain, plain append into
                                    // the state's float chain.
                                    chain.AppendItemPositioned(new ElementItem(footnote));
                                }
                                else {
                                    state.Floats.AppendItem(new ElementItem(footnote));
                                }
                            }
                            break;
                        }
                    case "float": {
                            // The kind is resolved from the float attribute together with the
                            // writing mode and the page parity from the context.
                            int kind = SideAttribute.ResolveKind(this.element[XslFoSchema.FloatAttribute], this.writingMode, this.properties.Context.IsOddPage);
                            switch (kind) {
                                // Kind 8 queues nothing.
                                case 8:
                                    break;
                                // Kind 9 queues the element as a PositionItem.
                                case 9:
                                    if (chain != null) {
                                        chain.AppendItemPositioned(new PositionItem(this.element));
                                    }
                                    else {
                                        state.Floats.AppendItem(new PositionItem(this.element));
                                    }
                                    break;
                                // Kinds 1, 2 and 7 build a RelativePosition laid out against a
                                // target ancestor.
                                case 1:
                                case 2:
                                case 7: {
                                        if (chain == null) {
                                            chain = state.Floats;
                                        }
                                        IArea target = parent;
                                        // Without a ref-parent attribute the type defaults to 2.
                                        int type = 2;
                                        FoAttribute attribute = element.Attributes[XslFoSchema.RefParentAttribute];
                                        if (attribute != null) {
                                            type = attribute.Type;
                                        }
                                        if (type == 2) {
                                            // Type 2 climbs to the nearest container ancestor that
                                            // is not a line, and any other type climbs to the
                                            // enclosing Page.
                                            while (target != null) {
                                                if (target.Behavior.IsContainer && !(target is LineArea)) {
                                                    break;
                                                }
                                                target = target.Parent;
                                            }
                                        }
                                        else {
                                            while (target != null && !(target is Page)) {
                                                target = target.Parent;
                                            }
                                        }
                                        // A position is built only when the target exposes a
                                        // relative offset, such as a RotatedArea after Begin has
                                        // set its translation.
                                        if (target.RelativeOffset != null) {
                                            RelativePosition position = new RelativePosition(this, target, this.element, this.properties.Context);
                                            // The position is formatted against the items already
                                            // present in the chain.
                                            position.Format(state, new RelativePosition.Position(element), chain == null ? null : chain.Items);
                                            this.children.Add(position);

                                            FlowBox bounds = position.FloatArea;
                                            // The float area becomes a BoxItem template, which is
                                            // then appended to the chain.
                                            position.template = new BoxItem(bounds, position, position.Anchor, null, position.Alignment);
                                            if (chain != null) {
                                                chain.AppendItem(position.template);
                                            }
                                        }
                                        break;
                                    }
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// There are no lines to return.
        /// </summary>
        ArrayList FormattingObject.GetLines(bool all) {
            return null;
        }

        void FormattingObject.ApplyDecorations(DecorationBuilder builder, double start, double end, double thickness) {
        }

        /// <summary>
        /// Always reads 0, and assigned values are discarded.
        /// </summary>
        public virtual double Clear {
            get {
                return 0;
            }
            set {
            }
        }

        /// <summary>
        /// The splitting hooks do nothing, so an anchor is neither laid out by level nor divided.
        /// </summary>
        void ISplittableArea.Layout(SpaceSpecifier space, ref FloatBounds bounds, bool first, ref double extent, bool last, LayoutState state) {
        }

        void ISplittableArea.ApplySpace(SpaceSpecifier space, bool forced) {
        }

        ISplittableArea ISplittableArea.Split(IArea first, IArea second, int index) {
            return null;
        }

        void ISplittableArea.FillLevels(LevelTable table) {
        }

        double ISplittableArea.GetLevelHeight(double available, LevelTable table, int level) {
            return 0;
        }

        /// <summary>
        /// Always accepts the adjustment.
        /// </summary>
        bool ISplittableArea.Adjust(bool flag, FuzzyNumber extent, bool last) {
            return true;
        }

        /// <summary>
        /// Always reports dirty, and the setter is ignored.
        /// </summary>
        bool ISplittableArea.IsDirty {
            get {
                return true;
            }
            set {
            }
        }

        /// <summary>
        /// Reports NaN, and writes are discarded.
        /// </summary>
        double ISplittableArea.Offset {
            get {
                return Double.NaN;
            }
            set {
            }
        }
    }
}
