using System;
using Dalronia.n0001;

namespace Dalronia.Core
{
    #region BorderEffect

    internal class BorderEffect
	{

        public PdfDictionary Dictionary
        {
            get
            {
                return dictionary;
            }
            set
            {
                dictionary=value;
            }
        }

        public BorderEffect(PdfDictionary dictionary)
        {
            this.dictionary=dictionary;
        }

        public SpacingKind Effect
		{
			get
			{    
                PdfName n= dictionary["S"] as PdfName;
                if(n==null)return SpacingKind.Single;
                switch(n.Value)
                {
                    case "S":return SpacingKind.Single;
                    case "C":return SpacingKind.Double;
                }
                // An absent S reads as Single, but a name other than S or C throws instead of
                // falling back.
                throw new Exception("Unknown border effect");
			}
			set
			{      
                // Defaults to S, so any SpacingKind value other than the two cases is stored as
                // Single.
                string s="S";
                switch(value)
                {
                    case SpacingKind.Single:   s="S";break;
                    case SpacingKind.Double:  s="C";break;                  
                }
                dictionary["S"]=PdfObjectFactory.n0336(s);
            }
		}


		public int Intensity
		{
			get
			{
                PdfNumber n=dictionary["I"] as PdfNumber;
                if(n==null)return 0;
                return n.n02AF;			
            }
			set
			{
                dictionary["I"]=PdfObjectFactory.n033B(value);
            }
		}

        private PdfDictionary dictionary;
    }

    #endregion

}
