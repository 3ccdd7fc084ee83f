/*
 * Tracks a reading position inside a table during layout: the current row, the current row group,
 * and one slot per column that pairs a cell with a content position inside it. A position starts
 * at the table's first row or is rebuilt from a saved layout grid. It then moves group by group:
 * AdvanceRowGroup jumps to the next group's first row with fresh cell positions, and ReadRowGroup
 * or ReadPart return entries that pair each cell with the position to read it from. Both read
 * methods clear and refill one shared entries list, so a returned result is only good until the
 * next read. InsertBefore and Next always throw.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Formatting.Layout;

namespace Dalronia.Formatting.Contents.Positions.Fo
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using TableElement = Dalronia.Formatting.Contents.Fo.TableContent;
    using CellGrid = Dalronia.Formatting.Layout.TableLayoutState;
    using RowGroup = Dalronia.Formatting.Contents.TextSpan;
    using PartType = Dalronia.Formatting.Contents.ContentLayout;
    internal class TableContentPosition: ContentPosition
    {
        /// <summary>
        /// One slot per table column. A slot holds a position only for the column where a cell
        /// begins; columns covered by a span from the left, or with no cell, stay null.
        /// </summary>
        private readonly CellPosition[] cells;
        private TableElement table;
        private int rowNumber;
        /// <summary>
        /// Index into table.RowRanges for the group being read.
        /// </summary>
        private int rowGroupIndex;
        /// <summary>
        /// Set for a table with no rows or once AdvanceRowGroup runs past the last group, and makes
        /// IsAtEnd true whatever the row number.
        /// </summary>
        private bool finished;
        /// <summary>
        /// Number of rows consumed by the latest ReadRowGroup or ReadPart call.
        /// </summary>
        public int RowsRead;
        /// <summary>
        /// Reused by ReadRowGroup and ReadPart, which clear it and return it directly, so a caller
        /// holding an earlier result sees it replaced.
        /// </summary>
        private readonly List<CellEntry> entries = new List<CellEntry>();

        public TableContentPosition(ContentElement element) : base(element)
        {
            table = element.Children3 as TableElement;
            if (table == null)
                throw new ArgumentException("element is incorrect table element.");

            rowNumber = 0;
            rowGroupIndex = 0;
            // For an empty table cells stays null and the position is finished at once. IsAtStart,
            // IsAtEnd and HasContentAhead test RowCount or finished before touching cells.
            if (table.RowCount > 0)
            {
                cells = new CellPosition[table.Columns];
                for (int i = 0; i < table.Columns; i++)
                {
                    // Only the slot equal to the cell's own column gets a position. A cell
                    // spanning columns 1 and 2 is read once through slot 1, and slot 2 stays null.
                    if ((table[rowNumber, i] != null) && (table[rowNumber, i].Column == i))
                        cells[i] = new CellPosition(table[rowNumber, i], table[rowNumber, i].Element.GetPosition(null, null));
                    else
                        cells[i] = null;
                }
            }
            else
            {
                finished = true;
            }
        }

        /// <summary>
        /// Resumes from a layout state: reading restarts at grid.StartRow with the cell progress
        /// the grid recorded.
        /// </summary>
        public TableContentPosition(ContentElement element, CellGrid grid) : base(element)
        {
            if (element.Children3 == null)
                throw new ArgumentException("element is incorrect table element.");

            table = element.Children3 as TableElement;
            if (table == null)
                throw new ArgumentException("element is incorrect table element.");

            if (table.Contents == null)
                throw new InvalidOperationException("Contents of element have to be already filled.");
            rowNumber = grid.StartRow;
            rowGroupIndex = -1;
            // Picks the first row group whose end lies past the start row. With groups at offset 0
            // length 3 and offset 3 length 4, start row 5 gives index 1, because 5 is not below 3
            // but is below 7.
            for (int i = 0; i < table.RowCount; i++)
            {
                if (rowNumber < table.RowRanges[i].Offset + table.RowRanges[i].Length)
                {
                    rowGroupIndex = i;
                    break;
                }
            }
            if (rowGroupIndex == -1)
                throw new ArgumentException("rowNr");

            cells = new CellPosition[table.Columns];
            for (int i = 0; i < cells.Length; i++)
            {
                // When the grid holds an item here, the table cell takes its Row and RowSpan from
                // it. The slot then gets a new cell built from the grid item, with a position
                // created by the item's layout box.
                CellItem<LayoutBox> x = grid[rowNumber, i];
                if (x != null)
                {
                    TableElement.TableCell td = table[rowNumber, i];
                    td.Row = x.Row;
                    td.RowSpan = x.RowSpan;
                    cells[i] = new CellPosition(
                        new TableElement.TableCell(x.Row, x.Column, x.RowSpan, x.ColumnSpan, x.Item.Content2, PartType.Header), x.Item.CreatePosition(null));
                }
                else
                {
                    TableElement.TableCell td = table[rowNumber, i];
                    // With no grid item, only a cell that begins on this row gets a fresh
                    // position. It is moved to its end when the whole grid is finished.
                    if ((td != null) && (td.Row == rowNumber))
                    {
                        cells[i] = new CellPosition(td, td.Element.GetPosition(null, null));
                        if (grid.IsFinished)
                            cells[i].Position.MoveTo();
                    }
                }
                // Columns the grid marks finished are moved to their end, so they yield no more
                // content.
                if (grid.FinishedColumns[i])
                    cells[i].Position.MoveTo();
            }
        }

        /// <summary>
        /// Each slot is cloned, and CellPosition's copy clones its content position, so advancing
        /// the copy leaves the original's cell positions where they were.
        /// </summary>
        protected TableContentPosition(TableContentPosition other) : base(other.Element)
        {
            table = other.table;
            rowNumber = other.rowNumber;
            rowGroupIndex = other.rowGroupIndex;
            finished = other.finished;
            if (other.cells != null)
            {
                cells = new CellPosition[table.Columns];
                for (int i = 0; i < cells.Length; i++)
                    cells[i] = (other.cells[i] != null) ? other.cells[i].Clone() : (CellPosition)null;
            }
        }

        /// <summary>
        /// The position counts as at start only on row 0 with every cell position at its start. An
        /// empty table always counts as at start.
        /// </summary>
        public override bool IsAtStart
        {
            get {
                if (table.RowCount == 0)
                    return true;
                if (rowNumber != 0)
                    return false;
                foreach (CellPosition cell in cells)
                {
                    if ((cell != null) && !cell.Position.IsAtStart)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Rows past RowCount are at the end. Exactly RowCount is the state MoveTo(null) leaves,
        /// and it counts as the end only once every cell position reports its end.
        /// </summary>
        public override bool IsAtEnd
        {
            get {
                if (finished)
                    return true;
                if (rowNumber < table.RowCount)
                    return false;
                if (rowNumber > table.RowCount)
                    return true;
                foreach (CellPosition cell in cells)
                {
                    if ((cell != null) && !cell.Position.IsAtEnd)
                        return false;
                }
                return true;
            }
        }

        public override void InsertBefore(ContentPosition other)
        {
            throw new InvalidOperationException("Unsupported operation in table context.");
        }

        public override void MoveTo(ContentPosition target = null)
        {
            // A null target moves to the end. The cells of the last row are given positions at
            // their end, then rowNumber becomes RowCount so IsAtEnd falls through to the per-cell
            // check. With 4 rows, row 3's cells are built and rowNumber becomes 4.
            if (target == null)
            {
                if (table.RowCount > 0)
                {
                    rowNumber = table.RowCount - 1;
                    for (int i = 0; i < table.Columns; i++)
                    {
                        TableElement.TableCell td = table[rowNumber, i];
                        if ((td == null) || (td.Row != rowNumber) || (td.Column != i))
                        {
                            cells[i] = null;
                            continue;
                        }
                        ContentPosition y = td.Element.GetPosition(null, null);
                        y.MoveTo();
                        cells[i] = new CellPosition(td, y);
                    }
                }
                rowNumber = table.RowCount;
                return;
            }

            // Any other target must be a TableContentPosition. Its state is copied and its slots
            // cloned, while this cells array keeps its length.
            TableContentPosition x = (TableContentPosition)target;
            rowNumber = x.rowNumber;
            rowGroupIndex = x.rowGroupIndex;
            finished = x.finished;
            table = x.table;
            for (int i = 0; i < cells.Length; i++)
                cells[i] = (x.cells[i] != null) ? x.cells[i].Clone() : (CellPosition)null;
        }

        public override ContentPosition Clone()
        {
            return new TableContentPosition(this);
        }

        public override bool HasContentAhead(ContentPosition other)
        {
            if (table.RowCount == 0)
                return false;

            // With no other position, the answer is whether rows remain.
            if (other == null)
            {
                if (rowNumber < table.RowCount)
                    return true;
                return false;
            }

            // False when this row is above the other's. Only when this position sits at RowCount
            // are slots compared, and it is true if any cell has content ahead of the other's
            // position in the same slot.
            TableContentPosition x = (TableContentPosition)other;
            if (rowNumber < x.RowNumber)
                return false;
            if (rowNumber == table.RowCount)
            {
                for (int i = 0; i < cells.Length; i++)
                {
                    if ((cells[i] != null) && (x.Cells[i] != null) && cells[i].Position.HasContentAhead(x.Cells[i].Position))
                        return true;
                }
            }
            return false;
        }

        public override ContentPosition Next(ContentPosition other, out ContentPosition next, ContextState context)
        {
            throw new InvalidOperationException("Unsupported operation in table context.");
        }

        /// <summary>
        /// Returns false only when other is given and this row lies above other's row. With a null
        /// other it always returns true.
        /// </summary>
        public bool HasRowBefore(TableContentPosition other)
        {
            if ((other == null) && (rowNumber < table.RowCount))
                return true;
            if ((other != null) && (rowNumber < other.rowNumber))
                return false;
            return true;
        }

        public bool AdvanceRowGroup(TableContentPosition other)
        {
            // At the last group the position becomes finished and reports false.
            if (rowGroupIndex == table.RowRanges.Count - 1)
            {
                finished = true;
                return false;
            }

            // The index advances before the check against other. If the next group starts below
            // other's row, false is returned with rowNumber and cells unchanged but the index
            // already moved.
            rowGroupIndex++;
            if ((other != null) && (table.RowRanges[rowGroupIndex].Offset > other.rowNumber))
                return false;

            rowNumber = table.RowRanges[rowGroupIndex].Offset;
            for (int i = 0; i < table.Columns; i++)
            {
                if ((table[rowNumber, i] != null) && (table[rowNumber, i].Column == i))
                    cells[i] = new CellPosition(table[rowNumber, i], table[rowNumber, i].Element.GetPosition(null, null));
                else
                    cells[i] = null;
            }
            return true;
        }

        /// <summary>
        /// Reads rows of the current group from rowNumber onward, stopping at the group's end or on
        /// reaching other's row. Example: a group at offset 2 of length 3, starting at row 2 with
        /// other at row 4, reads rows 2 and 3, leaving rowNumber 4 and RowsRead 2.
        /// </summary>
        public IEnumerable<CellEntry> ReadRowGroup(TableContentPosition other)
        {
            RowGroup x = table.RowRanges[rowGroupIndex];
            entries.Clear();
            RowsRead = 0;

            for (; ; )
            {
                for (int i = 0; i < table.Columns; i++)
                {
                    TableElement.TableCell td = table[rowNumber, i];
                    if ((td == null) || (td.Row != rowNumber) || (td.Column != i))
                        continue;

                    // The position is taken from the slot holding this column. A cell whose slot
                    // is empty yields no entry.
                    ContentPosition z = FindPosition(i, cells);
                    if (z == null)
                        continue;

                    ContentPosition y = null;
                    // A matching position from the other table position is taken only when the
                    // other position's row lies within this cell's span. Cells that end above that
                    // row get no match.
                    if ((other != null) && (other.rowNumber < td.Row + td.RowSpan))
                        y = FindPosition(i, other.Cells);

                    entries.Add(new CellEntry(td, z, y));
                }

                RowsRead++;
                rowNumber++;

                // On stopping at other's row, the slots are refilled so the next read can resume.
                // A cell beginning here gets a fresh position, a cell spanning from above keeps
                // whatever position its column already held, and an empty cell leaves the slot
                // null.
                if ((other != null) && (rowNumber == other.rowNumber))
                {
                    if (rowNumber >= table.RowCount)
                        break;

                    for (int i = 0; i < table.Columns; i++)
                    {
                        TableElement.TableCell td = table[rowNumber, i];
                        if (td == null)
                            cells[i] = null;
                        else if ((td.Row == rowNumber) && (td.Column == i))
                            cells[i] = new CellPosition(td, td.Element.GetPosition(null, null));
                        else
                            cells[i] = new CellPosition(td, FindPosition(i, cells));
                    }
                    break;
                }

                // The row group's last row has been read.
                if (rowNumber >= x.Offset + x.Length)
                    break;

                // Only cells that begin on the new row get fresh positions. Slots of cells
                // spanning down from above keep the position they have reached.
                for (int i = 0; i < table.Columns; i++)
                {
                    TableElement.TableCell td = table[rowNumber, i];
                    if ((td != null) && (td.Row == rowNumber) && (td.Column == i))
                        cells[i] = new CellPosition(td, td.Element.GetPosition(null, null));
                }
            }
            return entries;
        }

        /// <summary>
        /// Reads the header or footer rows from that part's own grid, starting every cell from its
        /// beginning in a local slot array. Entries carry no match, and rowNumber is left
        /// unchanged. Any other part type throws, and an empty part returns the cleared list.
        /// </summary>
        public IEnumerable<CellEntry> ReadPart(PartType partType)
        {
            entries.Clear();

            int rowCount;
            CellGrid<TableElement.TableCell> x;
            if (partType == PartType.Header)
            {
                rowCount = table.HeaderRowCount;
                x = table.HeaderCells;
            }
            else if (partType == PartType.Footer)
            {
                rowCount = table.FooterRowCount;
                x = table.FooterCells;
            }
            else
                throw new InvalidOperationException("Invalid part type.");
            if (rowCount == 0)
                return entries;

            CellPosition[] y = new CellPosition[table.Columns];
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < table.Columns; j++)
                {
                    TableElement.TableCell td = x[i, j];
                    if ((td != null) && (td.Row == i) && (td.Column == j))
                        y[j] = new CellPosition(td, td.Element.GetPosition(null, null));
                }
                for (int j = 0; j < table.Columns; j++)
                {
                    TableElement.TableCell td = x[i, j];
                    if ((td != null) && (td.Row == i) && (td.Column == j))
                    {
                        ContentPosition z = FindPosition(j, y);
                        entries.Add(new CellEntry(td, z, null));
                    }
                }
            }
            RowsRead = rowCount;
            return entries;
        }

        public RowGroup CurrentRowGroup
        {
            get {
                // Throws for an index outside RowRanges, such as the -1 the grid constructor uses
                // before it finds a group.
                if ((rowGroupIndex > -1) && (rowGroupIndex < table.RowRanges.Count))
                    return table.RowRanges[rowGroupIndex];
                
                throw new InvalidOperationException("There is no current row group. " +
                    "Call NextRowGroup() firstly.");
            }
        }

        public int RowGroupIndex
        {
            get { return rowGroupIndex; }
        }

        /// <summary>
        /// Returns the position of the first slot whose cell's Column equals column, or null when
        /// none matches or cells is null.
        /// </summary>
        private static ContentPosition FindPosition(int column, IEnumerable<CellPosition> cells)
        {
            if (cells != null)
            {
                foreach (CellPosition x in cells)
                {
                    if ((x != null) && (x.Cell.Column == column))
                        return x.Position;
                }
            }
            return null;
        }

        public int RowNumber
        {
            get { return rowNumber; }
        }

        public CellPosition[] Cells
        {
            get { return cells; }
        }

        public TableElement Table
        {
            get { return table; }
        }

        public override string ToString()
        {
            return string.Format("TableCP: {0} : {1}", table, rowNumber);
        }

        /// <summary>
        /// Pairs a cell with the position to read it from and, where found, the position the other
        /// table position holds for the same column.
        /// </summary>
        public class CellEntry
        {
            private readonly TableElement.TableCell cell;
            private readonly ContentPosition start;
            private readonly ContentPosition match;

            public CellEntry(TableElement.TableCell cell, ContentPosition start, ContentPosition match)
            {
                this.cell = cell;
                this.match = match;
                this.start = start;
            }

            public TableElement.TableCell Cell
            {
                get { return cell; }
            }

            public ContentPosition Position2
            {
                get { return start; }
            }

            public ContentPosition MatchPosition
            {
                get { return match; }
            }

            public override string ToString()
            {
                return cell.ToString();
            }
        }

        /// <summary>
        /// A cell together with a content position inside it. The copying constructor clones the
        /// content position, so copies advance independently.
        /// </summary>
        public class CellPosition
        {
            private readonly TableElement.TableCell cell;
            private readonly ContentPosition position;

            public CellPosition(CellPosition other)
            {
                cell = other.cell;
                position = other.position.Clone();
            }

            public CellPosition(TableElement.TableCell cell, ContentPosition position)
            {
                this.cell = cell;
                this.position = position;
            }

            public CellPosition Clone()
            {
                return new CellPosition(this);
            }

            public TableElement.TableCell Cell
            {
                get { return cell; }
            }

            public ContentPosition Position
            {
                get { return position; }
            }
        }
    }
}
