/*
 * Holds one mtd cell of a table: its row and column spans, its alignments, its child elements and
 * a settable Height. ReadAttributes overwrites the span and alignment fields that InitializeFields
 * preloaded from owner.Style, and any still null get a fallback on first property read. After a
 * non-empty mtd is read, Contents holds exactly one RowElement that wraps all the children. Cells
 * created without a reader, like the padding cells MathTable adds, start with an empty Contents
 * list.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;

using Dalronia.Xml;


namespace Dalronia.MathML {
		internal class MathTableCell: MathElement {

			protected n2ADD RowSpanValue;	/* rowspan */
			protected n2ADD ColumnSpanValue;	/* columnspan */
			protected RowAlignAttribute RowAlignValue;	/* rowalign */
			protected ColumnAlignAttribute ColumnAlignValue;	/* columnalign */
			protected ArrayList CellContents;
			protected double HeightValue;

			public MathTableCell(MathRoot root)
				: base(root) {
					;
			}

			public MathTableCell(MathRoot root, MathReader reader) 
				: base(root, reader) {

					;
			}

        protected override void ReadAttributes(MathReader reader) {
				// Without attributes the base reader is skipped too, and the style-derived values
				// stay.
				if (!reader.HasAttributes) {
					return;
				}

				base.ReadAttributes(reader);

				reader.MoveToElement();
				while (reader.MoveToNextAttribute ()) {
					switch (reader.Name) {
					case "rowspan":
						RowSpanValue = new n2ADD (owner, reader.Value);
						break;
					case "columnspan":
						ColumnSpanValue = new n2ADD (owner, reader.Value);
						break;
					case "rowalign":
						RowAlignValue = new RowAlignAttribute (owner, reader.Value);
						break;
					case "columnalign":
						ColumnAlignValue = new ColumnAlignAttribute (owner, reader.Value);
						break;
					}
				}
			}



        protected override void ReadChildren(MathReader reader) {
				if (!reader.IsEmptyElement) {
					MathElement element;

					// Collects every non-null child up to the closing mtd tag or end of input.
					// Whitespace nodes are skipped.
					while (reader.Read () && ((reader.NodeType != XmlNodeType.EndElement) || (!reader.LocalName.Equals ("mtd")))) {
						if (reader.NodeType == XmlNodeType.Whitespace) {
							continue;
						}

						element = MathElement.CreateElement (reader, owner);
						if (element != null) {
							CellContents.Add (element);
						}
					}

					// Moves the collected children into a new RowElement and makes that row the
					// cell's only content, so that e.g. three children become one row of three. An
					// empty mtd skips this and keeps an empty list.
					RowElement orow = new RowElement (Context);
					orow.Contents = CellContents;
					CellContents = new ArrayList ();
					CellContents.Add (orow);
				}

			}




			/* rowspan */
			public n2ADD RowSpan {
				// Explicit rowspan first, then owner.Style.RowSpan, then a new default n2ADD. The
				// found value is cached, so MathTable's Decrement calls act on this cached object.
				get {
					if (RowSpanValue == null) {
						RowSpanValue = owner.Style.RowSpan;
					}
					if (RowSpanValue == null) {
						RowSpanValue = new n2ADD (owner);
					}
					return RowSpanValue;
				}
				set {
					RowSpanValue = value;
				}
			}

			/* columnspan */
			public n2ADD ColumnSpan {
				get {
					if (ColumnSpanValue == null) {
						ColumnSpanValue = owner.Style.ColumnSpan;
					}

					if (ColumnSpanValue == null) {
						ColumnSpanValue = new n2ADD (owner);
					}
					return ColumnSpanValue;
				}
				set {
					ColumnSpanValue = value;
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

			public ArrayList Contents {
				get {
					return CellContents;
				}
			}

			public double Height {
				get {
					return HeightValue;
				}

				set {
					HeightValue = value;
				}
			}


        /// <summary>
        /// Sets n2BE9 after base initialization, preloads spans and alignments from owner.Style and
        /// creates the content list, which ReadChildren and MathTable both add to.
        /// </summary>
        protected override void InitializeFields() {
				base.InitializeFields();
				n2BE9 = 22;

				RowSpanValue = owner.Style.RowSpan;
				ColumnSpanValue = owner.Style.ColumnSpan;
				RowAlignValue = owner.Style.RowAlign;
				ColumnAlignValue = owner.Style.ColumnAlign;

				CellContents = new ArrayList ();			
			}

	}
}
