/*
 * Reads an mtr row into a list of cells plus row and column alignment. ReadPrefix takes the
 * rowalign and columnalign attributes. ReadSuffix wraps each child that is not already a Type 22
 * node in a new TableCell. The alignment getters fall back to the context style and then to a
 * fresh default. LabeledTableRow reuses the fields and Contents but replaces ReadSuffix.
 */
namespace Dalronia.MathML {
using System;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Dalronia;
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.PDF;


    internal class TableRow : MathElement {
        // Fields
        protected RowAlignAttribute    rowAlignValue;
        protected ColumnAlignList   columnAlignValue;
        protected ArrayList contentItems;


        // Constructor
        public TableRow (MathMlParser owner) : base (owner) {}
        public TableRow (MathMlParser owner, Dalronia.Xml.MathEntityReader source) : base (owner, source) {}


        // Reading
        protected override void ReadPrefix (Dalronia.Xml.MathEntityReader xmlReader) {
            // Without attributes, the base ReadPrefix is skipped too, leaving the alignment values
            // bound from the style in BindFields.
            if (! xmlReader.HasAttributes) return;
            base.ReadPrefix (xmlReader);

            xmlReader.MoveToElement ();
            while (xmlReader.MoveToNextAttribute ()) {
                // Other attribute names are ignored. A parsed value replaces the one copied from
                // the style in BindFields.
                switch (xmlReader.Name) {
                    case "rowalign":     rowAlignValue = new RowAlignAttribute    (this.context, xmlReader.Value); break;
                    case "columnalign":  columnAlignValue = new ColumnAlignList    (this.context, xmlReader.Value); break;
                }
            }
        }

        protected override void ReadSuffix (Dalronia.Xml.MathEntityReader xmlReader) {
            if (! xmlReader.IsEmptyElement) {
                while (xmlReader.Read ()) {
                    // If end of element - exit
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && xmlReader.LocalName.Equals ("mtr")) break;

                    // Skip whitespaces
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Whitespace) continue;

                    // Read and store
                    MathElement node = MathElement.CreateElement (xmlReader, this.context);
                    // Children that CreateElement could not build are dropped, so no null entries
                    // reach Contents.
                    if (node == null) continue;
                    if (node != null && node.Type == 22) {
                        contentItems.Add (node);
                    } else {
                        TableCell cell = new TableCell (this.Context);
                        cell.Contents.Add (node);
                        contentItems.Add (cell);
                    }
                }
            }
        }


        // Properties
        public RowAlignAttribute RowAlign {
            get {
                // If the field is null, the context style is tried and then a new default. The
                // result is stored, so later style changes no longer affect this row; ColumnAlign
                // works the same way.
                if (rowAlignValue == null)
                    rowAlignValue = context.Style.RowAlign;
                if (rowAlignValue == null)
                    rowAlignValue = new RowAlignAttribute(context);
                return rowAlignValue;
            }
            set {
                rowAlignValue = value;
            }
        }

        public ColumnAlignList ColumnAlign {
            get {
                if (columnAlignValue == null)
                    columnAlignValue = context.Style.ColumnAlign;
                if (columnAlignValue == null)
                    columnAlignValue = new ColumnAlignList(context);
                return columnAlignValue;
            }
            set {
                columnAlignValue = value;
            }
        }

        public ArrayList Contents {
            get {
                return contentItems;
            }
        }

        // Overrides
        protected override void BindFields () {
            base.BindFields ();
            this.elementType = 21;
            // Alignment is first copied from the current context style, and attributes read later
            // overwrite it.
            this.rowAlignValue = this.context.Style.RowAlign;
            this.columnAlignValue = this.context.Style.ColumnAlign;
            // ReadSuffix adds to this list without a null check, so it must exist before reading.
            this.contentItems = new ArrayList ();
        }
    }
}
