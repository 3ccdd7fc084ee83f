/*
 * Stores table cell layouts in a two-dimensional slot array addressed by absolute row numbers.
 * Every row index passed in is shifted by FirstRow, so a grid that resumes a table at row 7 is
 * read with rows 7 and up. Row heights go into a separate list that grows one row at a time in row
 * order. Enumeration walks the slots row by row, left to right, yielding only filled ones.
 * GridCell records a cell's position, spans, item and an optional weight.
 */
using System.Collections;
using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Formatting.Layout {
	public class GridCell<T> {
		private readonly int row;
		private readonly int column;
		private int columnSpan;
		private int rowSpan;
		private readonly T item;
        private double weight;

        public GridCell(int row, int column, int rowSpan, int columnSpan, T item, double weight) {
			this.row = row;
			this.column = column;
            this.columnSpan = columnSpan;
            this.rowSpan = rowSpan;
			this.item = item;
            this.weight = weight;
		}

        /// <summary>
        /// Without an explicit weight the cell's Weight is NaN.
        /// </summary>
        public GridCell(int row, int column, int rowSpan, int columnSpan, T item)
            : this(row, column, rowSpan, columnSpan, item, double.NaN) {
        }

		public int Row {
			get { return row; }
		}

		public int Column {
			get { return column; }
		}

		public int ColumnSpan {
			get { return columnSpan; }
            set { columnSpan = value; }
		}

		public int RowSpan {
			get { return rowSpan; }
            set { rowSpan = value; }
		}

		public T Item {
			get { return item; }
		}

        public double Weight {
            get { return weight; }
            set { weight = value; }
        }

		public override string ToString() {
			return string.Format("({0}:{1}, {2}:{3})", row, rowSpan, column, columnSpan);
		}
    }

    public class CellGrid : EmptyEnumerable {
		private readonly DynamicArray2D<GridCell<CellLayout>> cells;
		private readonly int firstRow;
		private int rowCount;
        private readonly List<double> heights;

        public CellGrid(Dalronia.Formatting.Contents.Positions.TableContentPosition position) {
            // Covers only the rows from the position's row index to the last body row: with 20
            // body rows resumed at row 5, the grid has 15 rows and FirstRow 5.
            this.cells = new DynamicArray2D<GridCell<CellLayout>>(position.Table.BodyRows - position.RowIndex, position.Table.Columns, false);
			rowCount = cells.RowCount;
			firstRow = position.RowIndex;
            this.heights = new List<double>();
		}

        public CellGrid(CellGrid source, int firstRow) {
            // Starts an empty grid covering the source's rows from firstRow to its end; cells and
            // heights are not copied. With source rows 3 to 12 (first 3, count 10) and firstRow 7,
            // the new grid has 6 rows.
            this.cells = new DynamicArray2D<GridCell<CellLayout>>(source.firstRow + source.rowCount - firstRow, source.Columns,false);
			rowCount = cells.RowCount;
			this.firstRow = firstRow;
            this.heights = new List<double>(rowCount);
		}

        public CellGrid(int rows, int columns) {
            this.cells = new DynamicArray2D<GridCell<CellLayout>>(rows, columns, false);
            rowCount = cells.RowCount;
			firstRow = 0;
            this.heights = new List<double>(rowCount);
		}

		public override IEnumerator<CellLayout> GetEnumerator() {
			return new CellGridEnumerator(cells, firstRow, rowCount);
		}

		public GridCell<CellLayout> this[int row, int column] {
			get {
				return cells[row - firstRow, column];
			}
			set {
				cells[row - firstRow, column] = value;
			}
		}

		public int FirstRow {
			get { return firstRow; }
		}

		public int Columns {
			get { return cells.Columns; }
		}

		public int RowCount {
			get { return rowCount; }
			// Lowering RowCount hides trailing rows from later enumerations and from ToString,
			// while the slot array keeps its size.
			internal set { rowCount = value; }
		}

		internal void ClearRow(int row) {
			for (int column = 0; column < cells.Columns; column++) {
				// Only empties the row's slots; the row stays counted and any height already
				// recorded for it is kept.
				cells[row - firstRow, column] = null;
			}
		}

        public double GetHeight(int row) {
            // Heights are indexed from FirstRow, so only rows already added through AddHeight in
            // order can be read; a later row throws from the list indexer.
            return heights[row - firstRow];
        }

        /// <summary>GetHeight under the name the cell layout reads it by (the left-out CellGrid.cs's).</summary>
        public double GetRowHeight(int row) {
            return GetHeight(row);
        }

        /// <summary>GetHeight under the name the table border painter (LayoutBox.CellBorders) reads it by.</summary>
        public double RowHeight(int row) {
            return GetHeight(row);
        }

        public void AddHeight(double height) {
            // The list position, not a row number, decides which row this height belongs to.
            heights.Add(height);
        }

        /// <summary>AddHeight under the name the cell layout calls it by after each row (LayoutBox.RowGroups's twin: AddRowHeight).</summary>
        public void AppendRow(double height) {
            AddHeight(height);
        }

        public void SetHeight(int row, double height) {
            heights[row - firstRow] = height;
        }

        public int HeightCount {
            get { return heights.Count; }
        }

		public override string ToString() {
			return string.Format("{0}x{1} : {2}", rowCount, cells.Columns, firstRow);
		}

		private class CellGridEnumerator : IEnumerator<CellLayout>, IEnumerable<CellLayout> {
			private DynamicArray2D<GridCell<CellLayout>> cells;
			private readonly int rowCount;
			private readonly int firstRow;
			private int row;
			private int column;

			public CellGridEnumerator(DynamicArray2D<GridCell<CellLayout>> cells, int firstRow, int rowCount) {
				this.cells = cells;
				this.rowCount = rowCount;
				this.firstRow = firstRow;
				row = firstRow;
				// Starting one column before the first slot makes the first MoveNext land on
				// column 0.
				column = -1;
			}

			public void Dispose() {
				cells = null;
			}

			public bool MoveNext() {
				// Steps right through the row, wraps to the next row after the last column and
				// skips empty slots. The row limit is the count captured when the enumerator was
				// made.
				while (row - firstRow < rowCount) {
					column++;
					if (column == cells.Columns) {
						row++;
						column = -1;
					} else if (cells[row - firstRow, column] != null) {
						return true;
					}
				}

				return false;
			}

			public void Reset() {
				row = firstRow;
				column = -1;
			}

			public CellLayout Current {
				get { return cells[row - firstRow, column].Item; }
			}

			object IEnumerator.Current {
				get { return Current; }
			}

			public IEnumerator<CellLayout> GetEnumerator() {
				// The enumerator is its own enumerable, so enumerating it a second time without
				// Reset yields nothing.
				return this;
			}

			IEnumerator IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}
		}
	}
}
