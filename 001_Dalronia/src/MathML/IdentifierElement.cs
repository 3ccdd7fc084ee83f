/*
 * Parses an mi token: ReadText collects its content up to the closing tag. A result of exactly one
 * character with no font style set gets an italic FontStyleAttribute. BindFields runs the base
 * setup and then tags the element with tokenKind 1.
 */
namespace Dalronia.MathML {
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Dalronia;
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.PDF;


    internal class IdentifierElement : AttributeHelper {
        // Constructor
        public IdentifierElement (MathMlParser owner) : base (owner) {}
        public IdentifierElement (MathMlParser owner, Dalronia.Xml.MathEntityReader source) : base (owner, source) {}


        // Reading
        protected override void ReadSuffix (Dalronia.Xml.MathEntityReader xmlReader) {
            ReadText (xmlReader, "mi");

            // If no font style is given and it's just one character, then it's a variable
            if (this.text.Length == 1 && this.FontStyle.IsUnknown) this.FontStyle = new FontStyleAttribute(context, "italic");
        }

        protected override void BindFields () {
            base.BindFields ();
            this.tokenKind = 1;
        }
    }
}
