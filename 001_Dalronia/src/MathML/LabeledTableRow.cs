/*
 * Reads an mlabeledtr row, reusing TableRow's attribute reading, Contents list and alignment
 * properties. ReadSuffix replaces the base loop: the first non-null child becomes Label, and every
 * later child is appended to the inherited contentItems, so the label never appears in Contents.
 */
namespace Dalronia.MathML {
using System;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Dalronia;
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.PDF;


    // The class just like matrix rows, but has a label
    internal class LabeledTableRow : TableRow {
        // Fields
        private TableCell label;


        // Constructor
        public LabeledTableRow (MathMlParser owner) : base (owner) {}
        public LabeledTableRow (MathMlParser owner, Dalronia.Xml.MathEntityReader source) : base (owner, source) {}


        // Reading
        protected override void ReadSuffix (Dalronia.Xml.MathEntityReader xmlReader) {
            if (! xmlReader.IsEmptyElement) {
                // Stays set until the first non-null child is seen. Null results from
                // CreateElement are skipped without clearing it, so the label is the first real
                // child.
                bool triggerLabel = true;
                while (xmlReader.Read ()) {
                    // If end of element - exit
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && xmlReader.LocalName.Equals ("mlabeledtr")) break;

                    // Skip whitespaces
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Whitespace) continue;

                    // Read and store
                    MathElement node = MathElement.CreateElement (xmlReader, this.context);
                    if (node != null) {
                        if (triggerLabel) {
                            // A child whose Type is not 22 is wrapped in a new TableCell, so Label
                            // and the Contents entries hold cells rather than bare children.
                            if (node.Type != 22) {
                                this.label = new TableCell (this.context);
                                this.label.Contents.Add (node);
                            } else {
                                this.label = node as TableCell;
                            }
                            triggerLabel = false;
                        } else if (node.Type == 22) {
                            contentItems.Add (node);
                        } else {
                            TableCell cell = new TableCell (this.Context);
                            cell.Contents.Add (node);
                            contentItems.Add (cell);
                        }
                    }
                }
            }
        }


        // Properties
        public TableCell Label {
            get {
                return label;
            }
        }

        // Overrides
        protected override void BindFields () {
            base.BindFields ();
            // Runs after base.BindFields and overwrites the row's elementType of 21 with 24.
            this.elementType = 24;
        }
    }
}
