/*
 * Holds a size in half-points, read from the w:val attribute of an element such as w:sz or w:kern.
 * It keeps both the raw count and a size expression. IsDefault tells a fallback size supplied by
 * the program from one read in the document, and both RunProperties merges rely on that flag.
 */
namespace Dalronia.WordML {
    using System.Xml.Schema;
    internal class HalfPointSize  {
        private string value; 
        private string rawValue; 
        public bool IsDefault; 
        public HalfPointSize() {
            Initialize();
        }
        public HalfPointSize(HalfPointSize fontSize) {
            Initialize();
            if (fontSize == null)
                return ; 
            value=fontSize.GetValue(); 
            rawValue=fontSize.GetRawValue(); 
            IsDefault=fontSize.IsDefault; 
        }
        /// <summary>
        /// Builds a fallback size. For example, "20" gives the expression "20*0.5pt" and the raw
        /// value "20", marked IsDefault so that any size read from the document takes priority.
        /// </summary>
        public HalfPointSize(string halfPoints) {
            IsDefault=true ;
            value=halfPoints + "*0.5pt";
            rawValue=halfPoints; 
        }
        public HalfPointSize(WordMlReader reader) {
            Initialize();
            ReadFromXml(reader);
        }
        protected void ReadFromXml(WordMlReader reader) {
            if (reader.HasAttributes) {
                string attribute;
                attribute=null; 
                attribute=reader.GetAttribute("w:val"); 
                // A missing or empty w:val leaves both values null and IsDefault true. A value of
                // "24" gives "24*0.5pt", which is 12 points.
                if (attribute != null && attribute.Length != 0)
                {
                    IsDefault=false ;
                    value=attribute + "*0.5pt";
                    rawValue=attribute; 
                }
            }
            reader.MoveToElement(); 
        }
        public string GetValue() {
            return value;
        }
        public string GetRawValue() {
            return rawValue;
        }
        // Other names: the size expression, and the half-point count as read.
        public string GetState() { return GetValue(); }
        public string GetIntValue() { return GetRawValue(); }
        protected void Initialize() {
            value=null; 
            rawValue=null; 
            IsDefault=true; 
        }
    } 
}
