/*
 * Holds a run's vertical position from w:vertAlign's w:val as baseline, super or sub. It starts at
 * baseline and falls back to baseline for unknown values.
 */
namespace Dalronia.WordML {
    using System.Xml.Schema;
    internal class VerticalAlignValue  {
        private string value; 
        public VerticalAlignValue() {
            Initialize();
        }
        public VerticalAlignValue(VerticalAlignValue verticalAlignment) {
            Initialize();
            if (verticalAlignment == null)
                return ; 
            value=verticalAlignment.GetValue(); 
        }
        public VerticalAlignValue(WordMlReader reader) {
            Initialize();
            ReadFromXml(reader);
        }
        protected void ReadFromXml(WordMlReader reader) {
            if (reader.HasAttributes) {
                string attribute;
                attribute=null; 
                attribute=reader.GetAttribute("w:val"); 
                if (attribute != null && attribute.Length != 0)
                {
                    // Long forms are shortened, so "superscript" and "super" both store "super".
                    if (attribute == "superscript")
                        attribute="super"; 
                    if (attribute == "subscript")
                        attribute="sub"; 
                    value=attribute; 
                }
                // A missing or empty w:val keeps baseline and passes this check silently. An
                // unknown value such as "raised" logs a warning and returns to baseline.
                if (value != "baseline" && value != "super" && value != "sub") {
                    reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unknown attributes value is used ","Dalronia.WordML",(object)ElementLocation.Create(reader,value)));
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
        /// <summary>
        /// The starting value is baseline, not null, so a default instance and a copy of null both
        /// read as baseline.
        /// </summary>
        protected void Initialize() {
            value="baseline"; 
        }
    } 
}
