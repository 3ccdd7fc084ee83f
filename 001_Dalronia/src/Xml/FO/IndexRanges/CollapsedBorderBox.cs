/*
 * Lays out and paints table borders and backgrounds for a table area, switching between per-cell
 * borders and a resolved shared-edge grid on the border-collapse attribute's type.
 * BorderGridBuilder walks the cell grid row by row. At each horizontal and vertical boundary it
 * picks the stronger border spec among the two neighbouring cells and the table edge, and stores
 * the winners in a BorderGrid. BorderGrid shares one pending list: CollectEdge queues cell border
 * specs and ResolveRowHeight then gives them the boundary's widest edge length and clears the
 * list. Collecting must therefore come before resolving for each boundary. OnSplit and OnSplitRows
 * redo the top and bottom boundaries when the table breaks at a row.
 */
using AreaKindType = Dalronia.Xml.PropertyName;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;

namespace Dalronia.Xml.FO.IndexRanges
{
    using AreaKind = Dalronia.Xml.FO.Formatting.AreaClasses;

  /// <summary>
  /// Table area in which border drawing, the outer border box and background painting each branch
  /// on whether the border-collapse attribute's type equals 3.
  /// </summary>
  internal class CollapsedBorderBox : TableColumnArea
  {

    protected CollapsedBorderBox(FoElement element, FoDocumentRenderer renderer, Area parent)
      : base(element, renderer, parent)
    {
    }

    public CollapsedBorderBox(Area parent, FoElement element, FoDocumentRenderer renderer)
      : base(parent, element, renderer)
    {
    }

    /// <summary>
    /// Types other than 3 get simple per-area borders. For type 3 the layout's border and final
    /// areas are drawn with its lengths, unless no lengths were set.
    /// </summary>
    public override void DrawCellBorder(BorderRenderer renderer, Point2D origin)
    {
      if (Element[XslFoSchema.BorderCollapseAttribute].Type != 3)
      {
        renderer.DrawSimpleBorders(this, origin);
      }
      else
      {
        // The object casts force a reference comparison, so only the exact BoxSpacing.None
        // instance skips drawing. An equal but distinct box still draws.
        if ((object) areaLayout.Lengths == (object) BoxSpacing.None)
          return;
        renderer.DrawCellBorder(origin, areaLayout.BorderArea, areaLayout.FinalArea, areaLayout.Lengths);
      }
    }

    /// <summary>
    /// Only types other than 3 reset the layout lengths, and they take them from the grid's
    /// padding. Type 3 keeps the lengths it already has.
    /// </summary>
    protected override void ResetLayout()
    {
      if (Element[XslFoSchema.BorderCollapseAttribute].Type == 3)
        return;
      areaLayout.Lengths = grid.Padding;
    }

    /// <summary>
    /// The outer border box exists only for type 3. Every other type gets BoxSpacing.None, which
    /// DrawCellBorder then treats as nothing to draw.
    /// </summary>
    protected override BoxSpacing CreateOuterArea()
    {
      if (Element[XslFoSchema.BorderCollapseAttribute].Type != 3)
        return BoxSpacing.None;
      return BoxSpacing.Create(this, true, (byte) TableBox.BorderCollapse);
    }

    /// <summary>
    /// The getter uses an `as` cast, so it yields null whenever the grid field holds a distributor
    /// that is not a BorderGridBuilder.
    /// </summary>
    public CollapsedBorderBox.BorderGridBuilder Grid
    {
      get
      {
        return this.grid as CollapsedBorderBox.BorderGridBuilder;
      }
      set
      {
        this.grid = value;
      }
    }

    /// <summary>
    /// Paints each row group's background, then each row's, both offset along the writing mode's
    /// end vector. Group origins are measured from the table's before edge, and row origins from
    /// their group's before edge.
    /// </summary>
    protected override void AppendBackground(BackgroundPainter painter, Point2D origin)
    {
      if (Element[XslFoSchema.BorderCollapseAttribute].Type == 3)
        return;
      Point2D start = new Point2D(origin.X, origin.Y);
      IEnumerator groups = RowAreas.Groups.GetEnumerator();
      try
      {
        while (groups.MoveNext())
        {
          RowGroup group = (RowGroup) groups.Current;
          Point2D groupOrigin = start + writingMode.EndVector * (group.Offset - this.areaLayout.BeforeEdge);
          painter.PaintBackground(groupOrigin, group.Placement.BorderArea, group.Element);
          IEnumerator rows = group.Rows.GetEnumerator();
          try
          {
            while (rows.MoveNext())
            {
              Row row = (Row) rows.Current;
              Point2D rowOrigin = groupOrigin + writingMode.EndVector * (row.Offset - group.Placement.BeforeEdge);
              // The border area is cloned so that trimming its cross extents below leaves the
              // row's own placement unchanged.
              FlowBox box = row.Placement.BorderArea.Clone();
              bool hasHeader = this.grid.HeaderRowIndex != -1;
              // Picks how far to pull the row's cross start in. These rows move by the full
              // boundary width stored at their index, and the rest by half of the first boundary.
              // Example: RowHeights[0] = 2 moves CrossStart by 1.
              if (!hasHeader && row.ColumnIndex > this.lastColumn || hasHeader && row.ColumnIndex != 0)
              {
                box.CrossStart += this.Grid.Grid.RowHeights[row.ColumnIndex];
              }
              else
              {
                box.CrossStart += this.Grid.Grid.RowHeights[0] / 2.0;
              }
              // Pulls the cross end in by half the following boundary's width. Heights has
              // RowCount + 1 slots, so index + 1 stays in range whenever ColumnIndex < RowCount,
              // and later indexes trim nothing. Example: 3 gives 1.5.
              box.CrossEnd -= row.ColumnIndex >= this.Grid.RowCount ? 0.0 : this.Grid.Grid.RowHeights[row.ColumnIndex + 1] / 2.0;
              painter.PaintBackground(rowOrigin, box, row.Element);
            }
          }
          finally
          {
            // The enumerator is disposed only if it implements IDisposable, the same as a foreach
            // loop would do.
            IDisposable disposable = rows as IDisposable;
            if (disposable != null)
              disposable.Dispose();
          }
        }
      }
      finally
      {
        IDisposable disposable = groups as IDisposable;
        if (disposable != null)
          disposable.Dispose();
      }
    }

    public override AreaKindType Display
    {
      get
      {
        return AreaKind.Table;
      }
    }

    /// <summary>
    /// Width distributor that creates BorderCell cells and, in Resolve, fills a BorderGrid with the
    /// collapsed edge winners and the width of each row boundary.
    /// </summary>
    public class BorderGridBuilder : TableColumnArea.WidthDistributor
    {

      /// <summary>
      /// Stays null until Resolve runs in a writing mode other than 3 with at least one row and one
      /// column.
      /// </summary>
      protected CollapsedBorderBox.BorderGrid BuiltGrid;

      public BorderGridBuilder(TableLayout owner)
        : base(owner)
      {
      }

      protected override TableLayout.TableGrid.GridCell CreateCell(FoElement element, Area area, byte mode)
      {
        return new CollapsedBorderBox.BorderCell(element, area, mode);
      }

      /// <summary>
      /// In writing mode 3 this only copies the table placement's lengths. Otherwise it builds the
      /// table's border box, and an empty grid returns before any BorderGrid exists.
      /// </summary>
      protected override void Resolve()
      {
        if (writingMode == 3)
        {
          this.gridBox = this.table.Placement.Lengths;
        }
        else
        {
          this.gridBox = BoxSpacing.Create((Area) this.table, true, (byte) 0, 4);
          if (this.RowCount == 0 || this.ColumnCountValue == 0)
          {
            return;
          }
          this.BuiltGrid = new CollapsedBorderBox.BorderGrid(this.ColumnCountValue, this.RowCount, this.gridBox);
          // Records which table sides are empty. A non-empty table side always wins over cell
          // borders on the outer edges, and a cell's border is used there only when the table side
          // is empty.
          bool startEmpty = BorderSegment.NoneBorder.IsEmpty(this.gridBox.Start);
          bool endEmpty = BorderSegment.NoneBorder.IsEmpty(this.gridBox.End);
          bool beforeEmpty = BorderSegment.NoneBorder.IsEmpty(this.gridBox.Before);
          bool afterEmpty = BorderSegment.NoneBorder.IsEmpty(this.gridBox.After);
          // For each cell the loop sets its top edge, then its left edge, then the right and
          // bottom table edges for the last column and last row. After a whole row,
          // ResolveRowHeight(row - 1) sizes the boundary above that row.
          for (int row = 0; row < this.RowCount; ++row)
          {
            for (int col = 0; col < this.ColumnCountValue; ++col)
            {
              TableLayout.TableGrid.GridCell cell = this.gridRows[row, col];
              TableLayout.TableGrid.GridCell above = this.gridRows[row - 1, col];
              if (row == 0)
              {
                // Top table edge. CollectEdge with isFirst true queues the cell's before border,
                // so that ResolveRowHeight(-1) later gives it half the boundary width.
                this.BuiltGrid.EndEdges[0, col] = !beforeEmpty || cell == null || BorderSegment.NoneBorder.IsEmpty(cell.BoxSpan.Before) ? this.gridBox.Before : cell.BoxSpan.Before.Clone();
                this.BuiltGrid.CollectEdge(cell, null, true);
              }
              else if (cell == null || cell.IsLeading)
              {
                // Interior horizontal edge, handled only under an empty slot or a leading cell. It
                // starts from the cell's own before border, and the cell above replaces it when
                // that cell is trailing, its after border is non-empty and IsAtLeast holds.
                if (cell != null && !BorderSegment.InsetBorder.IsEmpty(cell.BoxSpan.Before))
                {
                  this.BuiltGrid.EndEdges[row, col] = cell.BoxSpan.Before.Clone();
                }
                if (above != null && above.IsTrailing && !BorderSegment.NoneBorder.IsEmpty(above.BoxSpan.After) && above.BoxSpan.After.IsAtLeast(this.BuiltGrid.EndEdges[row, col]))
                {
                  this.BuiltGrid.EndEdges[row, col] = above.BoxSpan.After.Clone();
                }
                if (cell != null || above != null)
                {
                  // Leaves a slot null only when no cell touches it from either side. The null
                  // checks in ResolveRowHeight and UpdateOwnerSides skip such slots.
                  if ((object) this.BuiltGrid.EndEdges[row, col] == null)
                  {
                    this.BuiltGrid.EndEdges[row, col] = BorderSegment.NoneBorder.None;
                  }
                  // Queues the upper cell's after border and sets the lower cell's before border
                  // to zero length, so only the upper side carries the shared edge's width.
                  this.BuiltGrid.CollectEdge(above, cell, false);
                }
              }
              if (col == 0)
              {
                // Left table edge, chosen by the same table-first rule as the top edge. The lower
                // cell's start border gets half the chosen length.
                this.BuiltGrid.StartEdges[row, 0] = !startEmpty || cell == null || BorderSegment.NoneBorder.IsEmpty(cell.BoxSpan.Start) ? this.gridBox.Start : cell.BoxSpan.Start.Clone();
                this.BuiltGrid.SetEdgeLengths(cell, null, this.BuiltGrid.StartEdges[row, 0].Length);
              }
              else if (cell == null || cell.HasContentFlag)
              {
                // Interior vertical edge, handled for empty slots or cells with the content flag.
                // The left neighbour's end border wins when it IsFirstRow, is non-empty and
                // IsAtLeast the current choice.
                if (cell != null && !BorderSegment.NoneBorder.IsEmpty(cell.BoxSpan.Start))
                {
                  this.BuiltGrid.StartEdges[row, col] = cell.BoxSpan.Start.Clone();
                }
                TableLayout.TableGrid.GridCell left = this.gridRows[row, col - 1];
                if (left != null && left.IsFirstRow && !BorderSegment.NoneBorder.IsEmpty(left.BoxSpan.End) && left.BoxSpan.End.IsAtLeast(this.BuiltGrid.StartEdges[row, col]))
                {
                  this.BuiltGrid.StartEdges[row, col] = left.BoxSpan.End.Clone();
                }
                if (cell != null || left != null)
                {
                  if ((object) this.BuiltGrid.StartEdges[row, col] == null)
                  {
                    this.BuiltGrid.StartEdges[row, col] = BorderSegment.NoneBorder.None;
                  }
                  // Splits the edge between both cells. Example: an edge of length 4 gives the
                  // cell's start 2 and the left cell's end 2.
                  this.BuiltGrid.SetEdgeLengths(cell, left, this.BuiltGrid.StartEdges[row, col].Length);
                }
              }
              if (col == this.ColumnCountValue - 1)
              {
                // Right table edge, stored in the extra column slot ColumnCountValue, which exists
                // because StartEdges has Columns + 1 columns.
                this.BuiltGrid.StartEdges[row, this.ColumnCountValue] = !endEmpty || cell == null || BorderSegment.NoneBorder.IsEmpty(cell.BoxSpan.End) ? this.gridBox.End : cell.BoxSpan.End.Clone();
                this.BuiltGrid.SetEdgeLengths(null, cell, this.BuiltGrid.StartEdges[row, this.ColumnCountValue].Length);
              }
              if (row == this.RowCount - 1)
              {
                // Bottom table edge in slot RowCount. It is not queued here, because Finish
                // collects the last row's after borders and resolves that boundary.
                this.BuiltGrid.EndEdges[this.RowCount, col] = !afterEmpty || cell == null || BorderSegment.InsetBorder.IsEmpty(cell.BoxSpan.After) ? this.gridBox.After : cell.BoxSpan.After.Clone();
              }
            }
            // ResolveRowHeight(row - 1) reads EndEdges[row, *], the boundary above this row. For
            // row 0 it passes -1, which halves the queued lengths.
            this.BuiltGrid.ResolveRowHeight(row - 1);
          }
          // Finish has to run last: it resolves the bottom boundary and then derives the table
          // box's four sides from the completed edge arrays and heights.
          this.BuiltGrid.Finish(this.gridRows[this.RowCount - 1]);
        }
      }

      /// <summary>
      /// Rebuilds the bottom boundary below rowIndex after a split. Each column takes its cell's
      /// after border, freshly built from the cell's owner area, or else a fallback: the row's
      /// after border, or the table's when that is empty.
      /// </summary>
      public override void OnSplitRows(int rowIndex)
      {
        if (this.Owner.Element[XslFoSchema.BorderCollapseAttribute].Type == 3)
          return;
        BoxSpacing tableBorders = BoxSpacing.Create((Area) this.table, true, (byte) 0, 4);
        TableLayout.TableGrid.GridRow row = this.gridRows[rowIndex];
        BorderSpecification fallback = BorderSpecification.IsEmpty(row.BoxSpan.After) ? tableBorders.After : row.BoxSpan.After.Clone();
        for (int col = 0; col < this.ColumnCountValue; ++col)
        {
          TableLayout.TableGrid.GridCell cell = this.gridRows[rowIndex, col];
          if (cell != null)
          {
            BoxSpacing cellBorders = BoxSpacing.Create((Area) cell.Owner, true, this.writingMode, 4);
            this.BuiltGrid.EndEdges[rowIndex + 1, col] = BorderSpecification.IsEmpty(cellBorders.After) ? fallback : cellBorders.After.Clone();
          }
          else
          {
            this.BuiltGrid.EndEdges[rowIndex + 1, col] = fallback;
          }
        }
        this.BuiltGrid.AddRowEdges(row);
        // The spec is cloned before its length and style change, so the spec it was taken from
        // stays as it was.
        this.gridBox.After = this.gridBox.After.Clone();
        this.gridBox.After.Length = this.BuiltGrid.RowHeights[rowIndex + 1] / 2.0;
        // Style 7 is set only for a positive width. Example: a width of 3 gives length 1.5 and
        // style 7, and a width of 0 gives style 0.
        this.gridBox.After.Style = this.BuiltGrid.RowHeights[rowIndex + 1] > 0.0 ? (byte) 7 : (byte) 0;
      }

      /// <summary>
      /// Redoes the boundary at rowIndex and, when a following row exists, the one at rowIndex + 1.
      /// Each boundary gets its default before border from the row and table, or from a repeated
      /// header row when headerIndex is set.
      /// </summary>
      public override void OnSplit(int rowIndex)
      {
        if (this.Owner.Element[XslFoSchema.BorderCollapseAttribute].Type == 3)
          return;
        BoxSpacing tableBorders = BoxSpacing.Create((Area) this.table, true, (byte) 0, 4);
        TableLayout.TableGrid.GridRow row = this.gridRows[rowIndex];
        TableLayout.TableGrid.GridRow header = null;
        TableLayout.TableGrid.GridRow next = rowIndex + 1 < this.RowCount ? this.gridRows[rowIndex + 1] : null;
        BorderSpecification before = null;
        BorderSpecification nextBefore = null;
        BorderSpecification candidate;
        if (this.headerIndex == -1)
        {
          before = BorderSpecification.IsEmpty(row.BoxSpan.Before) ? tableBorders.Before : row.BoxSpan.Before.Clone();
        }
        else
        {
          header = this.gridRows[this.headerIndex];
          BorderSpecification extra = (row.BoxSpan as BoxSpacing.ExtendedBox).ExtraBefore.Clone();
          candidate = extra;
          before = BorderSpecification.IsEmpty(extra) ? (tableBorders as BoxSpacing.ExtendedBox).ExtraBefore.Clone() : candidate.Clone();
          if (header != null)
          {
            candidate = (header.BoxSpan as BoxSpacing.ExtendedBox).ExtraBefore;
            if (candidate.IsAtLeast(before))
              before = candidate;
          }
        }
        BorderSpecification nextCandidate;
        if (next != null)
        {
          BorderSpecification extra = (next.BoxSpan as BoxSpacing.ExtendedBox).ExtraBefore.Clone();
          nextCandidate = extra;
          nextBefore = BorderSpecification.IsEmpty(extra) ? (tableBorders as BoxSpacing.ExtendedBox).ExtraBefore.Clone() : nextCandidate.Clone();
          nextCandidate = (row.BoxSpan as BoxSpacing.ExtendedBox).ExtraBefore.Clone();
          if (nextCandidate.IsAtLeast(before))
            nextBefore = nextCandidate;
        }
        // Separate pending list for the rowIndex + 1 boundary, so its specs are not resolved
        // together with the rowIndex specs held in PendingEdges.
        ArrayList arrayList = new ArrayList();
        for (int col = 0; col < this.ColumnCountValue; ++col)
        {
          TableLayout.TableGrid.GridCell cell = this.gridRows[rowIndex, col];
          TableLayout.TableGrid.GridCell headerCell = header != null ? this.gridRows[this.headerIndex, col] : null;
          TableLayout.TableGrid.GridCell nextCell = next != null ? this.gridRows[rowIndex + 1, col] : null;
          // Clears both slots so that the null checks below can tell whether any candidate border
          // has been chosen yet.
          this.BuiltGrid.EndEdges[rowIndex, col] = null;
          if (next != null)
          {
            this.BuiltGrid.EndEdges[rowIndex + 1, col] = null;
          }
          if (cell != null)
          {
            // Rebuilds the cell's before and after borders from its owner area, discarding the
            // halving and zeroing applied to them earlier by Resolve.
            BoxSpacing cellBorders = BoxSpacing.Create((Area) cell.Owner, true, this.writingMode, 4);
            cell.BoxSpan.Before = cellBorders.Before;
            cell.BoxSpan.After = cellBorders.After;
          }
          if (headerCell != null)
          {
            BoxSpacing cellBorders = BoxSpacing.Create((Area) headerCell.Owner, true, this.writingMode, 4);
            headerCell.BoxSpan.After = cellBorders.After;
          }
          if (nextCell != null)
          {
            BoxSpacing cellBorders = BoxSpacing.Create((Area) nextCell.Owner, true, this.writingMode, 4);
            nextCell.BoxSpan.Before = cellBorders.Before;
          }
          if (cell != null && !BorderSpecification.IsEmpty(cell.BoxSpan.Before))
          {
            this.BuiltGrid.EndEdges[rowIndex, col] = cell.BoxSpan.Before.Clone();
          }
          if (headerCell != null && !BorderSpecification.IsEmpty(headerCell.BoxSpan.After) && headerCell.BoxSpan.After.IsAtLeast(this.BuiltGrid.EndEdges[rowIndex, col]))
          {
            this.BuiltGrid.EndEdges[rowIndex, col] = headerCell.BoxSpan.After.Clone();
          }
          // The default before border fills an empty slot when there is no header, or when a cell
          // sits on either side of the edge.
          if ((object) this.BuiltGrid.EndEdges[rowIndex, col] == null)
          {
            if (header == null || cell != null || headerCell != null)
            {
              this.BuiltGrid.EndEdges[rowIndex, col] = before;
            }
          }
          // With a header, the header cell's after border is queued and the cell's before border
          // zeroed. Without one, the cell's before border is queued as a top edge.
          if (header != null)
          {
            this.BuiltGrid.CollectEdge(headerCell, cell, false);
          }
          else
          {
            this.BuiltGrid.CollectEdge(cell, null, true);
          }
          if (next != null)
          {
            if (nextCell == null || nextCell.IsLeading)
            {
              if (nextCell != null && !BorderSpecification.IsEmpty(nextCell.BoxSpan.Before))
              {
                this.BuiltGrid.EndEdges[rowIndex + 1, col] = nextCell.BoxSpan.Before.Clone();
              }
              if (cell != null && cell.IsTrailing && !BorderSpecification.IsEmpty(cell.BoxSpan.After) && cell.BoxSpan.After.IsAtLeast(this.BuiltGrid.EndEdges[rowIndex + 1, col]))
              {
                this.BuiltGrid.EndEdges[rowIndex + 1, col] = cell.BoxSpan.After.Clone();
              }
              if (cell != null || nextCell != null)
              {
                if ((object) this.BuiltGrid.EndEdges[rowIndex + 1, col] == null)
                {
                  this.BuiltGrid.EndEdges[rowIndex + 1, col] = nextBefore;
                }
                this.BuiltGrid.CollectEdge(cell, nextCell, false, arrayList);
              }
            }
          }
        }
        // Without a header, edgeRow -1 gives half-length specs and sets Heights[0]. With a header,
        // rowIndex - 1 sets Heights[rowIndex].
        this.BuiltGrid.ResolveRowHeight(header == null ? -1 : rowIndex - 1);
        if (next != null)
        {
          // Resolves the next boundary with its own list. ResolveRowHeight always clears
          // PendingEdges, not the list it is given.
          this.BuiltGrid.ResolveRowHeight(rowIndex, arrayList);
        }
        this.gridBox.Before = this.gridBox.Before.Clone();
        // The table's before side becomes half the width resolved at rowIndex. Copying that width
        // into RowHeights[0] makes the first boundary match the split.
        this.gridBox.Before.Length = this.BuiltGrid.RowHeights[rowIndex] / 2.0;
        this.gridBox.Before.Style = this.BuiltGrid.RowHeights[rowIndex] > 0.0 ? (byte) 7 : (byte) 0;
        this.BuiltGrid.RowHeights[0] = this.BuiltGrid.RowHeights[rowIndex];
        // Redoes the table's bottom boundary from the last row after the top has changed.
        this.OnSplitRows(this.RowCount - 1);
      }

      /// <summary>
      /// Rows are built with the builder's writing mode and mode value 4, the same value passed to
      /// BoxSpacing.Create for cells.
      /// </summary>
      protected override TableLayout.TableGrid.GridRow CreateRow(FoElement row, TableLayout.TableGrid.GridRowGroup group)
      {
        return new TableLayout.TableGrid.GridRow(row, group, this.writingMode, (byte) 4);
      }

      public CollapsedBorderBox.BorderGrid Grid
      {
        get
        {
          return this.BuiltGrid;
        }
      }
    }

    /// <summary>
    /// Grid cell that owns a StartSpaceArea and keeps its border spacing in BoxSpan.
    /// </summary>
    public class BorderCell : TableColumnArea.ColumnCell
    {

      public BorderCell(FoElement element, Area area, byte mode)
        : base(element, area, mode)
      {
      }

      public override void Init(Area area, byte mode)
      {
        // The owner area is created first because BoxSpan is computed from it.
        this.ownerCell = new StartSpaceArea(area, this.Element, area.Properties.Context);
        this.BoxSpan = BoxSpacing.Create((Area) this.ownerCell, true, mode, (byte) 4);
      }

      /// <summary>
      /// Shallow copy. CellSpan keeps the source's spacing object, so widening it also widens the
      /// source's, while BoxSpan gets its own clone. The copy is marked non-origin, so
      /// SetEdgeLengths also widens its CellSpan.
      /// </summary>
      public override TableLayout.TableGrid.GridCell Clone()
      {
        CollapsedBorderBox.BorderCell copy = this.MemberwiseClone() as CollapsedBorderBox.BorderCell;
        copy.CellSpan = copy.BoxSpan;
        copy.BoxSpan = copy.BoxSpan.Clone();
        copy.IsOrigin = false;
        copy.hasContent = false;
        copy.isBreakable = false;
        copy.isEditable = false;
        copy.isSpanEnd = false;
        return copy;
      }
    }

    /// <summary>
    /// Resolved edge store. ColumnEdges holds Rows × (Columns + 1) vertical edges, RowEdges holds
    /// (Rows + 1) × Columns horizontal edges, and Heights holds Rows + 1 boundary widths.
    /// </summary>
    public class BorderGrid
    {

      protected int Columns;
      protected int Rows;
      protected BorderSpecification[,] ColumnEdges;
      protected BorderSpecification[,] RowEdges;
      protected double[] Heights;
      protected bool[,] Seen;
      protected BoxSpacing Owner;
      /// <summary>
      /// Border specs queued by CollectEdge that are waiting for ResolveRowHeight to give them
      /// their boundary's width.
      /// </summary>
      protected ArrayList PendingEdges;

      public int ColumnCount
      {
        get
        {
          return this.Columns;
        }
      }

      public int RowCount
      {
        get
        {
          return this.Rows;
        }
      }

      public BorderSpecification[,] StartEdges
      {
        get
        {
          return this.ColumnEdges;
        }
        set
        {
          this.ColumnEdges = value;
        }
      }

      public BorderSpecification[,] EndEdges
      {
        get
        {
          return this.RowEdges;
        }
        set
        {
          this.RowEdges = value;
        }
      }

      public double[] RowHeights
      {
        get
        {
          return this.Heights;
        }
        set
        {
          this.Heights = value;
        }
      }

      public bool[,] SeenEdges
      {
        get
        {
          return this.Seen;
        }
        set
        {
          this.Seen = value;
        }
      }

      public BoxSpacing OwnerBorder
      {
        get
        {
          return this.Owner;
        }
      }

      public BorderGrid(int columnCount, int rowCount, BoxSpacing owner)
      {
        this.Columns = columnCount;
        this.Rows = rowCount;
        // The arrays are created with the NoneBorder element type. Through array covariance,
        // stores into them must be NoneBorder instances or the runtime throws
        // ArrayTypeMismatchException.
        this.ColumnEdges = new BorderSegment.NoneBorder[this.Rows, this.Columns + 1];
        this.RowEdges = new BorderSegment.NoneBorder[this.Rows + 1, this.Columns];
        this.Heights = new double[this.Rows + 1];
        this.Owner = owner;
        this.PendingEdges = new ArrayList();
      }

      /// <summary>
      /// Sets the leading cell's start and the trailing cell's end to half the length with style 7.
      /// Non-origin cells also grow CellSpan to at least that half. Example: length 3 gives 1.5,
      /// and a CellSpan of 2 stays 2.
      /// </summary>
      public void SetEdgeLengths(TableLayout.TableGrid.GridCell leading, TableLayout.TableGrid.GridCell trailing, double length)
      {
        if (leading != null)
        {
          leading.BoxSpan.Start.Style = (byte) 7;
          leading.BoxSpan.Start.Length = length / 2.0;
          if (!leading.IsOrigin)
          {
            leading.CellSpan.Start.Length = Math.Max(leading.CellSpan.Start.Length, length / 2.0);
          }
        }
        if (trailing != null)
        {
          trailing.BoxSpan.End.Style = (byte) 7;
          trailing.BoxSpan.End.Length = length / 2.0;
          if (!trailing.IsOrigin)
          {
            trailing.CellSpan.End.Length = Math.Max(trailing.CellSpan.End.Length, length / 2.0);
          }
        }
      }

      /// <summary>
      /// AddRowEdges must come first, because it fills Heights[Rows], which UpdateOwnerBeforeAfter
      /// reads.
      /// </summary>
      public void Finish(TableLayout.TableGrid.GridRow row)
      {
        this.AddRowEdges(row);
        this.UpdateOwnerSides();
        this.UpdateOwnerBeforeAfter();
      }

      /// <summary>
      /// Queues every after border of the given row, then resolves the bottom boundary at index
      /// Rows.
      /// </summary>
      public void AddRowEdges(TableLayout.TableGrid.GridRow row)
      {
        for (int index = 0; index < row.Cells.Count; ++index)
        {
          this.CollectEdge(row.Cells[index] as TableLayout.TableGrid.GridCell, null, false);
        }
        this.ResolveRowHeight(this.Rows - 1);
      }

      /// <summary>
      /// Takes the widest left and right edges over all rows and halves them for the owner box.
      /// Example: left edges 2 and 4 give a start length of 2.
      /// </summary>
      protected void UpdateOwnerSides()
      {
        double startWidth = 0.0;
        double endWidth = 0.0;
        for (int index = 0; index < this.Rows; ++index)
        {
          if ((object) this.ColumnEdges[index, 0] != null)
          {
            startWidth = Math.Max(startWidth, this.ColumnEdges[index, 0].Length);
          }
          if ((object) this.ColumnEdges[index, this.Columns] != null)
          {
            endWidth = Math.Max(endWidth, this.ColumnEdges[index, this.Columns].Length);
          }
        }
        this.Owner.Start = this.Owner.Start.Clone();
        this.Owner.Start.Length = startWidth / 2.0;
        this.Owner.Start.Style = startWidth > 0.0 ? (byte) 7 : (byte) 0;
        this.Owner.End = this.Owner.End.Clone();
        this.Owner.End.Length = endWidth / 2.0;
        this.Owner.End.Style = endWidth > 0.0 ? (byte) 7 : (byte) 0;
      }

      /// <summary>
      /// The owner's before and after sides come from the first and last boundary widths, each
      /// halved, with style 0 when a width is zero.
      /// </summary>
      protected void UpdateOwnerBeforeAfter()
      {
        this.Owner.Before = this.Owner.Before.Clone();
        this.Owner.Before.Length = this.Heights[0] / 2.0;
        this.Owner.Before.Style = this.Heights[0] > 0.0 ? (byte) 7 : (byte) 0;
        this.Owner.After = this.Owner.After.Clone();
        this.Owner.After.Length = this.Heights[this.Rows] / 2.0;
        this.Owner.After.Style = this.Heights[this.Rows] > 0.0 ? (byte) 7 : (byte) 0;
      }

      /// <summary>
      /// With isFirst set, queues the upper cell's before border as the top boundary. Otherwise it
      /// queues the upper cell's after border and zeroes the lower cell's before border. A non-null
      /// target replaces PendingEdges.
      /// </summary>
      public void CollectEdge(TableLayout.TableGrid.GridCell upper, TableLayout.TableGrid.GridCell lower, bool isFirst, ArrayList target)
      {
        ArrayList arrayList = target == null ? this.PendingEdges : target;
        if (isFirst)
        {
          if (upper != null)
          {
            arrayList.Add((object) upper.BoxSpan.Before);
          }
        }
        else
        {
          if (upper != null)
            arrayList.Add((object) upper.BoxSpan.After);
          if (lower != null)
          {
            lower.BoxSpan.Before.Length = 0.0;
            lower.BoxSpan.Before.Style = (byte) 0;
          }
        }
      }

      public void CollectEdge(TableLayout.TableGrid.GridCell upper, TableLayout.TableGrid.GridCell lower, bool isFirst)
      {
        this.CollectEdge(upper, lower, isFirst, null);
      }

      /// <summary>
      /// Width is the longest non-null edge at boundary edgeRow + 1. Each queued spec gets that
      /// width, halved when edgeRow is -1. Example: edges 1, 3 and null give 3, or 1.5 for the top
      /// boundary.
      /// </summary>
      public void ResolveRowHeight(int edgeRow, ArrayList target)
      {
        double width = 0.0;
        int col;
        for (col = 0; col < this.Columns; ++col)
        {
          if ((object) this.RowEdges[edgeRow + 1, col] != null)
          {
            width = Math.Max(width, this.RowEdges[edgeRow + 1, col].Length);
          }
        }
        ArrayList arrayList = target == null ? this.PendingEdges : target;
        foreach (BorderSpecification edge in arrayList)
        {
          edge.Length = edgeRow == -1 ? width / 2.0 : width;
          edge.Style = width > 0.0 ? (byte) 7 : (byte) 0;
        }
        // Stores the full width, not the half, which is why callers divide Heights values by 2.
        this.Heights[edgeRow + 1] = width;
        this.PendingEdges.Clear();
      }

      public void ResolveRowHeight(int edgeRow)
      {
        this.ResolveRowHeight(edgeRow, null);
      }
    }
  }
}
