/*
 * Reads the text inside a w:binData element and records it in the reader's colorIndex under the
 * element's w:name attribute. After ReadBinData the reader sits on the closing w:binData tag, or
 * on the element itself when it is empty.
 */
using System;
using System.Xml;

namespace Dalronia.WordML
{

    internal class BinaryData2
    {
        private string data;

        public BinaryData2()
        {
            Reset();
        }

        public BinaryData2(WordMlReader reader)
        {
            Reset();
            
            ReadBinData(reader);
        }

        protected void ReadBinData(WordMlReader reader)
        {
            string name = null;
            if (reader.HasAttributes)
            {
                name = reader.GetAttribute("w:name");
            }
            
            // Moves back from any attribute to the element so that IsEmptyElement and Read act on
            // the element.
            reader.MoveToElement();
            
            if (!reader.IsEmptyElement)
            {
                while (reader.Read() &&
                        !( (reader.NodeType == XmlNodeType.EndElement) &&
                           (reader.Name.Equals("w:binData"))
                            ))
                {
                    if (XmlNodeType.CDATA == reader.NodeType ||
                        XmlNodeType.Text == reader.NodeType ||
                        XmlNodeType.SignificantWhitespace == reader.NodeType ||
                        XmlNodeType.Whitespace == reader.NodeType)
                    {
                        // ReadString joins adjacent text, CDATA and whitespace and stops at the
                        // next markup, often the closing tag; a later text run overwrites data
                        // rather than appending to it.
                        data = reader.ReadString();
                    }
                    
                    // Checked here because the loop's own Read would step past a closing tag that
                    // ReadString has already reached.
                    if (reader.NodeType == XmlNodeType.EndElement &&
                       (reader.Name.Equals("w:binData")))
                    {
                        break;
                    }
                }
            }
            // The first entry for a name wins. A missing name, or an element with no text, adds
            // nothing.
            if (name != null && data != null && !reader.colorIndex.Contains(name))
            {
                reader.colorIndex.Add(name, data);                      
            }
        }

        public string GetData()
        {
            return data;
        }

        public void SetData(string value)
        {
            data = value;
        }
        
        protected void Reset()
        {
            data = null;
        }
    }

} // namespace Dalronia.WordML
