/*
 * Format does the real work and has to run before anything is painted. It records the shaper,
 * fixes blockOffset from the layout state, resolves length and thickness, arranges the placement
 * and hooks the leader into the state's float list. Layout, ApplyDecorations and Process then read
 * blockOffset (which Offset can also set) and the placement's areas to position the box.
 * PaintBackground reads length and thickness to draw the pattern. The line-building members are
 * empty or return fixed values, because the leader holds no lines or children.
 */
using ElementNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
using ElementName = Dalronia.Xml.PropertyName;
namespace Dalronia.Xml.FO.Flow.Rules
{
    using System;
    using System.Collections;
    using Dalronia.Core;
    using Dalronia.Unicode;
    using Dalronia.Drawing.Fonts;
    using Dalronia.Drawing.Document;
    using Dalronia.Xml.FO.Attributes;
    using Dalronia.Xml.FO.Borders;
    using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
    using Dalronia.Xml.FO.Core.PageMasters;
    using Dalronia.Xml.FO.Flow.Iterators;
    using Dalronia.Xml.FO.Formatting;
    using Dalronia.Xml.FO.Formatting.Elements;

    /// <summary>
    /// The area of an fo:leader (XslFoSchema registers it as an atomic inline). It takes the
    /// leader-length.optimum along the line and paints its leader-pattern in it: "rule" a rule of
    /// rule-thickness, "dots" a dotted rule with dots leader-pattern-width apart; "space" and
    /// "use-content" leave the space blank. It is placed in the line like a tab (TabBox).
    /// </summary>
    internal class RuleLeader : FormattingObject, AreaBase, AlignmentContext
    {
        /// <summary>
        /// The enclosing context. It supplies the writing mode at construction, the base extent for
        /// a percentage leader length in Format, and the start that Process measures from.
        /// </summary>
        private AlignmentContext parent;
        private Orientation writingMode;
        private BoxEdges borders;
        private Placement placement;
        private FoElement element;
        private BlockProperties properties;
        /// <summary>
        /// Position along the parent's flow. Format sets it, and Offset can set it too. Layout,
        /// ApplyDecorations and Process all add it to their own positions, so it must be set before
        /// they run.
        /// </summary>
        private double blockOffset;
        /// <summary>
        /// Stays null until Format or Width has run, so Shaper returns null before then.
        /// </summary>
        private TextShaper typeface;
        /// <summary>
        /// Inline extent of the leader in points. Format clamps it to zero or more.
        /// </summary>
        private double length;
        /// <summary>
        /// Rule or dot size in points. It stays zero for the "space" pattern, and a zero value
        /// makes PaintBackground draw nothing.
        /// </summary>
        private double thickness;

        public static AlignmentContext Create(FoElement element, AlignmentContext parent, LayoutState state)
        {
            // The renderer the constructor needs is taken from state.State.
            return new RuleLeader(parent, element, state.State);
        }

        public RuleLeader(AlignmentContext parent, FoElement element, FoDocumentRenderer renderer)
        {
            this.element = element;
            // The parent must be assigned before the writing mode is read from it on the next
            // lines.
            this.parent = parent;
            this.properties = new BlockProperties(this, renderer);
            this.writingMode = this.parent.BlockProgression;
            this.borders = new BoxEdges(this, this.element);
            this.placement = Placement.Create(this, this.element);
        }

        public TextShaper Shaper => this.typeface;

        /// <summary>
        /// Indents, alignment, justification and break chains have nothing to act on here, since
        /// the leader has no lines.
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

        public void AddBreaks(BreakChain chain)
        {
        }

        public ArrayList GetLines(bool all)
        {
            return null;
        }

        public void ApplyDecorations(DecorationBuilder builder, double position, double direction, double depth)
        {
            // The sign of direction decides which edge is met first. Example: position 100,
            // blockOffset 10, FinalArea start 0 and end 50 give 110 to 160 going forward, and 40
            // to 90 going backward. In the backward case the end border space is passed first.
            if (direction > 0)
            {
                builder.BeginElement(this.element, position + this.blockOffset - this.placement.FinalArea.Start, this.borders.Start.Space, position + this.blockOffset + this.placement.FinalArea.End, this.borders.End.Space, depth, true, this.writingMode.IsVertical);
            }
            else
            {
                builder.BeginElement(this.element, position - this.blockOffset - this.placement.FinalArea.End, this.borders.End.Space, position - this.blockOffset + this.placement.FinalArea.Start, this.borders.Start.Space, depth, true, this.writingMode.IsVertical);
            }
            // Nothing sits inside the leader, so the element is closed right after it is opened.
            builder.EndElement(this.element);
        }

        public void Layout(SpaceSpecifier space, ref FloatBounds bounds, bool applyKeeps, ref double value, bool before, LayoutState state)
        {
            // The space adjustments below go to this new specifier built from the argument, not to
            // the caller's variable.
            space = new SpaceSpecifier(space);
            // The XOR picks CanStretch or CanBreak depending on whether the side being laid out
            // matches the parent's progression. Both properties are true here, so discard is false
            // in every case.
            bool discard = ((this.writingMode == this.parent.BlockProgression) ^ before) ? !CanStretch : !CanBreak;
            if (before)
            {
                // Before the leader, the combined start spacing is subtracted from the offset.
                // value is then the addend minus the minimum of the resolved space.
                space.Add += Offset - placement.ResolvedOuterArea.Start - space.Combine(placement.ResolvedSpacing.Start, placement.ResolvedLengths.Start, FuzzyNumber.None, discard);
                value = space.Add - space.Value.Minimum;
                if (applyKeeps)
                {
                    properties.ApplyKeepWithPrevious(ref bounds);
                }
            }
            else
            {
                // After the leader, the combined spacing is added instead. value also takes in the
                // outer main extent, so it measures up to the far side of the box.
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
            // Only level 2 of the table grows, by the final area's main extent. GetLevelHeight
            // reports zero for every level.
            levels[2] += this.placement.FinalArea.MainExtent;
        }

        public double GetLevelHeight(double available, LevelTable levels, int level)
        {
            return 0;
        }

        public bool Adjust(bool force, FuzzyNumber space, bool before)
        {
            return false;
        }

        public bool IsDirty
        {
            // The getter is fixed at false, and the setter discards its value.
            get { return false; }
            set { }
        }

        public double Offset
        {
            // Shares the blockOffset field that Format writes.
            get { return this.blockOffset; }
            set { this.blockOffset = value; }
        }

        public double Clear
        {
            // Always reads zero, and assignments are ignored.
            get { return 0; }
            set { }
        }

        public AlignmentContext Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        public IAreaBehavior Behavior => BreakKind.Normal;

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
            // The incoming cursor is ignored. A fresh LayoutCursor is started on the leader's
            // element.
            return new LayoutCursor(this.element);
        }

        /// <summary>
        /// Resolves the leader's length (percentages of the parent's inline extent) and the rule
        /// thickness, and places the area at the current inline position.
        /// </summary>
        public BreakFlag Format(LayoutState state, ContentCursor cursor)
        {
            this.typeface = state.Breaker;
            this.blockOffset = state.Current.Add + state.Current.Combine(this.placement.Spacing.Start, this.placement.Lengths.Start, this.borders.Start.Space, false) + state.Current.Value.ToDouble(-1);
            // When the float list already has a last entry, the leader becomes its destination.
            // Otherwise a new entry is added with the leader in the last slot. After layout,
            // another entry with the leader in the middle slot is added.
            if (state.Floats.Last != null)
            {
                state.Floats.Last.Destination = this;
            }
            else
            {
                state.Floats.Add(state.Run, null, this);
            }
            // A percentage length is taken of the parent's flow extent. For example, 50% of a
            // 400pt parent gives 200pt.
            this.length = this.element[ElementNames.LeaderLengthOptimumAttribute].ToLength(this.properties, this.parent.FlowRange.MainExtent).GetPoints();
            // A length that does not resolve (NaN) or is negative becomes zero. The leader then
            // takes no room on the line, and PaintBackground draws nothing.
            if (double.IsNaN(this.length) || this.length < 0)
            {
                this.length = 0;
            }
            this.thickness = 0;
            // Only a non-"space" pattern resolves rule-thickness, and its percentages are based on
            // the leader's font size.
            if (this.element[ElementNames.LeaderPatternAttribute].Type != LeaderPatternParser.SpaceKeyword)
            {
                this.thickness = this.element[ElementNames.RuleThicknessAttribute].ToLength(this.properties, this.FontSize).GetPoints();
                if (double.IsNaN(this.thickness) || this.thickness < 0)
                {
                    this.thickness = 0;
                }
            }
            // The rule stands on the baseline: its thickness is above it, nothing below.
            this.placement.ArrangeReversed(FlowBox.Create(this.writingMode, this.thickness, 0, 0, this.length), this);
            // The leader's own content (use-content) is not laid out; it is consumed here.
            do
            {
                cursor.Skip();
            } while (cursor.IsFinished());
            state.Floats.Add(state.Run, this, null);
            // Example: blockOffset 20, content end 100, final addend 0 and final minimum 5 give a
            // resolved length of 125.
            state.Floats.Last.ResolvedLength = this.blockOffset + this.ContentArea.End + state.Final.Add + state.Final.Value.Minimum;
            // The leader is always reported as completed in one pass.
            return BreakFlag.Create(true, FormatResultType.Completed);
        }

        public bool Complete(LayoutState state, bool force)
        {
            // Completing the leader only registers its index entries.
            return LayoutHelper.RegisterIndexEntries(this, state, force);
        }

        public bool Width(LayoutState state, ContentCursor cursor, bool measureOnly)
        {
            // Width consumes the content in the same way as Format and records the shaper. It
            // always answers false, whatever measureOnly is.
            do
            {
                cursor.Skip();
            } while (cursor.IsFinished());
            this.typeface = state.Breaker;
            return false;
        }

        public void Process(AreaRenderer renderer, Point2D origin)
        {
            // The leader is moved from the origin along the parent's start vector by blockOffset
            // minus the parent's flow start. Example: blockOffset 30 and a parent start of 10 move
            // it 20 units.
            Point2D position = origin + (this.blockOffset - this.parent.FlowRange.Start) * this.parent.BlockProgression.StartVector;
            renderer.Render(this, position);
        }

        /// <summary>
        /// Paints the pattern in the leader's colour, as Text paints its glyphs.
        /// </summary>
        public void PaintBackground(BackgroundPainter painter, Point2D origin)
        {
            // The background is painted before the checks below, so even a blank or zero-size
            // leader gets its background.
            painter.PaintBackground(origin, this.placement.BorderArea, this.element);
            int pattern = this.element[ElementNames.LeaderPatternAttribute].Type;
            // The thickness check also keeps the dot step above zero further down, so the dot loop
            // always ends.
            if (this.thickness <= 0 || this.length <= 0 || painter.Output == null || painter.Output.CurrentDocument == null)
            {
                return;
            }
            // "space" and "use-content" get no pattern drawing.
            if (pattern != LeaderPatternParser.RuleKeyword && pattern != LeaderPatternParser.DotsKeyword)
            {
                return;
            }
            // When the colour does not resolve to a ColorAttribute, the writer's current fill
            // colour is used.
            ColorAttribute color = this.element[ElementNames.Color].Resolve(this.properties) as ColorAttribute;
            ContentWriter writer = painter.Output.CurrentDocument;
            // The save and restore around the drawing stop the fill colour from leaking into later
            // content.
            writer.SaveState();
            if (color != null)
            {
                writer.SetFillColor(color.Create(writer.Parent.Document.Resources));
            }
            if (pattern == LeaderPatternParser.RuleKeyword)
            {
                // A rule fills the leader's whole outer area as a single rectangle.
                writer.AddRectangle(this.placement.OuterArea.GetBoundsAt(origin)).PaintPath(PageFlags.Fill);
            }
            else
            {
                // Dots one rule-thickness square, leader-pattern-width apart (twice the thickness
                // when the width is not a length).
                double step = this.element[ElementNames.LeaderPatternWidthAttribute].ToLength(this.properties, this.FontSize).GetPoints();
                // The step never falls below the thickness, so dots cannot overlap. Example:
                // thickness 1 with a width of 0.5 gives a step of 2.
                if (double.IsNaN(step) || step < this.thickness)
                {
                    step = 2 * this.thickness;
                }
                // Only whole dots are drawn. Example: length 10, thickness 1 and step 3 place dots
                // at 0, 3, 6 and 9, and 9 + 1 = 10 still fits.
                for (double start = 0; start + this.thickness <= this.length; start += step)
                {
                    // Each dot is a thickness-sized box at offset start along the line.
                    FlowBox dot = FlowBox.Create(this.writingMode, this.thickness, 0, -start, start + this.thickness);
                    writer.AddRectangle(dot.GetBoundsAt(origin)).PaintPath(PageFlags.Fill);
                }
            }
            writer.RestoreState();
        }

        public void DrawCellBorder(BorderRenderer renderer, Point2D origin)
        {
            renderer.DrawCellBorder(origin, this.placement.BorderArea, this.placement.PaddedArea, this.placement.Lengths);
        }

        public ICollection Children => null;

        /// <summary>
        /// The element's font size is worked out against the configured default size. It is the
        /// base for rule-thickness and leader-pattern-width.
        /// </summary>
        public double FontSize => this.element.ComputeFontSize(properties.Configuration.Fonts.FontSize);

        public IFont Font => this.element.Font2;

        public int ChildCount => 0;

        public Offset RelativeOffset => null;

        /// <summary>
        /// The leader has no inner coordinate system, so both conversions return the box unchanged.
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
