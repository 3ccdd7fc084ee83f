using System;
using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Formatting.Contents.Fo
{
  using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
  using ColumnLayoutState = Dalronia.Formatting.Layout.LayoutBox.ColumnLayoutState;

  /// <summary>
  /// The table of the box layout (gen A, the XSL-FO path): the children of a table's
  /// <see cref="ContentElement"/>, filled part by part and row by row by the formatters
  /// (SwitchPart, BeginRow, AddCell, Flush) and read by LayoutBox under its own names. It is the
  /// twin of Contents.TableContent (gen B), whose cells hold the other generation's content.
  /// </summary>
  internal class TableContent : ICollection<ContentElement>
  {
    /// <summary>
    /// Table cell. Made by <see cref="AddCell"/>; the same cell stands in every slot it covers.
    /// </summary>
    public class TableCell
    {
      public TableCell(int row, int column, int rowSpan, int columnSpan, ContentElement content)
      {
        this.row = row;
        this.column = column;
        this.columnSpan = columnSpan;
        this.rowSpan = rowSpan;
        this.content = content;
      }

      /// <summary>A cell of the given part (the table position rebuilds header cells so).</summary>
      public TableCell(int row, int column, int rowSpan, int columnSpan, ContentElement content, ContentLayout part)
        : this(row, column, rowSpan, columnSpan, content)
      {
        this.part = part;
      }

      public ContentLayout Part
      {
        get { return part; }
      }
      private readonly ContentLayout part = ContentLayout.Body;

      /// <summary>Row number within its part.</summary>
      public int Row
      {
        get { return row; }
        set { row = value; }
      }
      private int row;

      public int Column
      {
        get { return column; }
      }
      private readonly int column;
      public int StartColumn { get { return column; } }

      public int ColumnSpan
      {
        get { return columnSpan; }
        set { columnSpan = value; }
      }
      private int columnSpan;
      public int ColSpan { get { return columnSpan; } set { columnSpan = value; } }
      public int Span { get { return columnSpan; } set { columnSpan = value; } }

      public int RowSpan
      {
        get { return rowSpan; }
        set { rowSpan = value; }
      }
      private int rowSpan;

      /// <summary>
      /// The cell's content; a transparent formatter replaces it by the node it resolves to
      /// (LayoutBox.RepeatedParts: Cell.Node = Options.ResolveNode(Cell.Node)).
      /// </summary>
      public ContentElement Content
      {
        get { return content; }
      }
      private ContentElement content;
      public ContentElement Node { get { return content; } set { content = value; } }
      public ContentElement Element { get { return content; } }

      /// <summary>
      /// The narrowest and the widest width of the cell's content, measured once per table with
      /// the spacing and borders the cell carries (NaN until measured).
      /// </summary>
      public double MinWidth;
      public double MaxWidth;
      public double MinContentWidth { get { return MinWidth; } set { MinWidth = value; } }
      public double MaxContentWidth { get { return MaxWidth; } set { MaxWidth = value; } }

      public LengthAttribute Width
      {
        get { return width; }
        set { width = value; }
      }
      private LengthAttribute width;

      public CellVerticalAlign VerticalAlign
      {
        get { return verticalAlign; }
        set { verticalAlign = value; }
      }
      private CellVerticalAlign verticalAlign;
      public CellVerticalAlign VerticalAlignment { get { return verticalAlign; } set { verticalAlign = value; } }

      public override string ToString()
      {
        return string.Format("({0}:{1}, {2}:{3})", row, rowSpan, column, columnSpan);
      }
    }

    /// <summary>
    /// The borders a cell's own element specifies, stored for every slot the cell covers.
    /// </summary>
    public class CellBorder
    {
      readonly IMutableSideValues<Border> border;

      public CellBorder(IMutableSideValues<Border> border)
      {
        this.border = border;
      }

      public IMutableSideValues<Border> Border
      {
        get { return border; }
      }

      /// <summary>
      /// The inner borders at the cell's before and after edges where they differ from Border
      /// (may stay null; a null edge is ignored).
      /// </summary>
      public Border BeforeEdge;
      public Border AfterEdge;
    }

    /// <summary>
    /// A table-column: its first column, the columns it spans, its width and its borders.
    /// </summary>
    public class CellSlot
    {
      readonly int column;
      readonly int span;
      readonly LengthAttribute width;
      readonly IMutableSideValues<Border> border;
      readonly IXmlNode element;

      public CellSlot(int column, int span, LengthAttribute width, IMutableSideValues<Border> border, IXmlNode element)
      {
        this.column = column;
        this.span = span;
        this.width = width;
        this.border = border;
        this.element = element;
      }

      public int StartColumn { get { return column; } }
      public int Span { get { return span; } }
      public int ColSpan { get { return span; } }
      public LengthAttribute Width { get { return width; } }
      public IMutableSideValues<Border> Border { get { return border; } }
      public IXmlNode Element { get { return element; } }

      /// <summary>The background style of the element, built by the formatter's style builder (null: none).</summary>
      public Dalronia.Xml.Styles.Style CreateXmlContent(ContentLayoutBase options)
      {
        return CreateStyle(options, element);
      }
    }

    /// <summary>
    /// A column group: its first column, the columns it spans, its borders and its element;
    /// every column of the group points at it.
    /// </summary>
    public class GridSpanRow
    {
      readonly int column;
      readonly int span;
      readonly IMutableSideValues<Border> border;
      readonly IXmlNode element;

      public GridSpanRow(int column, int span, IMutableSideValues<Border> border, IXmlNode element)
      {
        this.column = column;
        this.span = span;
        this.border = border;
        this.element = element;
      }

      public int StartColumn { get { return column; } }
      public int Span { get { return span; } }
      public IMutableSideValues<Border> Border { get { return border; } }
      public IXmlNode Element { get { return element; } }

      /// <summary>The background style of the element, built by the formatter's style builder (null: none).</summary>
      public Dalronia.Xml.Styles.Style CreateXmlContent(ContentLayoutBase options)
      {
        return CreateStyle(options, element);
      }
    }

    /// <summary>
    /// A row group (table-header, table-body, table-footer): its first row, its row count and
    /// its borders; every row of the group points at it.
    /// </summary>
    public class RowSpan
    {
      readonly int row;
      readonly int span;
      readonly IMutableSideValues<Border> border;
      readonly IXmlNode element;

      public RowSpan(int row, int span, IMutableSideValues<Border> border, IXmlNode element)
      {
        this.row = row;
        this.span = span;
        this.border = border;
        this.element = element;
      }

      public int StartRow { get { return row; } }
      public int Span { get { return span; } }
      public IMutableSideValues<Border> Border { get { return border; } }
      public IXmlNode Element { get { return element; } }

      /// <summary>The background style of the element, built by the formatter's style builder (null: none).</summary>
      public Dalronia.Xml.Styles.Style CreateXmlContent(ContentLayoutBase options)
      {
        return CreateStyle(options, element);
      }
    }

    /// <summary>
    /// A row: its borders, the separated-border spacing (horizontal and vertical; NaN when the
    /// borders collapse) and its keep rules.
    /// </summary>
    public class ColumnEntry
    {
      readonly IMutableSideValues<Border> border;
      readonly double horizontalSpacing;
      readonly double verticalSpacing;
      readonly IXmlNode element;

      public ColumnEntry(IMutableSideValues<Border> border, double horizontalSpacing, double verticalSpacing, IXmlNode element)
      {
        this.border = border;
        this.horizontalSpacing = horizontalSpacing;
        this.verticalSpacing = verticalSpacing;
        this.element = element;
      }

      public IMutableSideValues<Border> Border { get { return border; } }
      public IXmlNode Element { get { return element; } }

      /// <summary>The background style of the element, built by the formatter's style builder (null: none).</summary>
      public Dalronia.Xml.Styles.Style CreateXmlContent(ContentLayoutBase options)
      {
        return CreateStyle(options, element);
      }

      public double HorizontalSpacing { get { return horizontalSpacing; } }
      public double InlineSpacing { get { return horizontalSpacing; } }
      public double BorderSpacing { get { return horizontalSpacing; } }
      public double BorderAfter { get { return horizontalSpacing; } }

      public double VerticalSpacing { get { return verticalSpacing; } }
      public double BlockSpacing { get { return verticalSpacing; } }
      public double SpacerSize { get { return verticalSpacing; } }
      public double BorderBefore { get { return verticalSpacing; } }

      /// <summary>
      /// True when the row keeps its borders apart (separated borders: a spacing is set). Such
      /// a row draws its own cell borders and takes half the spacing on each side.
      /// </summary>
      public bool SeparateBorders
      {
        get { return !double.IsNaN(horizontalSpacing); }
      }
      public bool IsSpacer { get { return SeparateBorders; } }
      public bool HFRow { get { return SeparateBorders; } }
      public bool HasBorder { get { return SeparateBorders; } }
      public bool IsPainted { get { return SeparateBorders; } }

      public LengthSpec KeepBefore;
      public LengthSpec KeepAfter;
      public LengthSpec KeepTogether;
      public LengthSpec KeepWithPrevious { get { return KeepBefore; } }
      public LengthSpec KeepWithNext { get { return KeepAfter; } }
    }

    /// <summary>
    /// How the columns (WidthMode) and the rows (VerticalMode) share their borders: Default keeps
    /// them apart, Shrinkable (= Collapsed) collapses the borders of neighbouring cells.
    /// </summary>
    public enum ColumnWidthMode
    {
      Default,
      Shrinkable,
      Collapsed = Shrinkable,
      Proportional = Default,
    }

    /// <summary>VerticalMode under the name the border painter reads it by: Centered = collapsed.</summary>
    public enum LinePlacementMode
    {
      Default,
      Centered,
    }

    /// <summary>
    /// The style an element of the table (row, row group, column, column group) gives its
    /// background: the formatter's style builder applied to the element, as a box does for its
    /// own element (LayoutBox.CreateXmlContent).
    /// </summary>
    internal static Dalronia.Xml.Styles.Style CreateStyle(ContentLayoutBase options, IXmlNode element)
    {
      Dalronia.Xml.Styles.Style.ElementStyleBuilder builder = options.CreateSchema();
      if (builder != null && element != null && builder.Apply(element))
      {
        return builder.Create();
      }
      return null;
    }

    // Each part keeps its own grid; a cell spanning several slots stands in every slot it covers.
    readonly Dalronia.Collections.DynamicArray2D<TableCell> bodyCells = new Dalronia.Collections.DynamicArray2D<TableCell>();
    private Dalronia.Collections.CellGrid<TableCell> headCells;
    private Dalronia.Collections.CellGrid<TableCell> footCells;
    private Dalronia.Collections.DynamicArray2D<TableCell> currentCells;
    // One entry per closed part, in part order: that part's row count (for a repeated body only
    // the rows that segment added).
    private readonly List<int> groupRowCounts = new List<int>();
    private bool inBody = false;

    private readonly List<IXmlNode> rowElements = new List<IXmlNode>();

    // -1 lets the first BeginRow of a part land on row 0; a currentPart of -1 means no part has
    // been entered yet, so the first SwitchPart records nothing.
    private int currentRow = -1;
    private int currentColumn = 0;
    private ContentLayout currentPart = (ContentLayout)(-1);

    private int rangeStart = 0;
    // The BeginRow calls still needed before the current body row range may close. A cell
    // spanning rows raises it, so all the rows it covers stay in one range.
    private int pendingRows = 0;
    private readonly List<TextSpan> rowRanges = new List<TextSpan>();
    private List<TextSpan> currentRanges;
    private bool rangeClosed = false;

    private int headCellCount = 0;
    private int bodyCellCount = 0;
    private int footCellCount = 0;
    private int cellCount = 0;

    private int columnCount = 0;
    private int headRows = 0;
    private int bodyRows = 0;
    private int footRows = 0;
    private int rowLimit = -1;

    /// <summary>
    /// Closes the current row and starts the next one with the given row node.
    /// </summary>
    public void BeginRow(IXmlNode node)
    {
      // A range closes only when pendingRows reaches zero inside a body, so a cell at row 0 with
      // rowSpan 3 keeps its rows in one range TextSpan(0, 3).
      pendingRows--;
      if ((pendingRows == 0) && (currentRow != -1) && (inBody))
      {
        if (!rangeClosed)
        {
          currentRanges.Add(new TextSpan(rangeStart, (currentRow - rangeStart) + 1));
        }
        rangeStart = currentRow + 1;
      }
      rangeClosed = false;

      currentRow++;
      rowElements.Add(node);
      currentColumn = 0;
    }

    /// <summary>
    /// Switches to a new table part (Head, Body or Foot); a body may be entered again.
    /// </summary>
    public void SwitchPart(ContentLayout part)
    {
      if ((!rangeClosed) && (inBody))
      {
        currentRanges.Add(new TextSpan(rangeStart, (currentRow - rangeStart) + 1));
        rangeClosed = true;
      }
      // A row span reaching past the part's last row is cut back to it.
      if (currentRow + 1 < rowLimit)
      {
        rowLimit = currentRow + 1;
        for (int i = 0; i < columnCount; i++)
        {
          TableCell cell = currentCells[rowLimit - 1, i];
          if (cell != null)
          {
            cell.RowSpan = rowLimit - cell.Row;
          }
        }
      }
      switch (currentPart)
      {
        case ContentLayout.Head:
          groupRowCounts.Add(rowLimit);
          headRows = rowLimit;
          headCellCount = cellCount;
          break;
        case ContentLayout.Body:
          groupRowCounts.Add(rowLimit - bodyRows);
          bodyRows = rowLimit;
          bodyCellCount = cellCount;
          break;
        case ContentLayout.Foot:
          groupRowCounts.Add(rowLimit);
          footRows = rowLimit;
          footCellCount = cellCount;
          break;
      }

      switch (part)
      {
        case ContentLayout.Head:
          if (headCells != null) throw new InvalidOperationException("Dublicate header.");
          if (bodyRows > 0) throw new InvalidOperationException("Invalid order of table parts (head after body).");
          inBody = false;
          headCells = new Dalronia.Collections.CellGrid<TableCell>();
          currentRow = -1;
          currentCells = headCells;
          rowLimit = 0;
          cellCount = 0;
          break;
        case ContentLayout.Body:
          if (footRows > 0) throw new InvalidOperationException("Invalid order of table parts (body after foot).");
          inBody = true;
          currentCells = bodyCells;
          rowLimit = bodyRows;
          currentRow = bodyRows - 1;
          currentRanges = rowRanges;
          cellCount = bodyCellCount;
          break;
        case ContentLayout.Foot:
          if (footCells != null) throw new InvalidOperationException("Dublicate footer.");
          inBody = false;
          footCells = new Dalronia.Collections.CellGrid<TableCell>();
          currentRow = -1;
          currentCells = footCells;
          rowLimit = 0;
          cellCount = 0;
          break;
      }
      currentPart = part;
      // AddCell throws until BeginRow starts a row.
      currentColumn = -1;
      pendingRows = 1;
    }

    /// <summary>
    /// SwitchPart under the Word table driver's name (SectionFormatter.7): a header row switches
    /// to the head part before any row is added, the other rows to the body.
    /// </summary>
    public void SetMode(ContentLayout part)
    {
      SwitchPart(part);
    }

    /// <summary>The part rows are being added to.</summary>
    public ContentLayout Mode
    {
      get { return currentPart; }
    }

    /// <summary>The rows of the head part, which the body's enumeration does not reach (read after Flush).</summary>
    public int PendingRows
    {
      get { return headRows; }
    }

    /// <summary>
    /// Extends the current row range by one row (the Word table driver closes a row that holds a
    /// hidden cell so; gen B's twin is Contents.TableContent.BeginGroup). It needs a body part with
    /// a range already recorded; rangeClosed keeps the next BeginRow from adding the range again.
    /// </summary>
    public void CloseRow()
    {
      pendingRows = 1;
      currentRanges[currentRanges.Count - 1].Length++;
      rangeStart++;
      rangeClosed = true;
    }

    /// <summary>
    /// Completes the table: records the last part's rows and cells.
    /// </summary>
    public void Flush()
    {
      SwitchPart((ContentLayout)(-1));
    }

    /// <summary>
    /// Adds a cell at the first free run of columnSpan columns from CurrentColumn in the current
    /// row; it covers rowSpan rows (0 counts as 1).
    /// </summary>
    public TableCell AddCell(ContentElement content, int rowSpan, int columnSpan)
    {
      if (currentColumn == -1) throw new InvalidOperationException(
        "Call StartNewRow() firstly.");
      int column = currentColumn;
      while (currentColumn - column < columnSpan)
      {
        if (currentCells[currentRow, currentColumn] != null)
        {
          column = currentColumn + 1;
        }
        currentColumn++;
      }
      TableCell cell = new TableCell(currentRow, column, rowSpan, columnSpan, content);
      if (columnSpan == 0)
      {
        currentColumn = column + 1;
        pendingRows = int.MaxValue;
      }
      else
      {
        pendingRows = Math.Max(rowSpan, pendingRows);
      }

      if (rowSpan == 0) rowSpan = 1;
      columnCount = Math.Max(columnCount, currentColumn);
      rowLimit = Math.Max(rowLimit, currentRow + rowSpan);
      for (int r = 0; r < rowSpan; r++)
      {
        for (int c = column; c < currentColumn; c++)
        {
          currentCells[currentRow + r, c] = cell;
        }
      }

      cellCount++;

      return cell;
    }

    public int CurrentColumn
    {
      get { return currentColumn; }
      set { currentColumn = value; }
    }

    /// <summary>The row of the current part that cells are added to.</summary>
    public int CurrentRow
    {
      get { return currentRow; }
    }

    /// <summary>
    /// Leaves the current slot of the row empty (a sheet cell without content) and moves on.
    /// </summary>
    public void AddEmptyCell()
    {
      currentColumn++;
    }

    /// <summary>Puts a cell into a body slot (a cell spanning down is set into each row it covers).</summary>
    public void SetCell(int row, int column, TableCell cell)
    {
      this[row, column] = cell;
    }

    /// <summary>
    /// Writes a cell into the current part at the current row (a merged Word cell widened over
    /// the slots after it); the column advances only when the write lands exactly on it.
    /// </summary>
    public TableCell this[int column]
    {
      set
      {
        if (column == currentColumn) currentColumn++;
        currentCells[currentRow, column] = value;
      }
    }

    /// <summary>The cell of the body at a body-relative row.</summary>
    public TableCell this[int row, int column]
    {
      get { return bodyCells[row, column]; }
      set { bodyCells[row, column] = value; }
    }

    /// <summary>
    /// The cell at a table row (header rows first, then body, then footer rows); offset gets
    /// the first table row of the cell's part, so cell.Row + offset is the cell's table row.
    /// </summary>
    public TableCell FindCell(int row, int column, out int offset)
    {
      return GetCell(row, column, out offset);
    }

    public TableCell GetCell(int row, int column, out int offset)
    {
      offset = 0;
      if (row < headRows && headRows > 0)
      {
        return headCells[row, column];
      }
      row -= headRows;
      offset += headRows;
      if (row < bodyRows && bodyRows > 0)
      {
        return bodyCells[row, column];
      }
      row -= bodyRows;
      offset += bodyRows;
      return footCells[row, column];
    }

    /// <summary>The cell at a row of the given part (rows relative to the part).</summary>
    public TableCell GetCell(int row, int column, ContentLayout part)
    {
      switch (part)
      {
        case ContentLayout.Head:
          return headCells[row, column];
        case ContentLayout.Foot:
          return footCells[row, column];
        default:
          return bodyCells[row, column];
      }
    }

    public TableCell GetPartCell(int row, int column, ContentLayout part)
    {
      return GetCell(row, column, part);
    }

    public int Columns
    {
      get { return columnCount; }
    }

    /// <summary>The grids of the body, the header and the footer rows.</summary>
    public Dalronia.Collections.DynamicArray2D<TableCell> Contents { get { return bodyCells; } }
    public Dalronia.Collections.CellGrid<TableCell> HeaderCells { get { return headCells; } }
    public Dalronia.Collections.CellGrid<TableCell> FooterCells { get { return footCells; } }

    // The row counts of the three parts.
    public int HeaderRows { get { return headRows; } }
    public int HeaderRowCount { get { return headRows; } }
    public int HeaderCount { get { return headRows; } }
    public int BodyRows { get { return bodyRows; } }
    public int BodyRowCount { get { return bodyRows; } }
    public int RowCount { get { return bodyRows; } }
    public int FooterRows { get { return footRows; } }
    public int FooterRowCount { get { return footRows; } }
    public int FooterCount { get { return footRows; } }

    /// <summary>
    /// The table row of a body row's first slot: body rows follow the header rows (the cell
    /// layout's twin adds HeaderRows to a cell's body row).
    /// </summary>
    public int RowOffset { get { return headRows; } }

    /// <summary>The row count of each part, in part order (see SwitchPart).</summary>
    public List<int> GroupRowCounts { get { return groupRowCounts; } }
    public List<int> GroupSizes { get { return groupRowCounts; } }

    /// <summary>The body's row ranges that must stay together (rows joined by row spans).</summary>
    public List<TextSpan> RowRanges { get { return rowRanges; } }

    /// <summary>The row nodes, one per row, in table order.</summary>
    public List<IXmlNode> ColumnElements { get { return rowElements; } }
    public List<IXmlNode> RowElements { get { return rowElements; } }

    #region Formatting

    /// <summary>
    /// Sizes the per-column and per-row arrays once the table is complete (Flush): the
    /// table-columns, the row groups, the rows and the cells' own borders.
    /// </summary>
    public void BuildGrid()
    {
      if (columnSlots != null) throw new InvalidOperationException(
        "BuildGrid have already called.");

      int rows = headRows + bodyRows + footRows;
      columnSlots = new CellSlot[columnCount];
      columnGroups = new GridSpanRow[columnCount];
      rowGroups = new RowSpan[rows];
      rowEntries = new ColumnEntry[rows];
      cellBorders = new CellBorder[rows, columnCount];
      // Fixed row heights and column widths are NaN (not fixed) until a formatter sets them.
      rowHeights = new double[rows];
      for (int i = 0; i < rows; i++) rowHeights[i] = double.NaN;
      columnWidths = new double[columnCount];
      for (int i = 0; i < columnCount; i++) columnWidths[i] = double.NaN;
    }

    public void InitializeColumns()
    {
      BuildGrid();
    }

    private double[] rowHeights;
    private double[] columnWidths;

    /// <summary>The fixed height of each table row; NaN where the row is sized by its cells.</summary>
    public double[] RowHeights { get { return rowHeights; } }

    /// <summary>The fixed width of each column; NaN where the column is sized by its cells.</summary>
    public double[] ColumnWidths { get { return columnWidths; } }

    /// <summary>True when every column has a fixed width, so the widths need no measuring.</summary>
    public bool HasFixedColumns
    {
      get
      {
        if (columnWidths == null || columnWidths.Length == 0) return false;
        foreach (double width in columnWidths)
        {
          if (double.IsNaN(width)) return false;
        }
        return true;
      }
    }

    private CellSlot[] columnSlots;
    private GridSpanRow[] columnGroups;
    private RowSpan[] rowGroups;
    private ColumnEntry[] rowEntries;
    private CellBorder[,] cellBorders;

    /// <summary>The table-column of each column (a spanning one in every column it covers).</summary>
    public CellSlot[] ColumnSlots { get { return columnSlots; } }
    public CellSlot[] ColumnSpecs { get { return columnSlots; } }
    public CellSlot[] CellParametersArray { get { return columnSlots; } }
    public CellSlot[] CellSlots { get { return columnSlots; } }

    /// <summary>The column group of each column.</summary>
    public GridSpanRow[] ColumnGroups { get { return columnGroups; } }
    public GridSpanRow[] SpanRows { get { return columnGroups; } }
    public GridSpanRow[] GridSpanRows { get { return columnGroups; } }

    /// <summary>The row group of each table row.</summary>
    public RowSpan[] RowGroups { get { return rowGroups; } }
    public RowSpan[] RowSpans { get { return rowGroups; } }

    /// <summary>The row entry of each table row.</summary>
    public ColumnEntry[] ColumnEntries { get { return rowEntries; } }
    public ColumnEntry[] RowEntries { get { return rowEntries; } }
    public ColumnEntry[] Rows { get { return rowEntries; } }

    /// <summary>The cells' own borders, by table row and column.</summary>
    public CellBorder[,] CellBorders { get { return cellBorders; } }
    public CellBorder[,] Cells { get { return cellBorders; } }
    public CellBorder[,] FallbackStyles { get { return cellBorders; } }

    /// <summary>The table's own borders.</summary>
    public IMutableSideValues<Border> Borders
    {
      get { return borders; }
      set { borders = value; }
    }
    private IMutableSideValues<Border> borders;
    public IMutableSideValues<Border> TableBorders { get { return borders; } set { borders = value; } }
    public IMutableSideValues<Border> EdgeBorders { get { return borders; } set { borders = value; } }
    public IMutableSideValues<Border> DefaultBorders { get { return borders; } set { borders = value; } }

    /// <summary>table-layout: auto or fixed.</summary>
    public TableLayoutMode LayoutMode
    {
      get { return layoutMode; }
      set { layoutMode = value; }
    }
    private TableLayoutMode layoutMode;

    /// <summary>The table's width and its border-separation.</summary>
    public LengthAttribute TableWidth
    {
      get { return tableWidth; }
      set { tableWidth = value; }
    }
    private LengthAttribute tableWidth;
    public LengthAttribute Width { get { return tableWidth; } set { tableWidth = value; } }

    public LengthAttribute Spacing
    {
      get { return spacing; }
      set { spacing = value; }
    }
    private LengthAttribute spacing;

    /// <summary>
    /// How the columns share their borders (the inline axis): Shrinkable collapses them. The
    /// box layout reads it under several names and enum views.
    /// </summary>
    public ColumnWidthMode HorizontalMode
    {
      get { return horizontalMode; }
      set { horizontalMode = value; }
    }
    private ColumnWidthMode horizontalMode;
    public ColumnWidthMode WidthMode { get { return horizontalMode; } set { horizontalMode = value; } }
    public ColumnWidthMode ColumnMode { get { return horizontalMode; } set { horizontalMode = value; } }
    public ColumnWidthMode WidthType { get { return horizontalMode; } set { horizontalMode = value; } }
    public ColumnWidthMode InlineWidthMode { get { return horizontalMode; } set { horizontalMode = value; } }
    public Dalronia.Formatting.Layout.BorderCollapse BorderCollapse
    {
      get { return (Dalronia.Formatting.Layout.BorderCollapse)horizontalMode; }
    }
    public Dalronia.Formatting.Layout.TableBorderMode BorderMode
    {
      get { return (Dalronia.Formatting.Layout.TableBorderMode)horizontalMode; }
    }

    /// <summary>How the rows share their borders (the block axis): Shrinkable collapses them.</summary>
    public ColumnWidthMode VerticalMode
    {
      get { return verticalMode; }
      set { verticalMode = value; }
    }
    private ColumnWidthMode verticalMode;
    public ColumnWidthMode BlockWidthMode { get { return verticalMode; } set { verticalMode = value; } }
    public ColumnWidthMode HeightMode { get { return verticalMode; } set { verticalMode = value; } }
    public LinePlacementMode LinePlacement
    {
      get { return (LinePlacementMode)verticalMode; }
    }
    public Dalronia.Formatting.Layout.SpanBorderMode SpanBorders
    {
      get { return (Dalronia.Formatting.Layout.SpanBorderMode)verticalMode; }
    }

    /// <summary>
    /// The box layout's grid state of the table (column widths, the border grids); built on the
    /// first arrangement.
    /// </summary>
    public ColumnLayoutState ColumnLayout;
    public ColumnLayoutState GridState { get { return ColumnLayout; } set { ColumnLayout = value; } }
    public ColumnLayoutState ColumnState { get { return ColumnLayout; } set { ColumnLayout = value; } }

    /// <summary>Where the table's first cell stands on its sheet (a worksheet range placed as a table).</summary>
    public Dalronia.Formatting.Layout.LayoutBox.CellPosition Position;

    /// <summary>Set once the cells' widths have been measured, so a table is measured once.</summary>
    public bool Measured;

    /// <summary>
    /// A table whose column widths and row heights are given (a worksheet range): its content
    /// is not measured to size the columns.
    /// </summary>
    public bool FixedLayout;
    public bool IsFixed { get { return FixedLayout; } }

    /// <summary>The sheet's double-sized flag, carried with the table that shows it.</summary>
    public bool IsDoubleSized;

    /// <summary>
    /// Whether a cell's content wider than the cell may spill into empty neighbouring columns
    /// (LayoutBox.ArrangeRows); off unless a table turns it on (no reader sets it yet).
    /// </summary>
    public bool AllowSpill { get; set; }

    /// <summary>Whether every cell keeps its content within its bounds: spill widens no cell extent (LayoutBox.ArrangeRows).</summary>
    public bool ContainCells { get; set; }

    /// <summary>Whether the table asks for one more layout pass after its rows are arranged (ArrangeResult.Retry).</summary>
    public bool NeedsRelayout { get; set; }

    #endregion

    #region Enumerator
    private class TableEnumerator : IEnumerator<ContentElement>
    {
      Dalronia.Collections.DynamicArray2D<TableCell> cells;
      int row;
      int column;
      bool finished;
      readonly int rowCount;
      readonly int columnCount;

      public TableEnumerator(Dalronia.Collections.DynamicArray2D<TableCell> cells, int rowCount, int columnCount)
      {
        this.cells = cells;
        this.rowCount = rowCount;
        this.columnCount = columnCount;
        row = 0;
        column = -1;
      }

      public void Dispose()
      {
        cells = null;
      }

      // A cell that covers several slots is returned once.
      public bool MoveNext()
      {
        if (finished) throw new InvalidOperationException(
          "TableCollection.Enumerator have already reach last element. Call Reset() for reusing.");
        if (column == -1)
        {
          return MoveToNextCell();
        }
        var current = cells[row, column];
        while (MoveToNextCell())
        {
          var next = cells[row, column];
          if (current.Row != next.Row || current.Column != next.Column)
            return true;
        }
        finished = true;
        return false;
      }

      public void Reset()
      {
        row = 0;
        column = -1;
        finished = false;
      }

      public ContentElement Current
      {
        get
        {
          if (finished) throw new InvalidOperationException(
            "TableCollection.Enumerator have already reach last element. Call Reset() for reusing.");
          if (row == -1) throw new InvalidOperationException(
            "Call MoveNext() firstly.");
          return cells[row, column].Content;
        }
      }

      object System.Collections.IEnumerator.Current
      {
        get { return Current; }
      }

      private bool MoveToNextCell()
      {
        column++;
        if (column == columnCount)
        {
          column = 0;
          row++;
        }
        while (column < columnCount && row < rowCount)
        {
          if (cells[row, column] != null) return true;
          column++;
          if (column == columnCount)
          {
            column = 0;
            row++;
          }
        }
        return false;
      }
    }
    #endregion

    #region ICollection<ContentElement> members
    void ICollection<ContentElement>.Add(ContentElement item)
    {
      throw new InvalidOperationException(
        "ICollection.Add() not supported in table context!");
    }

    void ICollection<ContentElement>.Clear()
    {
      throw new InvalidOperationException(
        "ICollection.Clear() not supported in table context!");
    }

    bool ICollection<ContentElement>.Contains(ContentElement item)
    {
      int columns = bodyCells.Columns;
      int rows = bodyCells.RowCount;
      for (int column = 0; column < columns; column++)
      {
        for (int row = 0; row < rows; row++)
        {
          TableCell cell = bodyCells[row, column];
          if (cell != null && cell.Content == item) return true;
        }
      }
      return false;
    }

    public void CopyTo(ContentElement[] array, int index)
    {
      foreach (var item in this)
      {
        array[index] = item;
        index++;
      }
    }

    public int Count
    {
      get { return headCellCount + bodyCellCount + footCellCount; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    bool ICollection<ContentElement>.Remove(ContentElement item)
    {
      return false;
    }

    public IEnumerator<ContentElement> GetEnumerator()
    {
      return new TableEnumerator(bodyCells, bodyRows, columnCount);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    #endregion

    public override string ToString()
    {
      return string.Format("{0}x{1}", headRows + bodyRows + footRows, columnCount);
    }
  }
}

namespace Dalronia.Formatting.Layout
{
  // The views of the table's border modes (Fo.TableContent's HorizontalMode and VerticalMode)
  // under the enum names the box layout compares them with: the second value is the collapsed
  // mode (ColumnWidthMode.Shrinkable).
  internal enum BorderCollapse
  {
    Separate,
    Collapse,
  }

  internal enum TableBorderMode
  {
    Separate,
    Collapse,
  }

  internal enum SpanBorderMode
  {
    Separate,
    Shared,
  }
}
