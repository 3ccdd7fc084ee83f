/*
 * Wraps a transform parameters dictionary, reading and writing its P entry as a UiTarget and its V
 * entry as a number, with a default when either entry is absent.
 */
using System;

namespace Dalronia.Core
{
    internal class TransformParams : PdfWrapper {
        public static PdfWrapper Factory(PdfDirectObject obj) { return new TransformParams(obj);  }
        
        public TransformParams(PdfDirectObject obj) :base(obj) {}

        public string Type {  get { return "TransformParams"; } }

        public UiTarget Permission {
            get { 
                PdfInteger kInt = Dictionary["P"] as PdfInteger;
                // An absent or non-integer P reads as Console; any other integer is cast to
                // UiTarget as it is.
                if (kInt == null) return /* default */  UiTarget.Console;                          
                return (UiTarget) kInt.Value;                
            }
            set { Dictionary["P"] = PdfObjectFactory.CreateInteger((Int32) value); }
        }

        public Double Version {
            get { 
                PdfReal kFix = Dictionary["V"] as PdfReal;
                // A missing or non-real V reads as 1.
                return kFix == null ? 1 : kFix.Value;
            }
            set { Dictionary["V"] = PdfObjectFactory.CreateReal(value); }
        }
    }    
}
