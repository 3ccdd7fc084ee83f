/*
 * Holds a row's table property exceptions, of which only the table borders are read. ReadXml reads
 * child nodes up to the closing w:tblPrEx and builds a TableBorders from each w:tblBorders, so a
 * later one replaces an earlier one; other children are skipped. Borders stay null when absent,
 * when the element is empty or when the constructor receives null.
 */
using System.Xml;

namespace Dalronia.WordML
{
    /// <summary>
    /// Описывает исключения свойств таблицы.
    /// В спецификации: CT_TblPrEx.
    /// 
    /// </summary>
    internal class TablePropertiesEx
    {
        /// <summary>
        /// Рамка для таблицы: top, left, bottom, right, insideH, insideV. 
        /// В спецификации: tblBorders.
        /// 
        /// </summary>
        private TableBorders tableBorders;

        public TablePropertiesEx()
        {
            Initialize();
        }

        public TablePropertiesEx(TableBorders tableBorders)
        {
            Initialize();

            if (tableBorders == null)
            {
                return;
            }

            this.tableBorders = tableBorders;
        }

        public TablePropertiesEx(WordMlReader reader)
        {
            Initialize();

            ReadXml(reader);
        }

        protected void ReadXml(WordMlReader reader)
        {
            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    // Stops at the element's own end tag; reaching the end of input also ends the
                    // loop.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("w:tblPrEx"))
                    {
                        break; // while
                    }

                    switch (reader.Name)
                    {
                        case "w:tblBorders":
                            tableBorders = new TableBorders(reader);
                            break;
                       
                    } // switch
                } // while
            }
        }

        public TableBorders GetTableBorders()
        {
            return tableBorders;
        }

        protected void Initialize()
        {
            tableBorders = null;
        }
    }
}
