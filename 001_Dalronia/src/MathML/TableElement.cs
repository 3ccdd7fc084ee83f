/*
 * Builds a MathML table from an mtable element: table-level attributes, a list of rows, and a
 * rectangular grid with row and column spans expanded. TableElement.ReadPrefix reads the
 * attributes, and ReadSuffix collects rows, wrapping any child that is not a row in a new row and
 * cell. ExpandSpans then inserts SpanPlaceholder entries and null slots for spans and pads every
 * row to the widest. When any labeled row exists, it adds a label column on each side and widens
 * the column widths and alignments to match. TableCell holds one mtd, wraps its children in a
 * single InferredRow, and reports its spans, which the table reads during expansion.
 */
using System;
using System.Collections;

using Dalronia.Xml;
using Dalronia.Core;
using Dalronia.MathML;

namespace Dalronia.MathML
{
	/// <summary>
	/// Summary description for MTABLE.
	/// </summary>
	internal class TableElement : MathElement
	{
		protected VariantAttribute AlignValue;
		protected RowAlignAttribute RowAlignValue;
		protected ColumnAlignList ColumnAlignValue;
		protected SpaceSeparatedAttribute ColumnWidthValue;
		protected AutoLength WidthValue;
		protected LengthListAttribute RowSpacingValue;
		protected LengthList ColumnSpacingValue;
		protected TokenList RowLinesValue;
		protected TokenList ColumnLinesValue;
		protected FrameStyleValue FrameValue;
		protected FrameSpacingValue FrameSpacingValue;
		protected Dalronia.Xml.BooleanAttribute EqualRowsValue;
		protected Dalronia.Xml.BooleanAttribute EqualColumnsValue;
		protected Dalronia.Xml.BooleanAttribute DisplayStyleValue;
		protected AccentAttribute SideValue;
		protected Length2 MinLabelSpacingValue;
		/// <summary>
		/// Created in BindFields; holds rows as read, and after ExpandSpans each row's Contents has
		/// cells, SpanPlaceholder entries and null slots.
		/// </summary>
		protected ArrayList RowList;
		/// <summary>
		/// Set once any child of type 24 is read; it makes ExpandSpans add the side label columns.
		/// </summary>
		private bool hasLabeledRow = false;
		/// <summary>
		/// Stays 0 until ExpandSpans runs, and an empty mtable never runs it.
		/// </summary>
		private int columnCount = 0;

		public TableElement(MathMlParser parser) : base(parser)
		{
		}

		public TableElement(MathMlParser parser, Dalronia.Xml.MathEntityReader reader) : base(parser, reader)
		{
		}

		protected override void ReadPrefix(Dalronia.Xml.MathEntityReader reader)
		{
			// With no attributes the method returns before base.ReadPrefix, so the base class sees
			// no call at all for such tables.
			if (!reader.HasAttributes)
				return;
			base.ReadPrefix(reader);
			reader.MoveToElement();
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "align":
						AlignValue = new VariantAttribute(context, reader.Value);
						break;
					case "rowalign":
						RowAlignValue = new RowAlignAttribute(context, reader.Value);
						break;
					case "columnalign":
						ColumnAlignValue = new ColumnAlignList(context, reader.Value);
						break;
					case "columnwidth":
						ColumnWidthValue = new SpaceSeparatedAttribute(context, reader.Value);
						break;
					case "width":
						WidthValue = new Dalronia.MathML.AutoLength(context, reader.Value);
						break;
					case "rowspacing":
						RowSpacingValue = new LengthListAttribute(context, reader.Value);
						break;
					case "columnspacing":
						ColumnSpacingValue = new LengthList(context, reader.Value);
						break;
					case "rowlines":
						RowLinesValue = new TokenList(context, reader.Value);
						break;
					case "columnlines":
						ColumnLinesValue = new TokenList(context, reader.Value);
						break;
					case "frame":
						FrameValue = new FrameStyleValue(context, reader.Value);
						break;
					case "framespacing":
						FrameSpacingValue = new FrameSpacingValue(context, reader.Value);
						break;
					case "equalrows":
						EqualRowsValue = new Dalronia.Xml.BooleanAttribute(context, reader.Value);
						break;
					case "equalcolumns":
						EqualColumnsValue = new Dalronia.Xml.BooleanAttribute(context, reader.Value);
						break;
					case "displaystyle":
						DisplayStyleValue = new Dalronia.Xml.BooleanAttribute(context, reader.Value);
						break;
					case "side":
						SideValue = new AccentAttribute(context, reader.Value);
						break;
					case "minlabelspacing":
						MinLabelSpacingValue = new Dalronia.MathML.Length2(context, reader.Value);
						break;
				}
			}
		}

		protected override void ReadSuffix(Dalronia.Xml.MathEntityReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				// Reads until the closing mtable tag; each non-whitespace child becomes a row,
				// either as given or wrapped.
				while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.Equals("mtable")))
				{
					if (reader.NodeType != System.Xml.XmlNodeType.Whitespace)
					{
						// A child that CreateElement returns as null is skipped and adds nothing
						// to RowList.
						MathElement element = MathElement.CreateElement(reader, context);
						if (element == null)
							continue;
						if (element != null)
						{
							// Children of type 21 or 24 are stored unchanged as rows; only type 24
							// sets hasLabeledRow.
							if (element.Type == 21 || element.Type == 24)
							{
								RowList.Add(element);
								if (element.Type == 24)
								{
									hasLabeledRow = true;
								}
								continue;
							}
						}
						// Any other child gets its own new row: a TableCell (type 22) goes in
						// directly, and anything else is first put in a new cell, so a loose
						// element becomes a one-cell row.
						TableRow row = new TableRow(Context);

						if (element.Type == 22)
							row.Contents.Add(element);
						else
						{
							TableCell td = new TableCell(Context);
							td.Contents.Add(element);
							row.Contents.Add(td);
						}
						RowList.Add(row);
					}
				}

				// Runs only for a non-empty element, after all rows exist, because spans reach
				// into later rows.
				ExpandSpans();
			}
		}

		public VariantAttribute Align
		{
			get
			{
				// Lookup order for this and the similar getters below: the attribute value, then
				// the context style's value, then a default-constructed attribute. The result is
				// stored in the field, so later calls skip the lookup.
				if (this.AlignValue == null)
					AlignValue = this.context.Style.Align;
				if (AlignValue == null)
					AlignValue = new VariantAttribute(context);
				return AlignValue;
			}
			set
			{
				this.AlignValue = value;
			}
		}

		public RowAlignAttribute RowAlign
		{
			get
			{
				if (this.RowAlignValue == null)
					RowAlignValue = this.context.Style.RowAlign;
				if (RowAlignValue == null)
					RowAlignValue = new RowAlignAttribute(context);
				return RowAlignValue;
			}
			set
			{
				this.RowAlignValue = value;
			}
		}

		public ColumnAlignList ColumnAlign
		{
			get
			{
				if (this.ColumnAlignValue == null)
					ColumnAlignValue = this.context.Style.ColumnAlign;
				if (ColumnAlignValue == null)
					ColumnAlignValue = new ColumnAlignList(context);
				return ColumnAlignValue;
			}
			set
			{
				this.ColumnAlignValue = value;
			}
		}

		public SpaceSeparatedAttribute ColumnWidth
		{
			get
			{
				if (this.ColumnWidthValue == null)
					ColumnWidthValue = this.context.Style.ColumnWidth;
				if (ColumnWidthValue == null)
					ColumnWidthValue = new SpaceSeparatedAttribute(context);
				return ColumnWidthValue;
			}
			set
			{
				this.ColumnWidthValue = value;
			}
		}

		public Dalronia.MathML.AutoLength Width
		{
			get
			{
				// Width ignores the context style and falls straight to a default AutoLength.
				if (this.WidthValue == null)
					WidthValue = new Dalronia.MathML.AutoLength(context);
				return WidthValue;
			}
			set
			{
				this.WidthValue = value;
			}
		}

		public LengthListAttribute RowSpacing
		{
			get
			{
				if (this.RowSpacingValue == null)
					RowSpacingValue = this.context.Style.RowSpacing;
				if (RowSpacingValue == null)
					RowSpacingValue = new LengthListAttribute(context);
				return RowSpacingValue;
			}
			set
			{
				this.RowSpacingValue = value;
			}
		}

		public LengthList ColumnSpacing
		{
			get
			{
				if (this.ColumnSpacingValue == null)
					ColumnSpacingValue = this.context.Style.ColumnSpacing;
				if (ColumnSpacingValue == null)
					ColumnSpacingValue = new LengthList(context);
				return ColumnSpacingValue;
			}
			set
			{
				this.ColumnSpacingValue = value;
			}
		}

		public TokenList RowLines
		{
			get
			{
				if (this.RowLinesValue == null)
					RowLinesValue = this.context.Style.RowLines;
				if (RowLinesValue == null)
					RowLinesValue = new TokenList(context);
				return RowLinesValue;
			}
			set
			{
				this.RowLinesValue = value;
			}
		}

		public TokenList ColumnLines
		{
			get
			{
				if (this.ColumnLinesValue == null)
					ColumnLinesValue = this.context.Style.ColumnLines;
				if (ColumnLinesValue == null)
					ColumnLinesValue = new TokenList(context);
				return ColumnLinesValue;
			}
			set
			{
				this.ColumnLinesValue = value;
			}
		}

		public FrameStyleValue Frame
		{
			get
			{
				if (this.FrameValue == null)
					FrameValue = this.context.Style.Frame;
				if (FrameValue == null)
					FrameValue = new FrameStyleValue(context);
				return FrameValue;
			}
			set
			{
				this.FrameValue = value;
			}
		}

		public FrameSpacingValue FrameSpacing
		{
			get
			{
				if (this.FrameSpacingValue == null)
					FrameSpacingValue = this.context.Style.FrameSpacing;
				if (FrameSpacingValue == null)
					FrameSpacingValue = new FrameSpacingValue(context);
				return FrameSpacingValue;
			}
			set
			{
				this.FrameSpacingValue = value;
			}
		}

		public Dalronia.Xml.BooleanAttribute EqualRows
		{
			get
			{
				if (this.EqualRowsValue == null)
					EqualRowsValue = this.context.Style.EqualRows;
				if (EqualRowsValue == null)
					EqualRowsValue = new BooleanAttribute(context);
				return EqualRowsValue;
			}
			set
			{
				this.EqualRowsValue = value;
			}
		}

		public Dalronia.Xml.BooleanAttribute EqualColumns
		{
			get
			{
				if (this.EqualColumnsValue == null)
					EqualColumnsValue = this.context.Style.EqualColumns;
				if (EqualColumnsValue == null)
					EqualColumnsValue = new BooleanAttribute(context);
				return EqualColumnsValue;
			}
			set
			{
				this.EqualColumnsValue = value;
			}
		}

		/// <summary>
		/// Reads and writes DisplayStyleValue, which ReadPrefix fills from the displaystyle
		/// attribute and BindFields from Style.Background.
		/// </summary>
		public Dalronia.Xml.BooleanAttribute Background
		{
			get
			{
				if (this.DisplayStyleValue == null)
					DisplayStyleValue = this.context.Style.Background;
				if (DisplayStyleValue == null)
					DisplayStyleValue = new BooleanAttribute(context);
				return DisplayStyleValue;
			}
			set
			{
				this.DisplayStyleValue = value;
			}
		}

		public AccentAttribute Side
		{
			get
			{
				if (this.SideValue == null)
					SideValue = this.context.Style.Side;
				if (SideValue == null)
					SideValue = new AccentAttribute(context);
				return SideValue;
			}
			set
			{
				this.SideValue = value;
			}
		}

		public Length2 MinLabelSpacing
		{
			get
			{
				if (this.MinLabelSpacingValue == null)
					MinLabelSpacingValue = this.context.Style.MinLabelSpacing;
				if (MinLabelSpacingValue == null)
					MinLabelSpacingValue = new Dalronia.MathML.Length2(context, "0.8em");
				return MinLabelSpacingValue;
			}
			set
			{
				this.MinLabelSpacingValue = value;
			}
		}

		/// <summary>
		/// The same list that ExpandSpans edits in place, so callers see the padded grid with
		/// placeholders and null slots.
		/// </summary>
		public ArrayList Contents
		{
			get
			{
				return RowList;
			}
		}

		public bool HasLabeledRow
		{
			get
			{
				return hasLabeledRow;
			}
		}

		/// <summary>
		/// Each row's Contents grows while it is being scanned, so inserted nulls are visited and
		/// skipped (x stays -1). Placeholders are also visited, and they get their cell's column
		/// span padding in the later row.
		/// </summary>
		private void ExpandSpans()
		{
			for (int j = 0; j < RowList.Count; ++j)
			{
				TableRow row = RowList[j] as TableRow;
				for (int i = 0; i < row.Contents.Count; ++i)
				{
					int x = -1;
					TableCell td = row.Contents[i] as TableCell;
					if (td != null)
					{
						// process row and columns spans
						if (td.RowSpan.Value > 1)
						{
							// Example: a cell at row 0, index 1 with rowspan 3 puts a
							// SpanPlaceholder at index 1 in rows 1 and 2. A span past the last row
							// calls Decrement instead, and the loop bound re-reads RowSpan.Value
							// after that.
							for (int k = 1; k < td.RowSpan.Value; k++)
							{
								if ((k+j) < RowList.Count)
								{
									TableRow rowSpan = RowList[k+j] as TableRow;
									// A shorter later row is first padded with empty cells up to
									// index i, so the placeholder lands in the same column as its
									// cell.
									while (i >= rowSpan.Contents.Count)
										rowSpan.Contents.Add(new TableCell(Context));
									rowSpan.Contents.Insert(i, new SpanPlaceholder(td));
								}
								else
									td.RowSpan.Decrement();
							}
						}
						// Column span is handled for real cells and for placeholders; a null slot
						// leaves x at -1.
						x = td.ColumnSpan.Value;
					}
					else
					{
						SpanPlaceholder tdspan = row.Contents[i] as SpanPlaceholder;
						if (tdspan != null)
							x = tdspan.Cell.ColumnSpan.Value;
					}

					// Example: columnspan 3 at index 2 inserts nulls at 3 and 4, pushing later
					// entries right; near the row's end, the nulls are appended instead.
					if (x > 1)
					{
						for (int k = 1; k < x; k++)
						{
							if ((i+k) < row.Contents.Count)
								row.Contents.Insert(i+k, null);
							else
								row.Contents.Add(null);
						}
					}
				}
				// Measured after span expansion, so placeholders and null slots count as columns.
				if (row.Contents.Count > columnCount)
					columnCount = row.Contents.Count;
			}

			// Pads every row with empty cells so all rows have columnCount entries.
			for (int k = 0; k < RowList.Count; ++k)
			{
				TableRow row = RowList[k] as TableRow;
				while (row.Contents.Count < columnCount)
					row.Contents.Add(new TableCell(context));
			}

			// Adds one column on each side of the grid for labels, so columnCount grows by two.
			if(hasLabeledRow)
			{
				columnCount += 2;
				// columnwidth
				SpaceSeparatedAttribute widths = new SpaceSeparatedAttribute(context);
				widths.Values.Clear();
				widths.Values.AddRange(ColumnWidth.Values);
				ColumnWidthValue = widths;
				ColumnWidthValue.Values.Insert(0, new AutoFitLength(context, "fit"));
				ColumnWidthValue.Values.Add(new AutoFitLength(context, "fit"));
				while(ColumnWidthValue.Values.Count < columnCount)
				{
					// Fills by repeating the last given width before the trailing fit. For
					// example, widths [a] with 3 data columns go [fit,a,fit] to [fit,a,a,a,fit].
					ColumnWidthValue.Values.Insert(ColumnWidthValue.Values.Count-1, ColumnWidthValue.Values[ColumnWidthValue.Values.Count-2]);
				}
				// columnalign
				ColumnAlignList aligns = new ColumnAlignList(context);
				aligns.Values.Clear();
				aligns.Values.AddRange(ColumnAlign.Values);
				ColumnAlignValue = aligns;
				// The new first column gets 0 and the last gets 2. The padding loop repeats the
				// last data column's value, in the same way as the widths.
				ColumnAlign.Values.Insert(0, 0);
				ColumnAlign.Values.Add(2);
				while (ColumnAlign.Values.Count < columnCount)
				{
					ColumnAlign.Values.Insert(ColumnAlign.Values.Count-1, ColumnAlign.Values[ColumnAlign.Values.Count-2]);
				}
				
				// Each row gains two cells, one per side; only labeled rows put their Label into
				// one of them.
				for (int k = 0; k < RowList.Count; ++k)
				{
					if (RowList[k] is LabeledTableRow)
					{
						LabeledTableRow label = RowList[k] as LabeledTableRow;
					
						// When Side.Value is 0 or 2 the label goes in the first column, otherwise
						// in the last.
						if (Side.Value == 0 || Side.Value == 2)
						{
							label.Contents.Insert(0, label.Label);
							label.Contents.Add(new TableCell(context));
						}
						else
						{
							label.Contents.Insert(0, new TableCell(context));
							label.Contents.Add(label.Label);
						}
					}
					else
					{
						// Unlabeled rows get empty cells on both sides so every row keeps
						// columnCount entries.
						TableRow row = RowList[k] as TableRow;
						row.Contents.Insert(0, new TableCell(context));
						row.Contents.Add(new TableCell(context));
					}
				}
			}
		}

		public int ColumnCount
		{
			get
			{
				return columnCount;
			}
		}

		/// <summary>
		/// Copies the style's values into the fields first; ReadPrefix, which runs later, then
		/// replaces any that appear as attributes.
		/// </summary>
		protected override void BindFields()
		{
			base.BindFields();
			elementType = 20;
			AlignValue = context.Style.Align;
			ColumnWidthValue = context.Style.ColumnWidth;
			RowSpacingValue = context.Style.RowSpacing;
			ColumnSpacingValue = context.Style.ColumnSpacing;
			RowLinesValue = context.Style.RowLines;
			ColumnLinesValue = context.Style.ColumnLines;
			FrameValue = context.Style.Frame;
			FrameSpacingValue = context.Style.FrameSpacing;
			EqualRowsValue = context.Style.EqualRows;
			EqualColumnsValue = context.Style.EqualColumns;
			DisplayStyleValue = context.Style.Background;
			SideValue = context.Style.Side;
			MinLabelSpacingValue = context.Style.MinLabelSpacing;
			RowList = new ArrayList();
		}
	}

	/// <summary>
	/// Summary description for MTD.
	/// </summary>
	internal class TableCell : MathElement
	{
		/// <summary>
		/// Spans come from the rowspan and columnspan attributes or the style; ExpandSpans reads
		/// their Value and may Decrement the row span.
		/// </summary>
		protected SizeAttribute RowSpanValue;
		protected SizeAttribute ColumnSpanValue;
		protected RowAlignAttribute RowAlignValue;
		protected ColumnAlignList ColumnAlignValue;
		protected ArrayList CellContents;
		protected double HeightValue = 0;

		public TableCell(MathMlParser parser) : base(parser)
		{
		}

		public TableCell(MathMlParser parser, Dalronia.Xml.MathEntityReader reader) : base(parser, reader)
		{
		}

		protected override void ReadPrefix(Dalronia.Xml.MathEntityReader reader)
		{
			if (!reader.HasAttributes)
				return;
			base.ReadPrefix(reader);
			reader.MoveToElement();
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "rowspan":
						RowSpanValue = new SizeAttribute(context, reader.Value);
						break;
					case "columnspan":
						ColumnSpanValue = new SizeAttribute(context, reader.Value);
						break;
					case "rowalign":
						RowAlignValue = new RowAlignAttribute(context, reader.Value);
						break;
					case "columnalign":
						ColumnAlignValue = new ColumnAlignList(context, reader.Value);
						break;
				}
			}
		}

		/// <summary>
		/// After reading, Contents holds exactly one InferredRow that owns all the children; an
		/// empty mtd keeps an empty list.
		/// </summary>
		protected override void ReadSuffix(Dalronia.Xml.MathEntityReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				MathElement result;
				while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.Equals("mtd")))
				{
					if (reader.NodeType != System.Xml.XmlNodeType.Whitespace)
					{
						result = MathElement.CreateElement(reader, context);
						if(result != null)
							CellContents.Add(result);
					}
				}
				// The collected list becomes the inferred row's contents, and CellContents is
				// replaced by a new list holding only that row.
				InferredRow inferred = new InferredRow(Context);
				inferred.Contents = CellContents;
				CellContents = new ArrayList();
				CellContents.Add(inferred);
			}
		}

		public SizeAttribute RowSpan
		{
			get
			{
				// Same fallback as the table getters: attribute, then style, then a default
				// SizeAttribute, cached in the field.
				if (this.RowSpanValue == null)
					RowSpanValue = this.context.Style.RowSpan;
				if (RowSpanValue == null)
					RowSpanValue = new SizeAttribute(context);
				return RowSpanValue;
			}
			set
			{
				this.RowSpanValue = value;
			}
		}

		public SizeAttribute ColumnSpan
		{
			get
			{
				if (this.ColumnSpanValue == null)
					ColumnSpanValue = this.context.Style.ColumnSpan;
				if (ColumnSpanValue == null)
					ColumnSpanValue = new SizeAttribute(context);
				return ColumnSpanValue;
			}
			set
			{
				this.ColumnSpanValue = value;
			}
		}

		public RowAlignAttribute RowAlign
		{
			get
			{
				if (this.RowAlignValue == null)
					RowAlignValue = this.context.Style.RowAlign;
				if (RowAlignValue == null)
					RowAlignValue = new RowAlignAttribute(context);
				return RowAlignValue;
			}
			set
			{
				this.RowAlignValue = value;
			}
		}

		public ColumnAlignList ColumnAlign
		{
			get
			{
				if (this.ColumnAlignValue == null)
					ColumnAlignValue = this.context.Style.ColumnAlign;
				if (ColumnAlignValue == null)
					ColumnAlignValue = new ColumnAlignList(context);
				return ColumnAlignValue;
			}
			set
			{
				this.ColumnAlignValue = value;
			}
		}

		public ArrayList Contents
		{
			get
			{
				return CellContents;
			}
		}

		public double Height
		{
			get
			{
				return HeightValue;
			}
			set
			{
				HeightValue = value;
			}
		}

		protected override void BindFields()
		{
			base.BindFields();
			elementType = 22;
			// Style values are copied here, so attributes read afterwards in ReadPrefix take
			// precedence.
			RowSpanValue = context.Style.RowSpan;
			ColumnSpanValue = context.Style.ColumnSpan;
			RowAlignValue = context.Style.RowAlign;
			ColumnAlignValue = context.Style.ColumnAlign;
			CellContents = new ArrayList();
		}
	}

	/// <summary>
	/// Marks a grid slot covered by a cell spanning from an earlier row; Cell gives ExpandSpans the
	/// origin cell's column span.
	/// </summary>
	internal class SpanPlaceholder
	{
		public TableCell Cell;
		public SpanPlaceholder(TableCell cell)
		{
			Cell = cell;
		}
	}

}
