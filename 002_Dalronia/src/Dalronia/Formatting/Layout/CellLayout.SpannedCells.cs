/*
 * Lays out one group of table rows whose cells may span several rows. Each cell placement gets its
 * own cloned layout state, narrowed to its column slice and border insets, and is arranged as a
 * child CellLayout recorded both in a local grid and in FormatState. Row heights are then derived
 * in order, so a spanning cell only adds what the rows above it do not already cover. Weight
 * values become vertical offsets for baseline, center and bottom alignment. When
 * Definition.BalanceRows is set, the columns' measures are walked in step to find shared break
 * heights, and each one is pushed into state.Kind as a RowMergePlan.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Core.Codes;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;

namespace Dalronia.Formatting.Layout
{
	using Edge = Dalronia.Side;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using Axes = Dalronia.SideHelper;
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
    public partial class CellLayout : Track.ITrackOwner
    {
        /// <summary>
        /// Arranges the cells of rowStep rows starting at position.RowIndex. The four passes after
        /// the placement loop must run in this order, because each reads the row heights or Weight
        /// values written by the one before. Cells work on cloned states, but the merge plans at
        /// the end go into the caller's state.Kind.
        /// </summary>
        public LayoutResult ArrangeSpannedCells([FieldMarker] LayoutState state, TableContentPosition position, TableContentPosition expectedEnd)
        {
            // start is the group's first row, in the same numbering as placement.Cell.Row, and
            // grid rows are indexed relative to it; last is the group's final row and is passed to
            // every RowMergePlan.
            int start = position.RowIndex;
            int last = position.RowIndex;
            // Each placement carries a cell, the Position2 it is arranged from and an
            // OverlapPosition; the placements only go as far as expectedEnd.
            IEnumerable<TableContentPosition.CellPlacement> placements = position.BuildRowPlacements(expectedEnd);
            last += position.rowStep - 1;
            int columns = position.Table.Columns;

            // The grid has one row per row of the group. A cell spanning rows is stored at its
            // first row and again at its last row, and the height pass picks it up at the last
            // one.
            DynamicArray2D<GridCell<CellPlacement2>> grid = new DynamicArray2D<GridCell<CellPlacement2>>(position.rowStep, columns, false);
            // Table.Rows, Stops and the border arrays count header rows first, so cell rows are
            // shifted by headerRows there but not when indexing grid or FormatState.
            int headerRows = position.Table.HeaderRows;
            foreach (TableContentPosition.CellPlacement placement in placements)
            {
                // Each cell gets its own clone, so narrowing its runs and replacing its Kind below
                // leave the caller's state as it was.
                LayoutState cellState = state.Clone(false);
                int row = placement.Cell.Row + headerRows;
                // Samples holds column edge positions, so a cell spanning n columns runs from
                // Samples[column] to Samples[column + n]; e.g. edges 0, 40, 100 give a two-column
                // cell at 0 with width 100.
                double left = position.Table.Geometry.Samples[placement.Cell.Column];
                double width = position.Table.Geometry.Samples[placement.Cell.Column + placement.Cell.ColumnSpan] - left;
                double leftInset = 0.0;
                double rightInset = 0.0;
                // A divider row insets the cell by half the divider on each side, plus the cell's
                // own left and right border sides.
                if (position.Table.Rows[row].IsDividerRow)
                {
                    double divider = position.Table.Rows[row].DividerWidth;
                    left += divider / 2.0;
                    width -= divider;
                    // The first column has no neighbour sharing its left half, so it also takes
                    // the other half of the divider and the left frame border; e.g. a divider of 4
                    // moves left by 4 in all and cuts width by 6, before borders.
                    if (placement.Cell.Column == 0)
                    {
                        left += divider / 2.0;
                        width -= divider / 2.0;
                        Border frame = position.Table.FrameBorders[Edge.Left];
                        if (frame != null)
                        {
                            left += frame.Length;
                            width -= frame.Length;
                        }
                    }
                    // The left side is read from the first spanned column's border and the right
                    // side from the last spanned column's, so inner columns of a span add no
                    // inset.
                    if (position.Table.CellBorders[row, placement.Cell.Column] != null)
                    {
                        Border border = position.Table.CellBorders[row, placement.Cell.Column].Sides[Edge.Left];
                        left += border.Length;
                        width -= border.Length;
                    }
                    // The last spanned column is Column + ColumnSpan - 1; e.g. a cell at column 1
                    // spanning 2 takes its right border from column 2.
                    if (position.Table.CellBorders[row, (placement.Cell.Column + placement.Cell.ColumnSpan) - 1] != null)
                    {
                        Border border = position.Table.CellBorders[row, (placement.Cell.Column + placement.Cell.ColumnSpan) - 1].Sides[Edge.Right];
                        width -= border.Length;
                    }
                }
                else
                {
                    // Outside divider rows, vertical borders are shared by neighbouring cells, so
                    // the cell takes half of each. leftInset and rightInset record the same
                    // amounts for SetBounds.
                    Border leftBorder = position.Table.Geometry.Forward[row, placement.Cell.Column].First;
                    if (leftBorder != null)
                    {
                        // Column 0 takes the whole left border; e.g. a border of 2 moves an inner
                        // cell by 1 but a first-column cell by 2.
                        double share = (placement.Cell.Column == 0) ? leftBorder.Length : (leftBorder.Length / 2.0);
                        left += share;
                        width -= share;
                        leftInset += share;
                    }
                    // The right border sits at the edge after the last spanned column, which is
                    // the next cell's left edge, hence only half is taken.
                    Border rightBorder = position.Table.Geometry.Forward[row, placement.Cell.Column + placement.Cell.ColumnSpan].First;
                    if (rightBorder != null)
                    {
                        width -= rightBorder.Length / 2.0;
                        rightInset += rightBorder.Length / 2.0;
                    }
                }
                cellState.leftRun = cellState.leftRun.Clone();
                // Start is moved into the cell's coordinates by subtracting its left edge, and End
                // is set so that Start + End equals width; e.g. Start 10, left 4, width 50 give
                // Start 6 and End 44.
                cellState.leftRun[Span.Start] -= left;
                cellState.leftRun[Span.End] = width - cellState.leftRun[Span.Start];
                // rightRun and currentRun both start from the adjusted leftRun.
                cellState.rightRun = cellState.leftRun.Clone();
                cellState.currentRun = cellState.leftRun.Clone();
                // The cell's stage stack is unbounded unless the parent's stack is locked, in
                // which case it takes the parent's width.
                double available = double.PositiveInfinity;
                if (!state.Kind.Locked)
                {
                    available = state.Kind.Width;
                }
                cellState.Kind = new StageStack(available, false);
                Position cellPosition = placement.Position2;
                Position overlap = placement.OverlapPosition;
                double before;
                double after;
                // before and after are the gaps kept at the top and bottom of the cell. In fixed
                // width mode, before comes from the first row's stop, and after is nonzero only
                // when the cell's last spanned row is a divider row.
                if (position.Table.WidthMode == TableContent.LayoutMode.Fixed)
                {
                    before = position.Table.Geometry.Stops[row].First;
                    if (position.Table.Rows[row].IsDividerRow)
                    {
                        before += position.Table.Rows[row].DividerHeight / 2.0;
                    }
                    // The last spanned row is Row + RowSpan - 1, shifted by headerRows; e.g. a
                    // cell at row 2 spanning 3 rows with one header row ends at table row 5.
                    if (position.Table.Rows[placement.Cell.Row + placement.Cell.RowSpan - 1 + headerRows].IsDividerRow)
                    {
                        after = position.Table.Rows[placement.Cell.Row + headerRows + placement.Cell.RowSpan - 1].DividerHeight / 2.0 + position.Table.Geometry.Stops[placement.Cell.Row + headerRows + placement.Cell.RowSpan - 1].Second;
                    }
                    else
                    {
                        after = 0.0;
                    }
                }
                else if (position.Table.Rows[row].IsDividerRow)
                {
                    // In other modes a divider row splits its height evenly above and below the
                    // cell, and the cell border's top and bottom sides add to each. The border is
                    // looked up at the cell's first row and column only.
                    double divider = position.Table.Rows[row].DividerHeight;
                    before = divider / 2.0;
                    TableContent.CellBorder cellBorder = position.Table.CellBorders[row, placement.Cell.Column];
                    after = divider / 2.0;
                    if (cellBorder != null)
                    {
                        before += cellBorder.Sides[Edge.Top].Length;
                        after += cellBorder.Sides[Edge.Bottom].Length;
                    }
                }
                else
                {
                    // Horizontal borders are shared between rows, so each row takes half. The bottom
                    // gap comes from the edge below the cell's last spanned row; the edge after the
                    // last table row may have no entry, and then the bottom gap is zero.
                    Border topBorder = position.Table.Geometry.Backward[row, placement.Cell.Column].First;
                    before = topBorder.Length / 2.0;
                    if (position.Table.Geometry.Backward[row + placement.Cell.RowSpan, placement.Cell.Column] != null)
                    {
                        after = position.Table.Geometry.Backward[row + placement.Cell.RowSpan, placement.Cell.Column].First.Length / 2.0;
                    }
                    else
                    {
                        after = 0.0;
                    }
                }
                // The gaps are taken off currentRun only while the child layout is resolved and
                // its bounds set. They are added back before ArrangeBlock, which gets the run with
                // the gaps restored.
                cellState.currentRun[Span.BlockEnd] -= after;
                cellState.currentRun[Span.BlockStart] -= before;
                CellLayout cellLayout = cellPosition.Resolve(this, cellState);
                // The cell's own StageStack is stored under DataKey.Constraint; the extent
                // fallback below reads its root stage.
                cellLayout.SetData<StageStack>(DataKey.Constraint, cellState.Kind);
                cellLayout.SetBounds(leftInset, rightInset, before, after);
                cellState.currentRun[Span.BlockEnd] += after;
                cellState.currentRun[Span.BlockStart] += before;
                cellLayout.ArrangeBlock(cellState, cellPosition, overlap);
                // When the cell shares its parent's Span object and its block-end extent is still
                // NaN after arranging, that extent is set to the root stage content length minus
                // the block-start extent.
                if (object.ReferenceEquals(cellLayout.Span, cellLayout.Parent.Span) && double.IsNaN(cellLayout.Extents[cellLayout.Span.BlockEnd]))
                {
                    cellLayout.Extents[cellLayout.Span.BlockEnd] = cellState.Kind.RootStage.Content[false, false].GetLength() - cellLayout.Extents[cellLayout.Span.BlockStart];
                }
                double baseline = 0.0;
                // Only baseline-aligned cells record a baseline, namely the child's block-start
                // edge; a NaN edge falls back to 0.
                if (placement.Cell.VerticalAlignment == ContentEdge.Baseline)
                {
                    baseline = cellLayout.GetChildEdge(Span.BlockStart);
                    if (double.IsNaN(baseline))
                    {
                        baseline = 0.0;
                    }
                }
                // Grid rows are relative to start, while FormatState below is indexed by the
                // cell's own row number.
                grid[placement.Cell.Row - start, placement.Cell.Column] = new GridCell<CellPlacement2>(placement.Cell.Row, placement.Cell.Column, placement.Cell.RowSpan, placement.Cell.ColumnSpan, new CellPlacement2(cellState, cellLayout));
                if (placement.Cell.RowSpan > 1)
                {
                    // A spanning cell is also stored at its last row so the height pass finds it
                    // there; rows in between stay empty in grid.
                    grid[((placement.Cell.Row + placement.Cell.RowSpan) - 1) - start, placement.Cell.Column] = grid[placement.Cell.Row - start, placement.Cell.Column];
                }
                FormatState[placement.Cell.Row, placement.Cell.Column] = new GridCell<CellLayout>(placement.Cell.Row, placement.Cell.Column, placement.Cell.RowSpan, placement.Cell.ColumnSpan, cellLayout, baseline);
            }

            // Baseline pass. Among the cells that start on a row, each positive Weight becomes its
            // distance to the row's largest Weight; e.g. weights 8 and 12 become 4 and 0. Cells
            // with Weight 0 stay at 0, and cells reaching the row from an earlier row are ignored.
            for (int rowIndex = 0; rowIndex < grid.RowCount; rowIndex++)
            {
                double maxWeight = 0.0;
                for (int column = 0; column < grid.Columns; column++)
                {
                    GridCell<CellLayout> cell = FormatState[start + rowIndex, column];
                    if (cell != null && rowIndex + start == cell.Row)
                    {
                        maxWeight = Math.Max(maxWeight, cell.Weight);
                    }
                }
                for (int column = 0; column < grid.Columns; column++)
                {
                    GridCell<CellLayout> cell = FormatState[start + rowIndex, column];
                    if (cell != null && rowIndex + start == cell.Row && cell.Weight > 0.0)
                    {
                        cell.Weight = maxWeight - cell.Weight;
                    }
                }
            }

            // Height pass. A row's height is the largest need among cells ending on it, and a row
            // where no cell ends is appended with height 0. Rows are appended in order, so rows a
            // spanning cell covered above already have heights to subtract; e.g. a cell needing 50
            // over two rows, the first 20 high, asks 30 of the second.
            for (int rowIndex = 0; rowIndex < grid.RowCount; rowIndex++)
            {
                double rowHeight = 0.0;
                for (int column = 0; column < grid.Columns; column++)
                {
                    GridCell<CellPlacement2> placed = grid[rowIndex, column];
                    if (placed != null && placed.Row + placed.RowSpan - 1 == rowIndex + start)
                    {
                        GridCell<CellLayout> formatted = FormatState[placed.Row, placed.Column];
                        double weight = formatted.Weight;
                        // A cell's need is its measured Height plus its block-start base extent
                        // minus its empty extent, plus any positive Weight that drops it to the
                        // shared baseline.
                        double height = placed.Item.Height + formatted.Item.Extents.BaseValues.GetValue(Span.BlockStart) - formatted.Item.Extents.EmptyValues.GetValue(Span.BlockStart);
                        if (weight > 0.0)
                        {
                            height += weight;
                        }
                        if (placed.RowSpan != 1)
                        {
                            for (int spanned = 0; spanned < placed.RowSpan - 1; spanned++)
                            {
                                height -= FormatState.GetRowHeight(placed.Row + spanned);
                            }
                        }
                        rowHeight = Math.Max(height, rowHeight);
                    }
                }
                FormatState.AppendRow(rowHeight);
            }

            // Alignment pass, only for cells whose block-end axis is parallel to this layout's.
            // For alignments other than Top and Baseline, Weight grows by the free space over all
            // the rows the cell spans, and Center takes half; e.g. rows totalling 40, an extent of
            // 25 and Weight 0 give 15 for bottom and 7.5 for Center.
            for (int rowIndex = 0; rowIndex < grid.RowCount; rowIndex++)
            {
                for (int column = 0; column < grid.Columns; column++)
                {
                    GridCell<CellLayout> cell = FormatState[rowIndex + start, column];
                    if (cell != null && Axes.AreParallel(Span.BlockEnd, cell.Item.Span.BlockEnd))
                    {
                        // The alignment is read from the table cell at this row and column, not
                        // from the GridCell.
                        ContentEdge alignment = position.Table[rowIndex + start, column].VerticalAlignment;
                        if (alignment != ContentEdge.Top && alignment != ContentEdge.Baseline)
                        {
                            double space = 0.0;
                            for (int spanned = cell.Row; spanned < cell.Row + cell.RowSpan; spanned++)
                            {
                                space += FormatState.GetRowHeight(spanned);
                            }
                            double shift = space - cell.Item.Extents.BaseValues.GetValue(Span.BlockStart);
                            if (cell.Weight > 0.0)
                            {
                                shift -= cell.Weight;
                            }
                            if (alignment == ContentEdge.Center)
                            {
                                shift /= 2.0;
                            }
                            cell.Weight += shift;
                        }
                    }
                }
            }

            // Balancing pass. Each column keeps a PendingCell that follows one cell's Measure
            // across rows. offset is the current row's top within the group and emitted is how far
            // the parent stage content has been moved, so each MoveEnd moves by the difference.
            if (Definition.BalanceRows)
            {
                PendingCell[] pending = new PendingCell[grid.Columns];
                for (int i = 0; i < pending.Length; i++)
                {
                    pending[i] = new PendingCell();
                }
                double offset = 0.0;
                double emitted = 0.0;
                for (int rowIndex = 0; rowIndex < grid.RowCount; rowIndex++)
                {
                    // limit collects the largest first-segment end among cells that start at the
                    // row top, and lowest the smallest end among cells pushed down by Weight.
                    double limit = double.NegativeInfinity;
                    double lowest = double.PositiveInfinity;
                    bool fixedRow = false;
                    for (int column = 0; column < pending.Length; column++)
                    {
                        GridCell<CellLayout> cell = FormatState[rowIndex + start, column];
                        // A row is fixed when any of its cells has a different block-end axis or
                        // an explicit block-end axis value; such cells are not split at measure
                        // points.
                        if (cell != null && (Span.BlockEnd != cell.Item.Span.BlockEnd || !double.IsNaN(cell.Item.AxisValues[Span.BlockEnd].Value)))
                        {
                            fixedRow = true;
                            break;
                        }
                    }
                    if (fixedRow)
                    {
                        // For a fixed row, the loop keeps pulling in the following rows while a
                        // fixed cell still spans past the current one, advancing rowIndex and
                        // offset itself. limit ends as the last row's height, so the merge code
                        // below then runs with that row.
                        bool continued = true;
                        while (continued)
                        {
                            continued = false;
                            limit = FormatState.GetRowHeight(rowIndex + start);
                            for (int column = 0; column < pending.Length; column++)
                            {
                                GridCell<CellLayout> cell = FormatState[rowIndex + start, column];
                                if (cell == null)
                                {
                                    if (pending[column].Measure == null)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    // A cell starting on this row replaces the column's pending
                                    // state and begins after its first measure segment, with Top
                                    // set to its Weight.
                                    pending[column].Cell = cell;
                                    pending[column].Measure = grid[rowIndex, column].Item.Measure;
                                    pending[column].ColumnIndex = 1;
                                    pending[column].Top = cell.Weight;
                                    pending[column].Bottom = pending[column].Top + pending[column].Measure.MeasureBetween(0, 1);
                                    pending[column].Baseline = offset;
                                }
                                if (Span.BlockEnd != pending[column].Cell.Item.Span.BlockEnd || !double.IsNaN(pending[column].Cell.Item.AxisValues[Span.BlockEnd].Value))
                                {
                                    // A fixed cell that continues past this row forces another
                                    // pass; one that ends here frees its column.
                                    if (pending[column].Cell.Row + pending[column].Cell.RowSpan - 1 != rowIndex + start)
                                    {
                                        continued = true;
                                    }
                                    else
                                    {
                                        pending[column].Style = null;
                                        pending[column].Measure = null;
                                        pending[column].ColumnIndex = -2;
                                    }
                                }
                                else
                                {
                                    // shift turns the measure, which counts from the row where its
                                    // cell began, into the current row's coordinates. Points
                                    // advance until the bottom passes the row height, allowing
                                    // 0.01 of slack.
                                    double shift = offset - pending[column].Baseline;
                                    while (pending[column].Bottom < limit + 0.01 && pending[column].ColumnIndex < pending[column].Measure.Points.Count - 1)
                                    {
                                        pending[column].ColumnIndex++;
                                        pending[column].Bottom = pending[column].Top + pending[column].Measure.MeasureBetween(0, pending[column].ColumnIndex) - shift;
                                    }
                                    // A measure at its last point on its cell's final row is
                                    // cleared; otherwise Bottom is rebased to the next row by
                                    // subtracting this row's height.
                                    if (pending[column].ColumnIndex == pending[column].Measure.Points.Count - 1 && pending[column].Cell.Row + pending[column].Cell.RowSpan - 1 == start + rowIndex)
                                    {
                                        pending[column].Measure = null;
                                        pending[column].Style = null;
                                        pending[column].ColumnIndex = -2;
                                    }
                                    else
                                    {
                                        pending[column].Bottom -= FormatState.GetRowHeight(rowIndex + start);
                                    }
                                }
                            }
                            if (continued)
                            {
                                // rowIndex is advanced inside the outer for loop, so the next row
                                // is handled as part of the same fixed block.
                                rowIndex++;
                                offset += limit;
                            }
                        }
                    }
                    else
                    {
                        for (int column = 0; column < pending.Length; column++)
                        {
                            GridCell<CellLayout> cell = FormatState[rowIndex + start, column];
                            if (cell == null)
                            {
                                if (pending[column].Measure != null)
                                {
                                    double shift = offset - pending[column].Baseline;
                                    if (pending[column].Top > shift)
                                    {
                                        lowest = Math.Min(lowest, pending[column].Bottom - shift);
                                    }
                                    else
                                    {
                                        limit = Math.Max(limit, pending[column].Bottom);
                                    }
                                }
                            }
                            else
                            {
                                pending[column].Measure = grid[rowIndex, column].Item.Measure;
                                pending[column].Cell = cell;
                                pending[column].Baseline = offset;
                                // A measure with exactly two points and a zero-length first
                                // segment gives nothing to break at, so the column is freed at
                                // once.
                                if (pending[column].Measure.MeasureBetween(0, 1) == 0.0 && pending[column].Measure.Points.Count == 2)
                                {
                                    pending[column].Measure = null;
                                    pending[column].Style = null;
                                    pending[column].ColumnIndex = -2;
                                }
                                else
                                {
                                    pending[column].Top = cell.Weight;
                                    // A cell pushed down by a positive Weight starts at point 0
                                    // and only lowers lowest; a cell at the row top starts at
                                    // point 1 and raises limit.
                                    if (pending[column].Top > 0.0)
                                    {
                                        pending[column].ColumnIndex = 0;
                                        pending[column].Style = pending[column].Measure.Points[0];
                                        pending[column].Bottom = pending[column].Top + pending[column].Measure.MeasureBetween(0, 1);
                                        lowest = Math.Min(lowest, pending[column].Bottom);
                                    }
                                    else
                                    {
                                        pending[column].Bottom = pending[column].Measure.MeasureBetween(0, 1);
                                        limit = Math.Max(limit, pending[column].Bottom);
                                        pending[column].Style = pending[column].Measure.Points[1];
                                        pending[column].ColumnIndex = 1;
                                    }
                                }
                            }
                        }
                    }
                    // If no cell starts at the row top, limit is still negative infinity and takes
                    // lowest. With no pending measure at all, both are infinite and the next
                    // branch treats the row as having no break inside it.
                    if (double.IsInfinity(limit))
                    {
                        limit = lowest;
                    }
                    // When the first shared break lies beyond the row height (1E-05 tolerance), no
                    // plan is emitted. Measures are advanced past the row, finished ones are
                    // cleared and the rest rebased. offset moves on but emitted does not, so the
                    // next MoveEnd covers this row too.
                    if (limit > FormatState.GetRowHeight(rowIndex + start) + 1E-05)
                    {
                        double rowHeight = FormatState.GetRowHeight(rowIndex + start);
                        for (int column = 0; column < pending.Length; column++)
                        {
                            if (pending[column].Measure != null)
                            {
                                double shift = offset - pending[column].Baseline;
                                while (pending[column].Bottom < rowHeight && pending[column].ColumnIndex < pending[column].Measure.Points.Count - 1)
                                {
                                    pending[column].ColumnIndex++;
                                    pending[column].Bottom = pending[column].Top + pending[column].Measure.MeasureBetween(0, pending[column].ColumnIndex) - shift;
                                }
                                if (pending[column].ColumnIndex == pending[column].Measure.Points.Count - 1 && pending[column].Cell.Row + pending[column].Cell.RowSpan - 1 == start + rowIndex)
                                {
                                    pending[column].Measure = null;
                                    pending[column].Style = null;
                                    pending[column].ColumnIndex = -2;
                                }
                                else
                                {
                                    pending[column].Bottom -= rowHeight;
                                }
                            }
                        }
                        offset += FormatState.GetRowHeight(rowIndex + start);
                    }
                    else
                    {
                        // Each pending column moves to its last point whose bottom is not beyond
                        // limit, but never back before point 1. A column still at point 0 whose
                        // first segment ends beyond limit is left as it is.
                        for (int column = 0; column < pending.Length; column++)
                        {
                            if (pending[column].Measure != null)
                            {
                                double shift = offset - pending[column].Baseline;
                                if (pending[column].ColumnIndex == 0)
                                {
                                    if (!(pending[column].Bottom <= limit))
                                    {
                                        continue;
                                    }
                                    pending[column].Style = pending[column].Measure.Points[1];
                                    pending[column].ColumnIndex = 1;
                                }
                                if (pending[column].ColumnIndex == pending[column].Measure.Points.Count - 1)
                                {
                                    continue;
                                }
                                while (pending[column].Bottom <= limit && pending[column].ColumnIndex < pending[column].Measure.Points.Count - 1)
                                {
                                    pending[column].ColumnIndex++;
                                    pending[column].Bottom = pending[column].Top + pending[column].Measure.MeasureBetween(0, pending[column].ColumnIndex) - shift;
                                }
                                if (pending[column].Bottom > limit && pending[column].ColumnIndex > 1)
                                {
                                    pending[column].ColumnIndex--;
                                    pending[column].Bottom = pending[column].Top + pending[column].Measure.MeasureBetween(0, pending[column].ColumnIndex) - shift;
                                    pending[column].Style = pending[column].Measure.Points[pending[column].ColumnIndex];
                                }
                            }
                        }
                        // Break loop: reached is the current break height. Each pass moves every
                        // column just past reached and takes the smallest next bottom as the new
                        // limit, ending once reached meets the row height. A plan is emitted at
                        // reached only when some column still has a later point; e.g.
                        // first-segment ends of 10 and 15 start reached at 15.
                        while (true)
                        {
                            double reached = limit;
                            if (reached >= FormatState.GetRowHeight(rowIndex + start))
                            {
                                break;
                            }
                            limit = double.PositiveInfinity;
                            for (int column = 0; column < pending.Length; column++)
                            {
                                if (pending[column].Measure != null)
                                {
                                    double shift = offset - pending[column].Baseline;
                                    // Columns whose content starts below the limit found so far in
                                    // this pass are skipped.
                                    if (pending[column].Top - shift > limit)
                                    {
                                        continue;
                                    }
                                    double bottom;
                                    while ((bottom = pending[column].Bottom) < reached + 0.01 && pending[column].ColumnIndex < pending[column].Measure.Points.Count - 1)
                                    {
                                        pending[column].ColumnIndex++;
                                        pending[column].Bottom = pending[column].Top + pending[column].Measure.MeasureBetween(0, pending[column].ColumnIndex) - shift;
                                    }
                                    // Columns at their first or final point add no limit; the
                                    // others record the point before their current one as the
                                    // style for this break.
                                    if (pending[column].ColumnIndex != pending[column].Measure.Points.Count - 1 && pending[column].ColumnIndex != 0)
                                    {
                                        pending[column].Style = pending[column].Measure.Points[pending[column].ColumnIndex - 1];
                                        limit = Math.Min(limit, bottom);
                                    }
                                }
                            }
                            if (!double.IsInfinity(limit))
                            {
                                // target is the break's height within the group. MoveEnd advances
                                // the parent stage by what has not been emitted yet, between Begin
                                // and End with the plan on the block-end side.
                                double target = offset + reached;
                                RowMergePlan plan = new RowMergePlan(rowIndex + start, pending.Length, reached, last, false);
                                for (int column = 0; column < pending.Length; column++)
                                {
                                    if (pending[column].Measure != null)
                                    {
                                        plan.Cells[column] = pending[column].Style;
                                        plan.Measures[column] = pending[column].Measure;
                                        plan.Levels[column] = pending[column].Cell.Row;
                                    }
                                }
                                state.Kind.Begin(plan, Span.BlockEnd);
                                state.Kind.TopStage.Content.MoveEnd(target - emitted, false);
                                state.Kind.End(plan);
                                emitted = target;
                            }
                        }
                        // Cells ending on this row free their columns first, so the closing plan
                        // lists only cells that go on into the next row.
                        for (int column = 0; column < pending.Length; column++)
                        {
                            if (pending[column].Measure != null && pending[column].Cell.Row + pending[column].Cell.RowSpan - 1 == start + rowIndex)
                            {
                                pending[column].Style = null;
                                pending[column].Measure = null;
                                pending[column].ColumnIndex = -2;
                            }
                        }
                        offset += FormatState.GetRowHeight(rowIndex + start);
                        // The closing plan marks the row boundary: it carries -1 as its height and
                        // true as its flag. Pending bottoms are rebased to the next row, and
                        // MoveEnd brings emitted up to offset.
                        RowMergePlan closing = new RowMergePlan(rowIndex + start, pending.Length, -1.0, last, true);
                        for (int column = 0; column < pending.Length; column++)
                        {
                            if (pending[column].Measure != null)
                            {
                                pending[column].Bottom -= FormatState.GetRowHeight(rowIndex + start);
                                closing.Measures[column] = pending[column].Measure;
                                closing.Cells[column] = pending[column].Style;
                                closing.Levels[column] = pending[column].Cell.Row;
                            }
                        }
                        state.Kind.Begin(closing, Span.BlockEnd);
                        state.Kind.TopStage.Content.MoveEnd(offset - emitted, false);
                        state.Kind.End(closing);
                        emitted = offset;
                    }
                }
            }
            // Only state.Kind.Stop decides the result; the cells' own stage stacks are not
            // consulted.
            if (state.Kind.Stop)
            {
                return LayoutResult.Stopped | LayoutResult.Handled;
            }
            return LayoutResult.Done | LayoutResult.Handled;
        }
    }
}
