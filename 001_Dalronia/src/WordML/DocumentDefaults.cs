/*
 * Reads the children of a w:docDefaults element, passing w:rPrDefault to RunDefaults and
 * w:pPrDefault to ParagraphDefaults. The objects built here are dropped. Their effect is the run
 * and paragraph properties they store on the reader, which later parsing can pick up.
 */
namespace Dalronia.WordML {
    using System.Xml;
    using System.Xml.Schema;
    internal class DocumentDefaults  {
        public DocumentDefaults() {
            Initialize();
        }
        public DocumentDefaults(WordMlReader reader) {
            Initialize();
            ReadFromXml(reader);
        }
        protected void ReadFromXml(WordMlReader reader) {
            reader.MoveToElement(); 
            // A self-closing element has no children to read. Otherwise reading stops at the
            // matching w:docDefaults end tag, since nested readers consume their own closing tags.
            if (!(reader.IsEmptyElement))
                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !(reader.Name == "w:docDefaults")))
                {
                    string elementName;
                    elementName=reader.Name; 
                    switch (elementName) {
                        case "w:rPrDefault":
                        {
                            new RunDefaults(reader); 
                            break;
                        }
                        case "w:pPrDefault":
                        {
                            new ParagraphDefaults(reader); 
                            break;
                        }
                    }
                }
        }
        protected void Initialize() {
        }
    } 
}
