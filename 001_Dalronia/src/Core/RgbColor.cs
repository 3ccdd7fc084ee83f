/*
 * Holds an RGB color as a three-number array, optionally bound to a key in a parent dictionary,
 * with an optional fourth element read as a DashArray. When bound, each setter writes the whole
 * array back under the key, so a color that did not exist yet appears in the dictionary on the
 * first write; an unbound color only changes its own array.
 */
using System;
using Dalronia.n0001;

namespace Dalronia.Core
{
    #region RgbColor

    internal class RgbColor
    {
        public RgbColor(PdfDictionary dictionary,string key)
        {
            // The entry may be absent; values then stays null and every component reads NaN until
            // a setter creates the array.
            values=dictionary[key] as PdfArray;
            this.dictionary=dictionary;
            this.key=key;
        }

        public RgbColor(double red,double green,double blue)
        {
            // No dictionary or key is set, so writes on this instance never reach any dictionary.
            values=PdfObjectFactory.n033D(3);
            values[0]=PdfObjectFactory.n03E3(red);
            values[1]=PdfObjectFactory.n03E3(green);
            values[2]=PdfObjectFactory.n03E3(blue);
        }


        public double Red
        {
            get
            {
                if(values==null)return double.NaN;
                return (values[0] as PdfReal).n02AE;
            }
            set
            {
                // A missing array is built from three zero numbers before this component is
                // written.
                if(values==null)values=PdfObjectFactory.n033D(false,new double[3]);
                values[0]=PdfObjectFactory.n03E3(value);
                if(dictionary!=null)dictionary[key]=values;
            }
        }


        public double Green
        {
            get
            {
                if(values==null)return double.NaN;
                return (values[1] as PdfReal).n02AE;
            }
            set
            {
                if(values==null)values=PdfObjectFactory.n033D(false,new double[3]);
                values[1]=PdfObjectFactory.n03E3(value);
                if(dictionary!=null)dictionary[key]=values;
            }
        }

        public double Blue
        {
            get
            {
                if(values==null)return double.NaN;
                return (values[2] as PdfReal).n02AE;
            }
            set
            {
                if(values==null)values=PdfObjectFactory.n033D(false,new double[3]);
                values[2]=PdfObjectFactory.n03E3(value);
                if(dictionary!=null)dictionary[key]=values;
            }
        }


        public DashArray ColorSpace
        {
            get
            {
                // Caches the wrapper; a fourth element that is missing or is not an array gives
                // null.
                if(colorSpace!=null)return colorSpace;
                if(values==null)return null;
                if(values.Count<4)return null;
                PdfArray m=values[3] as PdfArray;
                if(m==null)return null;                
                 colorSpace=new DashArray(m);
                return colorSpace;
            }
            set
            {
                // A four-slot array is created only when none exists; element 3 is then replaced
                // with an array built from value.
                if(values==null)values=PdfObjectFactory.n033D(4);
                colorSpace=value;
                values[3]=PdfObjectFactory.n033D(false,value);
                if(dictionary!=null)dictionary[key]=values;				
            }
        }


        public PdfArray Values
        {
            get
            {
                return values;
            }
            set
            {
                // Replaces the local array only; the dictionary receives it at the next component
                // setter.
                values=value;
            }
        }


        private PdfArray values;                      // 0,1,2+3
        private PdfDictionary dictionary;
        private string key;
        private DashArray colorSpace;
    }
    #endregion
}
