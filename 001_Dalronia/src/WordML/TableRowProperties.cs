/*
 * Holds the properties of one table row, read from the children of a w:trPr element, and lets a
 * row fill its unset values from another set through MergeFrom. Initialize gives every field a
 * non-null default first, so getters return objects even for properties absent from the XML.
 * ReadXml replaces a field each time its child element appears and ignores unknown children. It
 * stops at the closing w:trPr, and an empty element keeps all defaults.
 */
using System.Xml;

namespace Dalronia.WordML
{
    /// <summary>
    /// Описывает строку таблицы. 
    /// В спецификации: CT_TrPr.
    /// 
    /// </summary>
    internal class TableRowProperties
    {
        /// <summary>
        /// HTML div, в котором хранится эта строка таблицы. В спецификации: divId.
        /// </summary>
        private OnOffValue divId;
        /// <summary>
        /// Число колонок с начала строки, не хранящихся в этой таблице. В спецификации: gridBefore.
        /// </summary>
        private OnOffValue gridBefore;
        /// <summary>
        /// Число колонок с конца строки, не хранящихся в таблице. В спецификации: gridAfter.
        /// </summary>
        private OnOffValue gridAfter;
        /// <summary>
        /// Предпочитаемая ширина первой ячейки в строке таблице. В спецификации: wBefore.
        /// </summary>
        private WidthValue wBefore;
        /// <summary>
        /// Предпочитаемая ширина последней ячейки в строке таблице. В спецификации: wAfter.
        /// </summary>
        private WidthValue wAfter;
        /// <summary>
        /// Запрещено ли разделять эту строку таблицы между страницами. В спецификации: cantSplit.
        /// </summary>
        private OnOffProperty cantSplit;
        /// <summary>
        /// Минимальная высота строки. В спецификации: trHeight.
        /// </summary>
        private RowHeight trHeight;
        /// <summary>
        /// Повторяется ли строка таблицы на всех страницах, на которых показывается таблица. В спецификации: tblHeader.
        /// </summary>
        private OnOffProperty tblHeader;
        /// <summary>
        /// Атрибуты строки таблицы cnfStyle. В спецификации: cnfStyle.
        /// </summary>
        private ValueHolder cnfStyle;
        /// <summary>
        /// Расстояние между ячейками в строке таблицы. В спецификации: tblCellSpacing.
        /// </summary>
        private WidthValue tblCellSpacing;

        /// <summary>
        /// Public instances built by Initialize, onFlag from OnOffProperty(1) and offFlag from the
        /// parameterless constructor.
        /// </summary>
        public OnOffProperty onFlag;
        public OnOffProperty offFlag;

        public TableRowProperties()
        {
            Initialize();
        }

        /// <summary>
        /// Wraps the first eight values of other in new objects of the same types; cnfStyle and
        /// tblCellSpacing keep their Initialize defaults. A null other leaves every default.
        /// </summary>
        public TableRowProperties(TableRowProperties other)
        {
            Initialize();

            if (other == null)
            {
                return;
            }

            divId = new OnOffValue(other.GetDivId());
            gridBefore = new OnOffValue(other.GetGridBefore());
            gridAfter = new OnOffValue(other.GetGridAfter());
            wBefore = new WidthValue(other.GetWBefore());
            wAfter = new WidthValue(other.GetWAfter());
            cantSplit = new OnOffProperty(other.GetCantSplit());
            trHeight = new RowHeight(other.GetTrHeight());
            tblHeader = new OnOffProperty(other.GetTblHeader());
        }

        public TableRowProperties(WordMlReader reader)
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
                    // Stops at the row's own end tag; reaching the end of input also ends the
                    // loop.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("w:trPr"))
                    {
                        break; // while
                    }

                    // Each case hands the reader to the child type, which reads its own
                    // attributes; a repeated child replaces the earlier value.
                    switch (reader.Name)
                    {
                        case "w:divId":
                            divId = new OnOffValue(reader);
                            break;
                        case "w:gridBefore":
                            gridBefore = new OnOffValue(reader);
                            break;
                        case "w:gridAfter":
                            gridAfter = new OnOffValue(reader);
                            break;
                        case "w:wBefore":
                            wBefore = new WidthValue(reader);
                            break;
                        case "w:wAfter":
                            wAfter = new WidthValue(reader);
                            break;
                        case "w:cantSplit":
                            cantSplit = new OnOffProperty(reader);
                            break;
                        case "w:trHeight":
                            trHeight = new RowHeight(reader);
                            break;
                        case "w:tblHeader":
                            tblHeader = new OnOffProperty(reader);
                            break;
                        case "w:cnfStyle":
                            cnfStyle = new ValueHolder(reader);
                            break;
                        case "w:tblCellSpacing":
                            tblCellSpacing = new WidthValue(reader);
                            break;
                    } // switch
                } // while
            }
            
        }
    
        public OnOffValue GetDivId()
        {
            return divId;
        }

        public OnOffValue GetGridBefore()
        {
            return gridBefore;
        }

        public OnOffValue GetGridAfter()
        {
            return gridAfter;
        }

        public WidthValue GetWBefore()
        {
            return wBefore;
        }

        public WidthValue GetWAfter()
        {
            return wAfter;
        }

        public OnOffProperty GetCantSplit()
        {
            return cantSplit;
        }

        public RowHeight GetTrHeight()
        {
            return trHeight;
        }

        public OnOffProperty GetTblHeader()
        {
            return tblHeader;
        }

        public ValueHolder GetCnfStyle()
        {
            return cnfStyle;
        }

        public WidthValue GetTblCellSpacing()
        {
            return tblCellSpacing;
        }

        /// <summary>
        /// Fills only fields that are null here, so a value already present, including an
        /// Initialize default, takes priority. Values taken from other are shared with it, not
        /// copied.
        /// </summary>
        public void MergeFrom(TableRowProperties other)
        {
            if (other == null)
            {
                return;
            }

            if (divId == null)
            {
                divId = other.GetDivId();
            }

            if (gridBefore == null)
            {
                gridBefore = other.GetGridBefore();
            }

            if (gridAfter == null)
            {
                gridAfter = other.GetGridAfter();
            }

            if (wBefore == null)
            {
                wBefore = other.GetWBefore();
            }

            if (wAfter == null)
            {
                wAfter = other.GetWAfter();
            }

            if (cantSplit == null)
            {
                cantSplit = other.GetCantSplit();
            }

            if (trHeight == null)
            {
                trHeight = other.GetTrHeight();
            }

            if (tblHeader == null)
            {
                tblHeader = other.GetTblHeader();
            }

            if (cnfStyle == null)
            {
                cnfStyle = other.GetCnfStyle();
            }

            // Spacing counts as unset when null or when it yields no calc expression; it is then
            // replaced by other's, which may itself yield none.
            if (tblCellSpacing == null || tblCellSpacing.ToCalcExpression() == null)
            {
                tblCellSpacing = other.GetTblCellSpacing();
            }
        }

        /// <summary>
        /// Every field gets a non-null default: divId and the grid counts as OnOffValue("0"), the
        /// widths as parameterless WidthValue, and the flags, height and cnfStyle as their
        /// parameterless forms, so the height starts at "0pt" with no rule.
        /// </summary>
        protected void Initialize()
        {
            divId = new OnOffValue("0");
            gridBefore = new OnOffValue("0");
            gridAfter = new OnOffValue("0");
            wBefore = new WidthValue();
            wAfter = new WidthValue();
            cantSplit = new OnOffProperty();
            trHeight = new RowHeight();
            tblHeader = new OnOffProperty();
            cnfStyle = new ValueHolder();
            tblCellSpacing = new WidthValue();

            onFlag = new OnOffProperty(1);
            offFlag = new OnOffProperty();
        }
    }
}
