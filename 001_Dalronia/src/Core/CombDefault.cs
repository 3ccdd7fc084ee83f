/*
 * Builds circle annotations on top of a colored markup annotation that exposes its IC interior
 * color as three separate components. The three components share one cached array read lazily from
 * IC, and each setter writes that same array back, so setting Red and then Green fills two slots
 * of one entry. CircleAnnotation adds a cached BorderEffect over BE, a lazily built RD rectangle,
 * and a Create method that assembles a Circle dictionary through Resources.Get.
 */
using Dalronia.n0001;

namespace Dalronia.Core
{
    #region ColoredAnnotation
    internal class ColoredAnnotation : MarkupAnnotation
    {
        public ColoredAnnotation(PdfDictionary dictionary) : base(dictionary)
        {
        }

        /// <summary>
        /// Cache shared by InteriorRed, InteriorGreen and InteriorBlue; null means IC has not been
        /// read yet or is absent.
        /// </summary>
        private PdfArray interiorColor;
        public double InteriorRed
        {
            get
            {
                if(interiorColor==null)interiorColor=n0318["IC"]as PdfArray;
                if(interiorColor==null)return double.NaN;
                return (interiorColor[0] as PdfReal).n02AE;
            }
            set
            {
                // NaN clears the whole IC entry, not one slot: after InteriorGreen is set to NaN,
                // InteriorRed and InteriorBlue also read NaN.
                if(double.IsNaN(value))
                {
                    interiorColor=null;
                    n0318.Remove("IC");
                    return;
                }
                // A missing array is created with three slots before this component is written,
                // and the IC entry is reassigned on every call.
                if(interiorColor==null)interiorColor=PdfObjectFactory.n033D(3);
                interiorColor[0]=PdfObjectFactory.n03E3(value);
                n0318["IC"]=interiorColor;
            }
        }

        public double InteriorGreen
        {
            get
            {
                if(interiorColor==null)interiorColor=n0318["IC"]as PdfArray;
                if(interiorColor==null)return double.NaN;
                return (interiorColor[1] as PdfReal).n02AE;
            }
            set
            {
                if(double.IsNaN(value))
                {
                    interiorColor=null;
                    n0318.Remove("IC");
                    return;
                }
                if(interiorColor==null)interiorColor=PdfObjectFactory.n033D(3);
                interiorColor[1]=PdfObjectFactory.n03E3(value);
                n0318["IC"]=interiorColor;
            }
        }
        public double InteriorBlue
        {
            get
            {
                if(interiorColor==null)interiorColor=n0318["IC"]as PdfArray;
                if(interiorColor==null)return double.NaN;
                return (interiorColor[2] as PdfReal).n02AE;
            }
            set
            {
                if(double.IsNaN(value))
                {
                    interiorColor=null;
                    n0318.Remove("IC");
                    return;
                }
                if(interiorColor==null)interiorColor=PdfObjectFactory.n033D(3);
                interiorColor[2]=PdfObjectFactory.n03E3(value);
                n0318["IC"]=interiorColor;
            }
        }

    }

    #endregion

    #region CircleAnnotation
    internal class CircleAnnotation : ColoredAnnotation
    {
        public new const string CircleSubtype="Circle";
    
        private BorderEffect borderEffect;
        public BorderEffect BorderEffect
        {
		    get
		    {
                // Returns the cached wrapper; when BE is absent nothing is cached, so the next
                // read looks in the dictionary again.
                if(borderEffect!=null)return borderEffect;
                PdfDictionary d=n0318["BE"] as PdfDictionary;
                if(d==null)return null;
                borderEffect=new BorderEffect(d);
                return borderEffect;
            }
	
		    set
		    {
                // Stores the wrapper's dictionary under BE and caches the wrapper itself, so later
                // reads return this same object.
                n0318["BE"]=value.Dictionary;
                borderEffect=value;
            }
        }


        public CircleAnnotation(PdfDictionary dictionary) : base(dictionary)
        {
        }

        public static CircleAnnotation Create(Dalronia.n0001.Bounds bounds)
        {
            PdfDictionary d = PdfObjectFactory.n0333();
            d["Subtype"]=PdfObjectFactory.n0336(CircleSubtype);
            // Resources.Get builds the wrapper from the new dictionary whose Subtype is Circle;
            // the bounds go through n0079 before the dictionary is passed to n0787.
            CircleAnnotation c=Resources.Get(d,typeof(CircleAnnotation)) as CircleAnnotation;
            c.n0079=bounds;
            PdfObjectFactory.n0787(d);
            return c;
        }

		private ArrayRectangle rectDifference;       
        public Bounds RectDifference
		{
			get
			{
				if(rectDifference==null)
				{
                    PdfArray a=n0318["RD"] as PdfArray;
                    // Without an RD array the wrapper starts from four zeros; with one, a, c and
                    // the count 4 are passed to n3CC6.
                    double[] c=new double[4];           // default cords
                    if(a!=null)
                    PdfObjectFactory.n3CC6(a,0,4,c,0);        // else default values
                    rectDifference=new ArrayRectangle(n0318,"RD",c);

				}
				return rectDifference;
			}
			set
			{
				// Goes through the getter so the wrapper over RD exists before n0026 applies the
				// new bounds.
				RectDifference.n0026(value);
			}
		}
    }

    #endregion
}
