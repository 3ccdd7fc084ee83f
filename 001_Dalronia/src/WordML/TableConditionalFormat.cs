/*
 * Turns a table's look flags and a style kind number into tables of property/value pairs. The
 * constructor clears everything through Reset. It then decodes lookValue as a decimal integer into
 * nine booleans, one per bit from 1 to 256. Finally, depending on styleKind, it adds fixed pairs
 * to tableStyles, cellStyles or headerStyles. The flags and tables are public fields, read
 * directly by callers.
 */
using System;
using System.Collections;

namespace Dalronia.WordML
{
    /// <summary>
    /// Conditional formatting flags of a table and the styles derived from them.
    /// </summary>
    internal class TableConditionalFormat
    {
        public bool hasBorders;
        public bool hasOutsideBorders;
        public bool Font;
        public bool Color;
        public bool hasShading;
        public bool hasHeader;
        public bool hasFirstColumn;
        public bool hasBanded;
        public bool hasLastColumn;

        //hash tables with conditional formatting styles
        public Hashtable tableStyles;
        public Hashtable rowStyles;
        public Hashtable paragraphStyles;
        public Hashtable runStyles;
        public Hashtable borderStyles;
        public Hashtable cellStyles;
        public Hashtable shadingStyles;
        public Hashtable headerStyles;
        public Hashtable fontStyles;

        
        //
        // Constructors
        //
        public TableConditionalFormat(int styleKind, string lookValue)
        {
            Reset();

            // flags stays 0 for a null or empty lookValue, so every boolean stays false.
            // Convert.ToInt32 parses decimal text and throws FormatException for anything else.
            // Example: "33" is 32+1, which sets hasBorders and hasHeader.
            Int32 flags = 0;

            if (lookValue != null && lookValue.Length != 0)
            {
                flags = Convert.ToInt32(lookValue);
            }
            if( (flags & 1) == 1)
                hasBorders = true;
            if( (flags & 2) == 2)
                hasOutsideBorders = true;
            if( (flags & 4) == 4)
                Font = true;
            if( (flags & 8) == 8)
                Color = true;
            if( (flags & 16) == 16)
                hasShading = true;
            if( (flags & 32) == 32)
                hasHeader = true;
            if( (flags & 64) == 64)
                hasFirstColumn = true;
            if( (flags & 128) == 128)
                hasBanded = true;
            if( (flags & 256) == 256)
                hasLastColumn = true;

            // Only kinds 1, 3 and 5 add pairs that depend on the flags. Any other kind, such as 0
            // or 2, adds only width 100% to tableStyles whatever the flags are. Example: kind 3
            // with "33" adds border to tableStyles, plus background-color black and color white to
            // cellStyles. Font bold is added only if bit 4 is also set, as in "37".
            switch(styleKind)
            {
                case 1:
                    if(hasBorders)
                    {
                        // Hashtable.Add throws on a duplicate key. Each case adds a given key to a
                        // given table at most once, and the tables are fresh from Reset, so no key
                        // repeats.
                        tableStyles.Add("border-top", "3pt solid green");
                        tableStyles.Add("border-bottom", "3pt solid green");

                        cellStyles.Add("border-bottom", "1pt solid green");
                    }
                    break;

                case 3:
                    if(hasBorders) 
                        tableStyles.Add("border", "3pt solid green");
                    if(hasHeader)
                    {
                        if (Font)
                            cellStyles.Add("font", "bold");
                        cellStyles.Add("background-color", "black");
                        cellStyles.Add("color", "white");
                    }
                    break;

                case 5:
                    if(hasBorders)
                    {
                        tableStyles.Add("border-top", "3pt solid black");
                        tableStyles.Add("border-bottom", "3pt solid black");

                        cellStyles.Add("border-bottom", "1pt solid black");
                    }
                    // In kind 5, the banded flag writes to headerStyles, while the header flag
                    // writes the background to cellStyles.
                    if(hasBanded)
                    {
                        if (Font)
                            headerStyles.Add("font", "bold");
                        headerStyles.Add("background-color", "silver");
                    }
                    if(hasHeader)
                    {
                        cellStyles.Add("background-color", "magenta");
                    }
                    break;

                default:
                    tableStyles.Add("width", "100%");
                    break;
            }
        }

        /// <summary>
        /// Public, and replaces each Hashtable with a new empty one rather than clearing it, so a
        /// table reference taken earlier keeps its old pairs.
        /// </summary>
        public void Reset() 
        {
            hasBorders = false;
            hasOutsideBorders = false;
            Font = false;
            Color = false;
            hasShading = false;
            hasHeader = false;
            hasFirstColumn = false;
            hasBanded = false;
            hasLastColumn = false;

            tableStyles = new Hashtable();
            rowStyles = new Hashtable();
            paragraphStyles = new Hashtable();
            runStyles = new Hashtable();
            borderStyles = new Hashtable();
            cellStyles = new Hashtable();
            shadingStyles = new Hashtable();
            headerStyles = new Hashtable();
            fontStyles = new Hashtable();
        }
    }
}
