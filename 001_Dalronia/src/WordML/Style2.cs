/*
 * Holds one w:style entry: its type, id, default flag, name, parent reference, the run, paragraph
 * and table formatting it defines, and any table-style conditional parts. The reader constructor
 * fills these from the element. The GetResolved methods then layer the style over its parents,
 * found by id through the StyleTable, and stop at a parent of a different type. GetBasedOnStyle
 * cuts loops in the based-on ids, so resolution cannot recurse forever.
 */
namespace Dalronia.WordML {
    using System;
    using System.Xml;
    using System.Xml.Schema;
    using System.Collections;
    internal class Style2  {
        private string type; 
        private bool isDefault; 
        /// <summary>
        /// After Initialize this is "". Once a style element is read, it holds the w:basedOn value,
        /// or null when there is none. The resolve methods test it for null.
        /// </summary>
        private string basedOnId; 
        private string styleId; 
        private StyleReference2 basedOn; 
        private ValueHolder name; 
        private RunProperties runFormatting; 
        private ParagraphProperties paragraphProperties; 
        private TableProperties tableProperties; 
        private TableRowProperties rowProperties; 
        private TableCellProperties cellProperties; 
        /// <summary>
        /// Conditional table formatting parts, one per w:tblStylePr, in document order.
        /// </summary>
        private System.Collections.ArrayList tableStyleParts; 
        public Style2() {
            Initialize();
        }
        /// <summary>
        /// Copies through each part's copy constructor, so the reference, name and formatting sets
        /// in the copy are new objects.
        /// </summary>
        public Style2(Style2 source) {
            Initialize();
            if (source == null)
                return ; 
            basedOn=new StyleReference2(source.GetBasedOn()); 
            isDefault=source.GetIsDefault(); 
            basedOnId=source.GetBasedOnId(); 
            type=source.GetType(); 
            styleId=source.GetStyleId(); 
            name=new ValueHolder(source.GetName()); 
            rowProperties=new TableRowProperties(source.GetRowProperties()); 
            cellProperties=new TableCellProperties(source.GetCellProperties()); 
            runFormatting=new RunProperties(source.GetRunFormatting()); 
            paragraphProperties=new ParagraphProperties(source.GetParagraphProperties()); 
            tableProperties=new TableProperties(source.GetTableProperties()); 
        }
        public Style2(WordMlReader reader) {
            Initialize();
            ReadFromXml(reader);
        }
        /// <summary>
        /// Attributes are read first because the type decides how w:rPr is read. A paragraph style
        /// gets run formatting with the 20 half-point fallback size, while other types get none.
        /// w:default counts only when it is exactly "on".
        /// </summary>
        protected void ReadFromXml(WordMlReader reader) {
            string attribute;
            if (reader.HasAttributes) {
                attribute=null; 
                attribute=reader.GetAttribute("w:type"); 
                if (attribute != null)
                    type=attribute; 
                attribute=reader.GetAttribute("w:styleId"); 
                if (attribute != null)
                    styleId=attribute; 
                attribute=reader.GetAttribute("w:default"); 
                if (attribute == "on")
                    isDefault=true ; 
            }
            // Gives a paragraph style its fallback size even when it has no w:rPr child.
            if (type == "paragraph")
                runFormatting=new RunProperties(true); 
            reader.MoveToElement(); 
            if (!(reader.IsEmptyElement))
                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !(reader.Name == "w:style")))
                    switch (reader.Name) {
                        case "w:basedOn":
                        {
                            basedOn=new StyleReference2(reader); 
                            break;
                        }
                        case "w:name":
                        {
                            name=new ValueHolder(reader); 
                            break;
                        }
                        case "w:rPr":
                        {
                            if (type == "paragraph")
                                runFormatting=new RunProperties(reader,true); 
                            else {
                                runFormatting=new RunProperties(reader); 
                            }
                            break;
                        }
                        case "w:pPr":
                        {
                            // Passes the style id read from the attributes above, which is why
                            // those are read before the children.
                            paragraphProperties=new ParagraphProperties(reader,styleId); 
                            break;
                        }
                        case "w:tblPr":
                        {
                            tableProperties=new TableProperties(reader); 
                            break;
                        }
                        case "w:trPr":
                        {
                            rowProperties=new TableRowProperties(reader); 
                            break;
                        }
                        case "w:tcPr":
                        {
                            cellProperties=new TableCellProperties(reader); 
                            break;
                        }
                        // Every w:tblStylePr is kept, duplicates included.
                        case "w:tblStylePr":
                        {
                            TableStyleOverride tableStylePart;
                            tableStylePart=new TableStyleOverride(reader); 
                            tableStyleParts.Add(tableStylePart); 
                            break;
                        }
                    }
            // Indexes the table-style parts by type, keeping the first part of each type. It also
            // records whether firstRow, lastRow, band1Horz and band2Horz all occur.
            bool hasFirstRow;
            hasFirstRow=false ;
            bool hasLastRow;
            hasLastRow=false ;
            bool hasBand1Horz;
            hasBand1Horz=false ;
            bool hasBand2Horz;
            hasBand2Horz=false ;
            System.Collections.Hashtable partsByType;
            partsByType=new System.Collections.Hashtable(); 
            for (int index=0; index<tableStyleParts.Count; index++) {
                TableStyleOverride part;
                part=(TableStyleOverride)tableStyleParts[index]; 
                if (part.GetType() == "firstRow")
                    hasFirstRow=true ; 
                if (part.GetType() == "lastRow")
                    hasLastRow=true ; 
                if (part.GetType() == "band1Horz")
                    hasBand1Horz=true ; 
                if (part.GetType() == "band2Horz")
                    hasBand2Horz=true ; 
                if (!partsByType.Contains(part.GetType()))
                    partsByType.Add(part.GetType(),part); 
            }
            // When all four of those parts exist, the style's run formatting is replaced by an
            // empty set. That drops any w:rPr read above, along with the paragraph fallback size.
            if (hasFirstRow)
                if (hasLastRow)
                    if (hasBand1Horz)
                        if (hasBand2Horz)
                            runFormatting=new RunProperties(); 
            // The type index replaces whatever extraProperties held, even for non-table styles,
            // where the index is empty.
            tableProperties.extraProperties=partsByType; 
            // With no w:basedOn child, basedOn still holds the empty reference from Initialize, so
            // basedOnId becomes null, which marks a root style.
            basedOnId=basedOn.GetValue(); 
        }
        public string GetType() {
            return type;
        }
        public bool GetIsDefault() {
            return isDefault;
        }
        public string GetBasedOnId() {
            return basedOnId;
        }
        public string GetStyleId() {
            return styleId;
        }
        public StyleReference2 GetBasedOn() {
            return basedOn;
        }
        /// <summary>
        /// Returns the ids up the parent chain, nearest first. For example, with Heading1 based on
        /// Normal and Normal based on nothing, Heading1 returns ["Normal"] and Normal returns an
        /// empty list. An id whose style is missing from the table still appears, but the walk
        /// stops there.
        /// </summary>
        public System.Collections.ArrayList GetBasedOnChain(StyleTable styles) {
            System.Collections.ArrayList chain;
            chain=new System.Collections.ArrayList(); 
            if (basedOnId == null)
                return chain; 
            chain.Add((object)basedOnId);
            System.Collections.Hashtable allStyles;
            allStyles=styles.GetStyles(); 
            Style2 parentStyle;
            parentStyle=GetBasedOnStyle(allStyles); 
            if (parentStyle != null)
            {
                System.Collections.ArrayList parentChain;
                parentChain=parentStyle.GetBasedOnChain(styles); 
                for (int index=0; index<parentChain.Count; index++)
                    chain.Add(parentChain[index] as string); 
                if (parentStyle.GetBasedOnId() == null)
                    return chain; 
            }
            return chain;
        }
        /// <summary>
        /// Looks up the parent by basedOnId, then follows the chain from it. If the chain leads
        /// back to this style, it returns null, so callers act as if there were no parent. For
        /// example, if A is based on B and B on A, A finds B, B's parent is A, and the result is
        /// null. The visited set stops loops that do not pass through this style.
        /// </summary>
        private Style2 GetBasedOnStyle(System.Collections.Hashtable allStyles) {
            Style2 parent = allStyles[basedOnId] as Style2;
            System.Collections.Hashtable visited = new System.Collections.Hashtable();
            Style2 current = parent;
            while (current != null && !visited.Contains(current)) {
                if (current == this)
                    return null;
                visited.Add(current, null);
                string id = current.GetBasedOnId();
                current = id != null ? allStyles[id] as Style2 : null;
            }
            return parent;
        }
        public ValueHolder GetName() {
            return name;
        }
        public RunProperties GetRunFormatting() {
            return runFormatting;
        }
        /// <summary>
        /// Resolves bottom-up. The parent's formatting is resolved first, then a copy of this
        /// style's run formatting is gap-filled from it. For example, a child with bold and a
        /// parent with bold and italic gives the child's bold plus italic, and the child's fallback
        /// size yields to a parent's explicit size. A root style, or one whose parent has another
        /// type, returns its own object directly, not a copy.
        /// </summary>
        public RunProperties GetResolvedRunFormatting(StyleTable styles) {
            if (basedOnId == null)
                return runFormatting; 
            System.Collections.Hashtable allStyles;
            allStyles=styles.GetStyles(); 
            Style2 parentStyle;
            parentStyle=GetBasedOnStyle(allStyles); 
            if (parentStyle != null)
            {
                RunProperties parentFormatting;
                parentFormatting=parentStyle.GetResolvedRunFormatting(styles); 
                if (parentStyle.GetType() != type)
                    return runFormatting; 
                RunProperties merged;
                merged=new RunProperties(runFormatting); 
                merged.MergeFrom(parentFormatting); 
                return merged;
            }
            return runFormatting;
        }
        public ParagraphProperties GetParagraphProperties() {
            return paragraphProperties;
        }
        /// <summary>
        /// Same layering for paragraph properties, with ParagraphProperties.Merge bringing in the
        /// parent's resolved values.
        /// </summary>
        public ParagraphProperties GetResolvedParagraphProperties(StyleTable styles) {
            if (basedOnId == null)
                return paragraphProperties; 
            System.Collections.Hashtable allStyles;
            allStyles=styles.GetStyles(); 
            Style2 parentStyle;
            parentStyle=GetBasedOnStyle(allStyles); 
            if (parentStyle != null)
            {
                ParagraphProperties parentProperties;
                parentProperties=parentStyle.GetResolvedParagraphProperties(styles); 
                if (parentStyle.GetType() != type)
                    return paragraphProperties; 
                ParagraphProperties merged;
                merged=new ParagraphProperties(paragraphProperties); 
                merged.Merge(parentProperties); 
                return merged;
            }
            return paragraphProperties;
        }
        public TableProperties GetTableProperties() {
            return tableProperties;
        }
        /// <summary>
        /// The table, row and cell versions below follow the same scheme, each applying its own
        /// type's merge to a copy of this style's part.
        /// </summary>
        public TableProperties GetResolvedTableProperties(StyleTable styles) {
            if (basedOnId == null)
                return tableProperties; 
            System.Collections.Hashtable allStyles;
            allStyles=styles.GetStyles(); 
            Style2 parentStyle;
            parentStyle=GetBasedOnStyle(allStyles); 
            if (parentStyle != null)
            {
                TableProperties parentProperties;
                parentProperties=parentStyle.GetResolvedTableProperties(styles); 
                if (parentStyle.GetType() != type)
                    return tableProperties; 
                TableProperties merged;
                merged=new TableProperties(tableProperties); 
                merged.Merge(parentProperties); 
                return merged;
            }
            return tableProperties;
        }
        public TableRowProperties GetRowProperties() {
            return rowProperties;
        }
        public TableRowProperties GetResolvedRowProperties(StyleTable styles) {
            if (basedOnId == null)
                return rowProperties; 
            System.Collections.Hashtable allStyles;
            allStyles=styles.GetStyles(); 
            Style2 parentStyle;
            parentStyle=GetBasedOnStyle(allStyles); 
            if (parentStyle != null)
            {
                TableRowProperties parentProperties;
                parentProperties=parentStyle.GetResolvedRowProperties(styles); 
                if (parentStyle.GetType() != type)
                    return rowProperties; 
                TableRowProperties merged;
                merged=new TableRowProperties(rowProperties); 
                merged.MergeFrom(parentProperties); 
                return merged;
            }
            return rowProperties;
        }
        public TableCellProperties GetCellProperties() {
            return cellProperties;
        }
        public TableCellProperties GetResolvedCellProperties(StyleTable styles) {
            if (basedOnId == null)
                return cellProperties; 
            System.Collections.Hashtable allStyles;
            allStyles=styles.GetStyles(); 
            Style2 parentStyle;
            parentStyle=GetBasedOnStyle(allStyles); 
            if (parentStyle != null)
            {
                TableCellProperties parentProperties;
                parentProperties=parentStyle.GetResolvedCellProperties(styles); 
                if (parentStyle.GetType() != type)
                    return cellProperties; 
                TableCellProperties merged;
                merged=new TableCellProperties(cellProperties); 
                merged.Merge(parentProperties); 
                return merged;
            }
            return cellProperties;
        }
        public System.Collections.ArrayList GetTableStyleParts() {
            return tableStyleParts;
        }
        /// <summary>
        /// Each formatting part starts as an empty object rather than null, and the ids start as
        /// empty strings.
        /// </summary>
        protected void Initialize() {
            basedOn=new StyleReference2(); 
            isDefault=false ;
            basedOnId="";
            type="";
            styleId="";
            name=new ValueHolder(); 
            rowProperties=new TableRowProperties(); 
            cellProperties=new TableCellProperties(); 
            runFormatting=new RunProperties(); 
            paragraphProperties=new ParagraphProperties(); 
            tableProperties=new TableProperties(); 
            tableStyleParts=new System.Collections.ArrayList(); 
        }
    } 
}
