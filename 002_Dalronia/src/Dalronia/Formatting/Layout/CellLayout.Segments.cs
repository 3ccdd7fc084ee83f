/*
 * Lays out one cell's child content for the Format, Measure and Arrange passes. Dispatch picks the
 * path by state.mode: Format goes to FormatBlock and the two measuring modes go to MeasureBlock.
 * FormatBlock resolves the cell's border flows and lays content into each flow through
 * ProcessSegments. It repeats this until the resolved flows stop changing, then calls
 * FinalizeLayout to set the extents and margin scales, and ArrangeSegments to spread leftover
 * space. ProcessSegments walks content positions, resolves child cells and calls their arrange
 * methods, while ResolveRange sizes a child cell against its AxisValues. All of these share
 * Extents, AxisValues, childGrid (seen as ChildSegments) and the Anchor and Highlight data slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalronia.Collections;
using Dalronia.Core.Codes;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Drawing.Rendering;
using Dalronia.Text;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Formatting.Layout
{
	using Edge = Dalronia.Side;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using LayoutAction = Dalronia.Formatting.ContentFormatMode;
	using Span = Dalronia.Formatting.Layout.Direction;
	using Axes = Dalronia.SideHelper;
	using RangeUtil = Dalronia.TextData;
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
	using Children = Dalronia.CodeMarkers.UntrackedAttribute;
	using ExpandableRange = Dalronia.FlowNode;
	using IVisibilityRule = Dalronia.Drawing.OptionalContent.IVisibilityFilter;
	using Highlight2 = Dalronia.Formatting.BorderLinePainter;
	using TreeSource = Dalronia.Drawing.OptionalContent.OptionalContentGroup;
	using PlacementMode = Dalronia.Formatting.ContentAlignment2;
    public partial class CellLayout : Track.ITrackOwner
    {
        /// <summary>
        /// childGrid seen as an ElementCollection; the cast throws InvalidCastException if
        /// childGrid holds another reference type. ProcessSegments adds handled children here in
        /// Format mode, and FormatBlock clears its items when it restarts a pass.
        /// </summary>
        [FieldMarker]
        protected ElementCollection ChildSegments { get { return (ElementCollection)childGrid; } }

        /// <summary>
        /// Walks the pending entries from last to first, placing each one's content in its flow.
        /// stepType (0 to 3) comes from GetSpanOffset and chooses how leftover length is used. The
        /// loop stops at the first entry, counted from the end, that has a Layout, so only the
        /// trailing entries are arranged.
        /// </summary>
        protected internal virtual void ArrangeSegments(List<PendingEntry> steps, bool restart, bool needToBeFilled)
        {
            // The second argument is true only for this first lookup, which applies to the last
            // entry; it is recomputed with false after that entry.
            int stepType = GetSpanOffset(restart, true, needToBeFilled);
            for (int i = steps.Count - 1; i >= 0; i--)
            {
                PendingEntry step = steps[i];
                // Fill-aligned entries first shift their tab stops so the content takes up the
                // entry's end length.
                if (step.Layout != null && step.Layout.Behavior.Alignment == Alignment2.Fill)
                {
                    double offset = step.Offsets.GetSize(Span.End);
                    // Starts empty at 0; AccumulateTabOffset widens it with the tab offsets found
                    // under the root stage.
                    Interval range = new Interval(0);
                    AccumulateTabOffset(step.Measure.RootStage, range);
                    // These three lines rebase the range so Minimum becomes zero. Each other bound
                    // is reduced by the old Minimum first, because Minimum has to be read before it is
                    // overwritten. For example, bounds 2, 5 and 9 become 0, 3 and 7.
                    range.Maximum -= range.Minimum;
                    range.Optimum -= range.Minimum;
                    range.Minimum = 0;
                    // Length the entry offers beyond the root stage's optimum extent, which is
                    // then turned into a ratio against the rebased optimum and maximum for
                    // ShiftTabs.
                    double desiredLength = offset - step.Measure.RootStage.Extent[true, true].Optimum;
                    double actualLength = Interval.ToSignedRatio(desiredLength, 0, range.Optimum - range.Minimum, range.Maximum - range.Minimum);
                    ShiftTabs(step.Measure.RootStage, actualLength);
                }

                // The usual path; only an entry with a Layout and stepType 3 goes to the
                // sibling-scaling branch below.
                if (step.Layout == null || stepType != 3)
                {
                    double offset = step.Offsets.GetSize(Span.End);
                    // Free length left in the flow after the measured content; a negative value
                    // means the content is longer than the flow.
                    double len = offset - step.Measure.MeasureSpan(0);
                    // Overflowing content on a dirty layout is compressed by a ratio taken from
                    // the extent lengths at -1, 0 and 1, whatever stepType is.
                    if (len < 0 && style.IsLayoutDirty)
                    {
                        Range.Data ranges = step.Measure.RootStage.Extent[true, true];
                        step.Measure.Trim(Interval.ToSignedRatio(step.Offsets.GetSize(Span.End), ranges.GetLength(-1), ranges.GetLength(0), ranges.GetLength(1)));
                    }
                    else
                        switch (stepType)
                        {
                            // Case 0 only trims, so the content stays at the flow's start.
                            case 0:
                                step.Measure.Trim(0);
                                break;
                            // Case 1 centres: child cells move by half the free length. For
                            // example, a free length of 10 moves each CellLayout child by 5.
                            case 1:
                                step.Measure.Trim(0);
                                len /= 2;
                                step.Measure.Trim(0);
                                if (step.Measure.RootStage.Children != null)
                                {
                                    foreach (Track component in step.Measure.RootStage.Children)
                                        if (component.Owner != null && (component.Owner is CellLayout))
                                            ((CellLayout)component.Owner).Offset += len;
                                }
                                break;
                            // Case 2 moves child cells by the whole free length, placing them at
                            // the flow's end.
                            case 2:
                                step.Measure.Trim(0);
                                step.Measure.Trim(0);
                                if (step.Measure.RootStage.Children != null)
                                {
                                    foreach (Track component in step.Measure.RootStage.Children)
                                        if (component.Owner != null && (component.Owner is CellLayout))
                                            ((CellLayout)component.Owner).Offset += len;
                                }                                
                                break;
                            // Case 3 is reached here only for entries without a Layout; it trims
                            // by the same ratio as the overflow path.
                            case 3:
                                Range.Data rons = step.Measure.RootStage.Extent[true, true];
                                step.Measure.Trim(Interval.ToSignedRatio(step.Offsets.GetSize(Span.End), rons.GetLength(-1), rons.GetLength(0), rons.GetLength(1)));
                                break;
                        }


                    // Child cells flagged IsInline are moved by the gap between this cell's start and
                    // the entry's start. This runs whichever branch of the switch was taken.
                    double convert = Extents[Span.Start] - step.Offsets[Span.Start];
                    if (step.Measure.RootStage.Children != null)
                        foreach (Track component in step.Measure.RootStage.Children)
                        {
                            CellLayout hang = component.Owner as CellLayout;
                            if (hang != null && hang.Definition.IsInline)
                                hang.Offset += convert;
                        }
                }
                else
                {
                    // Entry with a Layout under stepType 3: the free length is measured with
                    // MeasureSpan(-1) and given to neighbouring tracks along the owner's parent
                    // chain, not to this entry's content.
                    double len = step.Offsets.GetSize(Span.End) - step.Measure.MeasureSpan(-1);
                    Track ginger = step.Layout.Behavior.Owner;
                    Track first = ginger;
                    Range row = new Range();
                    // First walk up the chain: collects into row the extents of the siblings after
                    // the track when the parent's OwnSide is End, otherwise the track's own
                    // Offset, and at each level the parent's end side.
                    while (ginger.Parent != null)
                    {
                        if (ginger.Parent.OwnSide == Span.End)
                        {
                            for (int k = ginger.Parent.Children.IndexOf(ginger) + 1; k < ginger.Parent.Children.Count; k++)
                            {
                                row.Append(ginger.Parent.Children[k].Extent, false);
                            }
                        }
                        else
                        {
                            row.Append(ginger.Offset, true);
                        }
                        row.Append(ginger.Parent.Get(Span.End, false), false);
                        ginger = ginger.Parent;
                    }
                    Range.Data rrr = row[true, true];
                    double desiredLength = len;
                    // Ratio of the free length against the row's optimum and maximum, both taken
                    // relative to its minimum.
                    double actualLength = Interval.ToSignedRatio(desiredLength, 0, rrr.Optimum - rrr.Minimum, rrr.Maximum - rrr.Minimum);
                    // Back to the starting track, so the second walk covers the same chain.
                    ginger = first;
                    // Scales the siblings after the track when the parent's OwnSide is End and
                    // those before it otherwise. Each parent recalculates its content before the
                    // walk moves up, so higher levels see the scaled sizes.
                    while (ginger.Parent != null)
                    {
                        if (ginger.Parent.OwnSide == Span.End)
                        {
                            for (int k = ginger.Parent.Children.IndexOf(ginger) + 1; k < ginger.Parent.Children.Count; k++)
                            {
                                ginger.Parent.Children[k].Scale(actualLength);
                            }
                        }
                        else
                        {
                            for (int k = 0; k < ginger.Parent.Children.IndexOf(ginger); k++)
                            {
                                ginger.Parent.Children[k].Scale(actualLength);
                            }
                        }
                        ginger.Parent.RecalculateContent();
                        ginger = ginger.Parent;
                    }
                    step.Measure.Trim(-1);
                }

                // Only the first entry handled (the last in the list) uses the first lookup; the
                // entries before it use the recomputed type.
                if (i == steps.Count - 1)
                    stepType = GetSpanOffset(restart, false, needToBeFilled);

                // Entries before this one are only trimmed at 0. For example, with four entries
                // where entry 2 has a Layout, entries 3 and 2 are arranged and entries 1 and 0 are
                // trimmed.
                if (step.Layout != null)
                {
                    for (int j = i - 1; j >= 0; j--)
                    {
                        steps[j].Measure.Trim(0);
                    }
                    return;
                }
            }

        }

        /// <summary>
        /// Splits the leftover of each border bound, after subtracting width, evenly between both
        /// sides. For example, Min 20 and width 8 gives 6. The rank and the negation are carried
        /// over unchanged.
        /// </summary>
        protected virtual RangeUtil.SimpleFuzzy ScaleCentered(RangeUtil.SimpleFuzzy border, double width)
        {
            RangeUtil.SimpleFuzzy.SimpleBuilder result = style.Options;
            result.Data.UpdateLow((border.Data.Min - width) / 2, 1);
            result.Data.UpdateMode((border.Data.Mode - width) / 2, 1);
            result.Data.UpdateHigh((border.Data.Max - width) / 2, 1);
            result.Data.UpdateRank(border.Data.Rank, 1);
            result.UpdateNegated(border.IsNegated, 1);
            return result.Create();
        }

        /// <summary>
        /// Like ScaleCentered, but the whole leftover goes to one side: Min 20 and width 8 gives
        /// 12. The rank and the negation are carried over unchanged.
        /// </summary>
        protected virtual RangeUtil.SimpleFuzzy ScaleFull(RangeUtil.SimpleFuzzy border, double width)
        {
            RangeUtil.SimpleFuzzy.SimpleBuilder result = style.Options;
            result.Data.UpdateLow((border.Data.Min - width), 1);
            result.Data.UpdateMode((border.Data.Mode - width), 1);
            result.Data.UpdateHigh((border.Data.Max - width), 1);
            result.Data.UpdateRank(border.Data.Rank, 1);
            result.UpdateNegated(border.IsNegated, 1);
            return result.Create();
        }

        /// <summary>
        /// Hook with no body here; FinalizeLayout calls it once the children have seen the merged
        /// alignment, so overrides can react to the final values.
        /// </summary>
        protected virtual void OnAlignmentChanged(Alignment alignment)
        {

        }

        /// <summary>
        /// The line alignment FinalizeLayout starts from (the blocks override it with their font's
        /// metrics); a plain alignment has every extent at negative infinity, which FinalizeLayout
        /// reads as "nothing measured".
        /// </summary>
        protected internal virtual Alignment CreateAlignment(TextBuffer buffer)
        {
            return new Alignment();
        }

        /// <summary>
        /// Painter stored under DataKey.Spacing, or null when none is stored. PaintSegments stores
        /// a new one on every pass except the first.
        /// </summary>
        public Highlight2 Highlight
        {
            get
            {
                return GetData<Highlight2>(DataKey.Spacing, null);
            }
        }

        /// <summary>
        /// Zero here. FormatBlock subtracts it from the start extent when the position has no
        /// content, and MeasureBlock adds it to the first measured piece.
        /// </summary>
        protected virtual double GetLeadingSpace()
        {
            return 0;
        }

        /// <summary>
        /// The order matters here. Children see the alignment before MergeExtents runs and again after it,
        /// and only then does this cell's OnAlignmentChanged hook run.
        /// </summary>
        protected internal void FinalizeLayout(TextBuffer textStyle, List<LayoutContent> flows)
        {
            Alignment result = CreateAlignment(textStyle);

            foreach (CellLayout component in ChildGrid)
                component.OnAlignmentApplied(result, textStyle);
            result.MergeExtents();

            foreach (CellLayout component in ChildGrid)
                component.OnAlignmentSet(result, textStyle);
            OnAlignmentChanged(result);

            // Running total of the Before and After extents; the Sizing switch subtracts it from
            // the border source.
            double pos = 0;

            switch (result.Placement)
            {
                // Before placement takes the scaled font metrics directly.
                case PlacementMode.Before:
                    pos += Extents[Span.Before] = result.ScaledAscent;
                    pos += Extents[Span.After] = result.ScaledDescent;
                    break;
                // After placement splits the source's leftover over both sides. For example,
                // source mode 20 with start 5 and end 3 gives (20-8)/2 = 6, so Before is 11, After
                // is 9 and pos is 20.
                case PlacementMode.After:
                    RangeUtil.SimpleFuzzy pre = ScaleCentered(result.Source, result.StartExtent + result.EndExtent);
                    pos += Extents[Span.Before] = result.StartExtent + pre.Data.Mode;
                    pos += Extents[Span.After] = result.EndExtent + pre.Data.Mode;
                    break;
                default:
                    // When both margins are negative infinity, they are unset. They are taken from
                    // ScaledAscent and ScaledDescent only when there are no flows; otherwise they become zero.
                    if (Double.IsNegativeInfinity(result.StartExtent) && Double.IsNegativeInfinity(result.EndExtent))
                    {
                        if (flows.Count == 0)
                        {
                            pos += Extents[Span.Before] = result.StartExtent = result.AboveMax = result.ScaledAscent;
                            pos += Extents[Span.After] = result.EndExtent = result.BelowMax = result.ScaledDescent;
                        }
                        else
                        {
                            pos += Extents[Span.Before] = 0;
                            pos += Extents[Span.After] = 0;
                        }
                    }
                    else
                    {
                        // Margins that are set are used as they stand.
                        pos += Extents[Span.Before] = result.StartExtent;
                        pos += Extents[Span.After] = result.EndExtent;
                    }
                    break;
            }

            // Sizing decides which margin side gets scale content taken from result.Source less
            // pos; the other side gets RangeUtil.Empty.
            switch (result.Sizing)
            {
                case ScaleMode.NoLabels:
                    Extents.marginValues[Span.Before].Content = RangeUtil.Empty;
                    Extents.marginValues[Span.After].Content = RangeUtil.Empty;
                    break;
                case ScaleMode.CenteredLabels:
                    // The same centred scale object is assigned to both sides.
                    RangeUtil.SimpleFuzzy centeredScale = ScaleCentered(result.Source, pos);
                    Extents.marginValues[Span.Before].Content = centeredScale;
                    Extents.marginValues[Span.After].Content = centeredScale;
                    break;
                case ScaleMode.StartLabels:
                    RangeUtil.SimpleFuzzy startScale = ScaleFull(result.Source, pos);
                    Extents.marginValues[Span.Before].Content = startScale;
                    Extents.marginValues[Span.After].Content = RangeUtil.Empty;
                    break;
                case ScaleMode.EndLabels:
                    RangeUtil.SimpleFuzzy endScale = ScaleFull(result.Source, pos);
                    Extents.marginValues[Span.Before].Content = RangeUtil.Empty;
                    Extents.marginValues[Span.After].Content = endScale;
                    break;
                case ScaleMode.ClipLabels:
                    RangeUtil.SimpleFuzzy.SimpleBuilder borderResult = style.Options;
                    // If the border middle value is larger than the total margin, the whole scale
                    // shifts to the After side. Otherwise each side gets a share of the scale in
                    // proportion to its margin. For example, margins of 3 and 1 give factors 0.75
                    // and 0.25. The check on pos greater than zero avoids dividing by zero; with
                    // zero total margin, no scale is assigned.
                    if (result.Source.Data.Mode > pos)
                    {
                        borderResult.UpdateFrom(result.Source, 1, -pos, 1);
                        Extents.marginValues[Span.Before].Content = RangeUtil.Empty;
                        Extents.marginValues[Span.After].Content = borderResult.Create();
                    }
                    else if (pos > 0)
                    {
                        // Share of the total margin on the Before side; the After share follows
                        // the same way.
                        double px = Extents[Span.Before] / pos;
                        borderResult.UpdateFrom(result.Source, 1, -pos * px, px);
                        Extents.marginValues[Span.Before].Content = borderResult.Create();

                        double p = Extents[Span.After] / pos;
                        borderResult.UpdateFrom(result.Source, 1, -pos * p, p);
                        Extents.marginValues[Span.After].Content = borderResult.Create();
                    }
                    break;
                case ScaleMode.ClampLabels:
                    // Like ScaleFull, but each bound is floored at zero: Min 5 with pos 8 gives 0.
                    // Only the After side gets this scale.
                    RangeUtil.SimpleFuzzy.SimpleBuilder resultEmpty = style.Options;
                    resultEmpty.Data.UpdateLow(Math.Max(0, result.Source.Data.Min - pos), 1);
                    resultEmpty.Data.UpdateMode(Math.Max(0, result.Source.Data.Mode - pos), 1);
                    resultEmpty.Data.UpdateHigh(Math.Max(0, result.Source.Data.Max - pos), 1);
                    resultEmpty.Data.UpdateRank(result.Source.Data.Rank, 1);
                    resultEmpty.UpdateNegated(result.Source.IsNegated, 1);
                    Extents.marginValues[Span.Before].Content = RangeUtil.Empty;
                    Extents.marginValues[Span.After].Content = resultEmpty.Create();
                    break;
            }
            Align = result;
        }

        /// <summary>
        /// Stored under DataKey.Owner. FormatBlock copies it into each pending entry's Layout,
        /// which makes ArrangeSegments treat that entry specially, and calls AlignTabs on it.
        /// </summary>
        public CellLayout Anchor
        {
            get { return GetData<CellLayout>(DataKey.Owner, null); }
            set { SetData(DataKey.Owner, value); }
        }

        /// <summary>
        /// Measure and Arrange modes: lays the content out into a scratch state with an unbounded
        /// stack and NaN runs. It then widens the caller's current run to the widest piece between
        /// break points. It always returns Done.
        /// </summary>
        public LayoutResult MeasureBlock([FieldMarker] LayoutState state, [FieldMarker] IndexedContentPosition position, [Children] IndexedContentPosition limit)
        {
            LayoutState inner = new LayoutState();
            inner.mode = state.mode;
            inner.rightRun = inner.leftRun = inner.currentRun = new LayoutContent(Double.NaN, Double.NaN);
            inner.Kind = StageStack.Create(Double.PositiveInfinity);
            inner.textStyle = state.textStyle;
            inner.Kind.Begin(this, Span.End);
            // Consumes content until the position no longer overlaps the limit.
            while (position.Overlaps(limit))
            {
                ProcessSegments(inner, position, limit, true);
            }
            inner.Kind.End(this);
            double bufferWidth = 0;
            int pointer = 0;
            // A piece closes at the last point, at a Measure-mode point whose Primary sizing is
            // below Single.MaxValue, or at an Arrange-mode point whose sizing applies. For
            // example, with points 0 to 3 and a break at 2, the pieces are 0–2 and 2–3, and only
            // the first piece gets the leading space.
            for (int i = 1; i < inner.Kind.Points.Count; i++)
            {
                if (i == inner.Kind.Points.Count - 1 ||
                    inner.mode == LayoutAction.Measure && inner.Kind.Points[i].Sizing.Primary < Single.MaxValue ||
                    inner.mode == LayoutAction.Arrange && inner.Kind.Points[i].Sizing.ShouldApply(true, inner.Kind, i == 0))
                {
                    bufferWidth = Math.Max(bufferWidth, inner.Kind.MeasureBetween(pointer, i) + (pointer == 0 ? GetLeadingSpace() : 0));
                    pointer = i;
                }
            }

            // The run only grows; the cast to ExpandableRange throws if currentRun is another
            // type.
            if (state.currentRun.GetSize(Span.End) < bufferWidth)
            {
                ((ExpandableRange)state.currentRun).Expand(bufferWidth - state.currentRun.GetSize(Span.End), Span.End);
            }
            return LayoutResult.Done;
        }

        /// <summary>
        /// Two nulls are equal and a single null is not; otherwise both lists need the same count
        /// and pairwise Equals in order.
        /// </summary>
        private static bool SameSegments(List<LayoutContent> first, List<LayoutContent> second)
        {
            if (first == null || second == null)
                return first == null && second == null;
            if (first.Count != second.Count)
                return false;
            for (int i = 0; i < first.Count; i++)
            {
                if (!first[i].Equals(second[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Format pass: places content into the flows that the borders leave free. Because
        /// finalizing can change the margins and so the flows, the whole layout is redone until the
        /// resolved flows repeat. It then arranges the entries and reports to the caller's stack.
        /// </summary>
        public LayoutResult FormatBlock([FieldMarker] LayoutState state, [FieldMarker] IndexedContentPosition position, [Children] IndexedContentPosition limit)
        {
            // Saved so that each later pass can rewind the position to where this cell began.
            IndexedContentPosition start = (IndexedContentPosition)position.Clone();
            Extents[Span.Start] = state.currentRun[Span.Start];
            Extents[Span.End] = state.currentRun[Span.End];
            double flowLength = 0;
            LengthConstraint? bufferUntil = null, bufferFrom = null;
            bool bufferHole;
            List<LayoutContent> lastFlows = null;
            bool first = true;
            List<PendingEntry> steps = new List<PendingEntry>();
            bool needToBeFilled = false;

            if (!position.HasContent)
            {
                Extents[Span.Start] -= GetLeadingSpace();
            }

            // Arguments are evaluated left to right, so the previous flows are compared with the
            // new ones. On the first pass lastFlows is null, so a non-null result always starts an
            // iteration.
            while (!SameSegments(lastFlows, lastFlows = ResolveBorderSegments(state, flowLength, out bufferHole, Extents.baseValues)))
            {
                needToBeFilled = false;
                bool breakable = true;
                // Passes after the first drop the previous results, rewind the position and empty
                // ChildSegments so that children are not recorded twice.
                if (first)
                {
                    first = false;
                }
                else
                {
                    bufferFrom = bufferUntil = null;

                    position.Apply(start);
                    steps.Clear();
                    ChildSegments.items.Clear();
                }

                // Each flow gets its own entry and a scratch state whose stack is sized to the
                // flow's end length.
                for (int i = 0; i < lastFlows.Count; i++)
                {
                    LayoutContent flow = lastFlows[i];
                    PendingEntry step = new PendingEntry();

                    step.Offsets = flow.Clone();

                    LayoutState inner = new LayoutState();
                    inner.mode = state.mode;
                    inner.currentRun = flow;
                    inner.leftRun = flow;
                    inner.Kind = step.Measure = StageStack.Create(flow.GetSize(Span.End));
                    // On a dirty layout, a stack wider than twice the parent's content is widened
                    // by the smaller of the parent width and 5%. For example, 300 with parent 100
                    // gains min(100, 15) = 15 and becomes 315.
                    if (style.IsLayoutDirty && step.Measure.Width > 2 * Parent.Content2.Width)
                    {
                        step.Measure.Width += Math.Min(Parent.Content2.Width, 0.05 * step.Measure.Width);
                    }
                    // Distance from this cell's start to the flow's start.
                    inner.Clear = Extents[Span.Start] - flow[Span.Start];
                    inner.fillRun = flow;
                    inner.textStyle = state.textStyle;
                    inner.Kind.Begin(this, Span.End);
                    LayoutResult flowResult = ProcessSegments(inner, position, limit, true);
                    inner.Kind.End(this);

                    // A stopped flow moves the position to the selected segment's position, if a
                    // segment is selected.
                    if ((flowResult & LayoutResult.Stopped) != 0)
                    {
                        CellLayout selectedSegment = inner.Kind.SelectSegment();
                        if (selectedSegment != null)
                            position.Apply(selectedSegment.GetPosition(state));
                    }


                    // bufferFrom comes from the first flow that produced children; bufferUntil is
                    // overwritten each time and ends with the last flow processed.
                    if (breakable && inner.Kind.RootStage.Children != null && inner.Kind.RootStage.Children.Count > 0)
                    {
                        bufferFrom = inner.Kind.SizingFor(Span.Start);
                        breakable = false;
                    }
                    bufferUntil = inner.Kind.SizingFor(Span.End);
                    step.Layout = Anchor;
                    steps.Add(step);
                    Anchor?.AlignTabs(inner);

                    // BreakLoop skips the remaining flows and makes ArrangeSegments treat the
                    // entries as needing to be filled.
                    if ((flowResult & LayoutResult.BreakLoop) != 0)
                    {
                        needToBeFilled = true;
                        break;
                    }
                }

                FinalizeLayout(state.textStyle, lastFlows);
                // flowLength never decreases between passes and is passed back to
                // ResolveBorderSegments.
                flowLength = Math.Max(flowLength, Extents.ComputedMargins.GetSize(Span.After));
            }

            // Left as it was when no flow ran.
            if (bufferUntil.HasValue)
                MeasuredSize = bufferUntil;

            ArrangeSegments(steps, position.IsComplete , needToBeFilled);

            if (bufferFrom.HasValue)
                state.Kind.Points[state.Kind.Points.Count - 1].Sizing.Merge(bufferFrom.Value);
            // OppositeInner and OppositeOuter point to one new Range that holds the Before margin
            // content, and the stage extent is built from it.
            state.Kind.TopStage.OppositeInner = state.Kind.TopStage.OppositeOuter = new Range();
            state.Kind.TopStage.OppositeInner.Append(Extents.marginValues[Span.Before].Content, true);
            state.Kind.TopStage.Extent = new Range(state.Kind.TopStage.OppositeInner, false);
            state.Kind.TopStage.Content.Append(Extents.baseValues.GetSize(Span.After), false);
            // A position with no items left is moved to the limit, marking the content as
            // consumed.
            if (position.items.Count == 0)
            {
                position.Apply(limit);
            }

            // MarkOverflow runs first and always; IsComplete is checked only when it returns
            // false. Stopped is reported only when the caller's stack also asks to stop. Every
            // result carries Handled.
            if (Parent.MarkOverflow(state.Kind.TopStage.Parent, state) || position.IsComplete)
            {
                if (state.Kind.Stop)
                {
                    return LayoutResult.Stopped | LayoutResult.Handled;
                }
            }
            if (position.IsComplete)
            {
                return LayoutResult.Done | LayoutResult.Handled;
            }
            return LayoutResult.Continue | LayoutResult.Handled;
        }

        /// <summary>
        /// Any mode other than Format, Measure and Arrange throws ArgumentException.
        /// </summary>
        public virtual LayoutResult Dispatch([FieldMarker] LayoutState state, [FieldMarker] IndexedContentPosition position, [Children] IndexedContentPosition limit)
        {
            switch (state.mode)
            {
                case LayoutAction.Format:
                    return FormatBlock(state, position, limit);
                case LayoutAction.Measure:
                case LayoutAction.Arrange:
                    return MeasureBlock(state, position, limit);
                default:
                    throw new ArgumentException("Unknown FormatAction");
            }
        }

        /// <summary>
        /// False here; PaintSegments passes it to each painter it creates.
        /// </summary>
        protected virtual Boolean IsOverlayVisible()
        {
            return false;
        }

        /// <summary>
        /// Paints the children at this cell's origin. On passes other than the first, a new painter
        /// is stored under DataKey.Spacing and the host source is disabled before the children run.
        /// The painter then draws at Origin shifted by the Start extent.
        /// </summary>
        void PaintSegments()
        {
            Highlight2 bufferProcess = null;
            if (!style.IsFirstPass)
            {
                bufferProcess = new Highlight2(IsOverlayVisible());
                SetData(DataKey.Spacing, bufferProcess);

                style.Host.Source.enabled = false;
            }
            foreach (CellLayout component in childGrid)
                component.Process(Origin, Span.Create(0, Span.Axis));
            if (!style.IsFirstPass)
            {
                bufferProcess.Paint(Canvas.Source, Origin + Axes.ToPoint(Span.Start, Extents[Span.Start]), Span);
            }
        }

        /// <summary>
        /// Registers a selection called name in the host's selections and adds it to the default
        /// order, so it is returned as a visibility rule.
        /// </summary>
        private IVisibilityRule CreateFont(string name)
        {
            TextBuilder builder = new TextBuilder();
            builder.Append(name);
            TreeSource source = Canvas.Source.Host.Selections.Add(name, (object)name);
            Canvas.Source.Host.Selections.Default.Order.Add(source);
            return source;
        }

        /// <summary>
        /// False here; ResolveRange uses it to choose which side takes the resolved length.
        /// </summary>
        protected virtual Boolean IsInvertedAxis()
        {
            return false;
        }

        /// <summary>
        /// Sizes this cell as a child of Parent. Outside Format, it either skips or grows the
        /// caller's run to the set optimum. Cells that are inline, absolute, or have an After side
        /// differing from the parent's are laid out in their own scratch state and clamped. Other
        /// cells lay content straight into the caller's state.
        /// </summary>
        public LayoutResult ResolveRange([FieldMarker] LayoutState state, [FieldMarker] ContentPosition position, [Children] ContentPosition limit)
        {
            // With a Fixed parent, the current run length becomes the optimum on the parent's end
            // side.
            if (state.mode == LayoutAction.Format && Parent.Definition.Type == ElementKind.Fixed)
            {
                AxisValues[Parent.Span.End].Optimum = state.currentRun.GetSize(Parent.Span.End);
            }

            if (state.mode != LayoutAction.Format)
            {
                if (Definition.IsInline)
                {
                    // Outside Format, an IsInline cell directly under a Page root only contributes
                    // its set axis length, then reports done without laying out its content.
                    if (state.Kind.RootStage != null && ((CellLayout)state.Kind.RootStage.Owner).Definition.Type == ElementKind.Page)
                    {
                        if (!Double.IsNaN(AxisValues[state.Kind.RootStage.OwnSide].Optimum))
                        {
                            state.Kind.TopStage.Content.Append(AxisValues[state.Kind.RootStage.OwnSide].Optimum, false);
                        }
                        position.Apply(limit);
                        return LayoutResult.Done | LayoutResult.Handled;
                    }
                }
                else
                {
                    // Outside Format, an absolute cell inside a root stage adds nothing and
                    // consumes its content.
                    if (Definition.IsAbsolute && state.Kind.RootStage != null)
                    {
                        position.Apply(limit);
                        return LayoutResult.Done | LayoutResult.Handled;
                    }

                    SideMap<Interval> extents = AxisValues;
                    if (!Double.IsNaN(extents[Parent.Span.End].Optimum))
                    {
                        if (((ExpandableRange)state.currentRun).sides[Span.End] != null)
                        {
                            // Grows the run only when the set optimum is larger. For example,
                            // optimum 50 and run 40 expands it by 10.
                            if (extents[Span.End].Optimum > state.currentRun.GetSize(Span.End))
                            {
                                ((ExpandableRange)state.currentRun).Expand(extents[Span.End].Optimum - state.currentRun.GetSize(Span.End), Span.End);
                            }
                        }
                        else
                        {
                            if (extents[Span.Before].Optimum > state.currentRun.GetSize(Span.Before))
                            {
                                ((ExpandableRange)state.currentRun).Expand(extents[Span.Before].Optimum - state.currentRun.GetSize(Span.Before), Span.Before);
                            }
                        }
                    }
                    // Content is laid out only when the run has a Start side; otherwise it is
                    // consumed without layout.
                    if (((ExpandableRange)state.currentRun).sides[Span.Start] != null)
                    {
                        return ProcessSegments(state, position, limit, false);
                    }

                    position.Apply(limit);
                    return LayoutResult.Done | LayoutResult.Handled;
                }
            }

            if (Definition.IsInline || Span.After != Parent.Span.After || Definition.IsAbsolute)
            {
                SideMap<Interval> extents = AxisValues;
                // Starts from the caller's current run on every side.
                foreach (Edge side in Axes.All)
                {
                    Extents[side] = state.currentRun[side];
                }
                Edge end = Span.End;
                // A set Optimum fixes the end extent at the optimum less the opposite side:
                // optimum 80 with opposite 10 gives 70. Otherwise a Maximum smaller than the base
                // size caps it, and outside Format the run grows to match.
                if (!Double.IsNaN(extents[end].Optimum))
                {
                    if (state.mode != LayoutAction.Format)
                    {
                        ((ExpandableRange)state.currentRun).Expand(extents[end].Optimum - Extents[Axes.Opposite(end)], Span.End);
                    }
                    Extents[end] = extents[end].Optimum - Extents[Axes.Opposite(end)];
                }
                else if (extents[end].Maximum < Extents.baseValues.GetSize(end))
                {
                    if (state.mode != LayoutAction.Format)
                    {
                        ((ExpandableRange)state.currentRun).Expand(extents[end].Maximum - Extents[Axes.Opposite(end)], Span.End);
                    }
                    Extents[end] = extents[end].Maximum - Extents[Axes.Opposite(end)];
                }

                LayoutState inner = new LayoutState();
                // Format lays out inside this cell's base extents; the other modes use the
                // caller's run.
                inner.leftRun = inner.rightRun = inner.currentRun = (state.mode == LayoutAction.Format ? Extents.baseValues.Clone() : state.currentRun.Clone());
                inner.mode = state.mode;
                inner.Kind = new StageStack(Double.PositiveInfinity, false);

                inner.Kind.Begin(this, Span.After);
                while (position.Overlaps(limit))
                {
                    ProcessSegments(inner, position, limit, false);
                }
                inner.Kind.End(this);
                // The inner layout uses its own unbounded stack. Its measured span is then clamped
                // into the Minimum..Maximum range, with a set Optimum taking priority.
                inner.Kind.Trim(0);

                double bufferLength = inner.Kind.MeasureSpan(0);
                double desiredLength = bufferLength;
                double length = desiredLength;
                if (!Double.IsNaN(extents[Span.After].Optimum))
                    length = extents[Span.After].Optimum;
                if (length < extents[Span.After].Minimum)
                    length = extents[Span.After].Minimum;
                if (length > extents[Span.After].Maximum)
                    length = extents[Span.After].Maximum;
                // The length goes to the After side when that side matches the parent's After or
                // End, or when the axis is inverted; otherwise it goes to the Before side.
                Span arangment = Parent.Span;
                if (Span.After == arangment.After || Span.After == arangment.End || IsInvertedAxis())
                {
                    Extents[Span.After] = length - Extents[Span.Before];
                }
                else
                {
                    Extents[Span.Before] = length - Extents[Span.After];
                }

                double exparnd = 0;
                // Kind 1 centres block children in the extra length and kind 2 moves them by all
                // of it. For example, length 50 with content 40 moves them by 5 or 10; other kinds
                // leave them in place.
                switch (GetAlignKind())
                {
                    case 1:
                        exparnd = (length - desiredLength) / 2;
                        break;
                    case 2:
                        exparnd = length - desiredLength;
                        break;
                }
                if (exparnd != 0)
                {
                    foreach (CellLayout child in childGrid)
                    {
                        if (child.Definition.IsBlock)
                            child.Offset += exparnd;
                    }
                }

                // In Format mode, the caller's top stage grows by this cell's base size on the
                // root stage's own side.
                if (state.mode == LayoutAction.Format)
                {
                    state.Kind.TopStage.Content.Append(Extents.baseValues.GetSize(state.Kind.RootStage.OwnSide), false);
                    if (state.Kind.Stop)
                    {
                        return LayoutResult.Stopped | LayoutResult.Handled;
                    }
                }
                return LayoutResult.Done | LayoutResult.Handled;
            }
            return ProcessSegments(state, position, limit, false);
        }

        /// <summary>
        /// Narrows the End interval to measured bounds for the same cells that ResolveRange sizes
        /// itself. NaN bounds are replaced. Minimum rises to at least the Measure-mode extent, and
        /// Maximum drops to the Arrange-mode extent, which is first raised to the original Minimum.
        /// For example, NaN bounds with 30 and 120 give 30..120.
        /// </summary>
        private void ClampExtent(SideMap<Interval> extents)
        {
            if (Definition.IsInline || Span.After != Parent.Span.After || Definition.IsAbsolute)
            {
                double minus = MeasureExtent(LayoutAction.Measure, true, Double.PositiveInfinity);
                double plus = MeasureExtent(LayoutAction.Arrange, true, Double.PositiveInfinity);
                if (!Double.IsNaN(extents[Span.End].Minimum))
                    plus = Math.Max(extents[Span.End].Minimum, plus);
                if (Double.IsNaN(extents[Span.End].Minimum) || extents[Span.End].Minimum < minus)
                    extents[Span.End].Minimum = minus;
                if (Double.IsNaN(extents[Span.End].Maximum) || extents[Span.End].Maximum > plus)
                    extents[Span.End].Maximum = plus;
            }
        }

        /// <summary>
        /// Walks the positions up to the limit and hands each resolved child to the matching
        /// method. A non-flow float goes to ArrangeInline, an absolute child to SkipContent, a flow
        /// child to Arrange and the rest to ArrangeBlock. A child result with Propagate ends the
        /// walk and is returned at once.
        /// </summary>
        public virtual LayoutResult ProcessSegments([FieldMarker] LayoutState state, [FieldMarker] ContentPosition position, [Children] ContentPosition limit, Boolean isFlow)
        {
            while (position.Overlaps(limit))
            {
                Dalronia.Formatting.Contents.Positions.Position to, from = position.Next(limit, out to, state);
                if (from == null) break;

                CellLayout child = from.Resolve(this, state);

                // Flow layout rejects IsBlock children and block layout rejects IsInline children,
                // because each kind belongs to the other pass.
                if (isFlow && child.Definition.IsBlock || !isFlow && child.Definition.IsInline)
                    throw new InvalidOperationException();

                bool cloneFull = false;
                ElementKind kind = Definition.Type;
                // Children of Container and Wrapper cells get a full clone of the state.
                if (kind == ElementKind.Container || kind == ElementKind.Wrapper)
                    cloneFull = true;


                LayoutState childState = state.Clone(cloneFull);

                LayoutResult result = !isFlow && child.Definition.IsFloat ? child.ArrangeInline(childState, from, to) : child.Definition.IsAbsolute ? child.SkipContent(childState, from, to) : isFlow ? child.Arrange(childState, from, to) : child.ArrangeBlock(childState, from, to);

                // Only Format records children, and only those that reported Handled.
                if ((result & LayoutResult.Handled) != 0 && state.mode == LayoutAction.Format)
                    ChildSegments.Add(child);

                if ((result & LayoutResult.Propagate) != 0)
                    return result | LayoutResult.Handled;
            }
            if (position.items.Count == 0)
            {
                position.Apply(limit);
            }
            return LayoutResult.Done | LayoutResult.Handled;
        }

        /// <summary>
        /// The child is added to the parent's ChildSegments before Parent is set.
        /// </summary>
        void AttachTo(CellLayout parent)
        {
            parent.ChildSegments.Add(this);
            Parent = parent;
        }
    }
}
