/*
 * Lays out a tab as an inline area whose width reaches a tab stop. Format converts the box's start
 * into the frame of the nearest enclosing page or inline area, picks a stop from the element's
 * TabsAttribute.Positions beyond that point and, for a left stop, stretches the area to it. Tabs
 * on one line hand off through the line's "current-tab" cache entry: each new tab settles the
 * right or center shift owed by the previous one and freezes it. FillLevels later measures back
 * from the line's end to a block-behaving child for a right or center stop, and GetLevelHeight
 * applies the accumulated shift.
 */
using ElementName = Dalronia.Xml.PropertyName;
using ElementType = Dalronia.Xml.PropertyName;
namespace Dalronia.Xml.FO.Elements.Tabs
{
    using System;
    using System.Collections;
    using Dalronia.Drawing.Fonts;
    using Dalronia.Core;
    using Dalronia.Unicode;
    using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
    using Dalronia.Xml.FO.Core.PageMasters;
    using Dalronia.Xml.FO.Borders;
    using Dalronia.Xml.FO.Flow.Iterators;
    using Dalronia.Xml.FO.Formatting;
    using Dalronia.Xml.FO.Formatting.Elements;
    using Dalronia.Xml.FO.IndexRanges;
    using Dalronia.Xml.ElementTree;

    internal class TabBox : FormattingObject, AreaBase, AlignmentContext
    {
        private AlignmentContext parent;
        private Orientation writingMode;
        private BoxEdges borders;
        private Placement placement;
        private FoElement element;
        private BlockProperties properties;
        /// <summary>
        /// Position of the box along the parent's flow axis, set in Format from the current space
        /// state and read by Offset, Process, Layout and ApplyDecorations.
        /// </summary>
        private double blockOffset;
        private TextShaper typeface;
        /// <summary>
        /// Shift that this tab's right or center stop imposes; set by the next tab on the line in
        /// Format, or added to in FillLevels while the box stays adjustable.
        /// </summary>
        private double tabShift;
        /// <summary>
        /// Shift this box received from the previous tab on the same line; GetLevelHeight applies
        /// only the part of tabShift beyond it.
        /// </summary>
        private double initialShift;
        /// <summary>
        /// Main extent of the line's flow range, captured in Format and added to level 2 in
        /// FillLevels when a stop was chosen.
        /// </summary>
        private double lineExtent;
        /// <summary>
        /// Nearest enclosing LineArea met while walking outward in Format; stays null when the walk
        /// meets none.
        /// </summary>
        private LineArea line;
        /// <summary>
        /// Format sets Offset to NaN before choosing a stop, and NaN means none was found, so
        /// FillLevels and GetLevelHeight fall back to the plain area extent.
        /// </summary>
        private Tab tab;
        /// <summary>
        /// Cleared when a later tab on the same line has already set this box's shift, so
        /// FillLevels does not add to it again.
        /// </summary>
        private bool adjustable = true;
        /// <summary>
        /// Start of the box in the outer container's frame, plus any shift from the previous tab;
        /// stays NaN when Format finds no page or inline area above.
        /// </summary>
        private double tabStart = double.NaN;

        /// <summary>
        /// Uses the layout state only for its renderer, passed as state.State.
        /// </summary>
        public static AlignmentContext CreateBox(FoElement element, AlignmentContext parent, LayoutState state)
        {
            return new TabBox(parent, element, state.State);
        }

        public TabBox(AlignmentContext parent, FoElement element, FoDocumentRenderer renderer)
        {
            this.element = element;
            this.parent = parent;
            this.properties = new BlockProperties(this, renderer);
            // The parent is assigned above because the writing mode is read from its block
            // progression.
            this.writingMode = this.parent.BlockProgression;
            this.borders = new BoxEdges(this, this.element);
            this.placement = Placement.Create(this, this.element);
        }

        public TextShaper Shaper => this.typeface;

        /// <summary>
        /// Indent, alignment, justification and break hooks do nothing; the tab's extent is set
        /// through Placement.ArrangeReversed in Format and GetLevelHeight instead.
        /// </summary>
        public void SetIndents(ScaledLength length, double start, double end)
        {
        }

        public void Align(Dalronia.Xml.FO.Flow.Iterators.Alignment alignment, ref double start, ref double end, ref double ascent, ref double descent, ref double leading, double baseline, double lineHeight, int level)
        {
        }

        public void Justify(ScaledLength length, ref double start, ref double end, int first, int level, double lineHeight)
        {
        }

        public void AddBreaks(Dalronia.Xml.FO.Flow.Iterators.BreakChain chain)
        {
        }

        public ArrayList GetLines(bool all)
        {
            return null;
        }

        /// <summary>
        /// Opens and at once closes a decoration span for the element, so no child decorations nest
        /// inside it.
        /// </summary>
        public void ApplyDecorations(DecorationBuilder builder, double position, double direction, double depth)
        {
            // Forward places the span at position + blockOffset from -FinalArea.Start to
            // +FinalArea.End; reverse mirrors it and swaps the border spaces. Position 10,
            // blockOffset 5 and FinalArea 0..30 give 15..45 forward and -25..5 in reverse.
            if (direction > 0)
            {
                builder.BeginElement(this.element, position + this.blockOffset - this.placement.FinalArea.Start, this.borders.Start.Space, position + this.blockOffset + this.placement.FinalArea.End, this.borders.End.Space, depth, true, this.writingMode.IsVertical);
            }
            else
            {
                builder.BeginElement(this.element, position - this.blockOffset - this.placement.FinalArea.End, this.borders.End.Space, position - this.blockOffset + this.placement.FinalArea.Start, this.borders.Start.Space, depth, true, this.writingMode.IsVertical);
            }
            builder.EndElement(this.element);
        }

        public void Layout(SpaceSpecifier space, ref FloatBounds bounds, bool applyKeeps, ref double value, bool before, LayoutState state)
        {
            Orientation rotated = Orientation.Rotate(this.writingMode, ChildCount);
            space = new SpaceSpecifier(space);
            // CanStretch and CanBreak both return true, so discard is false whichever side the XOR
            // selects.
            bool discard = ((rotated == this.parent.BlockProgression) ^ before) ? !CanStretch : !CanBreak;
            if (before)
            {
                // Before the box, the resolved start spacing is subtracted from the addend taken
                // relative to the outer area's start, and value is the addend less the space
                // range's minimum.
                space.Add += Offset - placement.ResolvedOuterArea.Start - space.Combine(placement.ResolvedSpacing.Start, placement.ResolvedLengths.Start, FuzzyNumber.None, discard);
                value = space.Add - space.Value.Minimum;
                if (applyKeeps)
                {
                    properties.ApplyKeepWithPrevious(ref bounds);
                }
            }
            else
            {
                // After the box the same spacing is added instead, and value also covers the whole
                // outer extent, reaching the box's far edge.
                space.Add += Offset - placement.ResolvedOuterArea.Start + space.Combine(placement.ResolvedSpacing.Start, placement.ResolvedLengths.Start, FuzzyNumber.None, discard);
                value = space.Add + placement.OuterArea.MainExtent + space.Value.Minimum;
                if (applyKeeps)
                {
                    properties.ApplyKeepWithNext(ref bounds);
                }
            }
        }

        public void ApplySpace(SpaceSpecifier space, bool before)
        {
        }

        public AreaBase Split(AlignmentContext first, AlignmentContext second, int index)
        {
            return null;
        }

        public void FillLevels(LevelTable levels)
        {
            // A NaN offset means Format found no stop beyond the start, so only the area's own
            // extent counts toward level 2.
            if (!double.IsNaN(this.tab.Offset))
            {
                // Left stops were resolved in Format; a box whose shift a later tab has already
                // set is skipped here.
                if (this.adjustable && this.line != null && this.tab.Alignment != TabAlignment.Left)
                {
                    // contentEnd receives the end of a block-behaving child; pending collects the
                    // edge spaces of the inline children met before it in this backward scan.
                    double contentEnd = 0;
                    FuzzyNumber pending = FuzzyNumber.None;
                    LineArea.SegmentList segments = this.line.Children as LineArea.SegmentList;
                    // Segments and their children are walked from last to first, so the first
                    // block-behaving child met in a segment is the one nearest its end.
                    for (int segmentIndex = segments.Items.Count - 1; segmentIndex > -1; segmentIndex--)
                    {
                        IList children = (segments.Items[segmentIndex] as LineArea.SegmentList.Segment).Children;
                        if (children != null)
                        {
                            for (int childIndex = children.Count - 1; childIndex > -1; childIndex--)
                            {
                                AreaBase child = children[childIndex] as AreaBase;
                                if (child != null)
                                {
                                    if (child.Behavior.IsBlock)
                                    {
                                        // The gathered inline spacing is merged with the child's
                                        // end edge space and only the minimum of the result is
                                        // counted.
                                        contentEnd = child.Offset + child.ContentArea.End + FuzzyNumber.Combine(pending, child.Edges.End.Space, true).Minimum;
                                        AlignmentContext container = this.line;
                                        FlowBox box = FlowBox.Create(this.line.BlockProgression, 0, 0, 0, 0);
                                        // A zero-width box at contentEnd, relative to the line's
                                        // flow start, is converted outward in the same way Format
                                        // converts the tab's own start.
                                        box.Start = 0 - (box.End = 0 - (this.line.FlowRange.Start - contentEnd));
                                        while (container != null && !(container is Dalronia.Xml.FO.Layout.Columns.Page) && !(container is InlineArea))
                                        {
                                            box = container.ToOuter(box);
                                            container = container.Parent;
                                        }
                                        // Without a page or inline area above there is no frame to
                                        // compare with the stop, so no shift is taken.
                                        if (container == null)
                                        {
                                            break;
                                        }
                                        // end is contentEnd in the same frame as tabStart and the
                                        // stop offset.
                                        double end = 0 - box.Start + container.FlowRange.Start;
                                        switch (this.tab.Alignment)
                                        {
                                            case TabAlignment.Right:
                                                // Right: content ending at 150 before a stop at 200
                                                // adds 50 to the shift.
                                                this.tabShift += this.tab.Offset - end;
                                                break;
                                            case TabAlignment.Center:
                                                // Center: the span tabStart..end is centered on the
                                                // stop; tabStart 100, end 140 and stop 160 add
                                                // (320-140-100)/2 = 40, and a span already past
                                                // center adds nothing.
                                                this.tabShift += Math.Max((2 * this.tab.Offset - end - this.tabStart) / 2, 0);
                                                break;
                                        }
                                        break;
                                    }
                                    bool merge = true;
                                    // Inline children contribute both edge spaces to the pending
                                    // space until a block-behaving child is reached.
                                    pending = FuzzyNumber.Combine(merge, pending, child.Edges.Start.Space, child.Edges.End.Space);
                                }
                            }
                        }
                    }
                }
                // With a stop chosen, level 2 grows by the full line extent rather than by the
                // box's own extent.
                levels[2] += this.lineExtent;
            }
            else
            {
                levels[2] += this.placement.FinalArea.MainExtent;
            }
        }

        /// <summary>
        /// Only level 2 carries the tab shift: the area is rearranged to its outer extent plus the
        /// shift not already received from the previous tab, and that extra amount is returned.
        /// tabShift 25 with initialShift 10 widens the area by 15 and returns 15.
        /// </summary>
        public double GetLevelHeight(double available, LevelTable levels, int level)
        {
            if (level == 2 && !double.IsNaN(this.tab.Offset))
            {
                this.placement.ArrangeReversed(FlowBox.Create(this.writingMode, 0, 0, 0, this.placement.OuterArea.MainExtent + this.tabShift - this.initialShift), this);
                return this.tabShift - this.initialShift;
            }
            return 0;
        }

        public bool Adjust(bool force, FuzzyNumber space, bool before)
        {
            return false;
        }

        /// <summary>
        /// Dirty state and clearance are not tracked: the getters return constants and the setters
        /// discard the value.
        /// </summary>
        public bool IsDirty
        {
            get { return false; }
            set { }
        }

        public double Offset
        {
            get { return this.blockOffset; }
            set { this.blockOffset = value; }
        }

        public double Clear
        {
            get { return 0; }
            set { }
        }

        public AlignmentContext Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        public Dalronia.Xml.FO.Flow.Iterators.IAreaBehavior Behavior => Dalronia.Xml.FO.Flow.Iterators.BreakKind.Normal;

        public ElementName Display => AreaClasses.Leader;

        public Orientation BlockProgression => this.writingMode;

        public bool IsFloating => false;

        public bool IsRelative => true;

        public bool IsPositioned => false;

        public bool CanBreak => true;

        public bool CanStretch => true;

        public BoxEdges Edges => this.borders;

        public FlowBox ContentArea => this.placement.FinalArea;

        public FlowBox FlowRange => this.placement.OuterArea;

        public Placement Placement => this.placement;

        public FoElement Element => this.element;

        public FlowBox ClipRange => this.placement.OuterArea;

        public BlockProperties Properties => this.properties;

        public ContentCursor CreateCursor(LayoutState state, ContentCursor cursor)
        {
            return new LayoutCursor(this.element);
        }

        public BreakFlag Format(LayoutState state, ContentCursor cursor)
        {
            // Reset first so a box formatted again keeps no stop from an earlier pass.
            this.tab.Offset = double.NaN;
            this.typeface = state.Breaker;
            this.blockOffset = state.Current.Add + state.Current.Combine(this.placement.Spacing.Start, this.placement.Lengths.Start, this.borders.Start.Space, false) + state.Current.Value.ToDouble(-1);
            // The box becomes the destination of the last float run entry if there is one,
            // otherwise of a new entry; a second entry with it as source is added near the end.
            if (state.Floats.Last != null)
            {
                state.Floats.Last.Destination = this;
            }
            else
            {
                state.Floats.Add(state.Run, null, this);
            }
            FlowBox box = FlowBox.Create(this.parent.BlockProgression);
            // Begins in the parent's coordinates; ToOuter in the loop converts it upward, one
            // container at a time.
            box.Start = 0 - (box.End = 0 - (this.parent.FlowRange.Start - this.blockOffset));
            AlignmentContext container = this.parent;
            // Walks outward until a page or inline area, the frame in which stop offsets are
            // compared; a null container means no such frame exists.
            while (container != null && !(container is Dalronia.Xml.FO.Layout.Columns.Page) && !(container is InlineArea))
            {
                if (container is LineArea)
                {
                    this.line = container as LineArea;
                    // The parent's text indent is folded in only for lines that can break, moving
                    // the measured start further by the indent.
                    if (this.line.CanBreak)
                    {
                        double indent = this.line.Parent.Properties.TextIndent;
                        if (!Double.IsNaN(indent))
                        {
                            box.Start -= indent;
                            box.End += indent;
                        }
                    }
                }
                box = container.ToOuter(box);
                container = container.Parent;
            }
            // The area is first arranged with zero extent, which is what remains when no frame or
            // stop is found.
            this.placement.ArrangeReversed(FlowBox.Create(this.writingMode), this);
            double shift = 0;
            if (container != null)
            {
                // box.Start holds the negated start relative to container.FlowRange.Start, so this
                // recovers the start in the container's frame.
                this.tabStart = 0 - box.Start + container.FlowRange.Start;
                if (this.line != null)
                {
                    this.lineExtent = this.line.FlowRange.MainExtent;
                    // This box's start marks where the content aligned by the previous tab ends,
                    // so that tab's shift is settled here.
                    TabBox previous = this.line.cache["current-tab"] as TabBox;
                    if (previous != null)
                    {
                        TabAlignment alignment = previous.tab.Alignment;
                        switch (alignment)
                        {
                            case TabAlignment.Right:
                                // Right: content ending at 150 before the previous stop at 200
                                // gives shift 50.
                                shift = previous.tab.Offset - this.tabStart;
                                break;
                            case TabAlignment.Center:
                                // Center: previous start 40, this start 80 and previous stop 100
                                // give (200-80-40)/2 = 40, centering the 40-wide span on 100;
                                // negative results clamp to 0, and a left stop leaves shift 0.
                                shift = Math.Max((2 * previous.tab.Offset - this.tabStart - previous.tabStart) / 2, 0);
                                break;
                        }
                        // The shift is stored on both boxes and the previous box is frozen so its
                        // FillLevels adds nothing further.
                        this.initialShift = previous.tabShift = shift;
                        previous.adjustable = false;
                    }
                }
                this.tabStart += shift;
                // Before a stop is chosen, this box's area takes the shift as its extent.
                this.placement.ArrangeReversed(FlowBox.Create(this.writingMode, 0, 0, 0, shift), this);
                TabsAttribute tabs = this.element[TabsAttribute.TabsPositionsKey] as TabsAttribute;
                if (tabs != null)
                {
                    foreach (Tab stop in tabs.Positions)
                    {
                        // Stops are taken in array order and the first more than 0.001 beyond the
                        // shifted start wins, so a stop exactly at the start is passed over.
                        if (stop.Offset > this.tabStart + 0.001)
                        {
                            this.tab = stop;
                            if (this.tab.Alignment == TabAlignment.Left)
                            {
                                // A left stop fixes the width at once; box.Start -
                                // container.FlowRange.Start is minus the unshifted start, so start
                                // 30 and stop 72 give extent 42.
                                this.placement.ArrangeReversed(FlowBox.Create(this.writingMode, 0, 0, 0, stop.Offset + box.Start - container.FlowRange.Start), this);
                            }
                            break;
                        }
                    }
                }
                if (this.line != null)
                {
                    // Registering this box lets the next tab on the line settle the right or
                    // center shift of this one.
                    this.line.cache["current-tab"] = this;
                }
            }
            do
            {
                cursor.Skip();
            } while (cursor.IsFinished());
            state.Floats.Add(state.Run, this, null);
            // The source entry records how far the box reaches, including the final space's addend
            // and minimum.
            state.Floats.Last.ResolvedLength = this.blockOffset + this.ContentArea.End + state.Final.Add + state.Final.Value.Minimum;
            return BreakFlag.Create(true, FormatResultType.Completed);
        }

        public bool Complete(LayoutState state, bool force)
        {
            // Index entries are registered through the shared helper, whose result is the
            // completion status.
            return LayoutHelper.RegisterIndexEntries(this, state, force);
        }

        /// <summary>
        /// Only refreshes the shaper from the layout state and reports false without measuring any
        /// width.
        /// </summary>
        public bool Width(Dalronia.Xml.FO.Flow.Iterators.LayoutState state, Dalronia.Xml.FO.Flow.Iterators.ContentCursor cursor, bool measureOnly)
        {
            do
            {
                cursor.Skip();
            } while (cursor.IsFinished());
            this.typeface = state.Breaker;
            return false;
        }

        public void Process(AreaRenderer renderer, Point2D origin)
        {
            // The render position moves from origin along the parent's start vector by the box's
            // offset within the parent's flow range.
            Point2D position = origin + (this.blockOffset - this.parent.FlowRange.Start) * this.parent.BlockProgression.StartVector;
            renderer.Render(this, position);
        }

        public void PaintBackground(BackgroundPainter painter, Point2D origin)
        {
            painter.PaintBackground(origin, this.placement.BorderArea, this.element);
        }

        public void DrawCellBorder(BorderRenderer renderer, Point2D origin)
        {
            renderer.DrawCellBorder(origin, this.placement.BorderArea, this.placement.PaddedArea, this.placement.Lengths);
        }

        public ICollection Children => null;

        public double FontSize => this.element.ComputeFontSize(properties.Configuration.Fonts.FontSize);

        public IFont Font => this.element.Font2;

        public int ChildCount => 0;

        public Offset RelativeOffset => null;

        /// <summary>
        /// The box adds no coordinate change of its own, so both conversions return the box they
        /// are given.
        /// </summary>
        public FlowBox ToOuter(FlowBox box)
        {
            return box;
        }

        public FlowBox ToInner(FlowBox box)
        {
            return box;
        }
    }
}
