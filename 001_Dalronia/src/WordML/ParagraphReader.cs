/*
 * Converts one WordML paragraph element into XSL-FO. WriteParagraph walks the children of the w:p
 * element with the shared WordMlReader. It resolves the paragraph properties from direct
 * formatting, styles, inherited values and numbering, and hands runs, links, annotations, simple
 * fields, pictures, tables and nested paragraphs to their own readers, which write into a private
 * buffer. Field state is carried from run to run in the reader's nesting tracker and in a local
 * fieldCode string. After the loop it writes the fo:block with its attributes, the list label,
 * tab-stop metadata and the buffered content, and starts a new page sequence when the paragraph
 * carries section properties. Each constructor calls InitializeFields, sets its own fields and
 * then calls WriteParagraph, so the whole conversion happens during construction.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Text;
using Dalronia.Core;
using Dalronia.Xml;
using System.Xml;


namespace Dalronia.WordML
{
	/// <summary>
	/// Callers use this class through its constructors, each of which calls WriteParagraph once.
	/// GetParagraphProperties then returns the properties that call resolved. The fields hold
	/// per-paragraph state that WriteParagraph both reads and fills.
	/// </summary>
	internal class ParagraphReader
	{
		
		/// <summary>
		/// Starts as an empty object from InitializeFields and is replaced when a pPr child is
		/// read. It is then merged with style, inherited and numbering values, and it is what
		/// GetParagraphProperties and the table-cell constructor hand back.
		/// </summary>
		private ParagraphProperties paragraphProperties;
		/// <summary>
		/// Paragraph properties from an enclosing container. They are merged both on the pPr path
		/// and on the fallback path used when no pPr exists. They stay empty unless the first
		/// constructor supplies them.
		/// </summary>
		private ParagraphProperties inheritedProperties;
		/// <summary>
		/// Run formatting from an enclosing container, merged last into the formatting built for
		/// each run, annotation and simple field. It stays null unless the first constructor sets
		/// it.
		/// </summary>
		private RunProperties inheritedRunProperties;
		/// <summary>
		/// Only the row's height rule is read. An exact rule writes open bookmarks at the start of
		/// the block and suppresses the filler space of an empty paragraph.
		/// </summary>
		private TableRowProperties rowProperties;
		/// <summary>
		/// True by default. When false, a between border is written as a top border, and a
		/// paragraph inside a cell may get a top margin.
		/// </summary>
		private bool isFirstParagraph;
		/// <summary>
		/// Spacing of the preceding paragraph in the same cell. It is added to this paragraph's
		/// before spacing to form margin-top, and only the cell constructor sets it.
		/// </summary>
		private Spacing previousSpacing;
		/// <summary>
		/// Set from the resolved indentation while the block attributes are written, so the cell
		/// constructor can return it. It stays null when the paragraph has no indentation.
		/// </summary>
		private Indentation indentation;
		/// <summary>
		/// Selects the cell rule for top and bottom margins. Only the cell constructor sets it.
		/// </summary>
		private bool isInCell;
		
		/// <summary>
		/// Form for paragraphs that take paragraph formatting, run formatting and a row from an
		/// enclosing container. The inherited values must be assigned between InitializeFields and
		/// WriteParagraph, because InitializeFields resets them and WriteParagraph reads them.
		/// </summary>
		public ParagraphReader(WordMlReader reader, FoWriter layoutWriter, FoWriter writer, TableRowProperties tableRowProperties, ParagraphProperties parentProperties, RunProperties parentRunProperties)
		{
			InitializeFields();
            inheritedProperties = new ParagraphProperties(parentProperties);
            inheritedRunProperties = parentRunProperties;
            rowProperties = tableRowProperties;
            WriteParagraph(reader, layoutWriter, writer);
        }

        /// <summary>
        /// Plain form: no inherited formatting and no row, and the paragraph counts as the first
        /// one, so no between border is drawn.
        /// </summary>
        public ParagraphReader(WordMlReader reader, FoWriter layoutWriter, FoWriter writer)
        {
            InitializeFields();
            WriteParagraph(reader, layoutWriter, writer);
		}

        /// <summary>
        /// Same as the plain form, except that isFirst decides whether a between border is written
        /// as a top border.
        /// </summary>
        public ParagraphReader(WordMlReader reader, FoWriter layoutWriter, FoWriter writer, bool isFirst)
        {
            InitializeFields();
            if (isFirst) { isFirstParagraph = true; }
            else
            {
                isFirstParagraph = false;
            }
            WriteParagraph(reader, layoutWriter, writer);
		}

        /// <summary>
        /// Form for a paragraph inside a table cell. It switches margin handling to the cell rule
        /// and uses prevSpacing for the top margin. Through the ref parameters it returns the
        /// properties and indentation that WriteParagraph resolved; resultIndentation comes back
        /// null when the paragraph has no indentation.
        /// </summary>
        public ParagraphReader(WordMlReader reader, FoWriter layoutWriter, FoWriter writer, ref ParagraphProperties resultProperties, Spacing prevSpacing, ref Indentation resultIndentation, bool isFirst)
        {
            InitializeFields();
            if (isFirst) { isFirstParagraph = true; }
            else
            {
                isFirstParagraph = false;
            }
            isInCell = true;

            // Must be set before WriteParagraph, which reads it when it writes margin-top.
            previousSpacing = prevSpacing;
            WriteParagraph(reader, layoutWriter, writer);
            // These are copied out only after WriteParagraph, because that call replaces and fills
            // both fields.
            resultProperties = paragraphProperties;
            resultIndentation = indentation;
        }



        /// <summary>
        /// Works in two phases. The loop consumes the w:p element up to its end tag and writes
        /// every child's output into contentBuffer. Along the way it records whether pPr was seen,
        /// whether any content exists, how many inline children there were and what font size the
        /// child readers reported. The second phase writes to writer: an optional break block, an
        /// optional block-container, the fo:block with its attributes, an optional list label, tab
        /// metadata, the buffered content and, for section paragraphs, the start of a new page
        /// sequence.
        /// </summary>
        protected void WriteParagraph(WordMlReader reader, FoWriter layoutWriter, FoWriter writer)
        {
            // These reader flags are reset at the start of every paragraph. The child readers
            // called below may change them while the paragraph is read, and the code after the
            // loop reads isInHeader as they left it.
            reader.emitSpans = true;
            // Filled with the paragraph style's based-on chain. It is consulted only when deciding
            // whether a list label is drawn.
            ArrayList basedOnStyles = new ArrayList();
            // Accumulates the instruction text of the field currently open across runs. It is
            // reset when a run starts with no field open.
            string fieldCode = null;
            // Holds the last break any run reported. After the loop it becomes an empty block
            // placed before the paragraph block.
            SectionBreak pageBreak = null;
            int runIndex = 0;
            string paragraphId = null;
            reader.isInNote = false;
            reader.isInHeader = false;
            reader.isInFootnote = false;
            reader.pageCount = 0;
            bool hasProperties = false;
            // 10000 means that no size was reported. The run, annotation and simple-field readers
            // receive this value by ref; any other value afterwards drives font-size and the
            // character-based indents.
            int runFontSize = 10000;
            // Counts r and annotation children. A count above zero lets the block-level underline
            // be written.
            int inlineCount = 0;
            // Children are written into this buffer instead of writer, because the block's
            // attributes depend on what the children produce (whether the buffer is empty,
            // isRootWritten, runFontSize, page breaks). Those attributes must be written before
            // any content, so the buffer is copied in raw at the end.
            StringWriter contentBuffer = new StringWriter();
            FoWriter contentWriter = new FoWriter(contentBuffer);
            // Run formatting of the paragraph's style. It supplies the font of an empty paragraph
            // when the paragraph's own run properties have no size.
            RunProperties styleRunProperties = new RunProperties();
            // Set when a list label is written. An empty paragraph that has a label gets no filler
            // space.
            bool hasListLabel = false;
            // Set by any content child. When pPr was read but no content followed, the style run
            // formatting is merged into the paragraph properties so the empty block still gets a
            // font.
            bool hasContent = false;

            // XmlReader.MoveToElement returns from an attribute to its element, so the emptiness
            // test and the loop start from the w:p element itself.
            reader.MoveToElement();

            ParagraphProperties mergedProperties;
            // An empty w:p element has no children. The loop is skipped and only the fallback
            // resolution after it runs.
            if (!reader.IsEmptyElement)
            {
                // Reads until the closing w:p tag. A nested w:p is read by its own
                // ParagraphReader, which consumes that end tag, so it cannot end this loop. The
                // switch keys only on LocalName and therefore sees start and end tags alike; only
                // hlink tells them apart.
                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.Name.Equals("w:p")))
                {
                    switch (reader.LocalName)
                    {

                        // Builds the effective paragraph properties. mergedProperties starts with
                        // just the style reference and list properties of the direct formatting.
                        // It collects the style's resolved properties, the inherited properties,
                        // reader.paragraphContext, list properties reached through style links and
                        // numbering. Finally the direct properties are merged with all of that.
                        // The block after the loop repeats this sequence when no pPr was present.
                        case "pPr":
                            paragraphProperties = new ParagraphProperties(reader);
                            mergedProperties = new ParagraphProperties(paragraphProperties.GetStyle(), paragraphProperties.GetListProperties());
                            // A named style supplies its based-on chain for the list-label test
                            // and its run formatting for empty paragraphs. A style name that is
                            // not in the style sheet falls back to the reader's default paragraph
                            // and character styles.
                            if (mergedProperties.GetStyle() != null && mergedProperties.GetStyle().GetValue() != null)
                            {
                                Style2 style = (Style2)reader.GetStyleSheet().GetStyles()[mergedProperties.GetStyle().GetValue()];
                                if (style != null)
                                {
                                    basedOnStyles = style.GetBasedOnChain(reader.GetStyleSheet());
                                }
                                ParagraphProperties styleProperties = new ParagraphProperties();
                                RunProperties baseRunProperties = new RunProperties();
                                if (style != null)
                                {
                                    styleProperties = new ParagraphProperties(style.GetResolvedParagraphProperties(reader.GetStyleSheet()));
                                    styleProperties.Merge(inheritedProperties);
                                }
                                else
                                {
                                    styleProperties.Merge(inheritedProperties);
                                    styleProperties = new ParagraphProperties(reader.GetParagraphStyle().GetParagraphProperties());
                                    baseRunProperties = new RunProperties(reader.GetParagraphStyle().GetRunFormatting());
                                    styleProperties.Merge(baseRunProperties);
                                }
                                if (style != null)
                                {
                                    styleRunProperties = new RunProperties(style.GetResolvedRunFormatting(reader.GetStyleSheet()));
                                }
                                else
                                {
                                    styleRunProperties = new RunProperties(reader.GetCharacterStyle().GetRunFormatting());
                                }
                                mergedProperties.Merge(styleProperties);
                            }
                            else
                            {
                                // No named style: the reader's default paragraph style and the
                                // inherited properties are merged in directly.
                                mergedProperties.Merge(new ParagraphProperties(reader.GetParagraphStyle().GetParagraphProperties()));
                                mergedProperties.Merge(inheritedProperties);
                            }
                            // paragraphContext and the reader's current run properties are merged
                            // on every path, after the style values.
                            mergedProperties.Merge(reader.paragraphContext);
                            styleRunProperties.MergeFrom(reader.runProperties);
                            // List properties may only point at a style that holds the real list.
                            // This must run before ApplyNumbering, so numbering sees the list and
                            // level reached through those links.
                            ResolveListStyleLinks(reader, mergedProperties, paragraphProperties);
                            mergedProperties.ApplyNumbering(reader.GetListContext(), paragraphProperties);
                            // The direct formatting read from pPr is merged with the collected
                            // values only now, after styles, context and numbering are in place.
                            paragraphProperties.Merge(mergedProperties);
                            paragraphProperties.ClearTabsIfIndented();

                            // A paragraph with an outline level gets a new id from reader.NextId.
                            // The same id is written on the fo:block and stored in
                            // reader.imageRegistry together with the level and, when there is one,
                            // the run font family. After the loop the entry is queued in
                            // reader.pendingRuns once it is complete. Convert.ToInt32 throws
                            // FormatException when the level is not numeric text.
                            if (paragraphProperties != null && paragraphProperties.GetOutlineLevel() != null && paragraphProperties.GetOutlineLevel().GetValue() != null) //generate id
                            {
                                paragraphId = reader.NextId();
                                reader.isInNote = true;
                                reader.imageRegistry.key = paragraphId;
                                reader.imageRegistry.level = System.Convert.ToInt32(paragraphProperties.GetOutlineLevel().GetValue());
                                if (paragraphProperties.GetRunProperties() != null
                                    && paragraphProperties.GetRunProperties().GetFontFamily() != null
                                    && paragraphProperties.GetRunProperties().GetFontFamily().GetValue() != null)
                                {
                                    reader.imageRegistry.note = paragraphProperties.GetRunProperties().GetFontFamily().GetValue();
                                }

                            }

                            // Tells the code after the loop that resolution has already happened,
                            // so the fallback resolution is skipped.
                            hasProperties = true;


                            // Any of these three bidi values sets reader.emitLinks. It is cleared
                            // only when the bidi-override opened for this paragraph is closed near
                            // the end of the method.
                            if (paragraphProperties.GetBidi() != null && (paragraphProperties.GetBidi().GetValue() == "on" || paragraphProperties.GetBidi().GetValue() == "HE" || paragraphProperties.GetBidi().GetValue() == "AR-SA"))
                            {
                                reader.emitLinks = true;
                            }

                            break;

                        // On the start tag, an fo:basic-link is opened in the buffer with an
                        // internal destination, an external destination, or both. A w:target of
                        // _blank gives show-destination new, and any other target gives replace.
                        // The link stays open while the following runs are read, flagged by
                        // reader.isInHyperlink, and is closed on the end tag.
                        case "hlink":

                            hasContent = true;
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                reader.isInHyperlink = true;
                                contentWriter.WriteStartElement("fo:basic-link");
                                if (reader.GetAttribute("w:bookmark") != null)
                                {
                                    contentWriter.WriteAttributeString("internal-destination", reader.GetAttribute("w:bookmark"));
                                }

                                if (reader.GetAttribute("w:dest") != null)
                                {
                                    contentWriter.WriteAttributeString("external-destination", reader.GetAttribute("w:dest"));
                                }

                                if (reader.GetAttribute("w:target") != null)
                                {
                                    if (reader.GetAttribute("w:target").Equals("_blank"))
                                    {
                                        contentWriter.WriteAttributeString("show-destination", "new");
                                    }
                                    else
                                    {
                                        contentWriter.WriteAttributeString("show-destination", "replace");
                                    }
                                }
                            }

                            // A self-closing hlink has no end tag, so it is closed here right
                            // after being opened.
                            if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                            {
                                reader.isInHyperlink = false; contentWriter.WriteEndElement();
                                // For a self-closing link, a single preserved space is written
                                // straight to writer, not to the buffer. Nothing of this paragraph
                                // has reached writer yet, so the space lands ahead of the
                                // paragraph block.
                                if (reader.IsEmptyElement)
                                {
                                    writer.WriteStartElement("fo:inline");
                                    writer.WriteAttributeString("white-space", "pre");
                                    writer.WriteRaw(" ");
                                    writer.WriteEndElement();
                                }
                            }

                            break;
                        // Counted as inline content like a run. The formatting starts from the
                        // reader's paragraph-style defaults. When the paragraph's named style is
                        // in the style sheet, that style's resolved run formatting replaces the
                        // object, and inheritedRunProperties is merged in last. runIndex and
                        // runFontSize are shared by ref with the other child readers of this
                        // paragraph.
                        case "annotation":

                            //create comment stub
                            hasContent = true;
                            inlineCount++; 
                            RunProperties annotationRunProperties = new RunProperties();
                            annotationRunProperties.MergeFrom(reader.GetParagraphStyle().GetRunFormatting());
                            if (paragraphProperties.GetStyle() != null
                                && paragraphProperties.GetStyle().GetValue() != null
                                && reader.GetStyleSheet().GetStyles().Contains(paragraphProperties.GetStyle().GetValue()))
                            {
                                annotationRunProperties = ((Style2)reader.GetStyleSheet().GetStyles()[paragraphProperties.GetStyle().GetValue()]).GetResolvedRunFormatting(reader.GetStyleSheet());
                            }
                            annotationRunProperties.MergeFrom(inheritedRunProperties); 
                            AnnotationReader annotation = new AnnotationReader(reader, layoutWriter, contentWriter, paragraphProperties, annotationRunProperties, ref runIndex, ref runFontSize);
                            break;

                        // Only the w:br element counts here. Each one writes a break through
                        // SectionBreak directly to writer, outside the buffer, and increments
                        // reader.pageCount.
                        case "br":
                            if (reader.Name == "w:br")
                            {
                                hasContent = true;
                                SectionBreak lineBreak = new SectionBreak(reader, writer);
                                reader.pageCount++;
                            }
                            break;

                        // A p inside a p is logged as a warning and then read as a paragraph of
                        // its own into this paragraph's buffer. Its block therefore ends up inside
                        // this paragraph's block.
                        case "p":
                            hasContent = true;
                            reader.Resources.Warnings.Add(new Warning("Incorrect tag p used inside p.", "Dalronia.WordML", ElementLocation.Create(reader, "incorrect tag p ")));
                            new ParagraphReader(reader, layoutWriter, contentWriter);

                            break;

                        // The run's formatting is built as for annotations, except that
                        // reader.runProperties is merged after the paragraph-style defaults.
                        // Before the run itself is read, the field tracker decides whether this
                        // run adds to the instruction in fieldCode, renders a field result, or
                        // emits a computed value. The run text is read by RunReader at the end of
                        // this case unless a hyperlink field has already consumed it.
                        case "r":

                            hasContent = true;

                            inlineCount++;

                            RunProperties currentRunProperties = new RunProperties();
                            currentRunProperties.MergeFrom(reader.GetParagraphStyle().GetRunFormatting());
                            currentRunProperties.MergeFrom(reader.runProperties);
                            if (paragraphProperties.GetStyle() != null
                                && paragraphProperties.GetStyle().GetValue() != null
                                && reader.GetStyleSheet().GetStyles().Contains(paragraphProperties.GetStyle().GetValue()))
                            {
                                // When the paragraph's style exists, its resolved run formatting
                                // replaces everything merged so far, including
                                // reader.runProperties.
                                currentRunProperties = ((Style2)reader.GetStyleSheet().GetStyles()[paragraphProperties.GetStyle().GetValue()]).GetResolvedRunFormatting(reader.GetStyleSheet());
                            }
                            currentRunProperties.MergeFrom(inheritedRunProperties);

                            // With no field open, instruction text left over from an earlier field
                            // is dropped.
                            if (reader.openDepth == 0)
                            {
                                fieldCode = null;
                            }


                            // While the tracker's state is 0, or 1 with a field open, any raw
                            // instruction text the tracker holds is moved into fieldCode and then
                            // cleared, so each piece is appended once.
                            if (reader.GetNestingTracker().GetState() == 0 || (reader.GetNestingTracker().GetState() == 1 && reader.openDepth > 0))
                            {
                                if (reader.GetNestingTracker().GetType() == -1 && reader.GetNestingTracker().RawInstruction != null)
                                {
                                    // Inside an enclosing field (openDepth above 1), a MERGEFIELD
                                    // instruction is replaced by its result before it is appended.
                                    // The name is cut out by trimming, removing the ten characters
                                    // of the keyword, trimming again and dropping quotes: '
                                    // MERGEFIELD "Name" ' becomes Name.
                                    if (reader.GetNestingTracker().RawInstruction != null && reader.GetNestingTracker().RawInstruction.Trim().StartsWith("MERGEFIELD") && reader.openDepth > 1)
                                    {
                                        DocumentField mergeField = new DocumentField(reader.GetNestingTracker().RawInstruction.Trim().Remove(0, 10).Trim().Replace("\"", ""), reader);
                                        reader.GetNestingTracker().RawInstruction = mergeField.GetResult();
                                    }
                                    fieldCode = fieldCode + reader.GetNestingTracker().RawInstruction;
                                    reader.GetNestingTracker().RawInstruction = null;
                                }


                            }

                            // Cleared only by the hyperlink branch below. Every other path still
                            // reads the run at the end of this case.
                            Boolean writeRun = true;

                            // At GetState() 2 with one field open, the collected code is evaluated.
                            // openDepth is decremented here, so the depth tests later in this same
                            // run already treat the field as closed.
                            if (reader.GetNestingTracker().GetState() == 2 && reader.openDepth == 1)
                            {

                                if (reader.GetNestingTracker().GetType() == -1)
                                {
                                    // Evaluates the whole collected instruction. The result is
                                    // written with the reader's default run properties only while
                                    // reader.pendingEndCount is below 2. SetType(1000) then gives
                                    // the tracker a type that none of the type tests below match,
                                    // so this run emits no second computed value.
                                    string fieldResult = reader.GetNestingTracker().ResolveField(fieldCode, reader);
                                    reader.openDepth--;

                                    if (fieldResult != "")
                                    {
                                        if (reader.pendingEndCount < 2)
                                        {
                                            PageLayoutWriter2.WriteStyledText(contentWriter, reader.defaultRunProperties, fieldResult);
                                            reader.GetNestingTracker().SetType(1000);
                                        }
                                    }
                                    else if (reader.GetNestingTracker().Failed)
                                    {
                                        // An empty result with Failed set renders the current run
                                        // itself as the field result. The flag is then cleared so
                                        // the next run is not treated the same way.
                                        RunReader pendingRunReader = new RunReader(reader, layoutWriter, contentWriter, paragraphProperties, currentRunProperties, ref runIndex, ref runFontSize);
                                        if (pendingRunReader.LineBreak != null)
                                        {
                                            pageBreak = pendingRunReader.LineBreak;
                                        }
                                        if (pendingRunReader.GetColor() != null && paragraphProperties.GetTabs() != null)
                                        {
                                            paragraphProperties.GetTabs().SetTabLeader(pendingRunReader.GetColor());
                                        }
                                        reader.GetNestingTracker().Failed = false;
                                    }

                                }
                                else if (reader.GetNestingTracker().GetType() == 5)
                                {
                                    // Type 5 wraps the run in an fo:basic-link to the URL from
                                    // GetDestination(). writeRun is cleared so the run is not read a second
                                    // time below.
                                    String url = reader.GetNestingTracker().GetDestination();
                                    contentWriter.WriteStartElement("fo:basic-link");
                                    contentWriter.WriteAttributeString("external-destination", url);
                                    RunReader linkRunReader = new RunReader(reader, layoutWriter, contentWriter, paragraphProperties, currentRunProperties, ref runIndex, ref runFontSize);
                                    if (linkRunReader.LineBreak != null)
                                    {
                                        pageBreak = linkRunReader.LineBreak;
                                    }
                                    if (linkRunReader.GetColor() != null && paragraphProperties.GetTabs() != null)
                                    {
                                        paragraphProperties.GetTabs().SetTabLeader(linkRunReader.GetColor());
                                    }
                                    contentWriter.WriteEndElement();
                                    writeRun = false;
                                }
                            }



                            // The branches below emit computed values only at state 0. Types 3 and
                            // 6 write a page-number field or citation, and only while
                            // reader.isInBookmark holds. The flag is then cleared, so the value is
                            // written once.
                            if (reader.GetNestingTracker().GetState() == 0)
                            {
                                if (reader.GetNestingTracker().GetType() == 3 || reader.GetNestingTracker().GetType() == 6)
                                {
                                    if (reader.isInBookmark && reader.GetNestingTracker().GetState() != 2)
                                    {
                                        if (reader.GetNestingTracker().GetType() == 3)
                                        {
                                            PageLayoutWriter2.WriteStyledPageNumberField(contentWriter, reader.defaultRunProperties);
                                        }
                                        if (reader.GetNestingTracker().GetType() == 6)
                                        {
                                            PageLayoutWriter2.WriteStyledPageNumberCitation(contentWriter, reader.defaultRunProperties);
                                        }

                                        reader.isInBookmark = false;
                                    }
                                }

                            }
                            // Type 11 writes the text from the tracker's FormatNow. Type 38 writes
                            // reader.fieldDepth, which is incremented before use, so successive
                            // occurrences print 1, 2, 3.
                            if (reader.GetNestingTracker().GetState() == 0)
                            {
                                if (reader.GetNestingTracker().GetType() == 11)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledLabel(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().FormatNow(reader.defaultRunProperties));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 38)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledLabel(contentWriter, reader.defaultRunProperties, (++reader.fieldDepth).ToString());
                                    }
                                }
                            }

                            // At state 2, type 7 reads the run as a field result. Failed is raised
                            // only for this RunReader call and lowered afterwards, so later runs
                            // see it cleared.
                            if (reader.GetNestingTracker().GetType() == 7)
                                if (reader.GetNestingTracker().GetState() == 2)
                                {
                                    reader.GetNestingTracker().Failed = true;
                                    RunReader resultRunReader = new RunReader(reader, layoutWriter, contentWriter, paragraphProperties, currentRunProperties, ref runIndex, ref runFontSize);
                                    if (resultRunReader.LineBreak != null)
                                    {
                                        pageBreak = resultRunReader.LineBreak;
                                    }
                                    if (resultRunReader.GetColor() != null && paragraphProperties.GetTabs() != null)
                                    {
                                        paragraphProperties.GetTabs().SetTabLeader(resultRunReader.GetColor());
                                    }
                                    reader.GetNestingTracker().Failed = false;
                                }

                            // Type 36 builds a MergeFieldResolver from the tracker's connection
                            // string and query, and PageLayoutWriter2 writes a whole table into
                            // the buffer.
                            if (reader.GetNestingTracker().GetState() == 0)
                            {
                                if (reader.GetNestingTracker().GetType() == 36)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        MergeFieldResolver mergeFieldResolver = new MergeFieldResolver(reader.GetNestingTracker().GetConnectionString(), reader.GetNestingTracker().GetSqlQuery());
                                        PageLayoutWriter2.WriteTable(contentWriter, reader.GetNestingTracker(), mergeFieldResolver);
                                    }

                                }
                            }
                            // Each type from 12 to 31, plus 34 and 35, takes one text value from
                            // the reader's document properties and passes it through the tracker's
                            // ApplyCase. At state 0 with exactly one field open, the value is
                            // written as a styled span. In every other state except 2, the else
                            // branch adds it to fieldCode for the enclosing field instead.
                            if (reader.GetNestingTracker().GetState() == 0 && reader.openDepth == 1)
                            {
                                if (reader.GetNestingTracker().GetType() == 12)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Author));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 13)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Title));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 14)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Subject));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 15)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Keywords));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 16)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.description));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 17)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Creator));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 18)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Company));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 19)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Manager));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 20)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        // Template uses FormatDate with the paragraph run properties,
                                        // unlike the other properties.
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().FormatDate(paragraphProperties.GetRunProperties(), reader.Template));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 21)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Revision));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 22)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Generator));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 23)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Language));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 24)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Culture));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 25)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Category));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 26)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Version));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 27)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Publisher));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 28)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Copyright));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 29)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Remarks));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 30)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Status));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 31)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Identifier));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 34)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.Locale));
                                    }
                                }
                                // Type 35 takes the tracker's own comment text rather than a
                                // reader property.
                                if (reader.GetNestingTracker().GetType() == 35)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(reader.GetNestingTracker().GetCommentText()));
                                    }
                                }

                            }
                            else
                            {
                                if (reader.GetNestingTracker().GetType() == 12)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        // Inside an enclosing field, the property value is
                                        // appended to fieldCode in double quotes, so the enclosing
                                        // field reads it as one argument. For example, a Title of
                                        // Sales Report adds "Sales Report" including the quotes.
                                        // Values at GetState() 2 are skipped.
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Author) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 13)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Title) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 14)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Subject) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 15)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Keywords) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 16)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.description) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 17)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Creator) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 18)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Company) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 19)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Manager) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 20)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().FormatDate(paragraphProperties.GetRunProperties(), reader.Template) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 21)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Revision) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 22)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Generator) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 23)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Language) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 24)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Culture) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 25)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Category) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 26)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Version) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 27)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Publisher) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 28)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Copyright) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 29)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Remarks) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 30)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Status) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 31)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Identifier) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 34)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.Locale) + "\"";
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 35)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        fieldCode = fieldCode + "\"" + reader.GetNestingTracker().ApplyCase(reader.GetNestingTracker().GetCommentText()) + "\"";
                                    }
                                }
                            }
                            // Type 32 writes the file name from reader.config. It is made absolute
                            // with Path.GetFullPath when the tracker asks for the full path and a
                            // name exists. Type 33 writes the file size in bytes unless a kilobyte
                            // or megabyte switch is set.
                            if (reader.GetNestingTracker().GetState() == 0 && reader.openDepth == 1)
                            {
                                if (reader.GetNestingTracker().GetType() == 32)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        string documentPath = reader.config.FileName;
                                        if (reader.GetNestingTracker().GetFullPath() && documentPath != null)
                                        {
                                            documentPath = Path.GetFullPath(documentPath);
                                        }
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, reader.GetNestingTracker().ApplyCase(documentPath));
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 33)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        long documentSize = reader.config.FileSize;
                                        // Integer division truncates. With GetShowInKilobytes(), a size of
                                        // 3,500,000 prints 3417. With GetShowInMegabytes(), the original value
                                        // is divided twice and prints 3. When both hold, the
                                        // second result wins.
                                        if (reader.GetNestingTracker().GetShowInKilobytes())
                                        {
                                            documentSize = (int)(reader.config.FileSize / 1024);
                                        }
                                        if (reader.GetNestingTracker().GetShowInMegabytes())
                                        {
                                            documentSize = (int)(reader.config.FileSize / 1024);
                                            documentSize = (int)(documentSize / 1024);
                                        }
                                        PageLayoutWriter2.WriteStyledSpan(contentWriter, reader.defaultRunProperties, (documentSize).ToString());
                                    }
                                }
                            }
                            else
                            {
                                // The same two values, for an enclosing field. Unlike the text
                                // properties, they are appended to fieldCode without surrounding
                                // quotes.
                                if (reader.GetNestingTracker().GetType() == 32)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        string pathText = reader.config.FileName;
                                        if (reader.GetNestingTracker().GetFullPath() && pathText != null)
                                        {
                                            pathText = Path.GetFullPath(pathText);
                                        }
                                        fieldCode = fieldCode + reader.GetNestingTracker().ApplyCase(pathText);
                                    }
                                }
                                if (reader.GetNestingTracker().GetType() == 33)
                                {
                                    if (reader.GetNestingTracker().GetState() != 2)
                                    {
                                        long sizeValue = reader.config.FileSize;
                                        if (reader.GetNestingTracker().GetShowInKilobytes())
                                        {
                                            sizeValue = (int)(reader.config.FileSize / 1024);
                                        }
                                        if (reader.GetNestingTracker().GetShowInMegabytes())
                                        {
                                            sizeValue = (int)(reader.config.FileSize / 1024);
                                            sizeValue = (int)(sizeValue / 1024);
                                        }
                                        fieldCode = fieldCode + (sizeValue).ToString();
                                    }
                                }
                            }


                            // Every run not already consumed as a link is read here. A line break
                            // found in it becomes the page break handled after the loop. A run
                            // colour is passed to the tab stops through SetTabLeader.
                            if (writeRun)
                            {
                                RunReader runReader = new RunReader(reader, layoutWriter, contentWriter, paragraphProperties, currentRunProperties, ref runIndex, ref runFontSize);
                                if (runReader.LineBreak != null)
                                {
                                    pageBreak = runReader.LineBreak;
                                }
                                if (runReader.GetColor() != null && paragraphProperties.GetTabs() != null)
                                {
                                    paragraphProperties.GetTabs().SetTabLeader(runReader.GetColor());
                                }
                            }

                            break;

                        // PictureReader writes pictures into the buffer. Pictures do not add to
                        // inlineCount, so they do not enable the block underline.
                        case "pict":
                            hasContent = true;
                            PictureReader picture = new PictureReader(reader, layoutWriter, contentWriter, paragraphProperties);
                            break;

                        // Formatting is built as for an annotation, without reader.runProperties.
                        // SimpleFieldReader then writes the field into the buffer and shares
                        // runIndex and runFontSize with the run readers.
                        case "fldSimple":

                            hasContent = true;
                            RunProperties fieldRunProperties = new RunProperties();
                            fieldRunProperties.MergeFrom(reader.GetParagraphStyle().GetRunFormatting());
                            if (paragraphProperties.GetStyle() != null
                                && paragraphProperties.GetStyle().GetValue() != null
                                && reader.GetStyleSheet().GetStyles().Contains(paragraphProperties.GetStyle().GetValue()))
                            {
                                fieldRunProperties = ((Style2)reader.GetStyleSheet().GetStyles()[paragraphProperties.GetStyle().GetValue()]).GetResolvedRunFormatting(reader.GetStyleSheet());
                            }

                            fieldRunProperties.MergeFrom(inheritedRunProperties);
                            new SimpleFieldReader(reader, layoutWriter, contentWriter, paragraphProperties, fieldRunProperties, ref runIndex, ref runFontSize);

                            break;
                        // TableWriter writes a table that sits inside the paragraph into the
                        // buffer, so it ends up inside the paragraph block.
                        case "tbl":

                            hasContent = true;

                            TableWriter table = new TableWriter(reader, layoutWriter, contentWriter);


                            break;

                    }



                }



            }

            // No pPr child was seen, so the pPr resolution runs here on the empty properties from
            // InitializeFields, and style defaults, inherited values, paragraphContext and
            // numbering still apply. Without a named style, this path also merges the default
            // paragraph style's run formatting, which the pPr path does not.
            if (!hasProperties)
            {
                ParagraphProperties resolvedProperties = new ParagraphProperties(paragraphProperties.GetStyle(), paragraphProperties.GetListProperties());
                if (resolvedProperties.GetStyle() != null &&
                    resolvedProperties.GetStyle().GetValue() != null)
                {

                    Style2 resolvedStyle = (Style2)reader.GetStyleSheet().GetStyles()[resolvedProperties.GetStyle().GetValue()];
                    if (resolvedStyle != null)
                    {
                        basedOnStyles = resolvedStyle.GetBasedOnChain(reader.GetStyleSheet());
                    }
                    ParagraphProperties resolvedStyleProperties = new ParagraphProperties();
                    RunProperties resolvedRunProperties = new RunProperties();
                    if (resolvedStyle != null)
                    {
                        resolvedStyleProperties = new ParagraphProperties(resolvedStyle.GetResolvedParagraphProperties(reader.GetStyleSheet()));
                        resolvedStyleProperties.Merge(inheritedProperties);

                    }
                    else
                    {
                        resolvedStyleProperties.Merge(inheritedProperties);
                        resolvedStyleProperties = new ParagraphProperties(reader.GetParagraphStyle().GetParagraphProperties());
                        resolvedRunProperties = new RunProperties(reader.GetParagraphStyle().GetRunFormatting());
                        resolvedStyleProperties.Merge(resolvedRunProperties);

                    }
                    if (resolvedStyle != null)
                    {
                        styleRunProperties = new RunProperties(resolvedStyle.GetResolvedRunFormatting(reader.GetStyleSheet()));
                    }
                    else
                    {
                        styleRunProperties = new RunProperties(reader.GetCharacterStyle().GetRunFormatting());
                    }
                    resolvedProperties.Merge(resolvedStyleProperties);
                }
                else
                {
                    resolvedProperties.Merge(new ParagraphProperties(reader.GetParagraphStyle().GetParagraphProperties()));
                    resolvedProperties.Merge(new RunProperties(reader.GetParagraphStyle().GetRunFormatting()));
                    resolvedProperties.Merge(inheritedProperties);
                }

                resolvedProperties.Merge(reader.paragraphContext);
                styleRunProperties.MergeFrom(reader.runProperties);
                ResolveListStyleLinks(reader, resolvedProperties, paragraphProperties);
                resolvedProperties.ApplyNumbering(reader.GetListContext(), paragraphProperties);
                paragraphProperties.Merge(resolvedProperties);
                paragraphProperties.ClearTabsIfIndented();

                // Outline-level paragraphs reached through the style get an id and a registry
                // entry here, as in the pPr case.
                if (paragraphProperties != null && paragraphProperties.GetOutlineLevel() != null && paragraphProperties.GetOutlineLevel().GetValue() != null) //generate id
                {
                    paragraphId = reader.NextId();
                    reader.isInNote = true;
                    reader.imageRegistry.key = paragraphId;
                    reader.imageRegistry.level = System.Convert.ToInt32(paragraphProperties.GetOutlineLevel().GetValue());
                    if (paragraphProperties.GetRunProperties() != null
                        && paragraphProperties.GetRunProperties().GetFontFamily() != null
                        && paragraphProperties.GetRunProperties().GetFontFamily().GetValue() != null)
                    {
                        reader.imageRegistry.note = paragraphProperties.GetRunProperties().GetFontFamily().GetValue();
                    }

                }
            }
            else
            {
                // pPr was present but no content children followed. The style run formatting and
                // the default paragraph style's run formatting are merged in, so the empty block
                // below still finds font values in paragraphProperties.
                if (!hasContent)
                {
                    paragraphProperties.Merge(new RunProperties(styleRunProperties));
                    paragraphProperties.Merge(new RunProperties(reader.GetParagraphStyle().GetRunFormatting()));
                }
            }

            // After the first paragraph (reader.paragraphCount above 0), and outside a text box,
            // frame properties are handed to reader.textBox.
            if (reader.paragraphCount > 0 && !reader.isInTextBox)
            {
                if (paragraphProperties.GetFrameProperties() != null)
                {
                    reader.textBox = paragraphProperties.GetFrameProperties();

                }
            }




            //toc processing

            if (!reader.imageRegistry.IsIncomplete())
            {
                reader.pendingRuns.Add(reader.imageRegistry);
                reader.imageRegistry = new PropertyEntry();

            }



            // A break reported by a run becomes an empty fo:block ahead of the paragraph block.
            // break-before is written on it only when reader.paragraphCount is 0 and the break
            // type is not text-wrapping; otherwise the empty block carries no break.
            if (pageBreak != null) //for page break process creation of empty block with page break
            {
                writer.WriteStartElement("fo:block");
                if (reader.paragraphCount == 0)
                {
                    if (pageBreak.GetType() != "text-wrapping")
                    {
                        writer.WriteAttributeString("break-before", pageBreak.GetType());
                    }

                }
                writer.WriteEndElement();
            }



            // Only the value on mirrors the alignment. HE and AR-SA still get a bidi-override
            // below but keep left-to-right alignment.
            Boolean isRightToLeft = false;
            if (paragraphProperties.GetBidi() != null && paragraphProperties.GetBidi().GetValue() == "on")
            {
                isRightToLeft = true;
            }
            // Either branch opens an fo:block-container, so one is opened exactly when the
            // buffered content wrote a root element (isRootWritten). It is closed near the end
            // under the same test.
            if (contentWriter.isRootWritten && reader.listDepth == 0 && paragraphProperties.GetFrameProperties() == null && inlineCount < 2)
            {
                writer.WriteStartElement("fo:block-container");
            }
            else if (contentWriter.isRootWritten)
            {
                writer.WriteStartElement("fo:block-container");
            }
            // All block attributes follow this point. They must be written before any child
            // element or text, which is why the children were buffered.
            writer.WriteStartElement("fo:block");


            // A size reported by the runs takes precedence: 24 gives the text 24*0.5pt, that is
            // 12pt. Otherwise the font size in the paragraph's run properties is written as it
            // stands.
            if (runFontSize != 10000)
            {
                writer.WriteAttributeString("font-size", runFontSize + "*0.5pt");
            }
            else
            {
                if (paragraphProperties.GetRunProperties() != null && paragraphProperties.GetRunProperties().GetFontSize() != null)
                {
                    writer.WriteAttributeString("font-size", paragraphProperties.GetRunProperties().GetFontSize().GetValue());
                }
            }


            // For an empty buffer in a paragraph without section properties, font family and size
            // are written from the paragraph's run properties. When that size has no value, the
            // size comes from the reader's default paragraph style. When the run properties have
            // no size at all, styleRunProperties supplies only a family.
            if (contentBuffer.ToString() == null || contentBuffer.ToString().Length == 0)
            {
                if (paragraphProperties.GetSectionProperties() == null)
                {
                    if (paragraphProperties.GetRunProperties() != null)
                    {

                        if (paragraphProperties.GetRunProperties().GetFontFamily() != null
                            && paragraphProperties.GetRunProperties().GetFontFamily().GetValue() != null)
                        {
                            writer.WriteAttributeString("font-family", paragraphProperties.GetRunProperties().GetFontFamily().GetValue());
                        }

                        if (paragraphProperties.GetRunProperties().GetFontSize() != null)
                        {
                            if (paragraphProperties.GetRunProperties().GetFontSize().GetValue() != null)
                            {
                                writer.WriteAttributeString("font-size", paragraphProperties.GetRunProperties().GetFontSize().GetValue());
                            }
                            else
                            {
                                RunProperties styleRun = reader.GetParagraphStyle().GetRunFormatting();
                                if (styleRun != null && styleRun.GetFontSize() != null && styleRun.GetFontSize().GetValue() != null)
                                {
                                    writer.WriteAttributeString("font-size", styleRun.GetFontSize().GetValue());
                                }

                            }
                        }
                        else if (styleRunProperties != null)
                        {
                            if (styleRunProperties.GetFontFamily() != null
                                && styleRunProperties.GetFontFamily().GetValue() != null)
                            {
                                writer.WriteAttributeString("font-family", styleRunProperties.GetFontFamily().GetValue());
                            }
                        }
                        else
                        {
                            RunProperties fallbackRun = reader.GetParagraphStyle().GetRunFormatting();
                            if (fallbackRun != null && fallbackRun.GetFontSize() != null && fallbackRun.GetFontSize().GetValue() != null)
                            {
                                writer.WriteAttributeString("font-size", fallbackRun.GetFontSize().GetValue());
                            }

                        }
                    }
                }
            }

            //paragraph attributes

            if (paragraphId != null)
            {
                // The id created for outline-level paragraphs, the same one stored in
                // reader.imageRegistry.
                writer.WriteAttributeString("id", paragraphId);
            }

            // Kept for later steps. lineHeight goes to WriteOpenBookmarks, startIndent and
            // hangingIndent go to the label and the tab positions, and bidiWritten tells the
            // closing code that the label has already opened a bidi-override.
            String lineHeight = null;
            String startIndent = null;
            String hangingIndent = null;
            Boolean bidiWritten = false;
            if (paragraphProperties != null)
            {
                // The paragraph run's underline is written on the block only when at least one run
                // or annotation was read. single and words both give underline, words also sets
                // score-spaces to false, double gives underline-double, and none gives none.
                if (reader.emitSpans && inlineCount > 0)
                {
                    if (paragraphProperties.GetRunProperties() != null && paragraphProperties.GetRunProperties().GetUnderline() != null)
                    {
                        UnderlineValue underline = paragraphProperties.GetRunProperties().GetUnderline();

                        if (underline.GetValue() == "single")
                        {
                            writer.WriteAttributeString("text-decoration", "underline");
                        }
                        if (underline.GetValue() == "words")
                        {
                            writer.WriteAttributeString("text-decoration", "underline");
                            writer.WriteAttributeString("score-spaces", "false");
                        }
                        if (underline.GetValue() == "double")
                        {
                            writer.WriteAttributeString("text-decoration", "underline-double");
                        }
                        if (underline.GetValue() == "none")
                        {
                            writer.WriteAttributeString("text-decoration", "none");
                        }

                    }


                }

                // A between border is drawn as this paragraph's top border, using its colour,
                // width and style. The first paragraph gets none.
                ParagraphBorders borders = paragraphProperties.GetBorders();
                if (borders != null)
                {
                    if (borders.GetBetween() != null)
                    {
                        if (!isFirstParagraph)
                        {
                            if (borders.GetBetween().GetColor() != null)
                            {
                                writer.WriteAttributeString("border-top-color", borders.GetBetween().GetColor());
                            }
                            if (borders.GetBetween().GetWidth() != null)
                            {
                                writer.WriteAttributeString("border-top-width", borders.GetBetween().GetWidth());
                            }
                            if (borders.GetBetween().GetValue() != null)
                            {
                                writer.WriteAttributeString("border-top-style", borders.GetBetween().GetValue());
                            }
                        }


                    }

                }
                // A fill sets background-color from the shading colour. A shading colour of 000000
                // or black also turns the text white.
                Shading shading = paragraphProperties.GetShading();
                if (shading != null)
                {
                    if (shading.GetFill() != null)
                    {
                        writer.WriteAttributeString("background-color", shading.GetColor());
                    }
                    if (shading.GetColor() == "000000" || shading.GetColor() == "black")
                        writer.WriteAttributeString("color", "white");
                }
                // Keep options are written on the block only while reader.paragraphCount is 0: the
                // state on gives 1 and any other state gives auto. Otherwise both properties are
                // stored on the reader as startFieldState and endFieldState, and the block gets
                // neither attribute.
                if (reader.paragraphCount <= 0)
                {
                    OnOffProperty keepNext = paragraphProperties.GetKeepNext();
                    if (keepNext != null)
                    {
                        if (keepNext.GetState() != null)
                        {
                            String keepNextValue = "auto";
                            if (keepNext.GetState() == "on")
                            {
                                keepNextValue = "always";
                            }
                            if (keepNextValue == "always")
                            {
                                writer.WriteAttributeString("keep-with-next", "1");
                            }
                            else
                            {
                                writer.WriteAttributeString("keep-with-next", keepNextValue);
                            }


                        }
                    }
                    OnOffProperty keepLines = paragraphProperties.GetKeepLines();
                    if (keepLines != null)
                    {
                        if (keepLines.GetState() != null)
                        {
                            String keepLinesValue = "auto";
                            if (keepLines.GetState() == "on")
                            {
                                keepLinesValue = "always";
                            }

                            if (keepLinesValue == "always")
                            {
                                writer.WriteAttributeString("keep-together", "1");
                            }
                            else
                            {
                                writer.WriteAttributeString("keep-together", keepLinesValue);
                            }
                        }
                    }
                }
                else
                {
                    reader.startFieldState = paragraphProperties.GetKeepNext();
                    reader.endFieldState = paragraphProperties.GetKeepLines();
                }


                // A page break before: the state on gives page and any other state gives auto.
                // Outside tables (reader.tableCount 0) it is written as break-before. Inside a
                // table the value is stored in reader.currentLinkTarget instead.
                OnOffProperty pageBreakBefore = paragraphProperties.GetPageBreakBefore();
                if (pageBreakBefore != null && pageBreakBefore.GetState() != null)
                {
                    String breakValue = "auto";
                    if (pageBreakBefore.GetState() == "on")
                    {
                        breakValue = "page";
                    }
                    if (reader.tableCount == 0)
                    {
                        writer.WriteAttributeString("break-before", breakValue);
                    }
                    else
                    {
                        reader.currentLinkTarget = breakValue;
                    }
                }

                // Widow control off allows single lines, with widows and orphans 1. On requires
                // two. Other states write nothing.
                OnOffProperty widowControl = paragraphProperties.GetWidowControl();
                if (widowControl != null && widowControl.GetState() != null)
                {
                    if (widowControl.GetState() == "off")
                    {
                        writer.WriteAttributeString("widows", "1");
                        writer.WriteAttributeString("orphans", "1");
                    }

                    if (widowControl.GetState() == "on")
                    {
                        writer.WriteAttributeString("widows", "2");
                        writer.WriteAttributeString("orphans", "2");
                    }
                }

                // Suppressing automatic hyphens maps to hyphenate false; any other stated value
                // gives true.
                OnOffProperty suppressHyphens = paragraphProperties.GetSuppressAutoHyphens();
                if (suppressHyphens != null && suppressHyphens.GetState() != null)
                {
                    if (suppressHyphens.GetState() == "on")
                    {
                        writer.WriteAttributeString("hyphenate", "false");
                    }
                    else
                    {
                        writer.WriteAttributeString("hyphenate", "true");
                    }
                }
                // Alignment is mirrored for right-to-left paragraphs: left becomes right and right
                // becomes left. Justified text keeps its last line at the start side, left or
                // right by direction, except in comments, where it is always left. With no
                // justification, only right-to-left paragraphs get an alignment, and it is right.
                Justification justification = paragraphProperties.GetJustification();
                if (justification != null)
                {
                    if (justification.GetValue() == "both")
                    {
                        writer.WriteAttributeString("text-align", "justify");
                        if (reader.isInComment)
                        {
                            writer.WriteAttributeString("text-align-last", "left");
                        }
                        else
                        {
                            if (!isRightToLeft)
                            {
                                writer.WriteAttributeString("text-align-last", "left");
                            }
                            else
                            {
                                writer.WriteAttributeString("text-align-last", "right");
                            }
                        }
                    }
                    if (justification.GetValue() == "left")
                    {
                        if (!isRightToLeft)
                        {
                            writer.WriteAttributeString("text-align", "left");
                            writer.WriteAttributeString("text-align-last", "left");
                        }
                        else
                        {
                            writer.WriteAttributeString("text-align", "right");
                            writer.WriteAttributeString("text-align-last", "right");
                        }
                    }
                    if (justification.GetValue() == "right")
                    {
                        if (!isRightToLeft)
                        {
                            writer.WriteAttributeString("text-align", "right");
                            writer.WriteAttributeString("text-align-last", "right");
                        }
                        else
                        {
                            writer.WriteAttributeString("text-align", "left");
                            writer.WriteAttributeString("text-align-last", "left");
                        }
                    }

                    if (justification.GetValue() == "center")
                    {
                        writer.WriteAttributeString("text-align", "center");
                        writer.WriteAttributeString("text-align-last", "center");
                    }

                }
                else
                {
                    if (isRightToLeft)
                    {
                        writer.WriteAttributeString("text-align", "right");
                        writer.WriteAttributeString("text-align-last", "right");
                    }
                }

                // Line spacing values are multiplied by 0.05 to give points: an exact 300 gives
                // line-height 300pt*0.05, which is 15pt. The font-height stacking strategy is
                // added only when the buffered content wrote no root element.
                Spacing spacing = paragraphProperties.GetSpacing();
                if (spacing != null)
                {
                    if (spacing.GetLine() != null)
                    {
                        if (spacing.GetLineRule() == "exact")
                        {
                            writer.WriteAttributeString("line-height", spacing.GetLine() + "pt*0.05");
                            lineHeight = spacing.GetLine() + "pt*0.05";
                            if (!contentWriter.isRootWritten)
                            {
                                writer.WriteAttributeString("line-stacking-strategy", "font-height");
                            }
                        }
                        else if (spacing.GetLineRule() == "auto")
                        {
                            // Under auto, 240, 360 and 480 map to 1, 1.5 and 2 lines. Any other
                            // number is divided by 240, so 300 gives 1.25*line. A new
                            // NumberFormatInfo formats with a '.' decimal separator whatever the
                            // current culture is. If the text does not parse, the empty catch
                            // leaves the raw value.
                            String lineValue = spacing.GetLine();
                            if (spacing.GetLine() == "240")
                            {
                                lineValue = "1*line";
                            }
                            if (spacing.GetLine() == "360")
                            {
                                lineValue = "1.5*line";
                            }
                            if (spacing.GetLine() == "480")
                            {
                                lineValue = "2*line";
                            }

                            if (lineValue == spacing.GetLine())
                            {
                                try
                                {
                                    double lineTwips = System.Convert.ToDouble(lineValue);
                                    double lineFactor = lineTwips / 240.0;
                                    NumberFormatInfo numberFormat = new NumberFormatInfo();
                                    numberFormat.CurrencyDecimalSeparator = ".";
                                    lineValue = lineFactor.ToString(numberFormat) + "*line";
                                }
                                catch { };
                            }



                            writer.WriteAttributeString("line-height", lineValue);
                            writer.WriteAttributeString("line-stacking-strategy", "word-auto");
                        }
                        else //at least
                        {
                            // For any other rule, the line value is compared in points with
                            // reader.currentStyleName read as a length. When currentStyleName is
                            // set and the line value is at least as large, currentStyleName is
                            // written as line-height with font-height stacking. Otherwise the line
                            // value itself is written. Either way lineHeight records the line
                            // value with a pt*0.05 suffix.
                            String lineText = spacing.GetLine();
                            String styleLineText = reader.currentStyleName;

                            Dalronia.Xml.LengthAttribute lineAttribute = new Dalronia.Xml.LengthAttribute((XmlLoader)null, lineText);
                            Dalronia.Xml.LengthAttribute styleLineAttribute = new Dalronia.Xml.LengthAttribute((XmlLoader)null, styleLineText);

                            String effectiveLine = reader.currentStyleName;

                            if (reader.currentStyleName != null && lineAttribute.ToPoints() >= styleLineAttribute.ToPoints())
                            {
                                writer.WriteAttributeString("line-stacking-strategy", "font-height");
                                effectiveLine = styleLineText;
                            }
                            else
                            {
                                effectiveLine = lineText;
                            }

                            if (spacing.GetLine().Trim().StartsWith("-"))
                            {
                                writer.WriteAttributeString("line-height", effectiveLine);
                                lineHeight = spacing.GetLine() + "pt*0.05";
                            }
                            else
                            {
                                writer.WriteAttributeString("line-height", effectiveLine);
                                lineHeight = spacing.GetLine() + "pt*0.05";
                            }
                        }
                    }

                    // Outside a cell, before and after go straight to margin-top and
                    // margin-bottom. Autospacing set to on with no value gives 300.
                    if (!isInCell)
                    {
                        if (spacing.GetBefore() != null)
                        {
                            writer.WriteAttributeString("margin-top", spacing.GetBefore());
                        }
                        else if (spacing.GetBeforeAutospacing() == "on")
                        {
                            writer.WriteAttributeString("margin-top", "300");
                        }
                        if (spacing.GetAfter() != null)
                        {
                            writer.WriteAttributeString("margin-bottom", spacing.GetAfter());
                        }
                        else if (spacing.GetAfterAutospacing() == "on")
                        {
                            writer.WriteAttributeString("margin-bottom", "300");
                        }
                    }
                    else
                    {
                        // Inside a cell the first paragraph gets no top margin, and no paragraph
                        // gets a bottom margin. A later paragraph adds the previous paragraph's
                        // after spacing to its own before spacing: a before of 120 with a previous
                        // after of 240 gives 120*0.05pt + 240*0.05pt, which is 18pt. Autospacing
                        // counts as 300 (15pt), and autospacing on both sides gives 600.
                        if (!isFirstParagraph)
                        {
                            if (previousSpacing == null)
                            {
                                if (spacing.GetBefore() != null)
                                {
                                    writer.WriteAttributeString("margin-top", spacing.GetBefore());
                                }
                                else if (spacing.GetBeforeAutospacing() == "on")
                                {
                                    writer.WriteAttributeString("margin-top", "300");
                                }
                            }
                            else
                            {
                                if (spacing.GetBeforeAutospacing() == "on")
                                {
                                    if (previousSpacing.GetAfterAutospacing() == "on")
                                    {
                                        writer.WriteAttributeString("margin-top", "600");
                                    }
                                    else if (previousSpacing.GetAfter() != null)
                                    {
                                        writer.WriteAttributeString("margin-top", "300*0.05pt + " + previousSpacing.GetAfter() + "*0.05pt");
                                    }
                                    else
                                    {
                                        writer.WriteAttributeString("margin-top", "300*0.05pt");
                                    }
                                }
                                else if (spacing.GetBefore() != null)
                                {
                                    if (previousSpacing.GetAfterAutospacing() == "on")
                                    {
                                        writer.WriteAttributeString("margin-top", spacing.GetBefore() + "*0.05pt + 300*0.05pt");
                                    }
                                    else if (previousSpacing.GetAfter() != null)
                                    {
                                        writer.WriteAttributeString("margin-top", spacing.GetBefore() + "*0.05pt + " + previousSpacing.GetAfter() + "*0.05pt");
                                    }
                                    else
                                    {
                                        writer.WriteAttributeString("margin-top", spacing.GetBefore());
                                    }
                                }
                            }
                        }

                    }
                }

                // Indents given in characters use hundredths of an em (200 gives 2em) and take
                // precedence over the twip values. startIndent keeps the left indent for the label
                // and the tab positions. A left of 720 stores 720*0.05pt (36pt), while the
                // start-indent attribute itself gets the raw 720. The right indent in twips is
                // written with pt*0.05: 360 gives 18pt.
                Indentation paragraphIndentation = paragraphProperties.GetIndentation();
                string hangingValue = null;
                if (paragraphIndentation != null)
                {
                    indentation = paragraphIndentation;
                    if (paragraphIndentation.GetLeftChars() != null)
                    {
                        writer.WriteAttributeString("start-indent", paragraphIndentation.GetLeftChars() + "*0.01em");
                        startIndent = paragraphIndentation.GetLeftChars() + "*0.01em";
                    }
                    if (paragraphIndentation.GetLeft() != null && paragraphIndentation.GetLeftChars() == null)
                    {
                        writer.WriteAttributeString("start-indent", paragraphIndentation.GetLeft());
                        startIndent = paragraphIndentation.GetLeft() + "*0.05pt";
                    }
                    if (paragraphIndentation.GetRightChars() != null)
                    {
                        writer.WriteAttributeString("end-indent", paragraphIndentation.GetRightChars() + "*0.01em");
                    }
                    if (paragraphIndentation.GetRight() != null && paragraphIndentation.GetRightChars() == null)
                    {
                        writer.WriteAttributeString("end-indent", paragraphIndentation.GetRight() + "pt*0.05");
                    }


                    // The text-indent below depends on the justification of the list level, which
                    // is looked up only when the buffer has content. A single-level template with
                    // isEnabled false uses level 0; otherwise the paragraph's level index selects
                    // the level.
                    ListProperties listProperties = paragraphProperties.GetListProperties();
                    ValueHolder levelJustification = new ValueHolder();

                    if (listProperties != null && listProperties.GetListInstance() != null && listProperties.GetLevelIndex() != null && contentBuffer.ToString() != null && contentBuffer.ToString().Length > 0)
                    {
                        string listId = listProperties.GetListInstance().GetValue();
                        NumberingLoader listContext = reader.GetListContext();
                        Hashtable definitions = listContext.GetResolvedListDefinitions();
                        if (listId != null)
                        {
                            ListDefinition definition = definitions[listId] as ListDefinition;
                            if (definition != null)
                            {
                                string levelKey = null;
                                if (definition.GetTemplateCode() != null && definition.GetTemplateCode().GetValue() == "SingleLevel" && !listProperties.isEnabled)
                                {
                                    levelKey = "0";
                                }
                                else
                                {
                                    levelKey = listProperties.GetLevelIndex().GetValue();
                                }
                                Hashtable levels = definition.GetLevels();
                                ListLevel level = levels[levelKey] as ListLevel;
                                if (level != null)
                                {
                                    levelJustification = level.GetJustification();
                                }
                            }
                        }
                    }
                    // A right-justified level, or a level lookup that yields a null justification,
                    // suppresses text-indent. A hanging indent in characters uses the run size:
                    // 100 at runFontSize 24 gives -(100*24*0.005pt), which is -12pt. Without a run
                    // size the factor is 0.12pt, the same as size 24. Hanging takes precedence
                    // over first-line, and character values over twip values; a first line of 360
                    // twips gives 360pt*0.05, which is 18pt.
                    if (levelJustification != null && levelJustification.GetValue() != "right")
                    {
                        if (paragraphIndentation.GetHangingChars() != null)
                        {
                            if (runFontSize != 10000)
                            {
                                writer.WriteAttributeString("text-indent", "-(" + paragraphIndentation.GetHangingChars() + "*" + runFontSize + "*0.005pt)");
                            }
                            else
                            {
                                writer.WriteAttributeString("text-indent", "-(" + paragraphIndentation.GetHangingChars() + "*0.12pt)");
                            }
                        }
                        if (paragraphIndentation.GetHanging() != null && paragraphIndentation.GetHangingChars() == null)
                        {
                            writer.WriteAttributeString("text-indent", "-(" + paragraphIndentation.GetHanging() + "pt*0.05)");
                            hangingValue = paragraphIndentation.GetHanging() + "*0.05pt";
                        }
                        if (paragraphIndentation.GetFirstLineChars() != null && paragraphIndentation.GetHanging() == null && paragraphIndentation.GetHangingChars() == null)
                        {
                            if (runFontSize != 10000)
                            {
                                writer.WriteAttributeString("text-indent", paragraphIndentation.GetFirstLineChars() + "*" + runFontSize + "*0.005pt");
                            }
                            else
                            {
                                writer.WriteAttributeString("text-indent", paragraphIndentation.GetFirstLineChars() + "*0.12pt");
                            }
                        }
                        if (paragraphIndentation.GetFirstLine() != null && paragraphIndentation.GetFirstLineChars() == null && paragraphIndentation.GetHanging() == null && paragraphIndentation.GetHangingChars() == null)
                        {
                            writer.WriteAttributeString("text-indent", paragraphIndentation.GetFirstLine() + "pt*0.05");
                        }
                    }
                }
                // Set only for a hanging indent in twips. When it is set, the start-indent tab
                // position is left out of the tab list below.
                hangingIndent = hangingValue;

                // The list label: the list and level are looked up again, this time whether or not
                // there is content. A label is drawn when the level exists, the paragraph's run is
                // not a Word.Deletion annotation, and one of three holds: the list is enabled and
                // the level's paragraph style is the paragraph's style, the level's style is in
                // the based-on chain, or the list is not enabled.
                ListProperties numbering = paragraphProperties.GetListProperties();
                if (numbering != null && numbering.GetListInstance() != null && numbering.GetLevelIndex() != null)
                {
                    string numberingId = numbering.GetListInstance().GetValue();
                    NumberingLoader numberingContext = reader.GetListContext();
                    Hashtable numberingDefinitions = numberingContext.GetResolvedListDefinitions();
                    if (numberingId != null)
                    {
                        ListDefinition numberingDefinition = numberingDefinitions[numberingId] as ListDefinition;
                        if (numberingDefinition != null)
                        {
                            string numberingLevelKey = null;
                            if (numberingDefinition.GetTemplateCode() != null && numberingDefinition.GetTemplateCode().GetValue() == "SingleLevel" && !numbering.isEnabled)
                            {
                                numberingLevelKey = "0";
                            }
                            else
                            {
                                numberingLevelKey = numbering.GetLevelIndex().GetValue();
                            }
                            Hashtable numberingLevels = numberingDefinition.GetLevels();
                            ListLevel numberingLevel = numberingLevels[numberingLevelKey] as ListLevel;
                            ValueHolder labelJustification = new ValueHolder();
                            if (numberingLevel != null)
                            {
                                labelJustification = numberingLevel.GetJustification();
                            }
                            bool isDeleted = false;
                            if (paragraphProperties.GetRunProperties() != null && paragraphProperties.GetRunProperties().GetAnnotation() != null && paragraphProperties.GetRunProperties().GetAnnotation().AnnotationType == "Word.Deletion")
                            {
                                isDeleted = true;
                            }
                            if (numberingLevel != null && !isDeleted && ((numbering.isEnabled && paragraphProperties.GetStyle() != null && numberingLevel.GetParagraphStyle().GetValue() == paragraphProperties.GetStyle().GetValue()) || (basedOnStyles.Contains(numberingLevel.GetParagraphStyle().GetValue()) || !numbering.isEnabled)))
                            {
                                // The occurrence count for this list and level is updated with the
                                // level's start value before GetOccurrenceIndex reads it for the
                                // label text.
                                reader.UpdateBookmarkCounts(numberingId, numberingLevelKey, numberingLevel.GetStartValue().GetValue());
                                hasListLabel = true;
                                // With a list or left tab stop, the label width comes from the tab
                                // position. With a left indent and a hanging indent, left and
                                // centred labels get tab minus left plus hanging: tab 1080, left
                                // 720 and hanging 360 give (1080 - 720 + 360), 720 twips. A result
                                // of 150 or less falls back to reader.defaultTwips. A first-line
                                // indent is subtracted instead, and with neither indent the width
                                // is tab minus left.
                                if (paragraphProperties.GetTabs() != null && paragraphProperties.GetTabs().GetTabs() != null && paragraphProperties.GetTabs().GetListOrLeftTab() != null)
                                {
                                    String labelWidth = null;
                                    if (paragraphIndentation != null && paragraphIndentation.GetLeft() != null)
                                    {
                                        int leftIndent = System.Convert.ToInt32(paragraphIndentation.GetLeft());
                                        int firstTabPosition = System.Convert.ToInt32(paragraphProperties.GetTabs().GetListOrLeftTab().GetPosition());
                                        if (paragraphIndentation.GetHanging() != null || paragraphIndentation.GetFirstLine() != null)
                                        {
                                            if (paragraphIndentation.GetHanging() != null)
                                            {
                                                if (labelJustification.GetValue() == "left")
                                                {
                                                    int leftOffset = firstTabPosition - leftIndent + System.Convert.ToInt32(paragraphIndentation.GetHanging());
                                                    if (leftOffset > 150)
                                                    {
                                                        labelWidth = "(" + firstTabPosition + " - " + leftIndent + " + " + paragraphIndentation.GetHanging() + ")";
                                                    }
                                                    else
                                                    {
                                                        labelWidth = reader.defaultTwips.ToString();
                                                    }
                                                }
                                                if (labelJustification.GetValue() == "center")
                                                {
                                                    int centerOffset = firstTabPosition - leftIndent + System.Convert.ToInt32(paragraphIndentation.GetHanging());
                                                    if (centerOffset > 150)
                                                    {
                                                        labelWidth = "(" + firstTabPosition + " - " + leftIndent + " + " + paragraphIndentation.GetHanging() + ")";
                                                    }
                                                    else
                                                    {
                                                        labelWidth = reader.defaultTwips.ToString();
                                                    }
                                                }
                                                // A right-justified label that uses the tab stop
                                                // gets no width.
                                                if (labelJustification.GetValue() == "right")
                                                {
                                                    labelWidth = null;
                                                }

                                            }
                                            else
                                            {
                                                labelWidth = "(" + firstTabPosition + " - " + leftIndent + " - " + paragraphIndentation.GetFirstLine() + ")";
                                            }

                                        }
                                        else
                                        {
                                            labelWidth = "(" + paragraphProperties.GetTabs().GetListOrLeftTab().GetPosition() + " - " + leftIndent + ")";
                                        }
                                    }
                                    else
                                    {
                                        // Without a left indent, the width is the document's
                                        // default tab step.
                                        labelWidth = reader.defaultTwips.ToString();
                                    }

                                    // A right-justified label gets no fixed width when both GetWidthBefore
                                    // and GetWidthAfter are set. A left, centred or unset label gets none
                                    // when GetWidthBefore is set.
                                    if (labelJustification.GetValue() == "right" && paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() != null && paragraphProperties.GetListProperties().GetTabProperties().GetWidthAfter() != null)
                                    {
                                        labelWidth = null;
                                    }

                                    if (labelJustification.GetValue() == "left" || labelJustification.GetValue() == "center" || labelJustification.GetValue() == null)
                                    {
                                        if (paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() != null)
                                        {
                                            labelWidth = null;
                                        }
                                    }

                                    // For right-to-left values the bidi-override is opened before
                                    // the label, so the label and the paragraph content both sit
                                    // inside it. bidiWritten keeps the later code from opening a
                                    // second one.
                                    if (paragraphProperties.GetBidi() != null)
                                    {
                                        if (paragraphProperties.GetBidi().GetValue() == "on" || paragraphProperties.GetBidi().GetValue() == "HE" || paragraphProperties.GetBidi().GetValue() == "AR-SA")
                                        {

                                            writer.WriteStartElement("fo:bidi-override");
                                            writer.WriteAttributeString("unicode-bidi", "embed");
                                            writer.WriteAttributeString("direction", "rtl");
                                            reader.emitLinks = true;
                                            bidiWritten = true;
                                        }

                                    }

                                    if (labelWidth != null)
                                    {
                                        writer.WriteStartElement("fo:inline-container");
                                    }
                                    else
                                    {
                                        writer.WriteStartElement("fo:inline-container");
                                    }
                                    if (shading != null && shading.GetFill() != null)
                                    {
                                        writer.WriteAttributeString("background-color", shading.GetColor());
                                    }
                                    // labelWidth is a twip expression. It is wrapped in
                                    // LengthAttribute and written as width with a pt*0.05 suffix;
                                    // a null labelWidth writes no width.
                                    Dalronia.Xml.LengthAttribute widthAttribute = new Dalronia.Xml.LengthAttribute((XmlLoader)null, labelWidth);

                                    if (labelWidth != null)
                                    {
                                        writer.WriteAttributeString("width", widthAttribute + "pt*0.05");
                                    }

                                    // Inside the label the block's indents are reset to 0pt, and
                                    // the label is aligned on the baseline.
                                    writer.WriteAttributeString("start-indent", "0pt");
                                    writer.WriteAttributeString("end-indent", "0pt");
                                    writer.WriteAttributeString("text-indent", "0pt");
                                    writer.WriteAttributeString("alignment-adjust", "baseline");
                                    writer.WriteStartElement("fo:block");


                                    if (labelJustification.GetValue() == "right" && paragraphProperties.GetListProperties().GetTabProperties() != null)
                                    {
                                        if (paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() != null && paragraphProperties.GetListProperties().GetTabProperties().GetWidthAfter() != null)
                                        {
                                            // A right-justified label is pulled back by the start
                                            // indent less GetWidthAfter. Without both tab values, it is
                                            // pulled back by defaultTwips instead.
                                            writer.WriteAttributeString("start-indent", "-(" + startIndent + " - " + paragraphProperties.GetListProperties().GetTabProperties().GetWidthAfter() + "*0.05pt)");
                                        }
                                        else
                                        {
                                            writer.WriteAttributeString("start-indent", "-" + reader.defaultTwips.ToString());
                                        }
                                    }

                                    // Left or unset labels get GetWidthBefore, scaled by 0.05pt,
                                    // as their right margin.
                                    if ((labelJustification.GetValue() == "left" || labelJustification.GetValue() == null) && (paragraphProperties.GetListProperties().GetTabProperties() != null && paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() != null))
                                    {
                                        writer.WriteAttributeString("margin-right", paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() + "*0.05pt");
                                    }
                                }
                                else
                                {
                                    // Without a usable tab stop, the label width is the hanging
                                    // indent capped at reader.defaultTwips: a hanging of 720 with
                                    // a defaultTwips of 360 gives 360. A null hanging converts to
                                    // 0 in the test and then leaves the width null, so no width is
                                    // written. This width is written unscaled.
                                    if (paragraphProperties.GetBidi() != null)
                                    {
                                        if (paragraphProperties.GetBidi().GetValue() == "on" || paragraphProperties.GetBidi().GetValue() == "HE" || paragraphProperties.GetBidi().GetValue() == "AR-SA")
                                        {

                                            writer.WriteStartElement("fo:bidi-override");
                                            writer.WriteAttributeString("unicode-bidi", "embed");
                                            writer.WriteAttributeString("direction", "rtl");
                                            reader.emitLinks = true;
                                            bidiWritten = true;
                                        }
                                    }



                                    writer.WriteStartElement("fo:inline-container");
                                    string labelWidthValue = null;
                                    if (paragraphIndentation != null && System.Convert.ToInt32(paragraphIndentation.GetHanging()) > reader.defaultTwips)
                                    {
                                        labelWidthValue = reader.defaultTwips.ToString();
                                    }
                                    else if (paragraphIndentation != null)
                                    {
                                        labelWidthValue = paragraphIndentation.GetHanging();
                                    }

                                    if (labelJustification.GetValue() == "right" && paragraphProperties.GetListProperties().GetTabProperties() != null)
                                    {
                                        if (paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() != null && paragraphProperties.GetListProperties().GetTabProperties().GetWidthAfter() != null)
                                        {
                                            writer.WriteAttributeString("start-indent", "-(" + startIndent + " - " + paragraphProperties.GetListProperties().GetTabProperties().GetWidthAfter() + "*0.05pt)");
                                        }
                                        else
                                        {
                                            writer.WriteAttributeString("start-indent", "-" + reader.defaultTwips.ToString());
                                        }
                                    }

                                    if (labelJustification.GetValue() == "left" || labelJustification.GetValue() == null)
                                    {
                                        if (paragraphProperties.GetListProperties().GetTabProperties() != null && paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() != null)
                                        {
                                            writer.WriteAttributeString("margin-right", paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() + "*0.05pt");
                                        }
                                    }


                                    if (labelWidthValue != null)
                                    {
                                        writer.WriteAttributeString("width", labelWidthValue);
                                    }
                                    // start-indent 0pt is written unless a right-justified label
                                    // has already written its own start-indent above.
                                    if (!(labelJustification.GetValue() == "right" && paragraphProperties.GetListProperties().GetTabProperties() != null))
                                    {
                                        writer.WriteAttributeString("start-indent", "0pt");
                                    }
                                    writer.WriteAttributeString("end-indent", "0pt");
                                    writer.WriteAttributeString("text-indent", "0pt");
                                    // A picture bullet present in the numbering context is centred
                                    // on the line. Text labels align on the baseline.
                                    if (numberingLevel.GetPictureBulletId().GetValue() != null && numberingContext.GetPictureBullets() != null && numberingContext.GetPictureBullets()[numberingLevel.GetPictureBulletId().GetValue()] != null)
                                    {
                                        writer.WriteAttributeString("alignment-adjust", "central");
                                        writer.WriteAttributeString("alignment-baseline", "central");
                                    }
                                    else
                                    {
                                        writer.WriteAttributeString("alignment-adjust", "baseline");
                                    }
                                    writer.WriteStartElement("fo:block");

                                    // The same right-label pull-back and left-label margin are
                                    // repeated on the inner fo:block.
                                    if (labelJustification.GetValue() == "right" && paragraphProperties.GetListProperties().GetTabProperties() != null)
                                    {
                                        if (paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() != null && paragraphProperties.GetListProperties().GetTabProperties().GetWidthAfter() != null)
                                        {
                                            writer.WriteAttributeString("start-indent", "-(" + startIndent + " - " + paragraphProperties.GetListProperties().GetTabProperties().GetWidthAfter() + "*0.05pt)");
                                        }
                                        else
                                        {
                                            writer.WriteAttributeString("start-indent", "-" + reader.defaultTwips.ToString());
                                        }
                                    }

                                    if (labelJustification.GetValue() == "left" || labelJustification.GetValue() == null)
                                    {
                                        if (paragraphProperties.GetListProperties().GetTabProperties() != null && paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() != null)
                                        {
                                            writer.WriteAttributeString("margin-right", paragraphProperties.GetListProperties().GetTabProperties().GetWidthBefore() + "*0.05pt");
                                        }
                                    }


                                }
                                // Keeps the label on a single line.
                                writer.WriteAttributeString("wrap-option", "no-wrap");
                                if (numberingLevel.GetPictureBulletId().GetValue() == null || numberingContext.GetPictureBullets() == null || numberingContext.GetPictureBullets()[numberingLevel.GetPictureBulletId().GetValue()] == null)
                                {
                                    // Text labels get the paragraph's run formatting with the
                                    // level's numbering formatting applied and the style's run
                                    // formatting merged in. From the result come colour, family,
                                    // size, bold (any value other than off) and decorations.
                                    RunProperties labelRunProperties = paragraphProperties.GetRunProperties();
                                    labelRunProperties.ApplyNumbering(reader.GetListContext(), paragraphProperties.GetStyle(), paragraphProperties.GetListProperties());
                                    if (paragraphProperties.GetStyle() != null
                                        && paragraphProperties.GetStyle().GetValue() != null
                                    )
                                    {
                                        Style2 labelStyle = (Style2)reader.GetStyleSheet().GetStyles()[paragraphProperties.GetStyle().GetValue()];
                                        if (labelStyle != null)
                                        {
                                            RunProperties labelStyleRun = labelStyle.GetResolvedRunFormatting(reader.GetStyleSheet());
                                            if (labelStyleRun != null)
                                            {
                                                labelRunProperties.MergeFrom(labelStyleRun);
                                            }
                                            ParagraphProperties labelStyleParagraph = labelStyle.GetResolvedParagraphProperties(reader.GetStyleSheet());
                                            if (labelStyleParagraph != null)
                                            {
                                                labelRunProperties.MergeFrom(labelStyleParagraph.GetRunProperties());
                                            }
                                        }
                                    }
                                    if (labelRunProperties.GetColor() != null && labelRunProperties.GetColor().GetValue() != null)
                                    {
                                        writer.WriteAttributeString("color", labelRunProperties.GetColor().GetValue());
                                    }
                                    if (labelRunProperties.GetFontFamily() != null && labelRunProperties.GetFontFamily().GetValue() != null)
                                    {
                                        writer.WriteAttributeString("font-family", labelRunProperties.GetFontFamily().GetValue());
                                    }
                                    if (labelRunProperties.GetFontSize() != null && labelRunProperties.GetFontSize().GetValue() != null)
                                    {
                                        writer.WriteAttributeString("font-size", labelRunProperties.GetFontSize().GetValue());
                                    }
                                    if (labelRunProperties.GetBold() != null && labelRunProperties.GetBold().GetValue() != null && labelRunProperties.GetBold().GetValue() != "off")
                                    {
                                        writer.WriteAttributeString("font-weight", "bold");
                                    }
                                    // Decorations are joined with spaces: a single underline plus
                                    // strike gives 'underline line-through'. Concatenating a null
                                    // string in C# adds nothing, so the first part gets no leading
                                    // text.
                                    String textDecoration = null;
                                    String scoreSpaces = null;
                                    if (labelRunProperties.GetUnderline() != null && labelRunProperties.GetUnderline().GetValue() != null)
                                    {
                                        if (labelRunProperties.GetUnderline().GetValue() == "single")
                                        {
                                            textDecoration = textDecoration + "underline";
                                        }
                                        if (labelRunProperties.GetUnderline().GetValue() == "words")
                                        {
                                            textDecoration = textDecoration + "underline";
                                            scoreSpaces = "false";
                                        }
                                        if (labelRunProperties.GetUnderline().GetValue() == "double")
                                        {
                                            textDecoration = textDecoration + "underline-double";
                                        }
                                    }

                                    if (labelRunProperties.GetStrike() != null && labelRunProperties.GetStrike().GetValue() == "on")
                                    {
                                        textDecoration = textDecoration + (textDecoration != null ? " " : "") + "line-through";
                                    }
                                    if (labelRunProperties.GetDoubleStrike() != null && labelRunProperties.GetDoubleStrike().GetValue() == "on")
                                    {
                                        textDecoration = textDecoration + (textDecoration != null ? " " : "") + "line-through-double";
                                    }

                                    if (textDecoration != null)
                                    {
                                        writer.WriteAttributeString("text-decoration", textDecoration);
                                    }
                                    if (scoreSpaces != null)
                                    {
                                        writer.WriteAttributeString("score-spaces", scoreSpaces);
                                    }
                                }

                                // Picture bullets are written raw from the bullet's writer at
                                // font-size 1pt.
                                if (numberingLevel.GetPictureBulletId().GetValue() != null && numberingContext.GetPictureBullets() != null && numberingContext.GetPictureBullets()[numberingLevel.GetPictureBulletId().GetValue()] != null)
                                {
                                    writer.WriteAttributeString("font-size", "1pt");
                                    ListPictureBullet pictureBullet = numberingContext.GetPictureBullets()[numberingLevel.GetPictureBulletId().GetValue()] as ListPictureBullet;
                                    writer.WriteRaw(pictureBullet.GetWriter().ToString());
                                }
                                else
                                {
                                    // The level text holds %n placeholders. A tab-properties value
                                    // other than ? is written instead of the number. Otherwise the
                                    // text around this level's own placeholder is kept, and
                                    // leftover % signs are removed from the prefix. For example,
                                    // '%1.%2' at level 2 with occurrence 4 and format 0 gives the
                                    // prefix '1.' and the label '1.4'.
                                    String levelText = numberingLevel.GetLevelText().GetValue();
                                    String placeholder = "%" + numberingLevel.levelNumber;
                                    if (levelText != null && levelText.IndexOf("%") != -1)
                                    {
                                        if (numbering.GetTabProperties().GetValue() != null && numbering.GetTabProperties().GetValue() != "?")
                                        {
                                            writer.WriteString(numbering.GetTabProperties().GetValue());
                                        }
                                        else
                                        {
                                            int placeholderIndex = levelText.IndexOf(placeholder);
                                            String prefix = null;
                                            String suffix = null;
                                            if (placeholderIndex >= 0)
                                            {
                                                prefix = levelText.Substring(0, placeholderIndex);
                                                prefix = prefix.Replace("%", "");
                                                suffix = levelText.Substring(placeholderIndex + placeholder.Length, levelText.Length - placeholderIndex - placeholder.Length);
                                            }
                                            else
                                            {
                                                prefix = "";
                                                suffix = "";
                                            }
                                            // A level text that contains % but not this level's
                                            // placeholder writes only '.'. A level text without
                                            // any % is written as it stands.
                                            if (levelText.IndexOf(placeholder) != -1)
                                            {
                                                string numberFormatCode = numberingLevel.GetNumberFormat().GetValue();
                                                // Some formats are matched both by number and by
                                                // name. Format 22 pads values below ten, so 7 gives
                                                // 07. Formats 8 and 23 write hexadecimal, so 26
                                                // gives 1A. Codes not listed write the decimal
                                                // number.
                                                switch (numberFormatCode)
                                                {
                                                    case "0":
                                                        writer.WriteString(prefix + reader.GetOccurrenceIndex(numberingId, numberingLevelKey) + suffix);
                                                        break;
                                                    case "1":
                                                    case "upperRoman":
                                                        writer.WriteString(prefix + NumberFormatter.GetString(reader.GetOccurrenceIndex(numberingId, numberingLevelKey), "I") + suffix);
                                                        break;

                                                    case "2":
                                                    case "lowerRoman":
                                                        writer.WriteString(prefix + NumberFormatter.GetString(reader.GetOccurrenceIndex(numberingId, numberingLevelKey), "i") + suffix);
                                                        break;

                                                    case "3":
                                                    case "upperLetter":
                                                        writer.WriteString(prefix + NumberFormatter.GetString(reader.GetOccurrenceIndex(numberingId, numberingLevelKey), "A") + suffix);
                                                        break;

                                                    case "4":
                                                    case "lowerLetter":
                                                        writer.WriteString(prefix + NumberFormatter.GetString(reader.GetOccurrenceIndex(numberingId, numberingLevelKey), "a") + suffix);
                                                        break;

                                                    case "8":
                                                        writer.WriteString(prefix + reader.GetOccurrenceIndex(numberingId, numberingLevelKey).ToString("X") + suffix);
                                                        break;

                                                    case "9":
                                                        // The number is written raw, not escaped, unlike the
                                                        // other formats.
                                                        writer.WriteString(prefix);
                                                        writer.WriteRaw(NumberFormatter.GetString(reader.GetOccurrenceIndex(numberingId, numberingLevelKey), "c"));
                                                        writer.WriteString(suffix);
                                                        break;

                                                    case "22":
                                                        if (reader.GetOccurrenceIndex(numberingId, numberingLevelKey) >= 10)
                                                        {
                                                            writer.WriteString(prefix + reader.GetOccurrenceIndex(numberingId, numberingLevelKey) + suffix);
                                                        }
                                                        else
                                                        {
                                                            writer.WriteString(prefix + "0" + reader.GetOccurrenceIndex(numberingId, numberingLevelKey) + suffix);
                                                        }
                                                        break;

                                                    case "23":
                                                        writer.WriteString(prefix + reader.GetOccurrenceIndex(numberingId, numberingLevelKey).ToString("X") + suffix);
                                                        break;

                                                    default:
                                                        writer.WriteString(prefix + reader.GetOccurrenceIndex(numberingId, numberingLevelKey) + suffix);
                                                        break;
                                                }

                                            }
                                            else
                                            {
                                                writer.WriteString(".");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        writer.WriteString(levelText);
                                    }
                                }

                                // These close the label's fo:block and fo:inline-container. A
                                // bidi-override opened for the label stays open around the
                                // content.
                                writer.WriteEndElement();
                                writer.WriteEndElement();
                            }
                        }
                    }
                    else
                    {
                        // A list reference whose instance value is null logs a warning, and no
                        // label is written.
                        reader.Resources.Warnings.Add(new Warning(
                            "Incorrect tag. Null returned in w:val attribute.Used default instead",
                            "Dalronia.WordML", ElementLocation.Create(reader, "null ")));
                    }
                }


            }

            // For right-to-left values a bidi-override is opened here unless the label has already
            // opened one. bidiOpened is set in both cases, so the closing code ends whichever is
            // open.
            Boolean bidiOpened = false;
            if (paragraphProperties.GetBidi() != null)
            {
                if (paragraphProperties.GetBidi().GetValue() == "on" || paragraphProperties.GetBidi().GetValue() == "HE" || paragraphProperties.GetBidi().GetValue() == "AR-SA")
                {
                    if (!bidiWritten)
                    {
                        writer.WriteStartElement("fo:bidi-override");
                        writer.WriteAttributeString("unicode-bidi", "embed");
                        writer.WriteAttributeString("direction", "rtl");
                        bidiOpened = true;
                        reader.emitLinks = true;
                    }
                    bidiOpened = true;
                }
            }

            // Open bookmarks are written at the start of the content for section paragraphs and
            // for paragraphs in exact-height rows. For other paragraphs that have no content and
            // no label, they go inside the filler space further down.
            if (paragraphProperties.GetSectionProperties() != null)
            {
                reader.WriteOpenBookmarks(writer, lineHeight);
            }
            else
            {
                if (rowProperties != null && rowProperties.GetTrHeight() != null)
                {
                    if (rowProperties.GetTrHeight().GetHRule() == "exact")
                    {
                        reader.WriteOpenBookmarks(writer, lineHeight);
                    }
                }
            }
            // Non-empty content is preceded by a dalronia:tabs-positions element that gives the
            // default tab step, start and end, and each tab stop. For reader.paragraphCount 0 the
            // offsets are absolute, built from entity references to page margins, gutter and
            // width. Otherwise they are relative to the block and start at 0pt. Tab positions are
            // twips times 0.05: a stop at 1440 gives 1440*0.05pt, which is 72pt.
            if (contentBuffer.ToString() != null && contentBuffer.ToString().Length > 0)
            {
                if (paragraphProperties.GetTabs() != null)
                {
                    // Cleared stops are dropped first, and the loops below also skip any stop
                    // still marked clear.
                    paragraphProperties.GetTabs().RemoveCleared();
                }

                if (reader.paragraphCount == 0)
                {
                    writer.WriteStartElement("dalronia:tabs-positions");
                    writer.WriteAttributeString("dalronia:default-tab.step", reader.defaultTwips + "*0.05pt");
                    writer.WriteStartAttribute("dalronia:default-tab.start", null);
                    // The index in each entity name is the counter value at this moment. The
                    // section code at the end advances reader.tableTotal and reader.listTotal
                    // after each page layout, so paragraphs that follow a section paragraph use
                    // the next index.
                    writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("dalronia:default-tab.end", null);
                    writer.WriteString(reader.defaultTwips.ToString() + "*0.05pt+");
                    writer.WriteEntityRef("width-page_" + reader.listTotal);
                    writer.WriteString("-");
                    writer.WriteEntityRef("margin-right-page_" + reader.tableTotal);
                    writer.WriteEndAttribute();

                    writer.WriteStartElement("dalronia:tab-position");
                    writer.WriteAttributeString("dalronia:tab-side", "left");

                    writer.WriteStartAttribute("dalronia:tab-offset", null);
                    writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                    writer.WriteString("+");
                    writer.WriteEntityRef("gutter_" + reader.tableTotal);
                    writer.WriteEndAttribute();

                    writer.WriteEndElement();

                    if (paragraphProperties.GetIndentation() != null && paragraphProperties.GetIndentation().GetLeft() != null)
                    {
                        writer.WriteStartElement("dalronia:tab-position");
                        writer.WriteAttributeString("dalronia:tab-side", "left");

                        writer.WriteStartAttribute("dalronia:tab-offset", null);
                        writer.WriteString(paragraphProperties.GetIndentation().GetLeft() + "*0.05pt +");
                        writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                        writer.WriteString("+");
                        writer.WriteEntityRef("gutter_" + reader.tableTotal);
                        writer.WriteEndAttribute();
                        writer.WriteEndElement();
                    }

                    // A start indent adds a left tab stop at the indent unless a hanging indent in
                    // twips was set.
                    if (startIndent != null && startIndent != "" && hangingIndent == null)
                    {
                        writer.WriteStartElement("dalronia:tab-position");
                        writer.WriteAttributeString("dalronia:tab-side", "left");

                        writer.WriteStartAttribute("dalronia:tab-offset", null);
                        writer.WriteString(startIndent + "+");
                        writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                        writer.WriteString("+");
                        writer.WriteEntityRef("gutter_" + reader.tableTotal);
                        writer.WriteEndAttribute();
                        writer.WriteEndElement();
                    }

                    if (paragraphProperties != null && paragraphProperties.GetTabs() != null)
                    {
                        ArrayList tabs = paragraphProperties.GetTabs().GetTabs();

                        for (int tabIndex = 0; tabIndex < tabs.Count; tabIndex++)
                        {
                            TabStop tab = (TabStop)tabs[tabIndex];
                            if (tab.GetValue() != "clear")
                            {
                                writer.WriteStartElement("dalronia:tab-position");
                                writer.WriteAttributeString("dalronia:tab-side", tab.GetValue());

                                writer.WriteStartAttribute("dalronia:tab-offset", null);
                                writer.WriteString(tab.GetPosition() + "*0.05pt");
                                writer.WriteString("+");
                                writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                                writer.WriteString("+");
                                writer.WriteEntityRef("gutter_" + reader.tableTotal);
                                writer.WriteEndAttribute();
                                writer.WriteEndElement();
                            }


                        }
                    }
                    writer.WriteEndElement();
                }
                else
                {

                    writer.WriteStartElement("dalronia:tabs-positions");
                    writer.WriteAttributeString("dalronia:default-tab.step", reader.defaultTwips + "*0.05pt");
                    writer.WriteAttributeString("dalronia:default-tab.start", "0pt");
                    writer.WriteStartAttribute("dalronia:default-tab.end", null);
                    writer.WriteString(reader.defaultTwips.ToString() + "*0.05pt+");
                    writer.WriteEntityRef("width-page_" + reader.listTotal);
                    writer.WriteString("-");
                    writer.WriteEntityRef("margin-right-page_" + reader.tableTotal);
                    writer.WriteString("-");
                    writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                    writer.WriteEndAttribute();

                    writer.WriteStartElement("dalronia:tab-position");
                    writer.WriteAttributeString("dalronia:tab-side", "left");
                    writer.WriteAttributeString("dalronia:tab-offset", "0pt");
                    writer.WriteEndElement();

                    if (startIndent != null && startIndent != "" && hangingIndent == null)
                    {
                        writer.WriteStartElement("dalronia:tab-position");
                        writer.WriteAttributeString("dalronia:tab-side", "left");
                        writer.WriteAttributeString("dalronia:tab-offset", startIndent);
                        writer.WriteEndElement();
                    }

                    if (paragraphProperties != null && paragraphProperties.GetTabs() != null)
                    {
                        ArrayList tabs = paragraphProperties.GetTabs().GetTabs();

                        for (int tabIndex = 0; tabIndex < tabs.Count; tabIndex++)
                        {
                            TabStop tab = (TabStop)tabs[tabIndex];
                            if (tab.GetValue() != "clear")
                            {
                                writer.WriteStartElement("dalronia:tab-position");
                                writer.WriteAttributeString("dalronia:tab-side", tab.GetValue());

                                writer.WriteAttributeString("dalronia:tab-offset", tab.GetPosition() + "*0.05pt");
                                writer.WriteEndElement();
                            }


                        }
                    }
                    writer.WriteEndElement();
                }


                // The buffer already holds markup, so it is copied in unescaped.
                writer.WriteRaw(contentBuffer.ToString());
            }
            else if (paragraphProperties.GetSectionProperties() == null && !hasListLabel)
            {
                bool isExactRow = false;
                if (rowProperties != null && rowProperties.GetTrHeight() != null)
                {
                    if (rowProperties.GetTrHeight().GetHRule() == "exact")
                    {
                        isExactRow = true;
                    }
                }
                if (!isExactRow)
                {
                    writer.WriteStartElement("fo:inline");
                    writer.WriteAttributeString("white-space", "pre");
                    reader.WriteOpenBookmarks(writer, lineHeight);
                    writer.WriteRaw(" ");
                    writer.WriteEndElement();
                }
            }


            // These end calls balance the starts above: one for the block-container when
            // isRootWritten holds, one for the bidi-override when bidiOpened holds, and one for
            // the fo:block. Each call closes the innermost open element.
            if (contentWriter.isRootWritten)
            {
                writer.WriteEndElement();
            }
            if (bidiOpened)
            {
                writer.WriteEndElement();
                reader.emitLinks = false;
            }



            writer.WriteEndElement();

            // When a child reader set reader.isInHeader during this paragraph, a block with a
            // single preserved space follows, sized from the merged run formatting.
            if (reader.isInHeader)
            {
                writer.WriteStartElement("fo:block");
                RunProperties blockRunProperties = new RunProperties();
                blockRunProperties.MergeFrom(paragraphProperties.GetRunProperties());
                blockRunProperties.MergeFrom(reader.GetParagraphStyle().GetRunFormatting());
                blockRunProperties.MergeFrom(reader.runProperties);

                if (paragraphProperties.GetStyle() != null && paragraphProperties.GetStyle().GetValue() != null && reader.GetStyleSheet().GetStyles().Contains(paragraphProperties.GetStyle().GetValue()))
                {
                    blockRunProperties.MergeFrom(((Style2)reader.GetStyleSheet().GetStyles()[paragraphProperties.GetStyle().GetValue()]).GetResolvedRunFormatting(reader.GetStyleSheet()));

                }
                if (blockRunProperties != null && blockRunProperties.GetFontSize() != null)
                {
                    writer.WriteAttributeString("font-size", blockRunProperties.GetFontSize().GetValue());
                }

                writer.WriteAttributeString("white-space", "pre");
                writer.WriteRaw(" ");
                writer.WriteEndElement();
            }


            // Runs only when writer.useIndentation holds and the paragraph carries section
            // properties. A page layout is written, and a new fo:page-sequence, fo:flow and
            // spanning fo:block are opened; this method never closes them.
            // reader.GetSuppressNumbering forces the next-page type once and is then cleared.
            if (paragraphProperties != null && writer.useIndentation)
            {

                SectionProperties sectionProperties = paragraphProperties.GetSectionProperties();
                if (sectionProperties != null)
                {
                    if (reader.GetSuppressNumbering())
                    {
                        sectionProperties.GetSectionType().SetValue("next-page");
                        reader.SetSuppressNumbering(false);
                    }

                    // && binds tighter than ||, so the first branch runs for any type other than
                    // continuous, and for a continuous section whose page width or height differs
                    // from the reader's current ones. A continuous section with the same page size
                    // takes the second branch.
                    if (sectionProperties.GetSectionType().GetValue() != "continuous" || sectionProperties.GetSectionType().GetValue() == "continuous" && (reader.GetWidth() != sectionProperties.GetPageSize().GetWidth() || reader.GetHeight() != sectionProperties.GetPageSize().GetHeight()))
                    {

                        // After the layout is written, the results of the reader's getters are
                        // stored in its index tables under the current values of imageTotal,
                        // tableTotal and listTotal, and each counter then goes up by one.
                        // imageTotal is advanced before the page sequence opens, so the
                        // column-count and column-gap entities below use the new value.
                        PageLayoutWriter2.WritePageLayout(layoutWriter, writer, sectionProperties, reader);
                        reader.fontIndex[reader.imageTotal.ToString()] = reader.GetColumnSpan();
                        reader.numberingIndex[reader.imageTotal.ToString()] = reader.GetIndentTwips();
                        reader.imageTotal++;
                        reader.noteIndex[reader.tableTotal.ToString()] = reader.GetBorderColor();
                        reader.commentIndex[reader.tableTotal.ToString()] = reader.GetBorderStyle();
                        reader.hyperlinkIndex[reader.tableTotal.ToString()] = reader.GetFontName();
                        reader.fieldIndex[reader.tableTotal.ToString()] = reader.GetBackgroundColor();
                        reader.shapeIndex[reader.tableTotal.ToString()] = reader.GetLineSpacing();
                        reader.tableTotal++;
                        reader.frameIndex[reader.listTotal.ToString()] = reader.GetWidth();
                        reader.anchorIndex[reader.listTotal.ToString()] = reader.GetHeight();
                        reader.listTotal++;



                        // With a page number type, the raw text '<count> pageNum' is written using
                        // the section count before AddSection adds this one: two registered
                        // sections give '2 pageNum'.
                        if (sectionProperties.GetPageNumberType() != null)
                        {
                            writer.WriteRaw(reader.GetSectionList().Count + " pageNum");
                            reader.AddSection(sectionProperties.GetPageNumberType());
                        }

                        writer.WriteStartElement("fo:page-sequence");
                        writer.WriteAttributeString("master-reference", reader.GetImageCounter().ToString());
                        writer.WriteStartElement("fo:flow");
                        writer.WriteAttributeString("flow-name", "xsl-region-body");
                        writer.WriteStartElement("fo:block");
                        writer.WriteAttributeString("line-height", WordBootstrap.SectionLineHeight);
                        writer.WriteAttributeString("span", "custom");
                        writer.WriteStartAttribute("column-count", null);
                        writer.WriteEntityRef("column-count_" + reader.imageTotal);
                        writer.WriteEndAttribute();
                        writer.WriteStartAttribute("column-gap", null);
                        writer.WriteEntityRef("column-gap_" + reader.imageTotal);
                        writer.WriteEndAttribute();
                    }
                    else
                    {

                        // Same steps as the branch above, plus the raw marker text after the
                        // page-sequence start and one increment of the reader's section counter.
                        PageLayoutWriter2.WritePageLayout(layoutWriter, writer, sectionProperties, reader);
                        reader.fontIndex[reader.imageTotal.ToString()] = reader.GetColumnSpan();
                        reader.numberingIndex[reader.imageTotal.ToString()] = reader.GetIndentTwips();
                        reader.imageTotal++;
                        reader.noteIndex[reader.tableTotal.ToString()] = reader.GetBorderColor();
                        reader.commentIndex[reader.tableTotal.ToString()] = reader.GetBorderStyle();
                        reader.hyperlinkIndex[reader.tableTotal.ToString()] = reader.GetFontName();
                        reader.fieldIndex[reader.tableTotal.ToString()] = reader.GetBackgroundColor();
                        reader.shapeIndex[reader.tableTotal.ToString()] = reader.GetLineSpacing();
                        reader.tableTotal++;
                        reader.frameIndex[reader.listTotal.ToString()] = reader.GetWidth();
                        reader.anchorIndex[reader.listTotal.ToString()] = reader.GetHeight();
                        reader.listTotal++;



                        if (sectionProperties.GetPageNumberType() != null)
                        {
                            writer.WriteRaw(reader.GetSectionList().Count + " pageNum");
                            reader.AddSection(sectionProperties.GetPageNumberType());
                        }

                        writer.WriteStartElement("fo:page-sequence");
                        writer.WriteAttributeString("master-reference", reader.GetImageCounter().ToString());
                        writer.WriteRaw("add_previous_with_preprevious_section");
                        reader.IncrementSectionCounter();
                        writer.WriteStartElement("fo:flow");
                        writer.WriteAttributeString("flow-name", "xsl-region-body");
                        writer.WriteStartElement("fo:block");
                        writer.WriteAttributeString("line-height", WordBootstrap.SectionLineHeight);
                        writer.WriteAttributeString("span", "custom");
                        writer.WriteStartAttribute("column-count", null);
                        writer.WriteEntityRef("column-count_" + reader.imageTotal);
                        writer.WriteEndAttribute();
                        writer.WriteStartAttribute("column-gap", null);
                        writer.WriteEntityRef("column-gap_" + reader.imageTotal);
                        writer.WriteEndAttribute();

                    }
                }
            }



            
        }

        /// <summary>
        /// Returns false only when all of these hold: the list and level are given, the definition
        /// is found, the selected level is absent and the definition has a style link. That is the
        /// case where ResolveListStyleLinks still has a link to follow. An incomplete reference, an
        /// unknown list id or a found level all count as resolved.
        /// </summary>
        private bool IsListResolved(WordMlReader reader, ParagraphProperties properties)
		{
			ListProperties listProperties = properties.GetListProperties();
			if (listProperties != null && listProperties.GetListInstance() != null && listProperties.GetLevelIndex() != null)
			{
				String listId = listProperties.GetListInstance().GetValue();
				NumberingLoader listContext = reader.GetListContext();
				Hashtable definitions = listContext.GetResolvedListDefinitions();
				if (listId != null)
				{
					ListDefinition definition = definitions[listId] as ListDefinition;
					if (definition != null)
					{
						String levelKey = null;
						// Same level-key rule as in WriteParagraph: a single-level template with
						// isEnabled false uses level 0.
						if (definition.GetTemplateCode() != null && definition.GetTemplateCode().GetValue() == "SingleLevel" && listProperties.isEnabled == false)
						{
							levelKey = "0";
						}
						else
						{
							levelKey = listProperties.GetLevelIndex().GetValue();
						}
						Hashtable levels = definition.GetLevels();
						ListLevel level = levels[levelKey] as ListLevel;
						if (level == null && definition.GetStyleLink() != null)
						{
							return false;
						}
					}
				}
				return true;
			}
			return true;
		}

        /// <summary>
        /// Follows style links until IsListResolved holds or a link cannot be followed. Each pass merges the linked style's list
        /// properties into both objects: properties drives the loop test, and targetProperties
        /// receives the result for the paragraph. A chain of linked definitions takes one pass per
        /// link.
        /// </summary>
        private void ResolveListStyleLinks(WordMlReader reader, ParagraphProperties properties, ParagraphProperties targetProperties)
        {
            while (!this.IsListResolved(reader, properties))
            {
                ListProperties listProperties = properties.GetListProperties();
                if (listProperties != null && listProperties.GetListInstance() != null && listProperties.GetLevelIndex() != null)
                {
                    string listId = listProperties.GetListInstance().GetValue();
                    NumberingLoader listContext = reader.GetListContext();
                    Hashtable definitions = listContext.GetResolvedListDefinitions();
                    ListDefinition definition = definitions[listId] as ListDefinition;
                    if (definition != null)
                    {
                        string levelKey = null;
                        if (definition.GetTemplateCode() != null && definition.GetTemplateCode().GetValue() == "SingleLevel" && listProperties.isEnabled == false)
                        {
                            levelKey = "0";
                        }
                        else
                        {
                            levelKey = listProperties.GetLevelIndex().GetValue();
                        }
                        Hashtable levels = definition.GetLevels();
                        ListLevel level = levels[levelKey] as ListLevel;
                        // A linked style that is absent, or that has no list properties, ends the
                        // loop with the link unresolved.
                        if (level == null && definition.GetStyleLink() != null)
                        {
                            string styleName = definition.GetStyleLink().GetValue();
                            Style2 linkedStyle = (Style2)reader.GetStyleSheet().GetStyles()[styleName];
                            if (linkedStyle != null && linkedStyle.GetParagraphProperties().GetListProperties() != null)
                            {
                                targetProperties.MergeListProperties(linkedStyle.GetParagraphProperties().GetListProperties());
                                properties.MergeListProperties(linkedStyle.GetParagraphProperties().GetListProperties());
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The constructors run WriteParagraph, so this returns the properties as resolved and
        /// merged for the paragraph just read.
        /// </summary>
        public ParagraphProperties GetParagraphProperties()
        {
            return paragraphProperties;
        }
        
        /// <summary>
        /// Restores the defaults: first paragraph, outside a cell, no inherited formatting and no
        /// row. Every constructor calls it first. previousSpacing and indentation are not touched
        /// here and keep their null defaults unless the cell constructor or WriteParagraph sets
        /// them.
        /// </summary>
        protected void InitializeFields()
		{
			paragraphProperties = new ParagraphProperties();
			isFirstParagraph = true;
			inheritedProperties = new ParagraphProperties();
			inheritedRunProperties = null;
			rowProperties = null;
			isInCell = false;
		}
	}
}
