/*
 * Walks one ns0:RepeatingFieldValue element and passes each node named r, with both writers, to
 * RunParser. Everything else inside the value is skipped, and nothing is written here directly.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Dalronia.WordML
{
    internal class RepeatingFieldValueConverter
    {

        public RepeatingFieldValueConverter(WordMlReader reader, FoWriter containerWriter, FoWriter writer)
        {
            ResetFields();
            ConvertRepeatingFieldValue(reader, containerWriter, writer);
        }

        protected void ConvertRepeatingFieldValue(WordMlReader reader, FoWriter containerWriter, FoWriter writer)
        {        
                reader.MoveToElement();
                // An empty element has no children, so nothing is read for it.
                if (!reader.IsEmptyElement)
                { 
                    while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || 
                        !reader.Name.Equals("ns0:RepeatingFieldValue")))
                    {
                        switch (reader.Name) 
                        {
                            // The match is on the bare name r, so a prefixed name such as w:r does
                            // not reach RunParser here.
                            case "r":
                                new RunParser(reader, containerWriter, writer);
                                break;
                            default:
        	                    break;
                       }
                    }
                }
               
        }

        protected void ResetFields()
        {

        }
    }
}
