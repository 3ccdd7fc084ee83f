/*
 * Lays out an XSL-FO table. TableGrid reads the fo:table element and builds a grid of cells from
 * the header, bodies, footer, column specs and row and column spans. It then resolves collapsed
 * borders and, on request, computes the column boundary offsets. Format walks a SequenceIterator
 * over that grid: it formats the header and footer groups once, then creates RowGroup and Row
 * areas and one cell area per origin cell, and adds break items to context.Floats after each
 * completed row. IArea.Complete later commits the header, footer and rows, and the two Split
 * methods clone the table into a continuation at a row or group boundary, moving rows and markers
 * across. The grid must be assigned, and _rows must already hold a group with a row, before
 * CreateCursor is called.
 */
using IPropertySource = Dalronia.Xml.IContext;
using BlockBase = Dalronia.Xml.FO.Flow.Iterators.IColumnArea;
using ISplittable = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
namespace Dalronia.Xml.FO.IndexRanges
{
    using AreaKind = Dalronia.Xml.PropertyName;
    using LayoutItem = Dalronia.Xml.FO.Flow.Iterators.LayoutItem;
    using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;

using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing.Fonts;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Layout.Markers;

	//Table F/O area
	internal class TableLayout : BlockBase, ISplittable, IArea
	{
		/// <summary>
		/// The enclosing area. FormatBlock, FinishArea and Width compare its BlockProgression with
		/// writingMode, and Process, ToOuter and ToInner measure from its FlowRange.CrossStart.
		/// </summary>
		private IArea parent;
		protected Orientation writingMode;
		/// <summary>
		/// Border and space specifications read from the element. beforeSpace and afterSpace come
		/// from its before and after edges, and FinishArea and ApplySpace replace those edges with
		/// resolved values.
		/// </summary>
		protected BoxEdges borderSpecs;
		/// <summary>
		/// Holds the table's box geometry: outer, border, padded and final areas plus the resolved
		/// border and padding. Each edit to its edges is followed by an Arrange call so the derived
		/// areas stay in step.
		/// </summary>
		protected Placement areaLayout;
		/// <summary>
		/// Clip range returned through IArea.ClipRange. FormatBlock sets it to the leading box
		/// after the start and end indents are applied, and each split clones it for the
		/// continuation.
		/// </summary>
		protected FlowBox outerSpan;
		private FoElement element;
		/// <summary>
		/// Block-level table properties (border separation, border model, keeps,
		/// block-progression-dimension, diagnostics), exposed as CellStyle and IArea.Properties.
		/// </summary>
		protected BlockProperties TableBox;
		/// <summary>
		/// Formatted row groups. Header and footer groups are added only by IArea.Complete, after
		/// the body has been formatted.
		/// </summary>
		private RowCollection _rows;
		/// <summary>
		/// Block-direction offset of the table inside its parent. FormatBlock first computes it
		/// from the combined before space, and ApplySpace moves it later; Process, ToOuter and
		/// ToInner measure it against the parent's flow cross start.
		/// </summary>
		private double blockOffset;
		/// <summary>
		/// Set in Format to the negation of sequence.HasNext(). When true, the header is formatted
		/// even if it is omitted at breaks, CreateCursor returns null and CanBreak reports true.
		/// Continuations made by either Split start with it false.
		/// </summary>
		private bool isContinuation;
		/// <summary>
		/// Set by Format when the area iterator is not finished, and cleared on the original when a
		/// split hands it to the continuation. It is reported as CanStretch, and it chooses
		/// keep-with-next over keep-with-previous at the table's after edge.
		/// </summary>
		private bool isComplete;
		private bool isResolved;
		private FuzzyNumber beforeSpace;
		private FuzzyNumber afterSpace;
		/// <summary>
		/// When set, ComputeColumnWidths converts it to a length and divides the leftover width by
		/// that length to get columnUnit.
		/// </summary>
		private IAttributeValue columnWidthsValue;
		/// <summary>
		/// Cell grid. It must be assigned through Grid before CreateCursor, Format or Width run,
		/// since none of them checks it for null.
		/// </summary>
		protected TableGrid grid;
		/// <summary>
		/// Leading box in the parent's writing mode. FormatBlock saves it when the table's writing
		/// mode differs, so FinishArea can restore the inline start.
		/// </summary>
		private FlowBox savedLeading;
		/// <summary>
		/// Holds the iterator's SequenceStep. It is used as a row index into grid.GridRows and as
		/// the argument to ColumnOffset and ColumnExtent.
		/// </summary>
		public int currentColumn;
		public int lastColumn;
		public IArea lastRowGroup;
		/// <summary>
		/// Block extents of the formatted header and footer groups. Format reserves them from the
		/// space specifiers, and ApplySpace adds them back when it moves the edges.
		/// </summary>
		private double headerExtent;
		private double footerExtent;
		/// <summary>
		/// Read in Format from the omit-header and omit-footer attributes; attribute Type 1 sets
		/// them.
		/// </summary>
		private bool omitHeaderAtBreak;
		private bool omitFooterAtBreak;
		/// <summary>
		/// Formatted header and footer groups. Format builds them, Complete rebuilds them when
		/// table markers are retrieved, and only Complete adds them to _rows.
		/// </summary>
		private RowGroup headerGroup;
		private RowGroup footerGroup;
		/// <summary>
		/// Inline start and width of the table content, passed to every RowGroup.Init and
		/// Row.Complete. The width runs from the border start to the last column boundary.
		/// </summary>
		private double contentStart;
		private double contentWidth;
		/// <summary>
		/// Half the block and half the inline border separation, set by ComputeHalfSpacing at the
		/// start of each Format. The cell offset hooks read them.
		/// </summary>
		protected double halfSpacing;
		protected double fullSpacing;
		/// <summary>
		/// Float items this table added to the break chain, copied from index markerStart onward at
		/// the end of Format. Both splits divide this list at markerIndex.
		/// </summary>
		private ItemList tableMarkers;
		private int markerStart;
		public InlineArea lastCell;
		/// <summary>
		/// Running block extent of the content. It starts with the header extent, grows by each
		/// group's padded extent as the group is added, and gains the footer extent in FinishArea,
		/// which makes it the after edge.
		/// </summary>
		private double contentExtent;
		/// <summary>
		/// NaN until a fixed-layout pass of ComputeColumnWidths that has width left over sets it.
		/// </summary>
		private double columnUnitValue = double.NaN;
		/// <summary>
		/// Result of the previous Complete call. It starts true, so the first non-final call does
		/// the commit work.
		/// </summary>
		private bool lastCanFit = true;

		/// <summary>
		/// This constructor leaves borderSpecs, areaLayout, _rows and outerSpan unset, so a derived
		/// type that uses it must create them before formatting.
		/// </summary>
		protected TableLayout(FoElement node, FoDocumentRenderer renderer,
			IArea parent)
		{
			this.parent = parent;
			element = node;
			writingMode = WritingModeParser.Parse(element[XslFoSchema.WritingModeAttribute], parent.BlockProgression);
			TableBox = new BlockProperties(this, renderer);
		}

		//Constructor for the top level Area
		public TableLayout(IArea parent, FoElement node, FoDocumentRenderer renderer)
		{
			this.parent = parent;
			element = node;
			writingMode = WritingModeParser.Parse(element[XslFoSchema.WritingModeAttribute], parent.BlockProgression);
			TableBox = new BlockProperties(this, renderer);
			isComplete = false;

			// Border specs must exist before CreateOuterArea and Placement.Create. The placement
			// must exist before a TableGrid is built, because TableGrid.Resolve reads
			// table.Placement.Lengths.
			borderSpecs = new BoxEdges((IArea)this, node);

			// The before and after spaces are kept aside so Layout and ApplySpace can recombine
			// them with the resolved border and padding after the edges change.
			beforeSpace = borderSpecs.BeforeEdge.Space;
			afterSpace = borderSpecs.AfterEdge.Space;

			BoxSpacing borderPaddingRect = CreateOuterArea();
			areaLayout = Placement.Create((IArea)this, node, borderPaddingRect, SideSet.None, true);

			_rows = new RowCollection();

			// Zero start and end with NaN cross bounds until FormatBlock replaces it.
			outerSpan = FlowBox.Create(writingMode, 0d, double.NaN, 0d, double.NaN);
		}

		/// <summary>
		/// Creates the border and padding spacing for this area using the table's border-collapse
		/// value; derived types can override it.
		/// </summary>
		protected virtual BoxSpacing CreateOuterArea()
		{
			return BoxSpacing.Create((IArea)this, true, (byte)TableBox.BorderCollapse);
		}

		/// <summary>
		/// Hook called at the start of FormatBlock, before the placement is arranged. The base does
		/// nothing.
		/// </summary>
		protected virtual void ResetLayout()
		{
		}

		public FoElement Element
		{
			get
			{
				return element;
			}
		}

		public BlockProperties CellStyle
		{
			get
			{
				return TableBox;
			}
		}

		/// <summary>
		/// The table takes no clearance: reads return 0 and writes are ignored.
		/// </summary>
		public virtual double Clear
		{
			get
			{
				return 0d;
			}
			set
			{
			}
		}

		public RowCollection RowAreas
		{
			get
			{
				return _rows;
			}
		}

		public IAttributeValue columnWidths
		{
			get
			{
				return columnWidthsValue;
			}
			set
			{
				columnWidthsValue = value;
			}
		}

		public double columnUnit
		{
			get
			{
				return columnUnitValue;
			}
			set
			{
				columnUnitValue = value;
			}
		}

		public TableGrid Grid
		{
			get
			{
				return grid;
			}
			set
			{
				grid = value;
			}
		}

		/**
		 * @return  <code>IDictionary</code> with table cells.
		 */
		protected IDictionary BuildSpanTable()
		{
			// Maps each column index to a table keyed by start column, whose values are lists of
			// the grid entries that end in that column. Only entries flagged IsFirstRow are taken:
			// PlaceCell sets that flag on the last column of a multi-column cell and leaves it on
			// single-column cells. ResolveColumnWidths walks this map to measure spanning cells
			// against every column they cover.
			var hashtable = new Hashtable();
			for (var spanCtr = 0; spanCtr < grid.ColumnCountValue; spanCtr++)
			{
				var cellsByStartColumn = new Hashtable();
				hashtable[spanCtr] = cellsByStartColumn;
				for (var i = 0; i < grid.RowCount; i++)
				{
					TableGrid.GridCell eq = grid.GridRows[i][spanCtr];
					if (eq != null && eq.IsFirstRow)
					{
						// The start column is derived from the end column. Example: a cell
						// covering columns 2 and 3 is met at spanCtr 3 with ColumnSpanValue 2,
						// giving 3 - 2 + 1 = 2, so it is filed under [3][2].
						int colNumber =
							spanCtr - eq.ColumnSpanValue + 1;
						var arrayList = cellsByStartColumn[colNumber]
							as ArrayList;
						if (arrayList == null)
						{
							arrayList = new ArrayList();
							cellsByStartColumn[colNumber] = arrayList;
						}

						arrayList.Add(eq);
					}
				}

			}
			return hashtable;
		}

		/// <summary>
		/// Prepares the table box before rows are formatted. It resolves the start and end indents
		/// into context.Leading and outerSpan, and combines the before space, border and padding
		/// into blockOffset. It then shifts the context's space specifiers by that offset, updates
		/// the last float item and arranges the placement against an open cross end. It returns
		/// null on every path, so Format always goes on to the rows.
		/// </summary>
		protected BreakFlag FormatBlock(LayoutState context)
		{
			FlowBox outer = FlowBox.Create(writingMode, 0d, 0d, 0d, 0d);
			// The placement is first arranged against a zero box so that ResolvedLengths and
			// ResolvedSpacing exist to be read.
			ResetLayout();
			areaLayout.Arrange(outer, this);

			BoxSpacing cn = areaLayout.ResolvedLengths;
			SideSet br = areaLayout.ResolvedSpacing;
			FlowBox eo = context.Leading.Clone();

			FuzzyNumber bt;
			SpaceSpecifier mi;
			BorderSpecification np;
			Spacing pm;
			FlowBox unbounded;

			var startType = borderSpecs.Start.Type;

			// An indent is measured from the parent's trailing start edge, so the leading start is
			// set from that edge and the content start adds the border width and padding.
			// Otherwise the start space's minimum, border and padding are subtracted from the
			// current positions.
			if (startType == Dimension.DimensionType.Indent)
			{
				context.Leading.Start = context.Trailing.Start - borderSpecs.Start.Length;
				eo.Start = context.Leading.Start + br.Start.Width +
				cn.Start.Length;
			}
			else
			{
				bt = borderSpecs.Start.Space;
				eo.Start -= bt.Minimum;
				context.Leading.Start -= bt.Minimum + br.Start.Width + cn.Start.Length;
			}
			var endType = borderSpecs.End.Type;

			if (endType == Dimension.DimensionType.Indent)
			{
				context.Leading.End = context.Trailing.End - borderSpecs.End.Length;
				eo.End = context.Leading.End + br.End.Width +
				cn.End.Length;
			}
			else
			{
				bt = borderSpecs.End.Space;
				eo.End -= bt.Minimum;
				context.Leading.End -= bt.Minimum + br.End.Width +
				cn.End.Length;
			}

			bt = borderSpecs.BeforeEdge.Space;
			mi = new SpaceSpecifier(context.Current);
			np = cn.Before;
			pm = br.BlockBefore;
			// blockOffset is the pending Add plus the combined before space, border and padding.
			// The space may be dropped only when the table is not a continuation. Combine can
			// change pm and np through ref, so both are written back to the placement.
			blockOffset = context.Current.Add + mi.Combine(ref pm, ref np, bt, !isContinuation);
			blockOffset += mi.ConsumeLength(-1d);
			cn.Before = np;
			br.BlockBefore = pm;
			// A before border, a before padding or an already pending context keeps the context
			// pending and consumes the remaining space into blockOffset. Otherwise the pending
			// flag is cleared.
			if (!BorderSpecification.IsEmpty(np) ||
				!Spacing.IsZeroWidth(pm) || context.IsPending)
			{
				context.IsPending = true;
				blockOffset += mi.ConsumeLength(-1d);
			}
			else
			{
				context.IsPending = false;
			}

			// The leading cross start moves back by blockOffset so later boxes are measured from
			// the table's top.
			context.Leading.CrossStart -= blockOffset;
			mi.Add = 0d;
			context.Current = mi;
			// Initial, Working and Final are replaced with copies before any change, so the
			// caller's specifier objects stay as they were. Each copy is then shifted by
			// blockOffset against its own combined edge space.
			context.Initial = new SpaceSpecifier(context.Initial);
			context.Initial.Add += blockOffset - context.Initial.Combine(br.BlockBefore,
			cn.Before, bt, !isContinuation);

			context.Working = new SpaceSpecifier(context.Working);
			context.Working.Add += blockOffset - context.Working.Combine(br.BlockBefore,
			cn.Before, bt, true);

			// The last float item may use at most Initial's Add minus its minimum space. It is
			// pointed at this table if it has no destination yet.
			context.Floats.Last.MaximumLength = context.Initial.Add - context.Initial.Value.Minimum;
			if (context.Floats.Last.Destination == null)
			{
				context.Floats.Last.Destination = this;
			}
			LayoutHelper.AddStartChildren(context, this);

			// Final takes the after space, border and padding, so the table's bottom edge is
			// reserved.
			context.Final = new SpaceSpecifier(context.Final);
			context.Final.Add += blockOffset + context.Final.Combine(br.BlockAfter,
			cn.After, borderSpecs.AfterEdge.Space, true);

			outerSpan = eo;
			// When the table's writing mode differs from the parent's, the parent-mode leading box
			// is saved and replaced by a copy in the table's mode. FinishArea uses the saved
			// start.
			if ((object)writingMode != (object)parent.BlockProgression)
			{
				savedLeading = context.Leading;
				context.Leading = context.Leading.Clone(writingMode);
			}
			// A NaN cross end leaves the box open in the block direction while rows are added.
			unbounded = context.Leading.Clone();
			unbounded.CrossEnd = double.NaN;
			areaLayout.Arrange(unbounded, this);
			return null;
		}

		IArea IArea.Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		public virtual IAreaBehavior Behavior
		{
			get
			{
				return BreakKind.Normal;
			}
		}

		public virtual AreaKind Display
		{
			get
			{
				return AreaClasses.Table;
			}
		}

		/**
		 * @return the directionality of this table.
		 */
		public Orientation BlockProgression
		{
			get
			{
				return writingMode;
			}
		}

		bool IArea.IsFloating
		{
			get
			{
				return false;
			}
		}

		bool IArea.IsRelative
		{
			get
			{
				return false;
			}
		}

		bool IArea.IsPositioned
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// CanBreak and CanStretch only report isContinuation and isComplete.
		/// </summary>
		bool IArea.CanBreak
		{
			get
			{
				return isContinuation;
			}
		}

		bool IArea.CanStretch
		{
			get
			{
				return isComplete;
			}
		}

		BoxEdges IArea.Edges
		{
			get
			{
				return borderSpecs;
			}
		}

		FlowBox IArea.ContentArea
		{
			get
			{
				return areaLayout.FinalArea;
			}
		}

		public FlowBox FlowRange
		{
			get { return areaLayout.OuterArea; }
			set
			{
				// Setting the flow range arranges the placement against the new box; reading it
				// returns the placement's outer area.
				areaLayout.Arrange(value, this);
			}
		}

		FlowBox IArea.ClipRange
		{
			get
			{
				return outerSpan;
			}
		}

		BlockProperties IArea.Properties
		{
			get
			{
				return TableBox;
			}
		}

		ContentCursor IArea.CreateCursor(LayoutState context, ContentCursor parentCursor)
		{
			// Builds the iterator that drives Format. It starts at the first formatted group's
			// column span and the first row's index, with one slot per grid column.
			if (isContinuation)
				return null;

			SequenceIterator iterator = new SequenceIterator(element);
			iterator.Sequence = grid;
			iterator.Slots = new ArrayList();
			var group = _rows.Groups[0] as RowGroup;
			iterator.Phase = group.ColumnSpan;
			var row = group.Rows[0] as Row;
			iterator.SequenceStep = row.ColumnIndex;
			(row.Children as ArrayList).Sort(new CellOrderComparer());
			var offset = 0;
			// Each grid column gets one slot: null where the grid position is empty, or the cell's
			// cursor followed by ColumnSpanValue - 1 nulls where a cell starts. Example: grid [A,
			// empty, B over two columns] with children A and B gives A, then null (offset becomes
			// 1), then B and a null. At j = 3 the test 3 < 2 + 1 fails, so nothing more is added
			// and there are 4 slots.
			for(int j = 0; j < grid.ColumnCountValue; j++)
			{
				if (grid.GridRows[row.ColumnIndex][j] == null)
				{
					iterator.Slots.Add(null);
					offset++;
				}
				else if (j < row.Children.Count + offset)
				{
					var cell = row.Items[j - offset] as InlineArea;

					if (cell != null)
					{
						var cursor = cell.CreateCursor(context, iterator);
						iterator.Slots.Add(cursor);
						for(int k = 1; k < cell.Owner.ColumnSpanValue; k++)
						{
							iterator.Slots.Add(null);
						}
					}
					else
					{
						iterator.Slots.Add(null);
					}
				}
			}
			return iterator;
		}

		/// <summary>
		/// Inline gap on each side of a cell, halfSpacing in the base class. Both formatting paths
		/// subtract these gaps from the column range to get the cell's box.
		/// </summary>
		protected virtual double CellStartOffset(TableGrid.GridCell cell)
		{
			return halfSpacing;
		}

		protected virtual double CellEndOffset(TableGrid.GridCell cell)
		{
			return halfSpacing;
		}

		/// <summary>
		/// Block-direction space placed before a cell's content, used as the cell's Current
		/// specifier. It is fullSpacing in the base class.
		/// </summary>
		protected virtual double ColumnOffset(int row)
		{
			return fullSpacing;
		}

		/// <summary>
		/// Block-direction space added after each completed row, both to the row's outer cross end
		/// and to the running offset. It is twice fullSpacing in the base class.
		/// </summary>
		protected virtual double ColumnExtent(int row)
		{
			return fullSpacing * 2d;
		}

		public double HalfSpacing
		{
			get
			{
				return fullSpacing;
			}
		}

		public double FullSpacing
		{
			get
			{
				return halfSpacing;
			}
		}

		/// <summary>
		/// Formats either the header rows (group 0, rows 0 to HeaderRowIndex) or the footer rows
		/// (last group, FooterRowIndex to the last row) into a new RowGroup, stored in headerGroup
		/// or footerGroup. It borrows the body iterator and swaps in the header or footer slots and
		/// position. It restores all of that before returning, so body formatting resumes where it
		/// stopped. It does nothing when the grid has no such rows.
		/// </summary>
		private void FormatHeaderOrFooter(LayoutState context, SequenceIterator iterator, bool isHeader,
			bool repeatMarkers, ItemList defaultMarkers, ItemList pageMarkers,
			ItemList columnMarkers)
		{
			if ((isHeader && grid.HeaderRowIndex > -1) ||
				(!isHeader && grid.FooterRowIndex > -1))
			{
				int i = isHeader ? 0 : grid.FooterRowIndex;
				int j = isHeader ? 0 : grid.RowGroupList.Count - 1;

				// The group area is cloned from the grid group's owner under this table and spans
				// contentStart and contentWidth.
				var groupArea = (grid.RowGroupList[j] as TableGrid.GridRowGroup).Owner.CloneWithParent(this);
				groupArea.ColumnSpan = j;
				groupArea.Init(contentStart, contentWidth);
				Row rowArea = grid.GridRows[i].Owner.CreateForParent(groupArea);
				rowArea.ColumnIndex = i;
				double offset = 0d;
				// The iterator's position is saved here and restored at the end. ReplaceSlots
				// hands back the current slot list for that restore.
				var oldSlotCursor = iterator.SlotCursor;
				var oldSequenceStep = iterator.SequenceStep;
				var oldPhase = iterator.Phase;
				ArrayList al = iterator.ReplaceSlots(isHeader);

				iterator.SequenceStep = i;
				iterator.Phase = j;
				iterator.SlotCursor = -1;
				// Marker lists and template cloning apply only to this pass and are cleared again
				// at the end.
				iterator.ClonesTemplates = repeatMarkers;
				iterator.DefaultTableMarkers = defaultMarkers;
				iterator.PageTableMarkers = pageMarkers;
				iterator.ColumnTableMarkers = columnMarkers;

				// front stays false until the first row is added, so only cells of that row
				// inherit the context's conditional space flag.
				var front = false;
				var lastRow = isHeader ? grid.HeaderRowIndex : (grid.RowCount - 1);

				while (iterator.HasMoreContent(isHeader))
				{
					var cursor = iterator.Next(context);
					var cell = iterator.CurrentEntry;
					i = iterator.SequenceStep;
					if (cell != null)
					{
						// A non-origin entry belongs to a cell started in an earlier row. Its area
						// (parentCell) is added to this row only when the entry is flagged as
						// having content.
						if (!cell.IsOrigin)
						{
							//spancell or old cell
							InlineArea tn = cell.parentCell;
							if (cell.HasContentFlag)
							{
								rowArea.AddCell(tn, cell.IsTrailing);
							}
						}
						else
						{
							// An origin entry gets a new cell area under the current row. Entries
							// in the later rows covered by its row span point at this area through
							// parentCell, stopping at the grid's row count.
							InlineArea cellArea = cell.Owner.CloneWithParent(rowArea);
							cell.ColumnIndex = iterator.SlotCursor - 1;
							cellArea.Owner = cell;
							for (int k = 1; k < cell.RowSpanValue &&
									(i + k) < grid.RowCount; k++)
							{
								grid.GridRows[i + k][iterator.SlotCursor - 1].parentCell = cellArea;
							}

							// The cell's inline range runs from the boundary before its first
							// column to the boundary after its last. SlotCursor is already one
							// past the current column.
							double columnStart = grid.columnPositions[iterator.SlotCursor - 1];
							double columnEnd = grid.columnPositions[iterator.SlotCursor +
							cell.ColumnSpanValue - 1];

							LayoutState cellContext = context.Clone();
							double startOffset = CellStartOffset(cell);
							double offsets = startOffset + CellEndOffset(cell);
							// Example: with Leading.Start 0, columnStart 100, columnEnd 250 and a
							// gap of 2 on each side, Start becomes -102 and End becomes 250 + 102
							// - 100 - 4 = 248.
							cellContext.Leading.Start -= columnStart + startOffset;
							cellContext.Leading.End = columnEnd - cellContext.Leading.Start - columnStart - offsets;
							// offset is the block extent of the rows already placed, so the cell's
							// box starts below them.
							cellContext.Leading.CrossStart -= offset;

							// Each specifier is copied, its pending length is consumed into Add,
							// and it is moved by offset, so the cell's limits are measured from
							// its own row.
							cellContext.Initial = new SpaceSpecifier(context.Initial);
							cellContext.Initial.Add -= cellContext.Initial.ConsumeLength(-1d) - offset;

							cellContext.Working = new SpaceSpecifier(context.Working);
							cellContext.Working.Add -= cellContext.Working.ConsumeLength(-1d) - offset;

							cellContext.Final = new SpaceSpecifier(context.Final);
							cellContext.Final.Add += cellContext.Final.ConsumeLength(-1d) + offset;

							cellContext.Current = new SpaceSpecifier(ColumnOffset(currentColumn), !front ?
							context.Current.IsConditional : false, FuzzyNumber.None);
							// Each cell gets its own float chain, seeded with the context's run
							// constraints, so its break items stay apart from the table's chain.
							cellContext.Floats = new BreakChain.ConstrainedChain(double.NaN, this);
							cellContext.Floats.Add(context.Run, null, cellArea);

							cellArea.CreateInnerArea(cell.BoxSpan.Clone());

							BreakFlag rowBreak = cellArea.Format(cellContext, cursor);
							// Only a cell whose format result is enabled is added to the row.
							if (rowBreak.Enabled)
							{
								rowArea.Add(cellArea);
							}
						}
						// IsExhausted marks the end of a grid row. The row is completed, padded by
						// ColumnExtent and added to the group, and the next row area is created
						// unless lastRow has been passed.
						if (iterator.IsExhausted)
						{
							offset += rowArea.Complete(contentStart, contentWidth);
							rowArea.Placement.OuterArea.CrossEnd += ColumnExtent(currentColumn);
							groupArea.Add(rowArea);
							front = true;
							offset += ColumnExtent(currentColumn);
							if (iterator.SequenceStep + 1 <= lastRow)
							{
								rowArea = grid.GridRows[iterator.SequenceStep + 1].Owner.CreateForParent(groupArea);
								rowArea.ColumnIndex = iterator.SequenceStep + 1;
								rowArea.Offset = offset - groupArea.Offset;
							}
						}
					}
				}
				groupArea.Complete();
				if (isHeader)
				{
					headerGroup = groupArea;
				}
				else
				{
					footerGroup = groupArea;
				}

				iterator.SlotCursor = oldSlotCursor;
				iterator.SequenceStep = oldSequenceStep;
				iterator.Phase = oldPhase;
				iterator.Slots = al;
				iterator.ClonesTemplates = false;
				iterator.DefaultTableMarkers = null;
				iterator.PageTableMarkers = null;
				iterator.ColumnTableMarkers = null;
			}
		}

		/// <summary>
		/// Lays out one pass of the table body from the iterator's position. It prepares the box,
		/// computes spacing and column boundaries, and formats the header and footer. It then loops
		/// over grid entries, building groups, rows and cells, and adds break items to
		/// context.Floats after each completed row. It stops with Overflow when the chain reports a
		/// stop while a keep is still active. It returns null only when the cursor is not a
		/// SequenceIterator; otherwise it finishes the box and returns an enabled BreakFlag.
		/// </summary>
		public virtual BreakFlag Format(LayoutState context,
			ContentCursor areaIterator)
		{
			var sequence = areaIterator as SequenceIterator;
			if (sequence == null)
			{
				return null;
			}

			// OnSplit is a hook; the base grid does nothing.
			isContinuation = !sequence.HasNext();
			if (!isContinuation)
			{
				grid.OnSplit(sequence.SequenceStep);
			}

			BreakFlag breaks;
			if ((breaks = FormatBlock(context)) != null)
			{
				return breaks;
			}

			// Floats added from here on belong to the table and are copied into tableMarkers at
			// the end.
			markerStart = context.Floats.Items.Count;
			// Spacing must be set before the column widths are computed, because DistributeWidths
			// reads FullSpacing.
			ComputeHalfSpacing();
			grid.ComputeColumnWidths(context, LayoutPhase.Formatting);
			// An explicit block-progression-dimension sets the run's column value to 2 before the
			// table's keep-together is applied.
			if (!CellStyle.BlockProgressionDimension.IsUndefined)
			{
				context.Run.Column = 2f;
			}
			TableBox.ApplyKeepTogether(ref context.Run);

			contentStart = areaLayout.BorderArea.Start;
			contentWidth = grid.columnPositions[grid.ColumnCountValue] -
			areaLayout.BorderArea.Start;

			// The header and footer are formatted in a copy of the context with zero space
			// specifiers and an unlimited chain, so they are measured without page limits.
			LayoutState headerFooterContext = context.Clone();
			headerFooterContext.Initial = headerFooterContext.Working = headerFooterContext.Final =
			new SpaceSpecifier(0d, false, FuzzyNumber.None);
			headerFooterContext.Current = new SpaceSpecifier(0d, false, FuzzyNumber.None);
			headerFooterContext.Floats = new BreakChain.MultiWidthChain(double.NaN);

			omitHeaderAtBreak = element[XslFoSchema.TableOmitHeaderAtBreakAttribute].Type == 1;
			omitFooterAtBreak = element[XslFoSchema.TableOmitFooterAtBreakAttribute].Type == 1;
			headerFooterContext.Run.Column = 2f;
			CellStyle.ApplyKeepTogether(ref headerFooterContext.Run);

			ItemList stackStart = null;
			ItemList stackEnd = null;
			ItemList stackBefore = null;

			// A header is formatted when the grid has one and the table is either a continuation
			// or does not omit the header at breaks.
			if (grid.HeaderRowIndex > -1)
			{
				if (isContinuation || !omitHeaderAtBreak)
				{
					FormatHeaderOrFooter(headerFooterContext, sequence, true, false, stackStart,
					stackEnd, stackBefore);
				}
			}

			// Build sets FooterRowIndex to the row count before it adds footer rows, so this test
			// holds exactly when footer rows exist.
			if (grid.FooterRowIndex < grid.RowCount)
			{
				// When the last group retrieves table markers, marker stacks are built from the
				// carried and pending items of the header/footer context. stackStart is still null
				// at this point.
				var n = (grid.RowGroupList[grid.RowGroupList.Count - 1]
					     as TableGrid.GridRowGroup).Element.Get(XslFoSchema.HasRetrieveTableMarkersAttribute);
				var flag = n != null ? (bool)n : false;

				if (flag && stackStart == null)
				{
					stackStart = new ItemList();
					stackEnd = new ItemList();
					stackEnd.AddRange(headerFooterContext.State.CarriedItems, false);
					stackEnd.AddRange(headerFooterContext.State.PendingItems, false);
					stackBefore = new ItemList();
					stackBefore.AddRange(headerFooterContext.State.PendingItems, false);
				}
				FormatHeaderOrFooter(headerFooterContext, sequence, false, flag, stackStart, stackEnd,
					stackBefore);
			}
			if (headerGroup != null) {
				headerExtent = headerGroup.Placement.FinalArea.CrossExtent;
			}
			if(footerGroup != null)
			{
				footerExtent = footerGroup.Placement.FinalArea.CrossExtent;
			}

			// The header extent is taken out of the space still available and added to the pending
			// space. Working is reduced only when the header repeats at breaks, and Final reserves
			// the footer unless the footer is omitted.
			if(isContinuation || !omitHeaderAtBreak)
			{
				context.Initial.Add -= headerExtent + context.Initial.ConsumeLength(-1d);
				context.Current.Add += headerExtent + context.Current.ConsumeLength(-1d);
			}

			if(!omitHeaderAtBreak)
			{
				context.Working.Add -= headerExtent + context.Working.ConsumeLength(-1d);
			}

			if(!omitFooterAtBreak)
			{
				context.Final.Add += footerExtent + context.Final.ConsumeLength(-1d);
			}

			// offset is the running block extent inside the table; it starts below a header that
			// is shown.
			double offset = 0d;

			if(isContinuation || !omitHeaderAtBreak)
			{
				offset += headerExtent;
				contentExtent = headerExtent;
			}

			TableGrid.GridRowGroup gridGroup = null;
			RowGroup groupArea = null;
			Row rowArea = null;
			var span = sequence.Phase;

			// A Phase of -1 means no group has been reached yet: start at group 1 after a header,
			// or group 0 otherwise.
			if(span == -1)
			{
				span = grid.HeaderRowIndex > -1 ? 1 : 0;
			}
			currentColumn = sequence.SequenceStep;
			// A SlotCursor equal to the column count means the previous row was finished, so the
			// next row is taken. A step of -1 means start at the first row after the header.
			if(sequence.SlotCursor == grid.ColumnCountValue)
			{
				currentColumn++;
			}
			if(currentColumn == -1)
			{
				currentColumn = grid.HeaderRowIndex + 1;
			}
			LayoutState rowContext = null;
			ISplittable previousRow = null, previousGroup = null;

			// One balancer column per grid column collects the break items of that column's cells
			// for the current row.
			LayoutHelper.ColumnBalancer.Column[] balancerColumns = new LayoutHelper.ColumnBalancer.Column[grid.ColumnCountValue];
			for(int i = 0; i < grid.ColumnCountValue; i++)
			{
				balancerColumns[i] = new LayoutHelper.ColumnBalancer.Column();
			}

			bool rowAdded = false;
			lastColumn = currentColumn;
			int rowInGroup = 0;

			if(grid.RowGroupList.Count > 0)
			{
				gridGroup = grid.RowGroupList[span] as TableGrid.GridRowGroup;
				rowInGroup = gridGroup.Rows.IndexOf(grid.GridRows[currentColumn]);

				// A row not found in the group at span belongs to the next group.
				if(rowInGroup == -1)
				{
					span++;
					gridGroup = grid.RowGroupList[span] as TableGrid.GridRowGroup;
					rowInGroup = gridGroup.Rows.IndexOf(grid.GridRows[currentColumn]);
				}
				groupArea = gridGroup.Owner.CloneWithParent(this);
				groupArea.ColumnSpan = span;
				groupArea.Init(contentStart, contentWidth);
				// A group may break before its first row only when the iterator has no child
				// entries pending.
				if(rowInGroup == 0 && !sequence.HasChildEntries())
				{
					groupArea.CanBreak = true;
				}
				LayoutHelper.AddStartChildrenOnly(context, groupArea);

				groupArea.Offset = offset;

				if(grid.RowCount > currentColumn)
				{
					// Creates the first row area. It may not break while the iterator still has
					// remaining entries. The table's first row, or a row that follows a row end,
					// also takes keep-with-previous and its start children.
					rowArea = grid.GridRows[currentColumn].Owner.CreateForParent(groupArea);
					rowArea.ColumnIndex = currentColumn;
					if(sequence.HasRemainingEntries)
					{
						rowArea.CanBreak = false;
					}
					rowContext = context.Clone();
					rowArea.Properties.ApplyKeepTogether(ref rowContext.Run);
					if(currentColumn == 0 || grid.GridRows[currentColumn - 1].IsRowEndMarked)
					{
						rowArea.Properties.ApplyKeepWithPrevious(ref rowContext.Run);
						LayoutHelper.AddStartChildren(rowContext, rowArea);
					}
				}
			}

			// The loop runs while sequence.IsFinished() returns true and handles one grid entry
			// per pass. lastRowGroup tracks the current row area.
			while(sequence.IsFinished())
			{
				var eo = sequence.Next(context);
				currentColumn = sequence.SequenceStep;
				lastRowGroup = rowArea;
				var cell = sequence.CurrentEntry;
				if(cell != null)
				{
					if(!cell.IsOrigin)
					{
						// An entry of a cell started in an earlier row adds that cell's area only
						// when the entry is flagged with content, as in FormatHeaderOrFooter.
						var tn = cell.parentCell;
						if(cell.HasContentFlag)
						{
							rowArea.AddCell(tn, cell.IsTrailing);
						}
					}
					else
					{
						//Spanning cell case
						var tn = cell.Owner.CloneWithParent(rowArea);
						// ColumnIndex is the zero-based column, one less than SlotCursor after
						// Next.
						cell.ColumnIndex = sequence.SlotCursor - 1;
						tn.Owner = cell;
						for(int k = 1; k < cell.RowSpanValue &&
									(currentColumn + k) < grid.RowCount; k++)
						{
							grid.GridRows[currentColumn + k][sequence.SlotCursor - 1].parentCell = tn;
						}

						double columnStart = grid.columnPositions[sequence.SlotCursor - 1];
						double columnEnd = grid.columnPositions[sequence.SlotCursor + cell.ColumnSpanValue - 1];
						// The cell context is derived from rowContext so the row's keeps apply.
						// Leading is cloned so the row context's box is left unchanged.
						var cellContext = rowContext.Clone();
						cellContext.Leading = cellContext.Leading.Clone();
						double clampOfStart = CellStartOffset(cell);
						double clampOfEnd = clampOfStart + CellEndOffset(cell);
						cellContext.Leading.Start -= columnStart + clampOfStart;
						cellContext.Leading.End = columnEnd - cellContext.Leading.Start - columnStart - clampOfEnd;
						cellContext.Leading.CrossStart -= offset;

						cellContext.Initial = new SpaceSpecifier(context.Initial);
						cellContext.Initial.Add -= cellContext.Initial.ConsumeLength(-1d) - offset;
						cellContext.Working = new SpaceSpecifier(context.Working);
						cellContext.Working.Add -= cellContext.Working.ConsumeLength(-1d) - offset;
						cellContext.Final = new SpaceSpecifier(context.Final);
						cellContext.Final.Add += cellContext.Final.ConsumeLength(-1d) + offset;
						// Only cells formatted before the first row is added inherit the context's
						// conditional flag; later rows use unconditional space.
						cellContext.Current = new SpaceSpecifier(ColumnOffset(currentColumn),
							!rowAdded ?
							context.Current.IsConditional : false, FuzzyNumber.None);
						cellContext.Floats = new BreakChain.ConstrainedChain(double.NaN, this);
						cellContext.Floats.Add(context.Run, null, tn);

						tn.CreateInnerArea(cell.BoxSpan.Clone());
						// lastCell always holds the most recently formatted cell area.
						lastCell = tn;
						breaks = tn.Format(cellContext, eo);
						// An enabled cell is added to the row and keeps its float chain. The
						// chain's items are copied into the balancer column for the cell's slot.
						if(breaks.Enabled)
						{
							rowArea.Add(tn);

							tn.LayoutContext = cellContext.Floats;
							BreakChain.MultiWidthChain widthChain = cellContext.Floats as BreakChain.MultiWidthChain;
							LayoutItem[] acontext = new LayoutItem[widthChain.Count];
							for(int itemIndex = 0; itemIndex < widthChain.Count; itemIndex++)
							{
								acontext[itemIndex] = widthChain[itemIndex];
							}

							balancerColumns[sequence.SlotCursor - 1].Add(0d, acontext);
						}
					}
				}

				bool flag = false;
				bool pageFull = false;
				// At a row end the row is completed and padded by ColumnExtent, offset grows, and
				// rowInGroup advances. When rowInGroup passes the group's rows, the group is
				// completed and registered, and if groups remain a new group area opens at offset
				// and is allowed to break.
				if(sequence.IsExhausted)
				{
					offset += rowArea.Complete(contentStart,
					contentWidth);
					rowArea.Placement.OuterArea.CrossEnd +=
					ColumnExtent(currentColumn);
					groupArea.Add(rowArea);
					rowAdded = true;
					offset += ColumnExtent(currentColumn);
					rowInGroup++;
					if(rowInGroup >= gridGroup.Rows.Count)
					{
						flag = true;
						rowInGroup = 0;
						groupArea.Complete();
						AddRowGroup(groupArea);
						span++;
						if(span < grid.RowGroupList.Count)
						{
							previousGroup = groupArea;
							LayoutHelper.AddEndChildrenOnly(context, previousGroup);
							gridGroup = grid.RowGroupList[span] as TableGrid.GridRowGroup;
							groupArea = gridGroup.Owner.CloneWithParent(this);
							groupArea.Init(contentStart, contentWidth);
							groupArea.ColumnSpan = span;
							groupArea.Offset = offset;
							groupArea.CanBreak = true;
							LayoutHelper.AddStartChildrenOnly(context, groupArea);
						}
					}
					// The next row area is created whenever another grid row follows, even when
					// that row is in a new group.
					if(sequence.SequenceStep + 1 < grid.RowCount)
					{
						previousRow = rowArea;
						rowArea = grid.GridRows[sequence.SequenceStep + 1].Owner.CreateForParent(groupArea);
						rowArea.ColumnIndex = sequence.SequenceStep + 1;
						rowArea.Offset = offset - groupArea.Offset;
						rowContext = context.Clone();
						rowArea.Properties.ApplyKeepTogether(ref rowContext.Run);
					}

					// When a sequence step is complete, the columns' items are balanced into
					// context.Floats. When fewer columns hold content, only the first pos balancer
					// columns are passed. Example: 4 columns with content in 3 passes balancer
					// columns 0 to 2.
					if(sequence.IsSequenceComplete)
					{
						LayoutItem lastItem = context.Floats.Last;
						int columnIterator = context.Floats.Count;
						int pos = 0;
						for (int j = 0; j < grid.ColumnCountValue; j++)
						{
							if (grid[sequence.SequenceStep, j] != null &&
									grid[sequence.SequenceStep, j].HasContentFlag)
							{
								pos++;
							}
						}

						if (pos < grid.ColumnCountValue)
						{
							var filledColumns = new LayoutHelper.ColumnBalancer.Column[pos];

							for (int j = 0; j < pos; j++)
							{
								filledColumns[j] = balancerColumns[j];
							}

							LayoutHelper.ColumnBalancer.BalanceColumns(filledColumns, context.Floats, false,
							 this, true);
						}
						else
						{
							LayoutHelper.ColumnBalancer.BalanceColumns(balancerColumns, context.Floats, false,
							 this, true);
						}

						// The break at this point takes previousRow as its source while it is in
						// the same group and no group has just closed, and previousGroup
						// otherwise. If balancing added no item, a new one is appended; otherwise
						// the last item is reused and its constraint restored into the run.
						if (previousRow == null || ((object)previousRow.Parent == (object)rowArea.Parent && !flag))
						{
							if((object)context.Floats.Last == (object)lastItem)
								context.Floats.Add(context.Run, previousRow, null);
							else
							{
								context.Floats.Last.Source = previousRow;
								context.Floats.Last.Constraint.Restore(
								ref context.Run);
							}
							// ResolvedLength and MaximumLength place this break at offset,
							// measured against Final and Working.
							context.Floats.Last.ResolvedLength = context.Final.Add +
							offset + context.Final.Value.Minimum;

							context.Floats.Last.Destination = rowArea;
							context.Floats.Last.MaximumLength = context.Working.Add +
							offset - context.Working.Value.Minimum;
						}
						else
						{
							if((object)context.Floats.Last == (object)lastItem)
								context.Floats.Add(context.Run, previousGroup, null);
							else
							{
								context.Floats.Last.Source = previousGroup;
								context.Floats.Last.Constraint.Restore(
								ref context.Run);

							}
							context.Floats.Last.ResolvedLength = context.Final.Add +
							offset + context.Final.Value.Minimum;

							context.Floats.Last.Destination = groupArea;
							context.Floats.Last.MaximumLength = context.Working.Add +
							offset - context.Working.Value.Minimum;
						}

						// Fresh balancer columns are created for the next row.
						balancerColumns = new LayoutHelper.ColumnBalancer.Column[grid.ColumnCountValue];

						for (int j = 0; j < grid.ColumnCountValue; j++)
						{
							balancerColumns[j] = new LayoutHelper.ColumnBalancer.Column();
						}
						// Keep-with-next comes from the previous row, except at the grid's last
						// row, where the new row area supplies it.
						if(previousRow != null && currentColumn != grid.RowCount - 1)
						{
							previousRow.Properties.ApplyKeepWithNext(ref rowContext.Run);
							previousRow.Properties.ApplyKeepWithNext(ref context.Floats.Last.Constraint);
							LayoutHelper.AddEndChildren(rowContext, previousRow);
						}
						else
						{
							rowArea.Properties.ApplyKeepWithNext(ref rowContext.Run);
							LayoutHelper.AddEndChildren(rowContext, rowArea);
						}
						if(sequence.IsSequenceComplete)
						{
							rowArea.Properties.ApplyKeepWithPrevious(ref rowContext.Run);
							LayoutHelper.AddStartChildren(rowContext, rowArea);
						}

						// Walks the float items added during this row, all but the last, tracking
						// each item's destination row: the row itself, a group's first row, or a
						// SplitCollector's splitIndex. An item is marked resolved when its row
						// matches the previous item's and that grid row has dynamic content.
						if(columnIterator + 1 < context.Floats.Count)
						{
							var currentRowIndex = -1;

							for(; columnIterator < context.Floats.Count - 1;
							columnIterator++)
							{
								LayoutItem floatItem = context.Floats[columnIterator];
								var rowChanged = false;

								if(floatItem.Destination is IArea)
								{
									if(currentRowIndex != -1)
									{
										rowChanged = true;
									}
									var tableRow = floatItem.Destination as Row;
									if(tableRow == null)
									{
										var tableGroup = floatItem.Destination as RowGroup;
										if(tableGroup != null && tableGroup.Children.Count > 0)
										{
											tableRow = (tableGroup.Children as IList)[0] as Row;
										}
									}

									if(tableRow != null)
									{
										currentRowIndex = tableRow.ColumnIndex;
									}
								}
								else
								{
									var collector = floatItem.Destination as LayoutHelper.ColumnBalancer.SplitCollector;
									if(collector != null)
									{
										rowChanged = currentRowIndex != -1 && collector.splitIndex != currentRowIndex;
										currentRowIndex = collector.splitIndex;
									}
									else
									{
										currentRowIndex = -1;
									}
								}

								if(!rowChanged && currentRowIndex != -1 && grid.GridRows[currentRowIndex].HasDynamicContent)
								{
									floatItem.IsResolved = true;
								}
							}
						}
						// The last item still keeps (the constraint ColumnSetFormatter switches off:
						// column and page keeps and the no-break flag).
						if(context.Floats.Stop && !(float.IsNegativeInfinity(context.Floats.Last.Constraint.Column) && float.IsNegativeInfinity(context.Floats.Last.Constraint.Page) && !context.Floats.Last.Constraint.Unbounded))
						{
							// A stop while the last item still keeps makes this pass an overflow.
							// The current group is registered here if the group-end branch has not
							// already done so.
							breaks.Type = FormatResultType.Overflow;
							if(!flag)
							{
								AddRowGroup(groupArea);
								groupArea.ColumnSpan = span;
							}
							pageFull = true;
						}
					}
				}
				// The loop also ends on a clearing break.
				if(pageFull || (breaks != null && breaks.IsClearing))
				{
					break;
				}
			}

			// The last float item is handed back to the table as its source, with no destination.
			context.Floats.Last.Source = this;
			context.Floats.Last.Destination = null;

			if(previousGroup != null)
			{
				LayoutHelper.AddEndChildrenOnly(context, previousGroup);
			}

			// The footer extent joins the pending space unless the footer is omitted and the
			// iterator is finished.
			if(!omitFooterAtBreak || !areaIterator.IsFinished())
			{
				context.Current.Add += footerExtent + context.Current.ConsumeLength(-1d);
			}

			tableMarkers = new ItemList();
			tableMarkers.AddRange(context.Floats.Items, markerStart,
			context.Floats.Items.Count - markerStart, true);

			FinishArea(context);

			// Each primary column spec gets an area from its first boundary to the boundary after
			// its span, clamped to the column count and measured from the border start. Example:
			// with boundaries [0, 50, 120, 200], a spec at column 1 spanning 5 ends at boundary 3
			// (200).
			if(grid.SpanRowList != null)
			{
				for(int j = 0; j < grid.SpanRowList.Count; j++)
				{
					var column = grid.SpanRowList[j] as TableGrid.GridColumnSpec;
					if(column != null && column.IsPrimary)
					{
						double offsetStart = grid.columnPositions[j] - areaLayout.BorderArea.Start;
						int endColumn = column.SpanCount + j < grid.ColumnCountValue ?
							column.SpanCount + j : grid.ColumnCountValue;
						double offsetEnd = grid.columnPositions[endColumn] - areaLayout.BorderArea.Start;
						FlowBox columnArea = FlowBox.Create(BlockProgression,
							areaLayout.BorderArea.CrossStart,
							areaLayout.BorderArea.CrossEnd,
							-offsetStart, offsetEnd);
						column.Owner.Placement.Arrange(columnArea, column.Owner);
					}
				}
			}

			// With no earlier result, the pass reports completion; the result is marked enabled in
			// every case.
			if(breaks == null)
			{
				breaks = BreakFlag.Create(true, FormatResultType.Completed);
			}
			breaks.Enabled = true;

			if(!areaIterator.IsFinished())
			{
				isComplete = true;
			}
			LayoutHelper.AddEndChildren(context, this);
			return breaks;
		}


		/// <summary>
		/// Sets halfSpacing from the block border separation and fullSpacing from the inline
		/// separation, each halved.
		/// </summary>
		protected virtual void ComputeHalfSpacing()
		{
			halfSpacing = TableBox.BorderSeparationBlock / 2d;
			fullSpacing = TableBox.BorderSeparationInline / 2d;
		}

		/// <summary>
		/// Registers a group and grows contentExtent by the group's padded block extent.
		/// </summary>
		private void AddRowGroup(RowGroup groupArea)
		{
			_rows.Add(groupArea);
			contentExtent += groupArea.Placement.PaddedArea.CrossExtent;
		}

		/// <summary>
		/// Closes the table box. It folds the after space into the pending specifier when there is
		/// no after border or padding, and sets the after edge from contentExtent. It also widens
		/// the outer area to the last column boundary and, if the writing mode differs from the
		/// parent's, moves the cross range to zero and restores the saved inline start.
		/// </summary>
		protected void FinishArea(LayoutState context)
		{
			// With no after border or padding, the after space can still merge with following
			// space, so it goes into Current's value and becomes the resolved after edge.
			// Otherwise only its minimum is added to Add.
			if (BorderSpecification.IsEmpty(areaLayout.Lengths.After) &&
				Spacing.IsZeroWidth(areaLayout.Spacing.BlockAfter))
			{
				context.Current.Value = FuzzyNumber.Combine(context.Current.Value, borderSpecs.AfterEdge.Space, false);
				borderSpecs.AfterEdge = Dimension.Create(context.Current.Value);
				context.Current.Value = FuzzyNumber.None;
			}
			else
			{
				context.Current.Add += context.Current.Value.Minimum;
			}

			areaLayout.BeforeEdge = 0d;
			if(footerGroup != null)
			{
				contentExtent += footerExtent;
			}
			// An explicit block-progression-dimension sets a floor. Example: content of 300 with
			// an optimum of 400 gives 400; NaN leaves 300.
			var cn = TableBox.BlockProgressionDimension.Optimum;
			if(!double.IsNaN(cn) && cn > contentExtent)
			{
				contentExtent = cn;
			}
			areaLayout.AfterEdge = contentExtent;

			areaLayout.OuterArea.End = grid.columnPositions[grid.ColumnCountValue] - areaLayout.OuterArea.Start;

			areaLayout.Arrange(areaLayout.OuterArea, this);

			if((object)writingMode != (object)parent.BlockProgression)
			{
				areaLayout.ResolvedOuterArea.CrossEnd += areaLayout.ResolvedOuterArea.CrossStart;
				areaLayout.ResolvedOuterArea.CrossStart = 0d;
				areaLayout.ResolvedOuterArea.End -= savedLeading.Start - areaLayout.ResolvedOuterArea.Start;
				areaLayout.ResolvedOuterArea.Start = savedLeading.Start;
				areaLayout.Arrange(areaLayout.OuterArea, this);
			}
		}

		/// <summary>
		/// Computes a table edge position for a break item. With flag1 it gives the before edge:
		/// value is the table top after the before space, border and padding. Otherwise it gives
		/// the after edge, where value also includes the outer extent and the after space. When
		/// flag is set, the matching keep is applied to bounds. space is copied first, so the
		/// caller's specifier is unchanged.
		/// </summary>
		void ISplittable.Layout(SpaceSpecifier space, ref FloatBounds bounds, bool flag, ref double value,
		bool flag1, LayoutState context)
		{
			space = new SpaceSpecifier(space);
			var discardable = false;

			if(flag1)
			{
				space.Add += Offset -
				areaLayout.ResolvedOuterArea.CrossStart -
				space.Combine(areaLayout.ResolvedSpacing.BlockBefore,
				areaLayout.ResolvedLengths.Before, beforeSpace, discardable);
				value = space.Add - space.Value.Minimum;
				if(flag)
				{
					if(isContinuation)
					{
						TableBox.ApplyKeepWithPrevious(ref bounds);
					}
					else
					{
						TableBox.ApplyKeepTogether(ref bounds);
					}
				}
			}
			else
			{
				space.Add += Offset -
				areaLayout.ResolvedOuterArea.CrossStart + space.Combine(areaLayout.ResolvedSpacing.BlockAfter,
				areaLayout.ResolvedLengths.After, afterSpace,
				discardable);
				value = space.Add + areaLayout.OuterArea.CrossExtent + space.Value.Minimum;
				if(flag)
				{
					if(isComplete)
					{
						TableBox.ApplyKeepWithNext(ref bounds);
					}
					else
					{
						TableBox.ApplyKeepWithPrevious(ref bounds);
					}
				}
			}
		}

		bool IArea.Complete(LayoutState context, bool final)
		{
			// The commit work runs only when the index entries fit and lastCanFit differs from
			// final. Example: the first non-final call (lastCanFit true) runs it. A final call
			// after a fitting pass (true ^ true) skips it, and a final call after a failed pass
			// (false ^ true) runs it.
			bool fits = LayoutHelper.RegisterIndexEntries(this, context, final);
			if (fits && lastCanFit ^ final)
			{
				object n;
				bool flag;
				ItemList stackStart = null;
				ItemList stackEnd = null;
				ItemList stackBefore = null;
				SequenceIterator iterator = null;
				LayoutState markerContext = null;
				if (headerGroup != null)
				{
					n = (grid.RowGroupList[0] as TableGrid.GridRowGroup).Element.Get(XslFoSchema.HasRetrieveTableMarkersAttribute);
					flag = n != null ? (bool)n : false;
					// When the first group retrieves table markers and this table has markers, the
					// header is formatted again. It uses a fresh unlimited context whose marker
					// stacks are built from the table's own markers.
					if (flag && tableMarkers.Count > 0)
					{
						markerContext = context.Clone();
						markerContext.Leading = areaLayout.OuterArea.Clone();
						markerContext.Initial = markerContext.Working = markerContext.Final =
						new SpaceSpecifier(0d, false, FuzzyNumber.None);
						markerContext.Current = new SpaceSpecifier(0d, false, FuzzyNumber.None);
						markerContext.Floats = new BreakChain.MultiWidthChain(double.NaN);
						stackStart = new ItemList();
						stackStart.AddRange(tableMarkers, false);
						stackEnd = new ItemList();
						stackEnd.AddRange(markerContext.State.CarriedItems, false);
						stackEnd.AddRange(markerContext.State.PendingItems, false);
						stackEnd.AddRange(tableMarkers, false);
						stackBefore = new ItemList();
						stackBefore.AddRange(markerContext.State.PendingItems, false);
						stackBefore.AddRange(tableMarkers, false);
						iterator = new SequenceIterator(element);
						iterator.Sequence = grid;
						FormatHeaderOrFooter(markerContext, iterator, true, flag, stackStart, stackEnd, stackBefore);
					}
					// The header cells are committed, then the header is inserted first.
					// RowCollection.Insert ignores an index that is not below its group count, so
					// a table with no formatted groups gets no header.
					foreach (Row row in headerGroup.Rows)
					{
						if (row != null)
						{
							foreach (InlineArea cell in row.Items)
							{
								if (cell != null)
								{
									cell.CommitAndCheck(context, final, true);
								}
							}
						}
					}
					_rows.Insert(0, headerGroup);
				}
				if (footerGroup != null)
				{
					// The footer is shown after the table's last part, or whenever it is not
					// omitted at breaks.
					if (isComplete || !omitFooterAtBreak)
					{
						n = (grid.RowGroupList[grid.RowGroupList.Count - 1] as TableGrid.GridRowGroup).Element.Get(XslFoSchema.HasRetrieveTableMarkersAttribute);
						flag = n != null ? (bool)n : false;
						if (flag && tableMarkers.Count > 0)
						{
							// The header's marker context and iterator are reused when the header
							// already built them.
							if (stackStart == null)
							{
								markerContext = context.Clone();
								markerContext.Leading = areaLayout.OuterArea.Clone();
								markerContext.Initial = markerContext.Working = markerContext.Final =
								new SpaceSpecifier(0d, false, FuzzyNumber.None);
								markerContext.Current = new SpaceSpecifier(0d, false, FuzzyNumber.None);
								markerContext.Floats = new BreakChain.MultiWidthChain(double.NaN);
								stackStart = new ItemList();
								stackStart.AddRange(tableMarkers, false);
								stackEnd = new ItemList();
								stackEnd.AddRange(markerContext.State.CarriedItems, false);
								stackEnd.AddRange(markerContext.State.PendingItems, false);
								stackEnd.AddRange(tableMarkers, false);
								stackBefore = new ItemList();
								stackBefore.AddRange(markerContext.State.PendingItems, false);
								stackBefore.AddRange(tableMarkers, false);
								iterator = new SequenceIterator(element);
								iterator.Sequence = grid;
							}
							FormatHeaderOrFooter(markerContext, iterator, false, flag, stackStart, stackEnd, stackBefore);
						}
						// The footer is placed right after the last group, or at 0 when there is
						// none.
						if (_rows.Groups.Count > 0)
						{
							var lastGroup = _rows.Groups[_rows.Groups.Count - 1] as RowGroup;
							footerGroup.Offset = lastGroup.Offset + lastGroup.Placement.FinalArea.CrossExtent;
						}
						else
						{
							footerGroup.Offset = 0d;
						}
						foreach (Row row in footerGroup.Rows)
						{
							if (row != null)
							{
								foreach (InlineArea cell in row.Items)
								{
									if (cell != null)
									{
										cell.CommitAndCheck(context, final, true);
									}
								}
							}
						}
						_rows.Add(footerGroup);
					}
				}
				// Every row of every group, header and footer included, is completed last.
				foreach (RowGroup group in _rows.Groups)
				{
					foreach (Row row in group.Rows)
					{
						row.Complete(context, final);
					}
				}
			}
			lastCanFit = fits;
			return fits;
		}

		private static void MeasureMinimumCell(TableGrid.GridCell cell, TableLayout table, LayoutState context)
		{
			// Clones the cell's area under the table, gives it the cell's border box and measures
			// its minimum width. This and MeasureMaximumCell back the handlers that
			// DistributeWidths passes to ResolveColumnWidths.
			InlineArea columnbg = cell.Owner.CloneWithParent(table);
			columnbg.CreateInnerArea(cell.BoxSpan);
			columnbg.Width(context, cell.Element.CreateLayoutItem(context, null), true);
		}

		private static void MeasureMaximumCell(TableGrid.GridCell cell, TableLayout table, LayoutState context)
		{
			InlineArea columnbg = cell.Owner.CloneWithParent(table);
			columnbg.CreateInnerArea(cell.BoxSpan);
			columnbg.Width(context, cell.Element.CreateLayoutItem(context, null), false);
		}

		public bool Width(LayoutState context, ContentCursor cursor, bool minimum)
		{
			// When the writing mode matches the parent's, column boundaries are computed for the
			// minimum or maximum phase and the leading span is widened to hold the columns plus
			// the grid padding; context.Leading must be an ExpandableSpan. The cursor is then
			// advanced with Skip while IsFinished is true, and the method returns false in every
			// case.
			if ((object)writingMode == (object)parent.BlockProgression)
			{
				ExpandableSpan span = context.Leading as ExpandableSpan;
				grid.ComputeColumnWidths(context, minimum ? LayoutPhase.Minimum : LayoutPhase.Maximum);
				double width = grid.columnPositions[grid.ColumnCountValue] +
					grid.Padding.Start.Length + grid.Padding.End.Length;
				if (span.MainExtent < width)
				{
					span.Expand(width - span.MainExtent);
				}
			}
			do
			{
				cursor.Skip();
			}
			while (cursor.IsFinished());
			return false;
		}

		protected void ResolveColumnWidths(LayoutState context, out double[] widths, IDictionary spanTable,
			ArrayList initialWidths, CellHandler handler)
		{
			// Computes per-column widths by running handler on each cell. The leading span is
			// narrowed by the table's border and padding, and expanded back to zero width if it
			// becomes negative. Each column starts from initialWidths[i] and grows the span as
			// needed.
			ExpandableSpan trailing = context.Trailing as ExpandableSpan;
			ExpandableSpan leading = context.Leading as ExpandableSpan;
			leading = new ExpandableSpan(leading, trailing, borderSpecs.Start, borderSpecs.End);
			leading.Start -= areaLayout.Spacing.Start.Width + areaLayout.Lengths.Start.Length;
			leading.End -= areaLayout.Spacing.End.Width + areaLayout.Lengths.End.Length;
			if (leading.MainExtent < 0d)
			{
				leading.Expand(-leading.MainExtent);
			}
			LayoutState cellContext = context.Clone();
			cellContext.Leading = leading;
			cellContext.Trailing = trailing;
			double total = 0d;
			widths = new double[initialWidths.Count];
			for (int i = 0; i < initialWidths.Count; i++)
			{
				double width = (double)initialWidths[i];
				if (leading.MainExtent < total + width)
				{
					leading.Expand(total + width - leading.MainExtent);
				}
				// For each start column j with cells ending in column i, a span runs from column
				// j's start to the running total plus this width. The handlers may expand that
				// span, and the width then becomes its End minus total plus leading.Start, so any
				// growth lands in column i alone.
				IDictionary columnCells = spanTable[i] as IDictionary;
				if (columnCells != null)
				{
					for (int j = 0; j <= i; j++)
					{
						ArrayList cells = columnCells[j] as ArrayList;
						if (cells != null)
						{
							// The span start is moved back by the widths of the columns before j.
							FlowBox end = leading.Clone();
							for (int k = 0; k < j; k++)
							{
								end.Start -= widths[k];
							}
							end.End = total + width - leading.Start;
							FlowBox start = leading.Clone();
							start.Start = end.Start;
							LayoutState spanContext = cellContext.Clone();
							spanContext.Leading = new ExpandableSpan(start, end, leading);
							spanContext.Trailing = cellContext.Trailing;
							foreach (TableGrid.GridCell cell in cells)
							{
								handler(cell, this, spanContext);
							}
							width = spanContext.Leading.End - total + leading.Start;
						}
					}
				}
				widths[i] = width;
				total += width;
			}
		}

		void ISplittable.FillLevels(LevelTable levels)
		{
			// Adds the table's final block extent at level 0. When the table has exactly one cell
			// (Count counts cells) and neither the table nor the cell has a
			// block-progression-dimension, the cell's negative levels are added too, walking from
			// the highest index down.
			levels[0] = levels[0] + new LengthSpec(areaLayout.FinalArea.CrossExtent);
			if (_rows.Count == 1)
			{
				LengthSpec dimension = TableBox.BlockProgressionDimension;
				if (dimension.IsUndefined)
				{
					InlineArea cell = null;
					foreach (InlineArea item in _rows)
					{
						cell = item;
						break;
					}
					if (cell != null && cell.Properties.BlockProgressionDimension.IsUndefined)
					{
						LevelTable cellLevels = new LevelTable();
						cell.FillLevels(cellLevels);
						for (int i = cellLevels.Count - 1; i > -1; i--)
						{
							int level = (int)cellLevels.GetKeyList()[i];
							if (level < 0)
							{
								levels[level] = levels[level] + (LengthSpec)cellLevels.GetValueList()[i];
							}
						}
					}
				}
			}
		}

		BlockBase BlockBase.Split(ICollection splits, int rowIndex, IArea splitRow, bool afterRow, int markerIndex)
		{
			// Splits the table after splitRow (afterRow) or inside it, and returns a continuation
			// holding the rest. For each split chain it finds the first split owned by a cell of
			// this table (cell, row, group, table) and takes the next AreaSplit. The first part is
			// moved into splitRow and the second into nextRow, with offsets rebased, and the
			// second part's grid entry becomes an origin.
			grid.OnSplitRows(rowIndex);
			Row nextRow = null;
			ArrayList oldCells = null;
			if (afterRow)
			{
				// After a row, the next sibling row already exists. Inside a row, the row itself
				// is split and its old cells are recorded.
				ArrayList siblings = splitRow.Parent.Children as ArrayList;
				int index = siblings.IndexOf(splitRow);
				nextRow = siblings[index + 1] as Row;
			}
			else
			{
				oldCells = new ArrayList();
				foreach (InlineArea cell in splitRow.Children)
				{
					oldCells.Add(cell);
				}
				nextRow = (splitRow as Row).Split(null, null, markerIndex) as Row;
			}

			ArrayList nextCells = nextRow.Children as ArrayList;
			Split split;
			foreach (Split item in splits)
			{
				for (split = item; split != null; split = split.Next())
				{
					AreaSplit areaSplit = split as AreaSplit;
					// An AreaSplit whose two areas are the same cell takes the second area as
					// owner.
					if (areaSplit != null && (object)areaSplit.FirstArea == (object)areaSplit.SecondArea &&
						areaSplit.FirstArea is InlineArea)
					{
						areaSplit.Owner = areaSplit.SecondArea;
					}
					if (split.Owner is InlineArea && (object)split.Owner.Parent.Parent.Parent == (object)this)
					{
						break;
					}
				}
				if (split != null)
				{
					split = split.Next();
				}
				AreaSplit cellSplit = split as AreaSplit;
				if (cellSplit != null)
				{
					if (cellSplit.FirstArea != null)
					{
						InlineArea first = cellSplit.FirstArea as InlineArea;
						if ((object)first.Parent != (object)splitRow)
						{
							(first.Parent.Children as ArrayList).Remove(first);
							// The offset changes by the difference between the old parent's offset
							// and the new parent's, so the part keeps its position.
							first.Offset -= (splitRow as ISplittable).Offset - (first.Parent as ISplittable).Offset;
							first.Parent = splitRow;
							(splitRow.Children as ArrayList).Add(first);
						}
					}
					if (cellSplit.SecondArea != null)
					{
						InlineArea second = cellSplit.SecondArea as InlineArea;
						second.Offset -= nextRow.Offset - (second.Parent as ISplittable).Offset;
						second.Parent = nextRow;
						nextCells.Add(second);
						grid.GridRows[nextRow.ColumnIndex][second.Owner.ColumnIndex].IsOrigin = true;
					}
				}
			}

			// Runs only for a split inside a row. Each old cell with no part in nextRow gets an
			// empty, non-breaking clone there, and its cursor is run to the end; missing stops the
			// loop once all gaps are filled.
			if (oldCells != null && oldCells.Count > nextCells.Count)
			{
				int missing = oldCells.Count - nextCells.Count;
				foreach (InlineArea cell in oldCells)
				{
					bool found = false;
					foreach (InlineArea next in nextCells)
					{
						if (cell.Owner.ColumnIndex == next.Owner.ColumnIndex)
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						InlineArea empty = cell.CloneWithParent(nextRow);
						empty.CanBreak = false;
						nextCells.Add(empty);
						cell.CanStretch = false;
						ContentCursor cursor = cell.CreateCursor(null, null);
						if (cursor != null)
						{
							do
							{
								cursor.Skip();
							}
							while (cursor.IsFinished());
						}
						missing--;
					}
					if (missing == 0)
					{
						break;
					}
				}
			}

			// MemberwiseClone shares references, so the box objects are cloned explicitly. The
			// continuation is not marked as a continuation, and it takes over isComplete, which
			// the original gives up.
			TableLayout continuation = MemberwiseClone() as TableLayout;
			continuation.outerSpan = outerSpan.Clone(writingMode);
			continuation.isResolved = isResolved;
			continuation.isContinuation = false;
			continuation.isComplete = isComplete;
			isComplete = false;
			continuation.blockOffset = blockOffset;
			continuation.areaLayout = areaLayout.Clone();
			continuation.borderSpecs = borderSpecs.Clone();
			continuation.beforeSpace = beforeSpace;
			continuation.afterSpace = afterSpace;
			continuation.tableMarkers = new ItemList();
			// Markers from markerIndex on move to the continuation. Example: with markerStart 5, 8
			// markers and markerIndex 9, the 4 markers from list position 4 move and the first 4
			// stay.
			continuation.markerStart = markerIndex;
			continuation.tableMarkers.AddRange(tableMarkers, markerIndex - markerStart, tableMarkers.Count - markerIndex + markerStart, false);
			tableMarkers.RemoveRange(markerIndex - markerStart, tableMarkers.Count - markerIndex + markerStart);
			// Rows after the split go to the continuation; for a split inside a row, that row's
			// group is split as well.
			continuation._rows = _rows.Split(splitRow as ISplittable, nextRow, !afterRow, markerIndex);
			if (continuation._rows.Groups.Count > 0)
			{
				RowGroup firstGroup = continuation._rows.Groups[0] as RowGroup;
				if (firstGroup != null && firstGroup.Rows.Count > 0)
				{
					Row firstRow = firstGroup.Rows[0] as Row;
					// Cells of the continuation's first row are flagged StartAligned.
					if (splitRow != null)
					{
						foreach (InlineArea cell in firstRow.Items)
						{
							cell.Owner.StartAligned = true;
						}
					}
				}
			}
			return continuation;
		}

		double ISplittable.GetLevelHeight(double available, LevelTable levels, int level)
		{
			// For a negative level on a one-cell table with no block-progression-dimensions, the
			// cell's extra height is added to the table's, first group's and first row's after
			// edges so all three grow together. Returns 0 in every case.
			if(level < 0 && _rows.Count == 1)
			{
				LengthSpec dimension = TableBox.BlockProgressionDimension;
				if (dimension.IsUndefined)
				{
					InlineArea cell = null;
					foreach (InlineArea item in _rows)
					{
						cell = item;
						break;
					}

					if (cell != null && cell.Properties.BlockProgressionDimension.IsUndefined)
					{
						double extra = cell.GetLevelHeight(available, levels, level);
						areaLayout.AfterEdge += extra;
						var group = _rows.Groups[0] as RowGroup;
						group.Placement.AfterEdge += extra;
						(group.Rows[0] as Row).Placement.AfterEdge += extra;
					}
				}
			}
			return 0d;
		}

		void IArea.Process(AreaRenderer renderer, Point2D position)
		{
			// After the element's position offset is applied, the position moves along the
			// parent's end vector by blockOffset less the parent's flow cross start.
			LayoutHelper.ApplyPositionOffset(ref position, element, this);
			if(parent != null)
			{
				position += (blockOffset -
				parent.FlowRange.CrossStart) * parent.BlockProgression.EndVector;
			}
			renderer.Render(this, position);
		}

		/// <summary>
		/// Paints back to front: the table's border area first, then the primary column spec areas
		/// arranged in Format, then the group and row backgrounds.
		/// </summary>
		void IArea.PaintBackground(BackgroundPainter painter, Point2D position)
		{
			//Borders, backgrounds
			painter.PaintBackground(position, areaLayout.BorderArea, element);

			//Column backgrounds
			if(grid.SpanRowList != null)
			{
				for(int i = 0; i < grid.SpanRowList.Count; i++)
				{
					var column = grid.SpanRowList[i] as TableGrid.GridColumnSpec;
					if(column != null && column.IsPrimary)
					{
						painter.PaintBackground(position, column.Owner.Placement.BorderArea, column.Element);
					}
				}
			}
			//Row backgrounds
			AppendBackground(painter, position);
		}

		protected virtual void AppendBackground(BackgroundPainter painter, Point2D position)
		{
			// Each group is painted at its offset from the table's before edge along the writing
			// mode's end vector, and each row at its offset from its group's before edge.
			Point2D vector = new Point2D(
				position.X, position.Y);
			foreach(RowGroup group in _rows.Groups)
			{
				Point2D groupPosition = vector + writingMode.EndVector * (group.Offset - areaLayout.BeforeEdge);
				painter.PaintBackground(groupPosition, group.Placement.BorderArea, group.Element);
				foreach(Row row in group.Rows)
				{
					Point2D rowPosition = groupPosition + writingMode.EndVector * (row.Offset - group.Placement.BeforeEdge);
					painter.PaintBackground(rowPosition, row.Placement.BorderArea, row.Element);
				}
			}
		}

		public virtual void DrawCellBorder(BorderRenderer renderer, Point2D position)
		{
			// Borders are drawn only when the placement has border lengths.
			if((object)areaLayout.Lengths != (object)BoxSpacing.None)
			{
				renderer.DrawCellBorder(position, areaLayout.BorderArea, areaLayout.PaddedArea, areaLayout.Lengths);
			}
		}

		bool ISplittable.Adjust(bool flag, FuzzyNumber space, bool flag1)
		{
			return false;
		}

		/// <summary>
		/// IsDirty maps to isResolved, which both splits copy to the continuation.
		/// </summary>
		bool ISplittable.IsDirty
		{
			get
			{
				return isResolved;
			}
			set
			{
				isResolved = value;
			}
		}

		public double Offset
		{
			get
			{
				return blockOffset;
			}
			set
			{
				blockOffset = value;
			}
		}

		ICollection IArea.Children
		{
			get
			{
				return _rows;
			}
		}

		double IArea.FontSize
		{
			get
			{
				return element.ComputeFontSize(TableBox.Configuration.Fonts.FontSize);
			}
		}

		IFont IArea.Font
		{
			get
			{
				return element.Font2;
			}
		}

		int IArea.ChildCount
		{
			get
			{
				return 0;
			}
		}

		Dalronia.Core.Offset IArea.RelativeOffset
		{
			get
			{
				return null;
			}
		}

		public Placement Placement
		{
			get
			{
				return areaLayout;
			}
		}

		FlowBox IArea.ToOuter(FlowBox box)
		{
			// Converts a box between table and parent block coordinates with shift = blockOffset -
			// parent cross start. Example: blockOffset 30 and a parent cross start of 10 give a
			// shift of 20, which ToOuter adds to CrossStart and subtracts from CrossEnd; ToInner
			// does the reverse. The box is cloned first.
			var shift = blockOffset - parent.FlowRange.CrossStart;
			box = box.Clone();
			box.CrossStart += shift;
			box.CrossEnd -= shift;
			return box;
		}

		FlowBox IArea.ToInner(FlowBox box)
		{
			double shift = blockOffset - parent.FlowRange.CrossStart;
			box = box.Clone();
			box.CrossStart -= shift;
			box.CrossEnd += shift;
			return box;
		}

		ISplittable ISplittable.Split(IArea area, IArea nextArea, int markerIndex)
		{
			// Splits between row groups; it returns null unless both areas are RowGroups. The
			// continuation is a memberwise clone with its own box, an empty row collection and the
			// markers from markerIndex on. nextArea is inserted after area if it is missing, then
			// it and every later group move to the continuation.
			RowGroup group = area as RowGroup;
			if(group != null && nextArea is RowGroup)
			{
				grid.OnSplitRows((group.Rows[group.Rows.Count - 1] as Row).ColumnIndex);
				TableLayout continuation = MemberwiseClone() as TableLayout;
				continuation.outerSpan = outerSpan.Clone(writingMode);
				continuation.isResolved = isResolved;
				continuation.isContinuation = false;
				continuation.isComplete = isComplete;
				isComplete = false;
				continuation.blockOffset = blockOffset;
				continuation.areaLayout = areaLayout.Clone();
				continuation.borderSpecs = borderSpecs.Clone();
				continuation.beforeSpace = beforeSpace;
				continuation.afterSpace = afterSpace;
				continuation._rows = new RowCollection();
				continuation.tableMarkers = new ItemList();
				continuation.markerStart = markerIndex;
				continuation.tableMarkers.AddRange(tableMarkers, markerIndex - markerStart, tableMarkers.Count - markerIndex + markerStart, false);
				tableMarkers.RemoveRange(markerIndex - markerStart, tableMarkers.Count - markerIndex + markerStart);
				if(_rows.Groups.IndexOf(nextArea) == -1)
				{
					_rows.Groups.Insert(_rows.Groups.IndexOf(area) + 1, nextArea);
				}
				// Only the first moved row's cells are flagged StartAligned, and every moved row's
				// grid row is made visible.
				bool firstRow = true;
				for(int i = _rows.Groups.IndexOf(nextArea); i < _rows.Groups.Count; i++)
				{
					IArea moved = _rows.Groups[i] as IArea;
					moved.Parent = continuation;
					continuation._rows.Groups.Add(moved);
					RowGroup movedGroup = moved as RowGroup;
					if(movedGroup != null)
					{
						foreach(Row row in movedGroup.Rows)
						{
							if(firstRow)
							{
								foreach(InlineArea cell in row.Items)
								{
									cell.Owner.StartAligned = true;
								}
								firstRow = false;
							}
							if(row.ColumnIndex < continuation.Grid.RowCount)
							{
								TableGrid.GridRow gridRow = continuation.Grid.GridRows[row.ColumnIndex];
								if(gridRow != null)
								{
									gridRow.isVisible = true;
								}
							}
						}
					}
				}
				// Cell counts are recounted on both sides, and the moved groups are removed from
				// this table, from nextArea's index to the end.
				continuation._rows.RecountCells();
				_rows.Groups.RemoveRange(_rows.Groups.IndexOf(nextArea), _rows.Groups.Count - _rows.Groups.IndexOf(nextArea));
				_rows.RecountCells();
				return continuation;
			}
			return null;
		}

		void ISplittable.ApplySpace(SpaceSpecifier space, bool before)
		{
			// Recombines the before or after space with the resolved border and padding, then
			// realigns the first or last row. The space is conditional unless the table is a
			// continuation (before) or complete (after). Both the after edge in borderSpecs and
			// the placement are rewritten.
			space = new SpaceSpecifier(space);
			bool conditional = before ? !isContinuation : !isComplete;
			SideKind side = before ? SideKind.Backward : SideKind.AfterEdge;
			BorderSpecification border = areaLayout.ResolvedLengths[side];
			Spacing padding = areaLayout.ResolvedSpacing[side];
			space.Add -= space.Combine(ref padding, ref border, before ? beforeSpace : afterSpace, conditional);
			areaLayout.ResolvedLengths[side] = border;
			areaLayout.ResolvedSpacing[side] = padding;
			if(before)
			{
				borderSpecs.BeforeEdge = Dimension.Create(beforeSpace);
			}
			else
			{
				borderSpecs.AfterEdge = Dimension.Create(afterSpace);
			}
			bool first = before;
			// The before pass looks for a minimum and starts at +infinity; the after pass looks
			// for a maximum and starts at 0, or at the row's block-progression-dimension optimum
			// when the row is unresolved.
			double edge = before ? double.PositiveInfinity : 0d;
			RowGroup group = _rows.Groups[first ? 0 : _rows.Groups.Count - 1] as RowGroup;
			Row row = group.Rows[first ? 0 : group.Rows.Count - 1] as Row;
			if(edge == 0d && !row.IsResolved && !double.IsNaN(row.Properties.BlockProgressionDimension.Optimum))
			{
				edge = row.Properties.BlockProgressionDimension.Optimum;
			}
			double cellEdge;
			foreach(InlineArea cell in row.Items)
			{
				cell.ApplySpace(space, first);
				if(first)
				{
					// A cell's top is its offset less its inner cross start, its before-space
					// minimum and fullSpacing.
					cellEdge = cell.Offset - cell.InnerArea.CrossStart - cell.Edges.BeforeEdge.Space.Minimum - fullSpacing;
					edge = Math.Min(edge, cellEdge);
				}
				else
				{
					edge = Math.Max(edge, cell.Offset + cell.InnerArea.CrossEnd + cell.Edges.AfterEdge.Space.Minimum + fullSpacing);
				}
			}
			if(first)
			{
				// The row, then its group, then the table are shifted so the highest cell top
				// becomes the new edge, while each child keeps its position.
				row.Placement.AfterEdge -= edge;
				row.Placement.Arrange(row.Placement.OuterArea, row);
				row.Offset += edge;
				foreach(InlineArea cell in row.Children)
				{
					cell.Offset -= edge;
					cell.Placement.BeforeEdge += cell.Offset - cell.Placement.FinalArea.CrossStart - fullSpacing;
				}
				edge = row.Offset - row.Placement.FinalArea.CrossStart;
				group.Placement.AfterEdge -= edge;
				group.Placement.Arrange(group.Placement.OuterArea, group);
				group.Offset += edge;
				foreach(Row groupRow in group.Children)
				{
					groupRow.Offset -= edge;
				}
				edge = group.Offset - group.Placement.FinalArea.CrossStart;
				// When the header is shown, its extent stays above the first row.
				if(isContinuation || !omitHeaderAtBreak)
				{
					edge -= headerExtent;
				}
				areaLayout.AfterEdge -= edge;
				blockOffset += edge;
				foreach(RowGroup rowGroup in _rows.Groups)
				{
					rowGroup.Offset -= edge;
				}
			}
			else
			{
				// The row, cells, group and table after edges are extended to the lowest cell
				// bottom, plus the footer when it is shown.
				row.Placement.AfterEdge = edge - row.Placement.BeforeEdge;
				row.Placement.Arrange(row.Placement.OuterArea, row);
				foreach(InlineArea cell in row.Items)
				{
					cell.Placement.AfterEdge += row.Placement.OuterArea.CrossExtent - cell.Offset - cell.Placement.FinalArea.CrossEnd;
				}
				edge = row.Offset + row.Placement.FinalArea.CrossEnd;
				group.Placement.AfterEdge = edge - group.Placement.BeforeEdge;
				group.Placement.Arrange(group.Placement.OuterArea, group);
				edge = group.Offset + group.Placement.FinalArea.CrossEnd;
				if(isComplete || !omitFooterAtBreak)
				{
					edge += footerExtent;
				}
				areaLayout.AfterEdge = edge - areaLayout.BeforeEdge;
			}
			areaLayout.Arrange(areaLayout.OuterArea, this);
		}

		/// <summary>
		/// Handlers passed to ResolveColumnWidths by DistributeWidths.
		/// </summary>
		protected static CellHandler MinimumCellWidth = new CellHandler(MeasureMinimumCell);
		protected static CellHandler MaximumCellWidth = new CellHandler(MeasureMaximumCell);

		/// <summary>
		/// Orders cell areas by ascending Owner.ColumnIndex; CreateCursor uses it to sort a row's
		/// children.
		/// </summary>
		private class CellOrderComparer : IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				InlineArea first = (InlineArea)x;
				InlineArea second = (InlineArea)y;
				return first.Owner.ColumnIndex - second.Owner.ColumnIndex;
			}

			public CellOrderComparer()
			{
			}
		}

		/**
		 *  Inner class to hold the defined columns in a row or body.
		 */
		public class TableGrid
		{
			protected TableLayout table;
			/// <summary>
			/// One entry per grid column: its GridColumnSpec (clones mark the spanned columns) or
			/// null. The list is null when there are no column elements.
			/// </summary>
			protected ArrayList spanRows;
			/// <summary>
			/// Index of the last header row, or -1.
			/// </summary>
			protected int headerIndex;
			/// <summary>
			/// Index of the first footer row; it equals the row count when there is no footer.
			/// </summary>
			protected int footerIndex;
			protected int columnCount;
			/// <summary>
			/// Column boundaries: columnCount + 1 entries, the last holding the table end.
			/// </summary>
			protected double[] columnOffsets;
			/// <summary>
			/// The table's border-collapse value. The value 3 skips border resolution in Resolve
			/// and widens columns by twice FullSpacing in DistributeWidths.
			/// </summary>
			protected byte writingMode;
			protected FlowBox bounds;
			/// <summary>
			/// Set once widths are computed; later ComputeColumnWidths calls do nothing.
			/// </summary>
			protected bool widthsResolved;
			/// <summary>
			/// Width still to distribute while computing, and the leftover afterwards.
			/// </summary>
			protected double remainingWidth;
			protected BoxSpacing gridBox;
			protected GridRowList gridRows = new GridRowList();
			protected ArrayList rowGroups = new ArrayList();
			/// <summary>
			/// Flags set by Resolve while it compares edges.
			/// </summary>
			protected bool startsAtRowStart = true;
			protected bool endsAtRowEnd = true;
			protected bool startsAtCellStart = true;
			protected bool endsAtCellEnd = true;

			public TableGrid(TableLayout table)
			{
				// The order matters: Build fills the rows and columnCount, ApplyColumnVisibility
				// needs columnCount, and Resolve needs the groups and table.Placement.
				this.table = table;
				writingMode = (byte)this.table.CellStyle.BorderCollapse;
				Build();
				ApplyColumnVisibility();
				Resolve();
			}

			/**
			 * @param row the row from which the cell is wanted
			 * @param column the column from which the cell is wanted
			 * @return the cell placed on (row, column)
			 */
			public GridCell this[int row, int column]
			{
				get
				{
					// Negative or out-of-range indexes, missing rows and short rows all return
					// null.
					if(row < 0 || column < 0 || row >= gridRows.Count)
					{
						return null;
					}
					GridRow gridRow = gridRows[row];
					if(gridRow == null)
					{
						return null;
					}
					if(column >= gridRow.Count)
					{
						return null;
					}
					return gridRow[column];
				}
			}

			public bool IsSpanning
			{
				get
				{
					return widthsResolved;
				}
				set
				{
					widthsResolved = value;
				}
			}

			protected virtual GridCell CreateCell(FoElement node, IArea parent, byte borderModel)
			{
				return new GridCell(node, parent, borderModel);
			}

			private void Build()
			{
				// Adds the header, bodies and footer as row groups in document order and records
				// the header and footer bounds. It warns about a missing body or an empty table,
				// then sets columnCount to the widest row and drops rows that have no origin cell.
				headerIndex = -1;
				footerIndex = -1;
				gridRows = new GridRowList();

				GridRowGroup group;
				if(table.Element.Count(XslFoSchema.TableHeaderElement) > 0)
				{
					AddBody(RowCount, table.Element[0, XslFoSchema.TableHeaderElement]);
					// The header's last row is marked as a row end, so no span runs from it into
					// the body.
					headerIndex = RowCount - 1;

					if(rowGroups.Count > 0)
					{
						group = rowGroups[0] as GridRowGroup;
						(group.Rows[group.Rows.Count - 1] as GridRow).IsRowEndMarked = true;
					}
				}

				int i = rowGroups.Count;
				//add all the fo: elements to the rows
				for(int j = table.Element.Count(XslFoSchema.TableBodyElement), k = 0; k < j; k++)
				{
					AddBody(RowCount, table.Element[k, XslFoSchema.TableBodyElement]);
				}

				bool noBody = i == rowGroups.Count;
				if(noBody)
				{
					string message = "There is no valid fo:table-body in fo:table.";
					table.TableBox.Diagnostics.Warnings.Add(new
					Warning(message, "FO", ErrorLocation.Create(table.element)));
					// Without a body the header index is dropped.
					headerIndex = -1;
				}

				// footerIndex is the row count before the footer's rows are added.
				footerIndex = RowCount;

				if(table.Element.Count(XslFoSchema.TableFooterElement) > 0)
				{
					AddBody(RowCount, table.Element[0, XslFoSchema.TableFooterElement]);
					GridRowGroup row = rowGroups[rowGroups.Count - 1] as GridRowGroup;
					(row.Rows[row.Rows.Count - 1] as GridRow).IsRowEndMarked = true;

					// With no body, footerIndex moves past the footer rows, so Format treats no
					// rows as footer.
					if(noBody)
					{
						footerIndex = RowCount;
					}
				}
				if(rowGroups.Count == 0)
				{
					string message = "There is no valid contents in fo:table.";
					table.TableBox.Diagnostics.Warnings.Add(new
					Warning(message, "FO", ErrorLocation.Create(table.element)));
					// An empty table returns before columnCount is set, so it stays 0.
					return;
				}
				columnCount = MaxCellCount();
				RemoveEmptyRows();
			}

			protected void RemoveEmptyRows()
			{
				// Works bottom-up, removing rows that have no origin cell. The row above has its
				// entries marked trailing, its origin cells cut to a row span of 1 and no fixed
				// width, and the row itself marked as a row end. Removing a row at or before
				// headerIndex, or before footerIndex, moves that index back by one. Example:
				// header rows 0 and 1 with row 1 empty leaves headerIndex 0.
				for(int r = GridRows.Count - 1; r >= 0; r--)
				{
					bool rowused = false;
					GridRow row = gridRows[r];
					for(int i = 0; i < row.Count && !rowused; i++)
					{
						if(row[i] != null && row[i].IsOrigin)
						{
							rowused = true;
						}
					}
					if(!rowused)
					{
						if(r - 1 >= 0)
						{
							GridRow priorrow = gridRows[r - 1];
							for(int i = 0; i < priorrow.Count; i++)
							{
								if(priorrow[i] != null)
								{
									GridCell cell = priorrow[i];
									cell.IsTrailing = true;
									if(cell.IsOrigin)
									{
										cell.RowSpanValue = 1;
										cell.Owner.IsFixedWidth = false;
									}
								}
							}
							priorrow.IsRowEndMarked = true;
						}
						if(r <= headerIndex)
						{
							headerIndex--;
						}
						if(r < footerIndex)
						{
							footerIndex--;
						}
						gridRows.RemoveAt(r);
						int index = row.Group.Rows.IndexOf(row);
						if(index > -1)
						{
							row.Group.Rows.RemoveAt(index);
						}
					}
				}
			}

			/**
			 *  Gets rid of any empty columns.
			 */
			protected void TrimSpans()
			{
				// Finds the highest column index with an origin cell (myCount), scanning each row
				// right to left and stopping early once the last column is reached. When columns
				// beyond it are empty, each row is cut after myCount, and a cell spanning into the
				// cut gets a span equal to the columns left from its start.
				int myCount = 0;
				int rowCount = GridRows.Count;
				int[] lastCellIndices = new int[GridRows.Count];
				for(int i = 0; i < rowCount && myCount < columnCount - 1; i++)
				{
					GridRow row = gridRows[i];
					int k = row.Cells.Count - 1;
					while((row[k] == null || !row[k].IsOrigin) && k > myCount)
					{
						k--;
					}
					myCount = Math.Max(myCount, k);
					lastCellIndices[i] = k;
				}
				if(myCount < columnCount - 1)
				{
					for(int i = 0; i < rowCount && myCount < columnCount - 1; i++)
					{
						GridRow row = gridRows[i];
						int lastCellIndex = lastCellIndices[i];
						if(myCount < row.Count)
						{
							row.Cells.RemoveRange(myCount + 1, row.Cells.Count -
							myCount - 1);
							if(row[myCount] != null && row[myCount].ColumnSpanValue > 1)
							{
								row[myCount].IsFirstRow = true;

								// Example: a span starting at column 1 with myCount 3 is reset to
								// 3 - 1 + 1 = 3 columns.
								for(int spanCount = myCount - lastCellIndex + 1, l = 0; l < spanCount; l++)
								{
									row[lastCellIndex + l].ColumnSpanValue = spanCount;
								}
							}
						}
					}
				}
			}

			private void AddBody(int rowIndex, FoElement rowGroup)
			{
				// Adds one header, body or footer element as a row group starting at rowIndex. A
				// group with no rows or cells is skipped with a warning. Cells given directly, or
				// mixed with rows (also warned), are grouped into rows first.
				GridRowGroup group = new GridRowGroup(rowGroup, table, writingMode);
				IList arraylist = rowGroup.Contents;
				int rowCount = rowGroup.Count(XslFoSchema.TableRowElement);
				int cellCount = rowGroup.Count(XslFoSchema.TableCellElement);
				if(rowCount == 0 && cellCount == 0)
				{
					string empty = "Empty " + rowGroup.Name.Name + ". Element skipped.";
					table.TableBox.Diagnostics.Warnings.Add(new
					Warning(empty, "FO", ErrorLocation.Create(rowGroup)));
					return;
				}
				rowGroups.Add(group);
				//Cell and Rows cannot be treated similtaneously
				if(rowCount * cellCount != 0)
				{
					string s = "Fo:table-rows and fo:table-cells int the "+
					rowGroup.Name.Name + " at the same time.";
					table.CellStyle.Diagnostics.Warnings.Add(new
					Warning(s, "FO", ErrorLocation.Create(rowGroup)));
					arraylist = GroupCellsIntoRows(rowIndex, rowGroup);
				} else if(rowCount == 0)
				{
					arraylist = GroupCellsIntoRows(rowIndex, rowGroup);
				}
				GridRow bodyRow;
				foreach(FoElement cellNode in arraylist)
				{
					// A row whose Visibility attribute has Type 3 is skipped and takes no row
					// index. Other rows reuse a grid row that an earlier row span already created,
					// or add a new one.
					if(cellNode.Name == XslFoSchema.TableRowElement &&
					cellNode[XslFoSchema.VisibilityAttribute].Type != 3)
					{
						bodyRow = null;
						if(rowIndex >= RowCount)
						{
							bodyRow = CreateRow(cellNode, group);
							gridRows.Add(bodyRow);
						}
						else
						{
							bodyRow = gridRows[rowIndex];
							if(bodyRow.Element == null)
							{
								bodyRow.SetElement(cellNode);
							}
						}
						PlaceCells(bodyRow, rowIndex);
						rowIndex++;
					}
				}

				//Check if any cell spans rows..
				int spanEnd = -1;
				// A row is marked as a row end when no origin cell in the group so far spans past
				// it. Example: a row span of 3 at row 0 gives spanEnd 2, so rows 0 and 1 stay
				// unmarked and row 2 is marked.
				for(int j = 0; j < group.Rows.Count; j++)
				{
					GridRow row = group.Rows[j] as GridRow;
					for(int i = 0; i < row.Count; i++)
					{
						if(row[i] != null && row[i].IsOrigin)
						{
							spanEnd =
							Math.Max(spanEnd, j + row[i].RowSpanValue - 1);
						}
					}
					if(spanEnd == j)
					{
						row.IsRowEndMarked = true;
						spanEnd = -1;
					}
				}
			}

			protected virtual GridRow CreateRow(FoElement node, GridRowGroup rowGroup) {
				// Base rows use box kind 1; GridRow rebuilds its area only for kinds 3 and 4.
				return new GridRow(node, rowGroup, writingMode, 1);
			}

			private IList GroupCellsIntoRows(int rowIndex, FoElement rowGroup)
			{
				// Builds synthetic row elements from loose cells. A starts-row cell opens a new
				// row that begins with it; an ends-row cell closes the current row after itself.
				// Example: A, B (ends-row), C (starts-row), D gives rows [A, B] and [C, D]; the
				// empty row opened after B is not kept.
				bool rowbreak = false;

				FoElement rownode = new FoElement(XslFoSchema.TableRowElement, rowGroup,
				null, null);
				rownode.Contents = new ArrayList();

				ArrayList rows = new ArrayList();

				for(int size = rowGroup.Count(XslFoSchema.TableCellElement), i = 0; i < size; i++)
				{
					FoElement tbcnode = rowGroup[i, XslFoSchema.TableCellElement];
					if(tbcnode[XslFoSchema.StartsRowAttribute].Type == 1)
					{
						rowbreak = true;
					}
					if(tbcnode[XslFoSchema.EndsRowAttribute].Type == 1)
					{
						rowbreak = true;
						rownode.Contents.Add(tbcnode);
					}

					if(rowbreak)
					{
						if(rownode.Contents.Count > 0)
						{
							rows.Add(rownode);
						}
						rownode = new FoElement(XslFoSchema.TableRowElement, rowGroup,
						null, null);
						rownode.Contents = new ArrayList();
						if(tbcnode[XslFoSchema.StartsRowAttribute].Type == 1)
						{
							rownode.Contents.Add(tbcnode);
						}
						rowbreak = false;
					} else
					{
						rownode.Contents.Add(tbcnode);
					}
				}
				if(rownode.Contents.Count > 0)
				{
					rows.Add(rownode);
				}

				return rows;
			}

			private void PlaceCells(GridRow node, int rowIndex)
			{
				// Places a row's cells in two passes. First, cells with an explicit column-number
				// go to that column minus one. Then the rest go left to right into the first free
				// position at or after colIndex, which is not reset between cells. Positions
				// already taken by spans from earlier rows count as taken.
				IList rowContents = node.Element.Contents;
				if(rowContents != null)
				{
					int j;

					foreach(FoElement tn in rowContents)
					{
						if(tn.Name ==
						XslFoSchema.TableCellElement)
						{
							j = table.CellStyle.ResolveIntegerProperty(XslFoSchema.ColumnNumberAttribute, tn, -1,
							true);
							if(j != -1)
							{
								PlaceCell(rowIndex, j - 1, CreateCell(tn,
								node.Owner, writingMode), node.Element);
							}
						}
					}

					bool exitLoop;
					int rowSpanCount;
					int colIndex = 0;
					foreach(FoElement tn in rowContents)
					{
						if(tn.Name == XslFoSchema.TableCellElement)
						{
							j = table.CellStyle.ResolveIntegerProperty(XslFoSchema.ColumnNumberAttribute, tn, -1,
							false);
							if(j == -1)
							{
								exitLoop = false;
								while(!exitLoop)
								{
									rowSpanCount = gridRows[rowIndex].Count;
									if(colIndex >= rowSpanCount ||
									gridRows[rowIndex][colIndex] == null)
									{
										PlaceCell(rowIndex, colIndex,
										CreateCell(tn, node.Owner, writingMode),
										node.Element);
										exitLoop = true;
									}
									else
									{
										colIndex++;
									}
								}
							}
						}
					}
				}
			}

			private void PlaceCell(int rowIndex, int columnIndex, GridCell cell,
				FoElement node)
			{
				// Stores cell at (rowIndex, columnIndex), padding the row with nulls. For an
				// origin cell it reads the row and column spans (values below 1 become 1), sets
				// its flags, creates any grid rows the row span needs and fills every covered
				// position with a non-origin clone. Example: an origin at (0,1) spanning 2 rows
				// and 2 columns puts clones at (0,2), (1,1) and (1,2). The column-2 clones get
				// IsFirstRow, the row-1 clones get IsTrailing, and the clone at (1,1) gets a row
				// span of 1.
				int i = gridRows[rowIndex].Count;
				if(columnIndex < i)
				{
					gridRows[rowIndex][columnIndex] = cell;
				} else
				{
					//Add blanks for this row (to cover any missing cells)
					for(int k = i; k < columnIndex; k++)
					{
						gridRows[rowIndex].Add(null);
					}
					gridRows[rowIndex].Add(cell);
				}

				//Repeat any overlapping grid columns and row
				if(cell.IsOrigin)
				{
					int j = table.CellStyle.ResolveIntegerProperty(XslFoSchema.NumberRowsSpannedAttribute, cell.Element, 1,
					true);
					if(j <= 0)
					{
						j = 1;
					}
					int l = table.CellStyle.ResolveIntegerProperty(XslFoSchema.NumberColumnsSpannedAttribute, cell.Element, 1,
					true);
					if(l <= 0)
					{
						l = 1;
					}
					cell.RowSpanValue = j;
					cell.ColumnSpanValue = l;
					cell.Owner.IsFixedWidth = (j > 1);
					cell.HasContentFlag = true;
					cell.IsLeading = true;
					cell.RowIndex = rowIndex;
					if(j > 1)
					{
						cell.Owner.IsFixedWidth = true;
					} else
					{
						cell.IsTrailing = true;
					}
					if(l > 1)
					{
						cell.IsFirstRow = false;
					}

					for(int spanRow = 1; spanRow <= j; spanRow++)
					{
						FoElement rowNode = null;
						GridRow section;
						// Missing rows are appended to the last group; only the first such row
						// gets the row element.
						if(rowIndex + spanRow - 1 >= RowCount)
						{
							if(spanRow == 1)
							{
								rowNode = node;
							}
							gridRows.Add(CreateRow(rowNode, rowGroups[rowGroups.Count - 1] as GridRowGroup));
						}
						else if(spanRow == 1)
						{
							section = gridRows[rowIndex + spanRow - 1];
							if(section.Element == null && node != null)
							{
								section.SetElement(node);
							}
						}

						// Clones are non-origin, so placing them does not expand spans again.
						GridCell copy = cell.Clone();
						if(spanRow != 1)
						{
							copy.HasContentFlag = true;
							copy.RowSpanValue -= spanRow - 1;
							copy.IsFirstRow = l == 1;
							PlaceCell(rowIndex + spanRow - 1, columnIndex, copy, null);
							if(spanRow == j)
							{
								copy.IsTrailing = true;
							}
							copy = cell.Clone();
						}
						for(int k = 2; k <= l; k++)
						{
							PlaceCell(rowIndex + spanRow - 1, columnIndex + k - 1, copy, null);
							if(k == l)
							{
								copy.IsFirstRow = true;
							}
							if(spanRow == 1)
							{
								copy.IsLeading = true;
							}
							if(spanRow == j)
							{
								copy.IsTrailing = true;
							}
							copy = cell.Clone();
						}
					}
				}
			}

			/// <summary>
			/// Split hooks; the base grid does nothing.
			/// </summary>
			public virtual void OnSplitRows(int rowIndex)
			{
			}

			public virtual void OnSplit(int rowIndex)
			{
			}

			private void ApplyColumnVisibility()
			{
				// Builds the column specs when the table has column elements. For each spec whose
				// Visibility Type is not 1, it copies that visibility onto FoElement entries in
				// the columns the spec spans, then k advances past the span.
				int j = table.Element.Count(XslFoSchema.TableColumnElement);
				if(j > 0)
				{
					BuildColumnSpecs();
				}

				if(j > 0 && spanRows != null)
				{
					int k = 0;
					while(k < spanRows.Count && k < columnCount)
					{
						if(spanRows[k] != null)
						{
							FoElement node = (spanRows[k] as GridColumnSpec).Element;
							int idx = table.CellStyle.ResolveIntegerProperty(XslFoSchema.NumberColumnsSpannedAttribute, node, 1,
							true);
							if(node[XslFoSchema.VisibilityAttribute].Type != 1)
							{
								for(int row = 0; row < RowCount; row++)
								{
									ArrayList alist = gridRows[row].Cells;
									if(alist != null && row < alist.Count)
									{
										for(int column = k; column < k + idx && column <
										alist.Count; column++)
										{
											FoElement cellElement = alist[column]
												as FoElement;
											if(cellElement != null)
											{
												cellElement.Attributes[XslFoSchema.VisibilityAttribute] =
												node[XslFoSchema.VisibilityAttribute];
											}
										}
									}
								}
							}
							k += idx;
						}
						else
						{
							k++;
						}
					}
				}
			}

			private void BuildColumnSpecs()
			{
				// Fills spanRows, one slot per column, in two passes. Numbered columns go first,
				// at their number minus one, with repeated copies and spanned clones marked
				// non-primary; unnumbered columns then take the next free slots in order. Example:
				// column-number 2, repeated 2, spanned 1 fills slots 1 and 2 with primary specs.
				// Numbers beyond the column count are ignored, and an empty list becomes null.
				spanRows = new ArrayList();
				int j = table.Element.Count(XslFoSchema.TableColumnElement);

				for(int i = 0; i < columnCount; i++)
				{
					spanRows.Add(null);
				}

				for(int i = 0; i < j; i++)
				{
					FoElement node = table.Element[i, XslFoSchema.TableColumnElement];

					//add the specifics provided in the column markers
					int tempFirstcolumn = table.CellStyle.ResolveIntegerProperty(XslFoSchema.ColumnNumberAttribute,
					node, -1, true);
					if(tempFirstcolumn != -1 && tempFirstcolumn <= columnCount)
					{
						int repeated = table.CellStyle.ResolveIntegerProperty(XslFoSchema.NumberColumnsRepeatedAttribute,
						node, -1, true);
						int spanned = table.CellStyle.ResolveIntegerProperty(XslFoSchema.NumberColumnsSpannedAttribute,
						node, -1, true);
						int columnIndex = tempFirstcolumn - 1;
						for(int l = 1; l <= repeated && columnIndex <
						columnCount; l++)
						{
							GridColumnSpec spec =
							new GridColumnSpec(node, table, spanned, writingMode);
							spanRows[columnIndex] = spec;
							columnIndex++;
							for(int spannedColumn = 2; spannedColumn <= spanned; spannedColumn++)
							{
								if(columnIndex >= columnCount)
								{
									break;
								}
								spanRows[columnIndex] = spec.Clone();
								columnIndex++;
							}
						}
					}
				}
				int k = 0;
				//add in the columns without an explicit column number
				for(int i = 0; i < j; i++)
				{
					FoElement colNode = table.Element[i, XslFoSchema.TableColumnElement];

					if(table.CellStyle.ResolveIntegerProperty(XslFoSchema.ColumnNumberAttribute, colNode, -1,
					false) == -1)
					{
						//find the next available index
						bool flag = false;
						while(k < columnCount && !flag)
						{
							if(spanRows[k] == null)
							{
								int repeated = table.CellStyle.ResolveIntegerProperty(XslFoSchema.NumberColumnsRepeatedAttribute,
								colNode, -1, true);
								int spanned = table.CellStyle.ResolveIntegerProperty(XslFoSchema.NumberColumnsSpannedAttribute,
								colNode, -1, true);
								for(int columnIndex = k, l = 1; l <= repeated && columnIndex <
								columnCount; l++)
								{
									GridColumnSpec spec =
									new GridColumnSpec(colNode, table, spanned, writingMode);
									spanRows[columnIndex] = spec;
									columnIndex++;
									for(int spannedColumn = 2; spannedColumn <= spanned && columnIndex < columnCount; columnIndex++, spannedColumn++)
									{
										spanRows[columnIndex] = spec.Clone();
									}
								}
								flag = true;
							} else
							{
								k++;
							}
						}
					}
				}
				if(spanRows != null && spanRows.Count == 0)
				{
					spanRows = null;
				}
			}

			private int MaxCellCount()
			{
				// Returns the length of the widest row.
				int retval = 0;
				for(int i = 0;i<gridRows.Count; i++)
					retval = Math.Max(gridRows[i].Count, retval);
				return retval;
			}

			protected virtual double GetColumnWidth(LayoutState state, LayoutPhase phase)
			{
				// The table's inline-progression length; NaN or 0 means no explicit width.
				return table.CellStyle.InlineProgressionLength;
			}

			public void ComputeColumnWidths(LayoutState state, LayoutPhase phase)
			{
				// Computes columnOffsets once per grid: later calls return at once because
				// widthsResolved is set at the end.
				if(!widthsResolved)
				{
					columnOffsets = new double[columnCount + 1];
					double d = GetColumnWidth(state, phase);
					// Automatic layout is used when there is no explicit width, or when the
					// table-layout attribute has Type 1.
					bool widthUndefined = double.IsNaN(d) || d == 0d;
					bool autoLayout = widthUndefined ||
					table.element[XslFoSchema.TableLayoutAttribute].Type == 1;
					remainingWidth = d;

					// Without a width, the maximum phase may grow without bound, while the other
					// phases use the leading box's extent.
					if(double.IsNaN(remainingWidth))
					{
						if(phase == LayoutPhase.Maximum)
						{
							remainingWidth = double.PositiveInfinity;
						}
						else
						{
							remainingWidth = state.Leading.MainExtent;
						}
					}

					double[] rd_width = null;

					FlowBox cliprect, narrowedRect;
					// The placement is arranged against the width when the table has no flow range
					// yet, or when the width is narrower than that range.
					if(table.FlowRange == null)
					{
						cliprect = FlowBox.Create(table.BlockProgression, 0d, 0d,
						0d, remainingWidth);
						table.Placement.Arrange(cliprect, table);
					}
					else if(remainingWidth < table.FlowRange.MainExtent)
					{
						narrowedRect = FlowBox.Create(table.BlockProgression,
						table.FlowRange.CrossStart,
						table.FlowRange.CrossEnd,
						table.FlowRange.Start,
						remainingWidth - table.FlowRange.Start);
						table.Placement.Arrange(narrowedRect, table);
					}
					if(spanRows != null)
					{
						// rd_width holds each spec's width, or -1 for no spec, a NaN width or a
						// spanning spec. The inner loop copies the value over the spanned columns
						// and also moves i past them.
						rd_width = new double[columnCount + 1];
						for(int i = 0; i < columnCount; i++)
						{
							if(i < spanRows.Count)
							{
								GridColumnSpec spec = spanRows[i]
									as GridColumnSpec;
								if(spec != null)
								{
									double columnWidth = spec.Owner.Properties
										.SpaceBefore(remainingWidth);
									if(double.IsNaN(columnWidth) || spec.SpanCount > 1)
									{
										columnWidth = -1d;
									}
									rd_width[i] = columnWidth;
									for(int j = 1;
									j < Math.Min(spec.SpanCount,
									rd_width.Length - i - 1);
									i++, j++)
									{
										rd_width[i + j] = columnWidth;
									}
								}
								else
								{
									rd_width[i] = -1d;
								}
							}
						}
					}
					if(autoLayout)
					{
						//Distribute left over space for unspecified widths.
						DistributeWidths(state, rd_width, widthUndefined, phase);
					}
					else
					{
						// Fixed layout: -1 marks a column with no width yet, and explicit spec
						// widths replace it.
						for(int i = 0; i < columnCount; i++)
						{
							columnOffsets[i] = -1d;
						}
						//If the columns specified a fixed width, use it
						if(rd_width != null)
						{
							for(int i = 0; i < rd_width.Length; i++)
							{
								if(rd_width[i] > -1d)
								{
									columnOffsets[i] = rd_width[i];
								}
							}
						}

						int count = 0;
						for(int i = 0; i < columnCount; i++)
						{
							if(columnOffsets[i] == -1d)
							{
								// An unset column takes an even share of the first-row cell's
								// inline-progression-dimension across the columns it spans.
								// Example: 90 over 3 columns writes 30 into each.
								GridCell firstRowCell = gridRows[0][i];
								if(firstRowCell != null)
								{
									double cellWidth = firstRowCell.Owner.Properties.InlineProgressionDimension.Optimum;
									if(!double.IsNaN(cellWidth))
									{
										for(int j = 1; j <= firstRowCell.ColumnSpanValue; j++)
										{
											columnOffsets[i + j - 1] = cellWidth / firstRowCell.ColumnSpanValue;
										}
										remainingWidth -= columnOffsets[i];
										count++;
									}
								}
							}
							else
							{
								remainingWidth -= columnOffsets[i];
								count++;
							}
						}

						if(remainingWidth > 0d)
						{
							// The leftover width is divided by the columnWidths length to get
							// columnUnit; without that value, or when it is not positive,
							// columnUnit is 0.
							table.columnUnit = table.columnWidths != null ?
								table.columnWidths.ToLength((IPropertySource)table.CellStyle, BlockProperties.BlockProgressionDimOfParentBlock).Value : 0d;

							if(table.columnUnit > 0d)
							{
								table.columnUnit =
								remainingWidth / table.columnUnit;
							} else
							{
								table.columnUnit = 0d;
							}

							if(table.columnUnit > 0d && spanRows != null)
							{
								for(int i = 0; i < columnCount; i++)
								{
									if(i < spanRows.Count)
									{
										GridColumnSpec columnSpec =
										spanRows[i] as GridColumnSpec;
										if(columnOffsets[i] == 0d && columnSpec !=
										null && columnSpec.SpanCount == 1)
										{
											double columnWidth = columnSpec.Owner.Properties
											.SpaceBefore(0d);
											if(double.IsNaN(columnWidth))
											{
												columnWidth = 0d;
											}
											columnOffsets[i] = columnWidth;
											remainingWidth -= columnWidth;
										}
									} else
									{
										rd_width[i] = 0d;
									}
								}
							}

							//Divide the remaining space among the columns
							if(remainingWidth > 0d)
							{
								// Leftover width is shared out. Example: 120 left with 4 columns
								// and 1 set gives 40 to each of the three unset columns; if all 4
								// are set, 30 is added to each.
								if(columnCount == count)
								{
									for(int i = 0; i < columnCount; i++)
									{
										columnOffsets[i] += remainingWidth / columnCount;
									}
									remainingWidth = 0d;
								} else
								{
									for(int i = 0; i < columnCount; i++)
									{
										if(columnOffsets[i] == -1d)
										{
											columnOffsets[i] = remainingWidth / (columnCount - count);
										}
									}
									remainingWidth = 0d;
								}
							}
						}
					}

					// Example: widths [50, 70, 80] become [0, 50, 120] with 200 in the final slot;
					// a -1 width counts as 0.
					double runningOffset = 0d;

					/*
					 * Replace each column width with the offset of the column
					 * boundary from the beginning of the table; the last entry
					 * holds the end of the table.
					 */
					for(int i = 0; i < columnCount; i++)
					{
						if(columnOffsets[i] == -1d)
						{
							columnOffsets[i] = 0d;
						}
						double columnStart = runningOffset;
						runningOffset += columnOffsets[i];
						columnOffsets[i] = columnStart;
					}
					columnOffsets[columnCount] = runningOffset;
					widthsResolved = true;
				}
			}

			/**
			 * Distributes the available width among the columns.
			 */
			protected virtual void DistributeWidths(LayoutState state,
				double[] tableDimensions, bool defaultdimensions, LayoutPhase phase)
			{
				// Automatic layout. It measures every column's minimum and maximum through
				// ResolveColumnWidths in an unbounded width scope and replaces infinite maximums
				// with remainingWidth. Explicit widths at least as large as the minimum fix both
				// values. Each column then starts at its minimum and remainingWidth is spread.
				IDictionary hashtable = table.BuildSpanTable();
				double[] minimumWidths, maximumWidths;

				LayoutState context = CreateWidthScope(state);
				ArrayList list = new ArrayList();
				for(int i = 0; i < columnCount; i++)
				{
					list.Add(0d);
				}
				table.ResolveColumnWidths(context, out minimumWidths, hashtable,
				list, TableLayout.MinimumCellWidth);
				table.ResolveColumnWidths(context, out maximumWidths, hashtable,
				list, TableLayout.MaximumCellWidth);

				for(int i = 0; i < columnCount; i++)
				{
					if(double.IsPositiveInfinity(maximumWidths[i]))
					{
						maximumWidths[i] = remainingWidth;
					}
				}

				//Adjust for explicit widths given.
				if(tableDimensions != null)
				{
					for(int i = 0; i < columnCount; i++)
					{
						if(tableDimensions[i] > 0d && tableDimensions[i] >=
						minimumWidths[i])
						{
							minimumWidths[i] = tableDimensions[i];
							maximumWidths[i] = tableDimensions[i];
						}
					}
				}

				//Adjust the fixed if using separate borders
				if(writingMode == 3)
				{
					// The value 3 adds twice FullSpacing to every minimum and maximum.
					for(int i = 0; i < minimumWidths.Length; i++)
					{
						minimumWidths[i] += table.FullSpacing * 2d;
						maximumWidths[i] += table.FullSpacing * 2d;
					}
				}

				//Subtract the minimum from the available width
				double totalMinimumWidth = 0d;
				for(int i = 0; i < columnCount; i++)
				{
					totalMinimumWidth += minimumWidths[i];
				}
				remainingWidth -= totalMinimumWidth;
				// A remainder within 0.0001 of zero is treated as zero.
				if(Math.Abs(remainingWidth) < 0.0001)
				{
					remainingWidth = 0d;
				}

				for(int k = 0; k < minimumWidths.Length; k++)
				{
					columnOffsets[k] = minimumWidths[k];
				}

				// With an explicit table width, the excess is shared in proportion to each minimum
				// and capped at the maximum. Example: minimums [20, 60] with 40 left become about
				// 30 and 90, each less 0.001.
				if(!defaultdimensions)
				{
					if(remainingWidth > 0d)
					{
						double excessWidth = 0d;
						int putme = 0;
						if(totalMinimumWidth == 0d)
						{
							for(int i = 0; i < columnCount; i++)
							{
								columnOffsets[i] = remainingWidth / columnCount;
							}
						}
						else
						{
							for(int i = 0; i < columnCount; i++)
							{
								double tempIPD = columnOffsets[i] +
								remainingWidth * (columnOffsets[i] / totalMinimumWidth) - 0.001;
								if(tempIPD > maximumWidths[i])
								{
									columnOffsets[i] = maximumWidths[i];
									putme++;
									excessWidth += tempIPD - maximumWidths[i];
								}
								else
								{
									columnOffsets[i] += remainingWidth * (columnOffsets[i] / totalMinimumWidth) - 0.001;
								}
							}
						}
						// Width cut off by caps goes to the uncapped columns in proportion to
						// their minimums, or to all columns when every one was capped.
						if(excessWidth > 0d)
						{
							for(int i = 0; i < columnCount; i++)
							{
								if(maximumWidths[i] >
								columnOffsets[i] || putme == columnCount)
								{
									columnOffsets[i] += excessWidth * (minimumWidths[i] / totalMinimumWidth) - 0.001;
								}
							}
						}
						remainingWidth = 0d;
					}
				}
				else if(remainingWidth > 0d)
				{
					//Fit to container- distribute excess (if any) up to the max.
					double agg = 0d;
					// Without an explicit width, the maximums are used whenever their sum fits the
					// container. Otherwise each column gets an equal share, capped at its maximum.
					for(int i = 0; i < columnCount; i++)
					{
						agg += maximumWidths[i];
					}
					double flowWidth = 0d;

					flowWidth = state.Leading.MainExtent;
					if(agg <= flowWidth)
					{
						for(int i = 0; i < columnCount; i++)
						{
							columnOffsets[i] = maximumWidths[i];
						}
						remainingWidth = state.Leading.MainExtent - agg;
						return;
					}
					double sum = remainingWidth / columnCount;
					int count = 0;
					for(int i = 0; i < columnCount; i++)
					{
						if(columnOffsets[i] + sum >= maximumWidths[i])
						{
							remainingWidth -= maximumWidths[i] - columnOffsets[i];
							columnOffsets[i] = maximumWidths[i];
							count++;
						}
					}
					// If no column reached its maximum, the remainder is shared in proportion to
					// the maximums. Otherwise what is left goes equally to the columns below their
					// maximum.
					if(count == 0)
					{
						for(int i = 0; i < columnCount; i++)
						{
							sum = remainingWidth * (maximumWidths[i] / agg) - 0.001;
							columnOffsets[i] += sum;
						}
						remainingWidth = 0d;
						return;
					}
					if(columnCount != count)
					{
						sum =
						remainingWidth / (columnCount - count);
						for(int i = 0; i < columnCount; i++)
						{
							if(columnOffsets[i] != maximumWidths[i])
							{
								columnOffsets[i] += sum;
							}
						}
						remainingWidth = 0d;
					}
				}
			}

			/**
			 * Creates a layout state that measures cells against an
			 * unbounded width.
			 */
			protected LayoutState CreateWidthScope(LayoutState state)
			{
				// Builds a state for measuring cells. All run constraints are set to negative
				// infinity and the trailing span's end is infinite, while the leading span is
				// fixed to the original leading box's main extent.
				FlowBox extra = state.Leading.Clone(
				table.BlockProgression);
				FlowBox trailingBox = state.Trailing.Clone(
				table.BlockProgression);
				LayoutState widthState = new LayoutState(table.CellStyle.Context);
				widthState.Initial = widthState.Working = widthState.Final =
				new SpaceSpecifier();
				widthState.Run = new FloatBounds(float.NegativeInfinity,
				float.NegativeInfinity, float.NegativeInfinity);

				FlowBox outer = trailingBox.Clone();
				FlowBox content = trailingBox.Clone();
				outer.End = double.PositiveInfinity;
				widthState.Trailing = new ExpandableSpan(outer,
				content);

				widthState.Leading = new ExpandableSpan.FixedSpan(
				widthState.Trailing as ExpandableSpan,
				widthState.Trailing as ExpandableSpan,
				Dimension.None,
				Dimension.None, extra.MainExtent);
				return widthState;
			}

			public BoxSpacing Padding
			{
				get {
					return gridBox;
				}
			}

			/**
			 *  Resolves the collapsed borders between the table, row groups,
			 *  rows, cells and columns.
			 */
			protected virtual void Resolve()
			{
				// Resolves collapsed borders. At each shared edge the stronger border (IsAtLeast)
				// is copied to both sides, and the losing side's StartsHere, EndsHere,
				// StartAligned or EndAligned flag is cleared. It does nothing when there are no
				// groups, and skips the comparisons when writingMode is 3.
				gridBox = table.Placement.Lengths;
				if(rowGroups.Count == 0)
				{
					return;
				}
				if(writingMode != 3)
				{
					// Adjacent primary column specs first settle their shared edges.
					if(spanRows != null)
					{
						for(int i = 0; i < spanRows.Count - 1; i++)
						{
							GridColumnSpec spec =
							spanRows[i] as GridColumnSpec;
							GridColumnSpec nextSpec =
							spanRows[i + 1] as GridColumnSpec;
							if(spec != null && nextSpec != null && nextSpec.IsPrimary)
							{
								if(spec.BoxSpan.End.
								IsAtLeast(nextSpec.BoxSpan.Start))
								{
									nextSpec.BoxSpan.Start = spec.BoxSpan.End;
									nextSpec.StartsHere = false;
								}
								else
								{
									spec.BoxSpan.End = nextSpec.BoxSpan.Start;
									spec.EndsHere = false;
								}
							}
						}
					}
					// The first group's before edge and the last group's after edge are settled
					// against the table's.
					GridRowGroup section = rowGroups[0] as GridRowGroup;
					if(startsAtCellStart = !section.BoxSpan.Before.IsAtLeast(gridBox.Before))
					{
						section.BoxSpan.Before =
						gridBox.Before;
					}

					section = rowGroups[rowGroups.Count
						- 1] as GridRowGroup;
					if(endsAtCellEnd = !section.BoxSpan.After
					.IsAtLeast(gridBox.After))
					{
						section.BoxSpan.After =
						gridBox.After;
					}

					// The last spec is used only when the list covers every column.
					GridColumnSpec firstSpec = spanRows != null ?
					spanRows[0] as GridColumnSpec
					: null;
					GridColumnSpec lastSpec = spanRows != null &&
					columnCount <= spanRows.Count ?
					spanRows[columnCount - 1] as
					GridColumnSpec : null;
					foreach(GridRowGroup rowGroup in rowGroups)
					{
						// Each group's start and end are settled against the table, then against
						// the first and last column specs.
						if(startsAtRowStart = !rowGroup.BoxSpan.Start.
						IsAtLeast(gridBox.Start))
						{
							rowGroup.BoxSpan.Start = gridBox.Start;
						}
						if(firstSpec != null)
						{
							if(firstSpec.StartsHere = !rowGroup.BoxSpan.Start.
							IsAtLeast(firstSpec.BoxSpan.Start))
							{
								rowGroup.BoxSpan.Start = firstSpec.BoxSpan.Start;
							}
						}
						if(endsAtRowEnd = !rowGroup.BoxSpan.End
						.IsAtLeast(gridBox.End))
						{
							rowGroup.BoxSpan.End = gridBox.End;
						}
						if(lastSpec != null)
						{
							if(lastSpec.EndsHere = !rowGroup.BoxSpan.End
							.IsAtLeast(lastSpec.BoxSpan.End))
							{
								rowGroup.BoxSpan.End = lastSpec.BoxSpan.End;
							}
						}

						// The group's first and last rows settle their before and after edges
						// against the group.
						GridRow edgeRow =
							rowGroup.Rows.Count > 0 ?
							rowGroup.Rows[0] as GridRow : null;
						if(edgeRow != null)
						{
							if(rowGroup.StartAligned = !edgeRow.BoxSpan.Before
							.IsAtLeast(rowGroup.BoxSpan.Before))
							{
								edgeRow.BoxSpan.Before =
								rowGroup.BoxSpan.Before;
							}
						}
						edgeRow = rowGroup.Rows.Count > 0 ?
						rowGroup.Rows[rowGroup.Rows.Count -
						1] as GridRow : null;
						if(edgeRow != null)
						{
							if(rowGroup.EndAligned = !edgeRow.BoxSpan.After
							.IsAtLeast(rowGroup.BoxSpan.After))
							{
								edgeRow.BoxSpan.After =
								rowGroup.BoxSpan.After;
							}
						}
						GridRow previousRow = null;
						foreach(GridRow row in rowGroup.Rows)
						{
							/* Starts. */
							if(rowGroup.StartsHere = !row.BoxSpan.Start
							.IsAtLeast(rowGroup.BoxSpan.Start))
							{
								row.BoxSpan.Start = rowGroup.BoxSpan.Start;
							}
							/* Ends. */
							if(rowGroup.EndsHere = !row.BoxSpan.End
							.IsAtLeast(rowGroup.BoxSpan.End))
							{
								row.BoxSpan.End = rowGroup.BoxSpan.End;
							}

							// A row's first cell and, in a full-width row, its last cell settle
							// their start and end against the row.
							GridCell cell = row[0];
							if(cell != null)
							{
								if(row.StartsHere = !cell.BoxSpan.Start.
								IsAtLeast(row.BoxSpan.Start))
								{
									cell.BoxSpan.Start =
									row.BoxSpan.Start.Clone();
								}
							}
							cell = row.Count == columnCount ?
							row[row.Count - 1] : null;
							if(cell != null)
							{
								if(row.EndsHere = !cell.BoxSpan.End.
								IsAtLeast(row.BoxSpan.End))
								{
									cell.BoxSpan.End = row.BoxSpan.End.Clone();
								}
							}
							//Now with individual cells
							for(int i = 0; i < row.Count; i++)
							{
								// Each cell settles its before and after edges against the row,
								// then the edge it shares with the next origin cell. Edges are
								// swapped directly only when both cells have the same row span.
								cell = row[i];
								if(cell != null)
								{
									if(row.StartAligned =
									!cell.BoxSpan.Before.IsAtLeast(row.BoxSpan.Before))
									{
										cell.BoxSpan.Before = row.BoxSpan.Before;
									}
									if(row.EndAligned =
									!cell.BoxSpan.After.IsAtLeast(row.BoxSpan.After))
									{
										cell.BoxSpan.After = row.BoxSpan.After;
									}

									GridCell nextCell = i + 1 < row.Count ?
									row[i + 1] : null;
									if(cell != null && nextCell != null &&
									nextCell.IsOrigin)
									{
										if(cell.RowSpanValue == nextCell.RowSpanValue)
										{
											if(cell.BoxSpan.End.IsAtLeast(nextCell.BoxSpan.Start))
											{
												nextCell.BoxSpan.Start = cell.BoxSpan.End;
												nextCell.StartsHere = false;
											}
											else
											{
												cell.BoxSpan.End = nextCell.BoxSpan.Start;
												cell.EndsHere = false;
											}
										}
										// A column spec starting at the next column takes part in
										// the shared edge; otherwise the spec of this column does.
										if(spanRows != null)
										{
											GridColumnSpec adjacentSpec =
											spanRows[i + 1] as GridColumnSpec;
											if(adjacentSpec != null && adjacentSpec.IsPrimary &&
											adjacentSpec.StartsHere)
											{
												if(cell.RowSpanValue == nextCell.RowSpanValue)
												{
													if(!cell.BoxSpan.End.IsAtLeast(adjacentSpec.BoxSpan.Start))
													{
														cell.BoxSpan.End =
														nextCell.BoxSpan.Start =
														adjacentSpec.BoxSpan.Start.Clone();
													}
													else
													{
														adjacentSpec.StartsHere = false;
													}
												}
												else
												{
													if(!cell.BoxSpan.End.IsAtLeast(adjacentSpec.BoxSpan.Start))
													{
														cell.BoxSpan.End =
														adjacentSpec.BoxSpan.Start.Clone();
													}
													else
													{
														adjacentSpec.StartsHere = false;
													}
													if(!nextCell.BoxSpan.Start.IsAtLeast(adjacentSpec.BoxSpan.Start))
													{
														nextCell.BoxSpan.Start =
														adjacentSpec.BoxSpan.Start.Clone();
													}
													else
													{
														adjacentSpec.StartsHere = false;
													}
												}
											}
											else if(adjacentSpec == null || !adjacentSpec.StartsHere)
											{
												adjacentSpec = spanRows[i] as GridColumnSpec;
												if(adjacentSpec != null)
												{
													if(cell.RowSpanValue == nextCell.RowSpanValue)
													{
														if(adjacentSpec.EndsHere = !cell.BoxSpan.End.IsAtLeast(adjacentSpec.BoxSpan.End))
														{
															cell.BoxSpan.End =
															nextCell.BoxSpan.Start =
															adjacentSpec.BoxSpan.End.Clone();
														}
														else
														{
															adjacentSpec.EndsHere = false;
														}
													}
													else
													{
														if(!cell.BoxSpan.End.IsAtLeast(adjacentSpec.BoxSpan.End))
														{
															cell.BoxSpan.End =
															adjacentSpec.BoxSpan.End.Clone();
														}
														else
														{
															adjacentSpec.EndsHere = false;
														}
														if(!nextCell.BoxSpan.Start.IsAtLeast(adjacentSpec.BoxSpan.End))
														{
															nextCell.BoxSpan.Start =
															adjacentSpec.BoxSpan.End.Clone();
														}
														else
														{
															adjacentSpec.EndsHere = false;
														}
													}
												}
											}
										}
									}
								}
							}
							// Vertically, origin cells with the same column span settle the upper
							// cell's after edge against the lower cell's before edge.
							if(previousRow != null)
							{
								for(int j = 0; j < columnCount; j++)
								{
									if(j < previousRow.Count && j < row.Count)
									{
										GridCell upperCell = previousRow[j];
										GridCell lowerCell = row[j];
										if(upperCell != null && lowerCell != null &&
											upperCell.IsOrigin && lowerCell.IsOrigin && upperCell.ColumnSpanValue == lowerCell.ColumnSpanValue)
										{
											if(upperCell.BoxSpan.After.IsAtLeast(lowerCell.BoxSpan.Before))
											{
												lowerCell.BoxSpan.Before = upperCell.BoxSpan.After;
												lowerCell.StartAligned = false;
											}
											else
											{
												upperCell.BoxSpan.After = lowerCell.BoxSpan.Before;
												upperCell.EndAligned = false;
											}
										}
									}
								}
							}
							previousRow = row;
						}
					}
					// The first and last specs lose their start or end flags when the table's edge
					// is stronger.
					if(startsAtRowStart && firstSpec != null)
					{
						if(startsAtRowStart = !firstSpec.BoxSpan.Start.IsAtLeast(gridBox.Start))
						{
							firstSpec.StartsHere = false;
						}
					}
					if(endsAtRowEnd && lastSpec != null)
					{
						if(endsAtRowEnd = !lastSpec.BoxSpan.End.IsAtLeast(gridBox.End))
						{
							lastSpec.EndsHere = false;
						}
					}

					//Check and expand starting and ending column borders
					if(spanRows != null)
					{
						// Primary specs settle their before and after edges against origin cells
						// in the first and last rows that they fully cover.
						GridRow ftr = gridRows[0];
						GridRow btr = gridRows[RowCount - 1];
						for(int i = 0; i < spanRows.Count; i++)
						{
							GridColumnSpec spec = spanRows[i] as GridColumnSpec;

							if(spec != null && spec.IsPrimary)
							{
								GridCell firstRowCell = ftr[i];
								GridCell lastRowCell = btr[i];
								if(firstRowCell != null && firstRowCell.IsOrigin && firstRowCell.ColumnSpanValue <= spec.SpanCount)
								{
									if(spec.StartAligned = !firstRowCell.BoxSpan.Before.IsAtLeast(spec.BoxSpan.Before))
									{
										firstRowCell.BoxSpan.Before = spec.BoxSpan.Before.Clone();
									}
								}
								if(lastRowCell != null && lastRowCell.IsOrigin && lastRowCell.ColumnSpanValue <= spec.SpanCount)
								{
									if(spec.EndAligned = !lastRowCell.BoxSpan.After.IsAtLeast(spec.BoxSpan.After))
									{
										lastRowCell.BoxSpan.After = spec.BoxSpan.After.Clone();
									}
								}
							}
						}
					}
				}
				OnResolved();
			}

			/// <summary>
			/// Hook called after resolution; the base does nothing.
			/// </summary>
			protected virtual void OnResolved()
			{
			}

			public TableLayout Owner
			{
				get {
					return table;
				}
			}

			public GridRowList GridRows
			{
				get {
					return gridRows;
				}
			}

			public ArrayList SpanRowList
			{
				get {
					return spanRows;
				}
			}

			public ArrayList RowGroupList
			{
				get {
					return rowGroups;
				}
			}

			public int RowCount
			{
				get {
					return gridRows.Count;
				}
			}

			public int ColumnCountValue
			{
				get {
					return columnCount;
				}
			}

			public int HeaderRowIndex
			{
				get {
					return headerIndex;
				}
			}

			public int FooterRowIndex
			{
				get {
					return footerIndex;
				}
			}

			public double[] columnPositions
			{
				get {
					return columnOffsets;
				}
			}

			public double TotalWidth
			{
				get {
					return remainingWidth;
				}
			}

			public bool HasHeader
			{
				get {
					return headerIndex > -1;
				}
			}

			/// <summary>
			/// ArrayList of GridRow with typed access; the two-index getter returns null out of
			/// range, while its setter does no checks.
			/// </summary>
			public class GridRowList : ArrayList
			{
				public GridRowList()
				{
				}

				new public GridRow this[int index]
				{
					get {
						return base[index] as GridRow;
					}
					set {
						base[index] = value;
					}
				}

				/**
				 * @param row the row from which the cell is wanted
				 * @param column the column from which the cell is wanted
				 * @return the cell placed on (row, column)
				 */
				public GridCell this[int index, int column]
				{
					get {
						if(index < 0 || index >= Count)
						{
							return null;
						}
						GridRow row = this[index];
						if(column < 0 || column >= row.Cells.Count)
						{
							return null;
						}
						return row.Cells[column] as GridCell;
					}
					set {
						this[index].Cells[column] = value;
					}
				}
			}

			/// <summary>
			/// Common data for grid cells, rows, groups and columns: the element, its area (created
			/// by Init) and its border box.
			/// </summary>
			public class GridBox
			{
				protected FoElement element;

				protected BoxSpacing boxSpan;

				protected Row cellRow;

				/// <summary>
				/// The flags start true, and Resolve may clear them.
				/// </summary>
				public BoxFlags flags = new BoxFlags();

				public GridBox(FoElement node,
					IArea parent, byte model)
				{
					element = node;
					Init(parent, model);
				}

				public GridBox(FoElement node,
					IArea parent)
				{
					element = node;
				}

				public virtual void Init(IArea parent, byte model)
				{
					cellRow = new Row(parent, element, parent.Properties.Context);
					boxSpan = BoxSpacing.Create((IArea)cellRow, true, model);
				}

				/// <summary>
				/// The flag setters here only clear: once a flag is false it stays false, so
				/// Resolve's assignments inside conditions can turn a flag off but never back on.
				/// </summary>
				public bool StartsHere
				{
					get {
						return flags.Start;
					}
					set {
						if(flags.Start)
						{
							flags.Start = value;
						}
					}
				}

				public bool EndsHere
				{
					get {
						return flags.End;
					}
					set {
						if(flags.End)
						{
							flags.End = value;
						}
					}
				}

				public bool StartAligned
				{
					get {
						return flags.Leading;
					}
					set {
						if(flags.Leading)
						{
							flags.Leading = value;
						}
					}
				}

				public bool EndAligned
				{
					get {
						return flags.Trailing;
					}
					set {
						if(flags.Trailing)
						{
							flags.Trailing = value;
						}
					}
				}

				public FoElement Element
				{
					get {
						return element;
					}
					set {
						value = element;
					}
				}

				public Row Owner
				{
					get {
						return cellRow;
					}
					set {
						value = cellRow;
					}
				}

				public BoxSpacing BoxSpan {
					get {
						return boxSpan;
					}
					set {
						boxSpan = value;
					}
				}

				public class BoxFlags
				{
					public bool Start = true;
					public bool End = true;
					public bool Leading = true;
					public bool Trailing = true;

					public BoxFlags()
					{
					}
				}
			}

			/** Support class to store information during cell processing. */
			public class GridCell : GridBox
			{
				/** Index of the first spanned column */
				public int ColumnIndex;

				/// <summary>
				/// Area created for the cell by Init; clones share it.
				/// </summary>
				protected InlineArea ownerCell;

				/** The area this cell is spanned to. */
				public InlineArea parentCell;

				protected bool isCellStart;

				protected int columnSpan;

				protected int rowSpan;

				protected bool hasContent;
				protected bool isSpanEnd;
				protected bool isBreakable;

				protected BoxSpacing cellSpan;

				/// <summary>
				/// Row index of the cell's origin, set by PlaceCell; -1 until then.
				/// </summary>
				public int RowIndex = -1;

				protected bool isEditable = true;

				public GridCell(FoElement cell, IArea parent,
					byte model) : base(cell, parent, model)
				{
					isCellStart = true;
				}

				public override void Init(IArea parent,  byte model)
				{
					ownerCell = new InlineArea(parent, element, parent.Properties.Context);
					boxSpan = BoxSpacing.Create((IArea)ownerCell, true, model);
				}

				/// <summary>
				/// Copies the entry and marks the copy non-origin, without content and with the
				/// other flags cleared. MemberwiseClone is shallow, so the copy shares the area and
				/// border box.
				/// </summary>
				public virtual GridCell Clone()
				{
					GridCell tn = MemberwiseClone()
						as GridCell;
					tn.IsOrigin = false;
					tn.hasContent = false;
					tn.isBreakable = false;
					tn.isEditable = false;
					tn.isSpanEnd = false;
					return tn;
				}

				new public InlineArea Owner
				{
					get {
						return ownerCell;
					}
					set {
						value = ownerCell;
					}
				}

				public bool HasContentFlag
				{
					get {
						return hasContent;
					}
					set {
						hasContent = value;
					}
				}

				public bool IsLeading
				{
					get {
						return isSpanEnd;
					}
					set {
						isSpanEnd = value;
					}
				}

				public bool IsTrailing
				{
					get {
						return isBreakable;
					}
					set {
						isBreakable = value;
					}
				}

				public bool IsFirstRow
				{
					get {
						return isEditable;
					}
					set {
						isEditable = value;
					}
				}

				public bool IsOrigin
				{
					get {
						return isCellStart;
					}
					set {
						isCellStart = value;
					}
				}

				public int ColumnSpanValue
				{
					get {
						return columnSpan;
					}
					set {
						columnSpan = value;
					}
				}

				public int RowSpanValue
				{
					get {
						return rowSpan;
					}
					set {
						rowSpan = value;
					}
				}

				public BoxSpacing CellSpan
				{
					get {
						return cellSpan;
					}
					set {
						cellSpan = value;
					}
				}
			}

			/**
			 * Support class to store information during row processing.
			 */
			public class GridRow : GridBox
			{
				private GridRowGroup group;

				private ArrayList cells;

				private bool rowEndMarked;

				private bool dynamicContent;

				private byte borderModel;

				private int rowKind = 1;

				private bool visible = true;

				/// <summary>
				/// Registers the row in its group. For box kinds 3 and 4 the row area and border
				/// box are rebuilt with that kind.
				/// </summary>
				public GridRow(FoElement node, GridRowGroup rowGroup,
					byte model, int boxKind) : base(node, (IArea)rowGroup.Owner, model)
				{
					if(boxKind == 3 || boxKind == 4)
					{
						cellRow = new Row
							((IArea)rowGroup.Owner, element, rowGroup.Owner.Properties.Context);
						boxSpan = BoxSpacing.Create((IArea)cellRow, true, model, boxKind);
					}
					group = rowGroup;
					group.Rows.Add(this);
					cells = new ArrayList();
					borderModel = model;
					rowKind = boxKind;
				}

				public bool isVisible
				{
					get {
						return visible;
					}
					set {
						visible = value;
					}
				}

				public bool HasDynamicContent
				{
					get {
						return dynamicContent;
					}
					set {
						dynamicContent = value;
					}
				}

				public bool IsRowEndMarked
				{
					get {
						return rowEndMarked;
					}
					set {
						rowEndMarked = value;
					}
				}

				/// <summary>
				/// Attaches a row element to a row created for a span, rebuilding the row area
				/// under the same parent.
				/// </summary>
				public void SetElement(FoElement node)
				{
					element = node;
					cellRow = new Row(cellRow.Parent, element,
						cellRow.Parent.Properties.Context);
					boxSpan = BoxSpacing.Create((IArea)cellRow, true,
						borderModel, rowKind);
				}

				public GridRowGroup Group
				{
					get {
						return group;
					}
				}

				public ArrayList Cells
				{
					get {
						return cells;
					}
					set {
						cells = value;
					}
				}

				public int Count
				{
					get {
						return cells.Count;
					}
				}

				/// <summary>
				/// An index beyond the last cell returns null instead of throwing.
				/// </summary>
				public GridCell this[int index]
				{
					get {
						if(index >= cells.Count)
						{
							return null;
						}
						return cells[index] as GridCell;
					}
					set {
						cells[index] = value;
					}
				}

				public void Add(GridCell cell)
				{
					cells.Add(cell);
				}
			}

			/** Support class to store information during table body processing. */
			public class GridRowGroup : GridBox
			{
				private RowGroup owner;

				private ArrayList rows = new ArrayList();

				public GridRowGroup(FoElement rowGroup, IArea parent,
					byte model) : base(rowGroup, parent, model)
				{
				}

				public ArrayList Rows
				{
					get {
						return rows;
					}
				}

				new public RowGroup Owner
				{
					get {
						return owner;
					}
					set {
						value = owner;
					}
				}

				/// <summary>
				/// Creates the group's RowGroup area and its border box.
				/// </summary>
				public override void Init(IArea parent, byte model)
				{
					owner = new RowGroup(parent, element, parent.Properties.Context);
					boxSpan = BoxSpacing.Create((IArea)owner, true, model);
				}
			}

			/** Support class to store information during column processing.*/
			public class GridColumnSpec : GridBox
			{
				private int span;

				private bool primary;

				public GridColumnSpec(FoElement node, IArea parent, int spanCount,
					byte model) : base(node, parent, model)
				{
					span = spanCount;
					primary = true;
				}

				/// <summary>
				/// Copies the spec for a spanned or repeated column and marks the copy non-primary.
				/// </summary>
				public GridColumnSpec Clone()
				{
					GridColumnSpec tn = MemberwiseClone() as GridColumnSpec;
					tn.IsPrimary = false;
					return tn;
				}

				/**
				 * Get the number of columns spanned.
				 * @return the number of columns spanned
				 */
				public int SpanCount
				{
					get {
						return span;
					}
				}

				new public Row Owner
				{
					get {
						return cellRow;
					}
					set {
						value = cellRow;
					}
				}

				public bool IsPrimary
				{
					get {
						return primary;
					}
					set {
						primary = value;
					}
				}
			}
		}

		/// <summary>
		/// Formatted row groups plus a running cell count. Count returns cells, not groups, and
		/// enumeration yields cells.
		/// </summary>
		public class RowCollection : ICollection, IEnumerable
		{
			private int cellCount;

			private ArrayList groups = new ArrayList();

			public RowCollection()
			{
			}

			/// <summary>
			/// Adds a group's cells to the count before storing it; a null group is stored without
			/// counting.
			/// </summary>
			public void Add(RowGroup group)
			{
				if(group != null)
				{
					foreach(Row rowArea in group.Rows)
					{
						cellCount += rowArea.Items.Count;
					}
				}
				groups.Add(group);
			}

			/// <summary>
			/// Inserts only when index is below the group count, so inserting into an empty
			/// collection does nothing.
			/// </summary>
			public void Insert(int index, RowGroup group)
			{
				if(index < groups.Count)
				{
					if(group != null)
					{
						foreach(Row rowArea in group.Rows)
						{
							cellCount += rowArea.Items.Count;
						}
					}
					groups.Insert(index, group);
				}
			}

			/// <summary>
			/// Recomputes the cell count from scratch after groups are moved directly.
			/// </summary>
			public void RecountCells()
			{
				cellCount = 0;
				foreach(RowGroup group in Groups)
				{
					foreach(Row rowArea in group.Rows)
					{
						cellCount += rowArea.Items.Count;
					}
				}
			}

			public int RowCount()
			{
				int result = 0;
				foreach(RowGroup group in Groups)
				{
					result += group.Rows.Count;
				}
				return result;
			}

			/// <summary>
			/// Finds the cell at a table-wide row index by walking group row counts. It tries the
			/// item at columnIndex, then any item whose owner starts at that column. With matchEnd
			/// it then looks for a cell ending at the column; otherwise it checks the row's spanned
			/// cells, setting spanned when either of these matches.
			/// </summary>
			public InlineArea FindCell(int rowIndex,
				int columnIndex, bool matchEnd, ref bool spanned)
			{
				spanned = false;
				if(rowIndex == -1 || columnIndex == -1)
				{
					return null;
				}
				int i = 0;
				int temp = 0;
				for(; i < Groups.Count; i++)
				{
					RowGroup group = Groups[i]
						as RowGroup;
					if(rowIndex < temp + group.Rows.Count)
					{
						Row row = group.Rows[rowIndex - temp] as Row;
						if(columnIndex < row.Items.Count &&
								row.Items[columnIndex] != null &&
								(row.Items[columnIndex] as
								 InlineArea).Owner.ColumnIndex == columnIndex)
						{
							return row.Items[columnIndex]
								as InlineArea;
						}
						foreach(InlineArea cellArea in row.Items)
						{
							if(cellArea != null && cellArea.Owner.ColumnIndex == columnIndex)
							{
								return cellArea;
							}
						}
						if(matchEnd)
						{
							foreach(InlineArea cellArea in row.Items)
							{
								if(cellArea != null &&
								cellArea.Owner.ColumnIndex + cellArea.Owner.ColumnSpanValue - 1 == columnIndex)
								{
									spanned = true;
									return cellArea;
								}
							}
						}
						else if(row.SpannedCells != null)
						{
							foreach(InlineArea cellArea in row.SpannedCells)
							{
								if(cellArea != null &&
								cellArea.Owner.ColumnIndex == columnIndex)
								{
									spanned = true;
									return cellArea;
								}
							}
						}
						return null;
					}
					temp += group.Rows.Count;
				}
				return null;
			}

			/// <summary>
			/// Maps a table-wide row index to its Row by walking the group row counts; returns null
			/// for -1 or an index past the end.
			/// </summary>
			public Row GetRow(int rowIndex)
			{
				if(rowIndex == -1)
				{
					return null;
				}
				int i = 0;
				int temp = 0;
				for(; i < Groups.Count; i++)
				{
					RowGroup group =
					Groups[i] as RowGroup;
					if(rowIndex < temp + group.Rows.Count)
					{
						return group.Rows[rowIndex - temp] as Row;
					}
					temp += group.Rows.Count;
				}
				return null;
			}

			/**
			 * Iterate through all cells
			 */
			public IEnumerator GetEnumerator()
			{
				// Enumerates the cells of every row in every group, in order.
				return new RowCollectionEnumerator
					(groups);
			}

			/**
			 * @return the number of cells in the collection.
			 */
			public int Count {
				get {
					return cellCount;
				}
			}

			/**
			 * @return the list of row groups.
			 */
			public ArrayList Groups
			{
				get {
					return groups;
				}
			}

			bool ICollection.IsSynchronized {
				get {
					return true;
				}
			}

			object ICollection.SyncRoot {
				get {
					return null;
				}
			}

			void ICollection.CopyTo(Array array, int index)
			{
			}

			/// <summary>
			/// Moves everything after splitRow into a new collection. The containing group is split
			/// when splitRow is not its last row or splitGroup is set, and its later rows move to
			/// the tail; later groups move whole. Cell counts are kept in step on both sides.
			/// </summary>
			public RowCollection Split(ISplittable splitRow, ISplittable nextRow,
				bool splitGroup, int markerIndex)
			{
				RowCollection tgn = new RowCollection();

				int i;
				bool started = false;
				ArrayList originalGroups = groups.Clone() as ArrayList;

				foreach(RowGroup group in originalGroups)
				{
					if((i = group.Rows.IndexOf(splitRow)) != -1)
					{
						started = true;
						if(i < group.Rows.Count - 1 || splitGroup)
						{
							RowGroup tail =
							group.Split(splitRow, nextRow, markerIndex) as RowGroup;
							for(int j = i + 1; j < group.Rows.Count; j++)
							{
								Row row = group.Rows[j] as Row;
								tail.Rows.Add(row);
								cellCount -= row.Items.Count;
							}
							tgn.Add(tail);
							group.Rows.RemoveRange(i + 1, group.Rows.Count - i - 1);
						}
					}
					else if(started)
					{
						tgn.Add(group);
						groups.Remove(group);
						foreach(Row row in group.Rows)
						{
							cellCount -= row.Items.Count;
						}
					}
				}
				return tgn;
			}

			/// <summary>
			/// Enumerates cells row by row and group by group, skipping empty rows inside a group.
			/// </summary>
			public class RowCollectionEnumerator : IEnumerator
			{
				private ArrayList list;
				private int rowIndex;
				private int cellIndex;

				private RowGroup currentGroup;
				private Row currentRow;
				private object current;

				//Starts at -1 because an extra cycle initializes the values
				private int groupIndex = -1;

				public RowCollectionEnumerator(ArrayList groups)
				{
					list = groups;
				}

				public object Current
				{
					get {
						if(groupIndex == -1)
						{
							throw new InvalidOperationException();
						}
						return current;
					}
				}

				public bool MoveNext()
				{
					// The first call loads the first cell. If the first group, its first row or
					// that row's items are empty, enumeration ends at once.
					if(groupIndex == -1)
					{
						if(list.Count == 0)
						{
							return false;
						}
						currentGroup =
						list[0] as RowGroup;
						if(currentGroup.Rows.Count == 0)
						{
							return false;
						}
						currentRow =
						currentGroup.Rows[0] as Row;
						if(currentRow.Items.Count == 0)
						{
							return false;
						}
						current = currentRow.Items[0];
						groupIndex = 0;
						return true;
					}

					cellIndex++;
					if(cellIndex < currentRow.Items.Count)
					{
						current = currentRow.Items[cellIndex];
						return true;
					}

					cellIndex = 0;
					//move to next row
					rowIndex++;
					while(rowIndex < currentGroup.Rows.Count)
					{
						currentRow =
						currentGroup.Rows[rowIndex] as Row;
						if(currentRow.Items.Count > 0)
						{
							current = currentRow.Items[0];
							return true;
						}
						rowIndex++;
					}

					//move to next row group
					rowIndex = 0;
					groupIndex++;
					if(groupIndex < list.Count)
					{

						// On moving to a new group, its first row is assumed to hold at least one
						// item.
						currentGroup = list[groupIndex]
							as RowGroup;
						currentRow =
						currentGroup.Rows[0] as Row;
						current = currentRow.Items[0];
						return true;
					}
					return false;
				}

				public void Reset()
				{
					groupIndex = -1;
				}
			}
		}

		/// <summary>
		/// Formatting computes the real column boundaries; Minimum and Maximum are used by Width to
		/// measure the table.
		/// </summary>
		public enum LayoutPhase : int
		{
			Formatting = 0,
			Minimum = 1,
			Maximum = 2,
		}

		/// <summary>
		/// Measures one cell's width in a span context, widening the context's leading span as
		/// needed.
		/// </summary>
		protected delegate void CellHandler(TableGrid.GridCell cell, TableLayout table, LayoutState context);
	}
}
