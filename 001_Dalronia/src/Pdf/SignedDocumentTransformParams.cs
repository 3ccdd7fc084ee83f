/*
 * Wraps a TransformParams dictionary. Its Document, Form and Signature sub-dictionaries are
 * exposed as ElementWrapper objects, built on first read and cached in fields. Msg is exposed as a
 * string and V as a version number.
 */
using Dalronia.Pdf;
using Dalronia.Transforms.Handlers;
namespace Dalronia.Pdf {
    internal class SignedDocumentTransformParams: ActionBase {
        /// <summary>
        /// Cached wrappers; null means not yet built, so the next read goes back to Dictionary.
        /// </summary>
        private ElementWrapper document;
        private ElementWrapper form;
        private ElementWrapper signature;
        public static ActionBase Factory(PdfDirectObject source) { return new SignedDocumentTransformParams(source); }
        public SignedDocumentTransformParams(PdfDirectObject source) : base(source) {}
        public string Type                  { get { return "TransformParams"; } }

        public ElementWrapper Document {
            get {
                // A cached wrapper wins, even if the Document entry in Dictionary has since
                // changed.
                if (document != null) return document;
                PdfDictionary dictionary = Dictionary["Document"] as PdfDictionary;
                // A missing or non-dictionary entry gives null and nothing is cached, so each
                // later read looks again.
                if (dictionary == null) return null;
                document = new ElementWrapper(dictionary, "Document", false);
                return document;
            }
            // Only replaces the cached wrapper; Dictionary is not written. Assigning null makes
            // the next read rebuild the wrapper from Dictionary.
            set { document = value; }
        }
        public ElementWrapper Form {
            get {
                if (form != null) return form;
                PdfDictionary dictionary = Dictionary["Form"] as PdfDictionary;
                if (dictionary == null) return null;
                form = new ElementWrapper(dictionary, "Form", false);
                return form;
            }
            set { form = value; }
        }
        public ElementWrapper Signature {
            get {
                if (signature != null) return signature;
                PdfDictionary dictionary = Dictionary["Signature"] as PdfDictionary;
                if (dictionary == null) return null;
                signature = new ElementWrapper(dictionary, "Signature", false);
                return signature;
            }
            set { signature = value; }
        }
        public string Message {
            get {
                // Msg reads as null when missing or not a PdfString.
                PdfString text = Dictionary["Msg"] as PdfString;
                return (text == null) ? null : text.Value;
            }
            set { Dictionary["Msg"] = PdfFactory.CreateString(value); }
        }
        public double Version {
            get {
                PdfInteger number = Dictionary["V"] as PdfInteger;
                // Defaults to 2.0 when V is missing or not a PdfInteger.
                return (number == null) ? 2.0 : number.Ratio;
            }
            set { Dictionary["V"] = PdfFactory.CreateReal(value); }
        }
    }
}
