/*
 * Wraps a transform parameters dictionary with Document, Form and Signature sub-dictionaries, a
 * Msg string and a version number V. Each sub-dictionary is wrapped in an ArrayView on its first
 * read and cached; the setters only replace that cached view and do not write the dictionary. Msg
 * and V go to the dictionary on every access.
 */
using System;

namespace Dalronia.Core
{
    internal class SignatureTransformParams : PdfWrapper {
        public static PdfWrapper Factory(PdfDirectObject obj) { return new SignatureTransformParams(obj);  }
        
        public SignatureTransformParams(PdfDirectObject obj) :base(obj) {}

        /// <summary>
        /// Always this fixed name, whatever the dictionary holds.
        /// </summary>
        public string Type {  get { return "TransformParams"; } }

        ArrayView document;
        public ArrayView Document {
            get { 
                // A cached view is returned even if the Document entry has changed since; when the
                // entry is absent or not a dictionary nothing is cached, so the next read looks
                // again.
                if (document != null) return document;
                PdfDictionary dict = Dictionary["Document"] as PdfDictionary;
                if (dict == null) return null;                
                document = new ArrayView(dict, "Document", false);
                return document; 
            }
            set { document = value; }
        }

        ArrayView form;
        public ArrayView Form {
            get { 
                if (form != null) return form;
                PdfDictionary dict = Dictionary["Form"] as PdfDictionary;
                if (dict == null) return null;                
                form = new ArrayView(dict, "Form", false);
                return form; 
            }
            set { form = value; }
        }

        ArrayView signature;
        public ArrayView Signature {
            get { 
                if (signature != null) return signature;
                PdfDictionary dict = Dictionary["Signature"] as PdfDictionary;
                if (dict == null) return null;                
                signature = new ArrayView(dict, "Signature", false);
                return signature; 
            }
            set { signature = value; }
        }

        public string Message {
            get { 
                PdfString kStr = Dictionary["Msg"] as PdfString;
                if (kStr == null) return null;                
                return kStr.Value;                
            }
            set { Dictionary["Msg"] = PdfObjectFactory.CreateString(value); }
        }

        public Double Version {
            get { 
                PdfReal kFix = Dictionary["V"] as PdfReal;
                // A missing or non-real V reads as 2.
                return kFix == null ? 2 : kFix.Value;
            }
            set { Dictionary["V"] = PdfObjectFactory.CreateReal(value); }
        }
    }    
}
