/*
 * Walks one ns0:RepeatingField element and hands each ns0:RepeatingFieldValue child, with both
 * writers, to RepeatingFieldValueConverter, which does all the output. Other children are skipped,
 * and nothing is written here directly.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Dalronia.WordML
{
    internal class RepeatingFieldConverter
    {
        public RepeatingFieldConverter(WordMlReader reader, FoWriter containerWriter, FoWriter writer)
        {
            ResetFields();
            ConvertRepeatingField(reader, containerWriter, writer);
        }

        protected void ConvertRepeatingField(WordMlReader reader, FoWriter containerWriter, FoWriter writer)
        {        
                reader.MoveToElement();
                // An empty ns0:RepeatingField has no children, so nothing is read or written for
                // it.
                if (!reader.IsEmptyElement)
                { 
                    // Stops at the first closing ns0:RepeatingField tag or at the end of input.
                    while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || 
                        !reader.Name.Equals("ns0:RepeatingField")))
                    {
                        switch (reader.Name)
                        {
                            case "ns0:RepeatingFieldValue":
                                new RepeatingFieldValueConverter(reader, containerWriter, writer);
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
