/*
 * Gathers a table's properties from a w:tblPr element into typed fields and an extraProperties
 * Hashtable. Reset only creates the empty Hashtable, so every typed field stays null until the
 * reader constructor finds its child element or the copy constructor fills it. Merge uses that
 * null to tell an unset property from a set one, letting another instance fill only the gaps.
 */
using System;
using System.Xml;
using Dalronia.Core;
using System.Collections;

namespace Dalronia.WordML
{
    /// <summary>
    /// Properties of a table (w:tblPr).
    /// </summary>
    internal class TableProperties
    {
        //
        //Properties start
        //
        private TableStyle style; //table style
        private TableFloatingPosition floatingPosition; //floating table properties
        private WidthValue width; //table width
        private WidthValue cellSpacing; //cells spacing
        private WidthValue indent; //table identation
        private OnOffProperty bidiVisual; //right to left table
        private TableBorders borders; //default borders settings
        private Justification justification; //alignment
        private TableCellMargins cellMargins; //default margin
        private TableLayout layout; //table layout

        /// <summary>
        /// Public and always non-null after construction. The copy constructor copies its keys, and
        /// nothing else here reads it.
        /// </summary>
        public Hashtable extraProperties;
        //
        //Properties end
        //

        //
        // Constructors
        //
        public TableProperties() 
        {
            Reset();
        }

        public TableProperties(TableProperties source) 
        {
            // Reset runs first so that extraProperties exists before keys are copied into it.
            Reset();

            if (source == null)
            {
                return;
            }

            // Every typed field is rebuilt through its type's copy constructor even when source's
            // field is null, so a copy has no null typed fields. Example: a source without
            // w:tblBorders yields a TableBorders with six null sides. A later Merge then merges
            // into that object instead of replacing it.
            style = new TableStyle(source.GetStyle());
            floatingPosition = new TableFloatingPosition(source.GetFloatingPosition());
            width = new WidthValue(source.GetWidth());
            justification = new Justification(source.GetJustification());
            cellSpacing = new WidthValue(source.GetCellSpacing());
            indent = new WidthValue(source.GetIndent());
            bidiVisual = new OnOffProperty(source.GetBidiVisual());
            borders = new TableBorders(source.GetBorders());
            layout = new TableLayout(source.GetLayout());
            cellMargins = new TableCellMargins(source.GetCellMargins());

            if (source.extraProperties != null)
            {
                // Keys are copied one by one into the fresh table, so Add cannot meet a duplicate.
                // The values are the same objects as in source's table.
                foreach (string _x_key in source.extraProperties.Keys)
                {
                    this.extraProperties.Add(_x_key, source.extraProperties[_x_key]);
                }
            }
        }

        public TableProperties(WordMlReader reader) 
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
                // Reads until the closing w:tblPr tag or the end of input. w:tblLook and
                // aml:annotation are listed only to be passed over, which has the same effect as
                // any unmatched name.
                while(reader.Read()
                    && (reader.NodeType != XmlNodeType.EndElement
                    || !reader.Name.Equals("w:tblPr")))
                {
                    switch(reader.Name)
                    {
                        case "w:tblStyle": 
                            style = new TableStyle(reader);
                            break;
                        case "w:tblpPr": 
                            floatingPosition = new TableFloatingPosition(reader);
                            break;
                        case "w:bidiVisual": 
                            bidiVisual = new OnOffProperty(reader);
                            break;
                        case "w:tblW": 
                            width = new WidthValue(reader);
                            break;
                        case "w:jc": 
                            justification = new Justification(reader);
                            break;
                        case "w:tblCellSpacing": 
                            cellSpacing = new WidthValue(reader);
                            break;
                        case "w:tblInd": 
                            indent = new WidthValue(reader);
                            break;
                        case "w:tblBorders": 
                            borders = new TableBorders(reader);
                            break;
                        case "w:tblLayout": 
                            layout = new TableLayout(reader);
                            break;
                        case "w:tblCellMar": 
                            cellMargins = new TableCellMargins(reader);
                            break;
                        case "w:tblLook":
                        case "aml:annotation":
                            //just skip this element
                            break;

                    }
                }
            }
        }

        public TableStyle GetStyle()
        {
            return style;
        }

        public TableFloatingPosition GetFloatingPosition()
        {
            return floatingPosition;
        }
        
        public WidthValue GetWidth()
        {
            return width;
        }

        public WidthValue GetCellSpacing()
        {
            return cellSpacing;
        }
        
        public WidthValue GetIndent()
        {
            return indent;
        }
        public OnOffProperty GetBidiVisual()
        {
            return bidiVisual;
        }
        public TableBorders GetBorders()
        {
            return borders;
        }
        public Justification GetJustification()
        {
            return justification;
        }

        public TableCellMargins GetCellMargins()
        {
            return cellMargins;
        }

        public TableLayout GetLayout()
        {
            return layout;
        }

        /// <summary>
        /// Only fields that are null here take other's object, by reference. Style, floating
        /// position and width are never taken from other. A null other changes nothing.
        /// </summary>
        public void Merge(TableProperties other)
        {
            if (other == null)
            {
                return;
            }

            if ((justification == null))
                justification = other.GetJustification();
            if ((cellSpacing == null))
                cellSpacing =other.GetCellSpacing();
            if ((indent == null))
                indent = other.GetIndent();
            if ((bidiVisual == null))
                bidiVisual = other.GetBidiVisual();
            // Borders are the one field combined side by side. When this table has borders,
            // TableBorders.Merge keeps its sides and takes only the null ones from other. When
            // other has no borders, that call returns without change.
            if ((borders == null))
                borders = other.GetBorders();
            else
            {
                borders.Merge(other.GetBorders());
            }
            if ((cellMargins == null))
                cellMargins = other.GetCellMargins();
            if ((layout == null))
                layout = other.GetLayout();
        }
        //
        // Internal functions
        //

        #region ClassInitialization
        protected void Reset()
		{
            // Only extraProperties is allocated. The typed fields keep their null default, which
            // Merge depends on.
            extraProperties = new Hashtable();
		}
        #endregion
    }
}
