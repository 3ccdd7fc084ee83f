/*
 * Lays out one cell of the formatting tree, either inline (Arrange), as a block (ArrangeBlock) or
 * as an absolutely placed or floated cell (ArrangeInline). Arrange and ArrangeBlock open a track
 * for the cell on the shared StageStack in state.Kind, prepare sizes (PrepareContainer or
 * RefreshLayout), dispatch on Definition.Type to the kind-specific arranger, and may then pad the
 * track with leading and trailing space to meet the cell's axis interval. The stack's Locked flag
 * is raised only while that padding is set up and is restored before End is called, and every
 * Begin is matched by an End on each return path. ArrangeInline either records the absolute cell's
 * offsets per element id to detect overflow between passes, or arranges the block on a cloned
 * state with an unbounded stack and turns the result into placement offsets. Images are sized from
 * scale factors (ResolveAxes) and drawn later from the AxisLayout kept in cell data.
 */
using System;
using System.Collections.Generic;
using Dalronia.Core.Codes;
using Dalronia.Drawing;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Text;

namespace Dalronia.Formatting.Layout
{
	using PageBounds = Dalronia.BoundingBox;
	using Position = Dalronia.Vector;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using LayoutAction = Dalronia.Formatting.ContentFormatMode;
	using Span = Dalronia.Formatting.Layout.Direction;
	using Axes = Dalronia.SideHelper;
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using Edge = Dalronia.Side;
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
	using Children = Dalronia.CodeMarkers.UntrackedAttribute;
	using CellProperty = Dalronia.Formatting.Layout.DataKey;
	using ElementEventKind = Dalronia.Publisher.Events.LogLevel;
	using IRectangleGeometry = Dalronia.IBoxGeometry;
	using ExpandableRange = Dalronia.FlowNode;
    public partial class CellLayout : Track.ITrackOwner
    {
        #region Properties and methods

        /// <summary>
        /// Places this cell through a CellPlacement built from the state, and in every mode adds
        /// this cell to the placement cell's Children list. The absolute branch only computes
        /// offsets and overflow; the other branch arranges the whole block on a cloned state and
        /// derives the offsets from the result.
        /// </summary>
        public LayoutResult ArrangeInline(LayoutState state, Contents.Positions.Position start, Contents.Positions.Position end)
        {
            // Any nonzero mode skips placement: start is applied with end and Done is returned
            // without Handled, so the cell is not added to Children either.
            if ((state.mode) != 0)
            {
                start.Apply(end);
                return LayoutResult.Done;
            }
            // Holds the caller's stack, because the non-absolute branch later puts a new
            // StageStack on a cloned state; the weight step still measures this original stack.
            var stack = state.Kind;
            CellPlacement placement = CreateOptions(state);
            // ApplyExtent and ApplyLeadingSpace read CellSpec (its Lines and Placement), so it
            // must be set before any arranging below.
            CellSpec = placement;
            state.textStyle = null;

            // ApplyLeadingSpace uses this saved state as its source for floated cells when the
            // current stack has no root stage.
            placement.Placement = state;
            LayoutResult result;
            if (Definition.IsAbsolute)
            {
                MeasureLayout(state);
                // Sets placement.Offset from this cell's margins and the placement cell's Before
                // extent before any overflow tests read it.
                ResetPassState(placement);

                Dictionary<int, LayoutContent> offsets;
                // The offsets of earlier passes live in the placement cell's data keyed by element
                // id, created on first use so that later passes can compare against them.
                if ((offsets = placement.Cell.GetData<Dictionary<int, LayoutContent>>(CellProperty.LineOffsets, null)) == null)
                {
                    placement.Cell.SetData(CellProperty.LineOffsets, offsets = new Dictionary<int, LayoutContent>());
                }

                LayoutContent limits = placement.Offset;
                // Each of the Before, Start and End sides whose bit is clear in placement.Lines is
                // set to positive infinity in limits.
                foreach (Edge edge in new[] { placement.Cell.Span.Before, placement.Cell.Span.Start, placement.Cell.Span.End })
                {
                    if (((int)placement.Lines & (int)edge) == 0)
                    {
                        limits[edge] = double.PositiveInfinity;
                    }
                }

                LayoutContent previous;
                // previous stays null when this element id has not been placed under this cell
                // before.
                offsets.TryGetValue(Content2.ElementId, out previous);

                bool overflow = false;
                // First visit: overflow when a Block cell sits under a root with more than one
                // child segment, or when the measured stack length is larger than the negated
                // Before offset. Example: Before offset -50 and measured length 60 give 60 > 50,
                // so overflow.
                if (previous == null)
                {
                    if (placement.Cell.Definition.Type == ElementKind.Block && GetParent(ElementKind.Root).ChildSegments.Count > 1)
                    {
                        overflow = true;
                    }
                    if (state.Kind.MeasureLength(-1) > -placement.Offset[placement.Cell.Span.Before])
                    {
                        overflow = true;
                    }
                }
                else if (!AreEqual(placement.Offset[placement.Cell.Span.Start], previous[placement.Cell.Span.Start]) || !AreEqual(placement.Offset[placement.Cell.Span.End], previous[placement.Cell.Span.End]) || placement.Offset[placement.Cell.Span.Before] > previous[placement.Cell.Span.Before])
                {
                    // Later visit: any change of the Start or End offset, or a Before offset
                    // larger than the recorded one, marks overflow.
                    overflow = true;
                }

                if (overflow)
                {
                    // The flag is only ever set here, never cleared, so one overflowing pass
                    // leaves it true on the placement cell.
                    placement.Cell.SetData(CellProperty.OverflowFlag, true);
                }

                // Overwrites the recorded offset so the next pass compares against this one.
                offsets[Content2.ElementId] = placement.Offset;

                result = LayoutResult.Done | LayoutResult.Handled;
            }
            else
            {
                // Margins come from the parent when it is a block, else from the placement cell;
                // the clone keeps later run edits off the base values.
                LayoutContent margins = Parent.Definition.IsBlock ? Parent.Extents.baseValues.Clone() : placement.Cell.Extents.baseValues.Clone();
                // Weight starts at the indent, which is zero unless a subclass overrides
                // GetIndent.
                placement.Weight = GetIndent(state);

                // The End optimum is filled once, only while NaN: the measured extent in Arrange
                // mode for the left run's End size, plus the base End size, minus the computed End
                // margins.
                if (double.IsNaN(AxisValues[Span.End].Optimum))
                {
                    AxisValues[Span.End].Optimum = MeasureExtent(LayoutAction.Arrange, false, state.leftRun.GetSize(Span.End)) + Extents.baseValues.GetSize(Span.End) - Extents.ComputedMargins.GetSize(Span.End);
                }

                state = state.Clone(false);
                // leftRun and rightRun both refer to one clone of the margins, while currentRun
                // gets a clone of its own that arranging can move.
                state.leftRun = state.rightRun = margins.Clone();
                state.currentRun = state.leftRun.Clone();

                // An unbounded stack lets the block arrange at its full length; the same stack is
                // kept in placement.Measure.
                placement.Measure = state.Kind = new StageStack(double.PositiveInfinity, false);
                result = ArrangeBlock(state, start, end);
                state.Kind.Trim(0);

                // When RefreshLayout left After as NaN (no optimum), it is taken from the arranged
                // root stage length minus the Before extent. Example: length 120 and Before 20
                // give After 100.
                if (double.IsNaN(Extents[Span.After]))
                {
                    Extents[Span.After] = state.Kind.RootStage.Content[false, false].GetLength(-1) - Extents[Span.Before];
                }

                ApplyPlacement(Offset, Extents[Span.Before], Extents[Span.After], Span.After, -1);
                // Only when the start position had content (isDirty false) is the Before edge
                // marked dirty and the borders prepared.
                if (!isDirty)
                {
                    Dirty[Span.Before] = true;
                    PrepareBorders();
                }

                double leading;
                // When this cell's After side matches the placement cell's, the leading space is
                // the root stage's Before length; otherwise it comes from the negated Before
                // extent plus the Before margin.
                if (Span.After == placement.Cell.Span.After)
                {
                    leading = state.Kind.RootStage.Get(Span.Before, false).GetLength();
                }
                else
                {
                    leading = +-Extents[placement.Cell.Span.Before] + Extents.ComputedMargins[placement.Cell.Span.Before];
                }

                // Adds the length measured on the caller's original stack and the leading space to
                // the weight.
                placement.Weight += stack.MeasureLength(0d) + leading;

                double extent = placement.Weight + Extents.ContentValues[placement.Cell.Span.Before] + Extents.ComputedMargins[placement.Cell.Span.After];
                // Before offset is -weight + leading and After is the full extent. Example: weight
                // 30, leading 10, Before content 5 and After margin 2 give Before -20 and After
                // 37.
                placement.Offset = EdgeValues.FromStartEnd(placement.Cell.Span, -placement.Weight + leading, extent, Extents.ComputedMargins[placement.Cell.Span.Start], Extents.ComputedMargins[placement.Cell.Span.End]);

                // Climbs past ancestors with the IsInline flag or the IsResolved option, so MaxExtent is
                // recorded on the first ancestor that has neither.
                var ancestor = Parent.Parent;
                while (ancestor.Definition.IsInline || (ancestor.Content2 != null && ancestor.Content2.Options.IsResolved))
                    ancestor = ancestor.Parent;
                ancestor.MaxExtent = Math.Max(ancestor.MaxExtent, extent);
            }

            // The list is created on first use; both branches reach this point, so each call adds
            // this cell once more.
            if (placement.Cell.Children == null)
            {
                placement.Cell.Children = new List<CellLayout>();
            }
            placement.Cell.Children.Add(this);

            return result;
        }

        /// <summary>
        /// Builds the placement offset from this cell's computed margins, shifted by the placement
        /// cell's Before extent on both the Before and the After side, with the Start and End
        /// margins unchanged.
        /// </summary>
        protected virtual void ResetPassState(CellPlacement placement)
        {
            CellLayout cell = placement.Cell;
            placement.Offset = EdgeValues.FromStartEnd(cell.Span, Extents.ComputedMargins[cell.Span.Before] - cell.Extents[cell.Span.Before], Extents.ComputedMargins[cell.Span.After] + cell.Extents[cell.Span.Before], Extents.ComputedMargins[cell.Span.Start], Extents.ComputedMargins[cell.Span.End]);
        }

        /// <summary>
        /// Turns the wanted size intervals into scale factors by dividing by the layout's Minimum
        /// on each axis. Example: values 50 to 200 over a Minimum of 100 combine the limits 0.5 to
        /// 2; a resolved factor of 1.5 gives a width of 150.
        /// </summary>
        protected virtual void ResolveAxes(AxisLayout layout, SideMap<Interval> values)
        {
            layout.Extents[Span.Left].Limits.Combine(values[Span.Left].Minimum / layout.Extents[Span.Left].Minimum, values[Span.Left].Maximum / layout.Extents[Span.Left].Minimum);
            layout.Extents[Span.Top].Limits.Combine(values[Span.Top].Minimum / layout.Extents[Span.Top].Minimum, values[Span.Top].Maximum / layout.Extents[Span.Top].Minimum);
            // A stretched layout also merges the Top limits into the Left ones.
            if (layout.IsStretched)
            {
                layout.Extents[Span.Left].Limits.Combine(layout.Extents[Span.Top].Limits);
            }

            double width = layout.Extents[Span.Left].ResolveLimit();
            double height = layout.Extents[Span.Top].ResolveLimit();

            if (layout.IsStretched)
            {
                // Stretched layouts use the smaller factor on both axes, so width and height scale
                // by the same amount and keep the Minimum ratio.
                height = width = Math.Min(height, width);
            }
            // Offsets start at zero and span the scaled Minimum on each axis.
            layout.Offsets = EdgeValues.FromLeftTop(Span, 0d, 0d, width * layout.Extents[Span.Left].Minimum, height * layout.Extents[Span.Top].Minimum);
        }

        /// <summary>
        /// Sizes the image from AxisValues and appends its length to the current stage; when start
        /// does not overlap end, nothing is done and Done is returned without Handled.
        /// </summary>
        public virtual LayoutResult ArrangeImage([FieldMarker] LayoutState state, [FieldMarker] LeafPosition start, [Children] LeafPosition end)
        {
            if (start.Overlaps(end))
            {
                SideMap<Interval> values = AxisValues;
                AxisLayout layout = CreateAxisLayout(values);
                ResolveAxes(layout, values);

                // With the IsInline flag the image size is taken directly. Otherwise the leading
                // extent is zero and the span is applied through ApplyExtent.
                if (Definition.IsInline)
                {
                    Extents[Span.Before] = layout.Offsets[Span.Before];
                    Extents[Span.After] = layout.Offsets[Span.After];
                }
                else
                {
                    Extents[Span.Before] = 0;
                    Extents[Span.After] = layout.Offsets.GetSize(Span.After);
                    ApplyExtent(state, layout.Offsets.GetSize(Span.Start));
                }

                // The image length is added along the top stage's side in mode 0, and for inline
                // images in any mode.
                if ((state.mode) == 0 || Definition.IsInline)
                {
                    state.Kind.Current.Append(layout.Offsets.GetSize(state.Kind.TopStage.OwnSide));
                }
                
                start.Apply(end);

                // Stop is only honoured in mode 0; it still reports Handled, since the image was
                // placed.
                if (state.mode == 0 && state.Kind.Stop)
                {
                    return LayoutResult.Stopped | LayoutResult.Handled;
                }
                return LayoutResult.Handled | LayoutResult.Done;
            }
            return LayoutResult.Done;
        }

        /// <summary>
        /// Returns the origin for the next line: the end of the closest earlier sibling with the
        /// IsInline flag, or else the start of the page ancestor. In both cases the page's leading
        /// extent is added.
        /// </summary>
        protected Position GetLineOrigin()
        {
            // Only valid when the parent has the IsInline flag or is a page.
            if (!Parent.Definition.IsInline && Parent.Definition.Type != ElementKind.Page)
            {
                throw new InvalidOperationException();
            }

            CellLayout current = this;
            CellLayout page = GetPage();
            while (current.Definition.Type != ElementKind.Page)
            {
                // Walks left from this cell's previous sibling to find the nearest one with the
                // IsInline flag; index ends at -1 when there is none.
                int index = current.Parent.ChildSegments.items.IndexOf(current) - 1;
                while (index >= 0)
                {
                    if (current.Parent.ChildSegments.items[index].Definition.IsInline)
                    {
                        break;
                    }
                    index--;
                }
                if (index >= 0)
                {
                    // The origin sits at that sibling's End edge, moved by the page's Before
                    // extent.
                    current = current.Parent.ChildSegments.items[index];
                    return current.Origin + Axes.ToPoint(current.Span.End, current.Extents[current.Span.End]) + Axes.ToPoint(page.Span.Before, page.Extents[page.Span.Before]);
                }
                // No inline sibling at this level, so the search repeats from the parent until a
                // Page is reached.
                current = current.Parent;
            }
            // Reached a page: the line starts at its Start edge plus the page's Before extent.
            return current.Origin + Axes.ToPoint(current.Span.Start, current.Extents[current.Span.Start]) + Axes.ToPoint(page.Span.Before, page.Extents[page.Span.Before]);
        }

        /// <summary>
        /// For absolute images only, resolves the axes against unconstrained (NaN) intervals to get
        /// a natural size, then fills the Left and Top optimum only where the caller left it NaN.
        /// </summary>
        private void ResolveImageAxes(SideMap<Interval> values, LayoutState state)
        {
            if (Definition.IsAbsolute)
            {
                SideMap<Interval> bounds = new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));
                AxisLayout layout = CreateAxisLayout(bounds);
                ResolveAxes(layout, bounds);
                if (double.IsNaN(values[Span.Left].Optimum))
                {
                    values[Span.Left].Optimum = layout.Offsets.GetSize(Span.Left);
                }
                if (double.IsNaN(values[Span.Top].Optimum))
                {
                    values[Span.Top].Optimum = layout.Offsets.GetSize(Span.Top);
                }
            }
        }

        /// <summary>
        /// Draws the image into the sub-rectangle found by ResolveAxes, using the AxisLayout stored
        /// in cell data; nothing is drawn on the first pass.
        /// </summary>
        protected virtual void DrawImage()
        {
            if (style.IsFirstPass)
            {
                return;
            }
            AxisLayout layout = GetData<AxisLayout>(CellProperty.AxisLayoutKey, null);
            LayoutContent offsets = layout.Offsets;
            Position origin = Origin;
            // X moves forward and Y moves back by each axis's computed extent, which places the
            // image's rectangle relative to the cell origin.
            origin.X += layout.Extents[Span.Left].ComputeExtent(offsets, Extents.baseValues, Span.Left);
            origin.Y -= layout.Extents[Span.Top].ComputeExtent(offsets, Extents.baseValues, Span.Top);
            // The transform maps the image's own rectangle (Font.Value) onto the laid-out
            // rectangle.
            Matrix2 transform = Matrix2.FromRectangles(layout.Font.Value, offsets.GetRect(origin, Span));
            // A NaN transform comes from a zero-size rectangle; a warning is logged and nothing is
            // drawn.
            if (Matrix2.IsNaN(transform))
            {
                Canvas.Log.Warning(ElementEventKind.ImageZeroSize, "Image has zero width or height and will be ignored.", Content2);
                return;
            }
            // A drawing that drew nothing keeps its empty bounds (infinite edges) and is not placed.
            if (PageBounds.HasInfinity(layout.Font.DefaultValue))
            {
                return;
            }
            // The drawing's default bounds are moved through the transform to get the page bounds
            // passed to DrawSubContext.
            PageBounds bounds = transform.Transform((IRectangleGeometry)layout.Font.DefaultValue).BBox;
            Canvas.Source.DrawSubContext(layout.Font.Source, bounds);
        }

        /// <summary>
        /// Kept in cell data under AlignmentKey; reading returns null until a value has been set.
        /// </summary>
        [Children]
        protected virtual Alignment Align {
            get
            {
                return GetData<Alignment>(CellProperty.AlignmentKey, null);
            }
            set
            {
                SetData<Alignment>(CellProperty.AlignmentKey, value);
            }
        }

        /// <summary>
        /// The text-decoration lines of the content's text format: underline (Top), line-through
        /// (Left) and overline (Bottom), as BorderPainter draws them; null when it has none.
        /// </summary>
        public virtual BorderOptions GetBorder()
        {
            // No content means no text format, so no decoration lines.
            if (Content2 == null)
                return null;
            TextMarkers lines = Content2.Run.Flags;
            // None of the three decoration flags set: null tells the caller there is nothing to
            // draw.
            if ((lines & (TextMarkers.Underline | TextMarkers.LineThrough | TextMarkers.Overline)) == 0)
                return null;
            BorderOptions options = new BorderOptions();
            options.TopEnabled = (lines & TextMarkers.Underline) != 0;
            options.LeftEnabled = (lines & TextMarkers.LineThrough) != 0;
            options.BottomEnabled = (lines & TextMarkers.Overline) != 0;
            // The overline runs on under the spaces between words, as the other two lines do.
            options.SuppressBottom = true;
            return options;
        }

        /// <summary>
        /// Inline counterpart of RefreshLayout: only inline cells are accepted, and only containers
        /// get their extent clamped.
        /// </summary>
        protected virtual void PrepareContainer([FieldMarker] LayoutState state)
        {
            if (!Definition.IsInline)
            {
                throw new InvalidOperationException();
            }

            if (Definition.Type == ElementKind.Container)
            {
                ClampExtent(AxisValues);
            }
        }

        /// <summary>
        /// -1 turns off the alignment padding in Arrange; 0, 1 and 2 put the free space after,
        /// around or before the content.
        /// </summary>
        protected virtual int GetDisplayAlign() {
            return -1;
        }

        /// <summary>
        /// Arranges an inline cell inside its own track on state.Kind and may pad that track to the
        /// cell's axis interval. End is called on every return path that follows Begin.
        /// </summary>
        public LayoutResult Arrange([FieldMarker] LayoutState state, [FieldMarker] Contents.Positions.Position start, [Children] Contents.Positions.Position end)
        {
            if (!Definition.IsInline)
            {
                throw new InvalidOperationException();
            }

            // Offset2 is the start position's length, which is subtracted from the interval bounds
            // when the target length is computed.
            Offset2 = start.Length;
            isDirty = !start.HasContent;
            // Points added after this count belong to this cell, so their sizing can be suppressed
            // when the content overflows the target.
            int pointCount = state.Kind.Points.Count;
            Edge side = state.Kind.RootStage.OwnSide;
            // The track is opened on Span.End only when that edge matches the root stage side or
            // the IsOpposite test passes. Otherwise it falls back to the root stage side.
            Track track = state.Kind.Begin(this, Span.End != side && !Axes.IsOpposite(Span.End, side) ? side : Span.End);
            PrepareContainer(state);
            bool locked = state.Kind.Locked;
            SideMap<Interval> values = AxisValues;
            int displayAlign = GetDisplayAlign();

            // Padding is dropped when the interval on the root side is NaN, when Span.End neither
            // matches the root side nor is its opposite, or when there is no display alignment.
            if (values[side].IsNaN || (Span.End != side && !Axes.IsOpposite(Span.End, side)) || displayAlign == -1)
            {
                values = null;
            }

            if (values != null)
            {
                // Locks the stack and prepends a zero to the four writable measures of the track,
                // the root side and its opposite, each with both flag values.
                state.Kind.Locked = true;
                track.GetWritable(side, true).Prepend(0);
                track.GetWritable(side, false).Prepend(0);
                track.GetWritable(Axes.Opposite(side), true).Prepend(0);
                track.GetWritable(Axes.Opposite(side), false).Prepend(0);
            }

            LayoutResult result = ArrangeByKind(state, start, end);
            // hasTrailingSpace follows whether the start position is complete after arranging.
            hasTrailingSpace = start.IsComplete;

            if (values != null)
            {
                double length = state.Kind.TopStage.Content[false, false].GetLength();
                // The target is the content length clamped to Minimum and Maximum less Offset2,
                // but a set Optimum replaces it even outside those bounds. Example: length 30,
                // Minimum 50, Maximum 100, Offset2 10 give a target of 40.
                double target = length;
                if (target < values[side].Minimum - Offset2)
                {
                    target = values[side].Minimum - Offset2;
                }
                if (target > values[side].Maximum - Offset2)
                {
                    target = values[side].Maximum - Offset2;
                }
                if (!double.IsNaN(values[side].Optimum - Offset2))
                {
                    target = values[side].Optimum - Offset2;
                }

                // Content longer than the target suppresses the sizing of this cell's points; free
                // then goes negative.
                if (length > target)
                {
                    for (int i = pointCount; i < state.Kind.Points.Count; i++)
                    {
                        state.Kind.Points[i].sizing.IsSuppressed = true;
                    }
                }

                // Example: target 40 and length 30 leave 10 free; alignment 1 puts 5 before and 5
                // after, 0 puts all 10 after, 2 all 10 before.
                double free = target - length;
                double before = double.NaN;
                double after = double.NaN;
                switch (displayAlign)
                {
                case 0:
                    after = free;
                    break;
                case 1:
                    before = after = (free) / 2;
                    break;
                case 2:
                    before = free;
                    break;
                default:
                    throw new InvalidOperationException("Invalid display align");
                }

                // Leading space becomes a new first child track; the parent content grows at its
                // front, and each later child's offset is shifted by the same amount.
                if (!double.IsNaN(before))
                {
                    var leading = new Track(null, track, Span.End);
                    leading.Content.Append(before);
                    leading.Extent.Append(before);
                    if (track.Children == null)
                    {
                        track.Children = new List<Track>();
                    }
                    track.Children.Insert(0, leading);
                    track.Content.Prepend(before);
                    for (int j = 1; j < track.Children.Count; j++)
                    {
                        track.Children[j].Offset.Prepend(before);
                    }
                }

                // Trailing space is added as the last child track and appended to the parent
                // content.
                if (!double.IsNaN(after))
                {
                    var trailing = new Track(null, track, Span.End);
                    trailing.Content.Append(after);
                    trailing.Extent.Append(after);
                    track.Add(trailing);
                    track.Content.Append(after);
                }

                // Restored before the Stop check so both return paths leave the lock as it was
                // found.
                state.Kind.Locked = locked;
                // On Stop this ends the track and returns early.
                if (state.Kind.Stop)
                {
                    state.Kind.End(this);
                    return LayoutResult.Stopped | LayoutResult.Handled;
                }
            }
            // Closes the track opened above; without padding this is the only End.
            state.Kind.End(this);
            return result;
        }

        /// <summary>
        /// Inline dispatch by kind; each arranger casts the positions to its own type, so a
        /// position of another type throws InvalidCastException.
        /// </summary>
        protected virtual LayoutResult ArrangeByKind([FieldMarker] LayoutState state, [FieldMarker] Contents.Positions.Position start, [Children] Contents.Positions.Position end){
            if (!Definition.IsInline)
            {
                throw new InvalidOperationException();
            }

            switch (Definition.Type)
            {
            case ElementKind.Container:
                return ResolveRange(state, (ContentPosition) start, (ContentPosition) end);
            case ElementKind.Image:
                return ArrangeImage(state, (LeafPosition) start, (LeafPosition) end);
            case ElementKind.Text:
                return Format(state, (BoundedPosition) start, (BoundedPosition) end);
            case ElementKind.Tab:
                return LayoutTab(state, (LeafPosition) start, (LeafPosition) end);
            case ElementKind.Row:
                return ProcessSegments(state, (ContentPosition) start, (ContentPosition) end, true);
            default:
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Pages always split off a tail, with no inline check and no Offset2 change; inline Text
        /// merges segments and inline Row splits a tail.
        /// </summary>
        [FieldMarker]
        protected internal virtual CellLayout CreateChild([FieldMarker] StageRecord record)
        {
            if (Definition.Type == ElementKind.Page)
            {
                return SplitTail(record);
            }
            if (!Definition.IsInline)
            {
                throw new InvalidOperationException();
            }
            CellLayout child;
            switch (Definition.Type)
            {
            case ElementKind.Text:
                child = MergeSegments(record);
                break;
            case ElementKind.Row:
                child = SplitTail(record);
                break;
            default:
                throw new InvalidOperationException();
            }

            // The child's Offset2 continues from this cell's offset plus its base size along the
            // parent's End side.
            child.Offset2 = Offset2 + Extents.baseValues.GetSize(Parent.Span.End);
            return child;
        }

        /// <summary>
        /// Empty hooks: the base class does nothing when an alignment is set or applied.
        /// </summary>
        public virtual void OnAlignmentSet(Alignment alignment, TextBuffer text)
        {
        }

        public virtual void OnAlignmentApplied(Alignment alignment, TextBuffer text)
        {
        }

        /// <summary>
        /// Collects depth first, children before their parent, for Page and Row kinds. Only cells
        /// with a linked target (Options.Target) are added.
        /// </summary>
        protected void CollectRenderable(List<CellLayout> result)
        {
            ElementKind kind = Definition.Type;
            if (kind == ElementKind.Page || kind == ElementKind.Row)
            {
                foreach (CellLayout child in childGrid)
                {
                    child.CollectRenderable(result);
                }
            }
            if (Content2 != null && Content2.Options.Target != null)
            {
                result.Add(this);
            }
        }

        /// <summary>
        /// Prepares a block cell before it is dispatched: shifts its Start and End margins,
        /// resolves its kind-specific sizes, applies leading space in mode 0, then sets its Start
        /// and End extents from the current run and its extent from the End interval.
        /// </summary>
        protected virtual void RefreshLayout([FieldMarker] LayoutState state)
        {
            if (!Definition.IsBlock)
            {
                throw new InvalidOperationException();
            }

            Span span = Parent.Span;
            SideMap<Interval> values = AxisValues;
            Extents.ShiftMargin(state, span.Start);
            Extents.ShiftMargin(state, span.End);

            // Containers clamp, Fixed cells resolve their end position, images fill their natural
            // size, and other cells are checked for being a table caption.
            if (Definition.Type == ElementKind.Container)
            {
                ClampExtent(values);
            }
            else
            {
                if (Definition.Type == ElementKind.Fixed)
                {
                    ResolveEndPosition(values, state);
                }
                else
                {
                    if (Definition.Type == ElementKind.Image)
                    {
                        ResolveImageAxes(values, state);
                    }
                    else if (Content2 != null && Content2.SourceNode != null && Content2.ParentElement != null && Content2.SourceNode.Parent != Content2.ParentElement.SourceNode)
                    {
                        // A table caption stands in the list just before its table
                        // (ContentFormatter.BuildNodes) and is as wide as the table: an area of the
                        // table works the width out, and the table content keeps it for the table.
                        List<Dalronia.Formatting.Contents.ContentElement> siblings = Content2.ParentElement.Children2 as List<Dalronia.Formatting.Contents.ContentElement>;
                        // IndexOf returns -1 when the content is absent, giving 0, which fails the
                        // next > 0 test.
                        int next = siblings == null ? -1 : siblings.IndexOf(Content2) + 1;
                        if (next > 0 && next < siblings.Count && siblings[next].Children2 is Dalronia.Formatting.Contents.TableContent && ((Dalronia.Formatting.Contents.TableContent)siblings[next].Children2).Caption == Content2)
                        {
                            Dalronia.Formatting.Contents.TableContent content = (Dalronia.Formatting.Contents.TableContent)siblings[next].Children2;
                            // Builds the table's layout as a Fixed cell so its width is resolved
                            // into values for this caption.
                            CellLayout table = siblings[next].Tree.BuildLayout(siblings[next], Parent, state, siblings[next].CreatePosition(null, state), ElementKind.Fixed);
                            table.ResolveEndPosition(values, state);
                            // A caption word wider than the table widens the table to it.
                            double minimum = MeasureExtent(LayoutAction.Measure, true, double.PositiveInfinity);
                            if (minimum > values[Span.End].Value)
                            {
                                // The caption's minimum becomes the table's absolute width, and
                                // clearing Samples lets the table width be worked out again.
                                content.Width = new Dalronia.Xml.Attributes.NumberAttribute(minimum, Dalronia.Xml.Attributes.AttributeKind.Absolute2);
                                content.TableLayoutContentData.Samples = null;
                                table.ResolveEndPosition(values, state);
                            }
                        }
                    }
                }
            }

            // Leading space is only applied in mode 0.
            if ((state.mode) == 0)
            {
                ApplyLeadingSpace(state, values);
            }

            Extents[span.Start] = state.currentRun[span.Start];
            Extents[span.End] = state.currentRun[span.End];
            // Extent defaults to the base size, is replaced by a set Optimum, and is then clamped
            // to Minimum and Maximum. Example: base 200, Optimum NaN, Maximum 150 give 150.
            double extent = Extents.baseValues.GetSize(span.Start);
            if (!double.IsNaN(values[span.End].Optimum))
            {
                extent = values[span.End].Optimum;
            }
            if (extent < values[span.End].Minimum)
            {
                extent = values[span.End].Minimum;
            }
            if (extent > values[span.End].Maximum)
            {
                extent = values[span.End].Maximum;
            }
            // A NaN After extent is filled in later by ArrangeInline from the arranged stage
            // length.
            if (double.IsNaN(values[span.After].Optimum))
            {
                Extents[span.After] = double.NaN;
            }
            else
            {
                Extents[span.After] = values[span.After].Optimum;
            }

            ApplyExtent(state, extent);
        }

        /// <summary>
        /// Changes only when the extent differs from the current base size, moving one edge by the
        /// difference.
        /// </summary>
        protected virtual void ApplyExtent(LayoutState state, double extent)
        {
            Span span = Parent.Span;
            if (extent != Extents.baseValues.GetSize(span.Start))
            {
                var side = span.End;
                // The edge falls back to the start when the IsFloat flag is set and the end edge is
                // not among CellSpec.Lines, or when the axes run inverted.
                if (Definition.IsFloat && ((int)CellSpec.Lines & (int)side) == 0)
                {
                    side = span.Start;
                }
                if (Span.After == span.Before && IsInvertedAxis())
                {
                    side = span.Start;
                }
                // Example: base size 100 and extent 150 move the chosen edge by 50, in Extents and
                // in the current run.
                Extents[side] += extent - Extents.baseValues.GetSize(side);
                // Mode 0 edits the run's edge directly; other modes go through the ExpandableRange
                // cast.
                if ((state.mode) == 0)
                {
                    state.currentRun[side] += extent - state.currentRun.GetSize(side);
                }
                else
                {
                    ((ExpandableRange)state.currentRun).Expand(extent - state.currentRun.GetSize(side), side);
                }
            }
        }

        /// <summary>
        /// Block dispatch by kind; unlike ArrangeByKind it handles Page, Field and Fixed but not
        /// Text or Tab.
        /// </summary>
        protected virtual LayoutResult ArrangeDispatch([FieldMarker] LayoutState state, [FieldMarker] Contents.Positions.Position start, [Children] Contents.Positions.Position end)
        {
            switch (Definition.Type)
            {
            case ElementKind.Row:
                return ProcessSegments(state, (ContentPosition)start, (ContentPosition)end, false);
            case ElementKind.Container:
                return ResolveRange(state, (ContentPosition)start, (ContentPosition)end);
            case ElementKind.Image:
                return ArrangeImage(state, (LeafPosition)start, (LeafPosition)end);
            case ElementKind.Page:
                return Dispatch(state, (IndexedContentPosition)start, (IndexedContentPosition)end);
            case ElementKind.Field:
                return LayoutChildren(state, (IndexedContentPosition)start, (IndexedContentPosition)end);
            case ElementKind.Fixed:
                return Arrange(state, (TableContentPosition)start, (TableContentPosition)end);
            default:
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The base returns 0, so ArrangeBlock pads after the content whenever its axis interval is
        /// usable.
        /// </summary>
        protected virtual int GetAlignKind()
        {
            return 0;
        }

        /// <summary>
        /// Uses After (primary) or End when there is no root stage or that side lines up with the
        /// root stage's side; otherwise takes the top stage's side.
        /// </summary>
        private Edge PickEdge(StageStack stack, bool primary)
        {
            var side = primary ? Span.After : Span.End;
            if (stack.RootStage == null || side == stack.RootStage.OwnSide || Axes.IsOpposite(side, stack.RootStage.OwnSide))
            {
                return side;
            }
            return stack.TopStage.OwnSide;
        }

        /// <summary>
        /// Zero in the base, so ArrangeBlock adds no spacer and ArrangeInline starts its weight at
        /// zero.
        /// </summary>
        protected virtual double GetIndent(LayoutState state)
        {
            return 0;
        }

        /// <summary>
        /// Without a root stage only cells with the IsFloat flag continue, using the placement's
        /// saved state. Only Image, Container and Fixed kinds, or cells with the IsFloat flag, apply
        /// the leading space.
        /// </summary>
        protected virtual void ApplyLeadingSpace(LayoutState state, SideMap<Interval> values)
        {
            LayoutState source = state;
            if (state.Kind.RootStage == null)
            {
                if (Definition.IsFloat)
                {
                    source = CellSpec.Placement;
                }
                else
                {
                    return;
                }
            }

            switch (Definition.Type)
            {
            case ElementKind.Image:
            case ElementKind.Container:
            case ElementKind.Fixed:
                break;
            default:
                if (!Definition.IsFloat)
                {
                    return;
                }
                break;
            }

            // The content's width is used unless the interval on the root stage's side has an
            // Optimum.
            double width = Content2.Width;

            if (!double.IsNaN(values[source.Kind.RootStage.OwnSide].Optimum)) {
                width = values[source.Kind.RootStage.OwnSide].Optimum;
            }
            bool resolved;
            List<LayoutContent> segments = ResolveBorderSegments(source, width, out resolved, state.leftRun);

            // The first segment's Start and End replace the left run's, and the current run is
            // moved by the same amount. Example: left Start 0 and segment Start 20 move the
            // current Start by +20.
            if (segments.Count > 0) {
                state.currentRun[Parent.Span.Start] -= state.leftRun[Parent.Span.Start] - segments[0][Parent.Span.Start];
                state.leftRun[Parent.Span.Start] = segments[0][Parent.Span.Start];

                state.currentRun[Parent.Span.End] -= state.leftRun[Parent.Span.End] - segments[0][Parent.Span.End];
                state.leftRun[Parent.Span.End] = segments[0][Parent.Span.End];
            }
        }

        /// <summary>
        /// Arranges a block cell: RefreshLayout sizes it, a track is opened in mode 0, the kind
        /// arranger runs, and the track is then filled to MaxExtent, padded for alignment and
        /// closed. Pages then arrange the linked content of their renderable descendants.
        /// </summary>
        public virtual LayoutResult ArrangeBlock([FieldMarker] LayoutState state, [FieldMarker] Contents.Positions.Position start, [Children] Contents.Positions.Position end)
        {
            if (!Definition.IsBlock)
            {
                throw new InvalidOperationException();
            }

            Offset2 = start.Length;
            isDirty = !start.HasContent;
            SideMap<Interval> values = null;
            int pointCount = -1;
            bool locked = state.Kind.Locked;
            Edge side = default(Edge);
            int displayAlign = -1;
            Track track = null;
            double indent = 0;

            // The indent is read before RefreshLayout can change the runs.
            if ((state.mode) == 0)
            {
                indent = GetIndent(state);
            }

            RefreshLayout(state);

            if ((state.mode) == 0)
            {
                if (indent > 0d)
                {
                    // When this cell owns the root stage the indent becomes its Offset; otherwise
                    // an empty spacer stage carrying the indent is pushed and closed before this
                    // cell's track.
                    if (ReferenceEquals(state.Kind.RootStage.Owner, this))
                    {
                        Offset = indent;
                    }
                    else
                    {
                        var spacer = new EmptyMeasurer();
                        state.Kind.Begin(spacer, Parent.Span.After);
                        state.Kind.TopStage.Content.Append(indent);
                        state.Kind.End(spacer);
                    }
                }

                pointCount = state.Kind.Points.Count;
                track = state.Kind.Begin(this, PickEdge(state.Kind, true));
                side = state.Kind.RootStage.OwnSide;
                values = AxisValues;
                displayAlign = GetAlignKind();

                // Same rule as Arrange, tested against Span.After and GetAlignKind.
                if (values[side].IsNaN || (Span.After != side && !Axes.IsOpposite(Span.After, side)) || displayAlign == -1)
                {
                    values = null;
                }

                if (values != null)
                {
                    state.Kind.Locked = true;
                    track.GetWritable(side, true).Prepend(0);
                    track.GetWritable(side, false).Prepend(0);
                    track.GetWritable(Axes.Opposite(side), true).Prepend(0);
                    track.GetWritable(Axes.Opposite(side), false).Prepend(0);
                }
            }
            else
            {
                // Outside mode 0 a negative End size is expanded back to zero. Example: -15
                // expands by 15.
                if (state.currentRun.GetSize(Span.End) < 0)
                {
                    ((ExpandableRange)state.currentRun).Expand(-state.currentRun.GetSize(Span.End), Span.End);
                }
            }

            OnBeforeArrange(state);
            LayoutResult result = ArrangeDispatch(state, start, end);
            hasTrailingSpace = start.IsComplete;

            if ((state.mode) == 0)
            {
                double gap = 0;
                // MaxExtent is the largest extent ArrangeInline recorded on this ancestor; the gap
                // up to it is filled with an empty stage. Example: MaxExtent 200 and measured 150
                // add 50.
                if (Span.After == state.Kind.RootStage.OwnSide && cellMap.ContainsKey(CellProperty.MaxExtentKey))
                {
                    gap = MaxExtent - state.Kind.MeasureLength(-1);
                }
                if (gap > 0)
                {
                    var filler = new EmptyMeasurer() {IsEmpty = true};
                    state.Kind.Begin(filler, Parent.Span.After);
                    state.Kind.TopStage.Content.Append(gap);
                    state.Kind.End(filler);
                }

                if (values != null)
                {
                    double length = state.Kind.TopStage.Content[false, false].GetLength();
                    // Same target and padding rules as Arrange, on the After axis.
                    double target = length;
                    if (target < values[side].Minimum - Offset2)
                    {
                        target = values[side].Minimum - Offset2;
                    }
                    if (target > values[side].Maximum - Offset2)
                    {
                        target = values[side].Maximum - Offset2;
                    }
                    if (!double.IsNaN(values[side].Optimum - Offset2))
                    {
                        target = values[side].Optimum - Offset2;
                    }

                    if (length > target)
                    {
                        for (int i = pointCount; i < state.Kind.Points.Count; i++)
                        {
                            state.Kind.Points[i].sizing.IsSuppressed = true;
                        }
                    }

                    double free = target - length;
                    double before = double.NaN;
                    double after = double.NaN;
                    switch (displayAlign)
                    {
                    case 0:
                        after = free;
                        break;
                    case 1:
                        before = after = (free)/2;
                        break;
                    case 2:
                        before = free;
                        break;
                    default:
                        throw new InvalidOperationException("Invalid display align");
                    }

                    if (!double.IsNaN(before))
                    {
                        var leading = new Track(null, track, Span.After);
                        leading.Content.Append(before);
                        leading.Extent.Append(before);
                        if (track.Children == null)
                        {
                            track.Children = new List<Track>();
                        }
                        track.Children.Insert(0, leading);
                        track.Content.Prepend(before);
                        for (int j = 1; j < track.Children.Count; j++)
                        {
                            track.Children[j].Offset.Prepend(before);
                        }
                    }
                    if (!double.IsNaN(after))
                    {
                        var trailing = new Track(null, track, Span.After);
                        trailing.Content.Append(after);
                        trailing.Extent.Append(after);
                        track.Add(trailing);
                        track.Content.Append(after);
                    }
                    state.Kind.Locked = locked;
                    if (state.Kind.Stop)
                    {
                        state.Kind.End(this);
                        return LayoutResult.Stopped | LayoutResult.Handled;
                    }
                }

                // The track is closed before linked content is arranged.
                state.Kind.End(this);

                // Pages gather renderable cells from their children, children before parents, and
                // arrange each one's linked content.
                if (Definition.Type == ElementKind.Page)
                {
                    var renderables = new List<CellLayout>();
                    foreach (CellLayout child in ChildGrid)
                    {
                        child.CollectRenderable(renderables);
                    }
                    foreach (CellLayout item in renderables)
                    {
                        item.ArrangeLinkedContent(state);
                    }
                }

                // This cell's own linked target is arranged last.
                if (Content2 != null && Content2.Options.Target != null)
                {
                    ArrangeLinkedContent(state);
                }
            }

            return result;
        }

        #endregion
    }
}
