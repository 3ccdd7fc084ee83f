/*
 * Reads one table-row element into a list of CellReader objects, in document order, while picking
 * up the row's exception and row properties. When the row properties give a grid-before count,
 * that many placeholder cells (IsValid false) are added ahead of the first real cell. Each real
 * cell is matched to the next grid column by position and otherwise gets a default GridColumn.
 * Around each cell the reader's field start and end states are reset, then copied onto the row
 * properties. The reader's current link target is cleared before the row and kept in pendingText
 * after it.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace Dalronia.WordML
{
	internal class RowReader
	{
		private TablePropertiesEx tablePropertiesEx;
		private TableRowProperties rowProperties;
		/// <summary>
		/// Holds CellReader items, placeholders first, then one per cell element.
		/// </summary>
		public System.Collections.ArrayList cells;
		private System.IO.StringWriter writer;
		private FoWriter foWriter;
		public TableBorders grid;
		public TableCellMargins tableInfo;
		public string pendingText;

		public RowReader(WordMlReader reader, 
						FoWriter output, 
						FoWriter secondaryOutput,
						TableProperties tableProperties,
						TableGrid tableGrid,
						ParagraphProperties paragraphProperties,
						RunProperties runProperties)
		{
			Initialize();
			this.ReadContent(reader, output, secondaryOutput, tableProperties, tableGrid,
				paragraphProperties, runProperties);
		}

		/// <summary>
		/// Borders and cell margins come from the table-level properties; GetGrid instead returns
		/// the borders of the row-level exceptions.
		/// </summary>
		protected void ReadContent(WordMlReader reader, 
			FoWriter output, 
			FoWriter secondaryOutput,
			TableProperties tableProperties,
			TableGrid tableGrid,
			ParagraphProperties paragraphProperties,
			RunProperties runProperties)
		{
			int count = 0, n = 0;
			bool firstFlag = true;

			this.grid = tableProperties.GetBorders();
			this.tableInfo = tableProperties.GetCellMargins();
			// Cleared so that pendingText only holds a link target set while this row was read.
			reader.currentLinkTarget = null;

			reader.MoveToElement();

			// Counts the real cells matched to grid columns, leaving out placeholders: with 3 grid
			// columns, a fourth cell gets a new GridColumn.
			int cnt = 0;

			if (reader.IsEmptyElement == false)
			{

				while (reader.Read())
				{
					if(reader.NodeType == XmlNodeType.EndElement &&
						reader.Name.Equals("w:tr"))
					{
						break;
					}
					switch(reader.Name)
					{
						case "w:tblPrEx":
							this.tablePropertiesEx = new TablePropertiesEx(reader);
							break;
						case "w:trPr":
							this.rowProperties = new TableRowProperties(reader);
							break;
						case "w:tc":
							reader.startFieldState =  new OnOffProperty(1);
							reader.endFieldState = new OnOffProperty();
							// Works even without a row-properties element, because Initialize
							// makes a default TableRowProperties.
							if(rowProperties.GetGridBefore() != null)
							{
								// Placeholders are added once per row, before the first cell only:
								// a grid-before of 2 puts them at indices 0 and 1, so the first
								// real cell is at index 2.
								if(firstFlag)
								{
									count = Convert.ToInt32(rowProperties.GetGridBefore().GetValue());
									for(n = 0; n < count; n++)
									{
										this.cells.Add(new CellReader());
									}
									firstFlag = false;
								}
							}

							if(tableGrid.GetGridColumns().Count > cnt)
							{
								this.cells.Add(new CellReader(reader, output, this.rowProperties,
									tableGrid.GetGridColumns(cnt++), 
									paragraphProperties, runProperties));
							}
							else
							{
								this.cells.Add(new CellReader(reader, output, this.rowProperties,
									new GridColumn(), 
									paragraphProperties, runProperties));
							}
							// Runs after every cell, so the row ends with the field states left by
							// its last cell.
							this.rowProperties.onFlag = reader.startFieldState;
							this.rowProperties.offFlag = reader.endFieldState;
							break;
						default:
							break;
					}
					
				}
			}

			this.pendingText = reader.currentLinkTarget;
			reader.currentStyleName = null;
		}

		public TableBorders GetGrid()
		{
			return (this.tablePropertiesEx.GetTableBorders());
		}

		public TableRowProperties GetRowProperties()
		{
			return (this.rowProperties);
		}

		public StringWriter GetWriter()
		{
			return (this.writer);
		}

		/// <summary>
		/// Default objects keep GetGrid and the grid-before check from reaching null when the row
		/// has no exception or row-property element.
		/// </summary>
		protected void Initialize()
		{
			tablePropertiesEx = new TablePropertiesEx();
			rowProperties = new TableRowProperties();
			cells = new ArrayList();
			grid = null;
			tableInfo = null;
			pendingText = null;
			writer = new StringWriter();
			foWriter = new FoWriter(writer);
		}
	}
}
