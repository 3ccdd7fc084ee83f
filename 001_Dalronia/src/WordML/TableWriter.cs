/*
 * Converts one WordprocessingML table into XSL-FO markup. The reader must be positioned on a w:tbl
 * element, and the output goes to writer. The constructor does all the work. InitializeFields
 * first creates empty property objects and an empty row list. WriteTable then reads the table
 * element in one pass, merging style properties into those fields and collecting one RowReader per
 * w:tr. Only after the closing tag has been read does it write fo:table with its columns, header
 * rows and body rows. Before any row is written, row spans are rebuilt from the vertical-merge
 * markers of all rows, and continuation cells are removed. GetTableLookFlags and WriteBorder are
 * helpers shared by the header and body writers.
 */
#pragma warning disable 1591
namespace Dalronia.WordML
{
    //
    // Class TableWriter
    //
    internal class TableWriter
    {
        // Fields
        private ParagraphProperties paragraphProperties;

        /// <summary>
        /// Run formatting, merged the same way as the paragraph formatting and passed to every
        /// RowReader. GetShading returns it.
        /// </summary>
        private RunProperties runProperties;

        /// <summary>
        /// Starts as an empty object. It is replaced by the parsed w:tblPr and then filled in from
        /// the chosen style. Its extraProperties holds per-region overrides, keyed by the same
        /// names that GetTableLookFlags returns.
        /// </summary>
        private TableProperties tableProperties;

        /// <summary>
        /// Starts as an empty TableGrid and is replaced when w:tblGrid is read. Each RowReader
        /// receives whatever grid object is current when its row is read, so a row read before
        /// w:tblGrid would get the empty one.
        /// </summary>
        private TableGrid grid;

        /// <summary>
        /// Row properties filled only from a named table style. The default table style never
        /// touches them. They are merged into each body row's own properties just before that row
        /// is written.
        /// </summary>
        private TableRowProperties rowProperties;

        /// <summary>
        /// Cell properties filled only from a named table style. They are merged into every cell's
        /// properties in the header and body loops, before any cell attribute is written.
        /// </summary>
        private TableCellProperties cellProperties;

        /// <summary>
        /// RowReader objects in document order, one per w:tr. The cell lists inside them are
        /// reversed, pruned and given row spans before output, so the lists differ from what
        /// RowReader first produced.
        /// </summary>
        private System.Collections.ArrayList rows;

        // Constructors
        public TableWriter(WordMlReader reader, FoWriter documentWriter, FoWriter writer)
        {
            // Must run before WriteTable. WriteTable calls Merge and MergeFrom on these fields and
            // adds to rows, so every one of them has to exist already.
            this.InitializeFields();
            // Consumes the reader up to the closing w:tbl tag and writes the whole table. No
            // further call is needed after construction; the getters only expose the merged state.
            this.WriteTable(reader, documentWriter, writer);
        }

        // Methods
        protected void WriteTable(WordMlReader reader, FoWriter documentWriter, FoWriter writer)
        {
            // Clears the reader's textBox before any table content is read. The reader is shared
            // with the row, cell and paragraph readers created below.
            reader.textBox = null;
            // rowText is an in-memory buffer, and rowWriter wraps it and is handed to every
            // RowReader. Anything a RowReader writes there stays in the buffer, because this
            // method never copies rowText into writer. Cell content reaches the output through
            // each cell's own writer instead.
            System.IO.StringWriter rowText = new System.IO.StringWriter();
            FoWriter rowWriter = new FoWriter(rowText);
            // Ensures the reader's default table style is merged exactly once. That happens at
            // w:tblPr when present, at the first w:tr when there is no w:tblPr, or after the loop
            // when neither element appears.
            bool propertiesRead = false;
            // Moves back from any attribute to the element node, so that IsEmptyElement tests the
            // w:tbl element itself. A self-closing table skips the loop entirely and gets only the
            // default table properties merged below.
            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
                // Reads node by node until the end tag named w:tbl, or until the reader runs out
                // of input. Each handled element is passed to a constructor that reads it; the
                // loop then continues with whatever node follows. Unhandled names are skipped
                // without any effect.
                while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.Name.Equals("w:tbl")))
                {
                    string elementName;
                    if ((elementName = reader.Name) != null)
                    {
                        // The parsed table properties replace the initial empty object. Whether
                        // w:tblPr names a style, and whether the style sheet contains it, decides
                        // which source fills in the rest.
                        if (elementName == "w:tblPr")
                        {
                            this.tableProperties = new TableProperties(reader);
                            // Two cases fall through to the default table style in the else
                            // branch: GetStyle() is null, or it has a null value.
                            if (this.tableProperties.GetStyle() != null && this.tableProperties.GetStyle().GetValue() != null)
                            {
                                // Looks the named style up in the reader's style sheet and casts
                                // it to Style2. When the lookup yields null, the else branch below
                                // uses the reader's default table style instead.
                                Style2 style = (Style2)reader.GetStyleSheet().GetStyles()[this.tableProperties.GetStyle().GetValue()];
                                if (style != null)
                                {
                                    // A named style fills all five property sets, each taken from
                                    // the style's resolved values through the same style sheet.
                                    // The default style used in the other branches fills only the
                                    // table, paragraph and run sets, so rowProperties and
                                    // cellProperties stay empty for unnamed tables.
                                    this.tableProperties.Merge(style.GetResolvedTableProperties(reader.GetStyleSheet()));
                                    this.rowProperties.MergeFrom(style.GetResolvedRowProperties(reader.GetStyleSheet()));
                                    this.cellProperties.Merge(style.GetResolvedCellProperties(reader.GetStyleSheet()));
                                    this.paragraphProperties.Merge(style.GetResolvedParagraphProperties(reader.GetStyleSheet()));
                                    this.runProperties.MergeFrom(style.GetResolvedRunFormatting(reader.GetStyleSheet()));
                                    // Replaces the conditional overrides with the named style's
                                    // set instead of merging them. The body-row and body-cell
                                    // loops later look these up by flag names such as firstRow or
                                    // swCell.
                                    this.tableProperties.extraProperties = style.GetResolvedTableProperties(reader.GetStyleSheet()).extraProperties;
                                }
                                else
                                {
                                    // Fallback for a style name that is not found. It uses the
                                    // same three merges as a table without any style name.
                                    this.tableProperties.Merge(reader.GetTableStyle().GetTableProperties());
                                    this.paragraphProperties.Merge(reader.GetTableStyle().GetParagraphProperties());
                                    this.runProperties.MergeFrom(reader.GetTableStyle().GetRunFormatting());
                                }
                            }
                            else
                            {
                                this.tableProperties.Merge(reader.GetTableStyle().GetTableProperties());
                                this.paragraphProperties.Merge(reader.GetTableStyle().GetParagraphProperties());
                                this.runProperties.MergeFrom(reader.GetTableStyle().GetRunFormatting());
                            }
                            // Setting this here keeps the first w:tr from merging the default
                            // table style a second time on top of what was just merged.
                            propertiesRead = true;
                            continue;
                        }
                        if (elementName == "w:tblGrid")
                        {
                            // Replaces the empty grid from InitializeFields. Every RowReader
                            // constructed after this point receives this grid, and the column
                            // output and span bounding below use it.
                            this.grid = new TableGrid(reader);
                            continue;
                        }
                        if (elementName == "w:tr")
                        {
                            // A table without w:tblPr still gets the default table style. It is
                            // merged before the first row is constructed, so that row already sees
                            // the merged values.
                            if (!propertiesRead)
                            {
                                this.tableProperties.Merge(reader.GetTableStyle().GetTableProperties());
                                this.paragraphProperties.Merge(reader.GetTableStyle().GetParagraphProperties());
                                this.runProperties.MergeFrom(reader.GetTableStyle().GetRunFormatting());
                                propertiesRead = true;
                            }
                            // RowReader reads the whole w:tr. It receives the current table
                            // properties, grid, paragraph properties and run properties, writes
                            // into rowWriter, and is given documentWriter as well. The row's cells
                            // are later read back through row.cells.
                            this.rows.Add(new RowReader(reader, documentWriter, rowWriter, this.tableProperties, this.grid, this.paragraphProperties, this.runProperties));
                            continue;
                        }
                        if (elementName == "w:p")
                        {
                            // A paragraph that sits directly inside the table element is written
                            // to writer at once. It therefore appears in the output before the
                            // fo:table, which is only written after the loop ends.
                            new ParagraphReader(reader, documentWriter, writer);
                            continue;
                        }
                    }
                }
            }
            // Covers tables with neither w:tblPr nor w:tr, such as a self-closing w:tbl. Only
            // table properties are merged here; paragraph and run properties stay as created.
            if (!propertiesRead)
            {
                this.tableProperties.Merge(reader.GetTableStyle().GetTableProperties());
            }
            // gridWidth becomes the grid column widths joined by '+'. For example, widths 2000 and
            // 3000 give "2000+3000", which is later spliced into expressions such as "100% - (
            // 2000+3000 ) ". It stays null when the grid has no columns, and the float, alignment
            // and width code then take its null branches.
            string gridWidth = null;
            if (this.grid != null)
            {
                System.Collections.ArrayList columns = this.grid.GetGridColumns();
                for (int i = 0; i < columns.Count; i++)
                {
                    GridColumn column = columns[i] as GridColumn;
                    // In C#, concatenating onto a null string starts from an empty string, so the
                    // first width needs no special case.
                    gridWidth += column.GetWidth();
                    if (i != columns.Count - 1)
                    {
                        gridWidth += "+";
                    }
                }
            }
            // Set once fo:float has been opened. It later suppresses the table-level alignment and
            // cell-margin attributes, and it makes the end of the method close fo:float after
            // fo:table.
            bool isFloating = false;
            // Every piece of output for the table sits inside this test. It combines the nesting
            // tracker's GetKind and GetType values with reader.isInHyperlink and
            // reader.pendingEndCount, exactly as written. When the test is false, the rows have
            // still been consumed from the reader, but none of the markup below is written.
            if ((reader.GetNestingTracker().GetKind() != 2 || reader.GetNestingTracker().GetType() == 5 || reader.GetNestingTracker().GetType() == -1 || reader.GetNestingTracker().GetType() == 4 || reader.isInHyperlink) && (reader.pendingEndCount < 1 || reader.isInHyperlink || reader.GetNestingTracker().GetType() == 5))
            {
                // Starts from the table justification value. Visual bidi may set it to right and
                // center justification may set it back, and both happen before any attribute
                // depends on it.
                string alignment = null;
                if (this.tableProperties.GetJustification() != null)
                {
                    alignment = this.tableProperties.GetJustification().GetValue();
                }
                // A floating position wraps the table in fo:float with float="center". The before,
                // margin-top, start and end attributes then depend on the vertical and horizontal
                // anchor (text, margin or page), and on whether an alignment or a numeric offset
                // was given.
                if (this.tableProperties.GetFloatingPosition() != null)
                {
                    writer.WriteStartElement("fo:float");
                    writer.WriteAttributeString("float", "center");
                    // Offsets are written as expressions scaled by 0.05pt. For example, a
                    // horizontal position of 1440 gives "1440*0.05pt". When the position is null,
                    // the concatenation gives just "*0.05pt", which the next tests replace with
                    // "0pt".
                    string horizontalOffset = this.tableProperties.GetFloatingPosition().GetHorizontalPosition() + "*0.05pt";
                    string verticalOffset = this.tableProperties.GetFloatingPosition().GetVerticalPosition() + "*0.05pt";
                    if (this.tableProperties.GetFloatingPosition().GetHorizontalPosition() == null)
                    {
                        horizontalOffset = "0pt";
                    }
                    if (this.tableProperties.GetFloatingPosition().GetVerticalPosition() == null)
                    {
                        verticalOffset = "0pt";
                    }
                    // With a text vertical anchor, only an explicit vertical offset is used,
                    // written as margin-top. An alignment is ignored for this anchor.
                    if (this.tableProperties.GetFloatingPosition().GetVerticalAnchor() == "text" && this.tableProperties.GetFloatingPosition().GetVerticalPosition() != null)
                    {
                        writer.WriteAttributeString("margin-top", verticalOffset);
                    }
                    // With a margin vertical anchor, the alignments top, bottom and center map to
                    // a before value of 0pt, 100% and 50%. Without an alignment, before is 0pt and
                    // any explicit offset becomes margin-top.
                    if (this.tableProperties.GetFloatingPosition().GetVerticalAnchor() == "margin")
                    {
                        if (this.tableProperties.GetFloatingPosition().GetVerticalAlignment() != null)
                        {
                            if (this.tableProperties.GetFloatingPosition().GetVerticalAlignment() == "top")
                            {
                                writer.WriteAttributeString("before", "0pt");
                            }
                            if (this.tableProperties.GetFloatingPosition().GetVerticalAlignment() == "bottom")
                            {
                                writer.WriteAttributeString("before", "100%");
                            }
                            if (this.tableProperties.GetFloatingPosition().GetVerticalAlignment() == "center")
                            {
                                writer.WriteAttributeString("before", "50%");
                            }
                        }
                        else
                        {
                            // The no-alignment case keeps before at 0pt, so an offset moves the
                            // float only through margin-top.
                            writer.WriteAttributeString("before", "0pt");
                            if (this.tableProperties.GetFloatingPosition().GetVerticalPosition() != null)
                            {
                                writer.WriteAttributeString("margin-top", verticalOffset);
                            }
                        }
                    }
                    // With a page vertical anchor, positions are expressed through page entity
                    // references whose names end in reader.tableTotal. For example, the top case
                    // produces before="-&margin-top-page_N;", where N is reader.tableTotal.
                    if (this.tableProperties.GetFloatingPosition().GetVerticalAnchor() == "page")
                    {
                        if (this.tableProperties.GetFloatingPosition().GetVerticalAlignment() != null)
                        {
                            if (this.tableProperties.GetFloatingPosition().GetVerticalAlignment() == "top")
                            {
                                // The sequence of start attribute, string, entity reference and
                                // end attribute builds one attribute value that contains an entity
                                // reference between pieces of literal text. A single string value
                                // could not hold the reference.
                                writer.WriteStartAttribute("before", null);
                                writer.WriteString("-");
                                writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
                                writer.WriteEndAttribute();
                            }
                            if (this.tableProperties.GetFloatingPosition().GetVerticalAlignment() == "bottom")
                            {
                                // Bottom alignment adds the height-page_ entity to the negated
                                // top-margin entity. This entity name is built from
                                // reader.listTotal, whereas the margin entity name uses
                                // reader.tableTotal.
                                writer.WriteStartAttribute("before", null);
                                writer.WriteString("-");
                                writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
                                writer.WriteString("+");
                                writer.WriteEntityRef("height-page_" + reader.listTotal);
                                writer.WriteEndAttribute();
                            }
                            // On the page anchor, center alignment uses the same plain 50% as the
                            // margin anchor, with no entity references.
                            if (this.tableProperties.GetFloatingPosition().GetVerticalAlignment() == "center")
                            {
                                writer.WriteAttributeString("before", "50%");
                            }
                        }
                        else
                        {
                            // Without an alignment, the float starts at the negated page top
                            // margin, and any explicit vertical offset is added separately as
                            // margin-top.
                            writer.WriteStartAttribute("before", null);
                            writer.WriteString("-");
                            writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
                            writer.WriteEndAttribute();
                            if (this.tableProperties.GetFloatingPosition().GetVerticalPosition() != null)
                            {
                                writer.WriteAttributeString("margin-top", verticalOffset);
                            }
                        }
                    }
                    // For a text horizontal anchor, left keeps start at 0pt and puts end at the
                    // width left over after the table. Right mirrors this. Center splits the free
                    // space equally and writes nothing when gridWidth is null.
                    if (this.tableProperties.GetFloatingPosition().GetHorizontalAnchor() == "text")
                    {
                        if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() != null)
                        {
                            if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() == "left")
                            {
                                writer.WriteAttributeString("start", "0pt");
                                if (gridWidth != null)
                                {
                                    // With gridWidth "2000+3000", end becomes "100% - ( 2000+3000
                                    // ) ", which leaves exactly the grid width between start and
                                    // end. Without a grid width, end is the full 100%.
                                    writer.WriteAttributeString("end", "100% - ( " + gridWidth + " ) ");
                                }
                                else
                                {
                                    writer.WriteAttributeString("end", "100%");
                                }
                            }
                            // Right alignment swaps the roles of start and end: start takes the
                            // free space and end is 0pt.
                            if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() == "right")
                            {
                                if (gridWidth != null)
                                {
                                    writer.WriteAttributeString("start", "100% - ( " + gridWidth + " ) ");
                                }
                                else
                                {
                                    writer.WriteAttributeString("start", "100%");
                                }
                                writer.WriteAttributeString("end", "0pt");
                            }
                            // Centering gives each side half of the free space. For example,
                            // gridWidth "2000+3000" yields start and end both set to
                            // "50%-(2000+3000)*0.5".
                            if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() == "center" && gridWidth != null)
                            {
                                writer.WriteAttributeString("start", "50%-(" + gridWidth + ")*0.5");
                                writer.WriteAttributeString("end", "50%-(" + gridWidth + ")*0.5");
                            }
                        }
                        else
                        {
                            // Without an alignment, the horizontal offset becomes start, and end
                            // takes whatever remains after the table width and that offset. For
                            // example, "100% - (2000+3000) - 1440*0.05pt".
                            writer.WriteAttributeString("start", horizontalOffset);
                            if (gridWidth != null)
                            {
                                writer.WriteAttributeString("end", "100% - (" + gridWidth + ") - " + horizontalOffset);
                            }
                            else
                            {
                                writer.WriteAttributeString("end", "100% - " + horizontalOffset);
                            }
                        }
                    }
                    // The margin horizontal anchor follows the same rules as the text anchor. Only
                    // the spacing inside the end expression of the no-alignment case differs.
                    if (this.tableProperties.GetFloatingPosition().GetHorizontalAnchor() == "margin")
                    {
                        if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() != null)
                        {
                            if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() == "left")
                            {
                                writer.WriteAttributeString("start", "0pt");
                                if (gridWidth != null)
                                {
                                    writer.WriteAttributeString("end", "100% - ( " + gridWidth + " ) ");
                                }
                                else
                                {
                                    writer.WriteAttributeString("end", "100%");
                                }
                            }
                            if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() == "right")
                            {
                                if (gridWidth != null)
                                {
                                    writer.WriteAttributeString("start", "100% - ( " + gridWidth + " ) ");
                                }
                                else
                                {
                                    writer.WriteAttributeString("start", "100%");
                                }
                                writer.WriteAttributeString("end", "0pt");
                            }
                            if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() == "center" && gridWidth != null)
                            {
                                writer.WriteAttributeString("start", "50%-(" + gridWidth + ")*0.5");
                                writer.WriteAttributeString("end", "50%-(" + gridWidth + ")*0.5");
                            }
                        }
                        else
                        {
                            // Offset case for the margin anchor: start is the offset, and end
                            // subtracts both the grid width and the offset from 100%.
                            writer.WriteAttributeString("start", horizontalOffset);
                            if (gridWidth != null)
                            {
                                writer.WriteAttributeString("end", "100%-(" + gridWidth + ")-" + horizontalOffset);
                            }
                            else
                            {
                                writer.WriteAttributeString("end", "100%-" + horizontalOffset);
                            }
                        }
                    }
                    // The page horizontal anchor builds start and end from the margin-left-page_
                    // and margin-right-page_ entity references for reader.tableTotal, combined
                    // with the same grid-width arithmetic as the other anchors.
                    if (this.tableProperties.GetFloatingPosition().GetHorizontalAnchor() == "page")
                    {
                        if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() != null)
                        {
                            if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() == "left")
                            {
                                // Left on the page: start is the negated left page margin entity,
                                // and end adds that entity back to the free-space expression.
                                writer.WriteStartAttribute("start", null);
                                writer.WriteString("-");
                                writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                                writer.WriteEndAttribute();
                                if (gridWidth != null)
                                {
                                    writer.WriteStartAttribute("end", null);
                                    writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                                    writer.WriteString("+");
                                    writer.WriteString("100%-(" + gridWidth + ")");
                                    writer.WriteEndAttribute();
                                }
                                else
                                {
                                    writer.WriteStartAttribute("end", null);
                                    writer.WriteString("-");
                                    writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                                    writer.WriteString("+");
                                    writer.WriteString("100%");
                                    writer.WriteEndAttribute();
                                }
                            }
                            // Right on the page: start is the right page margin entity plus the
                            // free space when gridWidth is known, and end is the negated right
                            // page margin.
                            if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() == "right")
                            {
                                if (gridWidth != null)
                                {
                                    writer.WriteStartAttribute("start", null);
                                    writer.WriteEntityRef("margin-right-page_" + reader.tableTotal);
                                    writer.WriteString("+");
                                    writer.WriteString("100%-(" + gridWidth + ")");
                                    writer.WriteEndAttribute();
                                }
                                else
                                {
                                    // Without a grid width, start falls back to 0pt, while end
                                    // still carries the negated right page margin.
                                    writer.WriteAttributeString("start", "0pt");
                                }
                                writer.WriteStartAttribute("end", null);
                                writer.WriteString("-");
                                writer.WriteEntityRef("margin-right-page_" + reader.tableTotal);
                                writer.WriteString("+");
                                writer.WriteString("0pt");
                                writer.WriteEndAttribute();
                            }
                            // Center on the page: each side is the negated page margin for that
                            // side, plus half of the width-page_ entity (named from
                            // reader.listTotal), minus half of gridWidth. Nothing is written when
                            // gridWidth is null.
                            if (this.tableProperties.GetFloatingPosition().GetHorizontalAlignment() == "center" && gridWidth != null)
                            {
                                writer.WriteStartAttribute("start", null);
                                writer.WriteString("-");
                                writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                                writer.WriteString("+0.5*");
                                writer.WriteEntityRef("width-page_" + reader.listTotal);
                                writer.WriteString(" - ");
                                writer.WriteString(" ( ");
                                writer.WriteString(gridWidth);
                                writer.WriteString(" ) ");
                                writer.WriteString("*0.5");
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("end", null);
                                writer.WriteString("-");
                                writer.WriteEntityRef("margin-right-page_" + reader.tableTotal);
                                writer.WriteString("+0.5*");
                                writer.WriteEntityRef("width-page_" + reader.listTotal);
                                writer.WriteString(" - ");
                                writer.WriteString(" ( ");
                                writer.WriteString(gridWidth);
                                writer.WriteString(" ) ");
                                writer.WriteString("*0.5");
                                writer.WriteEndAttribute();
                            }
                        }
                        else
                        {
                            // Offset on the page: start is the negated left page margin plus the
                            // offset. End adds the left page margin entity back, subtracts the
                            // offset, and adds the free space (or 100% when there is no grid
                            // width).
                            writer.WriteStartAttribute("start", null);
                            writer.WriteString("-");
                            writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                            writer.WriteString("+");
                            writer.WriteString(horizontalOffset);
                            writer.WriteEndAttribute();
                            if (gridWidth != null)
                            {
                                writer.WriteStartAttribute("end", null);
                                writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                                writer.WriteString("-");
                                writer.WriteString(horizontalOffset);
                                writer.WriteString("+");
                                writer.WriteString("100%-(" + gridWidth + ")");
                                writer.WriteEndAttribute();
                            }
                            else
                            {
                                writer.WriteStartAttribute("end", null);
                                writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                                writer.WriteString("-");
                                writer.WriteString(horizontalOffset);
                                writer.WriteString("+");
                                writer.WriteString("100%");
                                writer.WriteEndAttribute();
                            }
                        }
                    }
                    // Set only inside the floating branch, after fo:float has been opened, so the
                    // close at the very end matches exactly one open.
                    isFloating = true;
                }
                // Visual bidi reverses each row's cell list in place. Every later pass therefore
                // sees the reversed order: span counting, the merge matrices, cell removal and
                // output. It also forces alignment to right, unless the justification check below
                // restores center.
                if (this.tableProperties.GetBidiVisual() != null && this.tableProperties.GetBidiVisual().GetState() == "on")
                {
                    for (int i = 0; i < this.rows.Count; i++)
                    {
                        RowReader row = (RowReader)this.rows[i];
                        // A new list is built for each row and then assigned back to row.cells.
                        // The loop reads the old list, which stays unchanged while it is being
                        // reversed.
                        System.Collections.ArrayList reversed = new System.Collections.ArrayList();
                        for (int j = row.cells.Count - 1; j >= 0; j--)
                        {
                            reversed.Add(row.cells[j] as CellReader);
                        }
                        row.cells = reversed;
                    }
                    // The value assigned here can still be replaced by the center justification
                    // test that follows.
                    alignment = "right";
                }
                // Center justification takes precedence over the right alignment set by bidi.
                // Other justification values keep whatever alignment was chosen earlier.
                if (this.tableProperties.GetJustification() != null)
                {
                    if (this.tableProperties.GetJustification().GetValue() == "center")
                    {
                        alignment = "center";
                    }
                }
                // From here until the first fo:table-column, every WriteAttributeString lands on
                // fo:table. All table-level attributes must therefore be written before any child
                // element is started.
                writer.WriteStartElement("fo:table");
                writer.WriteAttributeString("table-format", "word");
                // Each table border that exists and is not empty is written through WriteBorder,
                // either as a shorthand or as separate parts. The inside borders use the side
                // names insideh and insidev, which end up in attribute names such as
                // border-insideh.
                if (this.tableProperties.GetBorders() != null)
                {
                    if (this.tableProperties.GetBorders().GetTopBorder() != null && !this.tableProperties.GetBorders().GetTopBorder().IsEmpty())
                    {
                        this.WriteBorder(writer, this.tableProperties.GetBorders().GetTopBorder(), "top");
                    }
                    if (this.tableProperties.GetBorders().GetBottomBorder() != null && !this.tableProperties.GetBorders().GetBottomBorder().IsEmpty())
                    {
                        this.WriteBorder(writer, this.tableProperties.GetBorders().GetBottomBorder(), "bottom");
                    }
                    if (this.tableProperties.GetBorders().GetLeftBorder() != null && !this.tableProperties.GetBorders().GetLeftBorder().IsEmpty())
                    {
                        this.WriteBorder(writer, this.tableProperties.GetBorders().GetLeftBorder(), "left");
                    }
                    if (this.tableProperties.GetBorders().GetRightBorder() != null && !this.tableProperties.GetBorders().GetRightBorder().IsEmpty())
                    {
                        this.WriteBorder(writer, this.tableProperties.GetBorders().GetRightBorder(), "right");
                    }
                    if (this.tableProperties.GetBorders().GetInsideHorizontalBorder() != null && !this.tableProperties.GetBorders().GetInsideHorizontalBorder().IsEmpty())
                    {
                        // Inside borders are written as attributes on the table element. They are
                        // not distributed to individual cells here.
                        this.WriteBorder(writer, this.tableProperties.GetBorders().GetInsideHorizontalBorder(), "insideh");
                    }
                    if (this.tableProperties.GetBorders().GetInsideVerticalBorder() != null && !this.tableProperties.GetBorders().GetInsideVerticalBorder().IsEmpty())
                    {
                        this.WriteBorder(writer, this.tableProperties.GetBorders().GetInsideVerticalBorder(), "insidev");
                    }
                }
                // Alignment margins are written only for tables that are not floating; floating
                // tables were already positioned through fo:float. The width used is the explicit
                // table width when one is set, otherwise gridWidth.
                if (alignment == "center" || alignment == "right")
                {
                    if (!isFloating)
                    {
                        if (alignment == "center")
                        {
                            // Centering needs some width to center: either a table width value or
                            // the summed grid width.
                            if (this.tableProperties.GetWidth() != null && this.tableProperties.GetWidth().GetWidth() != null || gridWidth != null)
                            {
                                // When reader.paragraphCount is 0, margin-left is an expression
                                // over page entities: -(L - 0.5*(P + (L - R) - W)). Here L and R
                                // are the left and right page margin entities, P is the page width
                                // entity and W is the table width. Otherwise both margins simply
                                // get half of the free space.
                                if (reader.paragraphCount == 0)
                                {
                                    writer.WriteStartAttribute("margin-left", null);
                                    writer.WriteString(" - (");
                                    writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                                    writer.WriteString(" - 0.5*(");
                                    writer.WriteEntityRef("width-page_" + reader.listTotal);
                                    writer.WriteString(" + (");
                                    writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                                    writer.WriteString(" - ");
                                    writer.WriteEntityRef("margin-right-page_" + reader.tableTotal);
                                    writer.WriteString(" ) ");
                                    writer.WriteString(" - ");
                                    if (this.tableProperties.GetWidth() != null && this.tableProperties.GetWidth().GetWidth() != null)
                                    {
                                        writer.WriteString(this.tableProperties.GetWidth().GetWidth());
                                    }
                                    else
                                    {
                                        writer.WriteString(" ( " + gridWidth + " ) ");
                                    }
                                    writer.WriteString(" ) ) ");
                                    writer.WriteEndAttribute();
                                }
                                else
                                {
                                    // Centering within the current block uses the table width when
                                    // one is set, otherwise gridWidth, and puts half of the
                                    // remaining space on each side.
                                    string margin = null;
                                    if (this.tableProperties.GetWidth() != null && this.tableProperties.GetWidth().GetWidth() != null)
                                    {
                                        margin = "100% - (" + this.tableProperties.GetWidth().GetWidth() + ")";
                                    }
                                    else
                                    {
                                        margin = "100% - (" + gridWidth + ")";
                                    }
                                    // For example, a table width of 4320 gives "(100% -
                                    // (4320))*0.5" for both margin-left and margin-right.
                                    margin = "(" + margin + ")*0.5";
                                    writer.WriteAttributeString("margin-left", margin);
                                    writer.WriteAttributeString("margin-right", margin);
                                }
                            }
                            else
                            {
                                // With no width known, only the maxima of start and end are set,
                                // and the exact margins are left open.
                                writer.WriteAttributeString("start.maximum", "100%");
                                writer.WriteAttributeString("end.maximum", "100%");
                            }
                        }
                        // Right alignment does not depend on reader.paragraphCount. It uses the
                        // same width choice as centering.
                        if (alignment == "right")
                        {
                            if (this.tableProperties.GetWidth() != null && this.tableProperties.GetWidth().GetWidth() != null || gridWidth != null)
                            {
                                string marginLeft = null;
                                if (this.tableProperties.GetWidth() != null && this.tableProperties.GetWidth().GetWidth() != null)
                                {
                                    marginLeft = "100% - (" + this.tableProperties.GetWidth().GetWidth() + ")";
                                }
                                else
                                {
                                    marginLeft = "100% - (" + gridWidth + ")";
                                }
                                // Pushes the table over by all of the free space. For example,
                                // gridWidth "2000+3000" gives margin-left "100% - (2000+3000)".
                                writer.WriteAttributeString("margin-left", marginLeft);
                            }
                            else
                            {
                                writer.WriteAttributeString("start.maximum", "100%");
                            }
                        }
                    }
                }
                // Applies to tables that are not floating and have table-level cell margins. The
                // top and bottom cell margins are negated onto the table. For left-aligned tables,
                // the left and right cell margins and the indent are folded into the table margins
                // as well.
                if (this.tableProperties.GetCellMargins() != null && !isFloating)
                {
                    if (this.tableProperties.GetCellMargins().GetTopMargin() != null && this.tableProperties.GetCellMargins().GetTopMargin().GetWidth() != null)
                    {
                        // A top cell margin of 108 becomes margin-top "-(108)". The bottom margin
                        // is treated the same way.
                        writer.WriteAttributeString("margin-top", "-(" + this.tableProperties.GetCellMargins().GetTopMargin().GetWidth() + ")");
                    }
                    if (this.tableProperties.GetCellMargins().GetBottomMargin() != null && this.tableProperties.GetCellMargins().GetBottomMargin().GetWidth() != null)
                    {
                        writer.WriteAttributeString("margin-bottom", "-(" + this.tableProperties.GetCellMargins().GetBottomMargin().GetWidth() + ")");
                    }
                    // Centered and right-aligned tables already have their horizontal margins, so
                    // only the top and bottom compensation applies to them.
                    if (alignment != "right" && alignment != "center")
                    {
                        // When reader.paragraphCount is positive, only the indent is used, as
                        // start-indent, and the left and right cell margins are ignored.
                        if (reader.paragraphCount > 0)
                        {
                            if (this.tableProperties.GetIndent() != null && this.tableProperties.GetIndent().GetWidth() != null)
                            {
                                writer.WriteAttributeString("start-indent", this.tableProperties.GetIndent().GetWidth());
                            }
                        }
                        else
                        {
                            // When reader.paragraphCount is 0, the left cell margin is subtracted
                            // from the indent or negated on its own, and the result is written as
                            // margin-left. An indent without a left cell margin becomes
                            // start-indent.
                            if (this.tableProperties.GetCellMargins().GetLeftMargin() != null && this.tableProperties.GetCellMargins().GetLeftMargin().GetWidth() != null)
                            {
                                if (this.tableProperties.GetIndent() != null && this.tableProperties.GetIndent().GetWidth() != null)
                                {
                                    // For example, an indent of 720 and a left cell margin of 108
                                    // give margin-left "720 - (108)".
                                    writer.WriteAttributeString("margin-left", this.tableProperties.GetIndent().GetWidth() + " - (" + this.tableProperties.GetCellMargins().GetLeftMargin().GetWidth() + ")");
                                }
                                else
                                {
                                    writer.WriteAttributeString("margin-left", "-(" + this.tableProperties.GetCellMargins().GetLeftMargin().GetWidth() + ")");
                                }
                            }
                            else if (this.tableProperties.GetIndent() != null && this.tableProperties.GetIndent().GetWidth() != null)
                            {
                                writer.WriteAttributeString("start-indent", this.tableProperties.GetIndent().GetWidth());
                            }
                            // The right cell margin is negated onto margin-right only in this
                            // reader.paragraphCount == 0 path.
                            if (this.tableProperties.GetCellMargins().GetRightMargin() != null && this.tableProperties.GetCellMargins().GetRightMargin().GetWidth() != null)
                            {
                                writer.WriteAttributeString("margin-right", "-(" + this.tableProperties.GetCellMargins().GetRightMargin().GetWidth() + ")");
                            }
                        }
                    }
                }
                else if (this.tableProperties.GetIndent() != null && this.tableProperties.GetIndent().GetWidth() != null)
                {
                    // Reached when the table floats or has no table-level cell margins. The indent
                    // alone then becomes start-indent.
                    writer.WriteAttributeString("start-indent", this.tableProperties.GetIndent().GetWidth());
                }
                // The layout object's type value is copied verbatim as table-layout when it is
                // present.
                if (this.tableProperties.GetLayout() != null && this.tableProperties.GetLayout().GetType() != null)
                {
                    writer.WriteAttributeString("table-layout", this.tableProperties.GetLayout().GetType());
                }
                // An explicit table width takes precedence over the summed grid width. When
                // neither is available, no width attribute is written.
                if (this.tableProperties.GetWidth() != null && this.tableProperties.GetWidth().GetWidth() != null)
                {
                    writer.WriteAttributeString("width", this.tableProperties.GetWidth().GetWidth());
                }
                else if (gridWidth != null)
                {
                    writer.WriteAttributeString("width", gridWidth);
                }
                // Table cell spacing is written as border-separation on fo:table.
                if (this.tableProperties.GetCellSpacing() != null && this.tableProperties.GetCellSpacing().GetWidth() != null)
                {
                    writer.WriteAttributeString("border-separation", this.tableProperties.GetCellSpacing().GetWidth());
                }
                // Writes one fo:table-column per grid column. The order is reversed unless bidi is
                // absent or "off", so that the column widths line up with the reversed cell lists.
                if (this.grid != null)
                {
                    if (this.tableProperties.GetBidiVisual() == null || this.tableProperties.GetBidiVisual().GetState() == "off")
                    {
                        for (int i = 0; i < this.grid.GetGridColumnCount(); i++)
                        {
                            writer.WriteStartElement("fo:table-column");
                            GridColumn column = this.grid.GetGridColumns(i);
                            writer.WriteAttributeString("column-width", column.GetWidth());
                            writer.WriteEndElement();
                        }
                    }
                    else
                    {
                        // Reverse order starts at the last grid column. This loop and the forward
                        // loop both read each width from the grid by index.
                        for (int i = this.grid.GetGridColumnCount() - 1; i >= 0; i--)
                        {
                            writer.WriteStartElement("fo:table-column");
                            GridColumn column = this.grid.GetGridColumns(i);
                            writer.WriteAttributeString("column-width", column.GetWidth());
                            writer.WriteEndElement();
                        }
                    }
                }
                // columnCount is the widest row measured in grid columns, that is, the sum of each
                // row's bounded gridSpan values. For example, a row with spans 2 and 1 counts as
                // 3. It sizes the three matrices below.
                int columnCount = 0;
                for (int i = 0; i < this.rows.Count; i++)
                {
                    RowReader row = (RowReader)this.rows[i];
                    int span = 0;
                    for (int j = 0; j < row.cells.Count; j++)
                    {
                        CellReader cell = (CellReader)row.cells[j];
                        // Spans pass through GetBoundedGridSpan, so a span larger than the grid
                        // counts as the grid's column count.
                        span += this.GetBoundedGridSpan(cell);
                    }
                    if (span > columnCount)
                    {
                        columnCount = span;
                    }
                }
                // Three matrices, indexed column first and row second. rowSpans holds the number
                // of rows spanned, at the grid column and row where a vertical merge starts.
                // mergeStates marks each grid position as a continuation (0) or not (1). cellSpans
                // holds each cell's bounded span indexed by cell position, not by grid column.
                Dalronia.Core.Matrix rowSpans = new Dalronia.Core.Matrix(columnCount, this.rows.Count);
                Dalronia.Core.Matrix mergeStates = new Dalronia.Core.Matrix(columnCount, this.rows.Count);
                Dalronia.Core.Matrix cellSpans = new Dalronia.Core.Matrix(columnCount, this.rows.Count);
                // Every entry starts at -1000, which the code treats as unset. The rowSpans scan
                // below acts only on entries that differ from it.
                rowSpans.Set(-1000d);
                mergeStates.Set(-1000d);
                cellSpans.Set(-1000d);
                // Filled by cell index j. The column-lookup pass below walks these spans to turn a
                // grid column back into a cell index.
                for (int i = 0; i < this.rows.Count; i++)
                {
                    RowReader row = (RowReader)this.rows[i];
                    for (int j = 0; j < row.cells.Count; j++)
                    {
                        CellReader cell = (CellReader)row.cells[j];
                        int span = this.GetBoundedGridSpan(cell);
                        cellSpans.Set(j, i, (double)span);
                    }
                }
                // offset converts a cell index into a grid column. After a cell spanning n
                // columns, later cells shift right by n - 1. For example, spans 2 and 1 place cell
                // 0 on columns 0 and 1, and cell 1 on column 2.
                for (int i = 0; i < this.rows.Count; i++)
                {
                    RowReader row = (RowReader)this.rows[i];
                    int offset = 0;
                    for (int j = 0; j < row.cells.Count; j++)
                    {
                        CellReader cell = (CellReader)row.cells[j];
                        // A cell whose vertical merge value is "continue" marks all of its grid
                        // columns with 0. Any other cell, including one without cell properties,
                        // marks them with 1.
                        if (cell.GetCellProperties() != null && cell.GetCellProperties().GetVerticalMerge().GetValue() == "continue")
                        {
                            mergeStates.Set(j + offset, i, 0d);
                            int span = this.GetBoundedGridSpan(cell);
                            for (int k = 0; k < span - 1; k++)
                            {
                                mergeStates.Set(j + offset + k + 1, i, 0d);
                            }
                            // Both branches advance offset by the same amount. Only the value
                            // written differs, so the grid positions line up across the two kinds
                            // of cell.
                            offset += span - 1;
                        }
                        else
                        {
                            mergeStates.Set(j + offset, i, 1d);
                            int span = this.GetBoundedGridSpan(cell);
                            for (int k = 0; k < span - 1; k++)
                            {
                                mergeStates.Set(j + offset + k + 1, i, 1d);
                            }
                            offset += span - 1;
                        }
                    }
                }
                // Walks the rows from the bottom up. For each continuation, it climbs past further
                // continuations to the first row that is not one, which is where the merge starts,
                // and counts the rows covered, both ends included. For example, column 0 marked 1,
                // 0, 0 in rows 0 to 2: from row 2 the climb passes row 1, stops at row 0, and
                // gives 3 at (0, 0).
                for (int i = mergeStates.Height - 1; i >= 0; i--)
                {
                    for (int j = 0; j < mergeStates.Width; j++)
                    {
                        if (mergeStates.Get(j, i) == 0d)
                        {
                            int mergedCount = 1;
                            int startRow = -1;
                            for (int k = i - 1; k >= 0; k--)
                            {
                                if (mergeStates.Get(j, k) == 0d)
                                {
                                    mergedCount++;
                                    startRow = k;
                                }
                                else
                                {
                                    // startRow ends on the row that is not a continuation. That is
                                    // the row directly above i when no continuation was passed,
                                    // otherwise one row above the highest continuation found.
                                    if (startRow == -1)
                                    {
                                        startRow = i - 1;
                                    }
                                    else
                                    {
                                        startRow--;
                                    }
                                    mergedCount++;
                                    break;
                                }
                            }
                            // Keeps the largest count for each merge start. Every continuation row
                            // below the start recomputes the span, and only the lowest one sees
                            // its full length. In the example above, row 1 gives 2, which does not
                            // replace 3.
                            if (rowSpans.Get(j, startRow) < mergedCount)
                            {
                                rowSpans.Set(j, startRow, (double)mergedCount);
                            }
                        }
                    }
                }
                // Each recorded merge start is mapped from a grid column back to a cell index in
                // that row.
                for (int i = 0; i < rowSpans.Height; i++)
                {
                    for (int j = 0; j < rowSpans.Width; j++)
                    {
                        if (rowSpans.Get(j, i) != -1000d)
                        {
                            int remaining = j + 1;
                            int cellIndex = 0;
                            // Subtracts cell spans until column j is covered. For example, with
                            // spans 2 and 1 and j = 2, remaining goes 3, 1, 0, and cellIndex - 1
                            // picks cell 1.
                            while (remaining > 0)
                            {
                                int cellSpan = (int)cellSpans.Get(cellIndex, i);
                                remaining -= cellSpan;
                                cellIndex++;
                            }
                            RowReader row = (RowReader)this.rows[i];
                            CellReader cell = (CellReader)row.cells[cellIndex - 1];
                            // The row count is stored in ColumnSpan, and both writers below emit
                            // it as number-rows-spanned. Cells not touched here keep whatever
                            // value CellReader gave them.
                            cell.ColumnSpan = (int)rowSpans.Get(j, i);
                        }
                    }
                }
                // columnCount may also grow to the largest raw cell count, because cellStates is
                // indexed by cell position rather than by grid column.
                for (int i = 0; i < this.rows.Count; i++)
                {
                    RowReader row = (RowReader)this.rows[i];
                    int count = row.cells.Count;
                    if (count > columnCount)
                    {
                        columnCount = count;
                    }
                }
                // Marks continuation cells by cell index, using the same "continue" test as the
                // merge pass, so they can be removed in the next step.
                Dalronia.Core.Matrix cellStates = new Dalronia.Core.Matrix(columnCount, this.rows.Count);
                for (int i = 0; i < this.rows.Count; i++)
                {
                    RowReader row = (RowReader)this.rows[i];
                    for (int j = 0; j < row.cells.Count; j++)
                    {
                        CellReader cell = (CellReader)row.cells[j];
                        if (cell.GetCellProperties() != null && cell.GetCellProperties().GetVerticalMerge().GetValue() == "continue")
                        {
                            cellStates.Set(j, i, 0d);
                        }
                        else
                        {
                            cellStates.Set(j, i, 1d);
                        }
                    }
                }
                // Removes continuation cells, iterating backwards so that each removal does not
                // shift indices still to be visited. Their area is covered by the
                // number-rows-spanned of the start cell above. This must run after the span pass,
                // which relies on the original cell indices.
                for (int i = this.rows.Count - 1; i >= 0; i--)
                {
                    RowReader row = (RowReader)this.rows[i];
                    for (int j = row.cells.Count - 1; j >= 0; j--)
                    {
                        if (cellStates.Get(j, i) == 0d)
                        {
                            row.cells.RemoveAt(j);
                        }
                    }
                }
                // Then drops every cell whose IsValid is false, again from the back. This happens
                // before padding and output, which therefore never see those cells.
                for (int i = this.rows.Count - 1; i >= 0; i--)
                {
                    RowReader row = (RowReader)this.rows[i];
                    for (int j = row.cells.Count - 1; j >= 0; j--)
                    {
                        if (!((CellReader)row.cells[j]).IsValid)
                        {
                            row.cells.RemoveAt(j);
                        }
                    }
                }
                // Header rows are the leading run of rows whose tblHeader state is not "off", and
                // the first "off" row ends the run. For example, states on, on, off, on give 2
                // header rows, and the fourth row is written in the body.
                int headerRowCount = 0;
                for (int i = 0; i < this.rows.Count; i++)
                {
                    if (((RowReader)this.rows[i]).GetRowProperties().GetTblHeader().GetState() == "off")
                    {
                        break;
                    }
                    headerRowCount = i + 1;
                }
                // Header rows are written into fo:table-header. They get row borders,
                // keep-together, height, filler cells and per-cell attributes. Unlike body rows,
                // they do not receive the style's row properties, conditional overrides,
                // break-before, keep flags or cell spacing.
                if (headerRowCount > 0)
                {
                    // Opened only when at least one header row exists, and closed right after the
                    // header loop.
                    writer.WriteStartElement("fo:table-header");
                    for (int i = 0; i < headerRowCount; i++)
                    {
                        RowReader row = (RowReader)this.rows[i];
                        writer.WriteStartElement("fo:table-row");
                        // Row-level borders come from the row's own grid object and become
                        // border-* attributes on fo:table-row, before the row's first cell is
                        // started.
                        if (row != null && row.GetGrid() != null)
                        {
                            if (row.GetGrid().GetTopBorder() != null && !row.GetGrid().GetTopBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, row.GetGrid().GetTopBorder(), "top");
                            }
                            if (row.GetGrid().GetBottomBorder() != null && !row.GetGrid().GetBottomBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, row.GetGrid().GetBottomBorder(), "bottom");
                            }
                            if (row.GetGrid().GetLeftBorder() != null && !row.GetGrid().GetLeftBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, row.GetGrid().GetLeftBorder(), "left");
                            }
                            if (row.GetGrid().GetRightBorder() != null && !row.GetGrid().GetRightBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, row.GetGrid().GetRightBorder(), "right");
                            }
                            if (row.GetGrid().GetInsideHorizontalBorder() != null && !row.GetGrid().GetInsideHorizontalBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, row.GetGrid().GetInsideHorizontalBorder(), "insideh");
                            }
                            if (row.GetGrid().GetInsideVerticalBorder() != null && !row.GetGrid().GetInsideVerticalBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, row.GetGrid().GetInsideVerticalBorder(), "insidev");
                            }
                        }
                        // A row that must not split across pages gets keep-together="1".
                        if (row.GetRowProperties().GetCantSplit().GetState() == "on")
                        {
                            writer.WriteAttributeString("keep-together", "1");
                        }
                        // Height rules: auto leaves the height free, exact sets minimum, optimum
                        // and maximum all to the value, and at-least sets only the minimum. In
                        // header rows, a height value without a rule is ignored.
                        if (row.GetRowProperties().GetTrHeight().GetRule() != null)
                        {
                            if (row.GetRowProperties().GetTrHeight().GetRule() == "auto")
                            {
                                writer.WriteAttributeString("block-progression-dimension", "auto");
                            }
                            if (row.GetRowProperties().GetTrHeight().GetRule() == "exact" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                            {
                                writer.WriteAttributeString("block-progression-dimension.minimum", row.GetRowProperties().GetTrHeight().GetValue());
                                writer.WriteAttributeString("block-progression-dimension.optimum", row.GetRowProperties().GetTrHeight().GetValue());
                                writer.WriteAttributeString("block-progression-dimension.maximum", row.GetRowProperties().GetTrHeight().GetValue());
                            }
                            if (row.GetRowProperties().GetTrHeight().GetRule() == "at-least" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                            {
                                writer.WriteAttributeString("block-progression-dimension.minimum", row.GetRowProperties().GetTrHeight().GetValue());
                            }
                        }
                        // w:gridBefore becomes an empty, borderless filler cell spanning that many
                        // columns at the start of the row, so the real cells begin in the right
                        // column. A count of "0" or null writes no filler.
                        if (row.GetRowProperties().GetGridBefore().GetCount() != null && row.GetRowProperties().GetGridBefore().GetCount() != "0")
                        {
                            writer.WriteStartElement("fo:table-cell");
                            writer.WriteAttributeString("border", "0pt solid transparent");
                            writer.WriteAttributeString("number-columns-spanned", row.GetRowProperties().GetGridBefore().GetCount());
                            writer.WriteStartElement("fo:block");
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                        // Finds the cell with the largest top margin; that margin becomes
                        // padding-top for every cell in the row, so the whole row shares one
                        // value. If no cell sets a top margin, maxIndex stays 0, the value read is
                        // null, and each cell falls back to its merged margins.
                        Dalronia.Xml.LengthAttribute maxPadding = new Dalronia.Xml.LengthAttribute(null);
                        int maxIndex = 0;
                        for (int j = 0; j < row.cells.Count; j++)
                        {
                            CellReader cell = (CellReader)row.cells[j];
                            if (cell.GetCellProperties().GetMargins().GetTopMargin().GetWidth() != null)
                            {
                                Dalronia.Xml.LengthAttribute padding = new Dalronia.Xml.LengthAttribute(null, cell.GetCellProperties().GetMargins().GetTopMargin().GetWidth());
                                if (padding.Value > maxPadding.Value)
                                {
                                    maxPadding = padding;
                                    maxIndex = j;
                                }
                            }
                        }
                        string paddingTop = null;
                        // Guards against an empty row, where there is no cell 0 to read.
                        if (row.cells.Count > maxIndex)
                        {
                            paddingTop = ((CellReader)row.cells[maxIndex]).GetCellProperties().GetMargins().GetTopMargin().GetWidth();
                        }
                        // Repeats the same search for the bottom margin, after resetting both the
                        // maximum and its index.
                        maxPadding = new Dalronia.Xml.LengthAttribute(null);
                        maxIndex = 0;
                        for (int j = 0; j < row.cells.Count; j++)
                        {
                            CellReader cell = (CellReader)row.cells[j];
                            if (cell.GetCellProperties().GetMargins().GetBottomMargin().GetWidth() != null)
                            {
                                Dalronia.Xml.LengthAttribute padding = new Dalronia.Xml.LengthAttribute(null, cell.GetCellProperties().GetMargins().GetBottomMargin().GetWidth());
                                if (padding.Value > maxPadding.Value)
                                {
                                    maxPadding = padding;
                                    maxIndex = j;
                                }
                            }
                        }
                        string paddingBottom = null;
                        if (row.cells.Count > maxIndex)
                        {
                            paddingBottom = ((CellReader)row.cells[maxIndex]).GetCellProperties().GetMargins().GetBottomMargin().GetWidth();
                        }
                        for (int j = 0; j < row.cells.Count; j++)
                        {
                            CellReader cell = (CellReader)row.cells[j];
                            // cellMargins starts from the row's tableInfo and then merges in the
                            // cell's own margins. It supplies the fallback padding when no
                            // row-wide value was found for a side.
                            TableCellMargins cellMargins = new TableCellMargins(row.tableInfo);
                            TableCellProperties properties = cell.GetCellProperties();
                            // The table style's cell properties are merged into this cell's
                            // properties before any of them is written. As a result, borders, grid
                            // span and text flow read from properties include the style values.
                            properties.Merge(this.cellProperties);
                            if (cellMargins != null)
                            {
                                cellMargins.Merge(properties.GetMargins());
                            }
                            writer.WriteStartElement("fo:table-cell");
                            // A text flow of tb-rl aligns text to the end, and any other text flow
                            // aligns it to the start. Cells without a text flow get neither
                            // attribute.
                            if (cell.GetCellProperties().GetTextFlow().GetValue() != null)
                            {
                                if (cell.GetCellProperties().GetTextFlow().GetValue() == "tb-rl")
                                {
                                    writer.WriteAttributeString("text-align", "end");
                                    writer.WriteAttributeString("text-align-last", "end");
                                }
                                else
                                {
                                    writer.WriteAttributeString("text-align", "start");
                                    writer.WriteAttributeString("text-align-last", "start");
                                }
                            }
                            // A cell width is written only when there is no grid object, because
                            // fo:table-column already carries the widths otherwise.
                            if (this.grid == null && cell.GetCellProperties().GetWidth().GetWidth() != null)
                            {
                                writer.WriteAttributeString("width", cell.GetCellProperties().GetWidth().GetWidth());
                            }
                            // Horizontal span: a gridSpan count other than null or "1" becomes
                            // number-columns-spanned.
                            if (properties.GetGridSpan().GetCount() != null && properties.GetGridSpan().GetCount() != "1")
                            {
                                writer.WriteAttributeString("number-columns-spanned", properties.GetGridSpan().GetCount());
                            }
                            // Vertical span from the merge pass: the start cell of a merge carries
                            // its row count here.
                            if (cell.ColumnSpan != 1)
                            {
                                writer.WriteAttributeString("number-rows-spanned", cell.ColumnSpan.ToString());
                            }
                            // Row-wide padding wins. Otherwise the merged margins are used, and
                            // when neither exists no padding attribute is written.
                            if (paddingTop != null)
                            {
                                writer.WriteAttributeString("padding-top", paddingTop);
                            }
                            else if (cellMargins != null && cellMargins.GetTopMargin().GetWidth() != null)
                            {
                                writer.WriteAttributeString("padding-top", cellMargins.GetTopMargin().GetWidth());
                            }
                            if (paddingBottom != null)
                            {
                                writer.WriteAttributeString("padding-bottom", paddingBottom);
                            }
                            else if (cellMargins != null && cellMargins.GetBottomMargin().GetWidth() != null)
                            {
                                writer.WriteAttributeString("padding-bottom", cellMargins.GetBottomMargin().GetWidth());
                            }
                            // Left and right padding come from each cell's own margin first, then
                            // from the merged margins. Unlike top and bottom, they are not unified
                            // across the row.
                            if (cell.GetCellProperties().GetMargins().GetLeftMargin().GetWidth() != null)
                            {
                                writer.WriteAttributeString("padding-left", cell.GetCellProperties().GetMargins().GetLeftMargin().GetWidth());
                            }
                            else if (cellMargins != null && cellMargins.GetLeftMargin().GetWidth() != null)
                            {
                                writer.WriteAttributeString("padding-left", cellMargins.GetLeftMargin().GetWidth());
                            }
                            if (cell.GetCellProperties().GetMargins().GetRightMargin().GetWidth() != null)
                            {
                                writer.WriteAttributeString("padding-right", cell.GetCellProperties().GetMargins().GetRightMargin().GetWidth());
                            }
                            else if (cellMargins != null && cellMargins.GetRightMargin().GetWidth() != null)
                            {
                                writer.WriteAttributeString("padding-right", cellMargins.GetRightMargin().GetWidth());
                            }
                            if (properties.GetBorders().GetTopBorder() != null && !properties.GetBorders().GetTopBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, properties.GetBorders().GetTopBorder(), "top");
                            }
                            if (properties.GetBorders().GetBottomBorder() != null && !properties.GetBorders().GetBottomBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, properties.GetBorders().GetBottomBorder(), "bottom");
                            }
                            if (properties.GetBorders().GetLeftBorder() != null && !properties.GetBorders().GetLeftBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, properties.GetBorders().GetLeftBorder(), "left");
                            }
                            if (properties.GetBorders().GetRightBorder() != null && !properties.GetBorders().GetRightBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, properties.GetBorders().GetRightBorder(), "right");
                            }
                            if (properties.GetBorders().GetInsideHorizontalBorder() != null && !properties.GetBorders().GetInsideHorizontalBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, properties.GetBorders().GetInsideHorizontalBorder(), "insideh");
                            }
                            if (properties.GetBorders().GetInsideVerticalBorder() != null && !properties.GetBorders().GetInsideVerticalBorder().IsEmpty())
                            {
                                this.WriteBorder(writer, properties.GetBorders().GetInsideVerticalBorder(), "insidev");
                            }
                            // A shading color becomes background-color. A color of "000000"
                            // additionally switches the cell's text color to white.
                            if (cell.GetCellProperties().GetShading() != null && cell.GetCellProperties().GetShading().GetColor() != null)
                            {
                                writer.WriteAttributeString("background-color", cell.GetCellProperties().GetShading().GetColor());
                                if (cell.GetCellProperties().GetShading().GetColor() == "000000")
                                {
                                    writer.WriteAttributeString("color", "white");
                                }
                            }
                            if (cell.GetCellProperties().GetVerticalAlignment() != null && cell.GetCellProperties().GetVerticalAlignment().GetValue() != null)
                            {
                                writer.WriteAttributeString("display-align", cell.GetCellProperties().GetVerticalAlignment().GetValue());
                            }
                            // Records whether a container element was opened, so that it is closed
                            // before fo:table-cell and the nesting stays balanced.
                            bool hasContainer = false;
                            if (cell.GetCellProperties().GetTextFlow().GetValue() != null)
                            {
                                if (cell.GetCellProperties().GetTextFlow().GetValue() == "tb-rl")
                                {
                                    hasContainer = true;
                                    // A tb-rl cell wraps its content in an fo:inline-container
                                    // with that writing mode.
                                    writer.WriteStartElement("fo:inline-container");
                                    writer.WriteAttributeString("writing-mode", "tb-rl");
                                }
                                // For bt-lr and bt-rl, the row height becomes the container's
                                // inline-progression-dimension. This is because in a bottom-to-top
                                // writing mode the inline direction runs along the row height.
                                if (properties.GetTextFlow().GetValue() == "bt-lr")
                                {
                                    hasContainer = true;
                                    writer.WriteStartElement("fo:block-container");
                                    writer.WriteAttributeString("writing-mode", "bt-lr");
                                    writer.WriteAttributeString("glyph-orientation-vertical", "-90deg");
                                    // Rules map as for row height: exact gives a fixed inline
                                    // dimension, at-least gives only its minimum, and a value
                                    // without a rule is used as fixed.
                                    if (row.GetRowProperties().GetTrHeight().GetRule() != null)
                                    {
                                        if (row.GetRowProperties().GetTrHeight().GetRule() == "auto")
                                        {
                                            writer.WriteAttributeString("inline-progression-dimension", "auto");
                                        }
                                        if (row.GetRowProperties().GetTrHeight().GetRule() == "exact" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                                        {
                                            writer.WriteAttributeString("inline-progression-dimension", row.GetRowProperties().GetTrHeight().GetValue());
                                        }
                                        if (row.GetRowProperties().GetTrHeight().GetRule() == "at-least" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                                        {
                                            writer.WriteAttributeString("inline-progression-dimension.minimum", row.GetRowProperties().GetTrHeight().GetValue());
                                        }
                                    }
                                    else if (row.GetRowProperties().GetTrHeight().GetValue() != null)
                                    {
                                        writer.WriteAttributeString("inline-progression-dimension", row.GetRowProperties().GetTrHeight().GetValue());
                                    }
                                }
                                if (properties.GetTextFlow().GetValue() == "bt-rl")
                                {
                                    hasContainer = true;
                                    writer.WriteStartElement("fo:block-container");
                                    writer.WriteAttributeString("writing-mode", "bt-rl");
                                    writer.WriteAttributeString("glyph-orientation-vertical", "-90deg");
                                    if (row.GetRowProperties().GetTrHeight().GetRule() != null)
                                    {
                                        if (row.GetRowProperties().GetTrHeight().GetRule() == "auto")
                                        {
                                            writer.WriteAttributeString("inline-progression-dimension", "auto");
                                        }
                                        if (row.GetRowProperties().GetTrHeight().GetRule() == "exact" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                                        {
                                            writer.WriteAttributeString("inline-progression-dimension", row.GetRowProperties().GetTrHeight().GetValue());
                                        }
                                        if (row.GetRowProperties().GetTrHeight().GetRule() == "at-least" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                                        {
                                            writer.WriteAttributeString("inline-progression-dimension.minimum", row.GetRowProperties().GetTrHeight().GetValue());
                                        }
                                    }
                                    else if (row.GetRowProperties().GetTrHeight().GetValue() != null)
                                    {
                                        writer.WriteAttributeString("inline-progression-dimension", row.GetRowProperties().GetTrHeight().GetValue());
                                    }
                                }
                            }
                            // The cell's buffered FO markup is inserted without escaping, inside
                            // either the container or the cell itself.
                            writer.WriteRaw(cell.GetWriter().ToString());
                            if (hasContainer)
                            {
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                        // w:gridAfter becomes a filler cell at the end of the row. Only its right,
                        // top and bottom borders are set to zero width.
                        if (row.GetRowProperties().GetGridAfter().GetCount() != null && row.GetRowProperties().GetGridAfter().GetCount() != "0")
                        {
                            writer.WriteStartElement("fo:table-cell");
                            writer.WriteAttributeString("border-right", "0pt solid transparent");
                            writer.WriteAttributeString("border-top", "0pt solid transparent");
                            writer.WriteAttributeString("border-bottom", "0pt solid transparent");
                            writer.WriteAttributeString("number-columns-spanned", row.GetRowProperties().GetGridAfter().GetCount());
                            writer.WriteStartElement("fo:block");
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                        // Closes the header fo:table-row.
                        writer.WriteEndElement();
                    }
                    // Closes fo:table-header after all header rows have been written.
                    writer.WriteEndElement();
                }
                // The body holds every row from headerRowCount on, so each row is written exactly
                // once, either in the header or in the body.
                writer.WriteStartElement("fo:table-body");
                for (int i = headerRowCount; i < this.rows.Count; i++)
                {
                    RowReader row = (RowReader)this.rows[i];
                    // Body rows merge the table style's row properties into their own before any
                    // row attribute is read. This includes cell spacing, which is used for each
                    // cell below.
                    TableRowProperties currentRowProperties = row.GetRowProperties();
                    currentRowProperties.MergeFrom(this.rowProperties);
                    // The row's cnfStyle flags select conditional overrides. The row-region
                    // overrides (firstRow, lastRow, band1Horz and band2Horz) add their run
                    // properties to the row here and their cell properties to each cell below.
                    System.Collections.ArrayList rowFlags = this.GetTableLookFlags(row.GetRowProperties().GetCnfStyle().GetValue());
                    writer.WriteStartElement("fo:table-row");
                    // An override applies only when the row carries the flag and the style defines
                    // an entry with that name. The reader writes its run properties as attributes
                    // of fo:table-row.
                    if (rowFlags.Contains("firstRow") && this.tableProperties.extraProperties.Contains("firstRow"))
                    {
                        TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["firstRow"];
                        if (styleOverride != null && styleOverride.GetRunProperties() != null)
                        {
                            reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                        }
                    }
                    if (rowFlags.Contains("lastRow") && this.tableProperties.extraProperties.Contains("lastRow"))
                    {
                        TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["lastRow"];
                        if (styleOverride != null && styleOverride.GetRunProperties() != null)
                        {
                            reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                        }
                    }
                    if (rowFlags.Contains("band1Horz") && this.tableProperties.extraProperties.Contains("band1Horz"))
                    {
                        TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["band1Horz"];
                        if (styleOverride != null && styleOverride.GetRunProperties() != null)
                        {
                            reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                        }
                    }
                    if (rowFlags.Contains("band2Horz") && this.tableProperties.extraProperties.Contains("band2Horz"))
                    {
                        TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["band2Horz"];
                        if (styleOverride != null && styleOverride.GetRunProperties() != null)
                        {
                            reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                        }
                    }
                    // Row-level borders for body rows, taken from the row's own grid object
                    // exactly as in the header loop.
                    if (row != null && row.GetGrid() != null)
                    {
                        if (row.GetGrid().GetTopBorder() != null && !row.GetGrid().GetTopBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, row.GetGrid().GetTopBorder(), "top");
                        }
                        if (row.GetGrid().GetBottomBorder() != null && !row.GetGrid().GetBottomBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, row.GetGrid().GetBottomBorder(), "bottom");
                        }
                        if (row.GetGrid().GetLeftBorder() != null && !row.GetGrid().GetLeftBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, row.GetGrid().GetLeftBorder(), "left");
                        }
                        if (row.GetGrid().GetRightBorder() != null && !row.GetGrid().GetRightBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, row.GetGrid().GetRightBorder(), "right");
                        }
                        if (row.GetGrid().GetInsideHorizontalBorder() != null && !row.GetGrid().GetInsideHorizontalBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, row.GetGrid().GetInsideHorizontalBorder(), "insideh");
                        }
                        if (row.GetGrid().GetInsideVerticalBorder() != null && !row.GetGrid().GetInsideVerticalBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, row.GetGrid().GetInsideVerticalBorder(), "insidev");
                        }
                    }
                    // Remembered so that each cell of an exact-height row gets overflow="hidden",
                    // which clips content taller than the fixed height.
                    bool exactHeight = false;
                    if (row.GetRowProperties().GetCantSplit().GetState() == "on")
                    {
                        writer.WriteAttributeString("keep-together", "1");
                    }
                    // pendingText is written verbatim as break-before when the row carries one.
                    if (row.pendingText != null)
                    {
                        writer.WriteAttributeString("break-before", row.pendingText);
                    }
                    if (row.GetRowProperties().GetTrHeight().GetRule() != null)
                    {
                        if (row.GetRowProperties().GetTrHeight().GetRule() == "auto")
                        {
                            writer.WriteAttributeString("block-progression-dimension", "auto");
                        }
                        if (row.GetRowProperties().GetTrHeight().GetRule() == "exact" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                        {
                            writer.WriteAttributeString("block-progression-dimension.minimum", row.GetRowProperties().GetTrHeight().GetValue());
                            writer.WriteAttributeString("block-progression-dimension.optimum", row.GetRowProperties().GetTrHeight().GetValue());
                            writer.WriteAttributeString("block-progression-dimension.maximum", row.GetRowProperties().GetTrHeight().GetValue());
                            exactHeight = true;
                        }
                        if (row.GetRowProperties().GetTrHeight().GetRule() == "at-least" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                        {
                            writer.WriteAttributeString("block-progression-dimension.minimum", row.GetRowProperties().GetTrHeight().GetValue());
                        }
                    }
                    else if (row.GetRowProperties().GetTrHeight().GetValue() != null)
                    {
                        // In body rows, a height value without a rule is treated like exact, so
                        // all three dimensions are set to the value. In this case exactHeight
                        // stays false.
                        writer.WriteAttributeString("block-progression-dimension.minimum", row.GetRowProperties().GetTrHeight().GetValue());
                        writer.WriteAttributeString("block-progression-dimension.optimum", row.GetRowProperties().GetTrHeight().GetValue());
                        writer.WriteAttributeString("block-progression-dimension.maximum", row.GetRowProperties().GetTrHeight().GetValue());
                    }
                    // onFlag: any state other than "off", null included, writes keep-with-next.
                    // The state "on" writes "1"; any other state writes "auto".
                    OnOffProperty keepWithNext = row.GetRowProperties().onFlag;
                    if (keepWithNext != null && keepWithNext.GetState() != "off")
                    {
                        string keepValue = "auto";
                        if (keepWithNext.GetState() == "on")
                        {
                            keepValue = "always";
                        }
                        if (keepValue == "always")
                        {
                            writer.WriteAttributeString("keep-with-next", "1");
                        }
                        else
                        {
                            writer.WriteAttributeString("keep-with-next", keepValue);
                        }
                    }
                    // offFlag requires a non-null state. The state "on" writes keep-together="1",
                    // and any other state writes "auto".
                    OnOffProperty keepTogether = row.GetRowProperties().offFlag;
                    if (keepTogether != null && keepTogether.GetState() != null)
                    {
                        string keepTogetherValue = "auto";
                        if (keepTogether.GetState() == "on")
                        {
                            keepTogetherValue = "always";
                        }
                        if (keepTogetherValue == "always")
                        {
                            writer.WriteAttributeString("keep-together", "1");
                        }
                        else
                        {
                            writer.WriteAttributeString("keep-together", keepTogetherValue);
                        }
                    }
                    // Same gridBefore filler cell as in the header rows, placed before the real
                    // cells.
                    if (row.GetRowProperties().GetGridBefore().GetCount() != null && row.GetRowProperties().GetGridBefore().GetCount() != "0")
                    {
                        writer.WriteStartElement("fo:table-cell");
                        writer.WriteAttributeString("border", "0pt solid transparent");
                        writer.WriteAttributeString("number-columns-spanned", row.GetRowProperties().GetGridBefore().GetCount());
                        writer.WriteStartElement("fo:block");
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    // Same row-wide top and bottom padding search as in the header rows, this time
                    // over the cells of a body row.
                    Dalronia.Xml.LengthAttribute maxPadding = new Dalronia.Xml.LengthAttribute(null);
                    int maxIndex = 0;
                    for (int j = 0; j < row.cells.Count; j++)
                    {
                        CellReader cell = (CellReader)row.cells[j];
                        if (cell.GetCellProperties().GetMargins().GetTopMargin().GetWidth() != null)
                        {
                            Dalronia.Xml.LengthAttribute padding = new Dalronia.Xml.LengthAttribute(null, cell.GetCellProperties().GetMargins().GetTopMargin().GetWidth());
                            if (padding.Value > maxPadding.Value)
                            {
                                maxPadding = padding;
                                maxIndex = j;
                            }
                        }
                    }
                    string paddingTop = null;
                    if (row.cells.Count > maxIndex)
                    {
                        paddingTop = ((CellReader)row.cells[maxIndex]).GetCellProperties().GetMargins().GetTopMargin().GetWidth();
                    }
                    maxPadding = new Dalronia.Xml.LengthAttribute(null);
                    maxIndex = 0;
                    for (int j = 0; j < row.cells.Count; j++)
                    {
                        CellReader cell = (CellReader)row.cells[j];
                        if (cell.GetCellProperties().GetMargins().GetBottomMargin().GetWidth() != null)
                        {
                            Dalronia.Xml.LengthAttribute padding = new Dalronia.Xml.LengthAttribute(null, cell.GetCellProperties().GetMargins().GetBottomMargin().GetWidth());
                            if (padding.Value > maxPadding.Value)
                            {
                                maxPadding = padding;
                                maxIndex = j;
                            }
                        }
                    }
                    string paddingBottom = null;
                    if (row.cells.Count > maxIndex)
                    {
                        paddingBottom = ((CellReader)row.cells[maxIndex]).GetCellProperties().GetMargins().GetBottomMargin().GetWidth();
                    }
                    for (int j = 0; j < row.cells.Count; j++)
                    {
                        CellReader cell = (CellReader)row.cells[j];
                        // Fallback margins, built from the row's tableInfo and merged with the
                        // cell's margins, exactly as in the header loop.
                        TableCellMargins cellMargins = new TableCellMargins(row.tableInfo);
                        TableCellProperties properties = cell.GetCellProperties();
                        // The merge must come before the conditional flags and attributes are
                        // read, so those values see the table style's cell properties.
                        properties.Merge(this.cellProperties);
                        if (cellMargins != null)
                        {
                            cellMargins.Merge(properties.GetMargins());
                        }
                        // The cell's own cnfStyle flags select the corner, column and
                        // vertical-band overrides. Each of these can add both run and cell
                        // properties to the cell, in the order written below.
                        System.Collections.ArrayList cellFlags = this.GetTableLookFlags(properties.GetConditionalStyle().GetValue());
                        writer.WriteStartElement("fo:table-cell");
                        // Only set when the row height rule is exact. Content beyond the fixed row
                        // height is then hidden.
                        if (exactHeight)
                        {
                            writer.WriteAttributeString("overflow", "hidden");
                        }
                        // Corner overrides (swCell, seCell, nwCell, neCell) write both run
                        // properties and cell properties as attributes of this fo:table-cell.
                        if (cellFlags.Contains("swCell") && this.tableProperties.extraProperties.Contains("swCell"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["swCell"];
                            if (styleOverride != null && styleOverride.GetRunProperties() != null)
                            {
                                reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                            }
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        if (cellFlags.Contains("seCell") && this.tableProperties.extraProperties.Contains("seCell"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["seCell"];
                            if (styleOverride != null && styleOverride.GetRunProperties() != null)
                            {
                                reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                            }
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        if (cellFlags.Contains("nwCell") && this.tableProperties.extraProperties.Contains("nwCell"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["nwCell"];
                            if (styleOverride != null && styleOverride.GetRunProperties() != null)
                            {
                                reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                            }
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        if (cellFlags.Contains("neCell") && this.tableProperties.extraProperties.Contains("neCell"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["neCell"];
                            if (styleOverride != null && styleOverride.GetRunProperties() != null)
                            {
                                reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                            }
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        // Row-region overrides add only their cell properties here. Their run
                        // properties were already written on the row element.
                        if (rowFlags.Contains("firstRow") && this.tableProperties.extraProperties.Contains("firstRow"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["firstRow"];
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        if (rowFlags.Contains("lastRow") && this.tableProperties.extraProperties.Contains("lastRow"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["lastRow"];
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        if (rowFlags.Contains("band1Horz") && this.tableProperties.extraProperties.Contains("band1Horz"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["band1Horz"];
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        if (rowFlags.Contains("band2Horz") && this.tableProperties.extraProperties.Contains("band2Horz"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["band2Horz"];
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        // Column and vertical-band overrides, like the corners, write both run and
                        // cell properties on the cell.
                        if (cellFlags.Contains("firstCol") && this.tableProperties.extraProperties.Contains("firstCol"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["firstCol"];
                            if (styleOverride != null && styleOverride.GetRunProperties() != null)
                            {
                                reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                            }
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        if (cellFlags.Contains("lastCol") && this.tableProperties.extraProperties.Contains("lastCol"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["lastCol"];
                            if (styleOverride != null && styleOverride.GetRunProperties() != null)
                            {
                                reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                            }
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        if (cellFlags.Contains("band1Vert") && this.tableProperties.extraProperties.Contains("band1Vert"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["band1Vert"];
                            if (styleOverride != null && styleOverride.GetRunProperties() != null)
                            {
                                reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                            }
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        if (cellFlags.Contains("band2Vert") && this.tableProperties.extraProperties.Contains("band2Vert"))
                        {
                            TableStyleOverride styleOverride = (TableStyleOverride)this.tableProperties.extraProperties["band2Vert"];
                            if (styleOverride != null && styleOverride.GetRunProperties() != null)
                            {
                                reader.WriteRunProperties(writer, styleOverride.GetRunProperties());
                            }
                            if (styleOverride != null && styleOverride.GetCellProperties() != null)
                            {
                                reader.WriteCellProperties(writer, styleOverride.GetCellProperties());
                            }
                        }
                        // bt-lr cells also get reference-orientation="360deg" on the cell element
                        // itself, in addition to the block-container written further below.
                        if (cell.GetCellProperties().GetTextFlow().GetValue() != null && cell.GetCellProperties().GetTextFlow().GetValue() == "bt-lr")
                        {
                            writer.WriteAttributeString("reference-orientation", "360deg");
                        }
                        // As in the header rows, a cell width is written only when there is no
                        // grid object.
                        if (this.grid == null && properties.GetWidth().GetWidth() != null)
                        {
                            writer.WriteAttributeString("width", properties.GetWidth().GetWidth());
                        }
                        // Horizontal span from the merged cell properties. A null or "1" count
                        // writes nothing.
                        if (properties.GetGridSpan().GetCount() != null && properties.GetGridSpan().GetCount() != "1")
                        {
                            writer.WriteAttributeString("number-columns-spanned", properties.GetGridSpan().GetCount());
                        }
                        if (cell.ColumnSpan != 1)
                        {
                            writer.WriteAttributeString("number-rows-spanned", cell.ColumnSpan.ToString());
                        }
                        // Row-wide top and bottom padding win over the cell's merged margins,
                        // exactly as in the header rows.
                        if (paddingTop != null)
                        {
                            writer.WriteAttributeString("padding-top", paddingTop);
                        }
                        else if (cellMargins != null && cellMargins.GetTopMargin().GetWidth() != null)
                        {
                            writer.WriteAttributeString("padding-top", cellMargins.GetTopMargin().GetWidth());
                        }
                        if (paddingBottom != null)
                        {
                            writer.WriteAttributeString("padding-bottom", paddingBottom);
                        }
                        else if (cellMargins != null && cellMargins.GetBottomMargin().GetWidth() != null)
                        {
                            writer.WriteAttributeString("padding-bottom", cellMargins.GetBottomMargin().GetWidth());
                        }
                        // Left and right padding use the properties object that already has the
                        // table style merged in, then fall back to the merged margins.
                        if (properties.GetMargins().GetLeftMargin().GetWidth() != null)
                        {
                            writer.WriteAttributeString("padding-left", properties.GetMargins().GetLeftMargin().GetWidth());
                        }
                        else if (cellMargins != null && cellMargins.GetLeftMargin().GetWidth() != null)
                        {
                            writer.WriteAttributeString("padding-left", cellMargins.GetLeftMargin().GetWidth());
                        }
                        if (properties.GetMargins().GetRightMargin().GetWidth() != null)
                        {
                            writer.WriteAttributeString("padding-right", properties.GetMargins().GetRightMargin().GetWidth());
                        }
                        else if (cellMargins != null && cellMargins.GetRightMargin().GetWidth() != null)
                        {
                            writer.WriteAttributeString("padding-right", cellMargins.GetRightMargin().GetWidth());
                        }
                        // Row-level cell spacing, which may have come from the table style through
                        // MergeFrom, becomes each cell's margin.
                        if (currentRowProperties.GetTblCellSpacing().GetWidth() != null)
                        {
                            writer.WriteAttributeString("margin", currentRowProperties.GetTblCellSpacing().GetWidth());
                        }
                        if (properties.GetBorders().GetTopBorder() != null && !properties.GetBorders().GetTopBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, properties.GetBorders().GetTopBorder(), "top");
                        }
                        if (properties.GetBorders().GetBottomBorder() != null && !properties.GetBorders().GetBottomBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, properties.GetBorders().GetBottomBorder(), "bottom");
                        }
                        if (properties.GetBorders().GetLeftBorder() != null && !properties.GetBorders().GetLeftBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, properties.GetBorders().GetLeftBorder(), "left");
                        }
                        if (properties.GetBorders().GetRightBorder() != null && !properties.GetBorders().GetRightBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, properties.GetBorders().GetRightBorder(), "right");
                        }
                        if (properties.GetBorders().GetInsideHorizontalBorder() != null && !properties.GetBorders().GetInsideHorizontalBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, properties.GetBorders().GetInsideHorizontalBorder(), "insideh");
                        }
                        if (properties.GetBorders().GetInsideVerticalBorder() != null && !properties.GetBorders().GetInsideVerticalBorder().IsEmpty())
                        {
                            this.WriteBorder(writer, properties.GetBorders().GetInsideVerticalBorder(), "insidev");
                        }
                        // Shading is read from the merged properties. A color of "000000" also
                        // sets the text color to white.
                        if (properties.GetShading() != null && properties.GetShading().GetColor() != null)
                        {
                            writer.WriteAttributeString("background-color", properties.GetShading().GetColor());
                            if (properties.GetShading().GetColor() == "000000")
                            {
                                writer.WriteAttributeString("color", "white");
                            }
                        }
                        if (properties.GetVerticalAlignment() != null && properties.GetVerticalAlignment().GetValue() != null)
                        {
                            writer.WriteAttributeString("display-align", properties.GetVerticalAlignment().GetValue());
                        }
                        // Tracks an opened inline or block container so that it is closed before
                        // fo:table-cell.
                        bool hasContainer = false;
                        if (properties.GetTextFlow().GetValue() != null)
                        {
                            if (properties.GetTextFlow().GetValue() == "tb-rl")
                            {
                                hasContainer = true;
                                writer.WriteStartElement("fo:inline-container");
                                writer.WriteAttributeString("writing-mode", "tb-rl");
                            }
                            // Bottom-to-top flows take their inline dimension from the row height,
                            // exactly as in the header rows.
                            if (properties.GetTextFlow().GetValue() == "bt-lr")
                            {
                                hasContainer = true;
                                writer.WriteStartElement("fo:block-container");
                                writer.WriteAttributeString("writing-mode", "bt-lr");
                                writer.WriteAttributeString("glyph-orientation-vertical", "-90deg");
                                if (row.GetRowProperties().GetTrHeight().GetRule() != null)
                                {
                                    if (row.GetRowProperties().GetTrHeight().GetRule() == "auto")
                                    {
                                        writer.WriteAttributeString("inline-progression-dimension", "auto");
                                    }
                                    if (row.GetRowProperties().GetTrHeight().GetRule() == "exact" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                                    {
                                        writer.WriteAttributeString("inline-progression-dimension", row.GetRowProperties().GetTrHeight().GetValue());
                                    }
                                    if (row.GetRowProperties().GetTrHeight().GetRule() == "at-least" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                                    {
                                        writer.WriteAttributeString("inline-progression-dimension.minimum", row.GetRowProperties().GetTrHeight().GetValue());
                                    }
                                }
                                else if (row.GetRowProperties().GetTrHeight().GetValue() != null)
                                {
                                    writer.WriteAttributeString("inline-progression-dimension", row.GetRowProperties().GetTrHeight().GetValue());
                                }
                            }
                            if (properties.GetTextFlow().GetValue() == "bt-rl")
                            {
                                hasContainer = true;
                                writer.WriteStartElement("fo:block-container");
                                writer.WriteAttributeString("writing-mode", "bt-rl");
                                writer.WriteAttributeString("glyph-orientation-vertical", "-90deg");
                                if (row.GetRowProperties().GetTrHeight().GetRule() != null)
                                {
                                    if (row.GetRowProperties().GetTrHeight().GetRule() == "auto")
                                    {
                                        writer.WriteAttributeString("inline-progression-dimension", "auto");
                                    }
                                    if (row.GetRowProperties().GetTrHeight().GetRule() == "exact" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                                    {
                                        writer.WriteAttributeString("inline-progression-dimension", row.GetRowProperties().GetTrHeight().GetValue());
                                    }
                                    if (row.GetRowProperties().GetTrHeight().GetRule() == "at-least" && row.GetRowProperties().GetTrHeight().GetValue() != null)
                                    {
                                        writer.WriteAttributeString("inline-progression-dimension.minimum", row.GetRowProperties().GetTrHeight().GetValue());
                                    }
                                }
                                else if (row.GetRowProperties().GetTrHeight().GetValue() != null)
                                {
                                    writer.WriteAttributeString("inline-progression-dimension", row.GetRowProperties().GetTrHeight().GetValue());
                                }
                            }
                        }
                        // Inserts the cell's buffered markup unescaped, inside the container when
                        // one was opened.
                        writer.WriteRaw(cell.GetWriter().ToString());
                        if (hasContainer)
                        {
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    // Same gridAfter filler cell as in the header rows: zero right, top and bottom
                    // borders, spanning the count.
                    if (row.GetRowProperties().GetGridAfter().GetCount() != null && row.GetRowProperties().GetGridAfter().GetCount() != "0")
                    {
                        writer.WriteStartElement("fo:table-cell");
                        writer.WriteAttributeString("border-right", "0pt solid transparent");
                        writer.WriteAttributeString("border-top", "0pt solid transparent");
                        writer.WriteAttributeString("border-bottom", "0pt solid transparent");
                        writer.WriteAttributeString("number-columns-spanned", row.GetRowProperties().GetGridAfter().GetCount());
                        writer.WriteStartElement("fo:block");
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    // Closes the body fo:table-row.
                    writer.WriteEndElement();
                }
                // Closes fo:table-body and then fo:table. The header element was already closed
                // inside its own block.
                writer.WriteEndElement();
                writer.WriteEndElement();
                // Closes fo:float only when one was opened above, so the elements stay balanced.
                if (isFloating)
                {
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Returns the paragraph properties merged during WriteTable, not table borders. It
        /// reflects the style merges only after the constructor has finished.
        /// </summary>
        public ParagraphProperties GetBorders()
        {
            return this.paragraphProperties;
        }

        /// <summary>
        /// Returns the run properties merged during WriteTable, not shading.
        /// </summary>
        public RunProperties GetShading()
        {
            return this.runProperties;
        }

        /// <summary>
        /// Returns the table properties, including the style merges and the extraProperties
        /// override table.
        /// </summary>
        public TableProperties GetTableProperties()
        {
            return this.tableProperties;
        }

        /// <summary>
        /// Returns the grid read from w:tblGrid, or the empty grid from InitializeFields when the
        /// table has none.
        /// </summary>
        public TableGrid GetGrid()
        {
            return this.grid;
        }

        /// <summary>
        /// Returns the row properties from the named table style, which are the ones merged into
        /// every body row.
        /// </summary>
        public TableRowProperties GetRowProperties()
        {
            return this.rowProperties;
        }

        /// <summary>
        /// Returns the cell properties from the named table style, which are the ones merged into
        /// every written cell.
        /// </summary>
        public TableCellProperties GetCellProperties()
        {
            return this.cellProperties;
        }

        /// <summary>
        /// Turns a cnfStyle string of 0 and 1 characters into flag names, one per position: 0
        /// firstRow, 1 lastRow, 2 firstCol, 3 lastCol, 4 band1Vert, 5 band2Vert, 6 band1Horz, 7
        /// band2Horz, 8 neCell, 9 nwCell, 10 seCell, 11 swCell. Only the character '1' sets a flag.
        /// For example, "010000100000" yields lastRow and band1Horz.
        /// </summary>
        public System.Collections.ArrayList GetTableLookFlags(string cnfStyle)
        {
            System.Collections.ArrayList flags = new System.Collections.ArrayList();
            // Null or empty input returns an empty list, so every Contains test in WriteTable
            // fails and no override is applied.
            if (cnfStyle == null || cnfStyle.Length < 1)
            {
                return flags;
            }
            if (cnfStyle[0] == '1')
            {
                flags.Add("firstRow");
            }
            if (cnfStyle[1] == '1')
            {
                flags.Add("lastRow");
            }
            if (cnfStyle[2] == '1')
            {
                flags.Add("firstCol");
            }
            if (cnfStyle[3] == '1')
            {
                flags.Add("lastCol");
            }
            if (cnfStyle[4] == '1')
            {
                flags.Add("band1Vert");
            }
            if (cnfStyle[5] == '1')
            {
                flags.Add("band2Vert");
            }
            if (cnfStyle[6] == '1')
            {
                flags.Add("band1Horz");
            }
            if (cnfStyle[7] == '1')
            {
                flags.Add("band2Horz");
            }
            if (cnfStyle[8] == '1')
            {
                flags.Add("neCell");
            }
            if (cnfStyle[9] == '1')
            {
                flags.Add("nwCell");
            }
            if (cnfStyle[10] == '1')
            {
                flags.Add("seCell");
            }
            if (cnfStyle[11] == '1')
            {
                flags.Add("swCell");
            }
            return flags;
        }

        /// <summary>
        /// Writes one side's border as attributes on whichever element start tag is currently open,
        /// so it must be called before that element gets any child.
        /// </summary>
        public void WriteBorder(FoWriter writer, BorderStyle border, string side)
        {
            if (border.IsComplete())
            {
                string color = border.GetColor();
                // A complete border becomes a single shorthand of width, style and color. A color
                // of exactly 3 or 6 hex digits gets a '#' prefix, so "1a2B3c" becomes "#1a2B3c",
                // while "auto" is left unchanged.
                if (color.Length == 3 || color.Length == 6)
                {
                    bool isHex = true;
                    string text = color;
                    for (int i = 0; i < color.Length; i++)
                    {
                        if ((text[i] < '0' || text[i] > '9') && (text[i] < 'A' || text[i] > 'F') && (text[i] < 'a' || text[i] > 'f'))
                        {
                            isHex = false;
                        }
                    }
                    if (isHex)
                    {
                        color = "#" + color;
                    }
                }
                // For example, width 1pt, style solid and color "1a2B3c" on the top side give
                // border-top="1pt solid #1a2B3c".
                writer.WriteAttributeString("border-" + side, border.GetWidth() + " " + border.GetStyle() + " " + color);
                return;
            }
            // An incomplete border writes only the parts it has, as separate -width, -style and
            // -color attributes. The color is not given a '#' prefix on this path.
            if (border.GetWidth() != null)
            {
                writer.WriteAttributeString("border-" + side + "-width", border.GetWidth());
            }
            if (border.GetStyle() != null)
            {
                writer.WriteAttributeString("border-" + side + "-style", border.GetStyle());
            }
            if (border.GetColor() != null)
            {
                writer.WriteAttributeString("border-" + side + "-color", border.GetColor());
            }
        }

        /// <summary>
        /// Returns a cell's gridSpan, capped at the number of grid columns, so span sums and matrix
        /// positions stay within the grid.
        /// </summary>
        private int GetBoundedGridSpan(CellReader cell)
        {
            // Convert.ToInt32 gives 0 for a null string and throws for non-numeric text.
            int span = System.Convert.ToInt32(cell.GetCellProperties().GetGridSpan().GetCount());
            // Without grid columns the span is returned unbounded. For example, a span of 5 in a
            // 3-column grid gives 3, and in an empty grid it gives 5.
            int gridColumns = this.grid != null ? this.grid.GetGridColumnCount() : 0;
            if (gridColumns > 0 && span > gridColumns)
            {
                span = gridColumns;
            }
            return span;
        }

        /// <summary>
        /// Creates the empty objects that WriteTable merges into and appends to. tableProperties is
        /// later replaced by w:tblPr and grid by w:tblGrid when those elements are present.
        /// </summary>
        protected void InitializeFields()
        {
            this.tableProperties = new TableProperties();
            this.cellProperties = new TableCellProperties();
            this.rowProperties = new TableRowProperties();
            this.paragraphProperties = new ParagraphProperties();
            this.runProperties = new RunProperties();
            this.grid = new TableGrid();
            this.rows = new System.Collections.ArrayList();
        }

    }
}
#pragma warning restore 1591
