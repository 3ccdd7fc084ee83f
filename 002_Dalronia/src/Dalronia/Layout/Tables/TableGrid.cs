/*
 * Builds a grid of GridCell entries from a sheet's XML content and cuts it into page-sized blocks.
 * LoadLayout reads the child nodes, default sizes, merge ranges, cells and formulas into the
 * shared CellMatrix and the two size lists. It then builds a PageLayout and loads drawing anchors,
 * which may extend the lists and the extent. SplitByPages uses the size lists and the PageLayout
 * break lists to cut the used span into GridRange blocks, giving merged cells that straddle a
 * break their own continuation cell. LoadLayout must run first, since metrics is only assigned
 * there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalronia.Rendering.Formatting;


namespace Dalronia.Layout.Tables
{
	/// <summary>
	/// Enumerating the grid walks a GridRange over the whole matrix. Positions covered by a merge
	/// but not at its anchor are either skipped or returned as null.
	/// </summary>
	internal class TableGrid : IEnumerable<GridCell>
	{
		/// <summary>
		/// Fallbacks used when the format node lacks the matching number attributes; several later
		/// calls pass these constants rather than the loaded defaults.
		/// </summary>
		private const double DefaultRowHeight=12.75;
		private const double DefaultColumnWidth=9.38;// width(default)=0.13 inch =9.38 point

		#region fields
		/// <summary>
		/// Parsed once in the constructor; GetSpanBounds and HasExplicitBounds read their flags to
		/// decide whether the loaded extent is narrowed, shrunk or grown.
		/// </summary>
		private readonly GridCell.CellAddress startCell,endCell;

		/// <summary>
		/// Grown on demand by SetColumnWidth and SetRowHeight; columnWidths entries are stored
		/// already passed through ScaleWidth, while rowHeights entries are stored as given.
		/// </summary>
		private readonly List<double> columnWidths=new List<double>();
		private readonly List<double> rowHeights=new List<double>();

		/// <summary>
		/// lastRow starts at 0 but lastColumn starts at -1, and SplitByPages treats -1 as an empty
		/// grid.
		/// </summary>
		private int lastRow;
		private bool rightToLeft;

		/// <summary>
		/// Shared with every GridRange built from this grid; a merged area stores the same GridCell
		/// instance at each position it covers.
		/// </summary>
		private readonly Collections.CellMatrix<GridCell> cells=new Dalronia.Collections.CellMatrix<GridCell>();
		/// <summary>
		/// Null until LoadLayout reaches its PageLayout step; SplitByPages dereferences it.
		/// </summary>
		private PageLayout metrics;
		private int lastColumn=-1;
		/// <summary>
		/// Filled only by LoadDrawing and queried by GetFramesIn.
		/// </summary>
		private readonly List<LayoutAnchor> anchors=new List<LayoutAnchor>();// collected for filters
		private readonly string name;
		/// <summary>
		/// Supplies the sheet XML through n60FB and the related entries that LoadDrawing searches
		/// through n60F7.
		/// </summary>
		private readonly n60E9.ContentItem content;
		private readonly FormatSettings2 document;

		// defaults set in XML if available
		private double defaultRowHeight,defaultColumnWidth;

		// map real from-to positions to coefficients
		private Collections.KeyValueMap<int,RangeShift> sharedFormulas=new Collections.KeyValueMap<int,RangeShift>();
		#endregion

		/// <summary>
		/// Only stores the arguments and parses the range into startCell and endCell; cells, sizes
		/// and metrics stay empty until LoadLayout runs.
		/// </summary>
		public TableGrid(string name,n60E9.ContentItem content,string range,FormatSettings2 document)
		{
			this.name=name;
			this.content=content;
			GridCell.n6094(range,out startCell,out endCell);
			this.document=document;
		}

		#region accessors
		/// <summary>
		/// The accessors return the live lists and matrix, so changes made by callers change the
		/// grid itself.
		/// </summary>
		public List<double> ColumnWidths
		{
			get {return columnWidths;}
		}
		public List<double> RowHeights
		{
			get {return rowHeights;}
		}
		public Collections.CellMatrix<GridCell> Content
		{
			get {return cells;}
		}
		public GridCell.CellAddress StartCell
		{
			get {return startCell;}
		}
		public GridCell.CellAddress EndCell
		{
			get {return endCell;}
		}
		public int LastRow
		{
			get {return lastRow;}
		}
		public bool RightToLeft
		{
			get {return rightToLeft;}
		}
		public int LastColumn
		{
			get {return lastColumn;}
		}
		public string Name
		{
			get {return name;}
		}
		public FormatSettings2 Document
		{
			get {return document;}
		}
		#endregion

		/// <summary>
		/// Cuts the span from GetSpanBounds into blocks. Each loop sums sizes along one axis and
		/// records a break before an index once the sum passes the page size or the index is the
		/// current forced break. Break lists start at start-1 and end at end, so each pair of
		/// neighbouring entries bounds one block. Example: widths 40, 40, 40, page width 100 and no
		/// forced break give breaks -1, 1, 2, which means blocks 0..1 and 2..2.
		/// </summary>
		public List<GridRange> SplitByPages()
		{
			// lastColumn stays -1 only when no cell was loaded and no anchor called EnsureCellAt.
			if(lastColumn==-1) // no content
			{
				return new List<GridRange>();
			}

			List<GridRange> result=new List<GridRange>();
			List<int> rowBreaks=new List<int>();
			List<int> columnBreaks=new List<int>();

			// The usable width is the difference between the two n24B1 values taken for the left
			// edge.
			double pageWidth=metrics.Page.n24B1(Dalronia.n5619.Edge.Left)
				-metrics.n60E7.n24B1(Dalronia.n5619.Edge.Left);
			double accumulated=0.0d;
			int breakIndex=0;
			int startRow,endRow,startColumn,endColumn;
			GetSpanBounds(out startRow,out endRow,out startColumn,out endColumn);
			// Seeding with start-1 makes the first block begin at startRow and gives the adjacency
			// check below an entry to compare with.
			rowBreaks.Add(startRow-1);
			for(int row=startRow;row<=endRow;row++)
			{
				accumulated+=columnWidths[row];
				// A break happens when the running total passes the page width or when this index
				// equals the forced break currently pointed to in n60DC.
				if(accumulated>pageWidth || row==metrics.n60DC[breakIndex])
				{
					// HORIZONTAL SPLIT
					// skip if two adjacent breaks
					if(rowBreaks[rowBreaks.Count-1]==row-1)
					{
						// continue also skips resetting accumulated and advancing breakIndex for
						// this index.
						continue;
					}

					rowBreaks.Add(row-1);
					// The new page starts with this index's size, because this index opens the
					// next block.
					accumulated=columnWidths[row];
				}
				// Moves to the next forced break once the current one is passed; the last entry is
				// never passed, so the index stays inside the list.
				if(row==metrics.n60DC[breakIndex] && breakIndex<metrics.n60DC.Count-1)
				{
					breakIndex++;
				}
			}
			// The closing entry makes the last block end at the end of the span.
			rowBreaks.Add(endRow);

			// vertical splits
			accumulated=0.0d;
			breakIndex=0;
			// Same scheme as above, with rowHeights against the bottom-edge difference and the
			// forced breaks in n60DD.
			double pageHeight=
				metrics.Page.n24B1(Dalronia.n5619.Edge.Bottom)
				-metrics.n60E7.n24B1(Dalronia.n5619.Edge.Bottom);
			columnBreaks.Add(startColumn-1);
			for(int column=startColumn;column<=endColumn;column++)
			{
				accumulated+=rowHeights[column];

				// Breaks when the height total passes the page height or this index is the current
				// n60DD break.
				if(accumulated>pageHeight || column==metrics.n60DD[breakIndex])
				{
					// skip if two adjacent breaks
					if(columnBreaks[columnBreaks.Count-1]==column-1)
					{
						continue;
					}
					columnBreaks.Add(column-1);
					// The next block starts with the height of the index just broken before.
					accumulated=rowHeights[column];
				}
				if(column==metrics.n60DD[breakIndex] && breakIndex<metrics.n60DD.Count-1)
				{
					breakIndex++;
				}
			}
			columnBreaks.Add(endColumn);

			int splitRow;
			// join vertical
			for(int breakNumber=1;breakNumber<rowBreaks.Count;breakNumber++)
			{
				// For every inner break (the closing entry is excluded), a cell at the break index
				// whose n6087 span runs past it is split. Positions after the break get a new
				// GridCell anchored at splitRow+1 that holds the remaining span. Example: an
				// anchor at n5886=3 with n6087=4 split at 4 gets a continuation at 5 with span
				// 4-4+3-1=2, covering 5 and 6.
				for(int column=0;column<=LastColumn;column++)
				{
					splitRow=rowBreaks[breakNumber];
					if(cells[column,splitRow]!=null && cells[column,splitRow].n6087!=1 && breakNumber!=rowBreaks.Count-1 && cells[column,splitRow].n6086.n5886+cells[column,splitRow].n6087-1!=splitRow)
					{
						// The continuation gets a new SpreadsheetElement built from the original's
						// Name, Parent and n22F5 rather than sharing the original node.
						SpreadsheetElement copy=new SpreadsheetElement(cells[column,splitRow].Content.Name,cells[column,splitRow].Content.Parent,cells[column,splitRow].Content.n22F5);
						GridCell continuation=new GridCell(new GridCell.CellAddress{n5886=splitRow+1,n4D93=cells[column,splitRow].n6086.n4D93},copy)
						{n6088 = cells[column,splitRow].n6088, n6087 = cells[column,splitRow].n6087-splitRow+cells[column,splitRow].n6086.n5886-1};
						// The loop starts after splitRow, so cells[column,splitRow] still points
						// to the original and the loop bounds read from it stay fixed while the
						// later positions are overwritten.
						for(int i=splitRow+1;i<cells[column,splitRow].n6086.n5886+cells[column,splitRow].n6087;i++)
						{
							for(int j=cells[column,splitRow].n6086.n4D93;j<cells[column,splitRow].n6086.n4D93+cells[column,splitRow].n6088;j++)
							{
								cells[j,i]=continuation;
							}
						}
					}
				}
			}
			int splitColumn;
			// join horizontal
			for(int breakNumber=1;breakNumber<columnBreaks.Count;breakNumber++)
			{
				// Runs after the vertical join, so it sees the continuation cells created there.
				// Example: an anchor at n4D93=2 with n6088=3 split at 2 gets a continuation at 3
				// with n6088=3-2+2-1=2, covering 3 and 4.
				for(int row=0;row<=LastRow;row++)
				{
					splitColumn=columnBreaks[breakNumber];
					if(cells[splitColumn,row]!=null && cells[splitColumn,row].n6088!=1 && breakNumber!=columnBreaks.Count-1 && cells[splitColumn,row].n6086.n4D93+cells[splitColumn,row].n6088-1!=splitColumn)
					{
						SpreadsheetElement copy=new SpreadsheetElement(cells[splitColumn,row].Content.Name,cells[splitColumn,row].Content.Parent,cells[splitColumn,row].Content.n22F5);
						GridCell continuation=new GridCell(new GridCell.CellAddress{n5886=cells[splitColumn,row].n6086.n5886,n4D93=splitColumn+1},copy)
						{n6088 = cells[splitColumn,row].n6088-splitColumn+cells[splitColumn,row].n6086.n4D93-1, n6087 = cells[splitColumn,row].n6087};
						for(int i=cells[splitColumn,row].n6086.n5886;i<cells[splitColumn,row].n6086.n5886+cells[splitColumn,row].n6087;i++)
						{
							// Only positions after splitColumn are reassigned, across the full
							// n6087 span of the cell found at the break.
							for(int j=splitColumn+1;j<cells[splitColumn,row].n6086.n4D93+cells[splitColumn,row].n6088;j++)
							{
								cells[j,i]=continuation;
							}
						}
					}
				}
			}

			// create blocks
			for(int i=1;i<rowBreaks.Count;i++)
			{
				// Row-break pairs form the outer loop and column-break pairs the inner one. The
				// GridRange constructor takes its column bounds first, so the columnBreaks pair
				// goes into those slots.
				for(int n=1;n<columnBreaks.Count;n++)
				{
					result.Add(new GridRange(cells,
						columnBreaks[n-1]+1,columnBreaks[n],
						rowBreaks[i-1]+1,rowBreaks[i]
					));
				}
			}

			return result;
		}

		/// <summary>
		/// Gets boundaries as row and column indexes
		/// </summary>
		/// <param name="startRow">min row</param>
		/// <param name="endRow">max row</param>
		/// <param name="startColumn">min col</param>
		/// <param name="endColumn">max col</param>
		internal void GetSpanBounds(out int startRow,out int endRow,out int startColumn,out int endColumn)
		{
			// By default the span runs from 0 to the loaded extent; the range flags narrow one
			// axis or both.
			endColumn=LastColumn;
			startColumn=0;
			endRow=LastRow;
			startRow=0;
			// Both ends with n608E narrow only n4D93, n608F narrows only n5886, and n608D narrows
			// both. Min and Max accept references whose end comes before their start.
			if(StartCell.n608E && EndCell.n608E)
			{
				startColumn=Math.Min(StartCell.n4D93,EndCell.n4D93);
				endColumn=Math.Max(StartCell.n4D93,EndCell.n4D93);
			}
			else if(StartCell.n608F && EndCell.n608F)
			{
				startRow=Math.Min(StartCell.n5886,EndCell.n5886);
				endRow=Math.Max(StartCell.n5886,EndCell.n5886);
			}
			else if(StartCell.n608D && EndCell.n608D)
			{
				startColumn=Math.Min(StartCell.n4D93,EndCell.n4D93);
				endColumn=Math.Max(StartCell.n4D93,EndCell.n4D93);
				startRow=Math.Min(StartCell.n5886,EndCell.n5886);
				endRow=Math.Max(StartCell.n5886,EndCell.n5886);
			}
		}
		/// <summary>
		/// Tests the same three flag pairs as GetSpanBounds; when it returns false, LoadLayout may
		/// shrink the extent and LoadDrawing may grow it.
		/// </summary>
		private bool HasExplicitBounds()
		{
			if(StartCell.n608E && EndCell.n608E) { return true; }
			else if(StartCell.n608F && EndCell.n608F) { return true; }
			else if(StartCell.n608D && EndCell.n608D) { return true; }
			return false;
		}

		/// <summary>
		/// Collects the needed child nodes into locals in one pass, then fills sizes, merges, cells
		/// and formulas, then builds the PageLayout, then loads drawings. Drawings come last
		/// because anchor positions are computed from the size lists filled earlier.
		/// </summary>
		public void LoadLayout()
		{
			// Required order: 
			// 1) cols, rows - table size and rows heights (defaults)
			// 2) cellMergeOperation - apply merging
			// 3) cell - fill content
			// 4) rowsAlign - set alignment if not defined
			// 5) frame - paginator
			Dalronia.Xml.XmlNode formatNode=null,rowsNode=null,columnsNode=null,pageNodeB=null,
			 pageNodeC=null,pageNodeD=null,mergesNode=null,drawingNode=null,viewsNode=null,pageNodeF=null,
			 pageNodeE=null,pageNodeA=null;
			// Dispatches on the numeric id of each child's name; if an id repeats, the later node
			// is kept. The two list nodes are kept only when they have children.
			foreach(Dalronia.Xml.XmlNode child in content.n60FB.n22F9)
			{
				switch(child.Name.n3104)
				{
					case 184553128: // rows
						if(child.n22F9!=null && child.n22F9.Count>0)
						{
							rowsNode=child;
						}
						break;
					case 184553130: formatNode=child; break;
					case 184553140: viewsNode=child; break;
					case 184550188:
						if(child.n22F9!=null && child.n22F9.Count>0)
						{
							columnsNode=child;
						}
						break;
					case 184552924:	pageNodeE=child; break;
					case 184552453: pageNodeB=child; break;
					case 184552458: pageNodeC=child; break;
					case 184550154: pageNodeF=child; break;
					case 184550729: drawingNode=child; break;
					case 184551299: pageNodeD=child; break;
					case 184551993: mergesNode=child; break;
					case 184553136: pageNodeA=child; break;
				}
			}
			// When there is neither a non-empty rows node nor a drawing node, nothing is loaded
			// and metrics stays null.
			if(rowsNode==null && drawingNode==null)
			{
				return;
			}

			// Only the last view child is checked; rightToLeft is set when its attribute 3525
			// exists with Boolean type and is never reset to false here.
			if(viewsNode!=null && viewsNode.n22F9!=null && viewsNode.n22F9.Count>0)
			{
				Dalronia.Xml.XmlNode lastView=viewsNode.n22F9[viewsNode.n22F9.Count-1];
				if(lastView.Attributes[3525]!=null &&
					lastView.Attributes[3525].Type==PublicApi.n521D.Boolean)
				{
					rightToLeft=true;
				}
			}

			#region cols
			// NaN marks a value as not read, so a present attribute wins over the constants even
			// when it is 0.
			defaultRowHeight=double.NaN;
			defaultColumnWidth=double.NaN;
			if(formatNode!=null)
			{
				Dalronia.Xml.Attributes.NumberAttribute attribute=formatNode.Attributes.Get(1134) as Dalronia.Xml.Attributes.NumberAttribute;
				if(attribute!=null)
				{
					defaultRowHeight=attribute.Number;
				}
				attribute=formatNode.Attributes.Get(1127) as Dalronia.Xml.Attributes.NumberAttribute;
				if(attribute!=null)
				{
					defaultColumnWidth=attribute.Number;
				}
			}
			if(double.IsNaN(defaultRowHeight)) { defaultRowHeight=DefaultRowHeight; }
			if(double.IsNaN(defaultColumnWidth)) { defaultColumnWidth=DefaultColumnWidth; }
			#endregion

			#region mergeOperations
			// Keyed by the top-left address of each ref; the GridCell has null content and only
			// carries the spans. Example: a ref from n4D93=1,n5886=2 to n4D93=3,n5886=2 gives
			// n6088=3 and n6087=1. A repeated top-left keeps the later merge.
			Collections.KeyValueMap<GridCell.CellAddress,GridCell> merges=
				new Collections.KeyValueMap<GridCell.CellAddress,GridCell>();
			if(mergesNode!=null)
			{
				foreach(Dalronia.Xml.XmlNode mergeNode in mergesNode.n22F9)
				{
					Dalronia.Xml.IAttribute reference=
						(Dalronia.Xml.IAttribute)mergeNode.Attributes[3406]; // ref
					GridCell.CellAddress from,to;
					// Merge nodes with a missing or unparsable ref are skipped.
					if(reference!=null && GridCell.n6094(reference.ToString(),out from,out to))
					{
						GridCell merge=new GridCell(from,null)
						{
							n6088=to.n4D93-from.n4D93+1,
							n6087=to.n5886-from.n5886+1
						};
						merges[from]=merge;
					}
				}
			}
			#endregion

			#region cells
			// Tracks the furthest position of cells that have child nodes; used at the end to
			// shrink the extent when no explicit range was given.
			int lastFilledColumn=-1;int lastFilledRow=-1;
			
			if(rowsNode!=null)
			{
				foreach(Dalronia.Xml.XmlNode rowNode in rowsNode.n22F9)
				{
					Dalronia.Xml.Attributes.NumberAttribute indexAttribute=
						rowNode.Attributes.Get(3354) as Dalronia.Xml.Attributes.NumberAttribute;
					// The index attribute is 1-based and is converted to 0-based; -1 means it is
					// absent, in which case no height is set and cells are not filtered against
					// it.
					int rowIndex=-1;
					if(indexAttribute!=null)
					{
						rowIndex=(int)indexAttribute.Number-1;
					}
					if(rowIndex!=-1)
					{
						Dalronia.Xml.Attributes.NumberAttribute heightAttribute=
							rowNode.Attributes.Get(2015) as Dalronia.Xml.Attributes.NumberAttribute;
						if(heightAttribute!=null)
						{
							SetRowHeight(heightAttribute.Number,rowIndex);
						}
					}

					// A row without children only contributes its height.
					if(rowNode.n22F9 == null || rowNode.n22F9.Count == 0) continue;
					foreach(Dalronia.Xml.XmlNode cellNode in rowNode.n22F9)
					{
						Dalronia.Xml.IAttribute v=
							(Dalronia.Xml.IAttribute)cellNode.Attributes.Get(3354);
						GridCell.CellAddress o=GridCell.n6091(v.ToString());
						// Cells whose n4D93 differs from the row's index are skipped.
						if(rowIndex!=-1 && rowIndex!=o.n4D93)
						{
							continue;
						}
						// check if not overriden by merge
						GridCell c;
						// A position already covered by a spanning cell keeps that shared
						// instance, so cell nodes inside a merge area are dropped.
						if(cells[o.n4D93,o.n5886]!=null &&
							(cells[o.n4D93,o.n5886].n6087>1 ||
							cells[o.n4D93,o.n5886].n6088>1))
						{
							continue;
						}

						// Spans come only from the merge keyed by this exact address; any other
						// cell gets spans of 1.
						merges.TryGetValue(o,out c);
						int rowSpan=1,columnSpan=1;
						if(c!=null)
						{
							rowSpan=c.n6087;
							columnSpan=c.n6088;
						}
						cells[o.n4D93,o.n5886]=new GridCell(o,cellNode)
						{n6088 = columnSpan, n6087 = rowSpan};
						// first cell in route defines size
						if(cellNode.n22F9.Count>0)
						{
							// Only cells with child nodes count as filled; empty cell nodes still
							// widen lastRow and lastColumn below.
							lastFilledRow=Math.Max(lastFilledRow,o.n5886);
							lastFilledColumn=Math.Max(lastFilledColumn,o.n4D93);
						}
						// update table size
						lastRow=Math.Max(o.n5886+rowSpan-1,lastRow);
						lastColumn=Math.Max(o.n4D93+columnSpan-1,lastColumn);

						// Every covered position points to the anchor's instance; the merge check
						// above and the enumerator both depend on this.
						for(int i=o.n4D93; i<o.n4D93+columnSpan; i++)
						{
							for(int c1=o.n5886; c1<o.n5886+rowSpan; c1++)
							{
								cells[i,c1]=cells[o.n4D93,o.n5886];
							}
						}
					}
				}
			}

			#region evaluate formulas
			// Evaluates only at the position matching the GridCell's own n6086, so a merged cell
			// is evaluated once. n2448 and Columns bound the two matrix indexes.
			for(int i=0; i<cells.n2448;i++)
			{
				for(int i1=0;i1<cells.Columns;i1++)
				{
					if(cells[i, i1]!=null && i==cells[i, i1].n6086.n4D93 && i1==cells[i, i1].n6086.n5886)
					{
						cells[i, i1].n6089 = EvaluateFormula(cells[i, i1], this);
					}
				}
			}
			// ReadCellReference uses this map for shared formulas, so it handles them only while
			// LoadLayout is running.
			sharedFormulas=null;
			#endregion
			// set last entry if not defined
			if(rowHeights.Count<=lastColumn)
			{
				// Ensures rowHeights reaches index lastColumn; any gap is padded with the loaded
				// defaultRowHeight.
				SetRowHeight(defaultRowHeight,lastColumn);
			}
			#endregion

			#region rowsAlign
			// Attributes 2634 and 2564 give a 1-based inclusive range. For example, 2 and 4 set
			// indexes 1 to 3 to the width, and the loop stops once it passes lastRow.
			if(columnsNode!=null)
			{
				foreach(Dalronia.Xml.XmlNode columnNode in columnsNode.n22F9)
				{
					Dalronia.Xml.Attributes.NumberAttribute first=
						columnNode.Attributes[2634] as Dalronia.Xml.Attributes.NumberAttribute;
					Dalronia.Xml.Attributes.NumberAttribute last=
						columnNode.Attributes[2564] as Dalronia.Xml.Attributes.NumberAttribute;
					Dalronia.Xml.Attributes.NumberAttribute width=
						columnNode.Attributes[4696] as Dalronia.Xml.Attributes.NumberAttribute;
					if(first!=null && last!=null && first.Number<=last.Number && width!=null)
					{
						for(int i=(int)first.Number-1;i<(int)last.Number;i++)
						{
							if(i>lastRow) // too many
							{
								break;
							}
							SetColumnWidth(width.Number,i);
						}
					}
				}
				// set last col if not defined
				if(columnWidths.Count<=lastRow)
				{
					// Ensures columnWidths reaches index lastRow, using the scaled default.
					SetColumnWidth(DefaultColumnWidth,lastRow);
				}
			}
			else
			{
				// last col; always set
				SetColumnWidth(DefaultColumnWidth,lastRow);
			}
			#endregion

			// Without an explicit range, the extent shrinks to the furthest cells with children,
			// dropping trailing empty or span-only area; this is skipped when no such cell exists.
			if(!HasExplicitBounds())
			{
				if(lastFilledColumn>-1 && lastFilledRow>-1)
				{
					lastRow=lastFilledRow;
					lastColumn=lastFilledColumn;
				}
			}

			// Built after sizes and extent are final. The six page nodes are null when absent.
			metrics=new PageLayout(this,pageNodeA,pageNodeB,pageNodeC,pageNodeD,pageNodeE,pageNodeF,document.n60F6.n2E74.n62A6);
			#region drawing
			if(drawingNode!=null)
			{
				// The drawing child's attribute names the content entry that LoadDrawing looks up.
				Dalronia.Xml.IAttribute reference=drawingNode.Attributes[285214721];
				if(reference!=null)
				{
					LoadDrawing(reference.ToString());
				}
			}
			#endregion
		}

		/// <summary>
		/// Finds the content entry whose key equals the reference (the last match wins) and turns
		/// each anchor child into a LayoutAnchor with position, size and start and end indexes.
		/// Three anchor kinds are read: a cell position plus extent, two cell positions, and an
		/// absolute position plus extent; other names are ignored.
		/// </summary>
		private void LoadDrawing(string key)
		{
			n60E9.ContentItem drawing=null;
			foreach(KeyValuePair<string,n60E9.ContentEntry> entry in content.n60F7)
			{
				if(entry.Key==key)
				{
					drawing=entry.Value.n60FA();
				}
			}
			// When no entry matches, no anchors are added.
			if(drawing==null) return;

			#region building
			foreach(SpreadsheetElement anchor in drawing.n60FB.n22F9)
			{
				switch(anchor.Name.n4213)
				{
					#region from and extent
					case 2959:
						{
							SpreadsheetElement fromNode=anchor.n60B2(637535990);// from
							SpreadsheetElement extentNode=anchor.n60B2(637535714); //extent
							if(fromNode==null || extentNode==null) continue;
							double x,y;
							// GetAnchorPosition may append default entries to both size lists
							// while it sums up to the anchor's index.
							GetAnchorPosition(fromNode.n60B2(637534985),fromNode.n60B2(637537753),fromNode.n60B2(637535000),fromNode.n60B2(637537768),
								out x,out y);
							Dalronia.Xml.XmlNode body=anchor.n60B2(637537369);
							Dalronia.Xml.Attributes.NumberAttribute widthAttribute=
								(Dalronia.Xml.Attributes.NumberAttribute)extentNode.Attributes[1057];
							Dalronia.Xml.Attributes.NumberAttribute heightAttribute=
								(Dalronia.Xml.Attributes.NumberAttribute)extentNode.Attributes[1057];
							// Extent numbers are divided by 12700 to match the position's scale;
							// for example, 254000 adds 20.
							double right=x+widthAttribute.Number/12700.0;
							double bottom=y+heightAttribute.Number/12700.0;
							// IndexAt turns positions into indexes. Past the end of the list it
							// steps by the unscaled column default for columnWidths and by the
							// scaled row default for rowHeights.
							int startColumnIndex=IndexAt(columnWidths,x,DefaultColumnWidth);
							int endColumnIndex=IndexAt(columnWidths,right,DefaultColumnWidth);
							int startRowIndex=IndexAt(rowHeights,y,ScaleWidth(DefaultRowHeight));
							int endRowIndex=IndexAt(rowHeights,bottom,ScaleWidth(DefaultRowHeight));
							if(!HasExplicitBounds())
							{
								// Without an explicit range, an anchor reaching past the extent
								// adds a placeholder cell. The address puts the end row index in
								// n4D93 and the end column index in n5886, matching the comparison
								// here and the way EnsureCellAt grows lastColumn and lastRow.
								if(LastRow<endColumnIndex || LastColumn<endRowIndex)
								{
									GridCell.CellAddress o=new GridCell.CellAddress{n4D93=endRowIndex,n5886=endColumnIndex};
									EnsureCellAt(o);
								}
							}
							// Arguments are top, left, width, height, then the four indexes and
							// the body node.
							anchors.Add(new LayoutAnchor(
								y,x,right-x,bottom-y,startRowIndex,startColumnIndex,endRowIndex,endColumnIndex,body));
							continue;
						}
					#endregion
					#region from and to
					// Two-cell anchors take their width and height from the difference between the
					// two computed positions.
					case 4453:
						{
							SpreadsheetElement fromNode=anchor.n60B2(637535990);// from
							SpreadsheetElement toNode=anchor.n60B2(637538611);// to
							if(fromNode==null || toNode==null) continue;
							double x,y;
							GetAnchorPosition(fromNode.n60B2(637534985),fromNode.n60B2(637537753),
								fromNode.n60B2(637535000),fromNode.n60B2(637537768),
								out x,out y);
							double v,w;
							GetAnchorPosition(toNode.n60B2(637534985),toNode.n60B2(637537753),
								toNode.n60B2(637535000),toNode.n60B2(637537768),
								out v,out w);
							Dalronia.Xml.XmlNode body=anchor.n60B2(637537369);
							int startColumnIndex=IndexAt(columnWidths,x,DefaultColumnWidth);
							int endColumnIndex=IndexAt(columnWidths,v,DefaultColumnWidth);
							int startRowIndex=IndexAt(rowHeights,y,ScaleWidth(DefaultRowHeight));
							int endRowIndex=IndexAt(rowHeights,w,ScaleWidth(DefaultRowHeight));
							if(!HasExplicitBounds())
							{
								if(LastRow<endColumnIndex || LastColumn<endRowIndex)
								{
									GridCell.CellAddress o=
										new GridCell.CellAddress{n4D93=endRowIndex,n5886=endColumnIndex};
									EnsureCellAt(o);
								}
							}
							anchors.Add(new LayoutAnchor(
								y,x,v-x,w-y,startRowIndex,startColumnIndex,endRowIndex,endColumnIndex,body));
							continue;
						}
					#endregion
					#region position and extent
					// All four numbers are read from extentNode; positionNode only has to exist.
					case 8:
						{
							SpreadsheetElement positionNode=anchor.n60B2(637537423); //position
							SpreadsheetElement extentNode=anchor.n60B2(637535714); //extent
							if(positionNode!=null && extentNode!=null)
							{
								Dalronia.Xml.XmlNode body=anchor.n60B2(637537369);
								Dalronia.Xml.Attributes.NumberAttribute leftAttribute=
									(Dalronia.Xml.Attributes.NumberAttribute)extentNode.Attributes[4751];
								Dalronia.Xml.Attributes.NumberAttribute topAttribute=
									(Dalronia.Xml.Attributes.NumberAttribute)extentNode.Attributes[4783];
								Dalronia.Xml.Attributes.NumberAttribute widthAttribute=
									(Dalronia.Xml.Attributes.NumberAttribute)extentNode.Attributes[1057];
								Dalronia.Xml.Attributes.NumberAttribute heightAttribute=
									(Dalronia.Xml.Attributes.NumberAttribute)extentNode.Attributes[1057];
								double x=leftAttribute.Number/12700.0;
								double y=topAttribute.Number/12700.0;
								double v=x+widthAttribute.Number/12700.0;
								double w=y+heightAttribute.Number/12700.0;
								int startColumnIndex=IndexAt(columnWidths,x,DefaultColumnWidth);
								int endColumnIndex=IndexAt(columnWidths,v,DefaultColumnWidth);
								int startRowIndex=IndexAt(rowHeights,y,ScaleWidth(DefaultRowHeight));
								int endRowIndex=IndexAt(rowHeights,w,ScaleWidth(DefaultRowHeight));
								if(!HasExplicitBounds())
								{
									if(LastRow<endColumnIndex || LastColumn<endRowIndex)
									{
										GridCell.CellAddress o=new GridCell.CellAddress{n4D93=endRowIndex,n5886=endColumnIndex};
										EnsureCellAt(o);
									}
								}
								anchors.Add(new LayoutAnchor(
									y,x,v-x,w-y,startRowIndex,startColumnIndex,endRowIndex,endColumnIndex,body));
							}
							// Reached both when the anchor was added and when either node was
							// missing.
							continue;
						}
						#endregion
				}
			}
			#endregion
		}
		/// <summary>
		/// Returns the first index whose running total reaches position, then keeps adding
		/// defaultSize past the list end. Example: sizes 10 and 20, position 35 and default 5 give
		/// a total of 30 at index 2, then 35, which is not below 35, so the result is 2.
		/// </summary>
		private static int IndexAt(List<double> sizes,double position,
			double defaultSize)
		{
			double total=0;
			int index;
			for(index=0;index<sizes.Count;index++)
			{
				total+=sizes[index];
				if(total>=position)
				{
					return index;
				}
			}
			total+=defaultSize;
			while(total < position)
			{
				index++;
				total+=defaultSize;
			}
			return index;
		}
		/// <summary>
		/// Sums the sizes of every index before the anchor's index, then adds the offset divided by
		/// 12700. Missing entries are appended one at a time, because i equals Count exactly when
		/// the list runs out. A -1 from ReadIndex adds no sizes and adds -1/12700 as an offset.
		/// </summary>
		private void GetAnchorPosition(SpreadsheetElement columnNode,SpreadsheetElement rowNode,SpreadsheetElement columnOffsetNode,SpreadsheetElement rowOffsetNode,
			out double x,out double y)
		{
			int column=ReadIndex(columnNode);
			int row=ReadIndex(rowNode);
			int columnOffset=ReadIndex(columnOffsetNode);
			int rowOffset=ReadIndex(rowOffsetNode);
			x=0;
			// calculate x pos
			for(int i=0; i<column; i++)
			{
				if(i==columnWidths.Count)
				{
					SetColumnWidth(DefaultColumnWidth,i);
				}
				x+=columnWidths[i];
			}
			x+=columnOffset/12700.0;
			// calculate y pos
			y=0;
			for(int i=0; i<row; i++)
			{
				if(i==rowHeights.Count)
				{
					SetRowHeight(DefaultRowHeight,i);
				}
				y+=rowHeights[i];
			}
			y+=rowOffset/12700.0;
		}

		/// <summary>
		/// Parses the n60B2(1) child's text as an integer; returns -1 when that child is not a
		/// TextNode, and int.Parse throws on text that is not a number.
		/// </summary>
		private static int ReadIndex(SpreadsheetElement node)
		{
			TextNode t=node.n60B2(1) as TextNode;
			if(t==null) return -1;
			return int.Parse(t.Text.Trim());
		}

		/// <summary>
		/// Returns null when the cell has no formula text; otherwise hands the formula, the cached
		/// value, this grid and the shift to n6263.
		/// </summary>
		private Dalronia.Expressions.ExpressionValue EvaluateFormula(GridCell cell,TableGrid grid)
		{
			string formula,value;
			RangeShift shift;
			ReadCellReference(cell,out formula,out value,out shift);
			if(formula!=null)
			{
				return Dalronia.Expressions.n624B.n6263(formula,value,grid,shift,
					new Dalronia.Expressions.EvaluationContext());
			}
			return null;
		}

		/// <summary>
		/// Scans the cell's children: an "f" child gives the formula text, and a "v" child with
		/// exactly one child gives the cached value. A shared formula either registers a RangeShift
		/// for its index when it carries a ref, or takes the Label of the registered one as its
		/// formula.
		/// </summary>
		internal void ReadCellReference(GridCell cell,out string formula,out string value,
			out RangeShift shift)
		{
			formula=null;
			value=null;
			shift=null;
			if(cell==null) return;
			foreach(Dalronia.Xml.XmlNode child in cell.Content.n22F9)
			{
				if(child.Name.ToString()=="f")
				{
					if(child.n22F9.Count>0)
					{
						formula=child.n22F9[0].ToString();
					}
					Dalronia.Xml.IAttribute typeAttribute=child.Attributes[4207];
					Dalronia.Xml.Attributes.NumberAttribute indexAttribute=
						child.Attributes[3861] as Dalronia.Xml.Attributes.NumberAttribute;
					if(typeAttribute!=null && typeAttribute.Type==PublicApi.n521D.String &&
						indexAttribute!=null)
					{
						Dalronia.Xml.IAttribute referenceAttribute=
							child.Attributes[3406];
						if(referenceAttribute!=null)
						{
							GridCell.CellAddress origin,extent;
							GridCell.n6094(referenceAttribute.ToString(),
								out origin,out extent);
							// The first registration for an index wins; later refs with the same
							// index are ignored.
							if(!sharedFormulas.ContainsKey((int)indexAttribute.Number))
							{
								sharedFormulas[(int)indexAttribute.Number]=new RangeShift(origin,
									extent,formula);
							}
						}
						else
						{
							if(!sharedFormulas.TryGetValue((int)indexAttribute.Number,
								out shift))
							{
								// An unknown index yields the shared Empty, whose empty label
								// keeps IsValid false.
								shift=RangeShift.Empty;
							}
							else
							{
								// Rebase mutates the instance stored in the map, so the shift only
								// describes the most recently read cell and must be used before
								// the next cell is read.
								shift.Rebase(cell.n6086);
							}
							formula=shift.Label;
						}
					}
				}
				if(child.Name.ToString()=="v" && child.n22F9.Count==1)
				{
					value=child.n22F9[0].ToString();
				}
			}
		}

		/// <summary>
		/// Pads with the loaded defaultRowHeight up to index and then sets it; for example, Count 2
		/// and index 4 add entries 2, 3 and 4, then overwrite 4.
		/// </summary>
		private void SetRowHeight(double height,int index)
		{
			if(rowHeights.Count<=index)
			{
				for(int i=rowHeights.Count;i<=index;i++)
				{
					rowHeights.Add(defaultRowHeight);
				}
			}
			rowHeights[index]=height;
		}
		/// <summary>
		/// Pads with the scaled constant default and stores the scaled width, so callers pass
		/// unscaled values.
		/// </summary>
		private void SetColumnWidth(double width,int index)
		{
			if(columnWidths.Count<=index)
			{
				for(int i=columnWidths.Count;i<=index;i++)
				{
					columnWidths.Add(ScaleWidth(DefaultColumnWidth));
				}
			}
			columnWidths[index]=ScaleWidth(width);
		}

		/// <summary>
		/// Multiplies by 72/13: 13 becomes 72, and the 9.38 default becomes about 51.95.
		/// </summary>
		private static double ScaleWidth(double width)
		{
			return width*72d/13d;
		}


		/// <summary>
		/// Throws when a bound falls outside the matrix dimensions n2448 and Columns;
		/// start-after-end is not checked.
		/// </summary>
		public GridRange GetRange(int startColumn,int endColumn,int startRow,int endRow)
		{
			if(startColumn<0 || startRow<0 || 
				endColumn>=cells.n2448 || endRow>=cells.Columns)
			{
				throw new InvalidOperationException(
					"Invalid range: out of boundary");
			}
			return new GridRange(cells,startColumn,endColumn,startRow,endRow);
		}
		/// <summary>
		/// Parses the reference, applies the shift to both ends, then chooses by the flags on from:
		/// n608D gives a rectangle, n608E spans 0..LastRow, and n608F spans 0..LastColumn. Returns
		/// null when parsing fails or no flag is set.
		/// </summary>
		public GridRange GetRange(string reference,RangeShift shift)
		{
			GridCell.CellAddress from,to;
			if(GridCell.n6094(reference,out from,out to))
			{
				if(shift!=null)
				{
					shift.Shift(ref from);
					shift.Shift(ref to);
				}
				if(from.n608D)
				{
					// cell
					return new GridRange(cells,from.n4D93,
						to.n4D93,from.n5886,to.n5886);
				}
				else if(from.n608E)
				{
					// rows
					return new GridRange(cells,from.n4D93,
						to.n4D93,0,LastRow);
				}
				else if(from.n608F)
				{
					// columns
					return new GridRange(cells,0,LastColumn,from.n5886,to.n5886);
				}
			}
			return null;
		}
		public PageLayout Metrics
		{
			get {return metrics;}
		}
		/// <summary>
		/// Keeps the anchors whose index rectangle overlaps the range on both axes; bounds are
		/// inclusive, so an anchor touching an edge counts.
		/// </summary>
		public List<LayoutAnchor> GetFramesIn(GridRange range)
		{
			List<LayoutAnchor> result=new List<LayoutAnchor>();
			foreach(LayoutAnchor anchor in anchors)
			{
				if(range.StartRow<=anchor.ToRow &&
					range.EndRow>=anchor.FromRow &&
					range.StartColumn<=anchor.ToColumn &&
					range.EndColumn>=anchor.FromColumn)
				{
					result.Add(anchor);
				}
			}
			return result;
		}

		/// <summary>
		/// Places a placeholder element only on an empty position, so an existing cell is kept.
		/// Growing lastColumn sets that rowHeights entry to the constant DefaultRowHeight, while
		/// columnWidths is only extended when too short.
		/// </summary>
		internal void EnsureCellAt(GridCell.CellAddress address)
		{
			// table content; minimal block size consideration
			if(cells[address.n4D93,address.n5886]==null)
			{
				Dalronia.Xml.XmlNode placeholder=new SpreadsheetElement(
					document.n5679.n6335,null,content.n60FB.n22F5);
				placeholder.Attributes[document.n5679.n6336]=new
					Dalronia.Xml.Attributes.NumberAttribute(1);
				cells[address.n4D93,address.n5886]=new GridCell(address,placeholder);
			}
			if(address.n4D93>lastColumn)
			{
				lastColumn=address.n4D93;
				SetRowHeight(DefaultRowHeight,lastColumn);
			}
			if(address.n5886>lastRow)
			{
				lastRow=address.n5886;
				if(columnWidths.Count-1<lastRow)
				{
					SetColumnWidth(DefaultColumnWidth,lastRow);
				}
			}
		}

		#region IEnumerable<GridCell> members

		/// <summary>
		/// Returns a new GridRange on each call, so enumerations are independent; the bounds are
		/// the whole matrix, not the loaded extent.
		/// </summary>
		public IEnumerator<GridCell> GetEnumerator()
		{
			return new GridRange(cells,0,cells.n2448-1,0,cells.Columns-1);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Prints one-based counts, for example lastColumn 2 and lastRow 4 give "3:5 'x'" for the
		/// name x.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}:{1} '{2}'",lastColumn+1,lastRow+1,Name);
		}

		/// <summary>
		/// Holds the ref bounds and text of a shared formula. Rebase sets offsets from its origin
		/// to a given cell, and Shift applies those offsets to addresses. One instance is shared
		/// through the map, so each Rebase replaces the previous offsets.
		/// </summary>
		public class RangeShift
		{
			private bool outOfRange=false;
			public RangeShift(GridCell.CellAddress origin,GridCell.CellAddress extent,string label)
			{
				this.origin=origin;
				this.extent=extent;
				this.label=label;
			}
			public GridCell.CellAddress OriginCell
			{
				get {return origin;}
			}
			public GridCell.CellAddress ExtentCell
			{
				get {return extent;}
			}
			public string Label
			{
				get {return label;}
			}

			/// <summary>
			/// Example: origin n4D93=2,n5886=1 and address 4,3 give columnOffset 2 and rowOffset 2;
			/// the address is out of range when either field passes the extent.
			/// </summary>
			public void Rebase(GridCell.CellAddress address)
			{
				columnOffset=address.n4D93-origin.n4D93;
				rowOffset=address.n5886-origin.n5886;
				outOfRange=(address.n4D93>extent.n4D93 ||
					address.n5886>extent.n5886);
			}
			/// <summary>
			/// Requires a non-empty label, both ends flagged n608D, and a last rebased address
			/// within the extent.
			/// </summary>
			public bool IsValid
			{
				get
				{
					return !string.IsNullOrEmpty(label)
						&& origin.n608D && extent.n608D && !outOfRange;
				}
			}

			/// <summary>
			/// True before any Rebase, since both offsets start at 0.
			/// </summary>
			public bool IsUnshifted
			{
				get
				{
					return (columnOffset==0 && rowOffset==0);
				}
			}

			/// <summary>
			/// n608C leaves the address unchanged, n608A blocks the n5886 change, and n608B blocks
			/// the n4D93 change. For example, offsets of 2 and 2 on an address with only n608A set
			/// change just n4D93 by 2.
			/// </summary>
			public void Shift(ref GridCell.CellAddress address)
			{
				if(address.n608C) {return;}
				if(!address.n608A)
				{
					address.n5886+=rowOffset;
				}
				if(!address.n608B)
				{
					address.n4D93+=columnOffset;
				}
			}

			public override string ToString()
			{
				return string.Format("{0};<{1}:{2}>",label,columnOffset,rowOffset);
			}

			/// <summary>
			/// Returned for every unknown shared index.
			/// </summary>
			public static RangeShift Empty=new RangeShift(new GridCell.CellAddress(),
				new GridCell.CellAddress(),string.Empty);
			private GridCell.CellAddress origin,extent;
			private string label;
			private int columnOffset;
			private int rowOffset;
		}

		/// <summary>
		/// Acts as both enumerator and enumerable, and GetEnumerator returns this. foreach calls
		/// Dispose, which drops the matrix reference, so a range can be walked with foreach only
		/// once.
		/// </summary>
		public class GridRange : IEnumerator<GridCell>, IEnumerable<GridCell>
		{
			public GridRange(Collections.CellMatrix<GridCell> cells,int startColumn,int endColumn,int startRow,int endRow)
			{
				this.cells=cells;
				this.startColumn=startColumn;
				this.endColumn=endColumn;
				this.startRow=startRow;
				this.endRow=endRow;
				#region Reset
				// The cursor starts one before startRow, so the first MoveNext lands on startRow.
				currentRow=startRow-1;
				currentColumn=startColumn;
				#endregion
			}
			#region IEnumerator<GridCell> members

			public void Dispose()
			{
				cells=null;
			}

			/// <summary>
			/// currentRow advances fastest inside each currentColumn. A position is returned when
			/// it is empty or its cell's n5886 equals currentRow, so a vertical span appears once
			/// per column. Example: with rows 0 to 1, a call made from row 1 overflows to column+1,
			/// sets wraps to 1 and returns row 0.
			/// </summary>
			public bool MoveNext()
			{
				wraps=0;
				while(currentColumn<=endColumn)
				{
					currentRow++;
					if(currentRow>endRow)
					{
						currentRow=startRow-1;
						wraps++;
						currentColumn++;
					}
					else
					if(cells[currentColumn,currentRow]==null || cells[currentColumn,currentRow].n6086.n5886==currentRow)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Counts how many column advances happened during the last MoveNext.
			/// </summary>
			public int RowWraps
			{
				get {return wraps;}
			}

			public void Reset()
			{
				currentRow=startRow-1;
				currentColumn=startColumn;
			}

			/// <summary>
			/// Returns null both for empty positions and for span positions whose anchor n4D93 is
			/// another column, so callers must expect null.
			/// </summary>
			public GridCell Current
			{
				get
				{
					if(cells[currentColumn,currentRow]!=null && 
						cells[currentColumn,currentRow].n6086.n4D93!=currentColumn)
					{
						return null;
					}
					return cells[currentColumn, currentRow];
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			#endregion

			internal int StartColumn
			{
				get {return startColumn;}
			}
			internal int StartRow
			{
				get {return startRow;}
			}
			internal int EndColumn
			{
				get {return endColumn;}
			}
			internal int EndRow
			{
				get {return endRow;}
			}

			#region IEnumerable<GridCell> members

			/// <summary>
			/// Returns this without resetting, so the cursor keeps its current position.
			/// </summary>
			public IEnumerator<GridCell> GetEnumerator()
			{
				return this;
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion

			private int currentRow;
			private int currentColumn;
			private Collections.CellMatrix<GridCell> cells;
			private readonly int startColumn;
			private readonly int endColumn;
			private readonly int startRow;
			private readonly int endRow;
			private int wraps;
		}
	}
}
