/*
 * Holds one conditional override of a table style: its w:type plus the run, paragraph, table, row
 * and cell property sets nested in w:tblStylePr. The reader constructor first puts an empty
 * instance in every property field through Reset, then replaces those whose child elements appear.
 * The getters on a read instance therefore return objects, while the parameterless constructor
 * skips Reset and leaves every field null.
 */
using System;
using System.Xml;
using Dalronia.Core;

namespace Dalronia.WordML
{
    /// <summary>
    /// Conditional formatting override of a table style (w:tblStylePr).
    /// </summary>
    internal class TableStyleOverride
    {
        private string type;
        private WordML.RunProperties rPr;
        private WordML.ParagraphProperties pPr;
        private WordML.TableProperties tblPr;
        private WordML.TableRowProperties trPr;
        private WordML.TableCellProperties tcPr;

        //
        // Constructors
        //
        public TableStyleOverride()
        {
        }
        public TableStyleOverride(WordMlReader reader)
        {
            Reset();
            ReadXml(reader);
        }

        //
        // External functions
        //
        protected void ReadXml(WordMlReader reader)
        {
            if( reader.HasAttributes )
            {
                string _sw_p_w_type = null;
                _sw_p_w_type = reader.GetAttribute("w:type");
                // Unlike the other readers here, an empty w:type is stored as "" rather than
                // ignored. A missing attribute leaves type null.
                if( _sw_p_w_type != null )
                    type = _sw_p_w_type;
            }
            
            reader.MoveToElement();
            if( !reader.IsEmptyElement )
            {
                // Reads until the closing w:tblStylePr tag or the end of input. Each nested
                // property class parses from the reader positioned on its element, and unmatched
                // nodes fall through.
                while(reader.Read()
                    && (reader.NodeType != XmlNodeType.EndElement
                    || !reader.Name.Equals("w:tblStylePr")))
                {
                    switch(reader.Name)
                    {
                        case "w:rPr": 
                            rPr = new WordML.RunProperties(reader);
                            break;
                        case "w:pPr": 
                            pPr = new WordML.ParagraphProperties(reader);
                            break;
                        case "w:tblPr": 
                            tblPr = new WordML.TableProperties(reader);
                            break;
                        case "w:trPr": 
                            trPr = new WordML.TableRowProperties(reader);
                            break;
                        case "w:tcPr": 
                            tcPr = new WordML.TableCellProperties(reader);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Hides Object.GetType for callers holding a TableStyleOverride reference and returns the
        /// w:type string.
        /// </summary>
        public string GetType()
        {
            return type;
        }

        public RunProperties GetRunProperties()
        {
            return rPr;
        }
        
        public ParagraphProperties GetParagraphProperties()
        {
            return pPr;
        }
        
        public TableProperties GetTableProperties()
        {
            return tblPr;
        }
        
        public TableRowProperties GetRowProperties()
        {
            return trPr;
        }
        
        public TableCellProperties GetCellProperties()
        {
            return tcPr;
        }
        //
        //Internal functions
        //

        protected void Reset()
        {
            // Fills every property field with an empty object. type is not touched.
            trPr = new WordML.TableRowProperties();
            tcPr = new WordML.TableCellProperties();
            rPr = new WordML.RunProperties();
            pPr = new WordML.ParagraphProperties();
            tblPr = new WordML.TableProperties();

        }
    }
}
