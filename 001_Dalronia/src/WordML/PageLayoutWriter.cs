/*
 * Converts the body of a word-processing XML document into XSL-FO page masters and a page
 * sequence, and does all of it while the object is being constructed. WritePageLayout reads the
 * body one node at a time. It hands chunks, border groups, paragraphs, tables and annotations to
 * other readers, which write into two buffered writers: one for page masters and one for flow
 * markup. It then writes either one simple master or, through WritePageMasters, first, odd and
 * even masters with header and footer regions, using the section taken from the body. After that
 * it rewrites the buffered flow text with string searches to renumber, move and merge page
 * sequences and to drop empty blocks. Counters and keyed tables on the shared reader carry
 * per-section values forward, so one call's output depends on what earlier calls stored.
 */
namespace Dalronia.WordML
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Holds the section being laid out between the body scan and the writing of its masters. All
    /// output is produced inside the constructor, and GetSection exposes the section that was used.
    /// </summary>
    class PageLayoutWriter
    {
        /// <summary>
        /// Supplies page size, margins, borders, columns and the header and footer lists to the
        /// masters. Each w:sectPr in the body replaces it, and the body's default section replaces
        /// it when none appears. WritePageMasters reads this field instead of taking a parameter,
        /// so the field must be assigned before that method runs.
        /// </summary>
        private SectionProperties section;

        /// <summary>
        /// Resets the section to empty properties and then converts the body in one pass. A caller
        /// sees the results only through the writer, the reader's state and GetSection.
        /// </summary>
        public PageLayoutWriter(WordMlReader reader, FoWriter writer, WordSettingsReader settings)
        {
            ResetSection();
            WritePageLayout(reader, writer, settings);
        }

        /// <summary>
        /// Writes page-level attributes on the writer's open element, opens fo:layout-master-set
        /// and then consumes body nodes up to a closing w:body tag. Page masters and flow markup go
        /// to separate buffers. The masters can then be placed inside the master set, and the flow
        /// can be edited as plain text before it is written after the set closes.
        /// </summary>
        protected void WritePageLayout(WordMlReader reader, FoWriter writer, WordSettingsReader settings)
        {
            // These attributes go on whatever element the writer has open, because the master set
            // is only started below. Hyphenation is added only when GetUseCssUnits returns true.
            if (reader.GetUseCssUnits())
            {
                writer.WriteAttributeString("hyphenate", "true");
            }

            // A null default font family falls back to Times New Roman, while size and style are
            // fixed at 10pt and normal whatever the document says.
            if (reader.DefaultFontFamily != null)
            {
                writer.WriteAttributeString("font-family", reader.DefaultFontFamily);
            }
            else
            {
                writer.WriteAttributeString("font-family", "Times New Roman");
            }

            // Written before the master set is started, so it lands on the same open element as
            // the font settings.
            writer.WriteAttributeString("font-size", "10pt");
            writer.WriteAttributeString("font-style", "normal");
            // The master set stays open on the outer writer until the buffered masters have been
            // written raw into it. It is closed after the document properties have been buffered.
            writer.WriteStartElement("fo:layout-master-set");

            // mastersText gathers the page masters and flowText the page sequence. Keeping the
            // sequence as text is what makes the string postprocessing at the end possible.
            StringWriter mastersText = new StringWriter();
            FoWriter layoutWriter = new FoWriter(mastersText);

            // Everything written through flowWriter, including what the nested readers write, ends
            // up in this buffer and reaches the output only at the very end.
            StringWriter flowText = new StringWriter();
            FoWriter flowWriter = new FoWriter(flowText);

            // The flow opens one page sequence, and force-page-count is always no-force.
            flowWriter.WriteStartElement("fo:page-sequence");
            flowWriter.WriteAttributeString("force-page-count", "no-force");

            string str;

            // The master reference is the image counter before any increment. The master written
            // later under the same counter has exactly this name, whether it is the simple master
            // or the page-sequence-master. For example, counter 4 gives master-reference="4" here
            // and master-name="4" there.
            str = (reader.GetImageCounter()).ToString();
            flowWriter.WriteAttributeString("master-reference", str);

            // The author, when present, becomes the sequence's fo:title, written ahead of the
            // flow.
            if (reader.Author != null)
            {
                flowWriter.WriteStartElement("fo:title");
                flowWriter.WriteString(reader.Author);
                flowWriter.WriteEndElement();
            }

            // The flow targets xsl-region-body, the region name that every body region below
            // declares.
            flowWriter.WriteStartElement("fo:flow");
            flowWriter.WriteAttributeString("flow-name", "xsl-region-body");

            // Tab settings go out as an extension element. The step is the reader's default tab
            // value scaled by 0.05pt, so 720 becomes "720*0.05pt", which is 36pt.
            flowWriter.WriteStartElement("dalronia:tabs-positions");
            flowWriter.WriteAttributeString("dalronia:default-tab.step", (reader.defaultTwips).ToString() + "*0.05pt");
            flowWriter.WriteStartAttribute("dalronia:default-tab.start", null);
            // The start is an entity reference suffixed with the current tableTotal. This
            // section's margins are stored on the reader under that same counter value further
            // down, and only then does the counter advance.
            flowWriter.WriteEntityRef("margin-left-page_" + reader.tableTotal);
            flowWriter.WriteEndAttribute();
            // The end is step plus page width minus right margin, written as text around two
            // entity references. For example, defaultTwips 720, listTotal 2 and tableTotal 1 give
            // "720*0.05pt+", then width-page_2, "-" and margin-right-page_1.
            flowWriter.WriteStartAttribute("dalronia:default-tab.end", null);
            flowWriter.WriteString((reader.defaultTwips).ToString() + "*0.05pt+");
            flowWriter.WriteEntityRef("width-page_" + reader.listTotal);
            flowWriter.WriteString("-");
            flowWriter.WriteEntityRef("margin-right-page_" + reader.tableTotal);
            flowWriter.WriteEndAttribute();
            flowWriter.WriteEndElement();

            // Wraps all body content in one block whose line height comes from
            // WordBootstrap.DefaultLineHeight. Both the single-master path and WritePageMasters
            // close this block before closing the fo:flow.
            flowWriter.WriteStartElement("fo:block");
            flowWriter.WriteAttributeString("line-height", WordBootstrap.DefaultLineHeight);

            // When the reader is not collapsed, the block spans a custom column layout. Its count
            // and gap are entity references suffixed with imageTotal, the key under which this
            // section's column count and gap are stored in fontIndex and numberingIndex below. For
            // example, imageTotal 3 gives column-count_3 here and fontIndex["3"] later.
            if (!reader.isCollapsed)
            {
                flowWriter.WriteAttributeString("span", "custom");
                flowWriter.WriteStartAttribute("column-count", null);
                flowWriter.WriteEntityRef("column-count_" + reader.imageTotal);
                flowWriter.WriteEndAttribute();
                flowWriter.WriteStartAttribute("column-gap", null);
                flowWriter.WriteEntityRef("column-gap_" + reader.imageTotal);
                flowWriter.WriteEndAttribute();
            }

            // Fallback section, passed by reference to SectionWriter for each border group, which
            // may fill it or replace it. It matters only when the body has no w:sectPr.
            SectionProperties defaultSection = new SectionProperties();
            // Becomes true once a w:sectPr has been read, which keeps the fallback from replacing
            // that section.
            bool onFlag = false;

            // Returns the reader to the element node so that IsEmptyElement describes the element
            // itself. An empty element skips the loop entirely and leaves the empty default
            // section in use.
            reader.MoveToElement();

            if (!reader.IsEmptyElement)
            {
                // The nested readers are started on their start elements and advance the shared
                // reader themselves. Element names not listed fall through to the default branch
                // and are passed over.
                while (reader.Read() == true)
                {
                    // Only a closing w:body ends the scan. Any other end element goes on to the
                    // switch with its name.
                    if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                    {
                        if (reader.Name == "w:body")
                        {
                            break;
                        }
                    }

                    // A null node name becomes the empty string, which no case matches, so such
                    // nodes are ignored.
                    switch ((reader.Name == null) ? "" : String.Intern(reader.Name))
                    {
                        case "w:evenAndOddHeaders":
                            // Stores the on/off state of even-and-odd headers on the reader
                            // through SetTrimWhitespace: "off" stores false and any other state
                            // stores true. WritePageMasters reads it back with GetTrimWhitespace
                            // to decide whether even entries are rebuilt and whether an even
                            // alternative is emitted.
                            OnOffProperty evenAndOddHeaders = new OnOffProperty(reader);

                            if (evenAndOddHeaders.GetState() == "off")
                            {
                                reader.SetTrimWhitespace(false);
                            }
                            else
                            {
                                reader.SetTrimWhitespace(true);
                            }
                            break;
                        case "w:sectPr":
                            // Each section-properties element replaces the previous one, so the
                            // last one met in the body is the one the masters use.
                            section = new SectionProperties(reader);

                            onFlag = true;
                            break;
                        // Both spellings of the chunk element are handled the same way.
                        case "w:cfchunk":
                        case "w:cfChunk":
                            // The objects created in this switch are not kept. Whatever they do
                            // happens in their constructors, which read from the shared reader and
                            // write into the two buffered writers.
                            new ChunkParser(reader, layoutWriter, flowWriter);
                            break;
                        case "wx:pBdrGroup":
                            // Passing defaultSection by reference lets a border group install the
                            // section that is used when no w:sectPr follows.
                            new SectionWriter(reader, layoutWriter, flowWriter, ref defaultSection);
                            break;
                        case "w:p":
                            // Paragraph nesting state on the reader is cleared before each
                            // paragraph. Each one therefore starts with an empty history and no
                            // pending end elements left over from the previous paragraph.
                            reader.nestingHistory = new ArrayList();
                            reader.pendingEndCount = 0;
                            new ParagraphReader(reader, layoutWriter, flowWriter);
                            break;
                        case "w:tbl":
                            // Tables write into the same two buffers as paragraphs, so their
                            // masters and flow content keep document order.
                            new TableWriter(reader, layoutWriter, flowWriter);
                            break;
                        case "aml:annotation":
                            new AnnotationReader(reader, layoutWriter, flowWriter);
                            break;
                        default:
                            break;
                    }
                }
            }

            // Without any w:sectPr, the border-group default section drives the layout, and it may
            // still be empty.
            if (!onFlag)
            {
                section = defaultSection;
            }

            // Space reserved at the bottom of every body region, formatted as points; for example,
            // 18 becomes "18pt". Each body region subtracts it from its bottom margin.
            double topParam = reader.config.ReservedBottomHeight;
            string printAreaHeight = "" + topParam + "pt";
            if (printAreaHeight == null)
                printAreaHeight = "0pt";

            // Becomes true once the simple one-master layout has been written. Otherwise
            // WritePageMasters writes the first, odd and even masters.
            bool singleMaster = false;

            // A single master is used only when the section has no headers and no footers,
            // GetPreserveSpaces is false and no page-border display value is set. Any of these
            // needs the alternatives that WritePageMasters builds.
            if (section.GetHeaders().Count == 0 && section.GetFooters().Count == 0 && !reader.GetPreserveSpaces())
            {
                if (section.GetPageBorders() == null || section.GetPageBorders().GetDisplay() == null)
                {
                    // The master name is the current image counter, which matches the flow's
                    // master-reference. The outer top and bottom margins are the section's header
                    // and footer distances taken as they are.
                    layoutWriter.WriteStartElement("fo:simple-page-master");
                    layoutWriter.WriteAttributeString("master-name", reader.GetImageCounter().ToString());
                    layoutWriter.WriteAttributeString("page-width", section.GetPageSize().GetWidth());
                    layoutWriter.WriteAttributeString("page-height", section.GetPageSize().GetHeight());
                    layoutWriter.WriteAttributeString("margin-top", section.GetPageMargins().GetHeader());
                    layoutWriter.WriteAttributeString("margin-bottom", section.GetPageMargins().GetFooter());

                    // With borders measured from the text, each side margin is the page margin
                    // scaled by 0.05pt, minus the border width and border space. The result is
                    // left as an expression; for example, "1440*0.05pt - 1pt - 4pt" comes to 72 -
                    // 1 - 4 = 67pt.
                    if (section.GetPageBorders().GetOffsetFrom() != "page")
                    {
                        // The gutter is added only when GetEmitHeaders is false. It goes on the
                        // left side normally and on the right side when the RTL gutter state is
                        // "on".
                        if (section.GetRtlGutter().GetState() != "on")
                        {
                            layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                            if (reader.GetEmitHeaders())
                            {
                                layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                            }
                            else
                            {
                                // Same left margin as the branch above, plus the gutter scaled by
                                // 0.05pt; for example, a gutter of 360 adds 18pt.
                                layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");

                            }
                        }
                        else
                        {
                            // With an RTL gutter the left margin has no gutter term, and the right
                            // margin receives it instead.
                            layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                            if (reader.GetEmitHeaders())
                            {
                                layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                            }
                            else
                            {
                                layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                            }
                        }
                    }
                    else
                    {
                        // With borders measured from the page, the outer side margins are only the
                        // border spaces. The page margins move into the body region's padding
                        // below.
                        layoutWriter.WriteAttributeString("margin-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                        layoutWriter.WriteAttributeString("margin-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }

                    // The increment comes after the master name was written, so the name keeps the
                    // value the flow already references and the next section gets a fresh number.
                    reader.IncrementImageCounter();
                    layoutWriter.WriteStartElement("fo:region-body");
                    layoutWriter.WriteAttributeString("region-name", "xsl-region-body");

                    // Positions the body region inside the master. The top is (top margin - header
                    // distance) scaled by 0.05pt, minus border space and width.
                    if (section.GetPageBorders().GetOffsetFrom() != "page")
                    {
                        if (reader.GetEmitHeaders())
                        {
                            // This variant adds the gutter to the top when GetEmitHeaders is true.
                            // For example, top 1440, header 720, space 4, width "1pt" and gutter 0
                            // give 36 - 4 - 1 + 0 = 31pt.
                            layoutWriter.WriteAttributeString("margin-top", "(" + section.GetPageMargins().GetTop() + " - " + section.GetPageMargins().GetHeader() + ")*0.05pt - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageBorders().GetTop().GetWidth() + " + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("margin-top", "(" + section.GetPageMargins().GetTop() + " - " + section.GetPageMargins().GetHeader() + ")*0.05pt - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageBorders().GetTop().GetWidth());
                        }
                        // The border spaces become padding, so content keeps its distance from the
                        // border drawn on this region.
                        layoutWriter.WriteAttributeString("padding-top", section.GetPageBorders().GetTop().GetSpace() + "pt");
                        // The bottom is (bottom margin - footer distance) scaled by 0.05pt, minus
                        // border space, a border width and printAreaHeight. With 18pt reserved, a
                        // 36pt footer gap minus 4pt and 1pt leaves 13pt.
                        layoutWriter.WriteAttributeString("margin-bottom", "(" + section.GetPageMargins().GetBottom() + " - " + section.GetPageMargins().GetFooter() + ")*0.05pt - " + section.GetPageBorders().GetBottom().GetSpace() + "pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + printAreaHeight);
                        layoutWriter.WriteAttributeString("padding-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt");
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                    }
                    else
                    {
                        // With page-offset borders the top margin is border space minus header
                        // distance. The remaining page margin and border width move into
                        // padding-top.
                        layoutWriter.WriteAttributeString("margin-top", section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageMargins().GetHeader() + "*0.05pt");
                        if (reader.GetEmitHeaders())
                        {
                            // The gutter joins the top padding when GetEmitHeaders is true. For
                            // example, "1440*0.05pt - 4pt+1pt + 0*0.05pt" evaluates to 69pt.
                            layoutWriter.WriteAttributeString("padding-top", section.GetPageMargins().GetTop() + "*0.05pt - " + section.GetPageBorders().GetTop().GetSpace() + "pt+" + section.GetPageBorders().GetTop().GetWidth() + " + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-top", section.GetPageMargins().GetTop() + "*0.05pt - " + section.GetPageBorders().GetTop().GetSpace() + "pt+" + section.GetPageBorders().GetTop().GetWidth());
                        }
                        // The bottom gets the same split as the top: border space minus footer
                        // distance and reserved height as the margin, and the remaining page
                        // margin plus a border width as the padding.
                        layoutWriter.WriteAttributeString("margin-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt - " + section.GetPageMargins().GetFooter() + "*0.05pt - " + printAreaHeight);
                        layoutWriter.WriteAttributeString("padding-bottom", section.GetPageMargins().GetBottom() + "*0.05pt - " + section.GetPageBorders().GetBottom().GetSpace() + "pt+" + section.GetPageBorders().GetLeft().GetWidth());

                        // Side padding carries the page margins minus border width and space. The
                        // gutter goes on the left, or on the right when the RTL gutter state is
                        // "on", and only when GetEmitHeaders is false.
                        if (section.GetRtlGutter().GetState() != "on")
                        {
                            if (reader.GetEmitHeaders())
                            {
                                layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                            }
                            else
                            {
                                layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                            }

                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                        else
                        {
                            if (reader.GetEmitHeaders())
                            {
                                layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");

                            }
                            else
                            {
                                layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");

                            }

                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        }
                    }

                    // Columns are set on the body region only when the section has a count or a
                    // gap, and each attribute is written only if its own value exists.
                    if (section.GetColumns() != null)
                    {
                        if (section.GetColumns().GetCount() != null)
                        {
                            layoutWriter.WriteAttributeString("column-count", section.GetColumns().GetCount());
                        }

                        if (section.GetColumns().GetSpace() != null)
                        {
                            layoutWriter.WriteAttributeString("column-gap", section.GetColumns().GetSpace());
                        }
                    }

                    // Each border side is written only when present, and within a side each
                    // colour, width and style only when not null. A side with a style but no width
                    // therefore gets no width attribute.
                    PageBorders pageBorders = section.GetPageBorders();

                    if (pageBorders != null)
                    {
                        if (pageBorders.GetTop() != null)
                        {
                            if (pageBorders.GetTop().GetColor() != null)
                            {
                                layoutWriter.WriteAttributeString("border-top-color", pageBorders.GetTop().GetColor());
                            }

                            if (pageBorders.GetTop().GetWidth() != null)
                            {
                                layoutWriter.WriteAttributeString("border-top-width", pageBorders.GetTop().GetWidth());
                            }

                            if (pageBorders.GetTop().GetStyle() != null)
                            {
                                layoutWriter.WriteAttributeString("border-top-style", pageBorders.GetTop().GetStyle());
                            }
                        }

                        if (pageBorders.GetBottom() != null)
                        {
                            if (pageBorders.GetBottom().GetColor() != null)
                            {
                                layoutWriter.WriteAttributeString("border-bottom-color", pageBorders.GetBottom().GetColor());
                            }

                            if (pageBorders.GetBottom().GetWidth() != null)
                            {
                                layoutWriter.WriteAttributeString("border-bottom-width", pageBorders.GetBottom().GetWidth());
                            }

                            if (pageBorders.GetBottom().GetStyle() != null)
                            {
                                layoutWriter.WriteAttributeString("border-bottom-style", pageBorders.GetBottom().GetStyle());
                            }
                        }

                        if (pageBorders.GetLeft() != null)
                        {
                            if (pageBorders.GetLeft().GetColor() != null)
                            {
                                layoutWriter.WriteAttributeString("border-left-color", pageBorders.GetLeft().GetColor());
                            }

                            if (pageBorders.GetLeft().GetWidth() != null)
                            {
                                layoutWriter.WriteAttributeString("border-left-width", pageBorders.GetLeft().GetWidth());
                            }

                            if (pageBorders.GetLeft().GetStyle() != null)
                            {
                                layoutWriter.WriteAttributeString("border-left-style", pageBorders.GetLeft().GetStyle());
                            }
                        }

                        if (pageBorders.GetRight() != null)
                        {
                            if (pageBorders.GetRight().GetColor() != null)
                            {
                                layoutWriter.WriteAttributeString("border-right-color", pageBorders.GetRight().GetColor());
                            }

                            if (pageBorders.GetRight().GetWidth() != null)
                            {
                                layoutWriter.WriteAttributeString("border-right-width", pageBorders.GetRight().GetWidth());
                            }

                            if (pageBorders.GetRight().GetStyle() != null)
                            {
                                layoutWriter.WriteAttributeString("border-right-style", pageBorders.GetRight().GetStyle());
                            }
                        }
                    }

                    // Closing order matters here. The layout writer closes region-body and then
                    // the simple master. The flow writer closes the wrapper block and the fo:flow,
                    // and the page sequence is closed after the footnote separator.
                    layoutWriter.WriteEndElement();
                    layoutWriter.WriteEndElement();
                    flowWriter.WriteEndElement();
                    flowWriter.WriteEndElement();
                    // The footnote separator is a 144pt gray solid rule, 0.5pt thick, placed in
                    // static content for xsl-footnote-separator.
                    flowWriter.WriteStartElement("fo:static-content");
                    flowWriter.WriteAttributeString("flow-name", "xsl-footnote-separator");
                    flowWriter.WriteStartElement("fo:block");
                    flowWriter.WriteStartElement("fo:leader");
                    flowWriter.WriteAttributeString("leader-pattern", "rule");
                    flowWriter.WriteAttributeString("leader-length", "144pt");
                    flowWriter.WriteAttributeString("rule-thickness", "0.5pt");
                    flowWriter.WriteAttributeString("rule-style", "solid");
                    flowWriter.WriteAttributeString("color", "gray");
                    flowWriter.WriteEndElement();
                    flowWriter.WriteEndElement();
                    flowWriter.WriteEndElement();
                    // Closes the page sequence opened at the start of the flow.
                    flowWriter.WriteEndElement();

                    singleMaster = true;
                }
            }

            // Headers, footers, preserved spacing or a border display value lead to the
            // multi-master layout. That method closes the flow and the page sequence itself.
            if (!singleMaster)
            {
                WritePageMasters(reader, layoutWriter, flowWriter, printAreaHeight);
            }

            // The buffered masters are written raw while fo:layout-master-set is still open on the
            // outer writer, so they end up inside it.
            writer.WriteRaw(mastersText.ToString());

            // Document properties are appended to the flow buffer after the page sequence, so they
            // also pass through the string postprocessing below. Each property is written only
            // when it is not null.
            flowWriter.WriteStartElement("fo:declarations");
            flowWriter.WriteStartElement("dalronia:document-properties");
            // The first three properties use dedicated element names. Every later property becomes
            // a dalronia:custom element with a name and a value attribute.
            if (reader.Subject != null)
            {
                flowWriter.WriteStartElement("dalronia:author");
                flowWriter.WriteAttributeString("value", reader.Subject);
                flowWriter.WriteEndElement();
            }
            if (reader.Title != null)
            {
                flowWriter.WriteStartElement("dalronia:subject");
                flowWriter.WriteAttributeString("value", reader.Title);
                flowWriter.WriteEndElement();
            }
            if (reader.Keywords != null)
            {
                flowWriter.WriteStartElement("dalronia:keywords");
                flowWriter.WriteAttributeString("value", reader.Keywords);
                flowWriter.WriteEndElement();
            }
            // From here on each entry has the same shape, a fixed name string and the reader
            // property as its value, so adding a property means copying one block.
            if (reader.description != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "description");
                flowWriter.WriteAttributeString("value", reader.description);
                flowWriter.WriteEndElement();
            }
            if (reader.Creator != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "lastAuthor");
                flowWriter.WriteAttributeString("value", reader.Creator);
                flowWriter.WriteEndElement();
            }
            if (reader.Company != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "revision");
                flowWriter.WriteAttributeString("value", reader.Company);
                flowWriter.WriteEndElement();
            }
            if (reader.Manager != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "totalTime");
                flowWriter.WriteAttributeString("value", reader.Manager);
                flowWriter.WriteEndElement();
            }
            if (reader.Template != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "created");
                flowWriter.WriteAttributeString("value", reader.Template);
                flowWriter.WriteEndElement();
            }
            if (reader.Revision != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "lastSaved");
                flowWriter.WriteAttributeString("value", reader.Revision);
                flowWriter.WriteEndElement();
            }
            if (reader.Generator != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "pages");
                flowWriter.WriteAttributeString("value", reader.Generator);
                flowWriter.WriteEndElement();
            }
            if (reader.Language != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "words");
                flowWriter.WriteAttributeString("value", reader.Language);
                flowWriter.WriteEndElement();
            }
            if (reader.Culture != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "characters");
                flowWriter.WriteAttributeString("value", reader.Culture);
                flowWriter.WriteEndElement();
            }
            if (reader.Category != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "category");
                flowWriter.WriteAttributeString("value", reader.Category);
                flowWriter.WriteEndElement();
            }
            if (reader.Version != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "company");
                flowWriter.WriteAttributeString("value", reader.Version);
                flowWriter.WriteEndElement();
            }
            if (reader.Publisher != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "hyperlinkBase");
                flowWriter.WriteAttributeString("value", reader.Publisher);
                flowWriter.WriteEndElement();
            }
            if (reader.Copyright != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "lines");
                flowWriter.WriteAttributeString("value", reader.Copyright);
                flowWriter.WriteEndElement();
            }
            if (reader.Remarks != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "paragraphs");
                flowWriter.WriteAttributeString("value", reader.Remarks);
                flowWriter.WriteEndElement();
            }
            if (reader.Status != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "charactersWithSpaces");
                flowWriter.WriteAttributeString("value", reader.Status);
                flowWriter.WriteEndElement();
            }
            if (reader.Identifier != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "version");
                flowWriter.WriteAttributeString("value", reader.Identifier);
                flowWriter.WriteEndElement();
            }
            if (reader.Locale != null)
            {
                flowWriter.WriteStartElement("dalronia:custom");
                flowWriter.WriteAttributeString("name", "manager");
                flowWriter.WriteAttributeString("value", reader.Locale);
                flowWriter.WriteEndElement();
            }
            // Closes the properties element and the declarations on the flow buffer.
            flowWriter.WriteEndElement();
            flowWriter.WriteEndElement();
            // Closes fo:layout-master-set on the outer writer. The flow text is written after it
            // at the very end.
            writer.WriteEndElement();

            // Column count and gap are stored under the key imageTotal, the same suffix the column
            // entity references in the flow use. The counter advances only when at least one value
            // was stored, so a section without column values leaves that key free for the next
            // section.
            if (section != null && section.GetColumns() != null)
            {
                bool columnValueStored = false;
                if (section.GetColumns().GetCount() != null)
                {
                    reader.fontIndex[(reader.imageTotal).ToString()] = section.GetColumns().GetCount();
                    columnValueStored = true;
                }
                if (section.GetColumns().GetSpace() != null)
                {
                    reader.numberingIndex[(reader.imageTotal).ToString()] = section.GetColumns().GetSpace();
                    columnValueStored = true;
                }
                if (columnValueStored)
                {
                    reader.imageTotal = reader.imageTotal + 1;
                }
            }

            // Margins go into five reader tables under the key tableTotal, which matches the
            // margin entity references in the tab positions. For example, tableTotal 1 stores the
            // left margin as noteIndex["1"] and then becomes 2.
            if (section != null && section.GetPageMargins() != null)
            {
                if (section.GetPageMargins().GetLeft() != null)
                {
                    reader.noteIndex[(reader.tableTotal).ToString()] = section.GetPageMargins().GetLeft();
                }

                if (section.GetPageMargins().GetRight() != null)
                {
                    reader.commentIndex[(reader.tableTotal).ToString()] = section.GetPageMargins().GetRight();
                }

                if (section.GetPageMargins().GetTop() != null)
                {
                    reader.hyperlinkIndex[(reader.tableTotal).ToString()] = section.GetPageMargins().GetTop();
                }

                if (section.GetPageMargins().GetBottom() != null)
                {
                    reader.fieldIndex[(reader.tableTotal).ToString()] = section.GetPageMargins().GetBottom();
                }

                if (section.GetPageMargins().GetGutter() != null)
                {
                    reader.shapeIndex[(reader.tableTotal).ToString()] = section.GetPageMargins().GetGutter();
                }
                // Unlike the column counter, this one advances whenever the section has margins,
                // even if every single margin value was null.
                reader.tableTotal = reader.tableTotal + 1;
            }

            // Page width and height are stored under listTotal, which matches the width-page
            // entity reference in the tab positions. listTotal then advances.
            if (section != null && section.GetPageSize() != null)
            {
                if (section.GetPageSize().GetWidth() != null)
                {
                    reader.frameIndex[(reader.listTotal).ToString()] = section.GetPageSize().GetWidth();
                }

                if (section.GetPageSize().GetHeight() != null)
                {
                    reader.anchorIndex[(reader.listTotal).ToString()] = section.GetPageSize().GetHeight();
                }
                reader.listTotal = reader.listTotal + 1;
            }

            // Postprocessing

            string stHelper = flowText.ToString();

            // Suppressed numbering forces this section's type to next-page and clears the flag. A
            // next-page type keeps the section out of the continuous merge further down.
            if (reader.GetSuppressNumbering())
            {
                section.GetSectionType().SetValue("next-page");
                reader.SetSuppressNumbering(false);

            }

            // With a page-number type, one page sequence is cut out of the text, given a rebuilt
            // opening tag with numbering attributes, and put back where it was.
            if (section.GetPageNumberType() != null)
            {

                PageNumbering pageNumbering = section.GetPageNumberType();
                // Starts from the last page sequence in the flow text, and secLast is the first
                // closing tag after it.
                int secStart = stHelper.LastIndexOf("<fo:page-sequence");
                int secLast = stHelper.IndexOf("</fo:page-sequence>", secStart);

                bool flagTrue = true;

                // openTag runs from "<fo:page-sequence" up to, but not including, the first '>'
                // after it.
                int openTagEnd = stHelper.IndexOf(">", secStart);

                string openTag = stHelper.Substring(secStart, openTagEnd - secStart);

                // A sequence that references the master named "default" is passed over. The loop
                // walks back to earlier opening tags until one references another master.
                if (openTag.IndexOf("master-reference=\"default\"") != -1)
                {
                    flagTrue = false;
                }

                while (!flagTrue)
                {
                    // Finds the opening tag that comes before the current one.
                    int previousStart = stHelper.LastIndexOf("<fo:page-sequence", secStart);
                    string textBetween = stHelper.Substring(previousStart, secStart - previousStart);

                    // If a closing tag lies between the two opening tags, the earlier sequence
                    // stands alone and the span ends at its first closing tag. Otherwise the
                    // earlier sequence contains the current one, and the end moves to the next
                    // closing tag so the span stays balanced.
                    if (textBetween.IndexOf("</fo:page-sequence>") != -1)
                    {
                        secLast = stHelper.IndexOf("</fo:page-sequence>", previousStart + 1);
                    }
                    else
                    {
                        secLast = stHelper.IndexOf("</fo:page-sequence>", secLast + 1);
                    }

                    openTagEnd = stHelper.IndexOf(">", previousStart);
                    openTag = stHelper.Substring(previousStart, openTagEnd - previousStart);

                    // Stops as soon as the opening tag just examined references a master other
                    // than default.
                    if (openTag.IndexOf("master-reference=\"default\"") == -1)
                    {
                        flagTrue = true;
                    }
                    else
                    {
                        flagTrue = false;
                    }

                    // In either case the start moves to the earlier opening tag, so the cut below
                    // begins there.
                    secStart = previousStart;
                }

                // Section for future insert

                string secPart = stHelper.Substring(secStart, secLast - secStart + 19);

                // Removing section from previous tree position

                stHelper = stHelper.Remove(secStart, secLast - secStart + 19);

                // Analyzing of master reference

                int startTagEnd = secPart.IndexOf(">");
                // secPart runs from secStart through the 19 characters of "</fo:page-sequence>",
                // and that span has been removed from stHelper. Its old opening tag was stripped
                // up to, but not including, its '>'.
                int masterRefIndex = secPart.IndexOf("master-reference");
                // The master name is the text between the first two quotes after master-reference;
                // for example, master-reference="7" gives "7".
                int nameOpenQuote = secPart.IndexOf("\"", masterRefIndex);
                int nameCloseQuote = secPart.IndexOf("\"", nameOpenQuote + 1);

                string layout_name = secPart.Substring(nameOpenQuote + 1, nameCloseQuote - nameOpenQuote - 1);

                // Analyzing of starting <fo:page-sequence>

                secPart = secPart.Remove(0, startTagEnd);
                // Builds a new opening tag from force-page-count and the extracted master name,
                // followed by numbering attributes. A start value becomes initial-page-number.
                string additionalInfo = "<fo:page-sequence force-page-count=\"no-force\" master-reference=\"" + layout_name + "\" ";

                if (pageNumbering.GetStart() != null)
                {
                    additionalInfo = additionalInfo + "initial-page-number=\"" + pageNumbering.GetStart() + "\" ";
                }

                // Each format value maps to a one-character format token. For example, start 5
                // with lower-roman produces initial-page-number="5" format="i".
                if (pageNumbering.GetFormat() == "upper-roman")
                {
                    additionalInfo += "format=\"I\" ";
                }

                if (pageNumbering.GetFormat() == "lower-roman")
                {
                    additionalInfo += "format=\"i\" ";
                }

                // Letter formats also add country US and language en. The two russian formats
                // instead add language ru with the matching letter token.
                if (pageNumbering.GetFormat() == "upper-letter")
                {
                    additionalInfo += "format=\"A\" ";
                    additionalInfo += "country=\"US\" ";
                    additionalInfo += "language=\"en\" ";
                }
                if (pageNumbering.GetFormat() == "lower-letter")
                {
                    additionalInfo += "format=\"a\" ";
                    additionalInfo += "country=\"US\" ";
                    additionalInfo += "language=\"en\" ";
                }

                if (pageNumbering.GetFormat() == "russian-lower")
                {
                    additionalInfo += "format=\"a\" ";
                    additionalInfo += "language=\"ru\" ";
                }
                if (pageNumbering.GetFormat() == "russian-upper")
                {
                    additionalInfo += "format=\"A\" ";
                    additionalInfo += "language=\"ru\" ";
                }

                // secPart still begins with the '>' of the old opening tag, so an extra '>' is
                // added only when that character is missing.
                if (!secPart.StartsWith(">"))
                {
                    additionalInfo += ">";
                }

                secPart = additionalInfo + secPart;
                // PageLayoutWriter2.ReplaceDashedPageNumbers receives the rebuilt sequence with
                // the same numbering settings, and the result is inserted back at secStart, where
                // it was cut out.
                secPart = PageLayoutWriter2.ReplaceDashedPageNumbers(secPart, pageNumbering);

                // Inserting

                stHelper = stHelper.Insert(secStart, secPart);


            }

            // Each section listed on the reader is found by marker text. After the closing tag of
            // sequence i, the flow is expected to hold the number i followed by " pageNum",
            // preferably right before another opening tag.
            if (reader.GetSectionList().Count > 0)
            {
                for (int i = 0; i < reader.GetSectionList().Count; i++)
                {
                    int sequenceEnd = stHelper.IndexOf("</fo:page-sequence>" + i + " pageNum<fo:page-sequence");

                    if (sequenceEnd == -1)
                    {
                        // When no opening tag follows, for example for the last sequence, the
                        // marker alone is accepted.
                        sequenceEnd = stHelper.IndexOf("</fo:page-sequence>" + i + " pageNum");
                    }

                    // The sequence begins at the last opening tag before the marker. The cut
                    // covers the sequence through its 19-character closing tag.
                    int sequenceStart = stHelper.LastIndexOf("<fo:page-sequence", sequenceEnd);
                    string sectionPart = stHelper.Substring(sequenceStart, sequenceEnd - sequenceStart + 19);

                    // The removal also takes the marker after the closing tag: the digits of i
                    // plus the 8 characters of " pageNum". For i = 2 that is 19 + 1 + 8 characters
                    // past sequenceEnd.
                    stHelper = stHelper.Remove(sequenceStart, sequenceEnd - sequenceStart + 19 + (i.ToString()).Length + 8);

                    int tagEnd = sectionPart.IndexOf(">");
                    // Here the old opening tag is dropped including its '>', which is why a '>' is
                    // always appended to the new tag below.
                    string secStart = sectionPart.Substring(0, tagEnd + 1) + " ";
                    int masterRefIndex = secStart.IndexOf("master-reference");
                    int nameOpenQuote = secStart.IndexOf("\"", masterRefIndex);
                    int nameCloseQuote = secStart.IndexOf("\"", nameOpenQuote + 1);

                    string masterName = secStart.Substring(nameOpenQuote + 1, nameCloseQuote - nameOpenQuote - 1);
                    sectionPart = sectionPart.Remove(0, tagEnd + 1);

                    string additionalInfo = "<fo:page-sequence force-page-count=\"no-force\" master-reference=\"" + masterName + "\" ";

                    // Numbering comes from the reader's entry for section i. Its start and format
                    // map to attributes exactly as in the renumbering above.
                    PageNumbering pageNumbering = reader.GetSection(i);
                    if (pageNumbering.GetStart() != null)
                    {
                        additionalInfo = additionalInfo + "initial-page-number=\"" + pageNumbering.GetStart() + "\" ";
                    }

                    if (pageNumbering.GetFormat() == "upper-roman")
                    {
                        additionalInfo += "format=\"I\" ";
                    }
                    if (pageNumbering.GetFormat() == "lower-roman")
                    {
                        additionalInfo += "format=\"i\" ";
                    }
                    if (pageNumbering.GetFormat() == "upper-letter")
                    {
                        additionalInfo += "format=\"A\" ";
                        additionalInfo += "country=\"US\" ";
                        additionalInfo += "language=\"en\" ";
                    }
                    if (pageNumbering.GetFormat() == "lower-letter")
                    {
                        additionalInfo += "format=\"a\" ";
                        additionalInfo += "country=\"US\" ";
                        additionalInfo += "language=\"en\" ";
                    }

                    if (pageNumbering.GetFormat() == "russian-lower")
                    {
                        additionalInfo += "format=\"a\" ";
                        additionalInfo += "language=\"ru\" ";
                    }
                    if (pageNumbering.GetFormat() == "russian-upper")
                    {
                        additionalInfo += "format=\"A\" ";
                        additionalInfo += "language=\"ru\" ";
                    }

                    additionalInfo += ">";
                    sectionPart = additionalInfo + sectionPart;
                    sectionPart = PageLayoutWriter2.ReplaceDashedPageNumbers(sectionPart, pageNumbering);
                    // The rebuilt sequence goes back where it was cut, without the marker text.
                    stHelper = stHelper.Insert(sequenceStart, sectionPart);
                }
            }

            // Runs once per section counted on the reader. Each pass handles the first remaining
            // marker and does nothing when none is left.
            if (reader.GetSectionCounter() > 0)
            {
                // Add_Previous_With_PrePreviousSection way
                for (int i = 0; i < reader.GetSectionCounter(); i++)
                {
                    // The marker sits between a '>' and the opening of a flow, inside the sequence
                    // that should pull earlier content together.
                    int markerIndex = stHelper.IndexOf(">add_previous_with_preprevious_section<fo:flow");

                    if (markerIndex != -1)
                    {
                        // Removing 37 characters after the '>' deletes the marker word and leaves
                        // "><fo:flow", so the next pass cannot find the same marker again.
                        stHelper = stHelper.Remove(markerIndex + 1, 37);
                        // Three starts are found by searching backwards: the marked sequence, the
                        // one before it (previous) and the one before that (prePrevious).
                        int markerSequenceStart = stHelper.LastIndexOf("<fo:page-sequence", markerIndex);
                        int previousStart = stHelper.LastIndexOf("<fo:page-sequence", markerSequenceStart);
                        int previousEnd = stHelper.IndexOf("</fo:page-sequence>", previousStart);
                        int prePreviousStart = stHelper.LastIndexOf("<fo:page-sequence", previousStart);
                        int prePreviousEnd = stHelper.IndexOf("</fo:page-sequence>", prePreviousStart);

                        // The previous sequence is removed whole, including its 19-character
                        // closing tag. As long as the pre-previous sequence closes before the
                        // previous one opens, prePreviousEnd lies earlier and is not shifted by
                        // this removal.
                        string sectionPart = stHelper.Substring(previousStart, previousEnd - previousStart + 19);
                        stHelper = stHelper.Remove(previousStart, previousEnd - previousStart + 19);

                        // Only the flow's content is kept: the first "<fo:block" through the end
                        // of the last "</fo:block>", which is 11 characters long. Static content
                        // and the sequence wrapper are discarded.
                        int cutStart = sectionPart.IndexOf("<fo:flow");
                        int cutEnd = sectionPart.IndexOf("</fo:flow>");
                        string flowPart = sectionPart.Substring(cutStart, cutEnd - cutStart + 10);

                        cutStart = flowPart.IndexOf("<fo:block");
                        cutEnd = flowPart.LastIndexOf("</fo:block>");
                        string xmlInfo = flowPart.Substring(cutStart, cutEnd - cutStart + 11);

                        // The blocks go in just before the last flow closing tag at or before
                        // prePreviousEnd, so they are appended to the pre-previous sequence's
                        // flow.
                        int flowCloseIndex = stHelper.LastIndexOf("</fo:flow", prePreviousEnd);

                        stHelper = stHelper.Insert(flowCloseIndex, xmlInfo);

                    }
                }
                // End of add_previous_with_preprevious way
            }

            // A continuous section is merged when its page width and height equal the values the
            // previous call recorded on the reader through SetWidth and SetHeight. Because the
            // comparison uses the previous call's values, those setters have to run after this
            // test.
            if (section.GetSectionType().GetValue() == "continuous" && reader.GetWidth() == section.GetPageSize().GetWidth() && reader.GetHeight() == section.GetPageSize().GetHeight() && !reader.GetSuppressNumbering())
            {
                // Keeps the unmerged text so the cut can be undone when there is no earlier flow
                // to receive the content.
                string unmergedText = stHelper;
                // The last page sequence is cut out whole, including its 19-character closing tag.
                int start = stHelper.LastIndexOf("<fo:page-sequence");
                int last = stHelper.IndexOf("</fo:page-sequence>", start);
                string thePart = stHelper.Substring(start, last - start + 19);

                stHelper = stHelper.Remove(start, last - start + 19);

                int stPosition = thePart.IndexOf("<fo:flow");
                int lastPosition = thePart.IndexOf("</fo:flow>");
                // 10 and 11 are the lengths of "</fo:flow>" and "</fo:block>", so the extracted
                // text includes both closing tags.
                string flowPart = thePart.Substring(stPosition, lastPosition - stPosition + 10);

                stPosition = flowPart.IndexOf("<fo:block");
                lastPosition = flowPart.LastIndexOf("</fo:block>");
                string xmlInfo = flowPart.Substring(stPosition, lastPosition - stPosition + 11);

                int lastFlowClose = stHelper.LastIndexOf("</fo:flow");

                // With no earlier flow closing tag, for example when this was the only page
                // sequence, the original text is restored.
                if (lastFlowClose != -1)
                {
                    stHelper = stHelper.Insert(lastFlowClose, xmlInfo);
                }
                else
                {
                    stHelper = unmergedText;
                }

            }

            // Removes a block holding a single preserved space that ends the flow.
            if (reader.config.RemoveEmptyBlocks)
            {
                int t = 0;

                do
                {

                    // The search string runs from that block's white-space attribute to
                    // "</fo:flow>". Searching starts one past t.
                    t = stHelper.IndexOf("white-space=\"pre\"> </fo:block></fo:block></fo:flow>", t + 1);

                    if (t != -1)
                    {
                        // The last "<fo:block" before the match is the opening of the space block
                        // itself, because the match begins inside that tag.
                        int blockStart = stHelper.LastIndexOf("<fo:block", t);

                        // 30 is the length of "white-space=\"pre\"> </fo:block>", so exactly the
                        // space block is removed and "</fo:block></fo:flow>" remains. The scan
                        // then restarts, since a new trailing space block may now end the flow.
                        stHelper = stHelper.Remove(blockStart, t - blockStart + 30);

                        t = 0;
                    }

                } while (t != -1);
            }

            // Removes a single-space block that sits directly before a page-break block.
            if (reader.config.RemoveEmptyBlocks)
            {
                int t = 0;

                do
                {
                    // When the check fails, t keeps the match position, so the next search moves
                    // past this break.
                    t = stHelper.IndexOf("<fo:block break-before=\"page\" />", t + 1);

                    if (t != -1)
                    {
                        int blockStart = stHelper.LastIndexOf("<fo:block", t);
                        // The last space-block tail found before the page-break block's start.
                        int spaceBlockIndex = stHelper.LastIndexOf("white-space=\"pre\"> </fo:block>", blockStart);

                        // A difference of 30 means that 30-character tail ends exactly where the
                        // break block begins; for example, a tail at 500 and a break at 530. In
                        // that case everything from the space block's own opening up to the break
                        // is cut and the scan restarts.
                        if (blockStart - spaceBlockIndex == 30)
                        {
                            int spaceBlockStart = stHelper.LastIndexOf("<fo:block", spaceBlockIndex);

                            stHelper = stHelper.Remove(spaceBlockStart, blockStart - spaceBlockStart);
                            t = 0;
                        }
                    }

                } while (t != -1);
            }


            // Records this section's margins, page size and column values on the reader through
            // these setters. The width and height are what the next call's continuous merge
            // compares against.
            reader.SetBackgroundColor(section.GetPageMargins().GetBottom());
            reader.SetFontName(section.GetPageMargins().GetTop());
            reader.SetBorderColor(section.GetPageMargins().GetLeft());
            reader.SetBorderStyle(section.GetPageMargins().GetRight());
            reader.SetLineSpacing(section.GetPageMargins().GetGutter());
            reader.SetVerticalAlign(section.GetPageMargins().GetFooter());
            reader.SetTextAlign(section.GetPageMargins().GetHeader());
            reader.SetHeight(section.GetPageSize().GetHeight());
            reader.SetWidth(section.GetPageSize().GetWidth());
            // With no columns element, null is stored for both the column count and the gap.
            reader.SetColumnSpan(section.GetColumns() != null ? section.GetColumns().GetCount() : null);
            reader.SetIndentTwips(section.GetColumns() != null ? section.GetColumns().GetSpace() : null);
            // The rewritten flow text is written raw after fo:layout-master-set has been closed.
            writer.WriteRaw(stHelper);
        }

        /// <summary>
        /// Writes three simple page masters (first, odd and even), each with a body region and
        /// optional before and after regions, then a page-sequence-master that chooses between
        /// them. It then closes the wrapper block and flow and appends header and footer static
        /// content. Every name carries the current image counter, which is incremented only at the
        /// end, so all of one section's parts share a suffix.
        /// </summary>
        private void WritePageMasters(WordMlReader reader, FoWriter layoutWriter, FoWriter flowWriter, string printAreaHeight)
        {
            // As named, sectFootArray holds the section's GetHeaders list and sectHeaderArray
            // holds its GetFooters list. Their entries are cast to HeaderPart and FooterPart
            // respectively, and both lists are changed through these references below.
            ArrayList sectFootArray = section.GetHeaders();
            ArrayList sectHeaderArray = section.GetFooters();

            // Without a title page, a leading entry typed "first" is dropped from each list. No
            // first-page region is then made from it.
            if (!section.GetTitlePage().IsOn())
            {
                if (sectFootArray.Count > 0 && ((HeaderPart)sectFootArray[0]).GetType() == "first")
                {
                    sectFootArray.RemoveAt(0);
                }

                if (sectHeaderArray.Count > 0 && ((FooterPart)sectHeaderArray[0]).GetType() == "first")
                {
                    sectHeaderArray.RemoveAt(0);
                }
            }

            // GetTrimWhitespace is false when w:evenAndOddHeaders was "off". In that case entries
            // typed "even" are removed, and a copy of the next entry is appended with its type
            // changed to "even".
            if (!reader.GetTrimWhitespace())
            {
                for (int i = 0; i < sectFootArray.Count; i++)
                {
                    if (((HeaderPart)sectFootArray[i]).GetType() == "even")
                    {
                        sectFootArray.RemoveAt(i);
                    }
                }

                for (int i = 0; i < sectHeaderArray.Count; i++)
                {
                    if (((FooterPart)sectHeaderArray[i]).GetType() == "even")
                    {
                        sectHeaderArray.RemoveAt(i);
                    }
                }

                // m skips the "first" entry when there is a title page. For example, [first, odd]
                // with a title page becomes [first, odd, even], with even copied from odd; without
                // a title page, [odd] becomes [odd, even].
                int m = 0;

                if (section.GetTitlePage().IsOn())
                {
                    m = 1;
                }

                if (sectFootArray.Count > m)
                {
                    HeaderPart evenHeader = new HeaderPart((HeaderPart)sectFootArray[m]);
                    evenHeader.SetType("even");
                    sectFootArray.Add(evenHeader);
                }

                if (sectHeaderArray.Count > m)
                {
                    FooterPart evenFooter = new FooterPart((FooterPart)sectHeaderArray[m]);
                    evenFooter.SetType("even");
                    sectHeaderArray.Add(evenFooter);
                }
            }

            // oddFootFlag and oddHeaderFlag record whether the header list and the footer list
            // begin with a "first" entry. They decide both the first master's before and after
            // regions and whether first static content is written.
            bool oddFootFlag = false;
            bool oddHeaderFlag = false;


            if (sectFootArray.Count > 0 && ((HeaderPart)sectFootArray[0]).GetType() == "first")
            {
                oddFootFlag = true;
            }
            if (sectHeaderArray.Count > 0 && ((FooterPart)sectHeaderArray[0]).GetType() == "first")
            {
                oddHeaderFlag = true;
            }


            // ******************** Generate first-layout-master ********************

            layoutWriter.WriteStartElement("fo:simple-page-master");
            // First-page master, named "first-" plus the counter, for example "first-4". Its size
            // and outer margins follow the same rules as the single master.
            layoutWriter.WriteAttributeString("master-name", "first-" + reader.GetImageCounter().ToString());
            layoutWriter.WriteAttributeString("page-width", section.GetPageSize().GetWidth());
            layoutWriter.WriteAttributeString("page-height", section.GetPageSize().GetHeight());
            layoutWriter.WriteAttributeString("margin-top", section.GetPageMargins().GetHeader());
            layoutWriter.WriteAttributeString("margin-bottom", section.GetPageMargins().GetFooter());

            // Side margins use the scaled page margin minus border width and space. The gutter
            // goes on the left, or on the right with an RTL gutter, and only when GetEmitHeaders
            // is false.
            if (section.GetPageBorders().GetOffsetFrom() != "page")
            {
                if (section.GetRtlGutter().GetState() != "on")
                {
                    layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    if (reader.GetEmitHeaders())
                    {
                        layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }
                    else
                    {
                        layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    }
                }
                else
                {
                    layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    if (reader.GetEmitHeaders())
                    {
                        layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    }
                    else
                    {
                        layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    }
                }
            }
            else
            {
                // Page-offset borders leave only the border spaces as outer side margins.
                layoutWriter.WriteAttributeString("margin-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                layoutWriter.WriteAttributeString("margin-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
            }

            layoutWriter.WriteStartElement("fo:region-body");
            layoutWriter.WriteAttributeString("region-name", "xsl-region-body");

            // In this master the header and footer offsets are entity references named
            // header-first-N and footer-first-N rather than literal margin differences. Their
            // values are added to reader.symbolIndex right after this master's body region is
            // closed.
            if (section.GetPageBorders().GetOffsetFrom() != "page")
            {
                if (reader.GetEmitHeaders())
                {
                    layoutWriter.WriteStartAttribute("margin-top", null);
                    layoutWriter.WriteEntityRef("header-first-" + reader.GetImageCounter().ToString());
                    // With GetEmitHeaders true the gutter is added to the top offset. For example,
                    // header-first-4 followed by " - 4pt - 1pt + 0*0.05pt".
                    layoutWriter.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageBorders().GetTop().GetWidth() + " + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    layoutWriter.WriteEndAttribute();
                }
                else
                {
                    layoutWriter.WriteStartAttribute("margin-top", null);
                    layoutWriter.WriteEntityRef("header-first-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageBorders().GetTop().GetWidth());
                    layoutWriter.WriteEndAttribute();
                }

                layoutWriter.WriteAttributeString("padding-top", section.GetPageBorders().GetTop().GetSpace() + "pt");

                // The bottom offset is the footer entity minus border space, a border width and
                // the reserved height. For example, 36pt - 4pt - 1pt - 18pt = 13pt.
                layoutWriter.WriteStartAttribute("margin-bottom", null);
                layoutWriter.WriteEntityRef("footer-first-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteString(" - " + section.GetPageBorders().GetBottom().GetSpace() + "pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + printAreaHeight);
                layoutWriter.WriteEndAttribute();

                layoutWriter.WriteAttributeString("padding-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt");
                layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
            }
            else
            {
                // With page-offset borders the top margin is a max() expression. It names
                // header-first-N as plain text, not as an entity reference, beside border space
                // minus header distance.
                layoutWriter.WriteAttributeString("margin-top", "max(" + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageMargins().GetHeader() + "*0.05pt,header-first-" + reader.GetImageCounter().ToString() + ")");
                if (reader.GetEmitHeaders())
                {
                    // The header extent appears as an entity in the top padding, followed by the
                    // border width and, when GetEmitHeaders is true, the gutter.
                    layoutWriter.WriteStartAttribute("padding-top", null);
                    layoutWriter.WriteEntityRef("header-first-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString("+" + section.GetPageBorders().GetTop().GetWidth() + " + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    layoutWriter.WriteEndAttribute();
                }
                else
                {
                    layoutWriter.WriteStartAttribute("padding-top", null);
                    layoutWriter.WriteEntityRef("header-first-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString("+" + section.GetPageBorders().GetTop().GetWidth());
                    layoutWriter.WriteEndAttribute();

                }

                layoutWriter.WriteAttributeString("margin-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt - " + section.GetPageMargins().GetFooter() + "*0.05pt - " + printAreaHeight);

                // The bottom padding is the footer entity plus a border width. The margin part was
                // written just before it.
                layoutWriter.WriteStartAttribute("padding-bottom", null);
                layoutWriter.WriteEntityRef("footer-first-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteString("+" + section.GetPageBorders().GetLeft().GetWidth());
                layoutWriter.WriteEndAttribute();


                // Side padding holds the page margins minus border width and space. The gutter
                // goes on the left, or on the right with an RTL gutter, when GetEmitHeaders is
                // false.
                if (section.GetRtlGutter().GetState() != "on")
                {
                    if (reader.GetEmitHeaders())
                    {
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }
                    else
                    {
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    }

                    layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                }
                else
                {
                    if (reader.GetEmitHeaders())
                    {
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");

                    }
                    else
                    {
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    }

                    layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                }
            }

            // The first master carries borders unless their display is "not-first-page". A null
            // display keeps them as well.
            PageBorders firstBorders = section.GetPageBorders();
            if (firstBorders != null && firstBorders.GetDisplay() != "not-first-page")
            {
                if (firstBorders.GetTop() != null)
                {
                    if (firstBorders.GetTop().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-top-color", firstBorders.GetTop().GetColor());
                    }

                    if (firstBorders.GetTop().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-top-width", firstBorders.GetTop().GetWidth());
                    }

                    if (firstBorders.GetTop().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-top-style", firstBorders.GetTop().GetStyle());
                    }
                }

                if (firstBorders.GetBottom() != null)
                {
                    if (firstBorders.GetBottom().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-bottom-color", firstBorders.GetBottom().GetColor());
                    }

                    if (firstBorders.GetBottom().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-bottom-width", firstBorders.GetBottom().GetWidth());
                    }

                    if (firstBorders.GetBottom().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-bottom-style", firstBorders.GetBottom().GetStyle());
                    }
                }

                if (firstBorders.GetLeft() != null)
                {
                    if (firstBorders.GetLeft().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-left-color", firstBorders.GetLeft().GetColor());
                    }

                    if (firstBorders.GetLeft().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-left-width", firstBorders.GetLeft().GetWidth());
                    }

                    if (firstBorders.GetLeft().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-left-style", firstBorders.GetLeft().GetStyle());
                    }
                }

                if (firstBorders.GetRight() != null)
                {
                    if (firstBorders.GetRight().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-right-color", firstBorders.GetRight().GetColor());
                    }

                    if (firstBorders.GetRight().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-right-width", firstBorders.GetRight().GetWidth());
                    }

                    if (firstBorders.GetRight().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-right-style", firstBorders.GetRight().GetStyle());
                    }
                }
            }

            // Columns follow the same rule as in the single master: an attribute is written only
            // when its value exists.
            if (section.GetColumns() != null)
            {
                if (section.GetColumns().GetCount() != null)
                {
                    layoutWriter.WriteAttributeString("column-count", section.GetColumns().GetCount());
                }

                if (section.GetColumns().GetSpace() != null)
                {
                    layoutWriter.WriteAttributeString("column-gap", section.GetColumns().GetSpace());
                }
            }

            // Closes region-body. The before and after regions follow as its siblings inside the
            // same master.
            layoutWriter.WriteEndElement();

            // ******************  Calculate positions for first header and footer ***************//

            reader.symbolIndex.Add("header-first-" + reader.GetImageCounter().ToString(), section.GetPageMargins().GetTop() + "*0.05pt - " + section.GetPageMargins().GetHeader() + "*0.05pt");
            // Region extents for the first master, added under their entity names. header-first-N
            // is "top*0.05pt - header*0.05pt" and footer-first-N does the same with bottom and
            // footer. For example, top 1440 and header 720 give 72pt - 36pt = 36pt.
            reader.symbolIndex.Add("footer-first-" + reader.GetImageCounter().ToString(), section.GetPageMargins().GetBottom() + "*0.05pt - " + section.GetPageMargins().GetFooter() + "*0.05pt");

            // ******************  Generate first header ***************//

            if (oddFootFlag)
            {
                // A before region exists only when a first-page header entry was found. Its name,
                // xsl-region-before-first-N, is the flow name used by the static content written
                // later.
                layoutWriter.WriteStartElement("fo:region-before");
                layoutWriter.WriteAttributeString("region-name", "xsl-region-before-first-" + reader.GetImageCounter().ToString());

                // Side padding is only the border spaces when borders are measured from the text.
                // Otherwise it is the page margin minus border width and space, with the gutter
                // placed as in the body region.
                if (section.GetPageBorders().GetOffsetFrom() != "page")
                {
                    layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                }
                else
                {
                    if (section.GetRtlGutter().GetState() != "on")
                    {
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    }
                    else
                    {
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }
                }

                // The extent is the header-first-N entity, the same value the body's top offset
                // starts from, so header and body meet.
                layoutWriter.WriteStartAttribute("extent", null);
                layoutWriter.WriteEntityRef("header-first-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteEndAttribute();
                layoutWriter.WriteEndElement();
            }

            // ******************  Generate first footer ***************//

            if (oddHeaderFlag)
            {
                // The after region mirrors the before region for a first-page footer, and
                // display-align after pushes its content to the bottom.
                layoutWriter.WriteStartElement("fo:region-after");
                layoutWriter.WriteAttributeString("region-name", "xsl-region-after-first-" + reader.GetImageCounter().ToString());
                if (section.GetPageBorders().GetOffsetFrom() != "page")
                {
                    layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                }
                else
                {
                    if (section.GetRtlGutter().GetState() != "on")
                    {
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    }
                    else
                    {
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }
                }
                layoutWriter.WriteAttributeString("display-align", "after");
                layoutWriter.WriteStartAttribute("extent", null);
                layoutWriter.WriteEntityRef("footer-first-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteEndAttribute();
                layoutWriter.WriteEndElement();
            }

            // Closes the first simple-page-master.
            layoutWriter.WriteEndElement();


            // oddFootsOdd is set when any header entry is typed "odd", and oddFootsEven when any
            // footer entry is. Each one enables the matching region of the odd master and its
            // static content.
            bool oddFootsOdd = false;
            bool oddFootsEven = false;

            // Checking that there is odd header and footer

            for (int i = 0; i < sectFootArray.Count; i++)
            {
                if (((HeaderPart)sectFootArray[i]).GetType() == "odd")
                {
                    oddFootsOdd = true;
                }
            }

            for (int i = 0; i < sectHeaderArray.Count; i++)
            {
                if (((FooterPart)sectHeaderArray[i]).GetType() == "odd")
                {
                    oddFootsEven = true;
                }
            }

            // ******************** Generate odd-layout-master ********************

            layoutWriter.WriteStartElement("fo:simple-page-master");
            // Odd-page master "odd-N". It is laid out like the first master but uses the
            // header-odd-N and footer-odd-N entities.
            layoutWriter.WriteAttributeString("master-name", "odd-" + reader.GetImageCounter().ToString());
            layoutWriter.WriteAttributeString("page-width", section.GetPageSize().GetWidth());
            layoutWriter.WriteAttributeString("page-height", section.GetPageSize().GetHeight());
            layoutWriter.WriteAttributeString("margin-top", section.GetPageMargins().GetHeader());
            layoutWriter.WriteAttributeString("margin-bottom", section.GetPageMargins().GetFooter());

            if (section.GetPageBorders().GetOffsetFrom() != "page")
            {
                if (section.GetRtlGutter().GetState() != "on")
                {
                    layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    if (reader.GetEmitHeaders())
                    {
                        layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }
                    else
                    {
                        layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    }
                }
                else
                {
                    layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    if (reader.GetEmitHeaders())
                    {
                        layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    }
                    else
                    {
                        layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");

                    }
                }
            }
            else
            {
                layoutWriter.WriteAttributeString("margin-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                layoutWriter.WriteAttributeString("margin-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
            }

            layoutWriter.WriteStartElement("fo:region-body");
            layoutWriter.WriteAttributeString("region-name", "xsl-region-body");

            // Body offsets are built as for the first master, only with odd-suffixed entity names.
            if (section.GetPageBorders().GetOffsetFrom() != "page")
            {
                if (reader.GetEmitHeaders())
                {
                    layoutWriter.WriteStartAttribute("margin-top", null);
                    layoutWriter.WriteEntityRef("header-odd-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageBorders().GetTop().GetWidth() + " + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    layoutWriter.WriteEndAttribute();
                }
                else
                {
                    layoutWriter.WriteStartAttribute("margin-top", null);
                    layoutWriter.WriteEntityRef("header-odd-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageBorders().GetTop().GetWidth());
                    layoutWriter.WriteEndAttribute();
                }

                layoutWriter.WriteAttributeString("padding-top", section.GetPageBorders().GetTop().GetSpace() + "pt");

                layoutWriter.WriteStartAttribute("margin-bottom", null);
                layoutWriter.WriteEntityRef("footer-odd-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteString(" - " + section.GetPageBorders().GetBottom().GetSpace() + "pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + printAreaHeight);
                layoutWriter.WriteEndAttribute();

                layoutWriter.WriteAttributeString("padding-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt");
                layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
            }
            else
            {
                // Same max() form as the first master, naming header-odd-N as plain text.
                layoutWriter.WriteAttributeString("margin-top", "max(" + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageMargins().GetHeader() + "*0.05pt,header-odd-" + reader.GetImageCounter().ToString() + ")");

                if (reader.GetEmitHeaders())
                {
                    layoutWriter.WriteStartAttribute("padding-top", null);
                    layoutWriter.WriteEntityRef("header-odd-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString("+" + section.GetPageBorders().GetTop().GetWidth() + " + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    layoutWriter.WriteEndAttribute();
                }
                else
                {
                    layoutWriter.WriteStartAttribute("padding-top", null);
                    layoutWriter.WriteEntityRef("header-odd-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString("+" + section.GetPageBorders().GetTop().GetWidth());
                    layoutWriter.WriteEndAttribute();
                }

                layoutWriter.WriteAttributeString("margin-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt - " + section.GetPageMargins().GetFooter() + "*0.05pt - " + printAreaHeight);
                layoutWriter.WriteStartAttribute("padding-bottom", null);
                layoutWriter.WriteEntityRef("footer-odd-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteString("+" + section.GetPageBorders().GetLeft().GetWidth());
                layoutWriter.WriteEndAttribute();

                if (section.GetRtlGutter().GetState() != "on")
                {
                    if (reader.GetEmitHeaders())
                    {
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }
                    else
                    {
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    }
                    layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                }
                else
                {
                    if (reader.GetEmitHeaders())
                    {
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    }
                    else
                    {
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    }
                    layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                }
            }

            PageBorders oddBorders = section.GetPageBorders();
            // Odd and even masters carry borders unless their display is "first-page", the
            // opposite of the first master's test.
            if (oddBorders != null && oddBorders.GetDisplay() != "first-page")
            {
                if (oddBorders.GetTop() != null)
                {
                    if (oddBorders.GetTop().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-top-color", oddBorders.GetTop().GetColor());
                    }

                    if (oddBorders.GetTop().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-top-width", oddBorders.GetTop().GetWidth());
                    }

                    if (oddBorders.GetTop().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-top-style", oddBorders.GetTop().GetStyle());
                    }
                }

                if (oddBorders.GetBottom() != null)
                {
                    if (oddBorders.GetBottom().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-bottom-color", oddBorders.GetBottom().GetColor());
                    }

                    if (oddBorders.GetBottom().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-bottom-width", oddBorders.GetBottom().GetWidth());
                    }

                    if (oddBorders.GetBottom().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-bottom-style", oddBorders.GetBottom().GetStyle());
                    }
                }

                if (oddBorders.GetLeft() != null)
                {
                    if (oddBorders.GetLeft().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-left-color", oddBorders.GetLeft().GetColor());
                    }

                    if (oddBorders.GetLeft().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-left-width", oddBorders.GetLeft().GetWidth());
                    }

                    if (oddBorders.GetLeft().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-left-style", oddBorders.GetLeft().GetStyle());
                    }
                }

                if (oddBorders.GetRight() != null)
                {
                    if (oddBorders.GetRight().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-right-color", oddBorders.GetRight().GetColor());
                    }

                    if (oddBorders.GetRight().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-right-width", oddBorders.GetRight().GetWidth());
                    }

                    if (oddBorders.GetRight().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-right-style", oddBorders.GetRight().GetStyle());
                    }
                }
            }

            if (section.GetColumns() != null)
            {
                if (section.GetColumns().GetCount() != null)
                {
                    layoutWriter.WriteAttributeString("column-count", section.GetColumns().GetCount());
                }

                if (section.GetColumns().GetSpace() != null)
                {
                    layoutWriter.WriteAttributeString("column-gap", section.GetColumns().GetSpace());
                }
            }

            layoutWriter.WriteEndElement();

            // ******************  Calculate positions for odd header and footer ***************//

            reader.symbolIndex.Add("header-odd-" + reader.GetImageCounter().ToString(), section.GetPageMargins().GetTop() + "*0.05pt - " + section.GetPageMargins().GetHeader() + "*0.05pt");
            // Extents for the odd regions, computed from the same margins as the first master's.
            reader.symbolIndex.Add("footer-odd-" + reader.GetImageCounter().ToString(), section.GetPageMargins().GetBottom() + "*0.05pt - " + section.GetPageMargins().GetFooter() + "*0.05pt");

            // ******************  Generate odd header ***************//

            if (oddFootsOdd)
            {
                // Odd header region. Its padding expressions write the factor as "*.05pt", the
                // same value without the leading zero.
                layoutWriter.WriteStartElement("fo:region-before");
                layoutWriter.WriteAttributeString("region-name", "xsl-region-before-odd-" + reader.GetImageCounter().ToString());

                if (section.GetPageBorders().GetOffsetFrom() != "page")
                {
                    layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                }
                else
                {
                    if (section.GetRtlGutter().GetState() != "on")
                    {
                        if (reader.GetEmitHeaders())
                        {

                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    }
                    else
                    {
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }
                }

                layoutWriter.WriteStartAttribute("extent", null);
                layoutWriter.WriteEntityRef("header-odd-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteEndAttribute();
                layoutWriter.WriteEndElement();
            }

            // ******************  Generate odd footer ***************//

            if (oddFootsEven)
            {
                // Odd footer region, aligned to the bottom and sized by the footer-odd-N entity.
                layoutWriter.WriteStartElement("fo:region-after");
                layoutWriter.WriteAttributeString("region-name", "xsl-region-after-odd-" + reader.GetImageCounter().ToString());

                if (section.GetPageBorders().GetOffsetFrom() != "page")
                {
                    layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                }
                else
                {
                    if (section.GetRtlGutter().GetState() != "on")
                    {
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    }
                    else
                    {
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }
                }

                layoutWriter.WriteAttributeString("display-align", "after");
                layoutWriter.WriteStartAttribute("extent", null);
                layoutWriter.WriteEntityRef("footer-odd-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteEndAttribute();
                layoutWriter.WriteEndElement();
            }

            // Closes the odd simple-page-master.
            layoutWriter.WriteEndElement();


            // The same check for "even" entries. After the rebuild above, the appended even copy
            // turns these flags on.
            bool evenFootsOdd = false;
            bool evenFootsEven = false;


            for (int i = 0; i < sectFootArray.Count; i++)
            {
                if (((HeaderPart)sectFootArray[i]).GetType() == "even")
                {
                    evenFootsOdd = true;
                }
            }

            for (int i = 0; i < sectHeaderArray.Count; i++)
            {
                if (((FooterPart)sectHeaderArray[i]).GetType() == "even")
                {
                    evenFootsEven = true;
                }
            }

            // ******************** Generate even-layout-master ********************

            layoutWriter.WriteStartElement("fo:simple-page-master");
            // Even-page master "even-N".
            layoutWriter.WriteAttributeString("master-name", "even-" + reader.GetImageCounter().ToString());
            layoutWriter.WriteAttributeString("page-width", section.GetPageSize().GetWidth());
            layoutWriter.WriteAttributeString("page-height", section.GetPageSize().GetHeight());
            layoutWriter.WriteAttributeString("margin-top", section.GetPageMargins().GetHeader());
            layoutWriter.WriteAttributeString("margin-bottom", section.GetPageMargins().GetFooter());

            if (section.GetPageBorders().GetOffsetFrom() != "page")
            {
                // When GetPreserveSpaces is true, the even master mirrors the sides. Its
                // margin-left is built from the right page margin and right border, and its
                // margin-right from the left margin and left border.
                if (!reader.GetPreserveSpaces())
                {
                    if (section.GetRtlGutter().GetState() != "on")
                    {
                        layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                    }
                    else
                    {
                        layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");

                        }
                    }
                }
                else
                {
                    // In the mirrored case the gutter sits on the right margin, or on the left
                    // margin when the RTL gutter state is "on".
                    if (section.GetRtlGutter().GetState() != "on")
                    {
                        layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    }
                    else
                    {

                        layoutWriter.WriteAttributeString("margin-left", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        layoutWriter.WriteAttributeString("margin-right", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }
                }
            }
            else
            {
                if (!reader.GetPreserveSpaces())
                {
                    layoutWriter.WriteAttributeString("margin-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                    layoutWriter.WriteAttributeString("margin-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                }
                else
                {
                    // Page-offset border spaces are swapped in the same way for mirrored pages.
                    layoutWriter.WriteAttributeString("margin-left", section.GetPageBorders().GetRight().GetSpace() + "pt");
                    layoutWriter.WriteAttributeString("margin-right", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                }
            }

            layoutWriter.WriteStartElement("fo:region-body");
            layoutWriter.WriteAttributeString("region-name", "xsl-region-body");

            if (section.GetPageBorders().GetOffsetFrom() != "page")
            {
                if (reader.GetEmitHeaders())
                {
                    layoutWriter.WriteStartAttribute("margin-top", null);
                    layoutWriter.WriteEntityRef("header-even-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageBorders().GetTop().GetWidth() + " + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    layoutWriter.WriteEndAttribute();
                }
                else
                {
                    layoutWriter.WriteStartAttribute("margin-top", null);
                    layoutWriter.WriteEntityRef("header-even-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageBorders().GetTop().GetWidth());
                    layoutWriter.WriteEndAttribute();
                }

                layoutWriter.WriteAttributeString("padding-top", section.GetPageBorders().GetTop().GetSpace() + "pt");

                layoutWriter.WriteStartAttribute("margin-bottom", null);
                layoutWriter.WriteEntityRef("footer-even-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteString(" - " + section.GetPageBorders().GetBottom().GetSpace() + "pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + printAreaHeight);
                layoutWriter.WriteEndAttribute();

                layoutWriter.WriteAttributeString("padding-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt");

                // Border-space padding is swapped between the sides for mirrored even pages.
                if (!reader.GetPreserveSpaces())
                {
                    layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                }
                else
                {

                    layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetRight().GetSpace() + "pt");
                }
            }
            else
            {
                layoutWriter.WriteAttributeString("margin-top", "max(" + section.GetPageBorders().GetTop().GetSpace() + "pt - " + section.GetPageMargins().GetHeader() + "*0.05pt,header-even-" + reader.GetImageCounter().ToString() + ")");

                if (reader.GetEmitHeaders())
                {
                    layoutWriter.WriteStartAttribute("padding-top", null);
                    layoutWriter.WriteEntityRef("header-even-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString("+" + section.GetPageBorders().GetTop().GetWidth() + " + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    layoutWriter.WriteEndAttribute();
                }
                else
                {
                    layoutWriter.WriteStartAttribute("padding-top", null);
                    layoutWriter.WriteEntityRef("header-even-" + reader.GetImageCounter().ToString());
                    layoutWriter.WriteString("+" + section.GetPageBorders().GetTop().GetWidth());
                    layoutWriter.WriteEndAttribute();

                }

                layoutWriter.WriteAttributeString("margin-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt - " + section.GetPageMargins().GetFooter() + "*0.05pt - " + printAreaHeight);
                layoutWriter.WriteStartAttribute("padding-bottom", null);
                layoutWriter.WriteEntityRef("footer-even-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteString("+" + section.GetPageBorders().GetLeft().GetWidth());
                layoutWriter.WriteEndAttribute();

                if (!reader.GetPreserveSpaces())
                {
                    if (section.GetRtlGutter().GetState() != "on")
                    {
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    }
                    else
                    {
                        if (reader.GetEmitHeaders())
                        {
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }

                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    }
                }
                else
                {
                    // For mirrored pages the side padding swaps which page margin feeds each side.
                    // The gutter follows the same RTL rule as the margins.
                    if (section.GetRtlGutter().GetState() != "on")
                    {
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                    }
                    else
                    {
                        layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetLeft() + "*0.05pt - " + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetRight() + "*0.05pt - " + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                    }
                }
            }

            // Even pages use the same border display test as odd pages.
            PageBorders evenBorders = section.GetPageBorders();
            if (evenBorders != null && evenBorders.GetDisplay() != "first-page")
            {
                if (evenBorders.GetTop() != null)
                {
                    if (evenBorders.GetTop().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-top-color", evenBorders.GetTop().GetColor());
                    }

                    if (evenBorders.GetTop().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-top-width", evenBorders.GetTop().GetWidth());
                    }

                    if (evenBorders.GetTop().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-top-style", evenBorders.GetTop().GetStyle());
                    }
                }

                if (evenBorders.GetBottom() != null)
                {
                    if (evenBorders.GetBottom().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-bottom-color", evenBorders.GetBottom().GetColor());
                    }

                    if (evenBorders.GetBottom().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-bottom-width", evenBorders.GetBottom().GetWidth());
                    }

                    if (evenBorders.GetBottom().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-bottom-style", evenBorders.GetBottom().GetStyle());
                    }
                }

                if (evenBorders.GetLeft() != null)
                {
                    if (evenBorders.GetLeft().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-left-color", evenBorders.GetLeft().GetColor());
                    }

                    if (evenBorders.GetLeft().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-left-width", evenBorders.GetLeft().GetWidth());
                    }

                    if (evenBorders.GetLeft().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-left-style", evenBorders.GetLeft().GetStyle());
                    }
                }

                if (evenBorders.GetRight() != null)
                {
                    if (evenBorders.GetRight().GetColor() != null)
                    {
                        layoutWriter.WriteAttributeString("border-right-color", evenBorders.GetRight().GetColor());
                    }

                    if (evenBorders.GetRight().GetWidth() != null)
                    {
                        layoutWriter.WriteAttributeString("border-right-width", evenBorders.GetRight().GetWidth());
                    }

                    if (evenBorders.GetRight().GetStyle() != null)
                    {
                        layoutWriter.WriteAttributeString("border-right-style", evenBorders.GetRight().GetStyle());
                    }
                }
            }

            if (section.GetColumns() != null)
            {
                if (section.GetColumns().GetCount() != null)
                {
                    layoutWriter.WriteAttributeString("column-count", section.GetColumns().GetCount());
                }

                if (section.GetColumns().GetSpace() != null)
                {
                    layoutWriter.WriteAttributeString("column-gap", section.GetColumns().GetSpace());
                }
            }

            layoutWriter.WriteEndElement();

            // ****************** Calculate positions for even header and footer ***************//

            reader.symbolIndex.Add("header-even-" + reader.GetImageCounter().ToString(), section.GetPageMargins().GetTop() + "*0.05pt - " + section.GetPageMargins().GetHeader() + "*0.05pt");
            // Extents for the even regions.
            reader.symbolIndex.Add("footer-even-" + reader.GetImageCounter().ToString(), section.GetPageMargins().GetBottom() + "*0.05pt - " + section.GetPageMargins().GetFooter() + "*0.05pt");

            // ****************** Generate even header ***************//

            if (evenFootsOdd)
            {
                layoutWriter.WriteStartElement("fo:region-before");
                layoutWriter.WriteAttributeString("region-name", "xsl-region-before-even-" + reader.GetImageCounter().ToString());

                if (section.GetPageBorders().GetOffsetFrom() != "page")
                {
                    layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                }
                else
                {
                    // Header side padding for even pages. With GetPreserveSpaces false it matches
                    // the odd header.
                    if (!reader.GetPreserveSpaces())
                    {
                        if (section.GetRtlGutter().GetState() != "on")
                        {
                            if (reader.GetEmitHeaders())
                            {
                                layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                            }
                            else
                            {
                                layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                            }
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                        else
                        {
                            if (reader.GetEmitHeaders())
                            {
                                layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                            }
                            else
                            {
                                layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                            }
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        }
                    }
                    else
                    {
                        // For mirrored even pages the header padding puts the gutter on the right
                        // unless the RTL gutter is on, in which case it goes on the left.
                        if (section.GetRtlGutter().GetState() != "on")
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                    }
                }

                layoutWriter.WriteStartAttribute("extent", null);
                layoutWriter.WriteEntityRef("header-even-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteEndAttribute();
                layoutWriter.WriteEndElement();
            }

            // ****************** Generate even footer ***************//

            if (evenFootsEven)
            {
                layoutWriter.WriteStartElement("fo:region-after");
                layoutWriter.WriteAttributeString("region-name", "xsl-region-after-even-" + reader.GetImageCounter().ToString());

                if (section.GetPageBorders().GetOffsetFrom() != "page")
                {
                    layoutWriter.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
                    layoutWriter.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
                }
                else
                {
                    if (!reader.GetPreserveSpaces())
                    {
                        if (section.GetRtlGutter().GetState() != "on")
                        {
                            if (reader.GetEmitHeaders())
                            {
                                layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                            }
                            else
                            {
                                layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                            }
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                        else
                        {
                            if (reader.GetEmitHeaders())
                            {
                                layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                            }
                            else
                            {
                                layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                            }
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                        }
                    }
                    else
                    {
                        // Footer padding for mirrored even pages places the gutter the same way as
                        // the even header does.
                        if (section.GetRtlGutter().GetState() != "on")
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                        }
                        else
                        {
                            layoutWriter.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() + "*0.05pt-" + section.GetPageBorders().GetLeft().GetWidth() + " - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " + section.GetPageMargins().GetGutter() + "*0.05pt");
                            layoutWriter.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() + "*0.05pt-" + section.GetPageBorders().GetRight().GetWidth() + " - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
                        }
                    }
                }

                layoutWriter.WriteAttributeString("display-align", "after");
                layoutWriter.WriteStartAttribute("extent", null);
                layoutWriter.WriteEntityRef("footer-even-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteEndAttribute();
                layoutWriter.WriteEndElement();
            }

            // Closes the even simple-page-master.
            layoutWriter.WriteEndElement();

            // The page-sequence-master takes the plain counter as its name, the value the flow's
            // master-reference already carries.
            layoutWriter.WriteStartElement("fo:page-sequence-master");
            layoutWriter.WriteAttributeString("master-name", reader.GetImageCounter().ToString());

            // ****************** referensing via master-reference ***************//

            if (section.GetTitlePage().IsOn())
            {
                // With a title page, a single-page reference to the first master comes first.
                layoutWriter.WriteStartElement("fo:single-page-master-reference");
                layoutWriter.WriteAttributeString("master-reference", "first-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteEndElement();
            }

            layoutWriter.WriteStartElement("fo:repeatable-page-master-alternatives");

            // Inside the alternatives, the first master is also chosen for the first page position
            // when there is a title page or a border display value.
            if (section.GetTitlePage().IsOn() || (section.GetPageBorders() != null && section.GetPageBorders().GetDisplay() != null))
            {
                layoutWriter.WriteStartElement("fo:conditional-page-master-reference");
                layoutWriter.WriteAttributeString("master-reference", "first-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteAttributeString("page-position", "first");
                layoutWriter.WriteEndElement();
            }

            // An even alternative exists only when GetTrimWhitespace or GetPreserveSpaces is true.
            if (reader.GetTrimWhitespace() || reader.GetPreserveSpaces())
            {
                layoutWriter.WriteStartElement("fo:conditional-page-master-reference");
                layoutWriter.WriteAttributeString("master-reference", "even-" + reader.GetImageCounter().ToString());
                layoutWriter.WriteAttributeString("odd-or-even", "even");
                layoutWriter.WriteEndElement();
            }

            layoutWriter.WriteStartElement("fo:conditional-page-master-reference");
            layoutWriter.WriteAttributeString("master-reference", "odd-" + reader.GetImageCounter().ToString());

            // The odd master serves any page when there is no even alternative. Otherwise it is
            // limited to odd pages.
            if (!reader.GetTrimWhitespace() && !reader.GetPreserveSpaces())
            {
                layoutWriter.WriteAttributeString("odd-or-even", "any");
            }
            else
            {
                layoutWriter.WriteAttributeString("odd-or-even", "odd");
            }

            layoutWriter.WriteEndElement();

            // Closes the alternatives and the page-sequence-master. The flow writer then closes
            // the wrapper block and the fo:flow.
            layoutWriter.WriteEndElement();
            layoutWriter.WriteEndElement();
            flowWriter.WriteEndElement();
            flowWriter.WriteEndElement();

            // Static content is written first, odd, even for headers, then the same for footers,
            // each time taking element 0 and removing it. This relies on each list being ordered
            // first, odd, even, an order the append of the even copy keeps.
            if (oddFootFlag)
            {
                flowWriter.WriteStartElement("fo:static-content");
                flowWriter.WriteAttributeString("flow-name", "xsl-region-before-first-" + reader.GetImageCounter().ToString());
                flowWriter.WriteAttributeString("keep-together", "always");
                // The entry's copy buffer is written raw inside static content whose flow name
                // matches the region declared in the master.
                flowWriter.WriteRaw(((HeaderPart)sectFootArray[0]).GetCopyBuffer().ToString());
                flowWriter.WriteEndElement();
                sectFootArray.RemoveAt(0);
            }

            if (oddFootsOdd)
            {
                flowWriter.WriteStartElement("fo:static-content");
                flowWriter.WriteAttributeString("flow-name", "xsl-region-before-odd-" + reader.GetImageCounter().ToString());
                flowWriter.WriteAttributeString("keep-together", "always");
                flowWriter.WriteRaw(((HeaderPart)sectFootArray[0]).GetCopyBuffer().ToString());
                flowWriter.WriteEndElement();
                sectFootArray.RemoveAt(0);
            }

            if (evenFootsOdd)
            {
                flowWriter.WriteStartElement("fo:static-content");
                flowWriter.WriteAttributeString("flow-name", "xsl-region-before-even-" + reader.GetImageCounter().ToString());
                flowWriter.WriteAttributeString("keep-together", "always");
                flowWriter.WriteRaw(((HeaderPart)sectFootArray[0]).GetCopyBuffer().ToString());
                flowWriter.WriteEndElement();
                sectFootArray.RemoveAt(0);
            }

            // The footer part repeats the same order and removal, working on the footer list.
            if (oddHeaderFlag)
            {
                flowWriter.WriteStartElement("fo:static-content");
                flowWriter.WriteAttributeString("flow-name", "xsl-region-after-first-" + reader.GetImageCounter().ToString());
                flowWriter.WriteAttributeString("keep-together", "always");
                flowWriter.WriteRaw(((FooterPart)sectHeaderArray[0]).GetCopyBuffer().ToString());
                flowWriter.WriteEndElement();
                sectHeaderArray.RemoveAt(0);
            }

            if (oddFootsEven)
            {
                flowWriter.WriteStartElement("fo:static-content");
                flowWriter.WriteAttributeString("flow-name", "xsl-region-after-odd-" + reader.GetImageCounter().ToString());
                flowWriter.WriteAttributeString("keep-together", "always");
                flowWriter.WriteRaw(((FooterPart)sectHeaderArray[0]).GetCopyBuffer().ToString());
                flowWriter.WriteEndElement();
                sectHeaderArray.RemoveAt(0);
            }

            if (evenFootsEven)
            {
                flowWriter.WriteStartElement("fo:static-content");
                flowWriter.WriteAttributeString("flow-name", "xsl-region-after-even-" + reader.GetImageCounter().ToString());
                flowWriter.WriteAttributeString("keep-together", "always");
                flowWriter.WriteRaw(((FooterPart)sectHeaderArray[0]).GetCopyBuffer().ToString());
                flowWriter.WriteEndElement();
                sectHeaderArray.RemoveAt(0);
            }

            // Footnote separator as in the single-master path.
            flowWriter.WriteStartElement("fo:static-content");
            flowWriter.WriteAttributeString("flow-name", "xsl-footnote-separator");
            flowWriter.WriteStartElement("fo:block");
            flowWriter.WriteStartElement("fo:leader");
            flowWriter.WriteAttributeString("leader-pattern", "rule");
            flowWriter.WriteAttributeString("leader-length", "144pt");
            flowWriter.WriteAttributeString("rule-thickness", "0.5pt");
            flowWriter.WriteAttributeString("rule-style", "solid");
            flowWriter.WriteAttributeString("color", "gray");
            flowWriter.WriteEndElement();
            flowWriter.WriteEndElement();
            flowWriter.WriteEndElement();
            // Closes the page sequence.
            flowWriter.WriteEndElement();
            // The increment gives the next section's masters, regions, extent keys and static
            // content new names.
            reader.IncrementImageCounter();
        }

        /// <summary>
        /// Returns the section used for the last layout: the last w:sectPr, or else the default
        /// section.
        /// </summary>
        public SectionProperties GetSection()
        {
            return section;
        }

        /// <summary>
        /// Replaces the section with empty properties. The constructor calls it before reading, so
        /// the scan starts from empty properties.
        /// </summary>
        protected void ResetSection()
        {
            section = new SectionProperties();
        }
    }
}
