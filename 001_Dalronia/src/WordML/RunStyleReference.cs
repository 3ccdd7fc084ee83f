/*
 * Holds the style id named by a w:rStyle element's w:val attribute, or null when that attribute is
 * absent or empty.
 */
namespace Dalronia.WordML {
    using System.Xml.Schema;
    internal class RunStyleReference  {
        private string value; 
        public RunStyleReference() {
            Initialize();
        }
        /// <summary>
        /// Copying from null leaves the value null.
        /// </summary>
        public RunStyleReference(RunStyleReference runStyle) {
            Initialize();
            if (runStyle == null)
                return ; 
            value=runStyle.GetValue(); 
        }
        public RunStyleReference(WordMlReader reader) {
            Initialize();
            ReadFromXml(reader);
        }
        protected void ReadFromXml(WordMlReader reader) {
            if (reader.HasAttributes) {
                string attribute;
                attribute=null; 
                attribute=reader.GetAttribute("w:val"); 
                // An empty w:val is treated like a missing one, unlike StyleReference2, which
                // keeps an empty string.
                if (attribute != null && attribute.Length != 0)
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
