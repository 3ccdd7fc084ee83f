/*
 * Parses an mn token: ReadText gathers its content up to the closing tag with no further
 * adjustment, and BindFields marks it with tokenKind 2 after the shared base setup.
 */
namespace Dalronia.MathML {
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Dalronia;
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.PDF;


    internal class NumberElement : AttributeHelper {
        // Constructor
        public NumberElement (MathMlParser owner) : base (owner) {}
        public NumberElement (MathMlParser owner, Dalronia.Xml.MathEntityReader source) : base (owner, source) {}


        // Reading
        protected override void ReadSuffix (Dalronia.Xml.MathEntityReader xmlReader) {
            ReadText (xmlReader, "mn");
        }

        protected override void BindFields () {
            base.BindFields ();
            this.tokenKind = 2;
        }
    }
}
