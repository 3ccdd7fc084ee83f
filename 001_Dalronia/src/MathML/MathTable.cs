/*
 * Reads an mtable element into a list of rows, then normalises them into a rectangular grid.
 * ReadChildren keeps row elements as they are and wraps any other child into a row of one cell,
 * then calls BuildGrid once every row is known. BuildGrid copies row-spanning cells into later
 * rows as CellSpanReference entries, reserves null slots for column spans, pads every row to the
 * widest one and, when a labeled row exists, adds a label column on both sides. InitializeFields
 * preloads most attribute fields from owner.Style, explicit attributes then overwrite them, and
 * the properties fill any field still null on first read.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;

using Dalronia.Xml;


namespace Dalronia.MathML {
internal class MathTable: MathElement {

		protected AlignAttribute AlignValue = null;		/* align */
		protected RowAlignAttribute RowAlignValue = null;		/* rowalign */
		protected ColumnAlignAttribute ColumnAlignValue = null;		/* columnalign */
		protected ReferenceListAttribute ColumnWidthValue = null;		/* columnwidth */
		protected AutoLengthAttribute WidthValue = null;		/* width */
		protected LengthListAttribute RowSpacingValue = null;		/* rowspacing */
		protected ColumnSpacingAttribute ColumnSpacingValue = null;		/* columnspacing */
		protected TokenListAttribute RowLinesValue = null;		/* rowlines */
		protected TokenListAttribute ColumnLinesValue = null;		/* columnlines */
		protected LineStyleAttribute FrameValue = null;		/* frame */
		protected SpacePairAttribute FrameSpacingValue = null;		/* framespacing */
		protected n2BF0Attribute EqualRowsValue = null;		/* equalrows */
		protected n2BF0Attribute EqualColumnsValue = null;		/* equalcolumns */
		protected n2BF0Attribute DisplayStyleValue = null;		/* displaystyle */
		protected SideAttribute SideValue = null;		/* side */
		protected SpaceLengthAttribute MinLabelSpacingValue = null;		/* minlabelspacing */
		/// <summary>
		/// Row elements in document order. After BuildGrid every row holds ColumnCount slots, each
		/// a cell, a CellSpanReference or null.
		/// </summary>
		protected ArrayList Rows = null;

		private bool hasLabeledRow;
		private int columnCount;

			public MathTable(MathRoot root)
				: base(root)
			{
			}

			public MathTable(MathRoot root, MathReader reader)
				: base(root, reader)
			{
			}


        /// <summary>
        /// Without attributes the base reader is skipped too, so the values preloaded by
        /// InitializeFields stay in place.
        /// </summary>
        protected override void ReadAttributes(MathReader reader) {
			if (!reader.HasAttributes) {
				return;
			}

			base.ReadAttributes(reader);

			reader.MoveToElement();
			while (reader.MoveToNextAttribute()) {
				switch (reader.Name) {
				case "align":
					AlignValue = new AlignAttribute (owner, reader.Value);
					break;
				case "rowalign":
					RowAlignValue = new RowAlignAttribute (owner, reader.Value);
					break;
				case "columnalign":
					ColumnAlignValue = new ColumnAlignAttribute (owner, reader.Value);
					break;
				case "columnwidth":
					ColumnWidthValue = new ReferenceListAttribute (owner, reader.Value);
					break;
				case "width":
					WidthValue = new AutoLengthAttribute (owner, reader.Value);
					break;
				case "rowspacing":
					RowSpacingValue = new LengthListAttribute (owner, reader.Value);
					break;
				case "columnspacing":
					ColumnSpacingValue = new ColumnSpacingAttribute (owner, reader.Value);
					break;
				case "rowlines":
					RowLinesValue = new TokenListAttribute (owner, reader.Value);
					break;
				case "columnlines":
					ColumnLinesValue = new TokenListAttribute (owner, reader.Value);
					break;
				case "frame":
					FrameValue = new LineStyleAttribute (owner, reader.Value);
					break;
				case "framespacing":
					FrameSpacingValue = new SpacePairAttribute (owner, reader.Value);
					break;
				case "equalrows":
					EqualRowsValue = new n2BF0Attribute (owner, reader.Value);
					break;
				case "equalcolumns":
					EqualColumnsValue = new n2BF0Attribute (owner, reader.Value);
					break;
				case "displaystyle":
					DisplayStyleValue = new n2BF0Attribute (owner, reader.Value);
					break;
				case "side":
					SideValue = new SideAttribute (owner, reader.Value);
					break;
				case "minlabelspacing":
					MinLabelSpacingValue = new SpaceLengthAttribute (owner, reader.Value);
					break;
				}
			}
		}



        protected override void ReadChildren(MathReader reader) {

			if (!reader.IsEmptyElement) {
				MathElement element;

				// Runs to the closing mtable tag or end of input. Whitespace nodes and children
				// for which CreateElement returns null are skipped.
				while (reader.Read () && ((reader.NodeType != XmlNodeType.EndElement) || (!reader.LocalName.Equals ("mtable")))) {
					if (reader.NodeType == XmlNodeType.Whitespace) {
						continue;
					}

					element = MathElement.CreateElement (reader, owner);
					if (element == null) {
						continue;
					}

					if (element != null) {
						// Types 21 and 24 are taken as rows as they are. Type 24 also marks the
						// table as labeled, so BuildGrid adds label columns.
						if ((element.Type == 21) || (element.Type == 24)) {

							Rows.Add (element);

							if (element.Type == 24) {
								hasLabeledRow = true;
							}
							continue;
						}
					}

					// Any other child becomes a one-slot row of its own. A type 22 element goes in
					// directly, and anything else is first wrapped in a new MathTableCell.
					TableElement msr = new TableElement (Context);
					if (element.Type == 22) {

						msr.Contents.Add (element);
					} else {
						MathTableCell mtd = new MathTableCell (Context);
						mtd.Contents.Add (element);

						msr.Contents.Add (mtd);
					}

					Rows.Add (msr);
				}

				// BuildGrid must wait until all rows are read, because a row span writes into the
				// rows below it.
				BuildGrid ();
			}
		}




			/* align */
			public AlignAttribute Align {
				// Same pattern as the other attribute properties: an explicit value wins, then
				// owner.Style's value, then a new default. The result is cached in the field, so a
				// later style change is not seen.
				get {
					if (AlignValue == null) {
						AlignValue = owner.Style.Align;
					}
					if (AlignValue == null) {
						AlignValue = new AlignAttribute (owner);
					}
					return AlignValue;
				}
				set {
					AlignValue = value;
				}
			}

			/* rowalign */
			public RowAlignAttribute RowAlign {
				get {
					if (RowAlignValue == null) {
						RowAlignValue = owner.Style.RowAlign;
					}
					if (RowAlignValue == null) {
						RowAlignValue = new RowAlignAttribute (owner);
					}
					return RowAlignValue;
				}
				set {
					RowAlignValue = value;
				}
			}

			/* columnalign */
			public ColumnAlignAttribute ColumnAlign {
				get {
					if (ColumnAlignValue == null) {
						ColumnAlignValue = owner.Style.ColumnAlign;
					}
					if (ColumnAlignValue == null) {
						ColumnAlignValue = new ColumnAlignAttribute (owner);
					}
					return ColumnAlignValue;
				}
				set {
					ColumnAlignValue = value;
				}
			}

			/* columnwidth */
			public ReferenceListAttribute ColumnWidth {
				get {
					if (ColumnWidthValue == null) {
						ColumnWidthValue = owner.Style.ColumnWidth;
					}

					if (ColumnWidthValue == null) {
						ColumnWidthValue = new ReferenceListAttribute (owner);
					}
					return ColumnWidthValue;
				}
				set {
					ColumnWidthValue = value;
				}
			}

			/* width */
			public AutoLengthAttribute Width {
				// Width has no style fallback. Without a width attribute it is a fresh default
				// AutoLengthAttribute.
				get {
					if (WidthValue == null) {
						WidthValue = new AutoLengthAttribute (owner);
					}
					return WidthValue;
				}
				set {
					WidthValue = value;
				}
			}

			/* rowspacing */
			public LengthListAttribute RowSpacing {
				get {
					if (RowSpacingValue == null) {
						RowSpacingValue = owner.Style.RowSpacing;
					}

					if (RowSpacingValue == null) {
						RowSpacingValue = new LengthListAttribute (owner);
					}
					return RowSpacingValue;
				}
				set {
					RowSpacingValue = value;
				}
			}

			/* columnspacing */
			public ColumnSpacingAttribute ColumnSpacing {
				get {
					if (ColumnSpacingValue == null) {
						ColumnSpacingValue = owner.Style.ColumnSpacing;
					}
					if (ColumnSpacingValue == null) {
						ColumnSpacingValue = new ColumnSpacingAttribute (owner);
					}
					return ColumnSpacingValue;
				}
				set {
					ColumnSpacingValue = value;
				}
			}

			/* rowlines */
			public TokenListAttribute RowLines {
				get {
					if (RowLinesValue == null) {
						RowLinesValue = owner.Style.RowLines;
					}
					if (RowLinesValue == null) {
						RowLinesValue = new TokenListAttribute (owner);
					}
					return RowLinesValue;
				}
				set {
					RowLinesValue = value;
				}
			}

			/* columnlines */
			public TokenListAttribute ColumnLines {
				get {
					if (ColumnLinesValue == null) {
						ColumnLinesValue = owner.Style.ColumnLines;
					}

					if (ColumnLinesValue == null) {
						ColumnLinesValue = new TokenListAttribute (owner);
					}
					return ColumnLinesValue;
				}
				set {
					ColumnLinesValue = value;
				}
			}

			/* frame */
			public LineStyleAttribute Frame {
				get {
					if (FrameValue == null) {
						FrameValue = owner.Style.Frame;
					}

					if (FrameValue == null) {
						FrameValue = new LineStyleAttribute (owner);
					}
					return FrameValue;
				}
				set {
					FrameValue = value;
				}
			}

			/* framespacing */
			public SpacePairAttribute FrameSpacing {
				get {
					if (FrameSpacingValue == null) {
						FrameSpacingValue = owner.Style.FrameSpacing;
					}
					if (FrameSpacingValue == null) {
						FrameSpacingValue = new SpacePairAttribute (owner);
					}
					return FrameSpacingValue;
				}
				set {
					FrameSpacingValue = value;
				}
			}

			/* equalrows */
			public n2BF0Attribute EqualRows {
				get {
					if (EqualRowsValue == null) {
						EqualRowsValue = owner.Style.EqualRows;
					}
					if (EqualRowsValue == null) {
						EqualRowsValue = new n2BF0Attribute (owner);
					}
					return EqualRowsValue;
				}
				set {
					EqualRowsValue = value;
				}
			}

			/* equalcolumns */
			public n2BF0Attribute EqualColumns {
				get {
					if (EqualColumnsValue == null) {
						EqualColumnsValue = owner.Style.EqualColumns;
					}
					if (EqualColumnsValue == null) {
						EqualColumnsValue = new n2BF0Attribute (owner);
					}
					return EqualColumnsValue;
				}
				set {
					EqualColumnsValue = value;
				}
			}

			/* displaystyle */
			public n2BF0Attribute Stretchy {
				// Backed by DisplayStyleValue, the field set from the displaystyle attribute, with
				// owner.Style.Stretchy as its fallback.
				get {
					if (DisplayStyleValue == null) {
						DisplayStyleValue = owner.Style.Stretchy;
					}
					if (DisplayStyleValue == null) {
						DisplayStyleValue = new n2BF0Attribute (owner);
					}
					return DisplayStyleValue;
				}
				set {
					DisplayStyleValue = value;
				}
			}

			/* side */
			public SideAttribute Side {
				get {
					if (SideValue == null) {
						SideValue = owner.Style.Side;
					}
					if (SideValue == null) {
						SideValue = new SideAttribute (owner);
					}
					return SideValue;
				}
				set {
					SideValue = value;
				}
			}

			/* minlabelspacing */
			public SpaceLengthAttribute MinLabelSpacing {
				get {
					if (MinLabelSpacingValue == null) {
						MinLabelSpacingValue = owner.Style.MinLabelSpacing;
					}

					if (MinLabelSpacingValue == null) {
						// With neither attribute nor style value, the minimum label spacing
						// defaults to 0.8em.
						MinLabelSpacingValue = new SpaceLengthAttribute (owner, "0.8em");
					}
					return MinLabelSpacingValue;
				}
				set {
					MinLabelSpacingValue = value;
				}
			}

			public ArrayList Contents {
				get {
					return Rows;
				}
			}

			public bool HasLabeledRow {
				get {
					return hasLabeledRow;
				}
			}

			/// <summary>
			/// Works row by row, top to bottom. Spans are written into rows that are visited later,
			/// and those rows then treat the inserted references like cells. columnCount becomes
			/// the longest row, every row is padded to it, and labeled tables get one extra column
			/// per side.
			/// </summary>
			private void BuildGrid () {
				int i, j;

				for (i = 0; i < Rows.Count; i++) {
					TableElement msr = Rows[i] as TableElement;

					for (j = 0; j < msr.Contents.Count; j++) {
						MathTableCell mtd = msr.Contents[j] as MathTableCell;
						int n = -1;

						if (mtd != null) {
							// Places a CellSpanReference at the same index j in each following row
							// the span covers, first padding that row with empty cells up to j+1
							// entries. For example, if row i+1 is empty and j is 1, padding gives
							// [empty, empty] and the insert gives [empty, ref, empty].
							if (mtd.RowSpan.Value > 1) {
								for (int k = 1; k < mtd.RowSpan.Value; k++) {
									if ((k + i) < Rows.Count) {
										TableElement msr2 = Rows[k + i] as TableElement;
										while (j >= msr2.Contents.Count) {
											msr2.Contents.Add (new MathTableCell (Context));
										}
										msr2.Contents.Insert (j, new CellSpanReference (mtd));
									} else {
										// A span reaching past the last row calls Decrement on the
										// cell's RowSpan once for each missing row. For example,
										// rowspan 3 on the second-to-last row decrements once.
										mtd.RowSpan.Decrement ();
									}
								}
							}

							n = mtd.ColumnSpan.Value;
						} else {
							// A span reference carries its cell's column span, so a cell spanning
							// both rows and columns reserves its whole block in every row it
							// covers.
							CellSpanReference refmtd = msr.Contents[j] as CellSpanReference;

							if (refmtd != null) {
								n = refmtd.Cell.ColumnSpan.Value;
							}
						}

						// Reserves n-1 null slots right after the cell, e.g. [A(columnspan 2), B]
						// becomes [A, null, B]. The loop then visits those nulls, which get n = -1
						// and add nothing.
						if (n > 1) {
							for (int k = 1; k < n; k++) {
								if ((j + k) < msr.Contents.Count) {
									msr.Contents.Insert (j + k, null);
								} else {
									msr.Contents.Add (null);
								}
							}
						}
					}

					// columnCount keeps the longest expanded row seen so far, counting spans and
					// null slots.
					if (msr.Contents.Count > columnCount) {
						columnCount = msr.Contents.Count;
					}
				}

				for (i = 0; i < Rows.Count; i++) {
					TableElement msr = Rows[i] as TableElement;

					// Shorter rows are filled at the end with new empty cells, so every row has
					// columnCount slots.
					while (msr.Contents.Count < columnCount) {
						msr.Contents.Add (new MathTableCell (owner));
					}
				}



				// Any labeled row makes every row gain a label slot on each side, hence two more
				// columns.
				if (hasLabeledRow) {
					columnCount += 2;

					// Copies the widths into a new list before extending it, so the list object
					// ColumnWidthValue pointed to, possibly the one from owner.Style, is left
					// unchanged.
					ReferenceListAttribute widths = new ReferenceListAttribute (owner);
					widths.Values.Clear ();
					foreach (object v in ColumnWidthValue.Values) {
						widths.Values.Add (v);
					}
					ColumnWidthValue = widths;

					// Puts fit at both ends, then repeats the last inner entry before the trailing
					// fit until the list is long enough. For example, [auto] with columnCount 5
					// becomes [fit, auto, fit], then [fit, auto, auto, auto, fit].
					ColumnWidthValue.Values.Insert (0, new ReferenceValue (owner, "fit"));
					ColumnWidthValue.Values.Add (new ReferenceValue (owner, "fit"));
					while (ColumnWidthValue.Values.Count < columnCount) {
						ColumnWidthValue.Values.Insert (ColumnWidthValue.Values.Count-1, ColumnWidthValue.Values[ColumnWidthValue.Values.Count - 2]);
					}

					// Column alignments get the same copy-then-extend through the ColumnAlign
					// property, so its style fallback applies. The value 0 goes in front, 2 goes
					// at the end, and the last inner value is repeated up to columnCount.
					ColumnAlignAttribute aligns = new ColumnAlignAttribute (owner);
					aligns.Values.Clear ();
					foreach (object v in ColumnAlign.Values) {
						aligns.Values.Add (v);
					}
					ColumnAlignValue = aligns;

					ColumnAlign.Values.Insert (0, 0);
					ColumnAlign.Values.Add (2);
					while (ColumnAlign.Values.Count < columnCount) {
						ColumnAlign.Values.Insert (ColumnAlign.Values.Count-1, ColumnAlign.Values[ColumnAlign.Values.Count - 2]);
					}

					for (i = 0; i < Rows.Count; i++) {
						LabeledTableRowElement st = Rows[i] as LabeledTableRowElement;
						if (st != null) {
							// When Side.Value is 0 or 2, st.n2C74 fills the first slot and an
							// empty cell the last. Otherwise the order is reversed. Unlabeled rows
							// get empty cells on both sides.
							if ((Side.Value == 0) || (Side.Value == 2)) {
								st.Contents.Insert (0, st.n2C74);
								st.Contents.Add (new MathTableCell (owner));
							} else {
								st.Contents.Insert (0, new MathTableCell (owner));
								st.Contents.Add (st.n2C74);
							}
						} else {
							TableElement msru = Rows[i] as TableElement;
							msru.Contents.Insert (0, new MathTableCell (owner));
							msru.Contents.Add (new MathTableCell (owner));
						}
					}
				}
			}

			public int ColumnCount {
				get {
					return columnCount;
				}
			}


        /// <summary>
        /// Runs before any attribute is read. It preloads fields from owner.Style so that explicit
        /// attributes only need to overwrite them. RowAlign, ColumnAlign and Width are not
        /// preloaded and use their property fallbacks instead. Rows is created here, and
        /// ReadChildren depends on it.
        /// </summary>
        protected override void InitializeFields() {
			base.InitializeFields();
			n2BE9 = 20;

			AlignValue = owner.Style.Align;

			ColumnWidthValue = owner.Style.ColumnWidth;
			RowSpacingValue = owner.Style.RowSpacing;
			ColumnSpacingValue = owner.Style.ColumnSpacing;
			RowLinesValue = owner.Style.RowLines;
			ColumnLinesValue = owner.Style.ColumnLines;
			FrameValue = owner.Style.Frame;
			FrameSpacingValue = owner.Style.FrameSpacing;

			EqualRowsValue = owner.Style.EqualRows;
			EqualColumnsValue = owner.Style.EqualColumns;
			DisplayStyleValue = owner.Style.Stretchy;
			SideValue = owner.Style.Side;
			MinLabelSpacingValue = owner.Style.MinLabelSpacing;

			Rows = new ArrayList();
		}

	}
}
