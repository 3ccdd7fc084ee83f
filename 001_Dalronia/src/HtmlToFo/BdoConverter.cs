/*
 * Converts an HTML bdo element into XSL-FO, read from an XmlReader and written through an
 * FoXmlWriter. The bdo's display value picks the wrapper: a block or block-container for block and
 * list-item, an inline for other values, or nothing for none. Inside the wrapper an
 * fo:bidi-override forces the dir direction. The method then reads the bdo's content node by node
 * until its end tag, passing each known child element to the matching converter with the shared
 * children list. It calls itself for nested bdo elements. Content of a display:none bdo is still
 * read, but it goes to a separate in-memory writer instead of the output.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.IO;


namespace Dalronia.HtmlToFo {
    /// <summary>
    /// Holds only the static ConvertBdo method, which needs no instance state. The public
    /// constructor does nothing.
    /// </summary>
    internal class BdoConverter {
        public BdoConverter() {
        }


        /// <summary> 
        ///  This method will take the BDO tag and will extract the attributes etc and
        ///  will write the equivalent XSLFO tags to create the BDO effect.
        /// </summary>
        /// <param name="reader">Represents the XmlReader Object</param>
        /// <param name="writer">The FoXmlWriter object that will be used for writing out tags</param> 
        /// <param name="testItems">Not used by this method</param> 
        /// <seealso cref="FoXmlWriter"/>
        public static void ConvertBdo(XmlReader reader, FoXmlWriter writer, ArrayList testItems) {
            // Pushes the element name on the writer's element stack. The matching PopElement is at
            // the very end of the method, and there is no early return, so the push and pop stay
            // paired whenever the method finishes normally.
            writer.PushElement(reader.Name);
            // Set to true below when the style calls for a block container or has overflow. It
            // decides the outer element and the extra container attributes.
            bool useContainer = false;
            // When true, all content is routed to the in-memory writer and no wrapper elements are
            // opened or closed.
            bool hidden = false;
            // Display is looked up first as the display property inside the style attribute, and
            // only if that gives null through HtmlElementHelpers.GetAttributeValue. A bdo with
            // neither gives null, which is neither block nor none, so it takes the inline branch.
            string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
            if (display == null) {
                display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
            }
            // Only the exact lowercase string none hides the element. Any other value, including
            // null, leaves the content visible.
            if (display == "none") {
                hidden = true;
            }

            // Block and list-item are handled alike. Both produce a block-level wrapper that can
            // carry id, language, style and CSS attributes.
            if (display == "block" || display == "list-item") {
                // Either the style check or the overflow check is enough to switch to
                // fo:block-container. Both receive the raw style string together with the reader
                // and writer.
                if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer)) {
                    useContainer = true;
                }
                if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer)) {
                    useContainer = true;
                }
                // The element opened here is closed by the first of the two WriteEndElement calls
                // after the loop. The second one closes the fo:bidi-override opened below.
                if (useContainer) {
                    writer.WriteStartElement("fo:block-container");
                } else {
                    writer.WriteStartElement("fo:block");
                }
                string blockAttribute = null;
                // The same local variable is reused for each attribute in turn. Each attribute is
                // written only when the reader returns a non-null value.
                blockAttribute = reader.GetAttribute("id");
                if (blockAttribute != null) {
                    writer.WriteAttributeString("id", blockAttribute);
                }
                blockAttribute = reader.GetAttribute("lang");
                if (blockAttribute != null) {
                    // Hyphens become spaces before the value is written as the language attribute.
                    // For example, lang="en-US" is written as language="en US".
                    blockAttribute = blockAttribute.Replace("-", " ");
                    writer.WriteAttributeString("language", blockAttribute);
                }
                blockAttribute = reader.GetAttribute("dir");
                if (blockAttribute != null) {
                    // The dir value is copied unchanged as a dir attribute on the outer block. It
                    // is also used again below as the direction of the bidi-override.
                    writer.WriteAttributeString("dir", blockAttribute);
                }
                blockAttribute = reader.GetAttribute("xml:lang");
                if (blockAttribute != null) {
                    // xml:lang is copied verbatim, unlike lang, which is rewritten into the
                    // language attribute.
                    writer.WriteAttributeString("xml:lang", blockAttribute);
                }
                blockAttribute = reader.GetAttribute("style");
                if (blockAttribute != null) {
                    // The instance is not kept. Only what its constructor does with the writer and
                    // the raw style string has any effect.
                    new StyleAttribute(writer, blockAttribute);
                }
                // Runs after the style attribute has been handled. Attributes from both sources
                // therefore end up on the same start element.
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                if (useContainer) {
                    // These two attributes are written only on the block-container variant. They
                    // come after all attributes taken from the HTML element.
                    writer.WriteAttributeString("overflow", "visible");
                    writer.WriteAttributeString("top", "100%");
                }
                // Nested inside the block so the whole bdo content is wrapped. unicode-bidi set to
                // bidi-override makes the characters display in the given direction regardless of
                // their own directionality.
                writer.WriteStartElement("fo:bidi-override");
                writer.WriteAttributeString("unicode-bidi", "bidi-override");
                blockAttribute = reader.GetAttribute("dir");
                if (blockAttribute != null) {
                    // Without a dir attribute the bidi-override is written with no direction of
                    // its own.
                    writer.WriteAttributeString("direction", blockAttribute);
                }
            } else {
                // Reached for inline and any other non-block display, including null. For none
                // nothing is opened here, which matches the closing test after the loop.
                if (display != "none") {
                    writer.WriteStartElement("fo:inline");
                    string inlineAttribute = null;
                    inlineAttribute = reader.GetAttribute("id");
                    if (inlineAttribute != null) {
                        writer.WriteAttributeString("id", inlineAttribute);
                    }
                    inlineAttribute = reader.GetAttribute("lang");
                    if (inlineAttribute != null) {
                        // Same hyphen-to-space rewrite as in the block branch. For example,
                        // lang="ar-EG" becomes language="ar EG".
                        inlineAttribute = inlineAttribute.Replace("-", " ");
                        writer.WriteAttributeString("language", inlineAttribute);
                    }
                    inlineAttribute = reader.GetAttribute("dir");
                    if (inlineAttribute != null) {
                        writer.WriteAttributeString("dir", inlineAttribute);
                    }
                    inlineAttribute = reader.GetAttribute("xml:lang");
                    if (inlineAttribute != null) {
                        writer.WriteAttributeString("xml:lang", inlineAttribute);
                    }
                    inlineAttribute = reader.GetAttribute("style");
                    if (inlineAttribute != null) {
                        new StyleAttribute(writer, inlineAttribute);
                    }
                    // The inline wrapper gets the same attribute handling as the block branch,
                    // without the container choice and its extra attributes.
                    HtmlElementHelpers.CopyCssAttributes(reader, writer);
                    // As in the block branch, the bidi-override is opened inside the wrapper, and
                    // both are closed together after the loop.
                    writer.WriteStartElement("fo:bidi-override");
                    writer.WriteAttributeString("unicode-bidi", "bidi-override");
                    inlineAttribute = reader.GetAttribute("dir");
                    if (inlineAttribute != null) {
                        writer.WriteAttributeString("direction", inlineAttribute);
                    }
                }
            }
            // Hidden content is still passed through the same converters so the reader moves past
            // each child exactly as in the visible case. The output lands in this in-memory buffer
            // instead of the main output.
            StringWriter hiddenBuffer = new StringWriter();
            // The hidden writer shares the main writer's ConversionContext and RenderContext, so
            // child converters see the same conversion settings whichever writer they get.
            FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenBuffer, writer.ConversionContext, writer.RenderContext);
            // Records the names of children written to the visible writer. The same list is passed
            // into each child converter, and hidden children are not added.
            ArrayList children = new ArrayList();
            // Moves the reader from any attribute node back to the bdo element itself, so
            // IsEmptyElement below reports on the element rather than on an attribute.
            reader.MoveToElement();
            // A self-closing bdo has no content and no end tag. It skips the loop and ResetState,
            // but its wrapper elements are still closed below.
            if (!reader.IsEmptyElement) {
                writer.LoadStylesheets(reader);
                writer.GetLineNumber(reader);
                // Reads until an end element whose local name, compared case-insensitively, is
                // bdo. End tags of nested bdo elements are consumed by the recursive call, so they
                // do not stop this loop early.
                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.ToLower().Equals("bdo"))) {
                    // These writer properties are refreshed for every node visited, before any
                    // content is written for it.
                    writer.PageNumber = writer.GetLineNumber(reader);
                    writer.Anchor = reader.Name;
                    // ReadString joins the text content and leaves the reader on the next node.
                    // That node can be a child start tag or the closing bdo, which is why the
                    // checks below run in the same pass.
                    if (XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType) {
                        if (!hidden) {
                            writer.WriteString(reader.ReadString());
                            children.Add("text");
                        } else {
                            hiddenWriter.WriteString(reader.ReadString());
                        }
                    }
                    // An unexpanded entity reference is decoded from its name and wrapped in its
                    // own fo:inline with linefeed-treatment preserve. Visible entities count as
                    // text in the children list.
                    if (XmlNodeType.EntityReference == reader.NodeType) {
                        if (!hidden) {
                            writer.WriteStartElement("fo:inline");
                            writer.WriteAttributeString("linefeed-treatment", "preserve");
                            writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
                            writer.WriteEndElement();
                            children.Add("text");
                        } else {
                            hiddenWriter.WriteStartElement("fo:inline");
                            hiddenWriter.WriteAttributeString("linefeed-treatment", "preserve");
                            hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
                            hiddenWriter.WriteEndElement();
                        }
                    }
                    // Needed because ReadString can leave the reader on the closing bdo tag.
                    // Without this check the next Read in the loop condition would step past that
                    // tag and continue into the content that follows the bdo.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("bdo")) {
                        break;
                    }
                    // Dispatches on the lowercased local name. Each case calls a converter with
                    // either the real writer or the hidden writer, and adds the tag name to
                    // children only when visible. Names not listed are skipped, and the loop then
                    // reads into their content, so their text still comes out as plain text.
                    switch (reader.LocalName.ToLower()) {
                        case "abbr":
                            if (!hidden) {
                                ElementConverter.ConvertElement(reader, writer, children);
                                children.Add("abbr");
                            }
                            else {
                                ElementConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "acronym":
                            if (!hidden) {
                                ElementConverter2.ConvertElement(reader, writer, children);
                                children.Add("acronym");
                            }
                            else {
                                ElementConverter2.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "br":
                            if (!hidden) {
                                // Like the other cases, br receives the shared children list
                                // before its own name is added to it.
                                BrConverter.Convert(reader, writer, children);
                                children.Add("br");
                            }
                            else {
                                BrConverter.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "cite":
                            if (!hidden) {
                                CiteConverter.WriteCite(reader, writer, children);
                                children.Add("cite");
                            }
                            else {
                                CiteConverter.WriteCite(reader, hiddenWriter, children);
                            }
                            break;
                        case "code":
                            if (!hidden) {
                                ElementConverter3.Convert(reader, writer, children);
                                children.Add("code");
                            }
                            else {
                                ElementConverter3.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "dfn":
                            if (!hidden) {
                                FoElementWriter.WriteElement(reader, writer, children);
                                children.Add("dfn");
                            }
                            else {
                                FoElementWriter.WriteElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "em":
                            if (!hidden) {
                                InlineTextConverter.ConvertElement(reader, writer, children);
                                children.Add("em");
                            }
                            else {
                                InlineTextConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "kbd":
                            if (!hidden) {
                                KbdElement.ConvertKbd(reader, writer, children);
                                children.Add("kbd");
                            }
                            else {
                                KbdElement.ConvertKbd(reader, hiddenWriter, children);
                            }
                            break;
                        case "q":
                            if (!hidden) {
                                HtmlToFoConverter.ConvertElement(reader, writer, children);
                                children.Add("q");
                            }
                            else {
                                HtmlToFoConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "samp":
                            if (!hidden) {
                                ElementConverter4.ConvertElement(reader, writer, children);
                                children.Add("samp");
                            }
                            else {
                                ElementConverter4.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "span":
                            if (!hidden) {
                                StyledElementConverter.ConvertElement(reader, writer, children);
                                children.Add("span");
                            }
                            else {
                                StyledElementConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "strong":
                            if (!hidden) {
                                BlockElementConverter.Convert(reader, writer, children);
                                children.Add("strong");
                            }
                            else {
                                BlockElementConverter.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "var":
                            if (!hidden) {
                                ElementConverter5.Convert(reader, writer, children);
                                children.Add("var");
                            }
                            else {
                                ElementConverter5.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "b":
                            if (!hidden) {
                                BoldElementConverter.ConvertElement(reader, writer, children);
                                children.Add("b");
                            }
                            else {
                                BoldElementConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "big":
                            if (!hidden) {
                                ElementConverter6.ConvertElement(reader, writer, children);
                                children.Add("big");
                            }
                            else {
                                ElementConverter6.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "i":
                            if (!hidden) {
                                BlockElementConverter2.Convert(reader, writer, children);
                                children.Add("i");
                            }
                            else {
                                BlockElementConverter2.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "small":
                            if (!hidden) {
                                SmallElement.Convert(reader, writer, children);
                                children.Add("small");
                            }
                            else {
                                SmallElement.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "sub":
                            if (!hidden) {
                                SubscriptConverter.ConvertElement(reader, writer, children);
                                children.Add("sub");
                            }
                            else {
                                SubscriptConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "sup":
                            if (!hidden) {
                                SuperscriptConverter.ConvertElement(reader, writer, children);
                                children.Add("sup");
                            }
                            else {
                                SuperscriptConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "tt":
                            if (!hidden) {
                                TeletypeConverter.RenderTeletype(reader, writer, children);
                                children.Add("tt");
                            }
                            else {
                                TeletypeConverter.RenderTeletype(reader, hiddenWriter, children);
                            }
                            break;
                        case "del":
                            if (!hidden) {
                                DelElementConverter.ConvertDelElement(reader, writer, children);
                                children.Add("del");
                            }
                            else {
                                DelElementConverter.ConvertDelElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "ins":
                            if (!hidden) {
                                InsConverter.ConvertInlineElement(reader, writer, children);
                                children.Add("ins");
                            }
                            else {
                                InsConverter.ConvertInlineElement(reader, hiddenWriter, children);
                            }
                            break;
                        // A nested bdo is handled by calling this method again. That call reads
                        // its own display and dir, writes its own wrapper, and returns after
                        // consuming its closing tag. Under a hidden parent it writes into this
                        // call's hidden writer.
                        case "bdo":
                            if (!hidden) {
                                ConvertBdo(reader, writer, children);
                                children.Add("bdo");
                            }
                            else {
                                ConvertBdo(reader, hiddenWriter, children);
                            }
                            break;
                        case "img":
                            if (!hidden) {
                                ImageConverter.Convert(reader, writer, children);
                                children.Add("img");
                            }
                            else {
                                ImageConverter.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "a":
                            if (!hidden) {
                                AnchorConverter.Convert(reader, writer, children);
                                children.Add("a");
                            }
                            else {
                                AnchorConverter.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "p":
                            if (!hidden) {
                                ParagraphHandler.Convert(reader, writer, children);
                                children.Add("p");
                            }
                            else {
                                ParagraphHandler.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "pre":
                            if (!hidden) {
                                BlockConverter.ConvertElement(reader, writer, children);
                                children.Add("pre");
                            }
                            else {
                                BlockConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "div":
                            if (!hidden) {
                                DivConverter.RenderBlock(reader, writer, children);
                                children.Add("div");
                            }
                            else {
                                DivConverter.RenderBlock(reader, hiddenWriter, children);
                            }
                            break;
                        case "blockquote":
                            if (!hidden) {
                                BlockConverter2.ConvertBlock(reader, writer, children);
                                children.Add("blockquote");
                            }
                            else {
                                BlockConverter2.ConvertBlock(reader, hiddenWriter, children);
                            }
                            break;
                        case "address":
                            if (!hidden) {
                                AddressConverter.ConvertElement(reader, writer, children);
                                children.Add("address");
                            }
                            else {
                                AddressConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "hr":
                            if (!hidden) {
                                HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children);
                                children.Add("hr");
                            }
                            else {
                                HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children);
                            }
                            break;
                        case "table":
                            if (!hidden) {
                                TableConverter.ConvertElement(reader, writer, children);
                                children.Add("table");
                            }
                            else {
                                TableConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "h1":
                            if (!hidden) {
                                // All six heading levels go to the same writer method, each
                                // passing its own tag name as an argument.
                                BlockElementWriter.WriteBlockElement(reader, writer, "h1", children);
                                children.Add("h1");
                            }
                            else {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children);
                            }
                            break;
                        case "h2":
                            if (!hidden) {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h2", children);
                                children.Add("h2");
                            }
                            else {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", children);
                            }
                            break;
                        case "h3":
                            if (!hidden) {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h3", children);
                                children.Add("h3");
                            }
                            else {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", children);
                            }
                            break;
                        case "h4":
                            if (!hidden) {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h4", children);
                                children.Add("h4");
                            }
                            else {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", children);
                            }
                            break;
                        case "h5":
                            if (!hidden) {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h5", children);
                                children.Add("h5");
                            }
                            else {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", children);
                            }
                            break;
                        case "h6":
                            if (!hidden) {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h6", children);
                                children.Add("h6");
                            }
                            else {
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", children);
                            }
                            break;
                        case "ol":
                            if (!hidden) {
                                OrderedListHandler.Convert(reader, writer, children);
                                children.Add("ol");
                            }
                            else {
                                OrderedListHandler.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "ul":
                            if (!hidden) {
                                UnorderedListConverter.RenderUnorderedList(reader, writer, children);
                                children.Add("ul");
                            }
                            else {
                                UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children);
                            }
                            break;
                        case "dl":
                            if (!hidden) {
                                DefinitionListConverter.RenderDefinitionList(reader, writer, children);
                                children.Add("dl");
                            }
                            else {
                                DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
                            }
                            break;
                        // A bare li is given its own fo:list-block in the visible case, because an
                        // XSL-FO fo:list-item must sit inside a list block. The hidden branch
                        // writes the item without that wrapper.
                        case "li":
                            if (!hidden) {
                                writer.WriteStartElement("fo:list-block");
                                ListItemWriter.WriteListItem(reader, writer, true, 0, children);
                                writer.WriteEndElement();
                                children.Add("li");
                            }
                            else {
                                ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children);
                            }
                            break;
                        case "script":
                            if (!hidden) {
                                // The script converter takes no children list, unlike the other
                                // converters here. Visible scripts are still recorded in children.
                                ScriptConverter.ConvertScript(reader, writer);
                                children.Add("script");
                            }
                            else {
                                ScriptConverter.ConvertScript(reader, hiddenWriter);
                            }
                            break;
                        case "font":
                            if (!hidden) {
                                FontConverter.Convert(reader, writer, children);
                                children.Add("font");
                            }
                            else {
                                FontConverter.Convert(reader, hiddenWriter, children);
                            }
                            break;
                        case "form":
                            if (!hidden) {
                                HtmlElementConverter.ConvertElement(reader, writer, children);
                                children.Add("form");
                            }
                            else {
                                HtmlElementConverter.ConvertElement(reader, hiddenWriter, children);
                            }
                            break;
                        case "label":
                            if (!hidden) {
                                LabelElement.ConvertLabel(reader, writer, children);
                                children.Add("label");
                            }
                            else {
                                LabelElement.ConvertLabel(reader, hiddenWriter, children);
                            }
                            break;
                        // InputConverter reports through the ref flag whether the input was a file
                        // input. Only then is a grey inline with outset border and the text
                        // Browse... written after it.
                        case "input":
                            if (!hidden) {
                                bool isFileInput = false;
                                InputConverter.Convert(reader, writer, ref isFileInput);
                                if (isFileInput) {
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
                            else {
                                // A separate flag is used in the hidden branch. Its value is
                                // ignored, so no Browse... inline is written for hidden inputs.
                                bool hiddenFileInput = false;
                                InputConverter.Convert(reader, hiddenWriter, ref hiddenFileInput);
                            }
                            break;
                        case "textarea":
                            if (!hidden) {
                                TextAreaConverter.Convert(reader, writer, children);
                                children.Add("textarea");
                            }
                            else {
                                TextAreaConverter.Convert(reader, hiddenWriter, children);
                            }
                            break;
                    }
                }
                // Called once after the loop, and only for a non-empty bdo.
                writer.ResetState();
            }
            // Closes the bidi-override first and then the outer block, block-container or inline.
            // The test matches the opening logic: exactly two elements were opened whenever
            // display is not none.
            if (display != "none") {
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            // Pops the name pushed at the start, so the writer's element stack is back to its
            // state before this bdo.
            writer.PopElement();
        }
    }
}
