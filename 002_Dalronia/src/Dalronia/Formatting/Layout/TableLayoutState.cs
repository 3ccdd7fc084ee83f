using System;
using System.Collections;
using System.Collections.Generic;

using Dalronia.Collections;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;

namespace Dalronia.Formatting.Layout
{
	using ArrangeContext = Dalronia.Formatting.ContextState;
	using TableContentPosition = Dalronia.Formatting.Contents.Positions.Fo.TableContentPosition;
	/// <summary>
	/// Grid view of table cells from FirstRow on. Row arguments are absolute table rows and are
	/// shifted by firstRow internally.
	/// </summary>
	internal class TableLayoutState : ChildCollection2
	{
		private readonly CellGrid<CellItem<LayoutBox>> cells;
		private readonly int firstRow;
		private int rowCount;
		private readonly List<double> rowHeights;
		
		private bool isSplit;
		private bool[] columnFlags;
		private TableLayoutState headerGrid;
		private TableLayoutState footerGrid;
		private double headerHeight;
		private double footerHeight;
		private ArrangeContext context;
		private CellGrid<CellItem<LayoutBox.CellItem>> headerCells;
		private CellGrid<CellItem<LayoutBox.CellItem>> footerCells;

		public TableLayoutState (TableContentPosition position)
		{
			// Only covers rows from the position's row to the end of the table, so a table resumed
			// after a page break starts at that row.
			cells = new CellGrid<CellItem<LayoutBox>> (position.Table.RowCount - position.RowNumber, position.Table.Columns, false);

			rowCount = cells.Rows;
			firstRow = position.RowNumber;

			rowHeights = new List<double> ();

			columnFlags = new bool[position.Table.Columns];
		}

		/// <summary>
		/// Continuation grid for the rows left from firstRow. It shares the header and footer state
		/// with its source so repeated parts carry across the break. For example, a source with
		/// firstRow 0 and rowCount 10 split at row 6 gives 4 rows.
		/// </summary>
		public TableLayoutState (TableLayoutState source, int firstRow)
		{
			cells = new CellGrid<CellItem<LayoutBox>> (source.firstRow + source.rowCount - firstRow, source.Columns, false);

			rowCount = cells.Rows;
			this.firstRow = firstRow;

			rowHeights = new List<double> (rowCount);

			columnFlags = new bool[source.Columns];
			headerGrid = source.HeaderGrid;
			footerGrid = source.footerGrid;
			headerHeight = source.HeaderHeight;
			footerHeight = source.FooterHeight;
			headerCells = source.HeaderCells;
			footerCells = source.FooterCells;
			context  = source.Context;
		}

		/// <summary>
		/// Grid that starts at row 0 and has no header, footer or column flags; ColumnFlags stays
		/// null.
		/// </summary>
		public TableLayoutState (int rows, int columns)
		{
			cells = new CellGrid<CellItem<LayoutBox>> (rows, columns, false);
			rowCount = cells.Rows;
			firstRow = 0;

			rowHeights = new List<double> (rowCount);
		}

		public override IEnumerator<LayoutBox> GetEnumerator ()
		{
			return new Enumerator (cells, firstRow, rowCount);
		}

		private class Enumerator : IEnumerator<LayoutBox>, IEnumerable<LayoutBox>
		{
			private CellGrid<CellItem<LayoutBox>> cells;
			private readonly int rowCount;
			private readonly int firstRow;

			private int row;
			private int column;

			public Enumerator (CellGrid<CellItem<LayoutBox>> cells, int firstRow, int rowCount)
			{
				this.cells = cells;
				this.rowCount = rowCount;
				this.firstRow = firstRow;

				row = firstRow;
				column = -1;
			}

			#region IEnumerator<LayoutBox> Members

			public void Dispose ()
			{
				cells = null;
			}

			/// <summary>
			/// Walks row by row and skips empty slots. column goes back to -1 so the next ++ lands
			/// on column 0 of the following row.
			/// </summary>
			public bool MoveNext ()
			{
				while (row - firstRow < rowCount)
				{
					++column;

					if (column == cells.Columns)
					{
						++row;
						column = -1;
					}
					else if (cells[row - firstRow, column] != null)
					{
						return true;
					}
				}

				return false;
			}

			public void Reset ()
			{
				row = firstRow;
				column = -1;
			}

			public LayoutBox Current
			{
				// Only valid after MoveNext has returned true.
				get { return cells[row - firstRow, column].Item; }
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			#endregion

			#region IEnumerable<LayoutBox> Members

			public IEnumerator<LayoutBox> GetEnumerator ()
			{
				// Returns itself, so it can be enumerated only once without calling Reset.
				return this;
			}

			#endregion

			#region IEnumerable Members

			IEnumerator IEnumerable.GetEnumerator ()
			{
				return GetEnumerator ();
			}

			#endregion
		}

		#region Grid Members

		public CellItem<LayoutBox> this[int row, int column]
		{
			get { return cells[row - firstRow, column]; }
			set { cells[row - firstRow, column] = value; }
		}

		public int FirstRow
		{
			get { return firstRow; }
		}

		public int Columns
		{
			get { return cells.Columns; }
		}

		public int RowCount
		{
			get { return rowCount; }
			// Can be reduced when a table is cut short at a page break. The grid's storage keeps
			// its original size.
			internal set { rowCount = value; }
		}

		internal void ClearRow (int row)
		{
			for (int i = 0; i < cells.Columns; ++i)
				cells[row - firstRow, i] = null;
		}

		public bool IsSplit
		{
			get { return isSplit; }
			set { isSplit = value; }
		}

		public bool[] ColumnFlags
		{
			get { return columnFlags; }
		}

		internal TableLayoutState HeaderGrid
		{
			get { return headerGrid; }
			set { headerGrid = value; }
		}

		internal TableLayoutState FooterGrid
		{
			get { return footerGrid; }
			set { footerGrid = value; }
		}

		internal double HeaderHeight
		{
			get { return headerHeight; }
			set { headerHeight = value; }
		}

		internal double FooterHeight
		{
			get { return footerHeight; }
			set { footerHeight = value; }
		}

		internal ArrangeContext Context
		{
			get { return context; }
			set { context = value; }
		}

		internal CellGrid<CellItem<LayoutBox.CellItem>> HeaderCells
		{
			get { return headerCells; }
			set { headerCells = value; }
		}

		internal CellGrid<CellItem<LayoutBox.CellItem>> FooterCells
		{
			get { return footerCells; }
			set { footerCells = value; }
		}

		/// <summary>
		/// Heights are appended in row order, so asking for a row that has not been measured yet
		/// throws.
		/// </summary>
		public double GetRowHeight (int row)
		{
			if (row - firstRow >= rowHeights.Count)
				throw new IndexOutOfRangeException ("Table break error.");

			return rowHeights[row - firstRow];
		}

		/// <summary>
		/// Must be called once per row in order. The list index stands for row minus firstRow.
		/// </summary>
		public void AddRowHeight (double height)
		{
			rowHeights.Add (height);
		}

		public void SetRowHeight (int row, double height)
		{
			rowHeights[row - firstRow] = height;
		}

		public int MeasuredRowCount
		{
			get { return rowHeights.Count; }
		}

		#endregion

		#region The names the box layout reads them by

		/// <summary>HeaderGrid under the names LayoutBox.Core/.Painting/.Paragraphs (Header) and .BorderGrid (HeaderArea) read it by.</summary>
		internal TableLayoutState Header
		{
			get { return headerGrid; }
			set { headerGrid = value; }
		}

		internal TableLayoutState HeaderArea
		{
			get { return headerGrid; }
			set { headerGrid = value; }
		}

		/// <summary>FooterGrid under the names LayoutBox.Core/.Painting/.Paragraphs (Footer) and .BorderGrid (FooterArea) read it by.</summary>
		internal TableLayoutState Footer
		{
			get { return footerGrid; }
			set { footerGrid = value; }
		}

		internal TableLayoutState FooterArea
		{
			get { return footerGrid; }
			set { footerGrid = value; }
		}

		/// <summary>Context under the name LayoutBox.BorderGrid stores it by.</summary>
		internal ArrangeContext SavedContext
		{
			get { return context; }
			set { context = value; }
		}

		/// <summary>
		/// Where the body rows start: the header rows are laid out before 0, so the running row
		/// offset starts at minus the header height (LayoutBox.Core's LeadingOffset, LayoutBox.Paragraphs's
		/// TopOffset; the cell layout's twin reads it as the table route's Extent).
		/// </summary>
		internal double LeadingOffset
		{
			get { return headerHeight; }
		}

		internal double TopOffset
		{
			get { return headerHeight; }
		}

		/// <summary>RowCount under the names the border painter (VisibleRowCount) and the row split (RowOffset) use.</summary>
		public int VisibleRowCount
		{
			get { return rowCount; }
		}

		internal int RowOffset
		{
			get { return rowCount; }
			set { rowCount = value; }
		}

		/// <summary>ClearRow under the name the row split calls it by.</summary>
		internal void RemoveRow (int row)
		{
			ClearRow (row);
		}

		/// <summary>SetRowHeight under the name the row split calls it by (the split row takes the plan's height).</summary>
		internal void SplitRow (int row, double height)
		{
			SetRowHeight (row, height);
		}

		/// <summary>GetRowHeight under the name the part layout and the border painter read it by.</summary>
		public double RowHeight (int row)
		{
			return GetRowHeight (row);
		}

		/// <summary>AddRowHeight under the name the part layout calls it by (rows in order).</summary>
		public void AddRow (double height)
		{
			AddRowHeight (height);
		}

		/// <summary>IsSplit and ColumnFlags under the names the row split sets them by.</summary>
		internal bool IsContinuation
		{
			get { return isSplit; }
			set { isSplit = value; }
		}

		internal bool[] Skipped
		{
			get { return columnFlags; }
		}

		/// <summary>
		/// The same under the names the table position reads them by when it resumes from this
		/// grid: the first row, the split flag (the split row's cells left out of the grid are
		/// finished) and the per-column flags.
		/// </summary>
		internal int StartRow
		{
			get { return firstRow; }
		}

		internal bool IsFinished
		{
			get { return isSplit; }
		}

		internal bool[] FinishedColumns
		{
			get { return columnFlags; }
		}

		#endregion

		public override string ToString ()
		{
			return string.Format ("{0}x{1} : {2}", rowCount, cells.Columns, firstRow);
		}
	}
}
