/*
 * Wraps a free-form mesh shading dictionary and exposes its BitsPerFlag entry as an integer,
 * reading it straight from the dictionary and checking every value written to it.
 */
using System;
using Dalronia.Core;

namespace Dalronia.Core
{
    internal class FreeFormMeshShading : MeshShadingBase {
        public FreeFormMeshShading(PdfDirectObject obj) : base(obj) { }
        public Int32 BitsPerFlag {
            get { 
                // A missing entry, or one that is not a PdfInteger, reads as 0, which the setter
                // itself would never accept.
                PdfInteger kInt = Dictionary["BitsPerFlag"] as PdfInteger;
                if (kInt == null) return 0;
                return kInt.Value;
            }
            set { 
                if (value != 1 && value != 2 && value != 4 && value != 8 && value != 12 && value != 16 && value != 24 && value != 32) 
                    throw new ArgumentException("BitsPerFlag must be one of {1,2,4,8,12,16,24,32}", "value");
                Dictionary["BitsPerFlag"] = PdfObjectFactory.CreateInteger(value);
            }            
        }
    }
}
