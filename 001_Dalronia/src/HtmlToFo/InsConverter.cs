/*
 * Converts an HTML ins element, read from an XmlReader, into XSL-FO markup on a FoXmlWriter. The
 * element's display value decides the wrapper. Block and list-item give an fo:block, wrapped in an
 * fo:block-container when style or overflow checks ask for one. The value none gives no wrapper,
 * and anything else gives an fo:inline. The id, lang, dir, xml:lang, style and CSS attributes are
 * copied onto that wrapper, with an underline added. Child nodes are then read from the same
 * reader until the ins end tag, and each child element name is dispatched to its own converter,
 * with nested ins elements recursing into this method. When display is none, all child output goes
 * to a throwaway writer whose buffer is never read back. The reader still advances, but that
 * content does not reach the real writer.
 */
namespace Dalronia.HtmlToFo
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Has no fields. The conversion lives in one static method, so nothing carries over between
    /// calls except what the writer itself keeps.
    /// </summary>
    internal class InsConverter
    {
        /// <summary>
        /// Empty constructor. Callers, including the recursive call for nested ins elements, use
        /// the static method without an instance.
        /// </summary>
        public InsConverter()
        {
        }

        /// <summary>
        /// Expects the reader on an ins start tag. It returns with the reader on the matching ins
        /// end tag, or at end of input, or still on the element itself when it is empty. The
        /// caller's own read loop then moves past it. The caller records "ins" in its own list
        /// after this returns, as the nested case below does.
        /// </summary>
        public static void ConvertInlineElement(System.Xml.XmlReader reader, FoXmlWriter writer, System.Collections.ArrayList siblings)
        {
            // Pushed before anything is written, and popped as the last step, so a call that
            // finishes normally leaves the writer's element stack as it found it. An exception
            // from a child converter skips the pop.
            writer.PushElement(reader.Name);

            // Only the block branch can set this, so a hidden or inline ins never opens a
            // container.
            bool useBlockContainer = false;
            // When set, no wrapping FO element is opened and all child content is diverted to the
            // hidden writer built below.
            bool hidden = false;

            // A non-null display taken from the inline style string wins. Only a null result falls
            // through to the helper lookup, which is also given the reader and writer.
            string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
            if (display == null)
            {
                display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
            }
            // Only the exact lowercase string "none" hides. The comparison is ordinal, so "None"
            // would fall through to the inline branch below instead.
            if (display == "none")
            {
                hidden = true;
            }

            string blockValue, inlineValue;

            // Block and list-item produce a block. Every other value reaches the inline branch,
            // including null when neither lookup found a display. The value "none" reaches neither
            // branch, so nothing is opened for it. Example: "list-item" gives fo:block, null gives
            // fo:inline, and "none" gives no element at all.
            if (display == "block" || display == "list-item")
            {
                // Either check alone is enough to switch to a container. Both receive the raw
                // style string plus the reader and writer.
                if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
                {
                    useBlockContainer = true;
                }
                if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
                {
                    useBlockContainer = true;
                }

                // When a container is used, it is the element that receives every attribute
                // written below. The inner fo:block is opened only after them.
                if (useBlockContainer)
                {
                    writer.WriteStartElement("fo:block-container");
                }
                else
                {
                    writer.WriteStartElement("fo:block");
                }

                // Attributes must be written while this start tag is still open, before any nested
                // element or text. That is why all copying happens here, ahead of the child loop.
                blockValue = null;
                blockValue = reader.GetAttribute("id");
                if (blockValue != null)
                {
                    writer.WriteAttributeString("id", blockValue);
                }
                blockValue = reader.GetAttribute("lang");
                if (blockValue != null)
                {
                    // Hyphens become spaces, so lang "en-GB" is written as language "en GB". Only
                    // this attribute is altered; xml:lang is copied verbatim below.
                    blockValue = blockValue.Replace("-", " ");
                    writer.WriteAttributeString("language", blockValue);
                }
                blockValue = reader.GetAttribute("dir");
                if (blockValue != null)
                {
                    writer.WriteAttributeString("dir", blockValue);
                }
                // Copied under its own name alongside the language attribute, so an element
                // carrying both lang and xml:lang gets both on the output.
                blockValue = reader.GetAttribute("xml:lang");
                if (blockValue != null)
                {
                    writer.WriteAttributeString("xml:lang", blockValue);
                }
                blockValue = reader.GetAttribute("style");
                if (blockValue != null)
                {
                    // The StyleAttribute instance is created only for its effect on the writer and
                    // is not kept.
                    new StyleAttribute(writer, blockValue);
                }
                // Runs after the style attribute has been handled, so its writes follow the
                // style's writes on the same element.
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                // The underline is written on every visible block-style ins, after the style and
                // CSS copies, whatever those contain.
                writer.WriteAttributeString("text-decoration", "underline");

                // These two attributes go on the container only, never on a plain block.
                if (useBlockContainer)
                {
                    writer.WriteAttributeString("overflow", "visible");
                    writer.WriteAttributeString("top", "100%");
                }

                // Opening the inner block after the container's attributes puts child content
                // inside a block nested in the container. At the end the block is closed first,
                // then the container.
                if (useBlockContainer)
                {
                    writer.WriteStartElement("fo:block");
                }
            }
            else if (display != "none")
            {
                writer.WriteStartElement("fo:inline");

                // Mirrors the block branch attribute for attribute, but writes onto fo:inline.
                inlineValue = null;
                inlineValue = reader.GetAttribute("id");
                if (inlineValue != null)
                {
                    writer.WriteAttributeString("id", inlineValue);
                }
                inlineValue = reader.GetAttribute("lang");
                if (inlineValue != null)
                {
                    // Same hyphen-to-space rewrite as the block branch, so "fr-CA" becomes "fr
                    // CA".
                    inlineValue = inlineValue.Replace("-", " ");
                    writer.WriteAttributeString("language", inlineValue);
                }
                inlineValue = reader.GetAttribute("dir");
                if (inlineValue != null)
                {
                    writer.WriteAttributeString("dir", inlineValue);
                }
                inlineValue = reader.GetAttribute("xml:lang");
                if (inlineValue != null)
                {
                    writer.WriteAttributeString("xml:lang", inlineValue);
                }
                inlineValue = reader.GetAttribute("style");
                if (inlineValue != null)
                {
                    new StyleAttribute(writer, inlineValue);
                }
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                // Underline is added to every inline ins as well, after the copied style and CSS.
                writer.WriteAttributeString("text-decoration", "underline");
            }

            // Created on every call, even when the element is visible, and it shares the real
            // writer's conversion and render contexts. Its buffer is never read back, so anything
            // sent to it is left out of the output while the reader still moves past it.
            StringWriter hiddenBuffer = new StringWriter();
            FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenBuffer, writer.ConversionContext, writer.RenderContext);
            // Collects one name per visible child in document order, using "text" for text and
            // entities. Each child converter receives the list as it stands before its own name is
            // appended, so it sees only earlier siblings.
            ArrayList children = new ArrayList();

            // Returns the reader to the element node if it was left on an attribute, so
            // IsEmptyElement reports on the ins element itself.
            reader.MoveToElement();

            // For <ins/> there is no content and no end tag. The loop and ResetState are skipped
            // and the reader stays on the empty element, yet the FO element opened above is still
            // closed below.
            if (!reader.IsEmptyElement)
            {
                // Called once per non-empty ins, before any child is read.
                writer.LoadStylesheets(reader);

                // The result is discarded here. Inside the loop the same call feeds PageNumber.
                writer.GetLineNumber(reader);
                // Stops at the first ins end tag, compared case-insensitively, or at end of input.
                // A nested ins is handled by the recursive call, which stops on its own end tag,
                // and the next Read here moves past it. So the end tag that stops this loop
                // belongs to this element.
                while (reader.Read() && !(reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("ins")))
                {
                    // Both writer properties are refreshed from every node read, before that node
                    // is handled.
                    writer.PageNumber = writer.GetLineNumber(reader);
                    writer.Anchor = reader.Name;
                    // ReadString consumes the text run and leaves the reader on the next markup
                    // node. That is why the checks below run in the same pass instead of the loop
                    // moving on. Example: for "abc<b>x</b>", "abc" is written here and the b case
                    // below handles the b element in this same iteration.
                    if (System.Xml.XmlNodeType.CDATA == reader.NodeType || System.Xml.XmlNodeType.Text == reader.NodeType)
                    {
                        if (!hidden)
                        {
                            writer.WriteString(reader.ReadString());
                            children.Add("text");
                        }
                        else
                        {
                            // Hidden text is still consumed, so the reader stays in step with the
                            // visible path.
                            hiddenWriter.WriteString(reader.ReadString());
                        }
                    }
                    // An entity reference only appears here when the reader leaves entities
                    // unexpanded. Its name is decoded by HtmlEntityDecoder and wrapped in an
                    // inline that preserves line feeds, and it counts as a "text" child when
                    // visible.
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
                            hiddenWriter.WriteStartElement("fo:inline");
                            hiddenWriter.WriteAttributeString("linefeed-treatment", "preserve");
                            hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
                            hiddenWriter.WriteEndElement();
                        }
                    }

                    // Needed in addition to the loop condition. When text runs up to the closing
                    // tag, as in "abc</ins>", ReadString leaves the reader on </ins>. Without this
                    // break, the loop's next Read would step past this element's end.
                    if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("ins"))
                    {
                        break;
                    }

                    // Dispatch is on the lowercased local name, without checking node type. Names
                    // with no case are ignored, so an unlisted element's start tag is skipped but
                    // its content is still read and converted by this loop.
                    switch (reader.LocalName.ToLower())
                    {
                        #region ins-children
                        #region Phrase elements
                        // Every case follows one pattern. When visible, the converter writes to
                        // the real writer and the tag name is then appended to children. When
                        // hidden, the same converter writes to the hidden writer and nothing is
                        // appended. The shared reader is handed on, so where the converter stops
                        // reading decides where this loop resumes.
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
                        // A line break inside ins is recorded as "br" like any other visible
                        // child, so later siblings can see it in the list.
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
                        #endregion
                        #region Presentation elements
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
                        #endregion
                        #region Edit elements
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
                        // A nested ins recurses into this method with its own display handling. In
                        // the hidden branch even a visible nested ins writes only to the hidden
                        // writer, and that call makes its own throwaway buffer from the hidden
                        // writer's contexts.
                        case "ins":
                            if (!hidden)
                            {
                                ConvertInlineElement(reader, writer, children);
                                children.Add("ins");
                            }
                            else
                            {
                                ConvertInlineElement(reader, hiddenWriter, children);
                            }
                            break;
                        #endregion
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
                        #region The img element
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

                        #endregion
                        #region Anchors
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
                        #endregion
                        #region Paragraphs
                        case "p":
                            if (!hidden)
                            {
                                ParagraphHandler.Convert(reader, writer, children);
                                children.Add("p");
                            }
                            else
                            {
                                ParagraphHandler.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        #endregion
                        #region Preformatted text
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
                        #endregion
                        #region Division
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
                        #endregion
                        #region Block quotes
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

                        #endregion
                        #region Address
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
                        #endregion
                        #region The hr element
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

                        #endregion
                        #region Tables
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

                        #endregion
                        #region Headings
                        // All six heading levels share one writer method, which is told the level
                        // by the string passed in.
                        case "h1":
                            if (!hidden)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h1", children);
                                children.Add("h1");
                            }
                            else
                            {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children);
                            }
                            break;
                        case "h2":
                            if (!hidden)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h2", children);
                                children.Add("h2");
                            }
                            else
                            {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", children);
                            }
                            break;
                        case "h3":
                            if (!hidden)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h3", children);
                                children.Add("h3");
                            }
                            else
                            {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", children);
                            }
                            break;
                        case "h4":
                            if (!hidden)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h4", children);
                                children.Add("h4");
                            }
                            else
                            {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", children);
                            }
                            break;
                        case "h5":
                            if (!hidden)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h5", children);
                                children.Add("h5");
                            }
                            else
                            {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", children);
                            }
                            break;
                        case "h6":
                            if (!hidden)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h6", children);
                                children.Add("h6");
                            }
                            else
                            {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", children);
                            }
                            break;
                        #endregion
                        #region Lists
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
                        // A list item met directly inside ins is wrapped in its own fo:list-block
                        // on the visible path. The hidden path writes it with no wrapper.
                        case "li":
                            if (!hidden)
                            {
                                writer.WriteStartElement("fo:list-block");
                                ListItemWriter.WriteListItem(reader, writer, true, 0, children);
                                writer.WriteEndElement();
                                children.Add("li");
                            }
                            else
                            {
                                ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children);
                            }
                            break;

                        #endregion
                        #region The SCRIPT element
                        // The script converter is the only one here that is not given the children
                        // list.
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

                        #endregion
                        #region Font Style Elements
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
                        #endregion
                        #region The FORM element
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

                        #endregion
                        #region The LABEL element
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
                        #endregion
                        #region Control types
                        // The converter reports through the ref flag whether a browse button
                        // should follow. The flag starts false, so it stays false unless the
                        // converter sets it.
                        case "input":
                            if (!hidden)
                            {
                                bool isFileInput;
                                isFileInput = false;
                                InputConverter.Convert(reader, writer, ref isFileInput);
                                // When the flag is set, a grey inline reading "Browse..." with 2pt
                                // side margins and an outset border is written right after the
                                // control.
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
                                // On the hidden path the flag is read by nothing and no button is
                                // drawn.
                                bool isFileInput = false;
                                InputConverter.Convert(reader, hiddenWriter, ref isFileInput);
                            }
                            break;

                        #endregion
                        #region The TEXTAREA element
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
                        #endregion
                    }
                }
                // Reached only for a non-empty ins, once the loop has stopped on its end tag or
                // the input has run out.
                writer.ResetState();
            }

            // Closes the fo:inline, the plain fo:block, or, in the container case, the inner
            // fo:block. For none nothing was opened, so nothing is closed. Example: display block
            // with overflow opens a container and then a block, and this closes the block before
            // the container below.
            if (display != "none")
            {
                writer.WriteEndElement();
            }

            // Closes the fo:block-container last, since it was opened first.
            if (useBlockContainer)
            {
                writer.WriteEndElement();
            }

            // Balances the push made before any output, and is the final step on every normal
            // return.
            writer.PopElement();
        }

    }
}
