/*
 * Converts one HTML td element, read from an XmlReader, into an XSL-FO fo:table-cell holding a
 * single fo:block, writing through a FoXmlWriter. ConvertTableCell first maps the cell's HTML
 * attributes onto FO attributes. It then reads child nodes up to the matching td end tag, writing
 * text and entity references directly and handing each recognised child element to its own
 * converter, while a local list records the kind of each handled node in order. Runs of img
 * elements are buffered in a separate writer and written into the main output before the next
 * non-image element, or at the end. After both FO elements close, the method combines two
 * expressions taken from the writer with any caption left by a div child and stores the result in
 * writer.Caption, all bracketed by PushElement and PopElement.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace Dalronia.HtmlToFo
{
    /// <summary>
    /// Holds one static entry point; the public constructor creates an instance with no state, and
    /// the conversion needs none.
    /// </summary>
    class TableCellConverter
    {

        public TableCellConverter() {}
        /// <summary>
        /// Expects the reader on the td start tag, because every attribute is read from the current
        /// node before any Read call. On return the reader sits on the closing td, or at end of
        /// input if none is found. Element names are lowered before comparison, so TD or Td also
        /// match.
        /// </summary>
        public static void ConvertTableCell(XmlReader reader, FoXmlWriter writer, ArrayList aList) 
        {
            // Records the source element name on the writer before any output; the matching
            // PopElement runs only at the very end, after both FO elements are closed and
            // writer.Caption is set.
            writer.PushElement(reader.Name);
            // The cell element is left open so that every attribute write below lands on it;
            // attributes have to come before the cell gets any child content.
            writer.WriteStartElement("fo:table-cell");

            // Each HTML attribute is copied only when present, so an absent attribute leaves the
            // FO default in effect. Values pass through unchanged, with no unit or colour checking
            // here; width="50%" becomes width="50%" on the cell.
            string tempValue = null;
            tempValue = reader.GetAttribute("width");
            if (tempValue != null)
            {
                writer.WriteAttributeString("width", tempValue);
            }
            // Height is copied the same way as width, under the same attribute name.
            tempValue = reader.GetAttribute("height");
            if (tempValue != null)
            {
                writer.WriteAttributeString("height", tempValue);
            }
            // GetAttribute matches names exactly, so the lowercase spelling is tried first and the
            // camel-case one only when it is missing. If both are present, the lowercase value
            // wins. colspan="3" becomes number-columns-spanned="3".
            tempValue = reader.GetAttribute("colspan");
              if (tempValue == null)
              {
                  tempValue = reader.GetAttribute("colSpan");
              }
              if (tempValue != null)
            {
                writer.WriteAttributeString("number-columns-spanned", tempValue);
            }
            // rowspan has no camel-case fallback, unlike colspan, so rowSpan on the source element
            // is not mapped here.
            tempValue = reader.GetAttribute("rowspan");
            if (tempValue != null)
            {
                writer.WriteAttributeString("number-rows-spanned", tempValue);
            }
            // bgcolor maps to background-color and background to background-image, each with the
            // HTML value as given.
            tempValue = reader.GetAttribute("bgcolor");
            if (tempValue != null)
            {
                writer.WriteAttributeString("background-color", tempValue);
            }
            tempValue = reader.GetAttribute("background");
            if (tempValue != null)
            {
                writer.WriteAttributeString("background-image", tempValue);
            }
            // Horizontal and vertical alignment map to text-align and vertical-align with the HTML
            // keyword passed through unchanged, so align="center" becomes text-align="center".
            tempValue = reader.GetAttribute("align");
            if (tempValue != null)
            {
                writer.WriteAttributeString("text-align", tempValue);
            }

            tempValue = reader.GetAttribute("valign");
            if (tempValue != null)
            {
                writer.WriteAttributeString("vertical-align", tempValue);
            }

            // id is copied under the same name, so links that target the HTML id can reach the FO
            // cell.
            tempValue = reader.GetAttribute("id");
            if (tempValue != null)
            {
                writer.WriteAttributeString("id", tempValue);
            }
            // Only lang is rewritten: each hyphen becomes a space before it is written as
            // language, so "en-US" becomes "en US". xml:lang below is copied verbatim.
            tempValue = reader.GetAttribute("lang");
            if (tempValue != null)
            {
                tempValue = tempValue.Replace("-", " ");
                writer.WriteAttributeString("language", tempValue);
            }
            // dir and xml:lang are copied under their own names, with no translation to FO
            // writing-mode terms.
            tempValue = reader.GetAttribute("dir");
            if (tempValue != null)
            {
                writer.WriteAttributeString("dir", tempValue);
            }
            tempValue = reader.GetAttribute("xml:lang");
            if (tempValue != null)
            {
                writer.WriteAttributeString("xml:lang", tempValue);
            }
            // The StyleAttribute instance is created only for what its constructor does with the
            // writer and the raw style text; the object itself is not kept. It runs after all the
            // single attributes above, so whatever it writes comes later on the cell.
            tempValue = reader.GetAttribute("style");
            if (tempValue != null)
            {
                new StyleAttribute(writer, tempValue);
            }

            // Runs after the style handling, still with the reader on the td start tag, so it sees
            // the same attribute set.
            HtmlElementHelpers.CopyCssAttributes(reader, writer);

            // Both values are taken while the reader is still on the td start tag and before any
            // content is read. They are not used until after the cell is closed, when they feed
            // the Caption computation at the end.
            string backColor = writer.GetIndentExpression(reader);
            string vertAlign = writer.GetBlockWidthExpression(reader);
            // WrittenAttributes reflects what has been written so far, so this only fires when a
            // rowspan was mapped above. rowspan="2" thus gives number-rows-spanned="2" and
            // display-align="center".
            if (writer.WrittenAttributes.Contains("number-rows-spanned"))
            {
                writer.WriteAttributeString("display-align", "center");
            }
            // isFirstBlock goes false when the writer reports a width or height attribute. Its
            // only consumer is the ListItemWriter call for a stray li child.
            bool isFirstBlock = true;
            if (writer.HasAttribute("width") || writer.HasAttribute("height"))
            {
                isFirstBlock = false;
            }

            // All cell content goes inside this one fo:block, since an FO table cell takes
            // block-level children, not bare text.
            writer.WriteStartElement("fo:block");
            // imgBlockNotEmpty starts true and is cleared by text, entity references and every
            // element case except img and script. It stays true only when the cell held nothing
            // but images, scripts, unlisted elements or nothing. containsImg is true while image
            // output sits in the buffer and has not yet been written to writer.
            bool imgBlockNotEmpty = true;
            bool containsImg = false;
            // imgWriter collects image FO as text. document is a second FoXmlWriter over it that
            // starts from writer's state, so images are converted with the same context as the
            // main output.
            System.IO.StringWriter imgWriter = new StringWriter();
            FoXmlWriter document = new FoXmlWriter(imgWriter, writer.ConversionContext, writer.RenderContext);
            document.CopyStateFrom(writer);
            /* FORMATTING */
            document.Formatting = System.Xml.Formatting.Indented;
            // Holds the caption taken from a div child; the empty string means no div has set one.
            string tdToNextTd = "";
            // aList2 gets one entry per handled node, in reading order: "text" for text and
            // entities, the lowercased element name for elements, and an extra "img" whenever
            // buffered images are written out. Most converters receive it; script and input do
            // not.
            ArrayList aList2 = new ArrayList();

            // Moves the reader back from any attribute to the element itself so that
            // IsEmptyElement is meaningful. For <td/> the loop is skipped and the cell gets an
            // empty fo:block.
            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
            // Both calls run once, before the first child is read. The value returned by
            // GetLineNumber here is discarded.
            writer.LoadStylesheets(reader);
            writer.GetLineNumber(reader);
            // Stops at end of input or on an end tag whose lowered name is td. End tags of other
            // elements do not stop it.
            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || (reader.NodeType == XmlNodeType.EndElement && !reader.LocalName.ToLower().Equals("td"))))
            {
                // Before each node is handled, PageNumber is set from GetLineNumber and Anchor
                // from the current node's name.
                writer.PageNumber = writer.GetLineNumber(reader);
                writer.Anchor = reader.Name;
                
                System.IO.StringWriter writer2 = new StringWriter();
                FoXmlWriter document2 = new FoXmlWriter(writer2, writer.ConversionContext, writer.RenderContext);
                /* FORMATTING */
                document2.Formatting = System.Xml.Formatting.Indented;
                // ReadString reads the text and leaves the reader on the next non-text node. The
                // switch below examines that following node in the same pass, so an element right
                // after text is still converted.
                if (XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType)
                {
                    imgBlockNotEmpty = false;
                    writer.WriteString(reader.ReadString());
                    // Text and entity references both count as "text" in the list and both clear
                    // imgBlockNotEmpty. Text goes straight to writer, not to the image buffer.
                    aList2.Add("text");
                }

                // The entity name is decoded to its character, which is wrapped in an fo:inline
                // with linefeed-treatment preserve.
                if (XmlNodeType.EntityReference == reader.NodeType)
                {
                    imgBlockNotEmpty = false;
                    writer.WriteStartElement("fo:inline");
                    writer.WriteAttributeString("linefeed-treatment", "preserve");
                    writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
                    writer.WriteEndElement();
                    aList2.Add("text");
                }
                // Needed because ReadString above may already have moved onto the closing td.
                // Without this check the loop condition would call Read again and continue past
                // the cell's end.
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.ToLower().Equals("td")))
                    break;

                // Matches on the lowered local name. Names not listed, and text nodes whose local
                // name is empty, reach default and write nothing.
                switch (reader.LocalName.ToLower())
                {
                    // Every non-image case except script first writes out pending images. It
                    // writes the buffered FO raw into writer, copies context back from document,
                    // starts a fresh buffer and records an extra "img". For img, img, em the list
                    // becomes img, img, img, em.
                    case "abbr":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        // The element converters receive the live reader and writer and are called
                        // while the reader is on the child's start tag.
                        ElementConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("abbr");
                        break;
                    case "acronym":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        // Same flush-then-convert pattern as abbr, with its own converter and list
                        // entry.
                        ElementConverter2.ConvertElement(reader, writer, aList2);
                        aList2.Add("acronym");
                        break;
                    // br uses the same flush step, so a line break after images puts the images
                    // before the break.
                    case "br":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BrConverter.Convert(reader, writer, aList2);
                        aList2.Add("br");
                        break;
                    case "cite":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        CiteConverter.WriteCite(reader, writer, aList2);
                        aList2.Add("cite");
                        break;
                    case "code":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        ElementConverter3.Convert(reader, writer, aList2);
                        aList2.Add("code");
                        break;
                    case "dfn":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        FoElementWriter.WriteElement(reader, writer, aList2);
                        aList2.Add("dfn");
                        break;
                    case "em":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        InlineTextConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("em");
                        break;
                    case "kbd":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        KbdElement.ConvertKbd(reader, writer, aList2);
                        aList2.Add("kbd");
                        break;
                    case "q":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        // q follows the same pattern as the other inline cases.
                        HtmlToFoConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("q");
                        break;
                    case "samp":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        ElementConverter4.ConvertElement(reader, writer, aList2);
                        aList2.Add("samp");
                        break;
                    case "span":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        StyledElementConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("span");
                        break;
                    case "strong":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BlockElementConverter.Convert(reader, writer, aList2);
                        aList2.Add("strong");
                        break;
                    case "var":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        ElementConverter5.Convert(reader, writer, aList2);
                        aList2.Add("var");
                        break;
                    case "b":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BoldElementConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("b");
                        break;
                    case "big":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        ElementConverter6.ConvertElement(reader, writer, aList2);
                        aList2.Add("big");
                        break;
                    case "i":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BlockElementConverter2.Convert(reader, writer, aList2);
                        aList2.Add("i");
                        break;
                    case "small":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        SmallElement.Convert(reader, writer, aList2);
                        aList2.Add("small");
                        break;
                    case "sub":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        SubscriptConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("sub");
                        break;
                    case "sup":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        SuperscriptConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("sup");
                        break;
                    case "tt":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        TeletypeConverter.RenderTeletype(reader, writer, aList2);
                        aList2.Add("tt");
                        break;
                    case "del":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        DelElementConverter.ConvertDelElement(reader, writer, aList2);
                        aList2.Add("del");
                        break;
                    case "ins":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        InsConverter.ConvertInlineElement(reader, writer, aList2);
                        aList2.Add("ins");
                        break;
                    case "bdo":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BdoConverter.ConvertBdo(reader, writer, aList2);
                        aList2.Add("bdo");
                        break;
                    // img neither clears imgBlockNotEmpty nor writes to writer. The first image of
                    // a run creates a new document over the current imgWriter, copying writer's
                    // state. Later images in the same run reuse it, so they are appended to the
                    // same buffer.
                    case "img":
                        if (!containsImg)
                        {
                            document = new FoXmlWriter(imgWriter, writer.ConversionContext, writer.RenderContext);
                            document.CopyStateFrom(writer);
                            document.Formatting = System.Xml.Formatting.Indented;
                        }
                        containsImg = true;
                        // The image is converted into document, not writer, which is why it
                        // appears in the output only after a flush or after the loop.
                        ImageConverter.Convert(reader, document, aList2);
                        aList2.Add("img");
                        break;
                    case "a":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        AnchorConverter.Convert(reader, writer, aList2);
                        aList2.Add("a");
                        break;
                    case "p":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        ParagraphHandler.Convert(reader, writer, aList2);
                        aList2.Add("p");
                        break;
                    case "pre":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BlockConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("pre");
                        break;
                    // div is the only case that reads writer.Caption back. Its caption moves into
                    // tdToNextTd and writer.Caption is cleared, so a later div overwrites an
                    // earlier one and only the last div's caption survives.
                    case "div":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        DivConverter.RenderBlock(reader, writer, aList2);
                        aList2.Add("div");
                        // Clearing writer.Caption keeps the div's caption from carrying on to
                        // later children; it is used again only when the final Caption is
                        // computed.
                        tdToNextTd = writer.Caption;
                        writer.Caption = "";

                        break;
                    case "blockquote":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BlockConverter2.ConvertBlock(reader, writer, aList2);
                        aList2.Add("blockquote");
                        break;
                    case "address":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        AddressConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("address");
                        break;
                    case "hr":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        HorizontalRuleWriter.WriteHorizontalRule(reader, writer, aList2);
                        aList2.Add("hr");
                        break;
                    // A nested table clears imgBlockNotEmpty and flushes images like any block
                    // element.
                    case "table":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        TableConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("table");
                        break;
                    // The six heading levels share BlockElementWriter and differ only in the level
                    // name passed to it.
                    case "h1":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BlockElementWriter.WriteBlockElement(reader, writer, "h1", aList2);
                        aList2.Add("h1");
                        break;
                    case "h2":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BlockElementWriter.WriteBlockElement(reader, writer, "h2", aList2);
                        aList2.Add("h2");
                        break;
                    case "h3":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BlockElementWriter.WriteBlockElement(reader, writer, "h3", aList2);
                        aList2.Add("h3");
                        break;
                    case "h4":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BlockElementWriter.WriteBlockElement(reader, writer, "h4", aList2);
                        aList2.Add("h4");
                        break;
                    case "h5":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BlockElementWriter.WriteBlockElement(reader, writer, "h5", aList2);
                        aList2.Add("h5");
                        break;
                    case "h6":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        BlockElementWriter.WriteBlockElement(reader, writer, "h6", aList2);
                        aList2.Add("h6");
                        break;
                    case "ol":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        OrderedListHandler.Convert(reader, writer, aList2);
                        aList2.Add("ol");
                        break;
                    case "ul":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        UnorderedListConverter.RenderUnorderedList(reader, writer, aList2);
                        aList2.Add("ul");
                        break;
                    // A stray li outside any list is wrapped in its own fo:list-block, since an FO
                    // list item must sit inside a list block. It is passed index 0 and
                    // isFirstBlock, and each such li gets a separate list-block.
                    case "li":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        writer.WriteStartElement("fo:list-block");
                        ListItemWriter.WriteListItem(reader, writer, isFirstBlock, 0, aList2);
                        writer.WriteEndElement();
                        aList2.Add("li");
                        break;
                    // script neither flushes images nor clears imgBlockNotEmpty, and gets no list.
                    // A script between two images therefore leaves both in the same buffer, and a
                    // cell with only images and scripts still counts as image-only.
                    case "script":
                        ScriptConverter.ConvertScript(reader, writer);
                        aList2.Add("script");
                        break;
                    case "font":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        FontConverter.Convert(reader, writer, aList2);
                        aList2.Add("font");
                        break;
                    case "form":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        HtmlElementConverter.ConvertElement(reader, writer, aList2);
                        aList2.Add("form");
                        break;
                    case "label":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        LabelElement.ConvertLabel(reader, writer, aList2);
                        aList2.Add("label");
                        break;
                    case "input":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        // InputConverter sets fileBrowse through ref. When it comes back true, a
                        // grey "Browse..." inline with a 1pt outset border and 2pt side margins is
                        // written right after the input.
                        bool fileBrowse = false;
                        InputConverter.Convert(reader, writer, ref fileBrowse);
                        if (fileBrowse)
                        {
                            writer.WriteStartElement("fo:inline");
                            writer.WriteAttributeString("margin-left", "2pt");
                            writer.WriteAttributeString("margin-right", "2pt");
                            writer.WriteAttributeString("background", "lightgrey");
                            writer.WriteAttributeString("border", "1pt lightgrey outset");
                            writer.WriteString("Browse...");
                            writer.WriteEndElement();
                        }
                        aList2.Add("input");
                        break;
                    // textarea follows the same flush-then-convert pattern as the other form
                    // elements.
                    case "textarea":
                        imgBlockNotEmpty = false;
                        if (containsImg)
                        {
                            writer.WriteRaw(imgWriter.ToString());
                            writer.CopyContextFrom(document);
                            imgWriter = new StringWriter();
                            containsImg = false;
                            aList2.Add("img");
                        }
                        TextAreaConverter.Convert(reader, writer, aList2);
                        aList2.Add("textarea");
                        break;
                    // Unlisted elements produce no output and no list entry, and leave
                    // imgBlockNotEmpty unchanged.
                    default:
                        break;
                };
            }
            // ResetState runs only when the cell had content, since it sits inside the non-empty
            // branch.
            writer.ResetState();
            }
            // When nothing but images was seen, the open fo:block gets font-size 0pt before the
            // buffered image output is written. In that case only script output can have reached
            // writer before this point.
            if (imgBlockNotEmpty && containsImg)
            {
                writer.WriteAttributeString("font-size", "0pt");
                writer.WriteRaw(imgWriter.ToString());
                writer.CopyContextFrom(document);
            }
            else if (containsImg)
            {
                // In a mixed cell, images left at the end are written without the font-size
                // change, and unlike the in-loop flush no extra "img" entry is recorded.
                writer.WriteRaw(imgWriter.ToString());
                writer.CopyContextFrom(document);
            }
            // Closes the fo:block first, then the fo:table-cell, in nesting order.
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Joins the div caption with the earlier backColor value. Caption "A" with backColor
            // "B" gives "A + B"; "" with "B" gives "B"; "A" with "" stays "A".
            if (tdToNextTd == "")
            {
                tdToNextTd = backColor;
            }
            else if (backColor != "")
            {
                tdToNextTd = tdToNextTd + " + " + backColor;
            }
            // Caption leaves the method as the GetMinimumLength result of the earlier vertAlign
            // value and the joined text. It replaces any caption the div step had cleared, for
            // whoever reads writer.Caption next.
            writer.Caption = writer.GetMinimumLength(vertAlign, tdToNextTd);
            // Matches the PushElement at the start, after all output for the cell is finished.
            writer.PopElement();

        }
    }
}
