/*
 * Builds a WordprocessingML tcPr element for one table cell from a row's binary cell records and
 * writes it to the XmlWriter passed to the constructor. Process walks the row's items in order.
 * Each record kind either writes straight into the shared tcPr, tcMar and tcBorders nodes, or
 * updates fields (width, unit type, four border specs) that become XML after the loop. The final
 * width is then compared with the table grid columns to derive a gridSpan, and the assembled tcPr
 * is written out. Records that carry a begin/end cell range apply only when maxCellIndex falls
 * inside that range.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using Dalronia.Office.Records;
using Serialization.Writers;
using Toolkit.Core.Files;

namespace App.Documents
{
    /// <summary>
    /// The three container nodes are created once in the constructor and never cleared, so each
    /// call to Process appends to the same tcPr.
    /// </summary>
    public class TableCellWriter : CellWriterBase, IRecordVisitor<TableRowData>
    {
        private const string WordMlNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// minCellIndex picks the starting column in tableGrid for the span calculation.
        /// maxCellIndex picks which cell's properties and start offsets are used, and which ranged
        /// records apply.
        /// </summary>
        private int minCellIndex;
        private int maxCellIndex;

        private XmlElement tcPrNode;
        private XmlElement tcMarNode;
        private XmlElement tcBordersNode;
        private List<short> tableGrid;
        private short[] cellStarts;
        /// <summary>
        /// Width and unit type start from the nxRow_Cell record and are replaced by any matching
        /// nxColWidth record that comes later; whichever appears last in the item list wins.
        /// </summary>
        private short cellWidth;
        private CellFormatting.WidthType tableWidthUnitType;
        private CellFormat nextColCellProps;

        /// <summary>
        /// Set by nxCellMar records; a side left null gets no element under tcBorders.
        /// </summary>
        private BorderSpec border_top;
        private BorderSpec border_left;
        private BorderSpec border_bottom;
        private BorderSpec border_right;

        private int gridSpan;
        /// <summary>
        /// Number of grid columns the cell covers, valid after Process has run; it is 1 unless the
        /// cell width exceeds the column at minCellIndex.
        /// </summary>
        public int GridSpan
        {
            get 
            {
                return gridSpan; 
            }
        }

        /// <summary>
        /// Maps the raw alignment byte to a vAlign value; any byte outside 0 to 2 is written as its
        /// decimal number, so 3 gives "3".
        /// </summary>
        private string Format(VerticalAlign alVert)
        {
            switch (alVert)
            {
                case VerticalAlign.Top: return "top";
                case VerticalAlign.Center: return "center";
                case VerticalAlign.Bottom: return "bottom";
            }
            return ((int)alVert).ToString();
        }

        public TableCellWriter(XmlWriter xw, List<short> tableGrid, int minCellIndex, int maxCellIndex)
            : base(xw)
        {
            tcPrNode = document.CreateElement("w", "tcPr", WordMlNamespace);
            tcMarNode = document.CreateElement("w", "tcMar", WordMlNamespace);
            tcBordersNode = document.CreateElement("w", "tcBorders", WordMlNamespace);

            this.minCellIndex = minCellIndex;
            this.tableGrid = tableGrid;
            this.maxCellIndex = maxCellIndex;
        }

        #region IRecordVisitor<TableRowData> Members

        public void Process(TableRowData tmpBlk)
        {
            int i;
            CellRecord itm;

            // The switch only breaks or continues and nothing follows it in the loop, so a record
            // outside the cell's range just moves on to the next item. Items are handled in list
            // order, which decides the winner when several records set the same value.
            for (i = 0; i < tmpBlk.items.Count; i++)
            {
                itm = tmpBlk.items[i];
                switch (itm.type)
                {
                    case CellRecord.CellRecordKind.nxRow_Cell:
                        CellGrid asc = new CellGrid(itm.data);
                        cellStarts = asc.cellStarts;
                        // Properties are read for the cell at maxCellIndex, so the record must
                        // list at least maxCellIndex + 1 cells.
                        nextColCellProps = asc.cellProps[maxCellIndex];

                        WriteVal
                        (
                            tcPrNode, "textDirection",
                            CellFormatting.FormatTextDirection(nextColCellProps.Alignment),
                            false
                        );

                        if (nextColCellProps.Border == CellFormatting.VerticalMerge.Continue)
                            WriteVal(tcPrNode, "vMerge", "continue", false);
                        else if (nextColCellProps.Border == CellFormatting.VerticalMerge.Restart)
                            WriteVal(tcPrNode, "vMerge", "restart", false);

                        WriteVal(tcPrNode, "vAlign", CellFormatting.FormatVerticalAlignment(nextColCellProps.Fill), false);
                        if (nextColCellProps.Locked)
                            WriteVal(tcPrNode, "tcFitText", "", false);
                        if (nextColCellProps.Hidden)
                            WriteVal(tcPrNode, "noWrap", "", true);

                        // Width is the distance from this cell's start to the next one's. For
                        // example, starts 0, 1440, 2880 with maxCellIndex 1 give 1440, so
                        // cellStarts needs maxCellIndex + 2 entries.
                        cellWidth = (short)(asc.cellStarts[maxCellIndex + 1] - asc.cellStarts[maxCellIndex]);
                        tableWidthUnitType = nextColCellProps.Protection;
                        break;

                    case CellRecord.CellRecordKind.nxBorders:
                        {
                            // Layout: byte 0 is the first cell, byte 1 the end cell, byte 2 the
                            // side flags, and bytes 4 and 5 the size as a 16-bit value.
                            byte begCell = itm.data[0];
                            byte endCell = itm.data[1];
                            byte count = itm.data[3];
                            short sz = BitConverter.ToInt16(itm.data, 4);
                            // The range is half-open: begCell 2 and endCell 4 cover cells 2 and 3
                            // only.
                            if (maxCellIndex < (int)begCell || maxCellIndex >= (int)endCell)
                                continue;
                            // BitArray indexes bits from the least significant, so flag byte 5
                            // (binary 101) writes top and bottom with the same size.
                            BitArray bt = new BitArray(new byte[1] { itm.data[2] });
                            if (bt[0])
                                WriteMarginValue(tcMarNode, "top", sz.ToString(), true);
                            if (bt[1])
                                WriteMarginValue(tcMarNode, "left", sz.ToString(), true);
                            if (bt[2])
                                WriteMarginValue(tcMarNode, "bottom", sz.ToString(), true);
                            if (bt[3])
                                WriteMarginValue(tcMarNode, "right", sz.ToString(), true);
                            break;
                        }
                    case CellRecord.CellRecordKind.nxEveryCol_BestCellFitText:
                        WriteWhole_Best_CellFitText(itm.data, (int)maxCellIndex); break;
                    case CellRecord.CellRecordKind.nxOddCol_BestCellFitText:
                        // The odd and even kinds shift the index by fixed offsets before the
                        // lookup; a shifted index below zero falls back to the first entry.
                        WriteWhole_Best_CellFitText(itm.data, (int)maxCellIndex - 21); break;
                    case CellRecord.CellRecordKind.nxEvenCol_BestCellFitText:
                        WriteWhole_Best_CellFitText(itm.data, (int)maxCellIndex - 43); break;
                    case CellRecord.CellRecordKind.nxColWidth:
                        {
                            byte begCell = itm.data[0];
                            byte endCell = itm.data[1];
                            if (maxCellIndex < (int)begCell || maxCellIndex >= (int)endCell)
                                continue;
                            // Byte 2 is the unit type and bytes 3 and 4 the width, overriding what
                            // nxRow_Cell set if this record comes after it.
                            tableWidthUnitType = (CellFormatting.WidthType)itm.data[2];
                            cellWidth = BitConverter.ToInt16(itm.data, 3);
                            break;
                        }
                    case CellRecord.CellRecordKind.nxVerAlign:
                        {
                            byte begCell = itm.data[0];
                            byte endCell = itm.data[1];
                            if (maxCellIndex < (int)begCell || maxCellIndex >= (int)endCell)
                                continue;
                            WriteVal(tcPrNode, "vAlign", Format((VerticalAlign)itm.data[2]), true);
                            break;
                        }
                    case CellRecord.CellRecordKind.nxFitText:
                        {
                            byte begCell = itm.data[0];
                            byte endCell = itm.data[1];
                            if (maxCellIndex < (int)begCell || maxCellIndex >= (int)endCell)
                                continue;
                            WriteVal(tcPrNode, "tcFitText", itm.data[2].ToString(), true);
                            break;
                        }
                    case CellRecord.CellRecordKind.nxCellMar:
                        {
                            byte begCell = itm.data[0];
                            byte endCell = itm.data[1];
                            int val = itm.data[2];
                            if (maxCellIndex < (int)begCell || maxCellIndex >= (int)endCell)
                                continue;
                            // Bytes 3 to 10 form one eight-byte BorderSpec, shared by every side
                            // whose flag bit is set; a later record replaces any side it flags
                            // again.
                            byte[] barr = new byte[8];
                            Array.Copy(itm.data, 3, barr, 0, 8);
                            BorderSpec bbd = new BorderSpec(barr);

                            if (BitTests.HasFlag(val, 1))
                                border_top = bbd;
                            if (BitTests.HasFlag(val, 2))
                                border_left = bbd;
                            if (BitTests.HasFlag(val, 4))
                                border_bottom = bbd;
                            if (BitTests.HasFlag(val, 8))
                                border_right = bbd;
                            break;
                        }
                }
            }

            // tcW is always appended, after every child added in the loop, using the final width
            // and unit type.
            XmlElement tcWidth = document.CreateElement("w", "tcW", WordMlNamespace);
            XmlAttribute TypeAttribute = document.CreateAttribute("w", "type", WordMlNamespace);
            XmlAttribute WAttribute = document.CreateAttribute("w", "w", WordMlNamespace);
            TypeAttribute.Value = CellFormatting.FormatWidthType(tableWidthUnitType);
            WAttribute.Value = cellWidth.ToString();
            tcWidth.Attributes.Append(TypeAttribute);
            tcWidth.Attributes.Append(WAttribute);
            tcPrNode.AppendChild(tcWidth);


            this.gridSpan = 1;
            // Adds grid columns from minCellIndex until their sum reaches the width. With grid
            // 1000, 500, 700, minCellIndex 0 and width 1400: 1000 is too small, adding 500 gives
            // 1500, so gridSpan is 2. If the columns run out first, the span stops at the
            // remaining column count. No gridSpan element is written when the first column is wide
            // enough.
            if (cellWidth > this.tableGrid[minCellIndex])
            {
                int widthToCompare = this.tableGrid[minCellIndex];
                for (int j = minCellIndex + 1; j < this.tableGrid.Count; j++)
                {
                    this.gridSpan++;
                    widthToCompare += this.tableGrid[j];
                    if (widthToCompare >= cellWidth)
                        break;
                }
                WriteVal(tcPrNode, "gridSpan", this.gridSpan.ToString(), true);
            }

            // tcMar and tcBorders are attached only when something was added to them, and after
            // tcW and gridSpan, which fixes their order in the output.
            if (tcMarNode.ChildNodes.Count > 0)
                tcPrNode.AppendChild(tcMarNode);


            // Border children are added in top, left, bottom, right order.
            if (border_top != null)
            {
                XmlNode topNode = document.CreateNode(XmlNodeType.Element, "w", "top", WordMlNamespace);
                WriteBorder(border_top, topNode);
                AddSubNode(tcBordersNode, topNode);
            }
            if (border_left != null)
            {
                XmlNode leftNode = document.CreateNode(XmlNodeType.Element, "w", "left", WordMlNamespace);
                WriteBorder(border_left, leftNode);
                AddSubNode(tcBordersNode, leftNode);
            }
            if (border_bottom != null)
            {
                XmlNode bottomNode = document.CreateNode(XmlNodeType.Element, "w", "bottom", WordMlNamespace);
                WriteBorder(border_bottom, bottomNode);
                AddSubNode(tcBordersNode, bottomNode);
            }
            if (border_right != null)
            {
                XmlNode rightNode = document.CreateNode(XmlNodeType.Element, "w", "right", WordMlNamespace);
                WriteBorder(border_right, rightNode);
                AddSubNode(tcBordersNode, rightNode);
            }
            if (tcBordersNode.ChildNodes.Count > 0)
                tcPrNode.AppendChild(tcBordersNode);


            if (tcPrNode.ChildNodes.Count > 0 || tcPrNode.Attributes.Count > 0)
                tcPrNode.WriteTo(xw);
        }

        /// <summary>
        /// Picks one entry from a packed array: entries are 10 bytes when the length is a multiple
        /// of 10, otherwise 2. With 20 bytes and iAddress 1, bytes 10 to 19 are used; an index
        /// below zero or past the last entry falls back to entry 0.
        /// </summary>
        private void WriteWhole_Best_CellFitText(byte[] data, int iAddress)
        {
            int size = 2;
            if (data.Length % 10 == 0)
                size = 10;
            byte[] item = new byte[size];
            if (iAddress < 0 || iAddress * size >= data.Length)
                iAddress = 0;
            Array.Copy(data, iAddress * item.Length, item, 0, item.Length);
            PaddingRecord fitTextData = new PaddingRecord(item);
            WriteFitText(tcPrNode, fitTextData);
        }

        /// <summary>
        /// Returns the index of the last nxReplaceRow or nxReplaceRowByAnotherTable item, or -1
        /// when there is none.
        /// </summary>
        private int IndexOfLastReplacement(List<CellRecord> items)
        {
            int retVal = -1;
            for (int i = 0; i < items.Count; i++)
                if (items[i].type == CellRecord.CellRecordKind.nxReplaceRow || items[i].type == CellRecord.CellRecordKind.nxReplaceRowByAnotherTable)
                    retVal = i;
            return retVal;
        }

        #endregion

        private enum VerticalAlign
        {
            Top = 0,
            Center = 1,
            Bottom = 2,
        }
    }
}
