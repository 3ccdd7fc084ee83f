/*
 * Reads an mmultiscripts element into a base expression and two script lists. The first non-null
 * child becomes Base. Later children go to preScripts (exposed as PreScripts2) until a
 * PrescriptsElement is met, and to postScripts after it. While the scripts are read,
 * context.Style.Background and Color are replaced, and they are set back after the loop. Each
 * non-empty list is padded with a None to an even length, so its entries can be taken in pairs.
 */
namespace Dalronia.MathML {
using System;
using System.Collections;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Dalronia;
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.PDF;


    internal class MultiScripts : MathElement {
        // Fields
        protected MathElement       firstScript;
        protected ArrayList postScripts;
        protected ArrayList preScripts;


        // Constructor
        public MultiScripts (MathMlParser owner) : base (owner) {}
        public MultiScripts (MathMlParser owner, Dalronia.Xml.MathEntityReader source) : base (owner, source) {}


        // Reading
        protected override void ReadPrefix (Dalronia.Xml.MathEntityReader xmlReader) {
            base.ReadPrefix (xmlReader);
        }

        protected override void ReadSuffix (Dalronia.Xml.MathEntityReader xmlReader) {
            if (! xmlReader.IsEmptyElement) {
                IntegerAttribute prevScriptLevel = null;
                BooleanAttribute prevDisplayStyle = null;
                // Turns true at the PrescriptsElement; that marker is not stored in either list.
                bool postscripts = false;

                while (xmlReader.Read ()) {
                    // If end of element - exit
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && xmlReader.LocalName.Equals ("mmultiscripts")) break;

                    // Skip whitespaces
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Whitespace) continue;

                    // Read and store
                    MathElement node = MathElement.CreateElement (xmlReader, this.context);
                    if (firstScript == null) {
                        firstScript = node;
                        if (firstScript != null) {
                            // The values are saved only once the base is known, so the style
                            // overrides below cover the script children and not the base itself.
                            prevScriptLevel = this.Color;
                            prevDisplayStyle = this.Background;
                            context.Style.Background = new Dalronia.Xml.BooleanAttribute ((XmlLoader)this.context, "false");
                            // Raises Color by one from this element's value; for example, a Color
                            // value of 0 is stored as 1.
                            context.Style.Color = new IntegerAttribute ((XmlLoader)this.context, (this.Color.Value + 1).ToString ());
                        }
                    } else if (! postscripts) {
                        if (node is PrescriptsElement) {
                            postscripts = true;
                        } else {
                            preScripts.Add (node);
                        }
                    } else {
                        postScripts.Add (node);
                    }
                }

                // Restores the saved values. If no base was found they are still null, and null is
                // assigned.
                context.Style.Background = prevDisplayStyle;
                context.Style.Color = prevScriptLevel;

                // An odd count gets a None appended: 3 scripts become 4, while an empty list stays
                // empty.
                if (this.preScripts.Count > 0 && (this.preScripts.Count & 1) == 1)
                    this.preScripts.Add (new None(this.context));
                if (this.postScripts.Count > 0 && (this.postScripts.Count & 1) == 1)
                    this.postScripts.Add (new None(this.context));
            }

            // A missing base, whether from an empty element or from no readable child, is only
            // logged as a warning, and reading still finishes.
            if (this.firstScript == null)
                this.Context.Log.Warnings.Add (new Dalronia.Core.Warning ("Empty mmultiscripts", "Dalronia.MathML", Dalronia.Xml.XmlErrorLocation.Create (this.Context)));
        }


        // Properties
        public MathElement Base {
            get {
                return firstScript;
            }
        }

        public ArrayList PostScripts {
            get {
                return postScripts;
            }
        }

        public ArrayList PreScripts2 {
            get {
                return preScripts;
            }
        }


        // Overrides
        protected override void BindFields () {
            base.BindFields ();
            this.elementType = 17;
            // Both lists are created here because ReadSuffix adds to them without a null check.
            this.postScripts = new ArrayList ();
            this.preScripts = new ArrayList ();
        }
    }
}
