/*
 * Converts an HTML del element and everything nested inside it into XSL-FO, marking the wrapper
 * with text-decoration line-through. The CSS display value picks the wrapper. block or list-item
 * gives an fo:block, or an fo:block-container around an fo:block when StyleAttribute reports that
 * one is needed. none writes no wrapper, and any other value, including no value, gives an
 * fo:inline. The method then reads child nodes from the shared XmlReader up to the del end tag and
 * hands each known child element to its tag's converter, together with a list of the sibling tags
 * emitted so far. Content of a display:none del is still read through, so the reader moves past
 * it, but it goes to a separate scratch writer.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;

namespace Dalronia.HtmlToFo
{

    /// <summary>
    /// Holds only the static routine below; the constructor does nothing, so callers use
    /// ConvertDelElement directly without an instance.
    /// </summary>
    internal class DelElementConverter
    {

        public DelElementConverter()
        {
        }



        /// <summary>
        /// Expects the reader on a del start tag. It returns with the reader on the matching end
        /// tag, at end of input, or still on the start tag when the element is empty. It recurses
        /// for nested del elements. Each call consumes its own closing tag, so an outer call never
        /// mistakes an inner &lt;/del&gt; for its own end.
        /// </summary>
        public static void ConvertDelElement(System.Xml.XmlReader reader, FoXmlWriter writer, System.Collections.ArrayList parentElements)
        {
            // Pushed here and popped as the very last step, so writer's element stack brackets
            // exactly this del's output whichever display branch runs.
            writer.PushElement(reader.Name);
            // Set only inside the block branch. It therefore stays false for inline and hidden
            // elements, and the extra close at the end fires only when a block-container was
            // really opened.
            bool useBlockContainer = false;
            bool hidden = false;
            // A display property inside the inline style attribute wins, so style="color:red;
            // display:block" yields block. Only when the style has no display does
            // HtmlElementHelpers.GetAttributeValue get asked. The result may still be null, and
            // the branches below treat null like inline.
            string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
            if (display == null)
                display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
            // display:none writes no wrapper and routes all content to the scratch writer. The
            // children are still read so that the reader ends up past them.
            if (display == "none")
                hidden = true;

            // list-item is treated exactly like block here; no list markup is produced, only a
            // block wrapper.
            if (display == "block" || display == "list-item")
            {
                // Either test alone is enough to switch the wrapper to an fo:block-container; both
                // read the raw style attribute again rather than the display value found above.
                if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
                    useBlockContainer = true;
                if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
                    useBlockContainer = true;
                if (useBlockContainer)
                    writer.WriteStartElement("fo:block-container");
                else
                    writer.WriteStartElement("fo:block");
                // Attributes must follow the start element before any child content is written,
                // because XML writers accept attributes only while the start tag is still open.
                string value = null;
                value = reader.GetAttribute("id");
                if (value != null)
                    writer.WriteAttributeString("id", value);
                value = reader.GetAttribute("lang");
                if (value != null)
                {
                    // Hyphens become spaces before the value is written as language, so
                    // lang="en-US" is emitted as language="en US".
                    value = value.Replace("-", " ");
                    writer.WriteAttributeString("language", value);
                }
                value = reader.GetAttribute("dir");
                if (value != null)
                    writer.WriteAttributeString("dir", value);
                // xml:lang is copied unchanged and separately from the converted lang above, so an
                // element carrying both yields both attributes.
                value = reader.GetAttribute("xml:lang");
                if (value != null)
                    writer.WriteAttributeString("xml:lang", value);
                value = reader.GetAttribute("style");
                // The StyleAttribute object is created only for what its constructor writes to
                // writer; the instance itself is not kept.
                if (value != null)
                    new StyleAttribute(writer, value);
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                // The strike-through is written after the style-derived and CSS attributes in this
                // branch and again in the inline branch. Every visible del, block or inline,
                // carries it.
                writer.WriteAttributeString("text-decoration", "line-through");
                // A block-container gets overflow visible and top of 100%, then an inner fo:block
                // that receives the content, since in XSL-FO an fo:block-container holds blocks
                // rather than text directly.
                if (useBlockContainer)
                {
                    writer.WriteAttributeString("overflow", "visible");
                    writer.WriteAttributeString("top", "100%");
                }
                // This opens a second level, so a container del has two elements to close at the
                // end, inner block first.
                if (useBlockContainer)
                    writer.WriteStartElement("fo:block");
            }
            else
            if (display != "none")
            {
                // Reached for display inline, for any other non-none value, and when no display
                // was found at all. It copies the same attributes as the block branch, without the
                // container-only ones.
                writer.WriteStartElement("fo:inline");
                string inlineValue = null;
                inlineValue = reader.GetAttribute("id");
                if (inlineValue != null)
                    writer.WriteAttributeString("id", inlineValue);
                inlineValue = reader.GetAttribute("lang");
                if (inlineValue != null)
                {
                    inlineValue = inlineValue.Replace("-", " ");
                    writer.WriteAttributeString("language", inlineValue);
                }
                inlineValue = reader.GetAttribute("dir");
                if (inlineValue != null)
                    writer.WriteAttributeString("dir", inlineValue);
                inlineValue = reader.GetAttribute("xml:lang");
                if (inlineValue != null)
                    writer.WriteAttributeString("xml:lang", inlineValue);
                inlineValue = reader.GetAttribute("style");
                if (inlineValue != null)
                    new StyleAttribute(writer, inlineValue);
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                writer.WriteAttributeString("text-decoration", "line-through");
            }
            // The scratch writer shares writer's conversion and render contexts, so child
            // converters run as usual. Nothing in this method copies hiddenBuffer into writer, so
            // hidden content does not reach the result.
            System.IO.StringWriter hiddenBuffer = new System.IO.StringWriter();
            FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenBuffer, writer.ConversionContext, writer.RenderContext);
            // Records, in order, the tags emitted so far inside this del. Each converter receives
            // the list before its own tag is added. For <del><em>a</em><b>c</b></del>, the b
            // converter sees em, and afterwards the list holds em and b. Hidden content adds
            // nothing.
            System.Collections.ArrayList children = new System.Collections.ArrayList();
            // Brings the reader back to the element node from any attribute it may sit on, since
            // IsEmptyElement is only meaningful there.
            reader.MoveToElement();
            // For an empty <del/> the stylesheet loading, the read loop and ResetState are all
            // skipped. The wrapper opened above is still closed below.
            if (!reader.IsEmptyElement)
            {
                // Runs once per non-empty del, before its first child node is read.
                writer.LoadStylesheets(reader);
                writer.GetLineNumber(reader);
                // The loop stops on a del end tag, compared by lower-cased local name so </DEL>
                // also ends it, or when Read reports end of input. Nested del elements cannot stop
                // it early, because the recursive call below reads through to their own closing
                // tag.
                while (reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.ToLower().Equals("del")))
                {
                    // PageNumber and Anchor are refreshed from every node before it is handled.
                    // Anchor takes the node's qualified name, which is empty for text nodes.
                    writer.PageNumber = writer.GetLineNumber(reader);
                    writer.Anchor = reader.Name;

                    // ReadString consumes all adjacent text and CDATA and leaves the reader on the
                    // next markup node. That is why the checks below are separate ifs rather than
                    // else branches, so the same node is handled in this pass. For "abc<b>x</b>",
                    // this branch writes abc and the switch then converts b in the same iteration.
                    if (System.Xml.XmlNodeType.CDATA == reader.NodeType || System.Xml.XmlNodeType.Text == reader.NodeType)
                    {
                        // A merged run of text counts as one "text" entry in children, however
                        // many text and CDATA nodes ReadString joined.
                        if (!hidden)
                        {
                            writer.WriteString(reader.ReadString());
                            children.Add("text");
                        }
                        else
                            hiddenWriter.WriteString(reader.ReadString());
                    }

                    // Entity references appear only when the reader leaves entities unexpanded.
                    // The entity name is decoded by HtmlEntityDecoder and wrapped in an inline
                    // that preserves line feeds.
                    if (System.Xml.XmlNodeType.EntityReference == reader.NodeType)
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
                            // Same markup as the visible branch but sent to hiddenWriter, and no
                            // "text" entry is recorded.
                            hiddenWriter.WriteStartElement("fo:inline");
                            hiddenWriter.WriteAttributeString("linefeed-treatment", "preserve");
                            hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
                            hiddenWriter.WriteEndElement();
                        }
                    }

                    // Needed because ReadString above may already have stepped onto the closing
                    // del. Without this check that end tag would reach the switch, match the del
                    // case and start a new conversion.
                    if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("del"))
                        break;
                    // Dispatches on the lower-cased local name, so tags match in any letter case.
                    // Each visible case writes through writer and then records its tag in
                    // children. Each hidden case sends the same converter to hiddenWriter and
                    // records nothing. Unlisted names, and nodes with an empty local name such as
                    // whitespace or comments, produce no output.
                    switch (reader.LocalName.ToLower())
                    {
                        case "abbr":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.ElementConverter.ConvertElement(reader, writer, children);
                                children.Add("abbr");
                                break;
                            }
                            Dalronia.HtmlToFo.ElementConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "acronym":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.ElementConverter2.ConvertElement(reader, writer, children);
                                children.Add("acronym");
                                break;
                            }
                            Dalronia.HtmlToFo.ElementConverter2.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "br":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BrConverter.Convert(reader, writer, children);
                                children.Add("br");
                                break;
                            }
                            Dalronia.HtmlToFo.BrConverter.Convert(reader, hiddenWriter, children);
                            break;
                        case "cite":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.CiteConverter.WriteCite(reader, writer, children);
                                children.Add("cite");
                                break;
                            }
                            Dalronia.HtmlToFo.CiteConverter.WriteCite(reader, hiddenWriter, children);
                            break;
                        case "code":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.ElementConverter3.Convert(reader, writer, children);
                                children.Add("code");
                                break;
                            }
                            Dalronia.HtmlToFo.ElementConverter3.Convert(reader, hiddenWriter, children);
                            break;
                        case "dfn":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.FoElementWriter.WriteElement(reader, writer, children);
                                children.Add("dfn");
                                break;
                            }
                            Dalronia.HtmlToFo.FoElementWriter.WriteElement(reader, hiddenWriter, children);
                            break;
                        case "em":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.InlineTextConverter.ConvertElement(reader, writer, children);
                                children.Add("em");
                                break;
                            }
                            Dalronia.HtmlToFo.InlineTextConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "kbd":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.KbdElement.ConvertKbd(reader, writer, children);
                                children.Add("kbd");
                                break;
                            }
                            Dalronia.HtmlToFo.KbdElement.ConvertKbd(reader, hiddenWriter, children);
                            break;
                        case "q":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.HtmlToFoConverter.ConvertElement(reader, writer, children);
                                children.Add("q");
                                break;
                            }
                            Dalronia.HtmlToFo.HtmlToFoConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "samp":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.ElementConverter4.ConvertElement(reader, writer, children);
                                children.Add("samp");
                                break;
                            }
                            Dalronia.HtmlToFo.ElementConverter4.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "span":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.StyledElementConverter.ConvertElement(reader, writer, children);
                                children.Add("span");
                                break;
                            }
                            Dalronia.HtmlToFo.StyledElementConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "strong":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BlockElementConverter.Convert(reader, writer, children);
                                children.Add("strong");
                                break;
                            }
                            Dalronia.HtmlToFo.BlockElementConverter.Convert(reader, hiddenWriter, children);
                            break;
                        case "var":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.ElementConverter5.Convert(reader, writer, children);
                                children.Add("var");
                                break;
                            }
                            Dalronia.HtmlToFo.ElementConverter5.Convert(reader, hiddenWriter, children);
                            break;
                        case "b":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BoldElementConverter.ConvertElement(reader, writer, children);
                                children.Add("b");
                                break;
                            }
                            Dalronia.HtmlToFo.BoldElementConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "big":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.ElementConverter6.ConvertElement(reader, writer, children);
                                children.Add("big");
                                break;
                            }
                            Dalronia.HtmlToFo.ElementConverter6.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "i":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BlockElementConverter2.Convert(reader, writer, children);
                                children.Add("i");
                                break;
                            }
                            Dalronia.HtmlToFo.BlockElementConverter2.Convert(reader, hiddenWriter, children);
                            break;
                        case "small":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.SmallElement.Convert(reader, writer, children);
                                children.Add("small");
                                break;
                            }
                            Dalronia.HtmlToFo.SmallElement.Convert(reader, hiddenWriter, children);
                            break;
                        case "sub":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.SubscriptConverter.ConvertElement(reader, writer, children);
                                children.Add("sub");
                                break;
                            }
                            Dalronia.HtmlToFo.SubscriptConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "sup":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.SuperscriptConverter.ConvertElement(reader, writer, children);
                                children.Add("sup");
                                break;
                            }
                            Dalronia.HtmlToFo.SuperscriptConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "tt":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.TeletypeConverter.RenderTeletype(reader, writer, children);
                                children.Add("tt");
                                break;
                            }
                            Dalronia.HtmlToFo.TeletypeConverter.RenderTeletype(reader, hiddenWriter, children);
                            break;
                        // A nested del gets its own display handling and its own scratch writer.
                        // When this del is hidden, the child writes into this hiddenWriter, so its
                        // output stays out of the result whatever its own display says.
                        case "del":
                            if (!hidden)
                            {
                                ConvertDelElement(reader, writer, children);
                                children.Add("del");
                                break;
                            }
                            ConvertDelElement(reader, hiddenWriter, children);
                            break;
                        case "ins":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.InsConverter.ConvertInlineElement(reader, writer, children);
                                children.Add("ins");
                                break;
                            }
                            Dalronia.HtmlToFo.InsConverter.ConvertInlineElement(reader, hiddenWriter, children);
                            break;
                        case "bdo":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BdoConverter.ConvertBdo(reader, writer, children);
                                children.Add("bdo");
                                break;
                            }
                            Dalronia.HtmlToFo.BdoConverter.ConvertBdo(reader, hiddenWriter, children);
                            break;
                        case "img":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.ImageConverter.Convert(reader, writer, children);
                                children.Add("img");
                                break;
                            }
                            Dalronia.HtmlToFo.ImageConverter.Convert(reader, hiddenWriter, children);
                            break;
                        case "a":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.AnchorConverter.Convert(reader, writer, children);
                                children.Add("a");
                                break;
                            }
                            Dalronia.HtmlToFo.AnchorConverter.Convert(reader, hiddenWriter, children);
                            break;
                        case "p":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.ParagraphHandler.Convert(reader, writer, children);
                                children.Add("p");
                                break;
                            }
                            Dalronia.HtmlToFo.ParagraphHandler.Convert(reader, hiddenWriter, children);
                            break;
                        case "pre":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BlockConverter.ConvertElement(reader, writer, children);
                                children.Add("pre");
                                break;
                            }
                            Dalronia.HtmlToFo.BlockConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "div":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.DivConverter.RenderBlock(reader, writer, children);
                                children.Add("div");
                                break;
                            }
                            Dalronia.HtmlToFo.DivConverter.RenderBlock(reader, hiddenWriter, children);
                            break;
                        case "blockquote":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BlockConverter2.ConvertBlock(reader, writer, children);
                                children.Add("blockquote");
                                break;
                            }
                            Dalronia.HtmlToFo.BlockConverter2.ConvertBlock(reader, hiddenWriter, children);
                            break;
                        case "address":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.AddressConverter.ConvertElement(reader, writer, children);
                                children.Add("address");
                                break;
                            }
                            Dalronia.HtmlToFo.AddressConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "hr":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children);
                                children.Add("hr");
                                break;
                            }
                            Dalronia.HtmlToFo.HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children);
                            break;
                        case "table":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.TableConverter.ConvertElement(reader, writer, children);
                                children.Add("table");
                                break;
                            }
                            Dalronia.HtmlToFo.TableConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        // All six heading levels share one writer method and differ only in the
                        // level string passed to it.
                        case "h1":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h1", children);
                                children.Add("h1");
                                break;
                            }
                            Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children);
                            break;
                        case "h2":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h2", children);
                                children.Add("h2");
                                break;
                            }
                            Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", children);
                            break;
                        case "h3":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h3", children);
                                children.Add("h3");
                                break;
                            }
                            Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", children);
                            break;
                        case "h4":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h4", children);
                                children.Add("h4");
                                break;
                            }
                            Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", children);
                            break;
                        case "h5":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h5", children);
                                children.Add("h5");
                                break;
                            }
                            Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", children);
                            break;
                        case "h6":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h6", children);
                                children.Add("h6");
                                break;
                            }
                            Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", children);
                            break;
                        case "ol":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.OrderedListHandler.Convert(reader, writer, children);
                                children.Add("ol");
                                break;
                            }
                            Dalronia.HtmlToFo.OrderedListHandler.Convert(reader, hiddenWriter, children);
                            break;
                        case "ul":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.UnorderedListConverter.RenderUnorderedList(reader, writer, children);
                                children.Add("ul");
                                break;
                            }
                            Dalronia.HtmlToFo.UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children);
                            break;
                        case "dl":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.DefinitionListConverter.RenderDefinitionList(reader, writer, children);
                                children.Add("dl");
                                break;
                            }
                            Dalronia.HtmlToFo.DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
                            break;
                        // A bare li outside a list gets its own fo:list-block when visible, since
                        // an XSL-FO list item must sit inside a list block. The hidden path skips
                        // that wrapper.
                        case "li":
                            if (!hidden)
                            {
                                writer.WriteStartElement("fo:list-block");
                                Dalronia.HtmlToFo.ListItemWriter.WriteListItem(reader, writer, true, 0, children);
                                writer.WriteEndElement();
                                children.Add("li");
                                break;
                            }
                            Dalronia.HtmlToFo.ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children);
                            break;
                        // The script converter takes no sibling list, but a visible script is
                        // still recorded so that later siblings see it.
                        case "script":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.ScriptConverter.ConvertScript(reader, writer);
                                children.Add("script");
                                break;
                            }
                            Dalronia.HtmlToFo.ScriptConverter.ConvertScript(reader, hiddenWriter);
                            break;
                        case "font":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.FontConverter.Convert(reader, writer, children);
                                children.Add("font");
                                break;
                            }
                            Dalronia.HtmlToFo.FontConverter.Convert(reader, hiddenWriter, children);
                            break;
                        case "form":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.HtmlElementConverter.ConvertElement(reader, writer, children);
                                children.Add("form");
                                break;
                            }
                            Dalronia.HtmlToFo.HtmlElementConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "label":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.LabelElement.ConvertLabel(reader, writer, children);
                                children.Add("label");
                                break;
                            }
                            Dalronia.HtmlToFo.LabelElement.ConvertLabel(reader, hiddenWriter, children);
                            break;
                        case "input":
                            if (!hidden)
                            {
                                // When InputConverter sets hasFileButton, a light grey outset
                                // inline reading Browse... with small side margins is written
                                // straight after the control. The hidden path discards the flag.
                                bool hasFileButton = false;
                                Dalronia.HtmlToFo.InputConverter.Convert(reader, writer, ref hasFileButton);
                                if (hasFileButton)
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
                                break;
                            }
                            bool hiddenFileButton = false;
                            Dalronia.HtmlToFo.InputConverter.Convert(reader, hiddenWriter, ref hiddenFileButton);
                            break;
                        case "textarea":
                            if (!hidden)
                            {
                                Dalronia.HtmlToFo.TextAreaConverter.Convert(reader, writer, children);
                                children.Add("textarea");
                                break;
                            }
                            Dalronia.HtmlToFo.TextAreaConverter.Convert(reader, hiddenWriter, children);
                            break;
                    }
                }
                // ResetState runs only after a non-empty del has been read through, never for an
                // empty element.
                writer.ResetState();
            }
            // Closes the innermost element opened above: the fo:block, whether it sits inside a
            // container or not, or the fo:inline. Nothing was opened for display:none, so nothing
            // is closed.
            if (display != "none")
                writer.WriteEndElement();
            // Closes the fo:block-container when one was opened. This must come after the inner
            // close to keep the nesting balanced.
            if (useBlockContainer)
                writer.WriteEndElement();
            // Balances the PushElement at the top on every path that returns normally.
            writer.PopElement();
        }
    }
}
