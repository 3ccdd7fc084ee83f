/*
 * Resolves table border conflicts into edge grids, splits spanned rows when a merge plan is
 * applied, cuts floating boxes out of a line, and sums or scales filled tabs in a track tree.
 * BuildGrid reads the TableContent under Content2.Children2 and fills Backward with the horizontal
 * edges and Forward with the vertical edges, then derives Low, High and one CellExtent per row in
 * Stops. Outer edges go through PickEdge and interior edges through ResolveHorizontalEdge and
 * ResolveVerticalEdge, all sharing one six-slot candidate array whose slot positions carry
 * precedence. The outer top and bottom passes, and the header and footer blocks after them, must
 * run before the interior horizontal pass, because the per-column defaults they leave are passed
 * to every interior horizontal edge.
 */
using System;
using System.Collections.Generic;
using Dalronia.Formatting.Contents;
using Dalronia.Core.Codes;
using Math = System.Math;

namespace Dalronia.Formatting.Layout
{
	using Edge = Dalronia.Side;
	using Coordinate = Dalronia.Formatting.LengthConstraint;
	using RangeUtil = Dalronia.TextData;
	using LayoutContent = Dalronia.Formatting.EdgeValues;
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
	using Children = Dalronia.CodeMarkers.UntrackedAttribute;
	using CellProperty = Dalronia.Formatting.Layout.DataKey;
    public partial class CellLayout : Track.ITrackOwner
    {
        /// <summary>
        /// Calculated edge sizes like the dimensions of the main cells of the tables.<br></br>
        /// </summary>
        private void BuildGrid()
        {
            // BuildGrid only works on a table. Everything below is indexed by TableLayoutContentData.SelectedIndex
            // as the row count and table.Columns as the column count.
            var table = Content2.Children2 as TableContent;
            if (table == null)
            {
                throw new InvalidOperationException("No table content in current content element.");
            }
            var columnsCount = table.Columns;
            // Forward has one more column than there are cells, so index 0 is the left frame and
            // index Columns the right frame. Backward has one more row, so index 0 is the top
            // frame and index SelectedIndex the bottom frame. For 3 rows and 4 columns that is 3
            // by 5 for Forward and 4 by 4 for Backward.
            table.TableLayoutContentData.Forward = new CellBorder[table.TableLayoutContentData.SelectedIndex, columnsCount + 1];
            table.TableLayoutContentData.Backward = new CellBorder[table.TableLayoutContentData.SelectedIndex + 1, columnsCount];

            // Candidate slots keep a fixed order of precedence. 0 is the table frame, 1 and 2 are
            // column-level sources (ColumnGroups, ColumnSlots), 3 and 4 are row-level sources (RowBands, Rows),
            // and 5 is the cell itself. PickEdge and the Resolve methods rely on these positions.
            var candidates = new Border[6];

            // For each column, these hold the defaults that ResolveHorizontalEdge weighs against
            // the upper and lower parts of every interior horizontal edge in that column.
            var topEdges = new Border[columnsCount];
            var bottomEdges = new Border[columnsCount];

            // Slot 0 keeps the frame's top border for the whole loop. Slots 3 and 4 are refilled
            // from row 0 in each column, and slots 1, 2 and 5 only after the span check.
            candidates[0] = table.TableBorders[Edge.Top];
            for (int column = 0; column < columnsCount; column++)
            {
                // In an SeparateBorders row, the table frame alone makes all three parts of the edge. It
                // seeds the default only when HeaderRows is zero, because otherwise the block after the
                // candidate reset overwrites topEdges.
                if (table.Rows[0].SeparateBorders)
                {
                    table.TableLayoutContentData.Backward[0, column] = new CellBorder(candidates[0], candidates[0], candidates[0], Edge.Top);
                    if (table.HeaderRows == 0)
                    {
                        topEdges[column] = candidates[0];
                    }

                    continue;
                }

                candidates[3] = table.RowBands[0] != null ? table.RowBands[0].Style[Edge.Top] : null;
                candidates[4] = table.Rows[0] != null ? table.Rows[0].Style[Edge.Top] : null;

                int rowIndex;
                var cell = table.GetCell(0, column, out rowIndex);
                // In Fixed width mode, a column covered by a cell that starts in another column
                // reuses that column's edge and default instead of resolving its own, so a spanned
                // cell gets one edge along its whole width. The copy reads Backward[0,
                // cell.Column] as it stands now, which is already resolved when cell.Column is
                // lower than column.
                if (cell != null && table.WidthMode == TableContent.LayoutMode.Fixed && column != cell.Column)
                {
                    table.TableLayoutContentData.Backward[0, column] = table.TableLayoutContentData.Backward[0, cell.Column];
                    topEdges[column] = topEdges[cell.Column];
                    continue;
                }
                candidates[1] = table.ColumnGroups[column] != null ? table.ColumnGroups[column].Style[Edge.Top] : null;
                candidates[2] = table.ColumnSlots[column] != null ? table.ColumnSlots[column].Style[Edge.Top] : null;
                candidates[5] = table.CellBorders[0, column] != null ? table.CellBorders[0, column].Style[Edge.Top] : null;
                // topEdges keeps Second, the winner that PickEdge chose before the cell's own
                // border was weighed, as the default for interior edges below.
                table.TableLayoutContentData.Backward[0, column] = PickEdge(candidates, Edge.Top);
                topEdges[column] = table.TableLayoutContentData.Backward[0, column].Second;
            }

            // The bottom pass mirrors the top pass on the last row, SelectedIndex - 1, and writes
            // Backward row SelectedIndex, the bottom frame line.
            candidates[0] = table.TableBorders[Edge.Bottom];
            for (int column = 0; column < columnsCount; column++)
            {
                if (table.Rows[table.TableLayoutContentData.SelectedIndex - 1].SeparateBorders)
                {
                    table.TableLayoutContentData.Backward[table.TableLayoutContentData.SelectedIndex, column] = new CellBorder(candidates[0], candidates[0], candidates[0],
                                                                             Edge.Bottom);
                    if (table.FooterRows == 0)
                    {
                        bottomEdges[column] = candidates[0];
                    }

                    continue;
                }

                candidates[3] = table.RowBands[table.TableLayoutContentData.SelectedIndex - 1] != null
                               ? table.RowBands[table.TableLayoutContentData.SelectedIndex - 1].Style[Edge.Bottom]
                               : null;
                candidates[4] = table.Rows[table.TableLayoutContentData.SelectedIndex - 1] != null
                               ? table.Rows[table.TableLayoutContentData.SelectedIndex - 1].Style[Edge.Bottom]
                               : null;

                int rowIndex;
                var cell = table.GetCell(0, column, out rowIndex);
                if (cell != null && table.WidthMode == TableContent.LayoutMode.Fixed && column != cell.Column)
                {
                    table.TableLayoutContentData.Backward[table.TableLayoutContentData.SelectedIndex, column] = table.TableLayoutContentData.Backward[table.TableLayoutContentData.SelectedIndex, cell.Column];
                    bottomEdges[column] = bottomEdges[cell.Column];
                    continue;
                }
                candidates[1] = table.ColumnGroups[column] != null ? table.ColumnGroups[column].Style[Edge.Bottom] : null;
                candidates[2] = table.ColumnSlots[column] != null ? table.ColumnSlots[column].Style[Edge.Bottom] : null;
                candidates[5] = table.CellBorders[table.TableLayoutContentData.SelectedIndex - 1, column] != null
                               ? table.CellBorders[table.TableLayoutContentData.SelectedIndex - 1, column].Style[Edge.Bottom]
                               : null;
                table.TableLayoutContentData.Backward[table.TableLayoutContentData.SelectedIndex, column] = PickEdge(candidates, Edge.Bottom);
                // For Edge.Bottom, PickEdge records its pre-cell winner in Third, so that is the
                // part kept as the column's bottom default.
                bottomEdges[column] = table.TableLayoutContentData.Backward[table.TableLayoutContentData.SelectedIndex, column].Third;
            }

            // Slots 0 to 2 stay fixed for the whole left pass because they depend only on the
            // first column; slots 3 to 5 change per row.
            candidates[0] = table.TableBorders != null ? table.TableBorders[Edge.Left] : null;
            candidates[1] = table.ColumnGroups[0] != null ? table.ColumnGroups[0].Style[Edge.Left] : null;
            candidates[2] = table.ColumnSlots[0] != null ? table.ColumnSlots[0].Style[Edge.Left] : null;
            for (int row = 0; row < table.TableLayoutContentData.SelectedIndex; row++)
            {
                if (table.Rows[row].SeparateBorders)
                {
                    // An SeparateBorders row gets only the frame on its left edge, with no side parts.
                    table.TableLayoutContentData.Forward[row, 0] = new CellBorder(candidates[0], null, null, Edge.Left);
                    continue;
                }

                candidates[3] = table.RowBands[row] != null ? table.RowBands[row].Style[Edge.Left] : null;
                candidates[4] = table.Rows[row] != null ? table.Rows[row].Style[Edge.Left] : null;

                int columnIndex;
                var cell = table.GetCell(row, 0, out columnIndex);
                // A cell merged in the HeightMode direction copies the edge of its starting row,
                // cell.Row + columnIndex. That row has a smaller index, so it is already filled.
                if (cell != null && table.HeightMode == TableContent.LayoutMode.Fixed && row != (cell.Row + columnIndex))
                {
                    table.TableLayoutContentData.Forward[row, 0] = table.TableLayoutContentData.Forward[(cell.Row + columnIndex), 0];
                    continue;
                }
                // Slot 5 is read only for rows that were not copied from a spanning cell's
                // starting row.
                candidates[5] = table.CellBorders[row, 0] != null ? table.CellBorders[row, 0].Style[Edge.Left] : null;
                table.TableLayoutContentData.Forward[row, 0] = PickEdge(candidates, Edge.Left);
            }

            // Low is compared against its value on entry, so this loop can only raise it. For left
            // edges with First lengths 1, 3 and 2 and a Low of 0 on entry, Low becomes 3. Rows
            // whose edge has no First are passed over.
            for (int row = 0; row < table.TableLayoutContentData.SelectedIndex; row++)
            {
                if (table.TableLayoutContentData.Forward[row, 0] != null && table.TableLayoutContentData.Forward[row, 0].First != null &&
                    table.TableLayoutContentData.Forward[row, 0].First.Length > table.TableLayoutContentData.Low)
                {
                    table.TableLayoutContentData.Low = table.TableLayoutContentData.Forward[row, 0].First.Length;
                }
            }

            // The right pass mirrors the left pass on the last column and writes Forward column
            // Columns, the right frame line.
            candidates[0] = table.TableBorders != null ? table.TableBorders[Edge.Right] : null;
            candidates[1] = table.ColumnGroups[columnsCount - 1] != null ? table.ColumnGroups[columnsCount - 1].Style[Edge.Right] : null;
            candidates[2] = table.ColumnSlots[columnsCount - 1] != null ? table.ColumnSlots[columnsCount - 1].Style[Edge.Right] : null;
            for (int row = 0; row < table.TableLayoutContentData.SelectedIndex; row++)
            {
                if (table.Rows[row].SeparateBorders)
                {
                    table.TableLayoutContentData.Forward[row, columnsCount] = new CellBorder(candidates[0], null, null, Edge.Right);
                    continue;
                }

                candidates[3] = table.RowBands[row] != null ? table.RowBands[row].Style[Edge.Right] : null;
                candidates[4] = table.Rows[row] != null ? table.Rows[row].Style[Edge.Right] : null;

                int columnIndex;
                var cell = table.GetCell(row, (columnsCount - 1), out columnIndex);
                if (cell != null && table.HeightMode == TableContent.LayoutMode.Fixed && row != (cell.Row + columnIndex))
                {
                    table.TableLayoutContentData.Forward[row, columnsCount] = table.TableLayoutContentData.Forward[(cell.Row + columnIndex), columnsCount];
                    continue;
                }
                candidates[5] = table.CellBorders[row, columnsCount - 1] != null
                               ? table.CellBorders[row, columnsCount - 1].Style[Edge.Right]
                               : null;
                table.TableLayoutContentData.Forward[row, columnsCount] = PickEdge(candidates, Edge.Right);
            }

            // High takes the widest First among the right edges in the same way that Low takes it
            // from the left edges, and it also only grows here.
            for (int row = 0; row < table.TableLayoutContentData.SelectedIndex; row++)
            {
                if (table.TableLayoutContentData.Forward[row, columnsCount] != null && table.TableLayoutContentData.Forward[row, columnsCount].First != null &&
                    table.TableLayoutContentData.Forward[row, columnsCount].First.Length > table.TableLayoutContentData.High)
                {
                    table.TableLayoutContentData.High = table.TableLayoutContentData.Forward[row, columnsCount].First.Length;
                }
            }


            // All six slots are cleared before the header, footer and interior passes refill them
            // with sources of their own.
            for (int index = 0; index < candidates.Length; index++)
            {
                candidates[index] = null;
            }

            // When HeaderRows is positive, the top defaults are rebuilt from the bottom borders of row
            // HeaderRows - 1 instead of the frame. The strongest of the three wins, and an earlier slot
            // keeps its place on a tie.
            if (table.HeaderRows > 0)
            {
                var prevRow = table.HeaderRows - 1;
                candidates[0] = table.RowBands[prevRow] != null ? table.RowBands[prevRow].Style[Edge.Bottom] : null;
                candidates[1] = table.Rows[prevRow] != null ? table.Rows[prevRow].Style[Edge.Bottom] : null;

                for (int column = 0; column < columnsCount; column++)
                {
                    candidates[2] = table.CellBorders[prevRow, column] != null
                                   ? table.CellBorders[prevRow, column].Style[Edge.Bottom]
                                   : null;

                    // If slots 0 to 2 are all null, prev stays null and topEdges[column] becomes
                    // null, replacing any frame value the top pass left there.
                    Border prev = null;
                    int i = 0;
                    for (; i < 3; i++)
                    {
                        if (candidates[i] != null)
                        {
                            prev = candidates[i];
                            break;
                        }
                    }

                    if (prev != null)
                    {
                        i++;
                        for (; i < 3; i++)
                        {
                            if (prev.CompareTo(candidates[i], 1) < 0)
                            {
                                prev = candidates[i];
                            }
                        }
                    }

                    topEdges[column] = prev;
                }
            }

            // Mirror case for the bottom defaults. It reads the top borders of row SelectedIndex -
            // FooterRows. For example, with 10 rows and FooterRows = 2, that is row 8.
            if (table.FooterRows > 0)
            {
                // The row read here is the first footer row, so its top borders become the bottom
                // defaults for every interior edge.
                var prevRow = table.TableLayoutContentData.SelectedIndex - table.FooterRows;
                candidates[0] = table.RowBands[prevRow] != null ? table.RowBands[prevRow].Style[Edge.Top] : null;
                candidates[1] = table.Rows[prevRow] != null ? table.Rows[prevRow].Style[Edge.Top] : null;

                for (int column = 0; column < columnsCount; column++)
                {
                    candidates[2] = table.CellBorders[prevRow, column] != null
                                   ? table.CellBorders[prevRow, column].Style[Edge.Top]
                                   : null;

                    Border prev = null;
                    int i = 0;
                    for (; i < 3; i++)
                    {
                        if (candidates[i] != null)
                        {
                            prev = candidates[i];
                            break;
                        }
                    }

                    // As in the header block, a column with none of the three borders gets a null
                    // bottom default.
                    if (prev != null)
                    {
                        i++;
                        for (; i < 3; i++)
                        {
                            if (prev.CompareTo(candidates[i], 1) < 0)
                            {
                                prev = candidates[i];
                            }
                        }
                    }

                    bottomEdges[column] = prev;
                }
            }

            // Each step handles the boundary between row and row + 1 and writes Backward[row + 1,
            // column]. Slots 0 to 2 carry the upper row's sources and slots 3 to 5 the lower
            // row's, which is the split ResolveHorizontalEdge depends on.
            for (int row = 0; row < (table.TableLayoutContentData.SelectedIndex - 1); row++)
            {
                bool containsHandled = false;

                // A SeparateBorders row contributes no row-level borders to the boundary. If the
                // other row is not SeparateBorders, the cell borders on both sides still enter
                // through slots 2 and 5.
                if (!table.Rows[row].SeparateBorders)
                {
                    containsHandled = true;
                    // A row-span source adds its bottom border only on its last row (Start + Count
                    // - 1). For example, Start = 3 and Count = 2 contribute at row 4 only.
                    if (table.RowBands[row] != null && (table.RowBands[row].Start + table.RowBands[row].Count - 1) == row)
                    {
                        candidates[0] = table.RowBands[row].Style[Edge.Bottom];
                    }
                    else
                    {
                        candidates[0] = null;
                    }

                    if (table.Rows[row] != null)
                    {
                        candidates[1] = table.Rows[row].Style[Edge.Bottom];
                    }
                    else
                    {
                        candidates[1] = null;
                    }
                }
                else
                {
                    candidates[0] = null;
                    candidates[1] = null;
                }

                if (!table.Rows[row + 1].SeparateBorders)
                {
                    containsHandled = true;
                    // A row band adds its top border only on its first row, the row equal to its
                    // Start.
                    if (table.RowBands[row + 1] != null && table.RowBands[row + 1].Start == (row + 1))
                    {
                        candidates[3] = table.RowBands[row + 1].Style[Edge.Top];
                    }
                    else
                    {
                        candidates[3] = null;
                    }

                    if (table.Rows[row + 1] != null)
                    {
                        candidates[4] = table.Rows[row + 1].Style[Edge.Top];
                    }
                    else
                    {
                        candidates[4] = null;
                    }
                }
                else
                {
                    candidates[3] = null;
                    candidates[4] = null;
                }

                // When both neighbouring rows are SeparateBorders, nothing on this boundary is written, so
                // those Backward entries keep their earlier value.
                if (!containsHandled)
                {
                    continue;
                }

                // Slots 0, 1, 3 and 4 are set once per boundary. Slots 2 and 5 take the bottom of
                // the cell above and the top of the cell below in each column.
                for (int column = 0; column < columnsCount; column++)
                {
                    int rowIndex;
                    var cell = table.GetCell(row, column, out rowIndex);
                    // If a cell spans past this boundary, no edge is drawn inside it. Its last row
                    // is Row + rowIndex + RowSpan - 1.
                    if (cell != null && (cell.Row + rowIndex + cell.RowSpan - 1) != row)
                    {
                        continue;
                    }

                    candidates[2] = table.CellBorders[row, column] != null ? table.CellBorders[row, column].Style[Edge.Bottom] : null;
                    candidates[5] = table.CellBorders[row + 1, column] != null ? table.CellBorders[row + 1, column].Style[Edge.Top] : null;
                    // topEdges[column] and bottomEdges[column] are the defaults that the upper and
                    // lower winners must beat to take Second and Third.
                    table.TableLayoutContentData.Backward[row + 1, column] = ResolveHorizontalEdge(candidates, topEdges[column], bottomEdges[column]);
                }
            }

            // Interior vertical edges use only column-level and cell sources. Slots 0 and 1 come
            // from the column on the left, slots 3 and 4 from the column on the right, and no
            // row-level borders are consulted.
            for (int column = 0; column < (columnsCount - 1); column++)
            {
                // A column-span source adds its right border only at its last column (Start +
                // Count - 1), and its left border only at its first column.
                if (table.ColumnGroups[column] != null && (table.ColumnGroups[column].Start + table.ColumnGroups[column].Count - 1) == column)
                {
                    candidates[0] = table.ColumnGroups[column].Style[Edge.Right];
                }
                else
                {
                    candidates[0] = null;
                }

                if (table.ColumnSlots[column] != null && (table.ColumnSlots[column].Start + table.ColumnSlots[column].Count - 1) == column)
                {
                    candidates[1] = table.ColumnSlots[column].Style[Edge.Right];
                }
                else
                {
                    candidates[1] = null;
                }

                if (table.ColumnGroups[column + 1] != null && table.ColumnGroups[column + 1].Start == (column + 1))
                {
                    candidates[3] = table.ColumnGroups[column + 1].Style[Edge.Left];
                }
                else
                {
                    candidates[3] = null;
                }

                if (table.ColumnSlots[column + 1] != null && table.ColumnSlots[column + 1].Start == (column + 1))
                {
                    candidates[4] = table.ColumnSlots[column + 1].Style[Edge.Left];
                }
                else
                {
                    candidates[4] = null;
                }

                for (int row = 0; row < table.TableLayoutContentData.SelectedIndex; row++)
                {
                    // Rows marked SeparateBorders get no interior vertical edges; their Forward
                    // entries between columns are not written here.
                    if (table.Rows[row].SeparateBorders)
                    {
                        continue;
                    }

                    int rowIndex;
                    var cell = table.GetCell(row, column, out rowIndex);
                    // The edge is skipped where a cell spans across this column boundary. Its last
                    // column is Column + ColSpan - 1.
                    if (cell != null && (cell.Column + cell.ColSpan - 1) != column)
                    {
                        continue;
                    }

                    candidates[2] = table.CellBorders[row, column] != null ? table.CellBorders[row, column].Style[Edge.Right] : null;
                    candidates[5] = table.CellBorders[row, column + 1] != null ? table.CellBorders[row, column + 1].Style[Edge.Left] : null;
                    // The boundary to the right of column is Forward index column + 1, because
                    // Forward index 0 is the left frame.
                    table.TableLayoutContentData.Forward[row, column + 1] = ResolveVerticalEdge(candidates);
                }
            }

            // Stops receives one CellExtent per row, built from four maxima: the top and bottom
            // sizes and two side sizes, in that argument order.
            table.TableLayoutContentData.Stops = new CellExtent[table.TableLayoutContentData.SelectedIndex];
            double tableTopSize = 0;
            double tableBottomSize = 0;
            // These frame sizes are only used for SeparateBorders rows in Fixed width mode. With
            // no TableBorders they stay 0.
            if (table.TableBorders != null)
            {
                tableTopSize = table.TableBorders[Edge.Top].Length;
                tableBottomSize = table.TableBorders[Edge.Bottom].Length;
            }

            for (int row = 0; row < table.TableLayoutContentData.SelectedIndex; row++)
            {
                double tableFrameTopSize = 0;
                double tableFrameBottomSize = 0;
                double tableFrameLeftSize = 0;
                double tableFrameRightSize = 0;
                // An SeparateBorders row in the n61EF.Horizontal direction takes its sizes from the table
                // frame. The left size reuses the top size and the right size reuses the bottom
                // size.
                if (table.Rows[row].SeparateBorders)
                {
                    if (table.WidthMode == TableContent.LayoutMode.Fixed)
                    {
                        tableFrameTopSize = tableTopSize;
                        tableFrameBottomSize = tableBottomSize;
                        tableFrameLeftSize = tableTopSize;
                        tableFrameRightSize = tableBottomSize;
                    }
                    else
                    {
                        // Otherwise, an SeparateBorders row takes the largest sizes over its cells. Top
                        // and Bottom may be null and are then ignored.
                        for (int column = 0; column < columnsCount; column++)
                        {
                            // Cells without a border entry add nothing to any of the four maxima.
                            if (table.CellBorders[row, column] == null)
                            {
                                continue;
                            }

                            var frameSize = table.CellBorders[row, column].Style;
                            tableFrameTopSize = Math.Max(tableFrameTopSize, frameSize[Edge.Top].Length);
                            tableFrameBottomSize = Math.Max(tableFrameBottomSize, frameSize[Edge.Bottom].Length);

                            // In this mode the side sizes come from the cell border's Top and
                            // Bottom members, and each is skipped when it is null.
                            var sideBorder = table.CellBorders[row, column].Top;
                            if (sideBorder != null)
                            {
                                tableFrameLeftSize = Math.Max(tableFrameLeftSize, sideBorder.Length);
                            }

                            sideBorder = table.CellBorders[row, column].Bottom;
                            if (sideBorder != null)
                            {
                                tableFrameRightSize = Math.Max(tableFrameRightSize, sideBorder.Length);
                            }
                        }
                    }
                }
                else
                {
                    // For other rows, the top size is the widest First among the upper edges in
                    // Backward[row, *] and the bottom size is the widest First among Backward[row
                    // + 1, *]. The side sizes come from Third of the upper edges and Second of the
                    // lower edges, and they are read only when First is set. Entries left null by
                    // span skips are passed over. For example, upper edges with First lengths 1
                    // and 2 give a top size of 2.
                    for (int column = 0; column < columnsCount; column++)
                    {
                        var cell = table.TableLayoutContentData.Backward[row, column];
                        if (cell != null)
                        {
                            var frameSize = cell.First;
                            if (frameSize != null)
                            {
                                tableFrameTopSize = Math.Max(tableFrameTopSize, frameSize.Length);
                                frameSize = cell.Third;
                                if (frameSize != null)
                                {
                                    tableFrameLeftSize = Math.Max(tableFrameLeftSize, frameSize.Length);
                                }
                            }
                        }

                        cell = table.TableLayoutContentData.Backward[(row + 1), column];
                        if (cell != null)
                        {
                            var frameSize = cell.First;
                            if (frameSize != null)
                            {
                                tableFrameBottomSize = Math.Max(tableFrameBottomSize, frameSize.Length);
                                frameSize = cell.Second;
                                if (frameSize != null)
                                {
                                    tableFrameRightSize = Math.Max(tableFrameRightSize, frameSize.Length);
                                }
                            }
                        }
                    }
                }

                table.TableLayoutContentData.Stops[row] = new CellExtent(tableFrameTopSize, tableFrameBottomSize, tableFrameLeftSize,
                                                   tableFrameRightSize);
            }
        }

        /// <summary>
        /// Resolves one outer edge from the candidate array. The earliest non-null of slots 0 to 4
        /// starts as the winner, and each later slot replaces it when CompareTo with -1 is
        /// negative. The cell in slot 5 is weighed only after that.
        /// </summary>
        private static CellBorder PickEdge(Border[] candidates, Edge side)
        {
            Border left = null;
            Border top = null;
            Border bottom = null;

            int index = 0;
            for (; index < 5; index++)
            {
                if (candidates[index] != null)
                {
                    left = candidates[index];
                    break;
                }
            }

            if (left == null)
            {
                // When slots 0 to 4 are all null, slot 5 is not read, and an empty border whose
                // side is cast from -1 is returned.
                return new CellBorder(null, null, null, (Edge) (-1));
            }

            index++;
            for (; index < 5; index++)
            {
                if (candidates[index] != null && left.CompareTo(candidates[index], -1) < 0)
                {
                    left = candidates[index];
                }
            }

            // Only the Top and Bottom sides record the pre-cell winner, in Second and Third. For
            // Left and Right both parts stay null.
            if (side == Edge.Top)
            {
                top = left;
            }
            else if (side == Edge.Bottom)
            {
                bottom = left;
            }

            // The cell border replaces the drawn border only when its CompareTo with 1 is
            // positive. It never changes the side part recorded above.
            if (candidates[5] != null && candidates[5].CompareTo(left, 1) > 0)
            {
                left = candidates[5];
            }

            return new CellBorder(left, top, bottom, side);
        }

        /// <summary>
        /// Resolves an interior horizontal edge from the upper-row slots 0 to 2 and the lower-row
        /// slots 3 to 5, then compares the two winners against each other and against the column
        /// defaults.
        /// </summary>
        private static CellBorder ResolveHorizontalEdge(Border[] candidates, Border topDefault, Border bottomDefault)
        {
            CellBorder result = new CellBorder();

            Border right = null;
            int rightIndex = 0;
            int index;
            // The scan starts at slot 2, the upper cell, and walks down. The first non-null slot
            // is the start pick, and a lower slot replaces it only when CompareTo with 1 is
            // negative. The index of the pick is kept for the final comparison.
            for (index = 2; index > -1; index--)
            {
                if (candidates[index] != null)
                {
                    right = candidates[index];
                    rightIndex = index;
                    break;
                }
            }

            if (right != null)
            {
                index--;
                for (; index > -1; index--)
                {
                    if (candidates[index] != null && right.CompareTo(candidates[index], 1) < 0)
                    {
                        right = candidates[index];
                        rightIndex = index;
                    }
                }
            }

            Border left = null;
            int leftIndex = 0;
            // The lower side is scanned the same way, from slot 5, the lower cell, down to slot 3.
            for (index = 5; index > 2; index--)
            {
                //Если найдется элемент, то for выйдет конечно с помощью break.
                if (candidates[index] != null)
                {
                    left = candidates[index];
                    leftIndex = index;
                    break;
                }
            }

            if (left != null)
            {
                index--;
                for (; index > 2; index--)
                {
                    if (candidates[index] != null && left.CompareTo(candidates[index], 1) < 0)
                    {
                        left = candidates[index];
                        leftIndex = index;
                    }
                }
            }

            // leftIndex is shifted into 0 to 2 so that rightIndex - leftIndex measures the
            // precedence gap between the two picks. For example, an upper pick from the cell (2)
            // and a lower pick from the row (4, now 1) pass 1 to CompareTo.
            leftIndex -= 3;
            // Second and Third are the upper and lower parts. Each takes its side's pick only when
            // the pick beats the column default through CompareTo with 0; otherwise it takes the
            // default, which may be null.
            if (right != null && right.CompareTo(topDefault, 0) > 0)
            {
                result.Second = right;
            }
            else
            {
                result.Second = topDefault;
            }

            if (left != null && left.CompareTo(bottomDefault, 0) > 0)
            {
                result.Third = left;
            }
            else
            {
                result.Third = bottomDefault;
            }

            // First is the single border drawn on the shared edge, and Index records which row
            // supplied it. With no pick on either side, First is null and Index is Bottom.
            if (right == null || right.CompareTo(left, rightIndex - leftIndex) < 0)
            {
                result.First = left;
                result.Index = Edge.Bottom;
            }
            else
            {
                result.First = right;
                result.Index = Edge.Top;
            }

            return result;
        }

        /// <summary>
        /// Resolves an interior vertical edge the same two-sided way. top holds the pick from the
        /// left column's slots 0 to 2 and bottom the pick from the right column's slots 3 to 5. No
        /// defaults are weighed, so only First and Index are set here, with Index either Left or
        /// Right.
        /// </summary>
        private static CellBorder ResolveVerticalEdge(Border[] candidates)
        {
            CellBorder result = new CellBorder();

            Border top = null;
            int topIndex = 0;
            int index;
            for (index = 2; index > -1; index--)
            {
                if (candidates[index] != null)
                {
                    top = candidates[index];
                    topIndex = index;
                    break;
                }
            }

            if (top != null)
            {
                index--;
                for (; index > -1; index--)
                {
                    if (candidates[index] != null && top.CompareTo(candidates[index], 1) < 0)
                    {
                        top = candidates[index];
                        topIndex = index;
                    }
                }
            }

            Border bottom = null;
            int bottomIndex = 0;
            for (index = 5; index > 2; index--)
            {
                if (candidates[index] != null)
                {
                    bottom = candidates[index];
                    bottomIndex = index;
                    break;
                }
            }

            if (bottom != null)
            {
                index--;
                for (; index > 2; index--)
                {
                    if (candidates[index] != null && bottom.CompareTo(candidates[index], 1) < 0)
                    {
                        bottom = candidates[index];
                        bottomIndex = index;
                    }
                }
            }

            // As in the horizontal case, bottomIndex is brought into 0 to 2 before the index
            // difference is passed to CompareTo.
            bottomIndex -= 3;
            if (top == null || top.CompareTo(bottom, topIndex - bottomIndex) < 0)
            {
                result.First = bottom;
                result.Index = Edge.Right;
            }
            else
            {
                result.First = top;
                result.Index = Edge.Left;
            }

            return result;
        }

        /// <summary>
        /// Splits the current grid at the merge plan's row and returns a clone that owns the new
        /// grid. Any element type other than Fixed throws. The plan is taken from the stage's
        /// FromStage.Key, and childGrid is cast to CellGrid.
        /// </summary>
        protected internal virtual CellLayout ApplyMerge(StageRecord stage)
        {
            if (Definition.Type != ElementKind.Fixed)
            {
                throw new InvalidOperationException();
            }

            CellLayout res = Clone();
            // isDirty is cleared on the clone, while hasTrailingSpace is cleared on this instance.
            res.isDirty = false;
            this.hasTrailingSpace = false;

            RowMergePlan plan = (RowMergePlan) stage.FromStage.Key;
            CellGrid grid = (CellGrid) childGrid;
            CellLayout[] mergedCells = new CellLayout[plan.Measures.Length];
            // Only columns whose plan cell is non-null get a merged layout; the matching measure
            // expands that cell, and every other entry stays null and is skipped below.
            for (int i = 0; i < plan.Measures.Length; i++)
            {
                if (plan.Cells[i] != null)
                {
                    mergedCells[i] = plan.Measures[i].ExpandSegment(plan.Cells[i]);
                }
            }

            int row;
            CellGrid newGrid;

            // In the wrapped case the split row is Count + 1, every row from there to the end of
            // FormatState is cleared, and each spanning cell is cut so its old part ends before
            // the split row. For example, a cell at row 2 with RowSpan 5 and Count 3 gives split
            // row 4; the old part keeps RowSpan 2 and the new cell at row 4 gets RowSpan 3.
            if (plan.Wrapped)
            {
                row = plan.Count + 1;
                newGrid = new CellGrid(grid, row);
                res.childGrid = newGrid;

                // rowCount is read once so the loop bound does not shrink while each ClearRow step
                // decrements RowCount.
                int rowCount = FormatState.RowCount;

                for (int k = row; k < FormatState.FirstRow + rowCount; k++)
                {
                    FormatState.ClearRow(k);
                    --FormatState.RowCount;
                }

                for (int i = 0; i < plan.Cells.Length; i++)
                {
                    if (mergedCells[i] != null)
                    {
                        // The cell being split is looked up at the row the plan gives for this
                        // column, which is where the spanning cell starts.
                        GridCell<CellLayout> oldRow = FormatState[plan.Levels[i], i];

                        int remainingSpan = row - oldRow.Row;
                        newGrid[row, i] = new GridCell<CellLayout>(row, i, oldRow.RowSpan - remainingSpan, oldRow.ColumnSpan, mergedCells[i]);

                        oldRow.RowSpan = remainingSpan;
                        var tableContent = (TableContent) (Content2.Children2);
                        var cellContent = tableContent[oldRow.Row, i];
                        // The content's RowSpan is set to the shortened span, so later border
                        // building sees the same span.
                        cellContent.RowSpan = oldRow.RowSpan;
                    }
                }

                return res;
            }

            // Otherwise the split row is Count itself and the old part keeps one extra row, so
            // both parts cover the split row. With a cell at row 2, RowSpan 5 and Count 3,
            // remainingSpan is 1; the new cell at row 3 gets RowSpan 4 and the old one RowSpan 2.
            row = plan.Count;
            newGrid = new CellGrid(grid, row);
            res.childGrid = newGrid;

            for (int i = 0; i < plan.Cells.Length; i++)
            {
                if (mergedCells[i] != null)
                {
                    GridCell<CellLayout> oldRow = FormatState[plan.Levels[i], i];

                    int remainingSpan = row - oldRow.Row;
                    newGrid[row, i] = new GridCell<CellLayout>(row, i, oldRow.RowSpan - remainingSpan, oldRow.ColumnSpan, mergedCells[i]);

                    oldRow.RowSpan = remainingSpan + 1;
                    var tableContent = (TableContent) (Content2.Children2);
                    var cellContent = tableContent[oldRow.Row, i];
                    cellContent.RowSpan = oldRow.RowSpan;
                }
            }

            // Only this branch sets the height of row Count from the plan's Baseline, and it
            // clears rows starting after the split row rather than at it.
            FormatState.SetHeight(plan.Count, plan.Baseline);
            // As in the wrapped branch, the row count is captured before the loop so that
            // decrementing RowCount does not move the bound.
            int remainingRows = FormatState.RowCount;
            for (int k = row + 1; k < FormatState.FirstRow + remainingRows; k++)
            {
                FormatState.ClearRow(k);
                --FormatState.RowCount;
            }

            return res;
        }

        [FieldMarker]
        protected ElementCollection ChildGrid { get { return ((ElementCollection) childGrid); } }

        [Children]
        protected Coordinate? MeasuredSize
        {
            get { return GetNullableData<Coordinate>(CellProperty.Extent); }
            set { SetNullableData(CellProperty.Extent, value); }
        }

        protected Alignment LineAlignment
        {
            get { return GetData<Alignment>(CellProperty.LineAlignment, null); }
            set { SetData(CellProperty.LineAlignment, value); }
        }

        protected virtual RangeUtil MinimumWidth
        {
            get
            {
                // The value is cached on the parent under CellProperty.LineSpacing, so every child
                // of one parent shares the value the first call creates. On a miss it is built
                // from 1.147 times the parent content width, with Int32.MaxValue as the second
                // bound; a width of 100 gives 114.7.
                var result = Parent.GetData<RangeUtil>(CellProperty.LineSpacing, null);

                if (result == null)
                {
                    result = RangeUtil.Create((1.147 * Parent.Content2.Width), Int32.MaxValue, false);
                    Parent.SetData(CellProperty.LineSpacing, result);
                }

                return result;
            }
        }

        /// <summary>
        /// ResolveBorderSegments returns the pieces of the owner's line left after cutting out the
        /// boxes of line-offset entries and of non-fixed children that have IsFloat set. isDefault is
        /// true only when nothing was cut.
        /// </summary>
        [FieldMarker]
        protected virtual List<LayoutContent> ResolveBorderSegments([FieldMarker] LayoutState state, double length, out bool isDefault, LayoutContent margins)
        {
            List<LayoutContent> borders = new List<LayoutContent>();

            // Segments are computed against the root stage's owner rather than this layout
            // whenever that owner is a CellLayout.
            CellLayout owner = state.Kind.RootStage.Owner as CellLayout;

            if (owner != null)
            {
                var dict = owner.GetData<Dictionary<int, LayoutContent>>(CellProperty.LineOffsets, null);
                List<CellLayout> children = owner.Children;

                if (children != null || dict != null)
                {
                    // Cutting starts only when there are line-offset entries or at least one
                    // IsFloat child. A child list with no floats and no dictionary falls through
                    // to the single default segment.
                    bool containsHorizontal = false;
                    if (children != null)
                    {
                        foreach (CellLayout child in children)
                        {
                            if (child.Definition.IsFloat)
                            {
                                containsHorizontal = true;
                            }
                        }
                    }

                    if (containsHorizontal || dict != null)
                    {
                        // Boxes store their start sides negated: a box spanning 10 to 30 along the
                        // line holds -10 at Start and 30 at End. The full segment is created from
                        // the measured offset and the given length, with the margins at the
                        // owner's Start and End sides.
                        double offset = state.Kind.MeasureLength(0d);
                        var fullBorder = EdgeValues.Create(owner.Span, -offset, offset + length, margins[owner.Span.Start],
                                                margins[owner.Span.End]);
                        borders.Add(fullBorder);
                        var processBoxes = new List<LayoutContent>();
                        if (dict != null)
                        {
                            processBoxes.AddRange(dict.Values);
                        }

                        if (children != null)
                        {
                            foreach (CellLayout child in children)
                            {
                                // Fixed children are skipped even when IsFloat is set, and so are
                                // non-float children.
                                if (!child.Definition.IsFloat || child.CellSpec.IsFixed)
                                {
                                    continue;
                                }

                                // A float child's own placement replaces any line-offset entry
                                // stored under its ElementId, so the same area is not cut twice.
                                if (dict != null && dict.ContainsKey(child.Content2.ElementId))
                                {
                                    processBoxes.Remove(dict[child.Content2.ElementId]);
                                }

                                var placement = child.CellSpec;
                                LayoutContent cur = placement.Offset.Clone();

                                // A side the placement is not anchored to is set to positive
                                // infinity, which in the negated form makes the box reach without
                                // limit in that direction.
                                foreach (Edge side in new[] {owner.Span.Before, owner.Span.Start, owner.Span.End})
                                {
                                    if (((int)placement.Lines & (int)side) == 0)
                                    {
                                        cur[side] = Double.PositiveInfinity;
                                    }
                                }

                                // A placement must include the After side of the owner span;
                                // otherwise the layout is rejected.
                                if (((int)placement.Lines & (int)owner.Span.After) == 0)
                                {
                                    throw new InvalidOperationException();
                                }

                                processBoxes.Add(cur);
                            }
                        }

                        foreach (LayoutContent box in processBoxes)
                        {
                            // Boxes that do not overlap the full segment in the block direction,
                            // between Before and After, leave the line unchanged.
                            if (box[owner.Span.After] <= -fullBorder[owner.Span.Before] ||
                                fullBorder[owner.Span.After] <= -box[owner.Span.Before])
                            {
                                continue;
                            }

                            // Each overlapping segment is replaced by what lies on either side of
                            // the box: a head ending at the box start and a tail starting at the
                            // box end. A piece is kept only if it is longer than 0.001. For
                            // example, a segment from 0 to 100 cut by a box from 30 to 50 becomes
                            // 0 to 30 and 50 to 100.
                            for (int i = 0; i < borders.Count; i++)
                            {
                                LayoutContent border = borders[i];
                                int shift = 0;
                                if (border[owner.Span.End] > -box[owner.Span.Start] &&
                                    box[owner.Span.End] > -border[owner.Span.Start])
                                {
                                    borders.RemoveAt(i);
                                    shift = -1;
                                    if (box[owner.Span.End] < border[owner.Span.End] - 0.001)
                                    {
                                        var tail = border.Clone();
                                        tail[owner.Span.Start] = -box[owner.Span.End];
                                        borders.Insert(i, tail);
                                        ++shift;
                                    }

                                    // The head is inserted at i after the tail, so the pieces stay
                                    // in line order, with the head before the tail.
                                    if (box[owner.Span.Start] < border[owner.Span.Start] - 0.001)
                                    {
                                        var head = border.Clone();
                                        head[owner.Span.End] = -box[owner.Span.Start];
                                        borders.Insert(i, head);
                                        ++shift;
                                    }
                                }

                                // shift moves i past the inserted pieces, or back one step when
                                // the segment was removed outright, so the next loop step lands on
                                // the segment that followed the removed one.
                                i += shift;
                            }
                        }

                        // isDefault is false whenever this branch runs, even when no box
                        // overlapped. Every segment then gets Before and After reset to 0.
                        isDefault = false;
                        foreach (LayoutContent segment in borders)
                        {
                            segment[owner.Span.Before] = segment[owner.Span.After] = 0.0;
                        }

                        return borders;
                    }
                }
            }

            // Without any boxes to cut, one zero-length segment is returned between the margins,
            // along this layout's own span when the root stage is not owned by a cell layout.
            borders.Add(EdgeValues.Create((owner ?? this).Span, 0, 0, margins[(owner ?? this).Span.Start], margins[(owner ?? this).Span.End]));
            isDefault = true;
            return borders;
        }

        protected virtual int GetSpanOffset(bool first, bool second, bool third)
        {
            // Returns 0 for every combination of flags in this class.
            return 0;
        }

        /// <summary>
        /// Walks the track tree depth first and adds the Minimum, Optimum and Maximum of each
        /// Fill-aligned tab's Rect into total, which is changed in place. A tab track ends the
        /// descent whether or not it is Fill, and any other track recurses into its children.
        /// </summary>
        private void AccumulateTabOffset(Track track, Interval total)
        {
            var cur = track.Owner as CellLayout;
            if (cur != null && cur.Definition.Type == ElementKind.Tab)
            {
                Behavior2 tabDesc = cur.Behavior;
                if (tabDesc.Alignment == Alignment2.Fill)
                {
                    total.Minimum += tabDesc.Rect.Minimum;
                    total.Optimum += tabDesc.Rect.Optimum;
                    total.Maximum += tabDesc.Rect.Maximum;
                }
            }
            else
            {
                if (track.Children != null)
                {
                    foreach (var v in track.Children)
                    {
                        AccumulateTabOffset(v, total);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same walk and the same Fill-tab test as AccumulateTabOffset, so for one tree it
        /// scales the same tracks whose sizes that method sums.
        /// </summary>
        private void ShiftTabs(Track track, double amount)
        {
            var cur = track.Owner as CellLayout;
            if (cur != null && cur.Definition.Type == ElementKind.Tab)
            {
                Behavior2 tabDesc = cur.Behavior;
                if (tabDesc.Alignment == Alignment2.Fill)
                {
                    // After scaling, RecalculateContent runs on the tab track and then on each
                    // parent up to the root, so the enclosing tracks reflect the new size.
                    track.Scale(amount);
                    for (var temp = track; temp != null; temp = temp.Parent)
                    {
                        temp.RecalculateContent();
                    }
                }
            }
            else
            {
                if (track.Children != null)
                {
                    foreach (var v in track.Children)
                    {
                        ShiftTabs(v, amount);
                    }
                }
            }
        }
    }
}
