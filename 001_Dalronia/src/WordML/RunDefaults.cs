/*
 * Reads a w:rPrDefault element and stores the w:rPr inside it on the reader as runProperties,
 * which is its only result. The instance itself holds no state.
 */
namespace Dalronia.WordML {
    using System.Xml;
    using System.Xml.Schema;
    internal class RunDefaults  {
        public RunDefaults() {
            Initialize();
        }
        public RunDefaults(WordMlReader reader) {
            Initialize();
            ReadFromXml(reader);
        }
        protected void ReadFromXml(WordMlReader reader) {
            reader.MoveToElement(); 
            if (!(reader.IsEmptyElement))
                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !(reader.Name == "w:rPrDefault")))
                {
                    string elementName;
                    elementName=reader.Name; 
                    switch (elementName) {
                        case "w:rPr":
                        {
                            // Replaces any run properties already on the reader. If w:rPrDefault
                            // has no w:rPr child, the reader's value is left as it was.
                            reader.runProperties=new RunProperties(reader); 
                            break;
                        }
                    }
                }
        }
        protected void Initialize() {
        }
    } 
}
