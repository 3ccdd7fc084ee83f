/*
 * Lays out and paints a tree of layout boxes. Each Format override collects its child flows
 * through GetFlow or GetFlows, reads their margin extents, sets its own margin and writes each
 * child's location relative to itself. Paint walks the same children and adds this box's location
 * to the incoming top-left, so children are drawn at accumulated offsets. Paint reads fields that
 * Format fills, so Format must run on a box before its Paint. TableBox adds a grid pass that
 * places cells by row and column span and sizes the columns before it positions the rows.
 */
using System;
using System.Collections.Generic;
using Dalronia.Binary;
using Dalronia.Publisher.Layouts;
using Dalronia.Text;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout.Attributes;

namespace Dalronia.Xml.Layout.Boxes
{
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
   /// <summary>
   /// Top-level box that is its own root. Its Format places its flows side by side, the same way
   /// StackedRowBox and GroupBox do.
   /// </summary>
   class RootBox : LayoutBox
   {
      /// <summary>
      /// Descendants read these shared metrics through root.Metrics: line thickness, table keys and
      /// the tags that ScriptBox and UnderOverBox compare against.
      /// </summary>
      internal LayoutMetrics Metrics;
      private List<LayoutBox> _flows;

      public RootBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
         // Setting root to itself lets root.Metrics resolve on the root box as well.
         root = this;
      }

      public override void Format()
      {
         _flows = GetFlows();
         int i;
         int c = _flows.Count;

         double top = 0d;
         double bottom = 0d;
         double right = 0d;

         // Ascent is the tallest child top, descent the deepest child bottom, and width the sum of
         // child widths. For example, tops 6 and 8, bottoms 2 and 3 and widths 5 and 7 give top 8,
         // bottom 3 and width 12.
         for (i = 0; i < c; i++)
         {
            top = Math.Max(top, _flows[i].margin[Edge.Top]);
            bottom = Math.Max(bottom, _flows[i].margin[Edge.Bottom]);
            right += _flows[i].margin.Sum(Edge.Right);
         }

         margin = new Extent(0, bottom, right, top);

         double x = 0;

         // Children run left to right, each offset by its own left margin from the running x, so
         // with widths 5 and 7 the second child starts at 5 plus its left margin.
         for (i = 0; i < c; i++)
         {
            _flows[i].location[Edge.Top] = 0;
            _flows[i].location[Edge.Right] = x + _flows[i].margin[Edge.Left];
            x += _flows[i].margin.Sum(Edge.Right);
         }
      }

      public override void Paint(Canvas p, Vector topLeft)
      {
         Vector tl = topLeft + location;
         foreach (LayoutBox box in _flows)
         {
            box.Paint(p, tl);
         }
      }
   }
    
   /// <summary>
   /// Places a central flow between pairs of key and value boxes: down pairs go to its left and up
   /// pairs to its right. Keys are positioned from the overall top and values from the overall
   /// bottom.
   /// </summary>
   class PairedRowsBox : LayoutBox
   {
      LayoutBox multi;
      List<KeyValuePair<LayoutBox, LayoutBox>> covers_up;
      List<KeyValuePair<LayoutBox, LayoutBox>> covers_down;

      public PairedRowsBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }

      public override void Format()
      {
         multi = GetFlow(0, true);
         int i;
         int up_c = covers_up.Count;
         int down_c = covers_down.Count;

         double top = multi.margin[Edge.Top];
         double bottom = multi.margin[Edge.Bottom];

         double up_key_x = 0;
         double up_value_x = 0;

         // On each side the key line and the value line grow separately by summing widths. Top
         // takes the tallest value total and bottom the tallest key total.
         for (i = 0; i < up_c; i++)
         {
            top = Math.Max(top, covers_up[i].Value.margin.Sum(Edge.Top));
            bottom = Math.Max(bottom, covers_up[i].Key.margin.Sum(Edge.Top));
            up_key_x += covers_up[i].Key.margin.Sum(Edge.Left);
            up_value_x += covers_up[i].Value.margin.Sum(Edge.Left);
         }

         double down_key_x = 0;
         double down_value_x = 0;

         for (i = 0; i < down_c; i++)
         {
            top = Math.Max(top, covers_down[i].Value.margin.Sum(Edge.Top));
            bottom = Math.Max(bottom, covers_down[i].Key.margin.Sum(Edge.Top));
            down_key_x += covers_down[i].Key.margin.Sum(Edge.Left);
            down_value_x += covers_down[i].Value.margin.Sum(Edge.Left);
         }

         // The width is the wider column of each side plus the central flow.
         margin = new Extent(0, bottom, Math.Max(down_key_x, down_value_x) + Math.Max(up_key_x, up_value_x) + multi.margin.Sum(Edge.Right), top);

         double key_x = 0;
         double value_x = 0;

         // Down pairs fill from x = 0, with keys and values keeping separate running x so the two
         // lines can differ in width.
         for (i = 0; i < down_c; i++)
         {
            covers_down[i].Key.location[Edge.Top] = top - covers_down[i].Key.margin[Edge.Top];
            covers_down[i].Key.location[Edge.Right] = key_x + covers_down[i].Key.margin[Edge.Left];
            covers_down[i].Value.location[Edge.Top] = bottom - covers_down[i].Value.margin[Edge.Bottom];
            covers_down[i].Value.location[Edge.Right] = value_x + covers_down[i].Value.margin[Edge.Left];
            key_x += covers_down[i].Key.margin.Sum(Edge.Left);
            value_x += covers_down[i].Value.margin.Sum(Edge.Left);
         }

         // The central flow starts after the wider down line. For example, keys totalling 10 and
         // values totalling 14 put it at 14 plus its left margin. Both up lines then restart from
         // its right edge.
         multi.location[Edge.Top] = 0;
         multi.location[Edge.Right] = Math.Max(key_x, value_x) + multi.margin[Edge.Left];
         key_x = value_x = multi.location[Edge.Right] + multi.margin[Edge.Right];

         for (i = 0; i < up_c; i++)
         {
            covers_up[i].Key.location[Edge.Top] = top - covers_up[i].Key.margin[Edge.Top];
            covers_up[i].Key.location[Edge.Right] = key_x + covers_up[i].Key.margin[Edge.Left];
            covers_up[i].Value.location[Edge.Top] = bottom - covers_up[i].Value.margin[Edge.Bottom];
            covers_up[i].Value.location[Edge.Right] = value_x + covers_up[i].Value.margin[Edge.Left];
            key_x += covers_up[i].Key.margin.Sum(Edge.Left);
            value_x += covers_up[i].Value.margin.Sum(Edge.Left);
         }
      }
   }

   class WrapperBox : LayoutBox
   {
      private LayoutBox _content;

      public WrapperBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }

      public override void Paint(Canvas p, Vector topLeft)
      {
         _content.Paint(p, topLeft + location);
      }

      public override void Format()
      {
         _content = GetContentFlow();
         margin = _content.margin;
      }
   }

   class PlaceholderBox : LayoutBox
   {
      public PlaceholderBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }
   }

   class BlankBox : LayoutBox
   {
      public BlankBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }
   }

   /// <summary>
   /// Draws a sign path around one or more flows and may paint a separate text flow as well.
   /// </summary>
   class RadicalBox : LayoutBox
   {
      private List<LayoutBox> _flows;
      LayoutBox _textFlow;
      /// <summary>
      /// Stroke width, set in Format from the root metrics' line thickness.
      /// </summary>
      double _pinArrow;
      /// <summary>
      /// The sign's horizontal lead-in is the computed height divided by this value, for example
      /// 10.67 / 4 ≈ 2.67.
      /// </summary>
      double _pinHorizontal = 4.0;

      public RadicalBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }

      public override void Paint(Canvas p, Vector topLeft)
      {
         Vector tl = topLeft + location;
         foreach (LayoutBox box in _flows)
         {
            box.Paint(p, tl);
         }

         p.SetLineWidth(_pinArrow);

         // The path runs from the top-left to a point height/_pinHorizontal before rx, moves
         // vertically by the bottom margin, goes to rx at the top margin and then across the full
         // width. With no flows, rx falls back to the whole width.
         p.MoveTo(tl);
         double rx = _flows.Count > 0 ? _flows[0].location.X : margin.Sum(Edge.Right);
         p.LineTo(tl.X + rx - margin.Sum(Edge.Top) / _pinHorizontal, tl.Y);
         p.LineTo(tl.X + rx - margin.Sum(Edge.Top) / _pinHorizontal, tl.Y - margin[Edge.Bottom]);
         p.LineTo(tl.X + rx, tl.Y + margin[Edge.Top]);
         p.LineTo(tl.X + margin.Sum(Edge.Right), tl.Y + margin[Edge.Top]);

         p.Stroke(Dalronia.Drawing.Canvas.Black);

         // The text flow is painted after the stroke, so it sits over the lines.
         if (_textFlow != null)
         {
            _textFlow.Paint(p, tl);
         }
      }

      public override void Format()
      {
         // A local name id of 3507 selects the form that puts every flow under the sign. Otherwise
         // flow 0 goes under it and flow 1 becomes the separate text flow.
         if (_element.Name.LocalName.Id == 3507)
         {
            _flows = GetFlows();
         }
         else
         {
            _flows = new List<LayoutBox>(1);
            _flows.Add(GetFlow(0, true));
            _textFlow = GetFlow(1, true);
         }

         _pinArrow = GetLength(root.Metrics.LineThickness);

         int i;
         int c = _flows.Count;

         double layout_top = 0d;
         double layout_bottom = 0d;
         double layout_right = 0d;

         for (i = 0; i < c; i++)
         {
            layout_top = Math.Max(layout_top, _flows[i].margin[Edge.Top]);
            layout_bottom = Math.Max(layout_bottom, _flows[i].margin[Edge.Bottom]);
            layout_right += _flows[i].margin.Sum(Edge.Right);
         }
         double height = layout_top + layout_bottom;
         double top_height = _textFlow != null ? _textFlow.margin.Sum(Edge.Top) : 0d;
         double textright = _textFlow != null ? _textFlow.margin.Sum(Edge.Right) : 0d;

         // Worked case: flows of height 10 and no text flow give new_height = 5.1667 + max(0, 5.5)
         // = 10.6667, up_area 5.5 and central_area 5.1667. A text flow of total height 8 would
         // raise new_height to 13.1667 and up_area to 8.
         double new_height = 0.5166666666666667 * height + Math.Max(top_height, 0.55 * height);
         // The width adds the flows, the text flow and the lead-in, here 10.6667 / 4 ≈ 2.67.
         double right = layout_right + textright + new_height / _pinHorizontal;
         double up_area = new_height - 0.5166666666666667 * height;
         double central_area = 0.5166666666666667 * height;
         margin = new Extent(0, central_area, right, up_area);

         // x starts after the lead-in, corrected by the first flow's left margin. Each flow is
         // then shifted right by the text flow's width.
         double x = new_height / _pinHorizontal + ((c > 0 ? _flows[0].margin[Edge.Left] : 0d) - margin[Edge.Left]);
         for (i = 0; i < c; i++)
         {
            // Every flow gets the same bottom location, margin bottom minus half of new_height; in
            // the worked case that is 5.1667 − 5.3333 ≈ −0.17.
            _flows[i].location[Edge.Bottom] = margin[Edge.Bottom] - new_height / 2;
            _flows[i].location[Edge.Right] = textright + x;
            x += _flows[i].margin.Sum(Edge.Right);
         }
         if (_textFlow != null)
         {
            _textFlow.location[Edge.Top] = _textFlow.margin[Edge.Bottom];
         }

         if (_textFlow != null)
         {
            _textFlow.location[Edge.Right] = _textFlow.margin[Edge.Left] - margin[Edge.Left];
         }
      }
   }

   /// <summary>
   /// Places its flows in one row, the same way RootBox.Format does.
   /// </summary>
   class StackedRowBox : LayoutBox
   {
      private List<LayoutBox> _flows;

      public StackedRowBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }

      public override void Paint(Canvas p, Vector topLeft)
      {
         Vector tl = topLeft + location;
         foreach (LayoutBox box in _flows)
         {
            box.Paint(p, tl);
         }
      }

      public override void Format()
      {
         _flows = GetFlows();
         int i;
         int c = _flows.Count;

         double top = 0d;
         double bottom = 0d;
         double right = 0d;

         for (i = 0; i < c; i++)
         {
            top = Math.Max(top, _flows[i].margin[Edge.Top]);
            bottom = Math.Max(bottom, _flows[i].margin[Edge.Bottom]);
            right += _flows[i].margin.Sum(Edge.Right);
         }

         margin = new Extent(0, bottom, right, top);

         double x = 0;

         for (i = 0; i < c; i++)
         {
            _flows[i].location[Edge.Top] = 0;
            _flows[i].location[Edge.Right] = x + _flows[i].margin[Edge.Left];
            x += _flows[i].margin.Sum(Edge.Right);
         }
      }
   }

   /// <summary>
   /// No Format or Paint override, so layout and painting come from LayoutBox.
   /// </summary>
   class SymbolBox : LayoutBox
   {
      public SymbolBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }
   }

   class MarkBox : LayoutBox
   {
      public MarkBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }
   }

   /// <summary>
   /// Places a base with a superscript, a subscript or both at its right.
   /// </summary>
   class ScriptBox : LayoutBox
   {
      private LayoutBox _base;
      private LayoutBox _subscript;
      private LayoutBox _superscript;
      private bool _noSubscript;
      private bool _noSuperscript;

      public ScriptBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }

      public override void Paint(Canvas p, Vector topLeft)
      {
         Vector tl = topLeft + location;
         _base.Paint(p, tl);
         if (!_noSubscript)
         {
            _subscript.Paint(p, tl);
         }
         if (!_noSuperscript)
         {
            _superscript.Paint(p, tl);
         }
      }

      public override void Format()
      {
         _base = GetFlow(0, true);
         _superscript = GetFlow(1, true);
         _subscript = GetFlow(2, false);
         // A superscript-only tag drops the subscript. A subscript-only tag drops the superscript
         // and reads the subscript from flow 1. Any other tag keeps flow 1 above and flow 2 below.
         int tag = _element.Name.LocalName.Id;
         if (tag == root.Metrics.SuperscriptTag.LocalName.Id)
         {
            _noSubscript = true;
         }
         else if (tag == root.Metrics.SubscriptTag.LocalName.Id)
         {
            _noSuperscript = true;
            _subscript = _superscript;
         }

         // Scripts extend the base's ascent or descent only when they are taller: base top 6 with
         // a superscript total of 8 gives top 8. The width is the base width plus the wider script
         // present.
         double top = _noSuperscript ? _base.margin[Edge.Top] : Math.Max(_base.margin[Edge.Top], _superscript.margin.Sum(Edge.Top));
         double bottom = _noSubscript ? _base.margin[Edge.Bottom] : Math.Max(_base.margin[Edge.Bottom], _subscript.margin.Sum(Edge.Top));
         double right = _base.margin.Sum(Edge.Left) + (_noSuperscript ? _subscript.margin.Sum(Edge.Left) : _noSubscript ? _superscript.margin.Sum(Edge.Left) : Math.Max(_superscript.margin.Sum(Edge.Left), _subscript.margin.Sum(Edge.Left)));
         margin = new Extent(0, bottom, right, top);

         _base.location[Edge.Top] = 0;
         _base.location[Edge.Right] = _base.margin[Edge.Left];
         if (!_noSubscript)
         {
            // Scripts are right-aligned to the box width, and their outer edges are set against
            // the box's top and bottom.
            _subscript.location[Edge.Right] = right - _subscript.margin[Edge.Right];
            _subscript.location[Edge.Bottom] = bottom - _subscript.margin[Edge.Top];
         }
         if (!_noSuperscript)
         {
            _superscript.location[Edge.Right] = right - _superscript.margin[Edge.Right];
            _superscript.location[Edge.Top] = top - _superscript.margin[Edge.Bottom];
         }
      }
   }

   /// <summary>
   /// Lays out rows of cells on a grid that honours row and column spans, sizes each column, then
   /// stacks the rows and aligns the whole table.
   /// </summary>
   class TableBox : LayoutBox
   {
      private List<LayoutBox> _rows;

      public TableBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }

      public override void Paint(Canvas p, Vector topLeft)
      {
         Vector tl = topLeft + location;

         foreach (LayoutBox box in _rows)
         {
            box.Paint(p, tl);
         }
      }

      /// <summary>
      /// True when `count` cells in `row` from `column` onward are all empty. The caller passes
      /// ColumnSpan as the count, so the check covers the cell's columns.
      /// </summary>
      private bool IsFree(CellInfo[,] grid, int row, int column, int count)
      {
         int i;
         for (i = 0; i < count; i++)
         {
            if (grid[row, i + column] != null)
            {
               break;
            }
         }
         return i == count;
      }

      /// <summary>
      /// Returns the grid, copied into a wider one when it has fewer than `columns` columns.
      /// </summary>
      private static CellInfo[,] Widen(CellInfo[,] grid, int columns)
      {
         // When the grid is already wide enough the same array comes back, so callers must
         // reassign the result.
         if (columns <= grid.GetLength(1))
         {
            return grid;
         }
         // The row count is kept and cells are copied by position, which leaves the added columns
         // null.
         CellInfo[,] wider = new CellInfo[grid.GetLength(0), columns];
         for (int r = 0; r < grid.GetLength(0); r++)
         {
            for (int c = 0; c < grid.GetLength(1); c++)
            {
               wider[r, c] = grid[r, c];
            }
         }
         return wider;
      }

      /// <summary>
      /// Width of `count` columns from `from` onward, each followed by one gap.
      /// </summary>
      private static double ColumnsWidth(double[] widths, int from, int count, double spacing)
      {
         // Widths 10 and 20 with spacing 12, counted from 0 over 2 columns, give 10+12+20+12 = 54.
         // Callers subtract one spacing where the trailing gap is not wanted.
         double total = 0d;
         for (int c = from; c < from + count; c++)
         {
            total += widths[c] + spacing;
         }
         return total;
      }

      public override void Format()
      {
         // At least one row is expected, because the first row is read below without a check.
         _rows = GetFlows();
         int i, j;
         int columnsCount = 0;
         int rowsCount = _rows.Count;

         // The first row's column spans give the starting column count; the grid widens when a
         // later row needs more columns.
         List<LayoutBox> firstRow = _rows[0].GetFlows();
         CellInfo cell;
         for (j = 0; j < firstRow.Count; j++)
         {
            cell = new CellInfo(firstRow[j], 0d, j);
            columnsCount += cell.ColumnSpan;
         }

         CellInfo[,] grid = new CellInfo[rowsCount, columnsCount];
         List<CellInfo>[] rowInfos = new List<CellInfo>[rowsCount];
         List<LayoutBox> rowCells;
         int column, spanRow, spanColumn;
         // Each cell tries its own index first and moves right past columns taken by earlier cells
         // or by row spans from above. For example, a cell at column 0 spanning two rows pushes
         // the next row's first cell to column 1.
         for (i = 0; i < _rows.Count; i++)
         {
            rowCells = _rows[i].GetFlows();
            rowInfos[i] = new List<CellInfo>();
            for (j = 0; j < rowCells.Count; j++)
            {
               cell = new CellInfo(rowCells[j], i, j);
               column = j;
               // Widening before every IsFree keeps column + ColumnSpan inside the grid; a cell
               // pushed past the first row's width lands in the new, empty columns.
               grid = Widen(grid, column + cell.ColumnSpan);
               while (!IsFree(grid, i, column, cell.ColumnSpan))
               {
                  column++;
                  grid = Widen(grid, column + cell.ColumnSpan);
               }
               cell.GridColumn = column;
               rowInfos[i].Add(cell);
               // Row spans are clipped at the last row. One CellInfo fills every slot it covers,
               // which is why the span pass checks GridColumn == j to visit each cell once.
               for (spanRow = 0; spanRow < cell.RowSpan && i + spanRow < rowsCount; spanRow++)
               {
                  for (spanColumn = 0; spanColumn < cell.ColumnSpan; spanColumn++)
                  {
                     grid[i + spanRow, column + spanColumn] = cell;
                  }
               }
            }
         }

         // The column count is re-read because Widen may have grown the grid.
         columnsCount = grid.GetLength(1);
         double[] widths = new double[columnsCount];
         for (j = 0; j < columnsCount; j++)
         {
            for (i = 0; i < rowsCount; i++)
            {
               // The first pass uses only cells whose ColumnSpan is 1. Cells with a larger span are
               // dealt with next, so they do not widen a single column.
               if (grid[i, j] != null && grid[i, j].ColumnSpan == 1)
               {
                  widths[j] = Math.Max(widths[j], grid[i, j].Box.margin.Sum(Edge.Left));
               }
            }
         }

         int k, span;
         double cellWidth, spannedWidth;
         for (j = 0; j < columnsCount; j++)
         {
            for (i = 0; i < rowsCount; i++)
            {
               // A cell 30 wide across two columns of 10 each adds (30 − 20) / 2 = 5 to both,
               // giving 15 and 15. Columns already wide enough are left unchanged.
               if (grid[i, j] != null && grid[i, j].GridColumn == j && (span = grid[i, j].ColumnSpan) > 1)
               {
                  cellWidth = grid[i, j].Box.margin.Sum(Edge.Left);
                  spannedWidth = 0d;
                  for (k = 0; k < span; k++)
                  {
                     spannedWidth += widths[j + k];
                  }
                  if (cellWidth > spannedWidth)
                  {
                     for (k = 0; k < span; k++)
                     {
                        widths[j + k] += (cellWidth - spannedWidth) / span;
                     }
                  }
               }
            }
         }

         int rowTotal = _rows.Count;
         // The gap between columns equals the element's font size.
         double spacing = _element.TextStyle.FontSize;
         TableRowBox row;
         double rowTop, rowBottom, rowRight, x;
         for (j = 0; j < rowTotal; j++)
         {
            // Each row flow must be a TableRowBox whose cells were filled by its own Format.
            // rowInfos[j] lists the same cells in the same order, so index i matches.
            row = _rows[j] as TableRowBox;
            rowTop = 0d;
            rowBottom = 0d;
            rowRight = 0d;
            for (i = 0; i < row.cells.Count; i++)
            {
               rowTop = Math.Max(rowTop, row.cells[i].margin[Edge.Top]);
               rowBottom = Math.Max(rowBottom, row.cells[i].margin[Edge.Bottom]);
               // A row's width is the far edge of the rightmost column it uses; the trailing gap
               // is removed next.
               rowRight = Math.Max(rowRight, ColumnsWidth(widths, 0, (int)rowInfos[j][i].GridColumn + rowInfos[j][i].ColumnSpan, spacing));
            }
            rowRight -= spacing;
            row.margin = new Extent(0, rowBottom, rowRight, rowTop);
            x = 0d;
            for (i = 0; i < row.cells.Count; i++)
            {
               row.cells[i].location[Edge.Top] = 0;
               // With widths 10 and 20 and spacing 12, a cell in column 1 starts at x = 22, and a
               // cell spanning both columns has cellWidth 54 − 12 = 42.
               x = ColumnsWidth(widths, 0, (int)rowInfos[j][i].GridColumn, spacing);
               cellWidth = ColumnsWidth(widths, (int)rowInfos[j][i].GridColumn, rowInfos[j][i].ColumnSpan, spacing) - spacing;
               // Each cell is centred within the width of the columns it spans.
               row.cells[i].location[Edge.Right] = x + row.cells[i].margin[Edge.Left] + cellWidth / 2d - row.cells[i].margin.Sum(Edge.Right) / 2d;
            }
         }

         int alignRow = 0;
         double height = 0d;
         double depth = 0d;
         double width = 0d;
         // When Type is −5 the value is read as an AttributeWrapper: item 1 gives a 1-based row
         // number and item 0's Type gives an alignment constant.
         AttributeValue align = root.Metrics.TableAlignKey.GetValue(_element);
         double y;
         if (align.Type == -5)
         {
            AttributeWrapper alignList = align as AttributeWrapper;
            alignRow = (int)alignList[1].GetLength(LengthUnit.None, null, null);
            // Rows above the align row add to height and rows below add to depth. With three rows
            // each of top 6 and bottom 4, baseline alignment on row 2 gives height 10 + 6 = 16 and
            // depth 4 + 10 = 14.
            for (i = 1; i <= rowTotal; i++)
            {
               if (i < alignRow)
               {
                  height += _rows[i - 1].margin.Sum(Edge.Top);
               }
               else if (i == alignRow)
               {
                  switch (alignList.Items[0].Type)
                  {
                     case AlignmentAttribute.Baseline:
                     case AlignmentAttribute.Axis:
                        height += _rows[i - 1].margin[Edge.Top];
                        depth += _rows[i - 1].margin[Edge.Bottom];
                        break;
                     case AlignmentAttribute.Center:
                        depth = _rows[i - 1].margin.Sum(Edge.Top) / 2d;
                        height += depth;
                        break;
                     case AlignmentAttribute.Top:
                        depth += _rows[i - 1].margin.Sum(Edge.Top);
                        break;
                     case AlignmentAttribute.Bottom:
                        height += _rows[i - 1].margin.Sum(Edge.Top);
                        break;
                  }
               }
               else
               {
                  depth += _rows[i - 1].margin.Sum(Edge.Top);
               }
               width = Math.Max(width, _rows[i - 1].margin.Sum(Edge.Right));
            }
         }
         else
         {
            for (i = 0; i < rowTotal; i++)
            {
               height += _rows[i].margin.Sum(Edge.Top);
               width = Math.Max(width, _rows[i].margin.Sum(Edge.Right));
            }
            // Without a row number the stacked total is split. Centre, baseline and axis put half
            // above and half below, so 30 becomes 15 and 15. Top puts all of it below, and bottom
            // or any other value leaves it all above.
            switch (align.Type)
            {
               case AlignmentAttribute.Center:
               case AlignmentAttribute.Baseline:
               case AlignmentAttribute.Axis:
                  depth = height = height / 2d;
                  break;
               case AlignmentAttribute.Top:
                  depth = height;
                  height = 0d;
                  break;
            }
         }

         margin = new Extent(0, depth, width, height);
         y = 0d;
         // Rows stack downward from the top. With height 16 and rows of top 6 and total 10, the
         // first row gets a Top location of 16 − 0 − 6 = 10 and the second 16 − 10 − 6 = 0.
         for (i = 0; i < rowTotal; i++)
         {
            _rows[i].location[Edge.Top] = height - y - _rows[i].margin[Edge.Top];
            _rows[i].location[Edge.Right] = _rows[i].margin[Edge.Left];
            y += _rows[i].margin.Sum(Edge.Top);
         }
      }

      /// <summary>
      /// Holds one cell's spans and alignments, read from the root's attribute keys, plus where it
      /// sits. GridColumn starts as the cell's index, and TableBox.Format moves it to the column
      /// where the cell is placed.
      /// </summary>
      private class CellInfo
      {
         internal LayoutBox Box;
         internal int RowSpan;
         internal int ColumnSpan;
         internal int RowAlignment;
         internal int ColumnAlignment;
         internal double GridRow;
         internal double GridColumn;

         internal CellInfo(LayoutBox box, double row, double column)
         {
            Box = box;
            RowSpan = ((IntegerAttribute)box.root.Metrics.RowSpanKey.GetValue(box._element)).Value;
            ColumnSpan = ((IntegerAttribute)box.root.Metrics.ColumnSpanKey.GetValue(box._element)).Value;
            RowAlignment = box.root.Metrics.RowAlignment.GetValue(box._element).Type;
            ColumnAlignment = box.root.Metrics.ColumnAlignment.GetValue(box._element).Type;
            GridRow = row;
            GridColumn = column;
         }
      }
   }

   /// <summary>
   /// Places its flows in one row, the same way RootBox.Format does.
   /// </summary>
   class GroupBox : LayoutBox
   {
      private List<LayoutBox> _flows;

      public GroupBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }

      public override void Paint(Canvas p, Vector topLeft)
      {
         Vector tl = topLeft + location;
         foreach (LayoutBox box in _flows)
         {
            box.Paint(p, tl);
         }
      }

      public override void Format()
      {
         _flows = GetFlows();
         int i;
         int c = _flows.Count;

         double top = 0d;
         double bottom = 0d;
         double right = 0d;

         for (i = 0; i < c; i++)
         {
            top = Math.Max(top, _flows[i].margin[Edge.Top]);
            bottom = Math.Max(bottom, _flows[i].margin[Edge.Bottom]);
            right += _flows[i].margin.Sum(Edge.Right);
         }

         margin = new Extent(0, bottom, right, top);

         double x = 0;

         for (i = 0; i < c; i++)
         {
            _flows[i].location[Edge.Top] = 0;
            _flows[i].location[Edge.Right] = x + _flows[i].margin[Edge.Left];
            x += _flows[i].margin.Sum(Edge.Right);
         }
      }
   }

   /// <summary>
   /// Measures and draws one text run, taken from the element itself or, failing that, from its
   /// first child.
   /// </summary>
   class TextRunBox : LayoutBox
   {
      public TextRunBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }

      public override void Paint(Canvas p, Vector topLeft)
      {
         // Uses the same source lookup as Format; when there is no source nothing is drawn.
         TextSourceNode source = _element as TextSourceNode;
         if (source == null && _element.ChildNodes.Count != 0)
         {
            source = _element.ChildNodes[0] as TextSourceNode;
         }
         if (source == null)
         {
            return;
         }
         TextRun run = source.Run;
         Vector tl = topLeft + location;
         p.DrawText(run, tl.X, tl.Y, NodeKind.Text);
      }

      public override void Format()
      {
         TextSourceNode source = _element as TextSourceNode;
         if (source == null && _element.ChildNodes.Count != 0)
         {
            source = _element.ChildNodes[0] as TextSourceNode;
         }
         if (source == null)
         {
            margin = new Extent(0, 0, 0, 0);
            location = new Vector(0, 0);
            return;
         }
         TextRun run = source.Run;
         double width = 0d;
         TextEnumerator glyphs = new TextEnumerator(run.Text);
         TextMeasure.GlyphInfo glyph = default(TextMeasure.GlyphInfo);
         bool measured = false;
         // Only glyphs that are neither control nor hidden add width, each scaled by the current
         // font size.
         while (glyphs.MoveNext(run.Length, 65535))
         {
            glyph = glyphs.Glyph;
            if (!glyph.IsControl && !glyph.IsHidden)
            {
               width += glyph.Measure.Width(TextRangeSource.Default) * glyphs.FontSize;
               measured = true;
            }
         }
         // The vertical extent uses the font of the last glyph read. A run with no visible glyph
         // has no extent.
         if (!measured)
         {
            margin = new Extent(0, 0, 0, 0);
            location = new Vector(0, 0);
            return;
         }
         // Bounding-box values are divided by units per em and multiplied by the font size, so a
         // bottom of 800 at size 12 with 1000 units per em gives 9.6.
         System.Drawing.Rectangle bbox = glyph.Measure.Font.FontBBox;
         double bboxTop = -bbox.Y * glyphs.FontSize / glyph.Measure.Font.UnitsPerEm;
         double bboxBottom = bbox.Bottom * glyphs.FontSize / glyph.Measure.Font.UnitsPerEm;
         double ascent = glyph.Measure.Font.Metrics[FontMetricKind.Ascent, true];
         double descent = glyph.Measure.Font.Metrics[FontMetricKind.Descent, true];
         // The shift is added to top and subtracted from bottom, so their sum stays bboxBottom +
         // bboxTop.
         location.Y = (descent - ascent) * bboxBottom;
         double top = bboxBottom + location.Y;
         double bottom = bboxTop - location.Y;
         margin = new Extent(0, bottom, width, top);
      }
   }

   /// <summary>
   /// A row of table cells. Its Format only collects the cells; TableBox.Format sets the row's
   /// margin and each cell's location.
   /// </summary>
   class TableRowBox : LayoutBox
   {
      internal List<LayoutBox> cells;

      public TableRowBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }

      public override void Paint(Canvas p, Vector topLeft)
      {
         Vector tl = topLeft + location;
         foreach (LayoutBox box in cells)
         {
            box.Paint(p, tl);
         }
      }

      public override void Format()
      {
         cells = GetFlows();
      }
   }

   /// <summary>
   /// Stacks an over box above and an under box below a base, centring all three within the widest.
   /// </summary>
   class UnderOverBox : LayoutBox
   {
      private LayoutBox _base;
      private LayoutBox _under;
      private LayoutBox _over;
      private bool _noOver;
      private bool _noUnder;

      public UnderOverBox(LayoutNode e, LayoutBox parent, RootBox box)
         : base(e, parent, box)
      {
      }

      public override void Paint(Canvas p, Vector topLeft)
      {
         Vector tl = topLeft + location;
         _base.Paint(p, tl);
         if (!_noUnder)
         {
            _under.Paint(p, tl);
         }
         if (!_noOver)
         {
            _over.Paint(p, tl);
         }
      }

      public override void Format()
      {
         _base = GetFlow(0, true);
         _under = GetFlow(1, true);
         _over = GetFlow(2, false);
         // An under-only tag drops the over box. An over-only tag drops the under box and reads
         // the over box from flow 1.
         int tag = _element.Name.LocalName.Id;
         if (tag == root.Metrics.UnderTag.LocalName.Id)
         {
            _noOver = true;
         }
         else if (tag == root.Metrics.OverTag.LocalName.Id)
         {
            _noUnder = true;
            _over = _under;
         }

         // Unlike ScriptBox, the added boxes' heights add to the base rather than taking a
         // maximum: base top 6 with an over total of 5 gives top 11.
         double top = _base.margin[Edge.Top] + (_noOver ? 0d : _over.margin.Sum(Edge.Top));
         double bottom = _base.margin[Edge.Bottom] + (_noUnder ? 0d : _under.margin.Sum(Edge.Top));
         double right = Math.Max(_base.margin.Sum(Edge.Left), _noOver ? _under.margin.Sum(Edge.Left) : _noUnder ? _over.margin.Sum(Edge.Left) : Math.Max(_under.margin.Sum(Edge.Left), _over.margin.Sum(Edge.Left)));
         margin = new Extent(0, bottom, right, top);

         _base.location[Edge.Top] = 0;
         // For centring, a base of width 10 in a box of width 20 shifts by (20 − 10) / 2 = 5 plus
         // its left margin.
         _base.location[Edge.Right] = _base.margin[Edge.Left] + (right - _base.margin.Sum(Edge.Left)) / 2d;
         if (!_noOver)
         {
            _over.location[Edge.Top] = top - _over.margin[Edge.Top];
            _over.location[Edge.Right] = _over.margin[Edge.Left] + (right - _over.margin.Sum(Edge.Left)) / 2d;
         }
         if (!_noUnder)
         {
            _under.location[Edge.Bottom] = bottom - _under.margin[Edge.Bottom];
            _under.location[Edge.Right] = _under.margin[Edge.Left] + (right - _under.margin.Sum(Edge.Left)) / 2d;
         }
      }
   }
}
