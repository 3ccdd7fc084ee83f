using System;
using Dalronia.Formatting.Layout;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Collections;
using System.Collections.Generic;

namespace Dalronia.Formatting.Contents.Positions
{
	using LayoutContext = Dalronia.Formatting.LayoutState;
    /// <summary>
    /// Таблица.
    /// </summary>
	public class TableContentPosition : Position
	{
		#region Параметры, поля, свойства.
		/// <summary>
		/// Tracks where a table continues across pages: the current row, the current row group, and
		/// one cell position per column.
		/// </summary>
		private TableContent table;
		private int rowIndex;
		private int rowGroupIndex;
		private bool finished;
		/// <summary>
		/// The array is indexed by column. A slot is null when no cell starts in that column on the
		/// current row, for example when it is covered by a span.
		/// </summary>
		private readonly CellPosition[] cellPositions;
		/// <summary>
		/// Both build methods reuse this list and return it directly, so each call overwrites what
		/// the previous call returned.
		/// </summary>
		private readonly List<CellPlacement> placements = new List<CellPlacement>();

		/// <summary>
		/// Количество строк, которые попали в последнюю часть,
		/// выведенную методами BuildRowPlacements и BuildPartPlacements.
		/// </summary>
		public int rowStep;
	    #endregion

		#region Создание объекта.
		/// <summary>
		/// Создает начальную позицию п в таблице.
		/// </summary>
		/// <param name="element">Элемент-владелец.</param>
		public TableContentPosition(ContentElement element) : base(element)
		{
			// Children2 must be a TableContent, otherwise construction fails.
			table = element.Children2 as TableContent;
			if (table == null)
                throw new ArgumentException("element is incorrect table element.");

			rowIndex = 0;
			rowGroupIndex = 0;
			// An empty table is complete at once, and no cell positions are created for it.
			if (table.RowCount > 0)
			{
				cellPositions = new CellPosition[table.Columns];
				for (int column = 0; column < table.Columns; column++)
				{
					// Only a cell's own starting column gets a position. Columns covered by a
					// horizontal span stay null.
					if (table[rowIndex, column] != null && table[rowIndex, column].Column == column)
						cellPositions[column] = new CellPosition(table[rowIndex, column],
							table[rowIndex, column].ContentElement.CreatePosition(null, null));
					else
						cellPositions[column] = null;
				}
			}
			else
				finished = true;
		}

		/// <summary>
		/// Создает позицию п в таблица для начала новой страницы.
		/// </summary>
		/// <param name="element">Элемент-владелец.</param>
		/// <param name="grid">Контекст таблица, с которой создается новая позиция.</param>
		public TableContentPosition(ContentElement element, CellGrid grid) : base(element)
		{
			if (element.Children2 == null)
                throw new ArgumentException("element is incorrect table element.");

			table = element.Children2 as TableContent;
			if (table == null)
                throw new ArgumentException("element is incorrect table element.");
			if (table.Cells == null)
				throw new InvalidOperationException("Contents of element have to be already filled.");

			// Resumes at the first row held by the grid of the page being continued.
			rowIndex = grid.FirstRow;
			// -1 means no group has been found yet. If the row lies beyond every group, an
			// exception is thrown.
			rowGroupIndex = -1;
			for (int i = 0; i < table.RowCount; i++)
			{
				// The first group whose end (Start + Length) lies past the row wins. For groups at
				// rows 0..4 and 5..9, row 6 selects group 1.
				if (rowIndex < table.RowGroups[i].Offset + table.RowGroups[i].Length)
				{
					rowGroupIndex = i;
					break;
				}
			}
			if (rowGroupIndex == -1)
                throw new ArgumentException("rowNr");

			cellPositions = new CellPosition[table.Columns];
			for (int column = 0; column < cellPositions.Length; column++)
			{
				// A cell present in the grid continues from that grid item. Its row and span are
				// copied into the table cell before the position is built.
				GridCell<CellLayout> gridCell = grid[rowIndex, column];
				if (gridCell != null)
				{
					TableContent.Cell cell = table[rowIndex, column];
					cell.Row = gridCell.Row;
					cell.RowSpan = gridCell.RowSpan;
					cellPositions[column] = new CellPosition(
						new TableContent.Cell(gridCell.Row, gridCell.Column, gridCell.RowSpan, gridCell.ColumnSpan, gridCell.Item.Content2),
						gridCell.Item.GetPosition(null));
				}
				else
				{
					// Without a grid cell, a fresh position is made only for a cell starting on
					// this row. Other columns stay null.
					TableContent.Cell cell = table[rowIndex, column];
					if (cell != null && cell.Row == rowIndex)
						cellPositions[column] = new CellPosition(cell, cell.ContentElement.CreatePosition(null, null));
				}
			}
		}

		/// <summary>
		/// Создает копию данной позиции.
		/// </summary>
		/// <param name="other">Копируемый объет.</param>
		protected TableContentPosition(TableContentPosition other) : base(other.element)
		{
			table = other.table;
			rowIndex = other.rowIndex;
			rowGroupIndex = other.rowGroupIndex;
			finished = other.finished;
			// Each cell position is cloned, so advancing the copy leaves the original unchanged.
			if (other.cellPositions != null)
			{
				cellPositions = new CellPosition[table.Columns];
				for (int column = 0; column < cellPositions.Length; column++)
					cellPositions[column] = other.cellPositions[column] != null ? other.cellPositions[column].Clone() : null;
			}
		}
		#endregion

        #region Методы.
		/// <summary>
		/// Определяет, является ли позиция начинающей, т.е. не имеет содержимого
		/// относительно таблица.
		/// </summary>
		public override bool HasContent
		{
			get
			{
				// An empty table always counts as being at its start.
				if (table.RowCount == 0)
					return true;
				// Only row 0, with every cell position itself still at its start, counts as having
				// no output yet.
				if (rowIndex != 0)
					return false;
				
				foreach (CellPosition cellPosition in cellPositions)
				{
					if (cellPosition != null && !cellPosition.Position.HasContent)
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Определяет, не имеет ли эта позиция больше содержимого относительно
		/// родителя.
		/// </summary>
		public override bool IsComplete
		{
			get
			{
				// Below RowCount, rows remain. Past RowCount, nothing remains. Exactly at
				// RowCount, the last row's cells decide.
				if (finished)
					return true;
				if (rowIndex < table.RowCount)
					return false;
				if (rowIndex > table.RowCount)
					return true;
				foreach (CellPosition cellPosition in cellPositions)
				{
					if (cellPosition != null && !cellPosition.Position.IsComplete)
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// В таблице не поддерживается метод.
		/// </summary>
		/// <param name="position">Данный параметр игнорируется.</param>
		public override void Append(Position position)
		{
			throw new InvalidOperationException("Unsupported operation in table context.");
		}

		/// <summary>
		/// Устанавливает данную позицию после последней позиции или по указанной
		/// позиции. 
		/// </summary>
		/// <param name="source">Позиция, после которой нужно ставить данну позицию.</param>
		public override void Apply(Position source)
		{
			#region Если позиция не задана.
			// With no source, the position moves to the end. Each cell of the last row is placed
			// at its own end, then rowIndex becomes RowCount so IsComplete checks those cells.
			if (source == null)
			{
				rowIndex = table.RowCount - 1;
				for (int column = 0; column < table.Columns; column++)
				{
					TableContent.Cell cell = table[rowIndex, column];
					if (cell == null || cell.Row != rowIndex || cell.Column != column)
						cellPositions[column] = null;
					else
					{
						Position cellPosition = cell.ContentElement.CreatePosition(null, null);
						cellPosition.Apply(null);
						cellPositions[column] = new CellPosition(cell, cellPosition);
					}
				}
				rowIndex = table.RowCount;
			}
			#endregion
			#region Если позиция задана.
			else
			{
				// The source must be a TableContentPosition, otherwise the cast throws. Its cell
				// positions are cloned rather than shared.
				TableContentPosition other = (TableContentPosition)source;
				rowIndex = other.rowIndex;
				rowGroupIndex = other.rowGroupIndex;
				finished = other.finished;
				table = other.table;
				for (int column = 0; column < cellPositions.Length; column++)
					cellPositions[column] = other.cellPositions[column] != null ? other.cellPositions[column].Clone() : null;
			}
			#endregion
		}

		/// <summary>
		/// Создает копию этой позиции.
		/// </summary>
		/// <returns>Результирующая копия.</returns>
		public override Position Clone()
		{
			return new TableContentPosition(this);
		}

		/// <summary>
		/// Проверяет, не имеет ли данная позиция меньше содержимого чем указанная позиция.
		/// </summary>
		/// <param name="position">Позиция для сравнения.</param>
		/// <returns>true, если да, иначе false.</returns>
		public override bool Overlaps(Position position)
		{
			if (table.RowCount == 0)
				return false;
			if (position == null)
			{
				// Compared with no position, this overlaps while rows remain.
				if (rowIndex < table.RowCount)
					return true;
				return false;
			}
			TableContentPosition other = (TableContentPosition)position;
			// Being on an earlier row than the other position never counts as overlap.
			if (rowIndex < other.RowIndex)
				return false;
			// Only at the end-of-table row do the individual cell positions decide.
			if (rowIndex == table.RowCount)
			{
				for (int column = 0; column < cellPositions.Length; column++)
				{
					if (cellPositions[column] != null && other.CellPositions[column] != null &&
							cellPositions[column].Position.Overlaps(other.CellPositions[column].Position))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// В таблице не поддерживается данный метод.
		/// </summary>
		public override Position Next(Position position, out Position rest, LayoutContext context)
		{
			throw new InvalidOperationException("Unsupported operation in table context.");
		}

		/// <summary>
		/// Определяет, есть ли следующая строка краской групп за этой позиции. 
		/// Если позиция находится в новой краской группе, то метод вернет false.
		/// </summary>
		/// <param name="position">Позиция начала новой страницы краской группы.</param>
		/// <returns>true - следующая краска группа, иначе false.</returns>
		public bool CanStartAt(TableContentPosition position)
		{
			// With no limit, a start is possible while rows remain. With a limit, rows before its
			// row cannot start there.
			if (position == null && rowIndex < table.RowCount)
				return true;
			if (position != null && rowIndex < position.RowIndex)
				return false;
			return true;
		}

		/// <summary>
		/// Устанавливает эту позицию на следующий ряд краской группы.
		/// </summary>
		/// <param name="position">Позиции начала новой страницы краской группы.</param>
		/// <returns>true - если позиция появилась на следующей странице краской группы, 
		/// иначе false, если позиция установилась на новую страницу краской группы.</returns>
		public bool NextRowGroup2(TableContentPosition position)
		{
			// At the last group, the position is marked finished and false is returned.
			if (rowGroupIndex == table.RowGroups.Count - 1)
			{
				finished = true;
				return false;
			}
			rowGroupIndex++;
			// When the next group starts after the limit's row, the group index has already
			// advanced but the row does not move.
			if (position != null && table.RowGroups[rowGroupIndex].Offset > position.rowIndex)
				return false;

			// Cells starting at the group's first row get fresh positions. Covered columns are
			// cleared.
			rowIndex = table.RowGroups[rowGroupIndex].Offset;
			for (int column = 0; column < table.Columns; column++)
			{
				if (table[rowIndex, column] != null && table[rowIndex, column].Column == column)
					cellPositions[column] = new CellPosition(table[rowIndex, column],
						table[rowIndex, column].ContentElement.CreatePosition(null, null));
				else
					cellPositions[column] = null;
			}
			return true;
		}

        /// <summary>
        /// Выводит сегмент данной таблица на следующем ряду краской группы,
        /// с которой указана позиция конца данного сегмента.
        /// </summary>
        /// <param name="position">Позиции последнего ряда краской групп.</param>
        /// <returns>Колекция ячейек, которых содеражит посследний ряд краской группы.</returns>
        public IEnumerable<CellPlacement> BuildRowPlacements(TableContentPosition position)
		{
			// Emits one placement per starting cell, row by row, until the limit's row or the
			// group end. For example, from row 3 in group 0..5 with a limit at row 5, rows 3 and 4
			// are emitted and rowStep becomes 2.
			TextSpan rowGroup = table.RowGroups[rowGroupIndex];
			placements.Clear();
			rowStep = 0;
			for(;;)
			{
				for (int column = 0; column < table.Columns; column++)
				{
					TableContent.Cell cell = table[rowIndex, column];
					if (cell != null && cell.Row == rowIndex && cell.Column == column)
					{
						Position cellPosition = FindPosition(column, cellPositions);
						if (cellPosition != null)
						{
							CellPlacement placement = null;
							// A cell whose span reaches the limit's row gets its position from the
							// limit, which marks where the cell stops on this page.
							if (position != null && position.RowIndex < cell.Row + cell.RowSpan)
							{
								Position overlapPosition = FindPosition(column, position.CellPositions);
								placement = new CellPlacement(cell, cellPosition, overlapPosition);
							}
							else
								placement = new CellPlacement(cell, cellPosition, null);
							placements.Add(placement);
						}
					}
				}
				rowStep++;
				rowIndex++;
				// Reaching the limit's row is a page break. Cell positions are rebuilt for that
				// row, and spanned cells continue from their current position.
				if (position != null && rowIndex == position.rowIndex)
				{
					if (rowIndex >= table.RowCount)
						break;

					for (int column = 0; column < table.Columns; column++)
					{
						TableContent.Cell cell = table[rowIndex, column];
						if (cell == null)
							cellPositions[column] = null;
						else if (cell.Row == rowIndex && cell.Column == column)
							cellPositions[column] = new CellPosition(cell, cell.ContentElement.CreatePosition(null, null));
						else
							cellPositions[column] = new CellPosition(cell, FindPosition(column, cellPositions));
					}
					break;
				}

				// The end of the group stops the segment even when there is no page break.
				if (rowIndex >= rowGroup.Offset + rowGroup.Length)
					break;

				// Cells starting on the new row get fresh positions, while spanning cells keep the
				// ones they already have.
				for (int column = 0; column < table.Columns; column++)
				{
					TableContent.Cell cell = table[rowIndex, column];
					if (cell != null && cell.Row == rowIndex && cell.Column == column)
						cellPositions[column] = new CellPosition(cell, cell.ContentElement.CreatePosition(null, null));
				}
			}
			return placements;
		}

		/// <summary>
		/// Выводит сегмент данной таблица на следующей части документа:
		/// заголовке или нижнем колонтитуле.
		/// </summary>
		/// <param name="part">Тип части.</param>
		/// <returns>Колекция ячейек, которых содеражит выведенная часть.</returns>
		public IEnumerable<CellPlacement> BuildPartPlacements(ContentLayout part)
		{
			// Header and footer rows are always laid out from the start, independently of the body
			// position. Only Head and Foot are accepted.
			placements.Clear();
			int rowCount;
            Dalronia.Collections.DynamicArray2D<TableContent.Cell> cells;
			if (part == ContentLayout.Head)
			{
				rowCount = table.HeaderRowCount;
				cells = table.HeaderCells;
			}
			else if (part == ContentLayout.Foot)
			{
				rowCount = table.FooterRowCount;
				cells = table.FooterCells;
			}
			else
				throw new InvalidOperationException("Invalid part type.");
			// An empty part returns the cleared list and leaves rowStep unchanged.
			if (rowCount == 0)
				return placements;
			CellPosition[] positions = new CellPosition[table.Columns];
			for (int row = 0; row < rowCount; row++)
			{
				for (int column = 0; column < table.Columns; column++)
				{
					TableContent.Cell cell = cells[row, column];
					// The first pass fills every position of the row before any placement is made,
					// so FindPosition sees the whole row.
					if (cell != null && cell.Row == row && cell.Column == column)
						positions[column] = new CellPosition(cell, cell.ContentElement.CreatePosition(null, null));
				}
				for (int column = 0; column < table.Columns; column++)
				{
					TableContent.Cell cell = cells[row, column];
					if (cell != null && cell.Row == row && cell.Column == column)
					{
						Position cellPosition = FindPosition(column, positions);
						placements.Add(new CellPlacement(cell, cellPosition, null));
					}
				}
			}
			// rowStep equals the number of header or footer rows emitted.
			rowStep = rowCount;
			return placements;
		}

		/// <summary>
		/// Возвращает текущую краску группы.
		/// </summary>
		internal TextSpan CurrentRowGroup
		{
			get
			{
				// The index is -1 when no group was found and may point past the end, so both
				// bounds are checked.
				if (rowGroupIndex > -1 && rowGroupIndex < table.RowGroups.Count)
					return table.RowGroups[rowGroupIndex];
				throw new InvalidOperationException(
					"There is no current row group. Call NextRowGroup() firstly.");
			}
		}

		/// <summary>
		/// Возвращает индекс текущей краской группы.
		/// </summary>
		public int CurrentRowGroupIndex
		{
			get { return rowGroupIndex; }
		}
		#endregion

		#region Вспомогательные методы.
		/// <summary>
		/// Matching uses the cell's Column, not the array slot. The first match is returned, and a
		/// null array or no match gives null.
		/// </summary>
		private static Position FindPosition(int column, CellPosition[] positions)
		{
			if (positions != null)
			{
				foreach (CellPosition o in positions)
				{
					if (o != null && o.Cell.Column == column)
						return o.Position;
				}
			}
			return null;
		}
		#endregion

		#region Свойства, внутренние параметры, опции.
		/// <summary>
		/// Возвращает номер строки, с которой начинается данная позиция за краской группой.
		/// </summary>
		public int RowIndex
		{
			get { return rowIndex; }
		}

		/// <summary>
		/// Возвращает колекцию с информацией активных курсоров для текущей строки таблицы.
		/// </summary>
		/// <value>Массив ячеек таблицы, в которых находятся выведенные строка за краской группой.</value>
		public CellPosition[] CellPositions
		{
			get { return cellPositions; }
		}

		/// <summary>
		/// Возвращает объект таблицы, с которой данный курсор создавался.
		/// </summary>
		public TableContent Table
		{
			get { return table; }
		}
		#endregion

		#region Структуры.
		/// <summary>
		/// Информация о выведенной ячейке.
		/// </summary>
		public class CellPlacement
		{
            private readonly TableContent.Cell cell;
            private readonly Position position;
            private readonly Position overlapPosition;


			/// <summary>
			/// Создает объект с информацией по ячейке таблицы.
			/// </summary>
			/// <param name="cell">Объект представления ячейки таблицы.</param>
			/// <param name="position">Позиция, продолжающая выведенные элементы.</param>
			/// <param name="overlapPosition">Позиция, с которой была выведена только текущая ячейка.</param>
			public CellPlacement(TableContent.Cell cell, Position position, Position overlapPosition)
			{
				this.cell = cell;
				this.overlapPosition = overlapPosition;
				this.position = position;
			}

			/// <summary>
			/// Возвращает объект представления ячейки таблицы.
			/// </summary>
			public TableContent.Cell Cell
			{
				get { return cell; }
			}

			/// <summary>
			/// Возвращает позицию ячейки таблицы, с которой начинается выведенное 
			/// содержимое ячейки.
			/// </summary>
			public Position Position2
			{
				get { return position; }
			}

			/// <summary>
			/// Возвращает позицию ячейки, с которой была выведена ячейка в случае 
			/// части ячейки относительно позиции начала вывода строки таблицы.
			/// </summary>
			public Position OverlapPosition 
			{
				get { return overlapPosition; }
			}
		}

		/// <summary>
		/// Одна выведенная ячейка таблицы.
		/// </summary>
		public class CellPosition
		{
			private readonly TableContent.Cell cell;
			private readonly Position position;


			/// <summary>
			/// Создает объект с данными о выведенной ячейке.
			/// </summary>
			/// <param name="cell">Объект, представляющий ячейку таблицы.</param>
			/// <param name="position">Выведенный курсор ячейки.</param>
			public CellPosition(TableContent.Cell cell, Position position)
			{
				this.cell = cell;
				this.position = position;
			}

			/// <summary>
			/// Создает копию ячейки таблицы.
			/// </summary>
			/// <param name="other">Копируемый объект.</param>
			public CellPosition(TableContentPosition.CellPosition other)
			{
				cell = other.cell;
				// The copy gets its own cloned position but shares the same cell object.
				position = other.position.Clone();
			}

			/// <summary>
			/// Клонирует объект.
			/// </summary>
			/// <returns>Копия объекта.</returns>
			public TableContentPosition.CellPosition Clone()
			{
				return new TableContentPosition.CellPosition(this);
			}

			/// <summary>
			/// Элемент ячейки.
			/// </summary>
			public TableContent.Cell Cell
			{
				get { return cell; }
			}

			/// <summary>
			/// Позиция ячейки.
			/// </summary>
			public Position Position
			{
				get { return position; }
			}
		}
		#endregion
	}
}
