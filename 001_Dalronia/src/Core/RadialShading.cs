/*
 * Wraps a shading dictionary whose six Coords numbers are seen as two triples, StartCircle over
 * elements 0 to 2 and EndCircle over elements 3 to 5. Both triples sit on one shared cached number
 * array, so writing through either changes the same Coords data. Domain and the two Extend flags
 * are built lazily with defaults.
 */
using System;

namespace Dalronia.Core
{
    internal class RadialShading : ShadingBase {
        PdfGamma coords;
        ArrayTriple startCircle;
        ArrayTriple endCircle;
        PdfBooleanArray extend;

        public RadialShading(PdfDirectObject obj) : base(obj) {}

        /// <summary>
        /// Domain
        /// </summary>
        public override Dalronia.n0001.IntervalArray /* &domain */ Domain
        {
            get { 
                // Defaults to [0 1] on first read; the base Domain setter assigns into the object
                // returned here.
                if (domain == null) 
                    domain = new Dalronia.n0001.IntervalArray(new PdfGamma(Dictionary, "Domain", false, new Double[]{0, 1}));                    
                return domain;
            }
            set {
                if (value.Count != 1)                 
                    throw new ArgumentException("Domain for Type3 shading should be two-dimetional", "value"); 
                base.Domain = value;
            }
        }

        Dalronia.n0001.PdfNumberArray /* &coords */ CoordsArray
        {
            get { 
                if (coords == null) 
                {
                    // Defaults to six zeros, one group of three numbers for each circle.
                    coords = new PdfGamma(Dictionary, "Coords", false, new Double[]{0, 0, 0, 0, 0, 0});                    
                    if (Dictionary["Coords"] == null) coords[0] = 0; // center x1
                }
                return coords;
            }            
        }

        public Dalronia.n0001.TripleBase StartCircle // center1
        {
            get { 
                if (startCircle == null) 
                    startCircle = new ArrayTriple(/* &coords */ CoordsArray, 0);                    
                return startCircle;
            }
            set { 
                // Copies the values into the existing triple instead of replacing it, so they land
                // in the shared Coords array.
                StartCircle.Assign(value);            
            }
        }

        public Dalronia.n0001.TripleBase EndCircle // center2
        {
            get { 
                if (endCircle == null) 
                    endCircle = new ArrayTriple(/* &coords */ CoordsArray, 3);                    
                return endCircle;
            }
            set { 
                EndCircle.Assign(value);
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
            get { return /* &extend */ ExtendArray[0]; }
            set { /* &extend */ ExtendArray[0] = value; }
        }

        /// <summary>
        /// Extend[1]
        /// </summary>
        public Boolean ExtendEnd
        {
            get { return /* &extend */ ExtendArray[1]; }
            set { /* &extend */ ExtendArray[1] = value; }
        }
    }
}
