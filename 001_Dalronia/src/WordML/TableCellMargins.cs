/*
 * Holds a table's default cell margins from w:tblCellMar as four WidthValue sides. Each
 * constructor begins with Reset, so no side is null after construction. Merge lays one cell's
 * CellMargins over these defaults. The result keeps the table's margin on every side where the
 * cell's WidthValue gives no calc expression.
 */
using System;
using System.Xml;
using Dalronia.Core;

namespace Dalronia.WordML
{
	/// <summary>
	/// Default cell margins of a table (w:tblCellMar).
	/// </summary>
	internal class TableCellMargins
	{
        //
        //Properties start
        //
        private WordML.WidthValue top; //top margin
        private WordML.WidthValue left; //left margin
        private WordML.WidthValue bottom; //bottom margin
        private WordML.WidthValue right; //right margin

        //
        //Properties end
        //

        //
        // Constructors
        //
        public TableCellMargins() 
        {
            Reset();
        }

        public TableCellMargins(TableCellMargins source) 
        {
            // Reset runs first, so a null source leaves four empty margins.
            Reset();

            if (source == null)
            {
                return;
            }

            // Each side is a new WidthValue built from the source's side, not the source's object.
            this.top = new WordML.WidthValue(source.GetTopMargin());
            this.left = new WordML.WidthValue(source.GetLeftMargin());
            this.bottom = new WordML.WidthValue(source.GetBottomMargin());
            this.right = new WordML.WidthValue(source.GetRightMargin());
        }

        public TableCellMargins(WordMlReader reader) 
        {
            Reset();
            ReadXml(reader);
        }

        //
        // External functions
        //
        public void Merge(CellMargins margins)
        {
            // With no cell margins, the table defaults stay as they are.
            if (margins == null)
            {
                return;
            }

            // A side is overridden only when the cell's WidthValue exists and its
            // ToCalcExpression() result is not null. Otherwise the table default for that side
            // stays. The cell's WidthValue object itself is stored here, so this instance and the
            // CellMargins share it afterwards.
            if ((margins.GetTopMargin() != null) && margins.GetTopMargin().ToCalcExpression() != null)
            {
                this.top = margins.GetTopMargin();
            }
            if ((margins.GetBottomMargin() != null) && margins.GetBottomMargin().ToCalcExpression() != null)
            {
                this.bottom = margins.GetBottomMargin();
            }
            if ((margins.GetLeftMargin() != null) && margins.GetLeftMargin().ToCalcExpression() != null)
            {
                this.left = margins.GetLeftMargin();
            }
            if ((margins.GetRightMargin() != null) && margins.GetRightMargin().ToCalcExpression() != null)
            {
                this.right = margins.GetRightMargin();
            }
        }
        
        protected void ReadXml(WordMlReader reader)
        {
            // Moves off any attribute to the element node. An empty <w:tblCellMar/> is then
            // skipped, and the empty margins from Reset remain.
            reader.MoveToElement();
            
            if( !reader.IsEmptyElement )
            {
                // Reads until the closing w:tblCellMar tag or the end of input. A repeated side
                // overwrites the earlier one, and any other node falls through the switch unused.
                while(reader.Read()
                    && (reader.NodeType != XmlNodeType.EndElement
                    || !reader.Name.Equals("w:tblCellMar")))
                {
                    switch(reader.Name)
                    {
                        case "w:top": 
                            top = new WordML.WidthValue(reader);
                            break;
                        case "w:left": 
                            left = new WordML.WidthValue(reader);
                            break;
                        case "w:bottom": 
                            bottom = new WordML.WidthValue(reader);
                            break;
                        case "w:right": 
                            right = new WordML.WidthValue(reader);
                            break;
                    }
                }
            }
        }

        public WordML.WidthValue GetTopMargin()
        {
            return top;
        }
        
        public WordML.WidthValue GetLeftMargin()
        {
            return left;
        }
        
        public WordML.WidthValue GetBottomMargin()
        {
            return bottom;
        }
        
        public WordML.WidthValue GetRightMargin()
        {
            return right;
        }

        //
        // Internal functions
        //

        #region ClassInitialization
        protected void Reset()
		{
            // Empty values rather than nulls, so getters and Merge callers always receive an
            // object.
            this.top = new WordML.WidthValue();
            this.left = new WordML.WidthValue();
            this.bottom = new WordML.WidthValue();
            this.right = new WordML.WidthValue();
		}
        #endregion
    }
}
