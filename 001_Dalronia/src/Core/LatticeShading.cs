/*
 * Wraps a lattice shading dictionary and exposes its VerticesPerRow entry, returning 0 when the
 * entry is missing or is not an integer.
 */
using System;

namespace Dalronia.Core
{
    internal class LatticeShading : MeshShadingBase {
        public LatticeShading(PdfDirectObject obj) : base(obj) { }

        public Int32 VerticesPerRow {
            get { 
                PdfInteger kInt = Dictionary["VerticesPerRow"] as PdfInteger;
                if (kInt == null) return 0;
                return kInt.Value;
            }
            set { 
                // Values of 2 or less are rejected, so 3 is the smallest count accepted.
                if (value <= 2)  throw new ArgumentException("VerticesPerRow must be greater than 2", "value");
                Dictionary["VerticesPerRow"] = PdfObjectFactory.CreateInteger(value);
            }
        }
    }
}
