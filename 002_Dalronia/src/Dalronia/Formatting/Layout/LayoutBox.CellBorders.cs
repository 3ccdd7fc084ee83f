/*
 * Computes where a table cell's border lines lie and paints them as four corner areas through
 * CellBorders.Paint. Each painting method starts two corners at origin and moves them by row
 * height, column positions, block and inline spacing, insets and half border widths, so that each
 * border line is centred on the cell's edge. Single-row cells are painted as one box. Cells
 * spanning rows are either split into a top and a bottom piece, each drawn only when its row is
 * marked painted, or drawn as one box over all their rows. Two helpers build a side map of
 * segments for one corner or side from given segments and BorderCell data, falling back to the
 * cache field when nothing is found.
 */
using Dalronia.Formatting.Contents;

#pragma warning disable 1591

namespace Dalronia.Formatting.Layout
{
	using CellOffset = Dalronia.Vector;
	using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
    internal partial class LayoutBox : FormatNode.AreaBase
    {
        #region Private Methods



        /// <summary>
        /// Paints borders of the cell in the given row.
        /// </summary>
        /// <param name="rowOffset">With this offset begins paint. 
        /// Painting may continue after page limits.</param>
        private void PaintCellBorders(TableContent.TableCell cell, int rowOffset, TableLayoutState grid, CellOffset origin)
        {
            // The direct cast throws InvalidCastException if the content's Children3 is not a
            // TableContent, so callers must only reach this for table content.
            TableContent table = (TableContent)this.Content2.Children3;
            // A single-row cell is measured and painted in one pass; a spanning cell takes the
            // else branch, where top and bottom edges are drawn separately so each depends on its
            // own row's IsPainted flag.
            if (cell.RowSpan == 1)
            {
                // A row not marked painted adds nothing, so the method returns before any geometry
                // is computed.
                if (!table.Rows[cell.Row + rowOffset].IsPainted)
                {
                    return;
                }
                // The grid holds one CellBorders per corner, indexed [block, inline]: [0,0]
                // before-start, [0,1] before-end, [1,0] after-start, [1,1] after-end.
                CellBorders[,] areas = new CellBorders[2, 2];
                CellOffset startCorner;
                CellOffset endCorner;
                Border beforeBorder;
                BorderLines.BorderSegment beforeSegment;
                Border afterBorder;
                BorderLines.BorderSegment afterSegment;
                BorderLines.BorderSegment startSegment;
                Border startBorder;
                Border endBorder;
                BorderLines.BorderSegment endSegment;
                startCorner = origin;
                endCorner = origin;
                // Table rows and cells are indexed at cell.Row plus rowOffset, while
                // grid.RowHeight is called with cell.Row alone, so the two use different row
                // bases.
                beforeBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.Before];
                beforeSegment = null;
                // The test is by reference against the shared Border.Empty instance; only that
                // exact object means no border, so any other Border object, even one of zero
                // length, gets a segment.
                if (!ReferenceEquals(beforeBorder, Border.Empty))
                {
                    // The start corner moves inward by half the row's block spacing and the inset,
                    // then back by half the border width. With spacing 4, inset 1 and border 2 it
                    // ends 2 + 1 - 1 = 2 past origin.
                    startCorner.Move(this.Edges.After, table.Rows[cell.Row + rowOffset].BlockSpacing / 2d);
                    startCorner.Move(this.Edges.After, table.ColumnLayout.InsetList[cell.Row + rowOffset].Left);
                    startCorner.Move(this.Edges.Before, beforeBorder.Length / 2d);
                    // The segment has offset 0 and lies on the Before side; it is handed to both
                    // before corners, [0,0] and [0,1].
                    beforeSegment = new BorderLines.BorderSegment(beforeBorder, 0, this.Edges.Before, this.Edges, this.Edges.Before);
                }
                else if (cell.Row + rowOffset == 0)
                {
                    // This is start of table.
                    startCorner.Move(this.Edges.Before, table.Rows[cell.Row + rowOffset].BlockSpacing / 2d);
                    // Table borders are tested against null, unlike cell borders, which use
                    // Border.Empty. Here the corner moves outward toward Before by half the
                    // spacing and, if set, half the table's before border.
                    if (table.TableBorders[this.Edges.Before] != null)
                    {
                        startCorner.Move(this.Edges.Before, table.TableBorders[this.Edges.Before].Length / 2d);
                    }
                }
                // The end corner begins one full row height past origin; the steps below pull it
                // back or push it out. With height 20, spacing 4, inset 1 and after border 2: 20 -
                // 2 - 1 + 1 = 18.
                endCorner.Move(this.Edges.After, grid.RowHeight(cell.Row));
                afterBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.After];
                afterSegment = null;
                // As with the before side, only the Border.Empty instance counts as no border
                // here.
                if (!ReferenceEquals(afterBorder, Border.Empty))
                {
                    // Every row, the last one too, holds half the block spacing below its cells.
                    endCorner.Move(this.Edges.Before, table.Rows[cell.Row + rowOffset].BlockSpacing / 2d);
                    endCorner.Move(this.Edges.Before, table.ColumnLayout.InsetList[cell.Row + rowOffset].Top);
                    endCorner.Move(this.Edges.After, afterBorder.Length / 2d);
                    afterSegment = new BorderLines.BorderSegment(afterBorder, 0, this.Edges.After, this.Edges, this.Edges.After);
                }
                else
                {
                    // With no after border, the end corner is pushed outward only when cell.Row +
                    // rowOffset + RowSpan equals ColumnLayout.ColumnIndex; otherwise it stays at
                    // the full row height.
                    if (cell.Row + rowOffset + cell.RowSpan == table.ColumnLayout.ColumnIndex)
                    {
                        // This is end of table.
                        endCorner.Move(this.Edges.After, table.Rows[cell.Row + rowOffset + cell.RowSpan - 1].BlockSpacing / 2d);
                        // The outward push is half the last spanned row's block spacing, plus half
                        // the table's after border when one is set.
                        if (table.TableBorders[this.Edges.After] != null)
                        {
                            endCorner.Move(this.Edges.After, table.TableBorders[this.Edges.After].Length / 2d);
                        }
                    }
                }
                // The first column keeps the whole inline spacing and the table's start border on
                // its start side, while inner columns share the gap with their neighbour and take
                // half. For spacing 4: 4 in column 0, 2 elsewhere.
                startCorner.Move(this.Edges.End, table.ColumnLayout.Sizes[cell.Column]);
                // ColumnLayout.Sizes is read as positions: Sizes[Column] is where the cell starts
                // and Sizes[Column + ColumnSpan] where it ends, so it needs at least Column +
                // ColumnSpan + 1 entries.
                if (cell.Column == 0)
                {
                    startCorner.Move(this.Edges.End, table.Rows[cell.Row + rowOffset].InlineSpacing);
                    if (table.TableBorders[this.Edges.Start] != null)
                    {
                        // Column 0 adds the table's full start border length, not half, on top of
                        // the full inline spacing.
                        startCorner.Move(this.Edges.End, table.TableBorders[this.Edges.Start].Length);
                    }
                }
                else
                {
                    startCorner.Move(this.Edges.End, table.Rows[cell.Row + rowOffset].InlineSpacing / 2d);
                }
                // Each segment stays null unless its border is set, and a null segment passed to a
                // corner means nothing is drawn on that side.
                startSegment = null;
                startBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.Start];
                if (!ReferenceEquals(startBorder, Border.Empty))
                {
                    // Moving the corner half the start border width toward End puts it on that
                    // border's centre line.
                    startCorner.Move(this.Edges.End, startBorder.Length / 2d);
                    startSegment = new BorderLines.BorderSegment(startBorder, 0, this.Edges.Start, this.Edges, this.Edges.Start);
                }
                // With Sizes {0, 50, 120}, spacing 4, a cell in column 1 spanning 1, and no
                // borders, the start corner lands at 50 + 2 = 52 and the end corner at 120 - 2 =
                // 118.
                endCorner.Move(this.Edges.End, table.ColumnLayout.Sizes[cell.Column + cell.ColumnSpan]);
                // Every column, the last one too, ends half the inline spacing before its Sizes
                // entry: the table's width holds the other half past the last column.
                endCorner.Move(this.Edges.Start, table.Rows[cell.Row + rowOffset].InlineSpacing / 2d);
                endBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.End];
                endSegment = null;
                if (!ReferenceEquals(endBorder, Border.Empty))
                {
                    // The end corner moves back toward Start by half the end border width,
                    // mirroring the start side.
                    endCorner.Move(this.Edges.Start, endBorder.Length / 2d);
                    endSegment = new BorderLines.BorderSegment(endBorder, 0, this.Edges.End, this.Edges, this.Edges.End);
                }

                // Create areas to paint border.
                areas[0, 0] = new CellBorders(startCorner,
                    SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, null, startSegment, null, beforeSegment));
                // Combine takes the Before-axis coordinate from startCorner and the End-axis
                // coordinate from endCorner, giving the before-end corner.
                areas[0, 1] = new CellBorders(CellOffset.Combine(startCorner, this.Edges.Before, endCorner, this.Edges.End),
                    SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, null, endSegment, beforeSegment, null));
                // Likewise this corner takes its Start-axis coordinate from startCorner and its
                // After-axis coordinate from endCorner.
                areas[1, 0] = new CellBorders(CellOffset.Combine(startCorner, this.Edges.Start, endCorner, this.Edges.After),
                    SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, startSegment, null, null, afterSegment));
                // Each corner gets only the two segments that meet at it, so every border appears
                // in two corners. Start and end segments go in the first or second slot, before
                // and after segments in the third or fourth, depending on which side of the corner
                // the segment lies.
                areas[1, 1] = new CellBorders(endCorner,
                    SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, endSegment, null, afterSegment, null));
                // All four areas are painted together with this box's Edges for orientation and
                // the publisher's source as target.
                CellBorders.Paint(areas, this.Edges, this.Publisher.Source);
            }
            else
            {
                CellBorders[,] areas = new CellBorders[2, 2];
                // The top piece of a spanning cell is drawn only when the span's first row is
                // painted.
                if (table.Rows[cell.Row + rowOffset].IsPainted)
                {
                    CellOffset startCorner = origin;
                    CellOffset endCorner = origin;
                    Border beforeBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.Before];
                    BorderLines.BorderSegment beforeSegment = null;
                    if (!ReferenceEquals(beforeBorder, Border.Empty))
                    {
                        startCorner.Move(this.Edges.After, table.Rows[cell.Row + rowOffset].BlockSpacing / 2d);
                        startCorner.Move(this.Edges.After, table.ColumnLayout.InsetList[cell.Row + rowOffset].Left);
                        startCorner.Move(this.Edges.Before, beforeBorder.Length / 2d);
                        beforeSegment = new BorderLines.BorderSegment(beforeBorder, 0, this.Edges.Before, this.Edges, this.Edges.Before);
                    }
                    else if (cell.Row + rowOffset == 0)
                    {
                        // This is start of table.
                        startCorner.Move(this.Edges.Before, table.Rows[cell.Row + rowOffset].BlockSpacing / 2d);
                        if (table.TableBorders[this.Edges.Before] != null)
                        {
                            startCorner.Move(this.Edges.Before, table.TableBorders[this.Edges.Before].Length / 2d);
                        }
                    }
                    // The end corner reaches only the first spanned row's height, and no after
                    // border or spacing adjusts it, because the top piece draws no bottom edge.
                    endCorner.Move(this.Edges.After, grid.RowHeight(cell.Row));
                    startCorner.Move(this.Edges.End, table.ColumnLayout.Sizes[cell.Column]);
                    if (cell.Column == 0)
                    {
                        startCorner.Move(this.Edges.End, table.Rows[cell.Row + rowOffset].InlineSpacing);
                        if (table.TableBorders[this.Edges.Start] != null)
                        {
                            startCorner.Move(this.Edges.End, table.TableBorders[this.Edges.Start].Length);
                        }
                    }
                    else
                    {
                        startCorner.Move(this.Edges.End, table.Rows[cell.Row + rowOffset].InlineSpacing / 2d);
                    }
                    Border startBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.Start];
                    BorderLines.BorderSegment startSegment = null;
                    if (!ReferenceEquals(startBorder, Border.Empty))
                    {
                        startCorner.Move(this.Edges.End, startBorder.Length / 2d);
                        startSegment = new BorderLines.BorderSegment(startBorder, 0, this.Edges.Start, this.Edges, this.Edges.Start);
                    }
                    // The inline geometry matches the single-row case: column positions from
                    // Sizes, half inline spacing, and half of each side border.
                    endCorner.Move(this.Edges.End, table.ColumnLayout.Sizes[cell.Column + cell.ColumnSpan]);
                    endCorner.Move(this.Edges.Start, table.Rows[cell.Row + rowOffset].InlineSpacing / 2d);
                    Border endBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.End];
                    BorderLines.BorderSegment endSegment = null;
                    if (!ReferenceEquals(endBorder, Border.Empty))
                    {
                        endCorner.Move(this.Edges.Start, endBorder.Length / 2d);
                        endSegment = new BorderLines.BorderSegment(endBorder, 0, this.Edges.End, this.Edges, this.Edges.End);
                    }

                    // Create areas to paint border.
                    areas[0, 0] = new CellBorders(startCorner,
                        SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, null, startSegment, null, beforeSegment));
                    // The after corners below get only the start and end segments; the after slots
                    // are null, so the top piece has side edges but no bottom line.
                    areas[0, 1] = new CellBorders(CellOffset.Combine(startCorner, this.Edges.Before, endCorner, this.Edges.End),
                        SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, null, endSegment, beforeSegment, null));
                    areas[1, 0] = new CellBorders(CellOffset.Combine(startCorner, this.Edges.Start, endCorner, this.Edges.After),
                        SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, startSegment, null, null, null));
                    areas[1, 1] = new CellBorders(endCorner,
                        SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, endSegment, null, null, null));
                    CellBorders.Paint(areas, this.Edges, this.Publisher.Source);
                }
                // The bottom piece is drawn only when the span's last row, at cell.Row + rowOffset
                // + RowSpan - 1, is painted. This test is independent of the first-row test, so
                // both pieces may be drawn in one call.
                if (table.Rows[cell.Row + rowOffset + cell.RowSpan - 1].IsPainted)
                {
                    CellOffset startCorner = origin;
                    CellOffset endCorner = origin;
                    // The start corner skips the height of every spanned row but the last. With
                    // heights 10, 12 and 15 and RowSpan 3, it moves 22 and the end corner ends at
                    // 37 before any border adjustment.
                    for (int i = cell.Row; i < cell.Row + cell.RowSpan - 1; i++)
                    {
                        startCorner.Move(this.Edges.After, grid.RowHeight(i));
                    }
                    endCorner = startCorner;
                    endCorner.Move(this.Edges.After, grid.RowHeight(cell.Row + cell.RowSpan - 1));
                    // The after border, and below it the block spacing and inset, are read at the
                    // span's first row, cell.Row + rowOffset, the same cell entry used for every
                    // side.
                    Border afterBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.After];
                    BorderLines.BorderSegment afterSegment = null;
                    if (!ReferenceEquals(afterBorder, Border.Empty))
                    {
                        endCorner.Move(this.Edges.Before, table.Rows[cell.Row + rowOffset].BlockSpacing / 2d);
                        endCorner.Move(this.Edges.Before, table.ColumnLayout.InsetList[cell.Row + rowOffset].Top);
                        endCorner.Move(this.Edges.After, afterBorder.Length / 2d);
                        afterSegment = new BorderLines.BorderSegment(afterBorder, 0, this.Edges.After, this.Edges, this.Edges.After);
                    }
                    else
                    {
                        // With no after border, the same ColumnIndex comparison as in the
                        // single-row case decides whether the end corner is pushed outward.
                        if (cell.Row + rowOffset + cell.RowSpan == table.ColumnLayout.ColumnIndex)
                        {
                            // This is end of table.
                            endCorner.Move(this.Edges.After, table.Rows[cell.Row + rowOffset + cell.RowSpan - 1].BlockSpacing / 2d);
                            if (table.TableBorders[this.Edges.After] != null)
                            {
                                endCorner.Move(this.Edges.After, table.TableBorders[this.Edges.After].Length / 2d);
                            }
                        }
                    }
                    // The start corner gets no block-axis adjustment for a before border, since
                    // the bottom piece draws no top edge.
                    startCorner.Move(this.Edges.End, table.ColumnLayout.Sizes[cell.Column]);
                    if (cell.Column == 0)
                    {
                        startCorner.Move(this.Edges.End, table.Rows[cell.Row + rowOffset].InlineSpacing);
                        if (table.TableBorders[this.Edges.Start] != null)
                        {
                            startCorner.Move(this.Edges.End, table.TableBorders[this.Edges.Start].Length);
                        }
                    }
                    else
                    {
                        startCorner.Move(this.Edges.End, table.Rows[cell.Row + rowOffset].InlineSpacing / 2d);
                    }
                    Border startBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.Start];
                    BorderLines.BorderSegment startSegment = null;
                    if (!ReferenceEquals(startBorder, Border.Empty))
                    {
                        startCorner.Move(this.Edges.End, startBorder.Length / 2d);
                        startSegment = new BorderLines.BorderSegment(startBorder, 0, this.Edges.Start, this.Edges, this.Edges.Start);
                    }
                    endCorner.Move(this.Edges.End, table.ColumnLayout.Sizes[cell.Column + cell.ColumnSpan]);
                    endCorner.Move(this.Edges.Start, table.Rows[cell.Row + rowOffset].InlineSpacing / 2d);
                    Border endBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.End];
                    BorderLines.BorderSegment endSegment = null;
                    if (!ReferenceEquals(endBorder, Border.Empty))
                    {
                        endCorner.Move(this.Edges.Start, endBorder.Length / 2d);
                        endSegment = new BorderLines.BorderSegment(endBorder, 0, this.Edges.End, this.Edges, this.Edges.End);
                    }

                    // Create areas to paint border.
                    areas[0, 0] = new CellBorders(startCorner,
                        SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, null, startSegment, null, null));
                    // The before corners get only start and end segments, with before slots null,
                    // so the bottom piece draws side edges and the after line only.
                    areas[0, 1] = new CellBorders(CellOffset.Combine(startCorner, this.Edges.Before, endCorner, this.Edges.End),
                        SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, null, endSegment, null, null));
                    areas[1, 0] = new CellBorders(CellOffset.Combine(startCorner, this.Edges.Start, endCorner, this.Edges.After),
                        SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, startSegment, null, null, afterSegment));
                    areas[1, 1] = new CellBorders(endCorner,
                        SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, endSegment, null, afterSegment, null));
                    CellBorders.Paint(areas, this.Edges, this.Publisher.Source);
                }
            }
        }


        /// <summary>
        /// Paints first cell of rowspan.
        /// </summary>
        /// <param name="rowOffset">With this offset begins paint. 
        /// Painting may continue after page limits.</param>
        private void PaintMergedRowBorders(TableContent.TableCell cell, int rowOffset, TableLayoutState grid, CellOffset origin)
        {
            // The cell is drawn as one box spanning every row it covers. It is skipped when its
            // first row is not painted, or when the cell entry at that row and column is null.
            TableContent table = (TableContent)this.Content2.Children3;
            if (!table.Rows[cell.Row + rowOffset].IsPainted ||
                table.Cells[cell.Row + rowOffset, cell.Column] == null)
            {
                return;
            }
            CellBorders[,] areas = new CellBorders[2, 2];
            CellOffset startCorner = origin;
            CellOffset endCorner = origin;
            // Unlike PaintCellBorders, half the before border is added inward toward After and no
            // inset is used. With spacing 4 and border 2, the start corner sits 2 + 1 = 3 past
            // origin.
            startCorner.Move(this.Edges.After, table.Rows[cell.Row + rowOffset].BlockSpacing / 2d);
            Border beforeBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.Before];
            BorderLines.BorderSegment beforeSegment = null;
            if (!ReferenceEquals(beforeBorder, Border.Empty))
            {
                startCorner.Move(this.Edges.After, beforeBorder.Length / 2d);
                beforeSegment = new BorderLines.BorderSegment(beforeBorder, 0, this.Edges.Before, this.Edges, this.Edges.Before);
            }
            // The end corner adds the height of every spanned row. With heights 10 and 12, it
            // starts at 22, then moves back by half the last row's spacing and half the after
            // border: 22 - 2 - 1 = 19.
            for (int i = cell.Row; i < cell.Row + cell.RowSpan; i++)
            {
                endCorner.Move(this.Edges.After, grid.RowHeight(i));
            }
            // The before side uses the first row's block spacing and the after side the last
            // row's, so rows with different spacing each give their own half.
            endCorner.Move(this.Edges.Before, table.Rows[cell.Row + rowOffset + cell.RowSpan - 1].BlockSpacing / 2d);
            Border afterBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.After];
            BorderLines.BorderSegment afterSegment = null;
            if (!ReferenceEquals(afterBorder, Border.Empty))
            {
                endCorner.Move(this.Edges.Before, afterBorder.Length / 2d);
                afterSegment = new BorderLines.BorderSegment(afterBorder, 0, this.Edges.After, this.Edges, this.Edges.After);
            }
            // The inline geometry repeats the single-row rules: column 0 takes the full spacing
            // and table start border, and other columns take half the spacing.
            startCorner.Move(this.Edges.End, table.ColumnLayout.Sizes[cell.Column]);
            if (cell.Column == 0)
            {
                startCorner.Move(this.Edges.End, table.Rows[cell.Row + rowOffset].InlineSpacing);
                if (table.TableBorders[this.Edges.Start] != null)
                {
                    startCorner.Move(this.Edges.End, table.TableBorders[this.Edges.Start].Length);
                }
            }
            else
            {
                startCorner.Move(this.Edges.End, table.Rows[cell.Row + rowOffset].InlineSpacing / 2d);
            }
            Border startBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.Start];
            BorderLines.BorderSegment startSegment = null;
            if (!ReferenceEquals(startBorder, Border.Empty))
            {
                startCorner.Move(this.Edges.End, startBorder.Length / 2d);
                startSegment = new BorderLines.BorderSegment(startBorder, 0, this.Edges.Start, this.Edges, this.Edges.Start);
            }
            endCorner.Move(this.Edges.End, table.ColumnLayout.Sizes[cell.Column + cell.ColumnSpan]);
            endCorner.Move(this.Edges.Start, table.Rows[cell.Row + rowOffset].InlineSpacing / 2d);
            Border endBorder = table.Cells[cell.Row + rowOffset, cell.Column].Border[this.Edges.End];
            BorderLines.BorderSegment endSegment = null;
            if (!ReferenceEquals(endBorder, Border.Empty))
            {
                endCorner.Move(this.Edges.Start, endBorder.Length / 2d);
                endSegment = new BorderLines.BorderSegment(endBorder, 0, this.Edges.End, this.Edges, this.Edges.End);
            }

            // Create areas to paint border.
            areas[0, 0] = new CellBorders(startCorner,
                SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, null, startSegment, null, beforeSegment));
            // All four sides are drawn, so the box is closed from the first spanned row to the
            // last.
            areas[0, 1] = new CellBorders(CellOffset.Combine(startCorner, this.Edges.Before, endCorner, this.Edges.End),
                SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, null, endSegment, beforeSegment, null));
            areas[1, 0] = new CellBorders(CellOffset.Combine(startCorner, this.Edges.Start, endCorner, this.Edges.After),
                SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, startSegment, null, null, afterSegment));
            areas[1, 1] = new CellBorders(endCorner,
                SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, endSegment, null, afterSegment, null));
            CellBorders.Paint(areas, this.Edges, this.Publisher.Source);
        }

        /// <summary>
        /// Builds the segment map for a corner. mode picks the neighbour's border: 0 uses Border, 1
        /// InnerBorder, and -1 OuterBorder; any other value leaves the neighbour segment null.
        /// </summary>
        private SideMap<BorderLines.BorderSegment> ResolveCornerBorders(BorderLines.BorderSegment beforeSegment, BorderLines.BorderSegment startSegment, BorderCell sideCell, BorderCell neighbourCell, int mode)
        {
            BorderLines.BorderSegment neighbourSegment = null;
            if (neighbourCell != null)
            {
                // The neighbour segment is shifted by half its own width, negative when the
                // neighbour lies on the Before side and positive otherwise. A neighbour border of
                // length 3 on Before gets offset -1.5.
                int sign = neighbourCell.Side == this.Edges.Before ? -1 : 1;
                switch (mode)
                {
                    case 0:
                        if (neighbourCell.Border != null)
                        {
                            neighbourSegment = new BorderLines.BorderSegment(neighbourCell.Border, sign * neighbourCell.Border.Length / 2d, neighbourCell.Side, this.Edges, neighbourCell.Side);
                        }
                        break;
                    case 1:
                        if (neighbourCell.InnerBorder != null)
                        {
                            neighbourSegment = new BorderLines.BorderSegment(neighbourCell.InnerBorder, sign * neighbourCell.InnerBorder.Length / 2d, neighbourCell.Side, this.Edges, neighbourCell.Side);
                        }
                        break;
                    case -1:
                        if (neighbourCell.OuterBorder != null)
                        {
                            neighbourSegment = new BorderLines.BorderSegment(neighbourCell.OuterBorder, sign * neighbourCell.OuterBorder.Length / 2d, neighbourCell.Side, this.Edges, neighbourCell.Side);
                        }
                        break;
                }
            }

            BorderLines.BorderSegment sideSegment = null;
            // The side cell always uses its plain Border with offset 0; mode does not apply to it.
            if (sideCell != null)
            {
                if (sideCell.Border != null)
                {
                    sideSegment = new BorderLines.BorderSegment(sideCell.Border, 0, sideCell.Side, this.Edges, sideCell.Side);
                }
            }
            // The map is built from start, side, before and neighbour segments in that slot order
            // whenever at least one is non-null.
            if (beforeSegment != null || sideSegment != null || neighbourSegment != null || startSegment != null)
            {
                return SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, startSegment, sideSegment, beforeSegment, neighbourSegment);
            }
            // When all four segments are null, the cache field is returned instead of a new map.
            return cache;
        }

        /// <summary>
        /// Builds the segment map for a side with the same mode rules and slot order as
        /// ResolveCornerBorders. The neighbour segment's offset is always 0, so it is not shifted
        /// by half its width.
        /// </summary>
        private SideMap<BorderLines.BorderSegment> ResolveSideBorders(BorderLines.BorderSegment beforeSegment, BorderLines.BorderSegment startSegment, BorderCell sideCell, BorderCell neighbourCell, int mode)
        {
            BorderLines.BorderSegment neighbourSegment = null;
            if (neighbourCell != null)
            {
                switch (mode)
                {
                    case 0:
                        if (neighbourCell.Border != null)
                        {
                            neighbourSegment = new BorderLines.BorderSegment(neighbourCell.Border, 0, neighbourCell.Side, this.Edges, neighbourCell.Side);
                        }
                        break;
                    case 1:
                        if (neighbourCell.InnerBorder != null)
                        {
                            neighbourSegment = new BorderLines.BorderSegment(neighbourCell.InnerBorder, 0, neighbourCell.Side, this.Edges, neighbourCell.Side);
                        }
                        break;
                    case -1:
                        if (neighbourCell.OuterBorder != null)
                        {
                            neighbourSegment = new BorderLines.BorderSegment(neighbourCell.OuterBorder, 0, neighbourCell.Side, this.Edges, neighbourCell.Side);
                        }
                        break;
                }
            }

            BorderLines.BorderSegment sideSegment = null;
            if (sideCell != null)
            {
                if (sideCell.Border != null)
                {
                    sideSegment = new BorderLines.BorderSegment(sideCell.Border, 0, sideCell.Side, this.Edges, sideCell.Side);
                }
            }
            // Any non-null segment yields a new map; otherwise the cache field is returned, as in
            // the corner case.
            if (beforeSegment != null || sideSegment != null || neighbourSegment != null || startSegment != null)
            {
                return SideMap<BorderLines.BorderSegment>.FromStartEnd(this.Edges, startSegment, sideSegment, beforeSegment, neighbourSegment);
            }
            return cache;
        }




        #endregion
    }
}
