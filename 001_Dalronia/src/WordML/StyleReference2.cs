/*
 * Holds the style id from a w:basedOn element's w:val attribute; Style2 reads it to find the
 * parent style.
 */
namespace Dalronia.WordML {
    using System.Xml.Schema;
    internal class StyleReference2  {
        private string value; 
        public StyleReference2() {
            Initialize();
        }
        public StyleReference2(StyleReference2 source) {
            Initialize();
            if (source == null)
                return ; 
            value=source.GetValue(); 
        }
        public StyleReference2(WordMlReader reader) {
            Initialize();
            ReadFromXml(reader);
        }
        protected void ReadFromXml(WordMlReader reader) {
            if (reader.HasAttributes) {
                string attribute;
                attribute=null; 
                attribute=reader.GetAttribute("w:val"); 
                // Unlike RunStyleReference, this stores an empty w:val as "". A style with an
                // empty w:val therefore gets basedOnId "" rather than null, and the resolve
                // methods still look up a parent under that id.
                if (attribute != null)
                    value=attribute; 
            }
            reader.MoveToElement(); 
        }
        public string GetValue() {
            return value;
        }
        protected void Initialize() {
            value=null; 
        }
    } 
}
