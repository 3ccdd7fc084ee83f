/*
 * Wraps a PDF border dictionary holding the W width, S style and D dash entries, built either from
 * explicit values or attached to an annotation. The annotation constructor leaves the dictionary
 * null, so every getter falls back to a default (width 1, Solid style, no dashes) until the first
 * setter creates the dictionary. Owner links the wrapper back into the annotation's BorderStyle,
 * so the two objects refer to each other.
 */
using System;
using Dalronia.n0001;

namespace Dalronia.Core
{
    #region BorderDictionary

    internal class BorderDictionary
	{

	
        /// <summary>
        /// Type is set to Border first; the three setters that follow then find the dictionary
        /// already present and add their entries to it.
        /// </summary>
        public BorderDictionary(double width,BorderStyle style,double[] dashes)
        {
            // W,S,D
            dictionary=PdfObjectFactory.n0333();
            dictionary["Type"]=PdfObjectFactory.n0336("Border");
            Style=style; 
            Width=width;
            Dashes=dashes;
        }
   
        public BorderDictionary(PdfAnnotation annotation)
        {
             owner=annotation;
        }

	
		// An array of numbers specifying the lengths of dashes and gaps in the border in points;
		public	double[] Dashes
		{
			get
            {
                if(dictionary==null)return null;
                PdfArray a=dictionary["D"] as PdfArray;
                if(a==null)return null;
     
                // Each entry is copied into a new array, so changing the returned array leaves the
                // D entry untouched.
                double[] d=new double[a.Count];         // create the dash field
                for(int i=0;i<a.Count;i++)
                d[i]=(a[i] as PdfNumber).n02AE;
                return d;
            }
			set
            {   
                // A fresh array replaces D entirely: dashes {3,2} give a D of two numbers, and an
                // empty input array writes an empty D.
                PdfArray a=PdfObjectFactory.n033D();                   // create the dash array               
				for(int i=0;i<value.Length;i++)
                a[i]=PdfObjectFactory.n03E3(value[i]);         
                if(dictionary==null)dictionary=PdfObjectFactory.n0333();
                dictionary["D"]=a;
            }
		}


        public PdfDictionary Dictionary
        {
            get
            {
                return dictionary;
            }
        }

        public PdfAnnotation Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner=value;
                // Assigning the annotation also sets its BorderStyle to this wrapper, so both
                // sides stay linked.
                owner.BorderStyle=this;
            }
        }

        public double Width
        {
            get
            {
                // A missing dictionary or a missing W entry both read as width 1.
                if(dictionary==null)return 1;
                PdfNumber n=Dictionary["W"] as PdfNumber;
                if(n==null)return 1;
                return n.n02AE;                        
            }
            set
            {    
                if(dictionary==null)dictionary=PdfObjectFactory.n0333();         
				Dictionary["W"]=PDF.n02F0(value);
            }
        }


        public BorderStyle Style
        {
            get
            {
                if(Dictionary==null)return BorderStyle.Solid;
                PdfName n=Dictionary["S"] as PdfName;
                if(n==null)return BorderStyle.Solid;
                switch(n.Value)
                {
                    case "S":   return BorderStyle.Solid;
                    case "D":   return BorderStyle.Dashed;
                    case "B":   return BorderStyle.Dotted;
                    case "I":   return BorderStyle.Inset;
                    case "U":   return BorderStyle.Underline;   
                }
                return BorderStyle.Solid;
            }
            set
            {
                if(dictionary==null)dictionary=PdfObjectFactory.n0333();
                // Starts at S, so a value outside the five cases is written as Solid.
                string s="S";
                switch(value)
                {
                    case BorderStyle.Solid:    s="S";break;
                    case BorderStyle.Dashed:   s="D";break;
                    case BorderStyle.Dotted: s="B";break;
                    case BorderStyle.Inset:    s="I";break;
                    case BorderStyle.Underline: s="U";break;
                }
                dictionary["S"]=PDF.n0388(s);  
            }
        }   


        private PdfDictionary dictionary;
        private PdfAnnotation owner;
	}
  #endregion

}
