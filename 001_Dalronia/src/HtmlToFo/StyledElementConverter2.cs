/*
 * Converts one HTML element into XSL-FO. It picks fo:inline, fo:block or fo:block-container from
 * the element's display value and styles, then walks the element's children with the same
 * XmlReader. Each child is passed by local name to a per-element converter that writes to the same
 * FoXmlWriter. When display is none, the children are still read and converted, but into a second
 * writer backed by an in-memory StringWriter, so they stay out of the main output. A shared list
 * collects the names of visible children and is also handed to every child converter, and
 * PushElement and PopElement bracket the whole call.
 */
namespace Dalronia.HtmlToFo
{
	using System;    
	using System.Xml;
    using System.IO;
    using System.Collections;
    
    /// <summary>
    /// Holds no state: the constructor is empty and all the work is in the static ConvertStyled, so
    /// callers never need an instance.
    /// </summary>
    internal class StyledElementConverter2
    {
        public StyledElementConverter2()
        {
        }

        /// <summary>
        /// Reads the element the reader is on, writes its FO wrapper and converted content, and
        /// closes every FO element it opened before returning. The reader must start on a start
        /// element, because attributes are read from it before the first Read call. The loop below
        /// then uses the same reader to consume the children, so the reader's final position
        /// depends on where that loop stops.
        /// </summary>
        public static void ConvertStyled(XmlReader reader, FoXmlWriter writer, ArrayList elements)
        {
            // Pushed here and popped only at the very end, so the writer's element stack includes
            // this element while children are converted. An exception thrown in between skips the
            // matching PopElement.
            writer.PushElement(reader.Name);

            // Set when the styles call for a block-container. It decides both the extra inner
            // fo:block opened below and the extra WriteEndElement at the end, so those two must
            // stay paired.
            bool needsContainer = false;            
            // True only for display none. From then on every child goes to the hidden writer
            // instead of the main one, and nothing is recorded in the children list.
            bool hidden = false;
            // An inline style declaration takes precedence: for style="display:inline" this
            // returns inline and the fallback lookup below is skipped.
            string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
            if (display == null)
            {   // No in-line style
                // Without a display in the style attribute, the value is looked up through the
                // helper using both the reader and the writer. It may still be null, and null
                // leads to the block branch below.
                display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
            }
            // Only the exact lowercase string none hides the content; the comparison is ordinal,
            // so None would take the block branch.
            if (display == "none")
            {
                hidden = true;
            }

            // There are three outcomes. inline opens fo:inline, none opens nothing, and any other
            // value, null included, opens a block or block-container.
            if (display == "inline")
            {
                writer.WriteStartElement("fo:inline");
                string value = null;                
                // The attribute copies come right after WriteStartElement and before any content,
                // because XmlWriter only accepts attributes while the start tag is still open.
                value = reader.GetAttribute("id");
                if (value != null)
                {
                    writer.WriteAttributeString("id", value);
                }
                value = reader.GetAttribute("lang");
                if (value != null)
                {
                    // Hyphens become spaces before the value is written as language, so
                    // lang="en-US" comes out as language="en US".
                    value = value.Replace("-", " ");
                    writer.WriteAttributeString("language", value);
                }
                value = reader.GetAttribute("dir");
                if (value != null)
                {
                    writer.WriteAttributeString("dir", value);
                }
                // xml:lang is copied unchanged, unlike lang, so an element carrying both keeps the
                // hyphenated form here.
                value = reader.GetAttribute("xml:lang");
                if (value != null)
                {
                    writer.WriteAttributeString("xml:lang", value);
                }
                value = reader.GetAttribute("style");
                if (value != null)
                {
                    // The StyleAttribute instance is not kept; it is created only for what its
                    // constructor does with the writer and the raw style text.
                    new StyleAttribute(writer, value);
                }
                // Runs after the explicit attributes, so anything it writes lands on the same
                // start tag after them.
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
            }
            else if (display != "none")
            {
                string style = reader.GetAttribute("style");
                // Either check alone is enough to switch to a container. Both receive the raw
                // style text, which may be null, together with the reader and the writer.
                if (StyleAttribute.NeedsBlockContainer(style, reader, writer)) needsContainer = true;
                if (StyleAttribute.HasOverflow(style, reader, writer)) needsContainer = true;
                
                if (needsContainer)
                {
                    writer.WriteStartElement("fo:block-container");
                }
                else
                {
                    writer.WriteStartElement("fo:block");
                }

                // The same attribute sequence as the inline branch, written this time onto the
                // fo:block or fo:block-container start tag.
                string attr = null;
                attr = reader.GetAttribute("id");
                if (attr != null)
                {
                    writer.WriteAttributeString("id", attr);
                }
                attr = reader.GetAttribute("lang");
                if (attr != null)
                {
                    attr = attr.Replace("-", " ");
                    writer.WriteAttributeString("language", attr);
                }
                attr = reader.GetAttribute("dir");
                if (attr != null)
                {
                    writer.WriteAttributeString("dir", attr);
                }
                attr = reader.GetAttribute("xml:lang");
                if (attr != null)
                {
                    writer.WriteAttributeString("xml:lang", attr);
                }
                attr = reader.GetAttribute("style");
                if (attr != null)
                {
                    new StyleAttribute(writer, attr);
                }
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                // Written after the CSS attributes, so overflow and top go on the block-container
                // itself and not on the inner block opened just below.
                if (needsContainer)
                {
                    writer.WriteAttributeString("overflow", "visible");
                    writer.WriteAttributeString("top", "100%");
                }

                if (needsContainer)
                {
                    // The children are written inside this inner fo:block. The display check at
                    // the end closes it, and the needsContainer check after that closes the
                    // container.
                    writer.WriteStartElement("fo:block");
                }
            }


            // Hidden content is written here through a writer that shares the main writer's
            // conversion and render contexts. Nested converters therefore run as usual while none
            // of their output reaches the main writer.
            StringWriter hiddenOutput = new StringWriter();
            FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);
            
            // Records the names of converted visible children in document order; a text node
            // followed by a p element adds text, then p. The same list is passed into every child
            // converter.
            ArrayList children = new ArrayList(); 
            // Moves back to the element node in case the reader was left on an attribute.
            // IsEmptyElement is only meaningful on the element node itself.
            reader.MoveToElement();
            // For a self-closing element such as <div/> there are no children to read. Stylesheet
            // loading, the child loop and ResetState are all skipped, and only the wrapper is
            // closed.
            if (!reader.IsEmptyElement)
            {
                // Loaded from this element before any child is read, so every child converter runs
                // after it.
                writer.LoadStylesheets(reader);

                writer.GetLineNumber(reader);

                // Each pass advances the reader one node. The loop ends at the end of input or at
                // an end tag whose local name is dt in any letter case, such as </DT>.
                while (reader.Read() &&
                    !(reader.NodeType == XmlNodeType.EndElement
                    && reader.LocalName.ToLower().Equals("dt")))
                {
 
                    // Both values are updated for every node before it is handled, so they always
                    // reflect the node currently being processed.
                    writer.PageNumber = writer.GetLineNumber(reader);
                    writer.Anchor = reader.Name;

                    // ReadString consumes the text and leaves the reader on the following markup
                    // node. The entity check, the dt check and the switch below therefore see that
                    // next node in the same pass.
                    if (XmlNodeType.CDATA == reader.NodeType 
                        || XmlNodeType.Text == reader.NodeType
                        )
                    {
                        if (!hidden)
                        {
                            writer.WriteString(reader.ReadString());
                            // Only visible text is recorded; hidden text is written to the hidden
                            // writer and leaves no entry in the list.
                            children.Add("text");
                        }
                        else
                        {
                           hiddenWriter.WriteString(reader.ReadString());
                        }
                    }

                    // An entity reference is decoded from its name and wrapped in fo:inline with
                    // linefeed-treatment preserve, so line feeds in the decoded text are kept in
                    // the FO output.
                    if (reader.NodeType == XmlNodeType.EntityReference)
                    {
                        if (!hidden)
                        {
                            writer.WriteStartElement("fo:inline");
                            writer.WriteAttributeString("linefeed-treatment", "preserve");
                            writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
                            writer.WriteEndElement();                    
                            children.Add("text");
                        }
                        else
                        {
                            // The hidden path writes the same fo:inline structure, only to the
                            // in-memory writer and without a list entry.
                            hiddenWriter.WriteStartElement("fo:inline");
                            hiddenWriter.WriteAttributeString("linefeed-treatment", "preserve");
                            hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
                            hiddenWriter.WriteEndElement();
                        }
                    }

// Repeated here because ReadString may have left the reader on the closing dt tag. Without this
// check the switch would run on that node and the loop would read past it.
if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("dt")) break;

                    // Dispatch uses the lowercased local name, so <P> and <p> are handled alike,
                    // and names not listed here fall through unconverted. Each case calls its
                    // converter with the main writer and then records the name, or with the hidden
                    // writer and records nothing.
                    switch (reader.LocalName.ToLower())
                    {
                        #region Block
                        case "p":
                             if (!hidden)
                             {
                                 // The name is added only after the converter returns, so the
                                 // converter itself sees the list without its own entry.
                                 ParagraphHandler.Convert(reader, writer, children);
                                 children.Add("p");
                             }
                            else
                             {
                                 // The children list is still passed on the hidden path, so the
                                 // converter gets the visible entries gathered so far, though
                                 // nothing is added for this element.
                                 ParagraphHandler.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        case "pre":
                             if (!hidden)
                             {
                                 BlockConverter.ConvertElement(reader, writer, children);
                                 children.Add("pre");
                             }
                            else
                             {
                                 BlockConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "div":
                             if (!hidden)
                             {
                                 DivConverter.RenderBlock(reader, writer, children);
                                 children.Add("div");
                             }
                            else
                             {
                                 DivConverter.RenderBlock(reader, hiddenWriter, children);
                             }
                            break;
                        case "blockquote":
                             if (!hidden)
                             {
                                 BlockConverter2.ConvertBlock(reader, writer, children);
                                 children.Add("blockquote");
                             }
                            else
                             {
                                 BlockConverter2.ConvertBlock(reader, hiddenWriter, children);
                             }
                            break;
                        case "address":
                             if (!hidden)
                             {
                                 AddressConverter.ConvertElement(reader, writer, children);
                                 children.Add("address");
                             }
                            else
                             {
                                 AddressConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "hr":
                             if (!hidden)
                             {
                                 HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children);
                                 children.Add("hr");
                             }
                            else
                             {
                                 HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children);
                             }
                            break;
                        case "table":
                             if (!hidden)
                             {
                                 TableConverter.ConvertElement(reader, writer, children);
                                 children.Add("table");
                             }
                            else
                             {
                                 TableConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        // All six heading levels share one writer method. The lowercased name is
                        // passed in so that the method can tell the levels apart.
                        case "h1":
                        case "h2":
                        case "h3":
                        case "h4":
                        case "h5":
                        case "h6":
                            if (!hidden)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, reader.LocalName.ToLower(), children);
                                children.Add(reader.LocalName.ToLower());
                            }
                            else
                            {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, reader.LocalName.ToLower(), children);
                            }
                            break;
                        case "ol":
                             if (!hidden)
                             {
                                 OrderedListHandler.Convert(reader, writer, children);
                                 children.Add("ol");
                             }
                             else
                             {
                                 OrderedListHandler.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        case "ul":
                             if (!hidden)
                             {
                                 UnorderedListConverter.RenderUnorderedList(reader, writer, children);
                                 children.Add("ul");
                             }
                            else
                             {
                                 UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children);
                             }
                            break;
                        case "dl":
                             if (!hidden)
                             {
                                 DefinitionListConverter.RenderDefinitionList(reader, writer, children);
                                 children.Add("dl");
                             }
                             else
                             {
                                 DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
                             }
                            break;
                        case "li":
                            if (!hidden)
                            {
                                // On the visible path a bare li gets its own fo:list-block, so the
                                // list item written inside has a list parent. The hidden path
                                // writes the item without that wrapper.
                                writer.WriteStartElement("fo:list-block");
                                ListItemWriter.WriteListItem(reader, writer, true, 0, children);
                                writer.WriteEndElement();
                                children.Add("li");
                            }
                            else
                            {
                                // Called with the same fixed true and 0 arguments as the visible
                                // path; only the target writer and the missing list-block wrapper
                                // differ.
                                ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children);
                            }
                            break;
                        #endregion

                        #region Inline
                        case "abbr":
                             if (!hidden)
                             {
                                 ElementConverter.ConvertElement(reader, writer, children);
                                 children.Add("abbr");
                             }
                             else
                             {
                                 ElementConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "acronym":
                             if (!hidden)
                             {
                                 ElementConverter2.ConvertElement(reader, writer, children);
                                 children.Add("acronym");
                             }
                             else
                             {
                                 ElementConverter2.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "br":
                             if (!hidden)
                             {
                                 BrConverter.Convert(reader, writer, children);
                                 children.Add("br");
                             }
                             else
                             {
                                 BrConverter.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        case "cite":
                             if (!hidden)
                             {
                                 CiteConverter.WriteCite(reader, writer, children);
                                 children.Add("cite");
                             }
                             else
                             {
                                 CiteConverter.WriteCite(reader, hiddenWriter, children);
                             }
                            break;
                        case "code":
                             if (!hidden)
                             {
                                 ElementConverter3.Convert(reader, writer, children);
                                 children.Add("code");
                             }
                             else
                             {
                                 ElementConverter3.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        case "dfn":
                             if (!hidden)
                             {
                                 FoElementWriter.WriteElement(reader, writer, children);
                                 children.Add("dfn");
                             }
                             else
                             {
                                 FoElementWriter.WriteElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "em":
                             if (!hidden)
                             {
                                 InlineTextConverter.ConvertElement(reader, writer, children);
                                 children.Add("em");
                             }
                             else
                             {
                                 InlineTextConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "kbd":
                             if (!hidden)
                             {
                                 KbdElement.ConvertKbd(reader, writer, children);
                                 children.Add("kbd");
                             }
                            else
                             {
                                 KbdElement.ConvertKbd(reader, hiddenWriter, children);
                             }
                            break;
                        case "q":
                             if (!hidden)
                             {
                                 HtmlToFoConverter.ConvertElement(reader, writer, children);
                                 children.Add("q");
                             }
                             else
                             {
                                 HtmlToFoConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "samp":
                             if (!hidden)
                             {
                                 ElementConverter4.ConvertElement(reader, writer, children);
                                 children.Add("samp");
                             }
                             else
                             {
                                 ElementConverter4.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        // A nested span is handed to StyledElementConverter, a different class
                        // from this one, so it does not come back through this method.
                        case "span":
                             if (!hidden)
                             {
                                 StyledElementConverter.ConvertElement(reader, writer, children);
                                 children.Add("span");
                             }
                             else
                             {
                                 StyledElementConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "strong":
                             if (!hidden)
                             {
                                 BlockElementConverter.Convert(reader, writer, children);
                                 children.Add("strong");
                             }
                             else
                             {
                                 BlockElementConverter.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        case "var":
                             if (!hidden)
                             {
                                 ElementConverter5.Convert(reader, writer, children);
                                 children.Add("var");
                             }
                            else
                             {
                                 ElementConverter5.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        case "b":
                             if (!hidden)
                             {
                                 BoldElementConverter.ConvertElement(reader, writer, children);
                                 children.Add("b");
                             }
                            else
                             {
                                 BoldElementConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "big":
                             if (!hidden)
                             {
                                 ElementConverter6.ConvertElement(reader, writer, children);
                                 children.Add("big");
                             }
                             else
                             {
                                 ElementConverter6.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "i":
                             if (!hidden)
                             {
                                 BlockElementConverter2.Convert(reader, writer, children);
                                 children.Add("i");
                             }
                             else
                             {
                                 BlockElementConverter2.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        case "small":
                             if (!hidden)
                             {
                                 SmallElement.Convert(reader, writer, children);
                                 children.Add("small");
                             }
                             else
                             {
                                 SmallElement.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        case "sub":
                             if (!hidden)
                             {
                                 SubscriptConverter.ConvertElement(reader, writer, children);
                                 children.Add("sub");
                             }
                             else
                             {
                                 SubscriptConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "sup":
                             if (!hidden)
                             {
                                 SuperscriptConverter.ConvertElement(reader, writer, children);
                                 children.Add("sup");
                             }
                             else
                             {
                                 SuperscriptConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "tt":
                             if (!hidden)
                             {
                                 TeletypeConverter.RenderTeletype(reader, writer, children);
                                 children.Add("tt");
                             }
                             else
                             {
                                 TeletypeConverter.RenderTeletype(reader, hiddenWriter, children);
                             }
                            break;
                        case "del":
                             if (!hidden)
                             {
                                 DelElementConverter.ConvertDelElement(reader, writer, children);
                                 children.Add("del");
                             }
                             else
                             {
                                 DelElementConverter.ConvertDelElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "ins":
                             if (!hidden)
                             {
                                 InsConverter.ConvertInlineElement(reader, writer, children);
                                 children.Add("ins");
                             }
                            else
                             {
                                 InsConverter.ConvertInlineElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "bdo":
                             if (!hidden)
                             {
                                 BdoConverter.ConvertBdo(reader, writer, children);
                                 children.Add("bdo");
                             }
                             else
                             {
                                 BdoConverter.ConvertBdo(reader, hiddenWriter, children);
                             }
                            break;                            
                        case "a":
                             if (!hidden)
                             {
                                 AnchorConverter.Convert(reader, writer, children);
                                 children.Add("a");
                             }
                             else
                             {
                                 AnchorConverter.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        case "img":
                             if (!hidden)
                             {
                                 ImageConverter.Convert(reader, writer, children);
                                 children.Add("img");
                             }
                             else
                             {
                                 ImageConverter.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        // Unlike every other case, the script converter gets no children list,
                        // though its name is still recorded on the visible path.
                        case "script":
                             if (!hidden)
                             {
                                 ScriptConverter.ConvertScript(reader, writer);
                                 children.Add("script");
                             }
                             else
                             {
                                 ScriptConverter.ConvertScript(reader, hiddenWriter);
                             }
                            break;
                        case "font":
                             if (!hidden)
                             {
                                 FontConverter.Convert(reader, writer, children);
                                 children.Add("font");
                             }
                             else
                             {
                                 FontConverter.Convert(reader, hiddenWriter, children);
                             }
                            break;                                                    
                        case "form":
                             if (!hidden)
                             {
                                 HtmlElementConverter.ConvertElement(reader, writer, children);
                                 children.Add("form");
                             }
                             else
                             {
                               HtmlElementConverter.ConvertElement(reader, hiddenWriter, children);
                             }
                            break;
                        case "label":
                            if (!hidden)
                            {
                                LabelElement.ConvertLabel(reader, writer, children);
                                children.Add("label");
                            }
                            else
                            {
                                LabelElement.ConvertLabel(reader, hiddenWriter, children);
                            }
                            break;

                        // InputConverter sets isFileInput by reference. When it comes back true, a
                        // fixed Browse... inline with a lightgrey background, 2pt side margins and
                        // a 1pt outset border is appended after the converter's own output.
                        case "input":
                            if (!hidden)
                            {
                               bool isFileInput = false;
                               InputConverter.Convert(reader, writer, ref isFileInput);
                               if (isFileInput)
                               {
                                    writer.WriteStartElement("fo:inline");
                                    writer.WriteAttributeString("margin-left", "2pt");
                                    writer.WriteAttributeString("margin-right", "2pt");
                                    writer.WriteAttributeString("background", "lightgrey");
                                    writer.WriteAttributeString("border", "1pt lightgrey outset");
                                    writer.WriteString("Browse...");
                                    writer.WriteEndElement();
                               }
                               children.Add("input");
                            }
                            else
                            {
                               // The flag is needed only to satisfy the ref parameter and is never
                               // read, because nothing extra is written for hidden content.
                               bool ignored = false;
                               InputConverter.Convert(reader, hiddenWriter, ref ignored);
                            }
                            break;

                        case "textarea":
                             if (!hidden)
                             {
                                 TextAreaConverter.Convert(reader, writer, children);
                                 children.Add("textarea");
                             }
                             else
                             {
                                 TextAreaConverter.Convert(reader, hiddenWriter, children);
                             }
                            break;
                        #endregion
                    }
                }
                // Runs only when the element had children to read, after the loop has ended; empty
                // elements skip it.
                writer.ResetState();
           }

            // Closes the fo:inline or the block opened at the start; with a container, this is the
            // inner fo:block. For display none nothing was opened, so nothing is closed.
            if (display != "none")
            {
            writer.WriteEndElement();
            }
            
            // The second close, needed only for a container. The call above ended the inner
            // fo:block, and this one ends the fo:block-container.
            if (needsContainer)
            {
                writer.WriteEndElement();
            }
        
            // Balances the PushElement at the start, once every FO element opened for this element
            // has been closed.
            writer.PopElement();
        }
   }
}
