/*
 * Reads a w:pPrDefault element and stores the w:pPr found inside it on the reader as
 * paragraphContext, where later parsing can use it. The instance itself keeps no state.
 */
namespace Dalronia.WordML {
    using System.Xml;
    using System.Xml.Schema;
    internal class ParagraphDefaults  {
        public ParagraphDefaults() {
            Initialize();
        }
        public ParagraphDefaults(WordMlReader reader) {
            Initialize();
            ReadFromXml(reader);
        }
        protected void ReadFromXml(WordMlReader reader) {
            reader.MoveToElement(); 
            if (!(reader.IsEmptyElement))
                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !(reader.Name == "w:pPrDefault")))
                {
                    string elementName;
                    elementName=reader.Name; 
                    switch (elementName) {
                        case "w:pPr":
                        {
                            // Each w:pPr replaces the reader's paragraph context, so if several
                            // appear the last one wins.
                            reader.paragraphContext=new ParagraphProperties(reader); 
                            break;
                        }
                    }
                }
        }
        protected void Initialize() {
        }
    } 
}
