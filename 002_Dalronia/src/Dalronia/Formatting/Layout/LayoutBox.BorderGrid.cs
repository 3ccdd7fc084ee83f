/*
 * Works out which border wins on every edge of a table's cell grid, and uses those results to size
 * and place the table's rows during layout. ComputeBorderGrid fills two shared grids on the
 * table's GridState: PaddingGrid holds horizontal edges and BorderGrid holds vertical edges. For
 * each edge it gathers the candidate borders from the table, column groups, column slots, row
 * groups, rows and cells, and the three Resolve helpers pick one. It then turns the grids into
 * per-row extents in InsetList, which Arrange reads when it reserves space for borders, repeated
 * headers and footers before arranging the body row groups. After arranging, the table's measured
 * bounds are stored on the nearest enclosing cell box, and GetCellBounds reads them back by
 * content id.
 */
using Dalronia.CodeMarkers;
using Dalronia.Formatting.Contents;
using Dalronia.Collections;


namespace Dalronia.Formatting.Layout
{
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	using Include = Dalronia.CodeMarkers.UntrackedAttribute;
	using Boundary = Dalronia.FlowNode;
	using Sides = Dalronia.SideHelper;
	using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
  internal partial class LayoutBox : FormatNode.AreaBase
  {
    #region Methods
    /// <summary>
    /// Fills table.GridState.PaddingGrid, BorderGrid, InsetList, TotalWidth and TotalHeight in a
    /// fixed order: outer top and bottom edges, outer start and end edges, header and footer
    /// overrides, interior edges, then row extents. Each later step reads what an earlier one
    /// wrote. The borders array is reused throughout with fixed slots: 0 table, 1 column group, 2
    /// column slot, 3 row group, 4 row, 5 cell.
    /// </summary>
    private void ComputeBorderGrid()
    {
      // Throws when the content's Children3 is not a TableContent, because everything below
      // indexes into the table's rows, cells and grids.
      TableContent table = Content2.Children3 as TableContent;

      if (table == null)
        throw new System.InvalidOperationException("No table content in current content element.");

      int columns = table.Columns;
      // One entry per row for each of the columns + 1 vertical boundaries. For example, 3 columns
      // give boundaries 0 to 3, and 0 and 3 are the table's start and end sides.
      table.GridState.BorderGrid = new BorderCell[table.GridState.ColumnIndex, columns + 1];
      // One entry per column for each of the ColumnIndex + 1 horizontal boundaries, so entry 0 is
      // the top edge and entry ColumnIndex is the bottom edge.
      table.GridState.PaddingGrid = new BorderCell[table.GridState.ColumnIndex + 1, columns];

      // Candidate borders for a single edge, indexed by precedence slot as described on the
      // method; the resolvers look at the slots in this order.
      Border[] borders = new Border[6];

      // Per-column defaults that ResolveInteriorBorder falls back to: the winning border on the
      // table's top side (or the header's last row) and on its bottom side (or the footer's first
      // row).
      Border[] topBorders = new Border[columns];
      Border[] bottomBorders = new Border[columns];

      // горизонтальные границы ячеек (верхние и нижние) первой строки и последней
      {
        // Table-level Before border, used as slot 0 for every column of the first row.
        borders[0] = table.TableBorders[Edges.Before];
        // A spacer first row gets the bare table border on all three border slots of the grid
        // cell, and column, row and cell borders are ignored.
        if (table.Rows[0].IsSpacer)
        {
          for (int column = 0; column < columns; column++)
          {
            table.GridState.PaddingGrid[0, column] = new BorderCell(borders[0], borders[0], borders[0], Edges.Before);
          }

          // With no header rows, the table border also becomes the default inner border that the
          // interior edges compare against.
          if (table.HeaderRows == 0)
          {
            for (int column = 0; column < columns; column++)
            {
              topBorders[column] = borders[0];
            }
          }
        }
        else
        {
          // Row-group and row borders are the same for every column of the first row, so they are
          // read once before the column loop.
          borders[3] = (table.RowGroups[0] != null ? table.RowGroups[0].Border[Edges.Before] : null);
          borders[4] = (table.Rows[0] != null ? table.Rows[0].Border[Edges.Before] : null);

          for (int column = 0; column < columns; column++)
          {
            TableContent.TableCell cell = table.GetCell(0, column, out int rowOffset);
            // Under collapsed borders, a column that is covered by a cell starting in an earlier
            // column copies that column's result. This works because the loop runs left to right,
            // so the starting column is already filled.
            if (cell != null && table.BorderCollapse == BorderCollapse.Collapse && column != cell.Column)
            {
              table.GridState.PaddingGrid[0, column] = table.GridState.PaddingGrid[0, cell.Column];
              topBorders[column] = topBorders[cell.Column];
            }
            else
            {
              borders[1] = table.ColumnGroups[column] != null ? table.ColumnGroups[column].Border[Edges.Before] : null;
              borders[2] = table.ColumnSlots[column] != null ? table.ColumnSlots[column].Border[Edges.Before] : null;
              borders[5] = table.Cells[0, column] != null ? table.Cells[0, column].Border[Edges.Before] : null;
              // Resolves table, column group, column slot, row group, row and cell borders for
              // this column's top edge.
              table.GridState.PaddingGrid[0, column] = ResolveDominantBorder(borders, Edges.Before);
              // The resolved InnerBorder becomes the default for interior edges in this column,
              // unless header rows replace it further down.
              topBorders[column] = table.GridState.PaddingGrid[0, column].InnerBorder;
            }
          }
        }


        // Same steps for the bottom edge of the last row, which are written to PaddingGrid entry
        // ColumnIndex and feed bottomBorders.
        borders[0] = table.TableBorders[Edges.After];
        if (table.Rows[table.GridState.ColumnIndex - 1].IsSpacer)
        {
          for (int column = 0; column < columns; column++)
          {
            table.GridState.PaddingGrid[table.GridState.ColumnIndex, column] = new BorderCell(borders[0], borders[0], borders[0], Edges.After);
          }

          if (table.FooterRows == 0)
          {
            for (int column = 0; column < columns; column++)
            {
              bottomBorders[column] = borders[0];
            }
          }
        }
        else
        {
          borders[3] = (table.RowGroups[table.GridState.ColumnIndex - 1] != null ? table.RowGroups[table.GridState.ColumnIndex - 1].Border[Edges.After] : null);
          borders[4] = (table.Rows[table.GridState.ColumnIndex - 1] != null ? table.Rows[table.GridState.ColumnIndex - 1].Border[Edges.After] : null);

          for (int column = 0; column < columns; column++)
          {
            TableContent.TableCell cell = table.GetCell(table.GridState.ColumnIndex - 1, column, out int rowOffset);
            // A column covered by a column-spanning cell that started further left reuses that
            // column's bottom result.
            if (cell != null && table.BorderCollapse == BorderCollapse.Collapse && column != cell.Column)
            {
              table.GridState.PaddingGrid[table.GridState.ColumnIndex, column] = table.GridState.PaddingGrid[table.GridState.ColumnIndex, cell.Column];
              bottomBorders[column] = bottomBorders[cell.Column];
            }
            else
            {
              borders[1] = (table.ColumnGroups[column] != null ? table.ColumnGroups[column].Border[Edges.After] : null);
              borders[2] = (table.ColumnSlots[column] != null ? table.ColumnSlots[column].Border[Edges.After] : null);
              borders[5] = (table.Cells[table.GridState.ColumnIndex - 1, column] != null ? table.Cells[table.GridState.ColumnIndex - 1, column].Border[Edges.After] : null);

              table.GridState.PaddingGrid[table.GridState.ColumnIndex, column] = ResolveDominantBorder(borders, Edges.After);
              // bottomBorders keeps the OuterBorder of the resolved bottom edge.
              bottomBorders[column] = table.GridState.PaddingGrid[table.GridState.ColumnIndex, column].OuterBorder;
            }
          }
        }
      }

      // вертикальные границы (левые и правые) ячеек первого и последнего столбцов
      {
        // Slots 0 to 2 for the table's start side are shared by every row, because they depend
        // only on column 0.
        borders[0] = table.TableBorders != null ? table.TableBorders[Edges.Start] : null;
        borders[1] = table.ColumnGroups[0] != null ? table.ColumnGroups[0].Border[Edges.Start] : null;
        borders[2] = table.ColumnSlots[0] != null ? table.ColumnSlots[0].Border[Edges.Start] : null;

        for (int row = 0; row < table.GridState.ColumnIndex; row++)
        {
          // Spacer rows keep only the table's own start border, with no inner or outer border.
          if (table.Rows[row].IsSpacer)
          {
            table.GridState.BorderGrid[row, 0] = new BorderCell(borders[0], null, null, Edges.Start);
          }
          else
          {
            TableContent.TableCell cell = table.GetCell(row, 0, out int rowOffset);
            // With shared span borders, a row inside a row-spanning cell (any row other than
            // cell.Row + rowOffset) copies the entry of the cell's first row. That entry is
            // already filled because rows are visited in ascending order.
            if (cell != null && table.SpanBorders == SpanBorderMode.Shared && row != cell.Row + rowOffset)
            {
              table.GridState.BorderGrid[row, 0] = table.GridState.BorderGrid[cell.Row + rowOffset, 0];
            }
            else
            {
              borders[3] = (table.RowGroups[row] != null ? table.RowGroups[row].Border[Edges.Start] : null);
              borders[4] = (table.Rows[row] != null ? table.Rows[row].Border[Edges.Start] : null);
              borders[5] = (table.Cells[row, 0] != null ? table.Cells[row, 0].Border[Edges.Start] : null);
              table.GridState.BorderGrid[row, 0] = ResolveDominantBorder(borders, Edges.Start);
            }
          }
        }

        // TotalWidth becomes the largest Border.Length found on the start edge over all rows. It
        // is only raised, never lowered.
        for (int row = 0; row < table.GridState.ColumnIndex; row++)
        {
          if (table.GridState.BorderGrid[row, 0] != null && table.GridState.BorderGrid[row, 0].Border != null && table.GridState.BorderGrid[row, 0].Border.Length > table.GridState.TotalWidth)
            table.GridState.TotalWidth = table.GridState.BorderGrid[row, 0].Border.Length;
        }


        // Same steps for the end side, using the last column and writing to boundary index
        // columns.
        borders[0] = table.TableBorders != null ? table.TableBorders[Edges.End] : null;
        borders[1] = table.ColumnGroups[columns - 1] != null ? table.ColumnGroups[columns - 1].Border[Edges.End] : null;
        borders[2] = table.ColumnSlots[columns - 1] != null ? table.ColumnSlots[columns - 1].Border[Edges.End] : null;

        for (int row = 0; row < table.GridState.ColumnIndex; row++)
        {
          if (table.Rows[row].IsSpacer)
          {
            table.GridState.BorderGrid[row, columns] = new BorderCell(borders[0], null, null, Edges.End);
          }
          else
          {
            TableContent.TableCell cell = table.GetCell(row, columns - 1, out int rowOffset);
            if (cell != null && table.SpanBorders == SpanBorderMode.Shared && row != cell.Row + rowOffset)
            {
              table.GridState.BorderGrid[row, columns] = table.GridState.BorderGrid[cell.Row + rowOffset, columns];
            }
            else
            {
              borders[3] = (table.RowGroups[row] != null ? table.RowGroups[row].Border[Edges.End] : null);
              borders[4] = (table.Rows[row] != null ? table.Rows[row].Border[Edges.End] : null);
              borders[5] = (table.Cells[row, columns - 1] != null ? table.Cells[row, columns - 1].Border[Edges.End] : null);
              table.GridState.BorderGrid[row, columns] = ResolveDominantBorder(borders, Edges.End);
            }
          }
        }

        // TotalHeight becomes the largest Border.Length on the end edge over all rows.
        for (int row = 0; row < table.GridState.ColumnIndex; row++)
        {
          if (table.GridState.BorderGrid[row, columns] != null && table.GridState.BorderGrid[row, columns].Border != null && table.GridState.BorderGrid[row, columns].Border.Length > table.GridState.TotalHeight)
            table.GridState.TotalHeight = table.GridState.BorderGrid[row, columns].Border.Length;
        }
      }


      // горизонтальные границы (верхние и нижние) прочих ячеек
      for (int i = 0; i < borders.Length; i++)
      {
        // Slots are cleared so that values from the outer-edge passes cannot leak into the header,
        // footer and interior comparisons.
        borders[i] = null;
      }
      // With header rows, each column's default top border is replaced by the strongest of the
      // last header row's row-group, row and cell After borders, held in slots 0 to 2.
      if (table.HeaderRows > 0)
      {
        int lastRow = table.HeaderRows - 1;
        borders[0] = table.RowGroups[lastRow] != null ? table.RowGroups[lastRow].Border[Edges.After] : null;
        borders[1] = table.Rows[lastRow] != null ? table.Rows[lastRow].Border[Edges.After] : null;

        for (int column = 0; column < columns; column++)
        {
          borders[2] = table.Cells[lastRow, column] != null ? table.Cells[lastRow, column].Border[Edges.After] : null;
          Border strongest = null;
          int k = 0;
          // Takes the first non-null of the three slots as the starting candidate; if all three
          // are null, strongest stays null.
          for (; k < 3; k++)
          {
            if (borders[k] != null)
            {
              strongest = borders[k];
              break;
            }
          }
          if (strongest != null)
          {
            k++;
            for (; k < 3; k++)
            {
              // Each later slot replaces the candidate only when the candidate compares lower to
              // it with the argument 1.
              if (strongest.CompareTo(borders[k], 1) < 0)
              {
                strongest = borders[k];
              }
            }
          }

          topBorders[column] = strongest;
        }
      }
      if (table.FooterRows > 0)
      {
        // The footer's first row is ColumnIndex - FooterRows. For example, 10 rows with 2 footer
        // rows gives row 8, whose Before borders set bottomBorders.
        int firstRow = table.GridState.ColumnIndex - table.FooterRows;
        borders[0] = table.RowGroups[firstRow] != null ? table.RowGroups[firstRow].Border[Edges.Before] : null;
        borders[1] = table.Rows[firstRow] != null ? table.Rows[firstRow].Border[Edges.Before] : null;

        for (int column = 0; column < columns; column++)
        {
          borders[2] = table.Cells[firstRow, column] != null ? table.Cells[firstRow, column].Border[Edges.Before] : null;
          Border strongest = null;
          int k = 0;
          for (; k < 3; k++)
          {
            if (borders[k] != null)
            {
              strongest = borders[k];
              break;
            }
          }
          if (strongest != null)
          {
            k++;
            for (; k < 3; k++)
            {
              if (strongest.CompareTo(borders[k], 1) < 0)
              {
                strongest = borders[k];
              }
            }
          }

          bottomBorders[column] = strongest;
        }
      }
      // Visits every boundary between a row and the next one, so a table with n rows resolves n -
      // 1 interior horizontal edges.
      for (int row = 0; row < table.GridState.ColumnIndex - 1; row++)
      {
        bool hasRowBorders = false;
        if (!table.Rows[row].IsSpacer)
        {
          hasRowBorders = true;
          // A row group's After border only counts when this row is the group's last one. For
          // example, StartRow 2 and Span 3 qualifies row 4.
          borders[0] = (table.RowGroups[row] != null && table.RowGroups[row].StartRow + table.RowGroups[row].Span - 1 == row ? table.RowGroups[row].Border[Edges.After] : null);
          borders[1] = table.Rows[row] != null ? table.Rows[row].Border[Edges.After] : null;
        }
        else
        {
          borders[0] = borders[1] = null;
        }
        // The next row's group Before border only counts when that row starts the group.
        if (!table.Rows[row + 1].IsSpacer)
        {
          hasRowBorders = true;
          borders[3] = (table.RowGroups[row + 1] != null && table.RowGroups[row + 1].StartRow == row + 1 ? table.RowGroups[row + 1].Border[Edges.Before] : null);
          borders[4] = table.Rows[row + 1] != null ? table.Rows[row + 1].Border[Edges.Before] : null;
        }
        else
        {
          borders[3] = borders[4] = null;
        }

        // When both rows are spacers, no interior edge is resolved and PaddingGrid keeps null for
        // this boundary.
        if (hasRowBorders)
        {
          for (int column = 0; column < columns; column++)
          {
            TableContent.TableCell cell = table.GetCell(row, column, out int rowOffset);
            // Only columns where no cell spans across the boundary are resolved, meaning the cell
            // is null or ends exactly at this row. Entries inside a row-spanning cell stay null.
            if (cell == null || cell.Row + rowOffset + cell.RowSpan - 1 == row)
            {
              borders[2] = table.Cells[row, column] != null ? table.Cells[row, column].Border[Edges.After] : null;
              borders[5] = table.Cells[row + 1, column] != null ? table.Cells[row + 1, column].Border[Edges.Before] : null;
              // Slots 0 to 2 are the upper side (row group, row, cell) and slots 3 to 5 are the
              // lower side; the column's top and bottom defaults go in as fallbacks.
              table.GridState.PaddingGrid[row + 1, column] = ResolveInteriorBorder(borders, topBorders[column], bottomBorders[column]);
            }
          }
        }
      }

      // вертикальные границы прочих ячеек
      for (int column = 0; column < columns - 1; column++)
      {
        // A column group's End border only applies when this column is the group's last one;
        // otherwise slot 0 is cleared.
        if (table.ColumnGroups[column] != null && table.ColumnGroups[column].StartColumn + table.ColumnGroups[column].Span - 1 == column)
        {
          borders[0] = table.ColumnGroups[column].Border[Edges.End];
        }
        else
        {
          borders[0] = null;
        }
        if (table.ColumnSlots[column] != null && table.ColumnSlots[column].StartColumn + table.ColumnSlots[column].Span - 1 == column)
        {
          borders[1] = table.ColumnSlots[column].Border[Edges.End];
        }
        else
        {
          borders[1] = null;
        }

        // Slots 3 and 4 take the next column's group and slot Start borders only when that column
        // begins the group or slot.
        if (table.ColumnGroups[column + 1] != null && table.ColumnGroups[column + 1].StartColumn == column + 1)
        {
          borders[3] = table.ColumnGroups[column + 1].Border[Edges.Start];
        }
        else
        {
          borders[3] = null;
        }
        if (table.ColumnSlots[column + 1] != null && table.ColumnSlots[column + 1].StartColumn == column + 1)
        {
          borders[4] = table.ColumnSlots[column + 1].Border[Edges.Start];
        }
        else
        {
          borders[4] = null;
        }

        // Spacer rows get no interior vertical edges, so their BorderGrid entries stay null.
        for (int row = 0; row < table.GridState.ColumnIndex; row++)
        {
          if (table.Rows[row].IsSpacer == false)
          {
            TableContent.TableCell cell = table.GetCell(row, column, out int rowOffset);
            // Skips rows where a column-spanning cell crosses this boundary, and resolves only
            // where the cell ends at this column.
            if (cell == null || cell.Column + cell.ColumnSpan - 1 == column)
            {
              borders[2] = table.Cells[row, column] != null ? table.Cells[row, column].Border[Edges.End] : null;
              borders[5] = table.Cells[row, column + 1] != null ? table.Cells[row, column + 1].Border[Edges.Start] : null;
              // Result is stored at boundary column + 1, which is the boundary between column and
              // column + 1.
              table.GridState.BorderGrid[row, column + 1] = ResolveEndBorder(borders);
            }
          }
        }
      }

      // высчитываем размеры границ для строк
      table.GridState.InsetList = new BorderExtent[table.GridState.ColumnIndex];
      // Table Before and After lengths, or 0 when the table has no TableBorders; spacer rows under
      // collapsed borders use these.
      double tableBefore = 0, tableAfter = 0;
      if (table.TableBorders != null)
      {
        tableBefore = table.TableBorders[Edges.Before].Length;
        tableAfter = table.TableBorders[Edges.After].Length;
      }

      for (int row = 0; row < table.GridState.ColumnIndex; row++)
      {
        double before = 0;
        double after = 0;
        double innerBefore = 0;
        double innerAfter = 0;

        if (table.Rows[row].IsSpacer)
        {
          // A collapsed spacer row takes the table's outer border lengths for both its outer and
          // inner extents.
          if (table.BorderCollapse == BorderCollapse.Collapse)
          {
            before = tableBefore;
            innerBefore = tableBefore;
            after = tableAfter;
            innerAfter = tableAfter;
          }
          else
          {
            // In separate mode, a spacer row takes the largest Before/After border length and the
            // largest BeforeEdge/AfterEdge length across its cells.
            for (int column = 0; column < columns; column++)
            {
              if (table.Cells[row, column] != null)
              {
                IMutableSideValues<Border> cellBorders = table.Cells[row, column].Border;

                before = System.Math.Max(before, cellBorders[Edges.Before].Length);
                after = System.Math.Max(after, cellBorders[Edges.After].Length);

                Border edge = table.Cells[row, column].BeforeEdge;
                if (edge != null)
                {
                  innerBefore = System.Math.Max(innerBefore, edge.Length);
                }

                edge = table.Cells[row, column].AfterEdge;
                if (edge != null)
                {
                  innerAfter = System.Math.Max(innerAfter, edge.Length);
                }
              }
            }
          }
        }
        else
        {
          // For normal rows, the top extent comes from this row's PaddingGrid boundary and the
          // bottom extent from boundary row + 1. For example, Border lengths 1 and 3 on two
          // columns give before = 3.
          for (int column = 0; column < columns; column++)
          {
            BorderCell gridCell = table.GridState.PaddingGrid[row, column];
            if (gridCell != null)
            {
              Border border = gridCell.Border;
              if (border != null)
              {
                before = System.Math.Max(before, border.Length);
                // innerBefore is taken from OuterBorder and only when the edge has a Border at
                // all.
                border = gridCell.OuterBorder;
                if (border != null)
                {
                  innerBefore = System.Math.Max(innerBefore, border.Length);
                }
              }
            }

            // The boundary below this row is shared with the next row, so the same grid entry also
            // serves as that row's top extent.
            gridCell = table.GridState.PaddingGrid[row + 1, column];
            if (gridCell != null)
            {
              Border lowerBorder = gridCell.Border;
              if (lowerBorder != null)
              {
                after = System.Math.Max(after, lowerBorder.Length);
                lowerBorder = gridCell.InnerBorder;
                if (lowerBorder != null)
                {
                  innerAfter = System.Math.Max(innerAfter, lowerBorder.Length);
                }
              }
            }
          }
        }


        // InsetList is what Arrange reads to reserve border space for the first and last rows.
        table.GridState.InsetList[row] = new BorderExtent(before, after, innerBefore, innerAfter);
      }
    }

    /// <summary>
    /// Chooses one border for an outer table edge. Slots 0 to 4 are compared in order, and the cell
    /// border in slot 5 is checked last with its own comparison.
    /// </summary>
    private BorderCell ResolveDominantBorder(Border[] borders, Side side)
    {
      Border dominant = null, before = null, after = null;

      // The first non-null border among slots 0 to 4 becomes the starting dominant border.
      int i = 0;
      for (; i < 5; i++)
      {
        if (borders[i] != null)
        {
          dominant = borders[i];
          break;
        }
      }
      if (dominant == null)
      {
        // When slots 0 to 4 are all null, an empty cell is returned with its side cast from -1,
        // and slot 5 is not looked at.
        return new BorderCell(null, null, null, (Side)(-1));
      }

      // Scanning continues after the slot that supplied the first candidate, so each remaining
      // slot is compared once.
      i++;
      for (; i < 5; i++)
      {
        // A later slot replaces the dominant border when the dominant compares lower with the
        // argument -1.
        if (borders[i] != null && dominant.CompareTo(borders[i], -1) < 0)
        {
          dominant = borders[i];
        }
      }
      // The cell border replaces the dominant one only when it compares higher with the argument
      // 1.
      if (borders[5] != null && borders[5].CompareTo(dominant, 1) > 0)
      {
        dominant = borders[5];
      }

      // The winner is also passed as the before-side border for Before edges and as the after-side
      // border for After edges; Start and End edges pass null for both.
      if (side == Edges.Before)
      {
        before = dominant;
      }
      else if (side == Edges.After)
      {
        after = dominant;
      }

      return new BorderCell(dominant, before, after, side);
    }

    /// <summary>
    /// Resolves one interior horizontal edge between an upper row (slots 0 to 2) and a lower row
    /// (slots 3 to 5), keeping each side's strongest border plus the overall winner.
    /// </summary>
    private BorderCell ResolveInteriorBorder(Border[] borders, Border defaultInner, Border defaultOuter)
    {
      BorderCell result = new BorderCell();

      Border upper = null;
      int upperIndex = 0;
      // The upper side is scanned from the cell (2) back to the row group (0), so the cell border
      // is the first candidate.
      int i = 2;
      for (; i > -1; i--)
      {
        if (borders[i] != null)
        {
          upper = borders[i];
          upperIndex = i;
          break;
        }
      }
      if (upper != null)
      {
        i--;
        for (; i > -1; i--)
        {
          if (borders[i] != null && upper.CompareTo(borders[i], 1) < 0)
          {
            upper = borders[i];
            upperIndex = i;
          }
        }
      }

      Border lower = null;
      int lowerIndex = 0;
      // The lower side is scanned from the cell (5) back to the row group (3) in the same way.
      i = 5;
      for (; i > 2; i--)
      {
        if (borders[i] != null)
        {
          lower = borders[i];
          lowerIndex = i;
          break;
        }
      }
      if (lower != null)
      {
        i--;
        for (; i > 2; i--)
        {
          if (borders[i] != null && lower.CompareTo(borders[i], 1) < 0)
          {
            lower = borders[i];
            lowerIndex = i;
          }
        }
      }
      // Moves lowerIndex onto the same 0 to 2 scale as upperIndex. For example, a winning next-row
      // border at slot 4 becomes 1.
      lowerIndex -= 3;

      // InnerBorder is the upper side's winner only when it beats the column's default; otherwise
      // it is the default.
      if (upper != null && upper.CompareTo(defaultInner, 0) > 0)
        result.InnerBorder = upper;
      else
        result.InnerBorder = defaultInner;

      // OuterBorder follows the same rule on the lower side against the default outer border.
      if (lower != null && lower.CompareTo(defaultOuter, 0) > 0)
        result.OuterBorder = lower;
      else
        result.OuterBorder = defaultOuter;

      // The overall winner is decided by CompareTo with the index difference. For example, upper
      // from the cell (2) against lower from the row (1) passes 1. When upper is null, the lower
      // side wins even if it is also null.
      if (upper == null || upper.CompareTo(lower, upperIndex - lowerIndex) < 0)
      {
        result.Border = lower;
        result.Side = Edges.After;
      }
      else
      {
        result.Border = upper;
        result.Side = Edges.Before;
      }

      return result;
    }

    /// <summary>
    /// Same two-sided scan as ResolveInteriorBorder but for vertical edges: slots 0 to 2 are the
    /// left column's group, slot and cell End borders, and slots 3 to 5 the right column's Start
    /// borders. No defaults are applied.
    /// </summary>
    private BorderCell ResolveEndBorder(Border[] borders)
    {
      BorderCell result = new BorderCell();

      Border upper = null;
      int upperIndex = 0;
      int i = 2;
      for (; i > -1; i--)
      {
        if (borders[i] != null)
        {
          upper = borders[i];
          upperIndex = i;
          break;
        }
      }
      if (upper != null)
      {
        i--;
        for (; i > -1; i--)
        {
          if (borders[i] != null && upper.CompareTo(borders[i], 1) < 0)
          {
            upper = borders[i];
            upperIndex = i;
          }
        }
      }

      Border lower = null;
      int lowerIndex = 0;
      i = 5;
      for (; i > 2; i--)
      {
        if (borders[i] != null)
        {
          lower = borders[i];
          lowerIndex = i;
          break;
        }
      }
      if (lower != null)
      {
        i--;
        for (; i > 2; i--)
        {
          if (borders[i] != null && lower.CompareTo(borders[i], 1) < 0)
          {
            lower = borders[i];
            lowerIndex = i;
          }
        }
      }
      lowerIndex -= 3;

      // The lower (right) side wins as Edges.End when there is no upper candidate or it compares
      // higher with the index difference; otherwise the left side wins as Edges.Start.
      if (upper == null || upper.CompareTo(lower, upperIndex - lowerIndex) < 0)
      {
        result.Border = lower;
        result.Side = Edges.End;
      }
      else
      {
        result.Border = upper;
        result.Side = Edges.Start;
      }

      return result;
    }

	  /// <summary>
	  /// Reads InsetList, which ComputeBorderGrid must have filled. When context.mode is set, it
	  /// only measures and returns Stop. Otherwise it reserves space for borders, header and
	  /// footer, then arranges body rows one row group at a time.
	  /// </summary>
	  public ArrangeResult Arrange([Buffer] ContextState context, [Buffer] Dalronia.Formatting.Contents.Positions.Fo.TableContentPosition position, [Include] Dalronia.Formatting.Contents.Positions.Fo.TableContentPosition limit)
    {
      if (context.mode != FormatOption.None)
      {
        #region Измерение по ширине
        // The width measurement runs only when Edges.After shares an axis with the parent's After
        // edge; otherwise the stored constraints are used instead.
        if (Sides.IsSameAxis(Edges.After, Parent.Edges.After))
        {
          double[] widths = new double[position.Table.Columns];
          for (int i = 0; i < widths.Length; i++)
          {
            widths[i] = 0;
          }
          // Flags mode measures with each cell's MinContentWidth; any other mode uses
          // MaxContentWidth.
          if (context.mode == FormatOption.Flags)
          {
            for (int column = 0; column < position.Table.Columns; column++)
            {
              for (int row = 0; row < position.Table.HeaderRows + position.Table.BodyRows + position.Table.FooterRows; row++)
              {
                TableContent.TableCell cell = position.Table.GetCell(row, column, out int rowOffset);
                if (cell != null)
                {
                  // A spanning cell is returned by GetCell for every slot it covers, so this check
                  // counts it only at its origin row and column.
                  if (cell.Row + rowOffset == row && cell.Column == column)
                  {
                    // рассчитываем миниальную ширину для каждого столбца
                    if (cell.ColumnSpan <= 1)
                    {
                      if (cell.MinContentWidth > widths[column])
                      {
                        widths[column] = cell.MinContentWidth;
                      }
                    }
                  }
                }
              }
            }

            for (int column = 0; column < position.Table.Columns; column++)
            {
              for (int row = 0; row < position.Table.HeaderRows + position.Table.BodyRows + position.Table.FooterRows; row++)
              {
                TableContent.TableCell cell = position.Table.GetCell(row, column, out int rowOffset);
                if (cell != null)
                {
                  if (cell.Row + rowOffset == row && cell.Column == column)
                  {
                    // подгоняем ширину столбцов в ячейках с colspan
                    if (cell.ColumnSpan != 1)
                    {
                      // Second pass for cells with ColumnSpan other than 1. Any shortfall over the
                      // spanned columns is split evenly. For example, widths 30 and 50 under a
                      // span-2 cell of 100 give a deficit of 20, so the widths become 40 and 60.
                      double spanned = 0;
                      for (int i = 0; i < cell.ColumnSpan; i++)
                      {
                        spanned += widths[column + i];
                      }

                      if (cell.MinContentWidth > spanned)
                      {
                        for (int i = 0; i < cell.ColumnSpan; i++)
                        {
                          widths[column + i] += (cell.MinContentWidth - spanned) / cell.ColumnSpan;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
          else
          {
            for (int column = 0; column < position.Table.Columns; column++)
            {
              for (int row = 0; row < position.Table.HeaderRows + position.Table.BodyRows + position.Table.FooterRows; row++)
              {
                TableContent.TableCell cell = position.Table.GetCell(row, column, out int rowOffset);
                if (cell != null)
                {
                  if (cell.Row + rowOffset == row && cell.Column == column)
                  {
                    // рассчитываем миниальную ширину для каждого столбца
                    if (cell.ColumnSpan <= 1)
                    {
                      if (cell.MaxContentWidth > widths[column])
                      {
                        widths[column] = cell.MaxContentWidth;
                      }
                    }
                  }
                }
              }
            }

            for (int column = 0; column < position.Table.Columns; column++)
            {
              for (int row = 0; row < position.Table.HeaderRows + position.Table.BodyRows + position.Table.FooterRows; row++)
              {
                TableContent.TableCell cell = position.Table.GetCell(row, column, out int rowOffset);
                if (cell != null)
                {
                  if (cell.Row + rowOffset == row && cell.Column == column)
                  {
                    // подгоняем ширину столбцов в ячейках с colspan
                    if (cell.ColumnSpan != 1)
                    {
                      double spanned = 0;
                      for (int i = 0; i < cell.ColumnSpan; i++)
                      {
                        spanned += widths[column + i];
                      }

                      if (cell.MaxContentWidth > spanned)
                      {
                        for (int i = 0; i < cell.ColumnSpan; i++)
                        {
                          widths[column + i] += (cell.MaxContentWidth - spanned) / cell.ColumnSpan;
                        }
                      }
                    }
                  }
                }
              }
            }            
          }

          // оформляем
          double total = 0;
          for (int column = 0; column < widths.Length; column++)
          {
            total += widths[column];
          }

          // The current element only grows: it expands at its End edge by the difference when the
          // summed column widths exceed its current value.
          if (context.currentElement.GetValue(Edges.End) < total)
          {
            ((Boundary)context.currentElement).Expand(total - context.currentElement.GetValue(Edges.End), Edges.End);
          }
        }
        else
        {
          // Expands along the parent's End edge up to the constraint value, unless that value is
          // NaN or already covered.
          var constraints = Constraints;

          if (double.IsNaN(constraints[Parent.Edges.End].Value) == false && constraints[Parent.Edges.End].Value > context.currentElement.GetValue(Parent.Edges.End))
          {
            ((Boundary)context.currentElement).Expand(constraints[Parent.Edges.End].Value - context.currentElement.GetValue(Parent.Edges.End), Parent.Edges.End);
          }
        }
        #endregion

        // The measuring pass consumes the whole range up to limit, and then clears Constraints and
        // the table's Sizes.
        position.MoveTo(limit);

        Constraints = null;
        position.Table.GridState.Sizes = null;

        return ArrangeResult.Stop;
      }


      // Creates fresh per-arrangement row state from the current position.
      children = new TableLayoutState(position);


      #region Расчет размер столбцов/строк
      // если есть строки в thead, готовим для них специальную позицию на первом измерении
      // в пределах одной позиции thead не переносится
      // и
      // если есть строки в tfoot, готовим для них специальную позицию на первом измерении
      // в пределах одной позиции tfoot не переносится
      if (position.Table.HeaderRows > 0 || position.Table.FooterRows > 0)
      {
        // A clone of the context is kept for header and footer layout only when the table has
        // either one.
        Cells.SavedContext = context.Clone(false);
      }

      if (position.Table.HeaderRows > 0)
      {
        // Header layout runs once and is cached in Cells; later calls only reserve the cached
        // height again.
        if (Cells.HeaderArea == null)
        {
          Cells.HeaderArea = LayoutPart(Dalronia.Formatting.Contents.ContentLayout.Header, position, context, out double height);
          Cells.HeaderHeight = height;
        }

        // Header height is reserved on the stage extent and at the start of both Before-edge
        // entries.
        context.document.currentStage.Extent.ExtendEnd(Cells.HeaderHeight, false);
        context.document.currentStage.Get(Edges.Before, true).ExtendStart(Cells.HeaderHeight, false);
        context.document.currentStage.Get(Edges.Before, false).ExtendStart(Cells.HeaderHeight, false);
      }

      if (position.Table.FooterRows > 0)
      {
        if (Cells.FooterArea == null)
        {
          Cells.FooterArea = LayoutPart(Dalronia.Formatting.Contents.ContentLayout.Footer, position, context, out double height);
          Cells.FooterHeight = height;
        }

        // Footer height is reserved at the end of both After-edge entries.
        context.document.currentStage.Get(Edges.After, true).ExtendEnd(Cells.FooterHeight, false);
        context.document.currentStage.Get(Edges.After, false).ExtendEnd(Cells.FooterHeight, false);
      }

      double before = 0, after = 0;
      if (position.Table.BorderCollapse == BorderCollapse.Collapse)
      {
        // Under collapsed borders, a spacer first row reserves the full first and last insets plus
        // half of row 0's SpacerSize on each side.
        if (position.Table.Rows[0].IsSpacer)
        {
          double halfSpacing = position.Table.Rows[0].SpacerSize / 2;
          before = position.Table.GridState.InsetList[0].Left + halfSpacing;
          after = position.Table.GridState.InsetList[position.Table.GridState.ColumnIndex - 1].Top + halfSpacing;
        }
        else
        {
          // Otherwise only half of each outer inset is reserved. For example, Left 4 and Top 2
          // give before 2 and after 1.
          before = position.Table.GridState.InsetList[0].Left / 2;
          after = position.Table.GridState.InsetList[position.Table.GridState.ColumnIndex - 1].Top / 2;
        }
      }
      else
      {
        // In separate mode nothing is reserved before. After reserves the last row's Top inset,
        // plus half of row 0's SpacerSize when the last row is a spacer.
        after = position.Table.GridState.InsetList[position.Table.GridState.ColumnIndex - 1].Top;
        if (position.Table.Rows[position.Table.Rows.Length - 1].IsSpacer)
          after += position.Table.Rows[0].SpacerSize / 2;
      }

      context.document.currentStage.Get(Edges.Before, true).ExtendStart(before, false);
      context.document.currentStage.Get(Edges.Before, false).ExtendStart(before, false);
      context.document.currentStage.Extent.ExtendEnd(before, false);
      context.document.currentStage.Get(Edges.After, true).ExtendEnd(after, false);
      context.document.currentStage.Get(Edges.After, false).ExtendEnd(after, false);
      // The total space taken outside the body rows, which StoreCellBounds adds to the measured
      // length.
      double borderExtent = before + after + Cells.HeaderHeight + Cells.FooterHeight;
      #endregion

      // A table with no body rows reports overflow without arranging anything.
      if (position.Table.BodyRows == 0)
      {
        return ArrangeResult.Overflow | ArrangeResult.Handled;
      }

      // When no row lies before limit, the position jumps to limit and overflow is reported.
      if (position.HasRowBefore(limit) == false)
      {
        position.MoveTo(limit);
        return ArrangeResult.Overflow | ArrangeResult.Handled;
      }

      bool nested = IsNestedInTable();

      ArrangeResult result;

      do
      {
        // A NaN or infinite After value on the previous element is replaced by the document
        // Target, or by 1e6 when Target is itself infinite, so that ArrangeRows gets a finite
        // bound.
        if (double.IsNaN(context.previousElement[Edges.After]) || double.IsInfinity(context.previousElement[Edges.After]))
        {
          if (double.IsInfinity(context.document.Target))
          {
            context.currentElement[Edges.After] = context.previousElement[Edges.After] = 1e6;
          }
          else
          {
            context.currentElement[Edges.After] = context.previousElement[Edges.After] = context.document.Target;
          }
        }

        // Arranges one row group; AdvanceRowGroup then moves to the next group until limit is
        // reached.
        result = ArrangeRows(context, position, limit);

        // Only a top-level table gives up the page when a row group breaks (overflow, retry). A nested
        // table keeps going and lets the enclosing cell handle the overflow.
        if (nested == false && (result & ArrangeResult.Break) != 0)
          return ArrangeResult.Overflow | ArrangeResult.Handled;
      }
      while (position.AdvanceRowGroup(limit));

      // Runs only after every row group has been arranged without an early return.
      StoreCellBounds(context.document, borderExtent);

      ArrangeResult outcome = ArrangeResult.Stop | ArrangeResult.Handled;

      // NeedsRelayout adds Retry to the Stop result.
      if (position.Table.NeedsRelayout == true)
      {
        outcome |= ArrangeResult.Retry;
      }

      // A stop request on the document overrides the outcome and reports overflow.
      if (context.document.Stop)
      {
        return ArrangeResult.Overflow | ArrangeResult.Handled;
      }

      return outcome;
    }

    /// <summary>
    /// Records this table's extent along the parent's axis on the nearest Cell ancestor, keyed by
    /// Content2.Id, so that GetCellBounds can read it back.
    /// </summary>
    private void StoreCellBounds(Solver solver, double extra)
    {
      LayoutBox cellBox = GetParent(Dalronia.Formatting.Layout.ContentKind.Cell);
      if (cellBox == null) return;

      BoundsMap<EdgeValues> map;
      // The map is created and attached the first time; later tables under the same cell box share
      // it.
      if ((map = cellBox.GetData<BoundsMap<EdgeValues>>(DataKeys.CellBounds, null)) == null)
      {
        cellBox.SetData<BoundsMap<EdgeValues>>(DataKeys.CellBounds, map = new BoundsMap<EdgeValues>());
      }

      // Measured length plus extra. For example, GetPathLength(0) of 500 and a length of 120 give
      // an offset of 380, so the bounds become -380 and 500.
      double length = solver.Current.GetLength() + extra;
      double offset = solver.GetPathLength(0) - length;

      var bounds = EdgeValues.Create(Parent.Edges, -offset, offset + length, Offsets[Edges.Start], Offsets[Edges.End]);
      // A later call for the same content id overwrites the earlier bounds.
      map[Content2.Id] = bounds;
    }

    /// <summary>
    /// Returns the bounds StoreCellBounds saved for id, or null when there is no Cell ancestor, no
    /// map, or no entry for that id.
    /// </summary>
    internal EdgeValues GetCellBounds(int id)
    {
      LayoutBox cellBox = GetParent(Dalronia.Formatting.Layout.ContentKind.Cell);
      if (cellBox != null)
      {
        BoundsMap<EdgeValues> map = cellBox.GetData<BoundsMap<EdgeValues>>(DataKeys.CellBounds, null);
        if (map != null && map.ContainsKey(id))
          return map[id];
      }
      return null;
    }
    #endregion
  }
}
