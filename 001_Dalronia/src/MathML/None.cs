/*
 * Represents an empty placeholder, such as the padding MultiScripts appends to odd script lists.
 * ReadSuffix skips every node up to the closing none tag without storing anything, and BindFields
 * sets elementType 18.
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


    internal class None : MathElement {
        // Constructor
        public None (MathMlParser owner) : base (owner) {}
        public None (MathMlParser owner, Dalronia.Xml.MathEntityReader source) : base (owner, source) {}


        // Reading
        protected override void ReadSuffix (Dalronia.Xml.MathEntityReader xmlReader) {
            if (! xmlReader.IsEmptyElement) {
                // Child content is consumed and discarded, so the reader ends on the closing tag.
                while (xmlReader.Read ()) {
                    // If end of element - exit
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && xmlReader.LocalName.Equals ("none")) break;
                }
            }
        }

        protected override void BindFields () {
            base.BindFields ();
            this.elementType = 18;
        }
    }
}
