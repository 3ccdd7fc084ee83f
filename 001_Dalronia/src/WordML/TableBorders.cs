/*
 * Holds a table's default borders as six BorderStyle objects: the four outer sides plus the inside
 * horizontal and inside vertical lines. A null side means the side was not given. The reader
 * constructor fills only the sides whose child elements appear in w:tblBorders, and the copy
 * constructor copies only the source's non-null sides. Merge fills the still-null sides from
 * another instance. TableProperties.Merge relies on this, so a table's own sides take precedence
 * over those supplied by the other properties.
 */
using System;
using System.Xml;
using Dalronia.Core;

namespace Dalronia.WordML
{
    /// <summary>
    /// Default borders of a table (w:tblBorders).
    /// </summary>
    internal class TableBorders
    {
        public TableBorders()
        {
            Reset();
        }
        public TableBorders(TableBorders source)
        {
            // Reset first, so a null source gives six null sides.
            Reset();
            
            if (source == null)
            {
                return;
            }

            // Null sides are skipped instead of being passed to the BorderStyle copy constructor,
            // so a side missing in the source stays null here as well.
            if (source.GetTopBorder() != null)
            {
                this.top = new BorderStyle(source.GetTopBorder());
            }

            if (source.GetLeftBorder() != null)
            {
                this.left = new BorderStyle(source.GetLeftBorder());
            }

            if (source.GetBottomBorder() != null)
            {
                this.bottom = new BorderStyle(source.GetBottomBorder());
            }

            if (source.GetRightBorder() != null)
            {
                this.right = new BorderStyle(source.GetRightBorder());
            }

            if (source.GetInsideHorizontalBorder() != null)
            {
                this.insideH = new BorderStyle(source.GetInsideHorizontalBorder());
            }

            if (source.GetInsideVerticalBorder() != null)
            {
                this.insideV = new BorderStyle(source.GetInsideVerticalBorder());
            }
        }
        public TableBorders(WordMlReader reader)
        {
            Reset();
            ReadXml(reader);
        }

        //
        // External functions
        //
        protected void ReadXml(WordMlReader reader)
        {
            reader.MoveToElement();
            if( !reader.IsEmptyElement )
            {
                // Reads until the closing w:tblBorders tag or the end of input. Each recognised
                // child replaces its side, a repeated child overwrites the earlier one, and other
                // names, text and end tags fall through.
                while(reader.Read()
                    && (reader.NodeType != XmlNodeType.EndElement
                    || !reader.Name.Equals("w:tblBorders")))
                {
                    switch(reader.Name)
                    {
                        case "w:top": 
                            top = new BorderStyle(reader);
                            break;
                        case "w:left": 
                            left = new BorderStyle(reader);
                            break;
                        case "w:bottom": 
                            bottom = new BorderStyle(reader);
                            break;
                        case "w:right": 
                            right = new BorderStyle(reader);
                            break;
                        case "w:insideH": 
                            insideH = new BorderStyle(reader);
                            break;
                        case "w:insideV": 
                            insideV = new BorderStyle(reader);
                            break;
                    }
                }
            }
        }

        public WordML.BorderStyle GetTopBorder()
        {
            return top;
        }
        
        public WordML.BorderStyle GetLeftBorder()
        {
            return left;
        }
        
        public WordML.BorderStyle GetBottomBorder()
        {
            return bottom;
        }
        
        public WordML.BorderStyle GetRightBorder()
        {
            return right;
        }

        public WordML.BorderStyle GetInsideHorizontalBorder()
        {
            return insideH;
        }

        public WordML.BorderStyle GetInsideVerticalBorder()
        {
            return insideV;
        }

        /// <summary>
        /// Fills each null side from other and leaves sides already set untouched. Example: if this
        /// has only top and other has top and left, this keeps its own top and takes other's left.
        /// The side taken is the very BorderStyle object other holds, not a copy, so a later change
        /// to it shows in both instances.
        /// </summary>
        public void Merge(TableBorders other) 
        {
            // A null other leaves every side as it is.
            if (other == null)
            {
                return;
            }

            if (this.top == null && other.GetTopBorder() != null)
            {
                this.top = other.GetTopBorder();
            }

            if (this.left == null && other.GetLeftBorder() != null)
            {
                this.left = other.GetLeftBorder();
            }
            
            if (this.right == null && other.GetRightBorder() != null)
            {
                this.right = other.GetRightBorder();
            }
            
            if (this.bottom == null && other.GetBottomBorder() != null)
            {
                this.bottom = other.GetBottomBorder();
            }

            if (this.insideH == null && other.GetInsideHorizontalBorder() != null)
            {
                this.insideH = other.GetInsideHorizontalBorder();
            }

            if (this.insideV == null && other.GetInsideVerticalBorder() != null)
            {
                this.insideV = other.GetInsideVerticalBorder();
            }
        }

        //
        //Internal functions
        //
        protected void Reset()
        {
            // Null is used here instead of empty objects; that is what lets Merge and the copy
            // constructor tell a missing side from one that was set.
            this.top = null;
            this.left = null;
            this.bottom = null;
            this.right = null;
            this.insideH = null;
            this.insideV = null;
        }

        /// <summary>
        /// Each side stays null until it is read, copied or merged in.
        /// </summary>
        private WordML.BorderStyle top;
        private WordML.BorderStyle left;
        private WordML.BorderStyle bottom;
        private WordML.BorderStyle right;
        private WordML.BorderStyle insideH;
        private WordML.BorderStyle insideV;
    }
}
