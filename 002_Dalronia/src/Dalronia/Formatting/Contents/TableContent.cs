using System;
using Dalronia.Drawing;
using Dalronia.Formatting.Layout;
using Dalronia.Text;
using Dalronia.Xml.Attributes;
using Dalronia.Xml;
using System.Collections.Generic;
using Dalronia.Collections;


namespace Dalronia.Formatting.Contents
{
  using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
  /// <summary>
  /// Defined table.
  /// <para>To use table with complex（multi-columned, multi-rowed）headers,
  /// use the <see cref="AddCell"/> method.</para>
  /// </summary>
  public partial class TableContent :
    System.Collections.Generic.ICollection<ContentElement>
  {
    /// <summary>
    /// Table cell.
    /// </summary>
    public class Cell
    {
      /// <summary>
      /// Constructor. Use <see cref="AddCell"/> method.
      /// </summary>
      /// <param name="row"></param>
      /// <param name="column"></param>
      /// <param name="rowSpan"></param>
      /// <param name="colSpan"></param>
      /// <param name="content"></param>
      public Cell(int row, int column, int rowSpan, int colSpan, ContentElement content)
      {
        this.row = row;
        this.column = column;
        this.colSpan = colSpan;
        this.rowSpan = rowSpan;
        this.content = content;
      }

      /// <summary>
      /// Row number.
      /// </summary>
      public int Row
      {
        get { return row; }
        set { row = value; }
      }
      private int row;

      /// <summary>
      /// Column number.
      /// </summary>
      public int Column
      {
        get { return column;}
      }
      private readonly int column;
      /// <summary>
      /// Columns spanned.
      /// </summary>
      public int ColSpan
      {
        get { return colSpan; }
        set { colSpan = value; }
      }
      private int colSpan;
      internal int ColumnSpan { get { return colSpan; } set { colSpan = value; } }
      internal int Span { get { return colSpan; } }
      internal int Height { get { return rowSpan; } }

      /// <summary>
      /// Rows spaned.
      /// </summary>
      public int RowSpan
      {
        get { return rowSpan; }
        set { rowSpan = value; }
      }
      private int rowSpan;
      /// <summary>
      /// Returns content of current cell.
      /// </summary>
      public ContentElement Content
      {
        get { return content; }
      }
      readonly ContentElement content;
      internal ContentElement ContentElement { get { return content; } }
      internal ContentElement ChildContentFlow { get { return content; } }
      /// <summary>
      /// The narrowest and the widest width of the cell's content (the cell layout measures them
      /// once per table, with the row spacing and borders the cell carries).
      /// </summary>
      internal double ContentMinimumWidth;
      internal double ContentMaximumWidth;
      internal double MinWidth { get { return ContentMinimumWidth; } set { ContentMinimumWidth = value; } }
      internal double MaxWidth { get { return ContentMaximumWidth; } set { ContentMaximumWidth = value; } }
      /// <summary>
      /// Width.
      /// </summary>
      public LengthAttribute Width
      {
        get { return width; }
        set { width = value; }
      }
      private LengthAttribute width;

      public double Top
      {
        get { return top; }
        set { top = value; }
      }
      private double top;
      public double Left
      {
        get { return left; }
        set { left = value; }
      }
      private double left;

      public ContentEdge VerticalAlign
      {
        get { return verticalAlign; }
        set { verticalAlign = value; }
      }
      private ContentEdge verticalAlign;
      internal ContentEdge VerticalAlignment { get { return verticalAlign; } set { verticalAlign = value; } }
      public override string ToString()
      {
        return string.Format("({0}:{1}, {2}:{3})", row, rowSpan, column, colSpan);
      }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public class CellBorder
    {
      readonly IMutableSideValues<Border> style;

      public CellBorder(IMutableSideValues<Border> style)
      {
        this.style = style;
      }
      public IMutableSideValues<Border> Style
      {
        get { return style; }
      }
      internal IMutableSideValues<Border> Sides { get { return style; } }
      private Border top;
      internal Border Top
      {
        get { return top; }
        set { top = value; }
      }
      private Border bottom;
      internal Border Bottom
      {
        get { return bottom; }
        set { bottom = value; }
      }
    }
    #region For internal using
    /// <summary>
    /// For internal use only.
    /// </summary>
    public class Column
    {
      readonly int index;
      readonly int span;
      readonly IXmlNode element;
      LengthAttribute width;
      IMutableSideValues<Border> style;

      public Column(int index, int span, IXmlNode element)
      {
        this.index = index;
        this.span = span;
        this.element = element;
      }

      public Column(int index, int span,
        LengthAttribute width, IMutableSideValues<Border> style, IXmlNode element)
        : this(index, span, element)
      {
        this.width = width;
        this.style = style;
      }

      public int Index { get { return index; } }

      public int Span { get { return span; } }

      public IXmlNode Element { get { return element; } }

      public LengthAttribute Width { get { return width; } set { width = value; } }
      public IMutableSideValues<Border> Style
      {
        get { return style; }
        set { style = value; }
      }
      internal int Start { get { return index; } }  // FormattedBlock's names: first slot and count
      internal int Count { get { return span; } }
      internal IMutableSideValues<Border> Border { get { return style; } }
    }

    public class RowInfo
    {
      readonly int index;
      readonly int span;
      readonly IXmlNode element;
      IMutableSideValues<Border> style;

      public RowInfo(int index, int span, IXmlNode element)
      {
        this.index = index;
        this.span = span;
        this.element = element;
      }

      public RowInfo(int index, int span, IMutableSideValues<Border> style, IXmlNode element)
        : this(index, span, element)
      {
        this.style = style;
      }

      public int Index { get { return index; } }

      public int Span { get { return span; } }

      public IXmlNode Element { get { return element; } }

      public IMutableSideValues<Border> Style
      {
        get { return style; }
        set { style = value; }
      }
      internal int Start { get { return index; } }  // FormattedBlock's names: first slot and count
      internal int Count { get { return span; } }
      internal IMutableSideValues<Border> Border { get { return style; } }
    }

    public class RowLayout
    {
      IMutableSideValues<Border> style;
      double height;
      double width;
      SizeRule textAlign = SizeRule.Auto;
      SizeRule verticalAlign = SizeRule.Auto;
      SizeRule contentAlign = SizeRule.Auto;

      public RowLayout()
      {
      }

      public RowLayout(IMutableSideValues<Border> style, double height, double width)
      {
        this.style = style;
        this.height = height;
        this.width = width;
      }

      public IMutableSideValues<Border> Style
      {
        get { return style; }
        set { style = value; }
      }

      public double Height
      {
        get { return height; }
        set { height = value; }
      }

      public double Width2
      {
        get { return width; }
        set { width = value; }
      }

      public bool HasWidth
      {
        get { return !double.IsNaN(width); }
      }

      // The row's separated-border spacing under the names the cell layout reads: a row with a
      // width keeps its own borders apart (Height is the vertical, Width2 the horizontal gap).
      internal bool IsDividerRow { get { return HasWidth; } }
      internal bool DrawBorder { get { return HasWidth; } }
      internal double DividerHeight { get { return height; } }
      internal double DividerWidth { get { return width; } }
      internal double Width { get { return width; } }
      internal bool IsSpacer { get { return HasWidth; } }
      internal bool HasBorder { get { return HasWidth; } }
      internal double BorderBefore { get { return height; } }
      internal double BorderAfter { get { return width; } }
      internal IMutableSideValues<Border> Border { get { return style; } }
      internal bool SeparateBorders { get { return HasWidth; } }
      internal double VerticalSpacing { get { return height; } }
      internal double BlockSpacing { get { return height; } }
      internal double HorizontalSpacing { get { return width; } }
      internal double InlineSpacing { get { return width; } }
      internal double BorderSpacing { get { return width; } }

      public SizeRule TextAlign
      {
        get { return textAlign; }
        set { textAlign = value; }
      }

      public SizeRule VerticalAlign
      {
        get { return verticalAlign; }
        set { verticalAlign = value; }
      }

      public SizeRule ContentAlign
      {
        get { return contentAlign; }
        set { contentAlign = value; }
      }
    }

    public class SpanInfo
    {
      readonly int span;
      readonly int index;
      readonly IMutableSideValues<Border> style;

      public SpanInfo(int index, int span, IMutableSideValues<Border> style)
      {
        this.span = span;
        this.index = index;
        this.style = style;
      }

      public int Span { get { return span; } }
      public int Index { get { return index; } }

      public IMutableSideValues<Border> Style { get { return style; } }
      internal int Start { get { return index; } }  // FormattedBlock's names: first slot and count
      internal int Count { get { return span; } }
    }
    #endregion

    /// <summary>
    /// Each part keeps its own grid. A cell spanning several slots is stored by the same reference
    /// in every slot it covers, and SwitchPart and the enumerator rely on that. The head and foot
    /// grids stay null until their part is entered.
    /// </summary>
    readonly Dalronia.Collections.DynamicArray2D<Cell> bodyCells = new Dalronia.Collections.DynamicArray2D<Cell>();
    internal Dalronia.Collections.DynamicArray2D<Cell> headCells;
    internal Dalronia.Collections.DynamicArray2D<Cell> footCells;
    private Dalronia.Collections.DynamicArray2D<Cell> currentCells;
    /// <summary>
    /// SwitchPart adds one entry per closed part, in part order. Each entry is that part's row
    /// count; for a repeated body it is only the rows that segment added.
    /// </summary>
    private readonly List<int> rowStarts = new List<int>();
    private bool inBody = false;

    private readonly List<IXmlNode> elements = new List<IXmlNode>();

    private ContentElement caption;

    /// <summary>
    /// Starting at -1 lets the first CloseNode of a part land on row 0. A currentPart of -1 means
    /// no part has been entered yet, so the first SwitchPart records nothing.
    /// </summary>
    private int currentRow = -1;
    private int currentColumn = 0;
    private ContentLayout currentPart = (ContentLayout)(-1);

    #region Formatting

    // variables for driving (corresponding getters are in "for internal use" code area (look below))
    private int rangeStart = 0;
    /// <summary>
    /// Counts the CloseNode calls still needed before the current body row range may close. A cell
    /// spanning rows raises it, so all the rows it covers stay in one range.
    /// </summary>
    private int pendingRows = 0;

    private readonly List<TextSpan> rowRanges = new List<TextSpan>();

    /// <summary>
    /// internal use for driving Contents
    /// </summary>
    internal List<TextSpan> RowRanges
    {
      get { return rowRanges; }
    }

    private List<TextSpan> currentRanges;

    /// <summary>
    /// Extends the current row range by one row.
    /// </summary>
    public void BeginGroup()
    {
      // Needs a body part to be entered and at least one range already recorded; otherwise
      // currentRanges is null or empty and the indexing fails. The last range grows by one row
      // instead of a new one starting, and rangeClosed stops the next CloseNode from adding it a
      // second time.
      pendingRows = 1;
      currentRanges[currentRanges.Count - 1].Length++;
      rangeStart++;
      rangeClosed = true;
    }

    private bool rangeClosed = false;

    private int headCellCount = 0;
    private int bodyCellCount = 0;
    private int footCellCount = 0;

    private int cellCount = 0;

    /// <summary>
    /// Closes a row node and moves to the next row.
    /// </summary>
    /// <param name="node">Row node.</param>
    public void CloseNode(IXmlNode node)
    {
      // At least one call must follow SwitchPart before AddCell, because only this method (or the
      // CurrentColumn setter) moves the column off -1. A range closes only when pendingRows
      // reaches zero inside a body. With single-row cells every row is its own range. A cell at
      // row 0 with rowSpan 3 keeps pendingRows above zero until the call that leaves row 2, which
      // adds TextSpan(0, 3).
      pendingRows--;
      if ((pendingRows == 0) && (currentRow != -1) && (inBody))
      {
        if (!rangeClosed)
        {
          currentRanges.Add(new TextSpan(rangeStart, (currentRow - rangeStart) + 1));
        }
        rangeStart = currentRow + 1;
      }
      // The flag lasts for one call only, so it suppresses just the range that BeginGroup or
      // SwitchPart has already recorded.
      rangeClosed = false;

      currentRow++;
      elements.Add(node);
      currentColumn = 0;
    }

    private int columnCount = 0;
    private int headRows = 0;
    private int bodyRows = 0;
    private int footRows = 0;

    private int bodyCount = 0;
    private int rowLimit = -1;

    /// <summary>
    /// Switches to a new table part.
    /// </summary>
    /// <param name="part">Defines table part.</param>
    public void SwitchPart(ContentLayout part)
    {
      // Any open body range is closed first, running from rangeStart to the last row reached.
      if ((!rangeClosed) && (inBody))
      {
        currentRanges.Add(new TextSpan(rangeStart, (currentRow - rangeStart) + 1));
        rangeClosed = true;
      }
      // A row span reaching past the part's last row is cut back. For example, a cell at row 3
      // with rowSpan 4 in a part whose last row is 4 makes rowLimit 7; it is cut to 5 and RowSpan
      // becomes 5 - 3 = 2. Only the last row is scanned, since every overhanging cell occupies it.
      // The initial rowLimit of -1 means the first call trims nothing.
      if (currentRow + 1 < rowLimit)
      {
        rowLimit = currentRow + 1;
        for (int i = 0; i < columnCount; i++)
        {
          Cell elem = currentCells[rowLimit - 1, i];
          if (elem != null)
          {
            elem.RowSpan = rowLimit - elem.Row;
          }
        }
      }
      switch (currentPart)
      {
        // Records the part being left. Body rows accumulate across repeated body parts, so a body
        // segment adds only its new rows and bodyRows holds the running total. For example,
        // rowLimit 4 then 10 adds 4 and then 6.
        case ContentLayout.Head:
          rowStarts.Add(rowLimit);
          headRows = rowLimit;
          headCellCount = cellCount;
          break;
        case ContentLayout.Body:
          rowStarts.Add(rowLimit - bodyRows);
          bodyRows = rowLimit;
          bodyCellCount = cellCount;
          break;
        case ContentLayout.Foot:
          rowStarts.Add(rowLimit);
          footRows = rowLimit;
          footCellCount = cellCount;
          break;
      }

      // Rules for entering a part: head only once and never after body rows exist, body never
      // after footer rows, foot only once. Any other value, such as the -1 from Flush, enters no
      // part and leaves the last grid current.
      switch (part)
      {
        case ContentLayout.Head:
          if (headCells != null) throw new InvalidOperationException("Dublicate header.");
          if (bodyRows > 0) throw new InvalidOperationException("Invalid order of table parts (head after body).");
          inBody = false;
          headCells = new Dalronia.Collections.DynamicArray2D<Cell>();
          currentRow = -1;
          currentCells = headCells;
          rowLimit = 0;
          cellCount = 0;
          break;
        // A repeated body continues in the same grid. currentRow is set to the last body row so
        // the next CloseNode lands on the first free row, and the cell count carries on.
        case ContentLayout.Body:
          if (footRows > 0) throw new InvalidOperationException("Invalid order of table parts (body after foot).");
          inBody = true;
          currentCells = bodyCells;
          rowLimit = bodyRows;
          currentRow = bodyRows - 1;
          currentRanges = rowRanges;
          cellCount = bodyCellCount;
          bodyCount++;
          break;
        case ContentLayout.Foot:
          if (footCells != null) throw new InvalidOperationException("Dublicate footer.");
          inBody = false;
          footCells = new Dalronia.Collections.DynamicArray2D<Cell>();
          currentRow = -1;
          currentCells = footCells;
          rowLimit = 0;
          cellCount = 0;
          break;
      }
      currentPart = part;
      // Column -1 makes AddCell throw until CloseNode starts a row. pendingRows 1 lets that first
      // CloseNode bring it to zero.
      currentColumn = -1;
      pendingRows = 1;
    }

    // The driving calls under the names the table formatters use: a row node starts the next row
    // (CloseNode), a row group enters its part (SwitchPart).
    internal void BeginRow(IXmlNode node) { CloseNode(node); }
    internal void BeginGroup(ContentLayout part) { SwitchPart(part); }
    internal void Begin(ContentLayout part) { SwitchPart(part); }

    /// <summary>
    /// Complete driving. No any table commands must be executed.
    /// </summary>
    public void Flush()
    {
      // Records the last part's row and cell counts. HeadEnd, BodyEnd, FootEnd, Count and
      // InitFormatting read these counts, so call Flush before using them.
      SwitchPart((ContentLayout)(-1));
    }

    /// <summary>
    /// Cell adder.
    /// </summary>
    /// <param name="content">Cell content.</param>
    /// <param name="rowSpan">Rows span.</param>
    /// <param name="colSpan">Column span.</param>
    /// <returns></returns>
    public Cell AddCell(ContentElement content, int rowSpan, int colSpan)
    {
      if (currentColumn == -1) throw new InvalidOperationException(
        "Call StartNewRow() firstly.");
      // Scans from currentColumn for colSpan consecutive free slots; a slot occupied by a row span
      // from above restarts the run just past it. For example, colSpan 2 with column 1 occupied
      // and currentColumn 0 places the cell at columns 2 and 3 and leaves currentColumn at 4.
      int column = currentColumn;
      while (currentColumn - column < colSpan)
      {
        if (currentCells[currentRow, currentColumn] != null)
        {
          column = currentColumn + 1;
        }
        currentColumn++;
      }
      // The cell is built before rowSpan is normalised, so it keeps a rowSpan of 0 while the grid
      // stores it over one row.
      Cell cell = new Cell(currentRow, column, rowSpan, colSpan, content);
      // A colSpan of 0 takes a single column. It also sets pendingRows so high that CloseNode no
      // longer closes the body range, and only BeginGroup or SwitchPart ends it.
      if (colSpan == 0)
      {
        currentColumn = column + 1;
        pendingRows = int.MaxValue;
      }
      else
      {
        pendingRows = Math.Max(rowSpan, pendingRows);
      }

      if (rowSpan == 0) rowSpan = 1;
      // columnCount grows to the furthest column end of any row, and rowLimit to the last row any
      // span reaches; SwitchPart later trims rowLimit back.
      columnCount = Math.Max(columnCount, currentColumn);
      rowLimit = Math.Max(rowLimit, currentRow + rowSpan);
      // The same Cell object goes into every covered slot.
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

    #region For internal using
    /// <summary>
    /// For internal use only.
    /// </summary>
    public List<int> RowStarts
    {
      get { return rowStarts; }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public Cell this[int column]
    {
      set
      {
        // Writes into the current part at the current row. The column advances only when the write
        // lands exactly on it.
        if (column == currentColumn) currentColumn++;
        currentCells[currentRow, column] = value;
      }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    /// <param name="row"></param>
    /// <param name="column"></param>
    /// <returns></returns>
    public Cell this[int row, int column]
    {
      // Always reads and writes the body grid with body-relative rows, whatever part is current.
      get { return bodyCells[row, column]; }
      set { bodyCells[row, column] = value; }
    }

    public Cell GetHeadCell(int row, int column)
    {
      return headCells[row, column];
    }

    public Cell GetFootCell(int row, int column)
    {
      return footCells[row, column];
    }

    /// <summary>
    /// Table caption.
    /// </summary>
    public ContentElement Caption
    {
      get { return caption; }
      set { caption = value; }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public AutoMode DefaultAlign
    {
      get { return defaultAlign; }
      set { defaultAlign = value; }
    }
    private AutoMode defaultAlign = (AutoMode) (-1);
    // The table's layout mode (auto or fixed; unset is -1) under the names the layouts and table builders use.
    internal AutoMode TableLayout { get { return defaultAlign; } set { defaultAlign = value; } }
    internal AutoMode AutoLayout { get { return defaultAlign; } set { defaultAlign = value; } }
    internal AutoMode SizingMode { get { return defaultAlign; } set { defaultAlign = value; } }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public LengthAttribute DefaultWidth
    {
      get { return defaultWidth; }
      set { defaultWidth = value; }
    }
    private LengthAttribute defaultWidth;
    // The table's specified width under the names the layouts and table builders use.
    internal LengthAttribute Width { get { return defaultWidth; } set { defaultWidth = value; } }
    internal LengthAttribute TableWidth { get { return defaultWidth; } set { defaultWidth = value; } }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public List<IXmlNode> Elements
    {
      get { return elements; }
    }
    // The rows' XML nodes (one per closed row) under the names the table builders read them by.
    internal List<IXmlNode> RowNodes { get { return elements; } }
    internal List<IXmlNode> RowElements { get { return elements; } }
    internal List<IXmlNode> ColumnElements { get { return elements; } }
    /// <summary>
    /// For internal use only.
    /// </summary>
    public Column[] ColumnDefs
    {
      get { return columnDefs; }
    }
    private Column[] columnDefs;

    /// <summary>
    /// For internal use only.
    /// </summary>
    public RowInfo[] RowDefs
    {
      get { return rowDefs; }
    }
    private RowInfo[] rowDefs;

    /// <summary>
    /// For internal use only.
    /// </summary>
    public RowLayout[] RowLayouts
    {
      get { return rowLayouts; }
    }
    private RowLayout[] rowLayouts;

    /// <summary>
    /// For internal use only.
    /// </summary>
    public SpanInfo[] SpanDefs
    {
      get { return spanDefs; }
    }
    private SpanInfo[] spanDefs;

    /// <summary>
    /// For internal use only.
    /// </summary>
    public IMutableSideValues<Border> DefaultStyle
    {
      get { return defaultStyle; }
      set { defaultStyle = value; }
    }
    private IMutableSideValues<Border> defaultStyle;
    // The table's own (frame) borders under the names the layouts and table builders use.
    internal IMutableSideValues<Border> FrameBorders { get { return defaultStyle; } set { defaultStyle = value; } }
    internal IMutableSideValues<Border> TableBorders { get { return defaultStyle; } set { defaultStyle = value; } }
    internal IMutableSideValues<Border> EdgeBorders { get { return defaultStyle; } set { defaultStyle = value; } }
    internal IMutableSideValues<Border> Borders { get { return defaultStyle; } set { defaultStyle = value; } }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public CellBorder[,] CellStyles
    {
      get { return cellStyles; }
    }
    private CellBorder[,] cellStyles;

    /// <summary>
    /// For internal use only.
    /// </summary>
    public bool Formatted
    {
      get { return formatted; }
      set { formatted = value; }
    }
    private bool formatted;
    internal bool IsPrepared { get { return formatted; } set { formatted = value; } }

    internal bool autoLayout;
    internal CellLayout.RouteData layoutEngine;
    // The cell layout's grid state under the names the layout files read it by.
    internal CellLayout.RouteData TableLayoutContentData { get { return layoutEngine; } set { layoutEngine = value; } }
    internal CellLayout.RouteData Metrics { get { return layoutEngine; } set { layoutEngine = value; } }
    internal CellLayout.RouteData Geometry { get { return layoutEngine; } set { layoutEngine = value; } }
    internal CellLayout.RouteData Route { get { return layoutEngine; } set { layoutEngine = value; } }

    // The border sources of the cell layout's grid pass, in its order of precedence: column groups
    // (ColumnGroups), columns (ColumnSlots), row groups (RowBands), rows (Rows), cells (CellBorders). InitFormatting
    // sizes columnDefs and rowDefs by the columns, rowLayouts, spanDefs and cellStyles by the rows.
    internal RowLayout[] Rows { get { return rowLayouts; } }
    internal RowLayout[] BorderWidths { get { return rowLayouts; } }
    internal CellBorder[,] CellBorders { get { return cellStyles; } }
    internal RowInfo[] ColumnGroups { get { return rowDefs; } }
    internal SpanInfo[] RowBands { get { return spanDefs; } }
    internal List<int> GroupRowCounts { get { return rowStarts; } }
    internal Column[] ColumnSlots { get { return columnDefs; } }
    internal Column[] ColumnArray { get { return columnDefs; } }

    // FindCell (the cell at a row of the whole grid, with the first row of its part) under the
    // names the layouts call it by.
    internal Cell GetCell(int row, int column, out int partStart) { return FindCell(row, column, out partStart); }
    internal Cell GetCellByCellNumber(int row, int column, out int partStart) { return GetCell(row, column, out partStart); }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public int CurrentRow
    {
      get { return currentRow; }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public int CurrentColumn
    {
      get { return currentColumn; }
      set { currentColumn = value; }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public int Columns
    {
      get { return columnCount; }
    }
    /// <summary>
    /// For internal use only.
    /// </summary>
    public int HeadEnd
    {
      get { return headRows; }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public int BodyEnd
    {
      get { return bodyRows; }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public int FootEnd
    {
      get { return footRows; }
    }

    // The names the cell layout files read the row counts by (header, body and footer rows).

    // The names the table position reads the parts by (Positions/TableContentPosition.2.cs).
    internal int RowCount { get { return bodyRows; } }
    internal Dalronia.Collections.DynamicArray2D<Cell> Cells { get { return bodyCells; } }
    internal List<TextSpan> RowGroups { get { return rowRanges; } }
    internal int HeaderRowCount { get { return headRows; } }
    internal Dalronia.Collections.DynamicArray2D<Cell> HeaderCells { get { return headCells; } }
    internal int FooterRowCount { get { return footRows; } }
    internal Dalronia.Collections.DynamicArray2D<Cell> FooterCells { get { return footCells; } }
    // The row counts of the three parts under the names the table layouts read (CellLayout, LayoutBox, FormattedBlock).
    internal int HeaderRows { get { return headRows; } }
    internal int BodyRows { get { return bodyRows; } }
    internal int BodyRowCount { get { return bodyRows; } }
    internal int FooterRows { get { return footRows; } }

    /// <summary>
    /// For internal use only.
    /// </summary>
    /// <param name="row"></param>
    /// <param name="column"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public Cell FindCell(int row, int column, out int offset)
    {
      // The row index counts across the whole table, head first; offset returns the rows in the
      // parts before the one found. For example, 2 head rows and 5 body rows send row 8 to foot
      // row 1 with offset 7. Every row past the body goes to the foot grid.
      offset = 0;
      if (row < headRows && headRows > 0)
      {
        return headCells[row, column];
      }
      row -= headRows;
      offset += headRows;
      if (row < bodyRows && BodyEnd > 0)
      {
        return bodyCells[row, column];
      }
      row -= bodyRows;
      offset += bodyRows;
      return footCells[row, column];
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public LayoutMode WidthMode
    {
      get { return widthMode; }
      set { widthMode = value; }
    }
    private LayoutMode widthMode = LayoutMode.Default;

    /// <summary>
    /// For internal use only.
    /// </summary>
    public LayoutMode HeightMode
    {
      get { return heightMode; }
      set { heightMode = value; }
    }
    private LayoutMode heightMode = LayoutMode.Default;
    // The column (width) and row (height) modes under the names the cell layout reads them by.
    internal LayoutMode ColumnMode { get { return widthMode; } set { widthMode = value; } }
    internal LayoutMode RowMode { get { return heightMode; } set { heightMode = value; } }

    /// <summary>
    /// For internal use only.
    /// </summary>
    public enum LayoutMode
    {
      Default,
      Fixed2,
      Fixed = Fixed2,
      // FormattedBlock's name for the mode that is not Fixed (gen A: BorderCollapse.Separate beside Collapse = Fixed).
      Separate = Default
    }
    #endregion

    /// <summary>
    /// Must be called once before body visiting (use when content is ready to format)
    /// </summary>
    public void InitFormatting()
    {
      if (defaultStyle != null) throw new InvalidOperationException(
        "InitFormatting have already called.");

      // Sizes come from the counts SwitchPart recorded, so call this after Flush. The per-row
      // arrays cover all parts, head first; the columns and the column groups (rowDefs) have one
      // slot per column.
      columnDefs = new Column[columnCount];
      rowDefs = new RowInfo[columnCount];

      int partsCount = headRows + bodyRows + footRows;
      rowLayouts = new RowLayout[partsCount];
      spanDefs = new SpanInfo[partsCount];
      cellStyles = new CellBorder[partsCount, columnCount];

      // -1 lies outside the named LayoutMode values, so neither Default nor Fixed2 holds until one
      // is assigned.
      widthMode = (LayoutMode)(-1);
      heightMode = (LayoutMode)(-1);
    }
    // The table layout's name for InitFormatting (CellLayout.TableSetup, once per table before its grid is
    // built; gen A calls the same step TableContent.BuildGrid).
    internal void PrepareColumnsCount() { InitFormatting(); }
    #endregion


    #region embedded classes
    /// <summary>
    /// Walks the body grid only, row by row and left to right, skipping empty slots.
    /// </summary>
    private class TableEnumerator : IEnumerator<ContentElement>
    {
      Dalronia.Collections.DynamicArray2D<Cell> cells;
      int row;
      int column;
      bool finished;
      readonly int rowCount;
      readonly int columnCount;

      public TableEnumerator(Dalronia.Collections.DynamicArray2D<Cell> cells, int rowCount, int columnCount)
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

      /// <summary>
      /// Iterates over all cells. Includes spaned cells directly.
      /// </summary>
      /// <returns></returns>
      public bool MoveNext()
      {
        if (finished) throw new InvalidOperationException(
          "TableCollection.Enumerator have already reach last element. Call Reset() for reusing.");
        if (column == -1)
        {
          return MoveToNextCell();
        }
        // Slots are compared by their cell's start position, so only consecutive slots of one cell
        // merge. A cell spanning rows is yielded again on each further row it covers.
        var current = cells[row, column];
        while (MoveToNextCell())
        {
          var next = cells[row, column];
          if (current.Row != next.Row || current.Column != next.Column)
            return true;
        }
        // After this returns false, a further MoveNext throws instead of returning false; call
        // Reset to reuse the enumerator.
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
        };
        return false;
      }
    }
    #endregion

    #region ICollection<ContentBase> members
    void System.Collections.Generic.ICollection<ContentElement>.Add(ContentElement item)
    {
      throw new InvalidOperationException(
        "ICollection.Add() not supported in table context!");
    }

    void System.Collections.Generic.ICollection<ContentElement>.Clear()
    {
      throw new InvalidOperationException(
        "ICollection.Clear() not supported in table context!");
    }

    bool System.Collections.Generic.ICollection<ContentElement>.Contains(ContentElement item)
    {
      // Checks body cells only.
      int columnCount = bodyCells.Columns;
      int rowCount = bodyCells.RowCount;
      for (int column = 0; column < columnCount; column++)
      {
        for (int row = 0; row < rowCount; row++)
        {
          Cell cell = bodyCells[row, column];
          if (cell != null && cell.Content == item) return true;
        }
      }
      return false;
    }

    public void CopyTo(ContentElement[] array, int index)
    {
      // Copies every part, head first, taking each cell once at its starting slot.
      index = CopyPart(headCells, headRows, array, index);
      index = CopyPart(bodyCells, bodyRows, array, index);
      CopyPart(footCells, footRows, array, index);
    }

    private int CopyPart(Dalronia.Collections.DynamicArray2D<Cell> cells, int rowCount, ContentElement[] array, int index)
    {
      if (cells == null) return index;
      for (int row = 0; row < rowCount; row++)
      {
        for (int column = 0; column < columnCount; column++)
        {
          Cell cell = cells[row, column];
          if (cell != null && cell.Row == row && cell.Column == column)
          {
            array[index] = cell.Content;
            index++;
          }
        }
      }
      return index;
    }

    public int Count
    {
      // A part's cells are counted only once SwitchPart or Flush has closed that part.
      get { return headCellCount + bodyCellCount + footCellCount; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    bool System.Collections.Generic.ICollection<ContentElement>.Remove(ContentElement item)
    {
      return false;
    }
    #endregion

    #region IEnumerable<BasePageViewContent> members

    public IEnumerator<ContentElement> GetEnumerator()
    {
      return new TableEnumerator(bodyCells, bodyRows, columnCount);
    }
    #endregion

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public override string ToString()
    {
      return string.Format("{0}x{1}", headRows + bodyRows + footRows, columnCount);
    }
  }
}
