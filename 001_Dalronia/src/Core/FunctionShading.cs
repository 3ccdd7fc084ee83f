/*
 * Wraps a shading dictionary with a one-entry Domain, a Coords array and a two-flag Extend array.
 * Each wrapper is created on first access and cached in a field, so later reads and writes go
 * through the same object over the dictionary entry.
 */
using System;

namespace Dalronia.Core
{
    internal class FunctionShading : ShadingBase {
        Dalronia.n0001.CoordinateArray coords;
        PdfBooleanArray extend;

        public FunctionShading(PdfDirectObject obj) : base(obj) {}

        /// <summary>
        /// Domain
        /// </summary>
        public override Dalronia.n0001.IntervalArray /* &domain */ Domain
        {
            get { 
                // Built with a default of [0 1] on first read; the setter below relies on this,
                // because ShadingBase's Domain setter assigns into whatever this getter returns.
                if (domain == null) 
                    domain = new Dalronia.n0001.IntervalArray(new PdfGamma(Dictionary, "Domain", false, new Double[]{0, 1}));                    
                return domain;
            }
            set {
                if (value.Count != 1)                 
                    throw new ArgumentException("Domain for Type1 shading should be one-dimetional", "value"); 
                base.Domain = value;
            }
        }

        public Dalronia.n0001.CoordinateArray Coords
        {
            get {
                if (coords == null)
                {
                    PdfArray array = (PdfArray)Dictionary["Coords"];
                    // When Coords is absent the getter returns null and leaves the field unset, so
                    // a later read looks the entry up again.
                    if (array != null)
                        coords = new Dalronia.n0001.CoordinateArray(new PdfGamma(array, array.Count));
                }
                return coords;
            }
            set { 
                // Reading Coords first picks up an existing array; only when none exists is a
                // wrapper over four default zeros created before the values are assigned into it.
                if (Coords == null)
                    coords = new Dalronia.n0001.CoordinateArray(new PdfGamma(Dictionary, "Coords", false, new Double[]{0, 0, 0, 0}));
                Coords.Assign(value);             
            }
        }

        Dalronia.n0001.BooleanArray /* &extend*/ ExtendArray
        {
            get { 
                if (extend == null) 
                    extend = new PdfBooleanArray(Dictionary, "Extend", false, new Boolean[]{false, false});                    
                return extend;
            }
        }

        /// <summary>
        /// Extend[0]
        /// </summary>
        public Boolean ExtendStart
        {
            get { return ExtendArray[0]; }
            set { ExtendArray[0] = value; }
        }

        /// <summary>
        /// Extend[1]
        /// </summary>
        public Boolean ExtendEnd
        {
            get { return ExtendArray[1]; }
            set { ExtendArray[1] = value; }
        }
    }
}
