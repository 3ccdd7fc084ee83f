/*
 * Holds the underline kind from a w:u element's w:val, narrowed to single, words, double or none.
 * Anything else is reset to null, and unsupported kinds also log a warning.
 */
namespace Dalronia.WordML {
    using System.Xml.Schema;
    internal class UnderlineValue  {
        private string value; 
        public UnderlineValue() {
            Initialize();
        }
        public UnderlineValue(UnderlineValue underline) {
            Initialize();
            if (underline == null)
                return ; 
            value=underline.GetValue(); 
        }
        public UnderlineValue(WordMlReader reader) {
            Initialize();
            ReadFromXml(reader);
        }
        protected void ReadFromXml(WordMlReader reader) {
            if (reader.HasAttributes) {
                string attribute;
                attribute=null; 
                attribute=reader.GetAttribute("w:val"); 
                if (attribute != null && attribute.Length != 0)
                    value=attribute; 
                // Thick underlines are kept as single ones.
                if (value == "thick")
                    value="single"; 
                // "nil" and "null" mean no underline and are dropped without a warning.
                if (value == "nil" || value == "null") {
                    Initialize();
                    return ; 
                }
                // Any other value logs a warning naming the element and the value, then resets to
                // null. This includes a w:u that has attributes but no usable w:val.
                if (value != "single" && value != "words" && value != "double" && value != "none") {
                    reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unsupported attributes value is used ","Dalronia.WordML",(object)ElementLocation.Create(reader,value)));
                    Initialize();
                }
            }
            reader.MoveToElement(); 
        }
        public string GetValue() {
            return value;
        }
        // Other names of GetValue, as the writers call them.
        public string GetState() { return GetValue(); }
        protected void Initialize() {
            value=null; 
        }
    } 
}
