/*
 * Collects the property objects of one table cell from a w:tcPr element. Reset first gives every
 * field a fresh empty object. The reader constructor then replaces the fields whose child elements
 * appear, and the copy constructor replaces fields with objects built by each type's copy
 * constructor. Merge fills gaps from another instance and keeps this instance's own values; it is
 * the step that combines cell properties from more than one source.
 */
using System;
using System.Xml;
using Dalronia.Core;

namespace Dalronia.WordML
{
	/// <summary>
	/// Properties of a table cell (w:tcPr).
	/// </summary>
	internal class TableCellProperties
	{
        //
        //Properties start
        //
        
        private WordML.WidthValue width; //cell width
        private WordML.OnOffValue gridSpan; //size of table grid to be spanned by the current cell
        private WordML.CellBorders borders; //cell borders
        private WordML.Shading shading; //cell shading 
        private WordML.OnOffProperty noWrap; //no wrap
        private WordML.CellMargins margins; //margins
        private WordML.TextFlow textFlow; //cell (text) flow
        private WordML.OnOffProperty fitText; //fit text
        private WordML.VerticalAlignment verticalAlignment; //vertical align
        private WordML.VerticalMerge verticalMerge; //VMerge
        private WordML.VerticalMerge horizontalMerge; //HMerge
        private WordML.ValueHolder conditionalStyle; //conditional formatting flags

        //
        //Properties end
        //

        //
        // Constructors
        //
        public TableCellProperties() 
        {
            Reset();
        }

        public TableCellProperties(TableCellProperties source) 
        {
            // Reset runs before the null check, so a null source still leaves every field holding
            // an empty object.
            Reset();

            if (source == null)
            {
                return;
            }

            // Each field gets a new object from its type's copy constructor, so the copy does not
            // hold source's top-level property objects.
            width = new WordML.WidthValue(source.GetWidth());
            gridSpan = new WordML.OnOffValue(source.GetGridSpan());
            borders = new WordML.CellBorders(source.GetBorders());
            shading = new WordML.Shading(source.GetShading());
            noWrap = new WordML.OnOffProperty(source.GetNoWrap());
            margins = new WordML.CellMargins(source.GetMargins());
            textFlow = new WordML.TextFlow(source.GetTextFlow());
            fitText = new WordML.OnOffProperty(source.GetFitText());
            verticalAlignment = new WordML.VerticalAlignment(source.GetVerticalAlignment());
            verticalMerge = new WordML.VerticalMerge(source.GetVerticalMerge());
            horizontalMerge = new WordML.VerticalMerge(source.GetHorizontalMerge());
        }

        public TableCellProperties(WordMlReader reader) 
        {
            Reset();
            ReadXml(reader);
        }

        //
        // External functions
        //
        protected void ReadXml(WordMlReader reader)
        {
            // Moves off any attribute to the element node, so an empty <w:tcPr/> is recognised and
            // every field keeps its Reset value.
            reader.MoveToElement();
            if( !reader.IsEmptyElement )
            {
                // Reads until the closing w:tcPr tag or the end of input. Each child's class reads
                // from the reader while it is positioned on that child. Any name not listed, as
                // well as end tags and text, falls through unused.
                while(reader.Read()
                    && (reader.NodeType != XmlNodeType.EndElement
                    || !reader.Name.Equals("w:tcPr")))
                {
                    switch(reader.Name)
                    {
                        case "w:tcW": 
                            width = new WordML.WidthValue(reader);
                            break;
                        case "w:gridSpan": 
                            // The grid span is read into an OnOffValue, the same way as the other
                            // single-value children are read into their holder types.
                            gridSpan = new WordML.OnOffValue(reader);
                            break;
                        case "w:tcBorders": 
                            borders = new WordML.CellBorders(reader);
                            break;
                        case "w:shd": 
                            shading = new WordML.Shading(reader);
                            break;
                        case "w:noWrap": 
                            noWrap = new WordML.OnOffProperty(reader);
                            break;
                        case "w:tcMar": 
                            margins = new WordML.CellMargins(reader);
                            break;
                        case "w:textFlow":
                            textFlow = new WordML.TextFlow(reader);
                            break;
                        case "w:tcFitText": 
                            fitText = new WordML.OnOffProperty(reader);
                            break;
                        case "w:vAlign": 
                            verticalAlignment = new WordML.VerticalAlignment(reader);
                            break;
                        // Both the lower-case and capitalised element names are accepted for the
                        // merge markers. Horizontal merge is parsed with the same VerticalMerge
                        // class, so both fields store a value string. An element with no non-empty
                        // w:val reads as "continue"; a field that was never read keeps "restart"
                        // from VerticalMerge's Reset.
                        case "w:vmerge":
                        case "w:Vmerge": 
                            verticalMerge = new WordML.VerticalMerge(reader);
                            break;
                        case "w:hmerge":
                        case "w:Hmerge": 
                            horizontalMerge = new WordML.VerticalMerge(reader);
                            break;
                        case "w:cnfStyle": 
                            conditionalStyle = new WordML.ValueHolder(reader);
                            break;
                    }
                }
            }
        }
        public WordML.WidthValue GetWidth()
        {
            return width;
        }
        
        public WordML.OnOffValue GetGridSpan()
        {
            return gridSpan;
        }
        
        public WordML.CellBorders GetBorders()
        {
            return borders;
        }
        
        public WordML.Shading GetShading()
        {
            return shading;
        }

        public WordML.OnOffProperty GetNoWrap()
        {
            return noWrap;
        }

        public WordML.CellMargins GetMargins()
        {
            return margins;
        }

        public WordML.TextFlow GetTextFlow()
        {
            return textFlow;
        }

        public WordML.OnOffProperty GetFitText()
        {
            return fitText;
        }

        public WordML.VerticalAlignment GetVerticalAlignment()
        {
            return verticalAlignment;
        }

        public WordML.VerticalMerge GetVerticalMerge()
        {
            return verticalMerge;
        }

        public WordML.VerticalMerge GetHorizontalMerge()
        {
            return horizontalMerge;
        }

        public WordML.ValueHolder GetConditionalStyle()
        {
            return conditionalStyle;
        }

        /// <summary>
        /// A null other leaves everything unchanged. Otherwise, each field that is null here takes
        /// other's object by reference, not a copy, and fields already set are kept.
        /// </summary>
        public void Merge(TableCellProperties other)
        {
            if (other == null)
            {
                return;
            }

            if(width == null)
                width = other.GetWidth();
            if(gridSpan == null)
                gridSpan = other.GetGridSpan();
            if(borders == null)
                borders = other.GetBorders();
            // Shading follows a different rule from the other fields. It is also replaced when
            // this shading exists but has no fill. Example: a cell whose w:shd gives no fill takes
            // other's shading whole, so any other attributes of its own shading are dropped. If
            // other's shading is null, the field becomes null.
            if(shading == null || shading.GetFill()==null)
                shading = other.GetShading();
            if(noWrap == null)
                noWrap = other.GetNoWrap();
            if(margins == null)
                margins = other.GetMargins();
            if(textFlow == null)
                textFlow = other.GetTextFlow();
            if(fitText == null)
                fitText = other.GetFitText();
            if(verticalAlignment == null)
                verticalAlignment = other.GetVerticalAlignment();
            if(verticalMerge == null)
                verticalMerge = other.GetVerticalMerge();
            if(horizontalMerge == null)
                horizontalMerge = other.GetHorizontalMerge();
            if(conditionalStyle == null)
                conditionalStyle = other.GetConditionalStyle();
        }
        //
        // Internal functions
        //

        #region ClassInitialization
        protected void Reset()
		{
            // Empty objects rather than nulls, so the getters of a freshly built instance never
            // return null.
            width = new WordML.WidthValue();
            gridSpan = new WordML.OnOffValue();
            borders = new WordML.CellBorders();
            shading = new WordML.Shading();
            noWrap = new WordML.OnOffProperty();
            margins = new WordML.CellMargins();
            textFlow = new WordML.TextFlow();
            fitText = new WordML.OnOffProperty();
            verticalAlignment = new WordML.VerticalAlignment();
            verticalMerge = new WordML.VerticalMerge();
            horizontalMerge = new WordML.VerticalMerge();
            conditionalStyle = new WordML.ValueHolder();
        }
        #endregion
    }
}
