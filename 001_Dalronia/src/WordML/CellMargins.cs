/*
 * Holds the four margins of one table cell, each as a WidthValue object. Every constructor calls
 * Reset first, so no margin is null once construction ends. The default constructor leaves four
 * empty values. The copy constructor builds a new WidthValue from each of the source's margins.
 * The reader constructor replaces only the sides whose child elements appear in w:tcMar.
 * TableCellMargins.Merge later takes sides from an instance of this class.
 */
using System;
using System.Xml;
using Dalronia.Core;

namespace Dalronia.WordML
{
    /// <summary>
    /// Margins of a single table cell (w:tcMar).
    /// </summary>
    internal class CellMargins
    {
        //
        //Properties start
        //
        
        private WordML.WidthValue top; //top margin 
        private WordML.WidthValue bottom; //bottom margin
        private WordML.WidthValue left; //left margin
        private WordML.WidthValue right; //right margin

        //
        //Properties end
        //

        //
        // Constructors
        //
        public CellMargins() 
        {
            Reset();
        }

        public CellMargins(CellMargins source) 
        {
            // Reset runs before the null check, so a null source still yields four empty margins
            // rather than null fields.
            Reset();

            if (source == null)
            {
                return;
            }

            // Each side gets a new WidthValue built from the source's value, so this instance does
            // not hold the source's own margin objects.
            top = new WidthValue(source.GetTopMargin());
            bottom = new WidthValue(source.GetBottomMargin());
            left = new WidthValue(source.GetLeftMargin());
            right = new WidthValue(source.GetRightMargin());
        }

        public CellMargins(WordMlReader reader) 
        {
            Reset();
            ReadXml(reader);
        }

        //
        // External functions
        //
        protected void ReadXml(WordMlReader reader)
        {
            // Moves off any attribute back to the element node, so IsEmptyElement and Read act on
            // w:tcMar itself. For an empty <w:tcMar/> nothing is read and the empty margins from
            // Reset remain.
            reader.MoveToElement();
            if( !reader.IsEmptyElement )
            {
                // Reads node by node until the closing w:tcMar tag or the end of input. End tags,
                // text and child names outside the switch fall through and are passed over, and a
                // repeated child replaces the earlier value for that side.
                while(reader.Read()
                    && (reader.NodeType != XmlNodeType.EndElement
                    || !reader.Name.Equals("w:tcMar")))
                {
                    switch(reader.Name)
                    {
                        case "w:top": 
                            top = new WidthValue(reader);
                            break;
                        case "w:bottom": 
                            bottom = new WidthValue(reader);
                            break;
                        case "w:left": 
                            left = new WidthValue(reader);
                            break;
                        case "w:right": 
                            right = new WidthValue(reader);
                            break;
                    }
                }
            }
            reader.MoveToElement();
        }

        public WordML.WidthValue GetTopMargin()
        {
            return top;
        }
        
        public WordML.WidthValue GetBottomMargin()
        {
            return bottom;
        }
        
        public WordML.WidthValue GetLeftMargin()
        {
            return left;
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
            this.top = new WordML.WidthValue();
            this.bottom = new WordML.WidthValue();
            this.left = new WordML.WidthValue();
            this.right = new WordML.WidthValue();
        }
        #endregion
    }
}
