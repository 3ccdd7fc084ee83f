/*
 * Converts an HTML b element, read from an XmlReader, into XSL-FO on an FoXmlWriter, with bold
 * font weight on the element it opens. The CSS display value picks the wrapper: "block" or
 * "list-item" give an fo:block, or an fo:block-container holding an inner fo:block; "none" opens
 * nothing and sends all content to a throwaway in-memory writer; any other value gives an
 * fo:inline. Child nodes are then read until this element's end tag. Each child element is handed,
 * with the same reader, to its own converter, which reads that child's subtree, and visible
 * children are recorded by name in a list shared with those converters. PushElement at the start
 * and PopElement at the end bracket the whole call.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Collections;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Drawing;
using System.Drawing.Imaging;
using Dalronia.HtmlToFo;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// HTML to XSL-FO conversion of the b element.
	/// </summary>
	class BoldElementConverter
	{

        #region b

        /// <summary>
        /// HTML b element.
        /// </summary>
        /// <param name="reader">The xml reader to parse.</param>
        /// <param name="writer">The xml writer to write to.</param>
        /// <param name="parentElements">The elements converted so far at the parent level.</param>
        public static void ConvertElement(XmlReader reader, FoXmlWriter writer, ArrayList parentElements)
        {
            // Content of a hidden element is written here, so the reader still moves through that
            // subtree while nothing reaches the real output; the collected text is never read back
            // in this method. The writer shares the main writer's conversion and render contexts
            // and is created on every call, hidden or not.
            StringWriter hiddenOutput = new StringWriter();
            FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);
            // Holds the names of child nodes converted at this level ("text", "abbr", "p", ...)
            // and is passed to every nested converter; content of a hidden element adds no
            // entries.
            System.Collections.ArrayList children = new ArrayList();
            // Paired with the PopElement at the end of the method.
            writer.PushElement(reader.Name);

            bool useBlockContainer = false;
            bool hidden = false;
            // A display entry in the inline style attribute wins. Only when there is none is the
            // value looked up through HtmlElementHelpers; for example style="display:block" gives
            // "block" without that lookup.
            string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
            if (display == null)
            {
                display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
            }
            // A hidden element gets no FO wrapper, and its content is routed to hiddenWriter
            // further down.
            if (display == "none")
            {
                hidden = true;
            }

            if (display == "block" || display == "list-item")
            {
                // Either the block-container test or the overflow test is enough to switch from
                // fo:block to fo:block-container; both see the same style text.
                if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
                {
                    useBlockContainer = true;
                }
                if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
                {
                    useBlockContainer = true;
                }

                if (useBlockContainer)
                {
                    writer.WriteStartElement("fo:block-container");
                }
                else
                {
                    writer.WriteStartElement("fo:block");
                }

                // These attributes go on the outer element, which is the block-container when one
                // is used.
                string attributeValue = reader.GetAttribute("id");
                if (attributeValue != null)
                {
                    writer.WriteAttributeString("id", attributeValue);
                }
                attributeValue = reader.GetAttribute("lang");
                if (attributeValue != null)
                {
                    // Hyphens in the lang value are replaced with spaces, so lang="en-US" is
                    // written as language="en US".
                    attributeValue = attributeValue.Replace("-", " ");
                    writer.WriteAttributeString("language", attributeValue);
                }
                attributeValue = reader.GetAttribute("dir");
                if (attributeValue != null)
                {
                    writer.WriteAttributeString("dir", attributeValue);
                }
                attributeValue = reader.GetAttribute("style");
                if (attributeValue != null)
                {
                    // The new instance is not kept, so only what its constructor does with the
                    // writer and the style text has any effect.
                    new StyleAttribute(writer, attributeValue);
                }
                // CSS attributes are copied after the style attribute is handled, and font-weight
                // bold is written last.
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                writer.WriteAttributeString("font-weight", "bold");

                // The overflow and top values are set on the block-container, and an inner
                // fo:block is opened inside it. The two WriteEndElement calls at the end close the
                // inner block first and then the container.
                if (useBlockContainer)
                {
                    writer.WriteAttributeString("overflow", "visible");
                    writer.WriteAttributeString("top", "100%");
                    writer.WriteStartElement("fo:block");
                }
            }
            else if (display != "none")
            {
                // Reached for every display value other than block, list-item and none, including
                // null when neither the style attribute nor the helper lookup supplies one.
                writer.WriteStartElement("fo:inline");

                string attributeValue = reader.GetAttribute("id");
                if (attributeValue != null)
                {
                    writer.WriteAttributeString("id", attributeValue);
                }
                attributeValue = reader.GetAttribute("lang");
                if (attributeValue != null)
                {
                    attributeValue = attributeValue.Replace("-", " ");
                    writer.WriteAttributeString("language", attributeValue);
                }
                attributeValue = reader.GetAttribute("dir");
                if (attributeValue != null)
                {
                    writer.WriteAttributeString("dir", attributeValue);
                }
                attributeValue = reader.GetAttribute("style");
                if (attributeValue != null)
                {
                    new StyleAttribute(writer, attributeValue);
                }
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                writer.WriteAttributeString("font-weight", "bold");
            }

            // Chosen once for the whole element. Nearly every child conversion writes to it; the
            // li and file-input branches instead pick writer or hiddenWriter themselves.
            FoXmlWriter target = hidden ? hiddenWriter : writer;

            // Returns the reader from any attribute to the element node, so IsEmptyElement
            // describes the element. For <b/> the loop is skipped and only the wrapper is written.
            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
                // Stylesheets are loaded and a line number is requested before any child is read;
                // the value returned by this GetLineNumber call is discarded.
                writer.LoadStylesheets(reader);
                writer.GetLineNumber(reader);

                // Stops at the first end tag named "b", in any case, or at the end of input. A
                // nested b is converted by a recursive call that reads up to its own end tag, so
                // the first "b" end tag this loop sees belongs to this element.
                while (reader.Read() && !((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.ToLower().Equals("b"))))
                {
                    // On every node read, PageNumber is set from GetLineNumber and Anchor from the
                    // current node's name.
                    writer.PageNumber = writer.GetLineNumber(reader);
                    writer.Anchor = reader.Name;

                    if (System.Xml.XmlNodeType.CDATA == reader.NodeType || System.Xml.XmlNodeType.Text == reader.NodeType)
                    {
                        // ReadString leaves the reader on the node after the text, which can be a
                        // child element or the closing b tag. That is why the checks below are
                        // separate if statements and not else-if: the node is handled in the same
                        // pass.
                        target.WriteString(reader.ReadString());
                        if (!hidden) children.Add("text");
                    }

                    // The entity is decoded by name and wrapped in its own fo:inline with
                    // linefeeds preserved.
                    if (System.Xml.XmlNodeType.EntityReference == reader.NodeType)
                    {
                        target.WriteStartElement("fo:inline");
                        target.WriteAttributeString("linefeed-treatment", "preserve");
                        target.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
                        target.WriteEndElement();
                        if (!hidden) children.Add("text");
                    }

                    // Needed because ReadString can leave the reader on this element's own end
                    // tag. The loop condition is tested only after the next Read, so without this
                    // break the loop would read past the end of the element.
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.ToLower().Equals("b")))
                    {
                        break;
                    }

                    // Names are lower-cased, so <B> and <b> match the same case. A name with no
                    // case here is skipped, and the loop then reads into that element's child
                    // nodes as if they were direct children of b.
                    switch (reader.LocalName.ToLower())
                    {
                        case "abbr":
                            ElementConverter.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("abbr");
                            break;

                        case "acronym":
                            ElementConverter2.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("acronym");
                            break;

                        case "br":
                            BrConverter.Convert(reader, target, children);
                            if (!hidden) children.Add("br");
                            break;

                        case "cite":
                            CiteConverter.WriteCite(reader, target, children);
                            if (!hidden) children.Add("cite");
                            break;

                        case "code":
                            ElementConverter3.Convert(reader, target, children);
                            if (!hidden) children.Add("code");
                            break;

                        case "dfn":
                            FoElementWriter.WriteElement(reader, target, children);
                            if (!hidden) children.Add("dfn");
                            break;

                        case "em":
                            InlineTextConverter.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("em");
                            break;

                        case "kbd":
                            KbdElement.ConvertKbd(reader, target, children);
                            if (!hidden) children.Add("kbd");
                            break;

                        case "q":
                            HtmlToFoConverter.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("q");
                            break;

                        case "samp":
                            ElementConverter4.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("samp");
                            break;

                        case "span":
                            StyledElementConverter.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("span");
                            break;

                        case "strong":
                            BlockElementConverter.Convert(reader, target, children);
                            if (!hidden) children.Add("strong");
                            break;

                        case "var":
                            ElementConverter5.Convert(reader, target, children);
                            if (!hidden) children.Add("var");
                            break;

                        // A nested b recurses with the current target, so a visible b inside a
                        // hidden one still writes to hiddenWriter. The nested call works out its
                        // own display value.
                        case "b":
                            ConvertElement(reader, target, children);
                            if (!hidden) children.Add("b");
                            break;

                        case "big":
                            ElementConverter6.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("big");
                            break;

                        case "i":
                            BlockElementConverter2.Convert(reader, target, children);
                            if (!hidden) children.Add("i");
                            break;

                        case "small":
                            SmallElement.Convert(reader, target, children);
                            if (!hidden) children.Add("small");
                            break;

                        case "sub":
                            SubscriptConverter.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("sub");
                            break;

                        case "sup":
                            SuperscriptConverter.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("sup");
                            break;

                        case "tt":
                            TeletypeConverter.RenderTeletype(reader, target, children);
                            if (!hidden) children.Add("tt");
                            break;

                        case "del":
                            DelElementConverter.ConvertDelElement(reader, target, children);
                            if (!hidden) children.Add("del");
                            break;

                        case "ins":
                            InsConverter.ConvertInlineElement(reader, target, children);
                            if (!hidden) children.Add("ins");
                            break;

                        case "bdo":
                            BdoConverter.ConvertBdo(reader, target, children);
                            if (!hidden) children.Add("bdo");
                            break;

                        case "img":
                            ImageConverter.Convert(reader, target, children);
                            if (!hidden) children.Add("img");
                            break;

                        case "a":
                            AnchorConverter.Convert(reader, target, children);
                            if (!hidden) children.Add("a");
                            break;

                        case "p":
                            ParagraphHandler.Convert(reader, target, children);
                            if (!hidden) children.Add("p");
                            break;

                        case "pre":
                            BlockConverter.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("pre");
                            break;

                        case "div":
                            DivConverter.RenderBlock(reader, target, children);
                            if (!hidden) children.Add("div");
                            break;

                        case "blockquote":
                            BlockConverter2.ConvertBlock(reader, target, children);
                            if (!hidden) children.Add("blockquote");
                            break;

                        case "address":
                            AddressConverter.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("address");
                            break;

                        case "hr":
                            HorizontalRuleWriter.WriteHorizontalRule(reader, target, children);
                            if (!hidden) children.Add("hr");
                            break;

                        case "table":
                            TableConverter.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("table");
                            break;

                        case "h1":
                            // One writer serves all six heading levels, and the level is passed as
                            // a string.
                            BlockElementWriter.WriteBlockElement(reader, target, "h1", children);
                            if (!hidden) children.Add("h1");
                            break;

                        case "h2":
                            BlockElementWriter.WriteBlockElement(reader, target, "h2", children);
                            if (!hidden) children.Add("h2");
                            break;

                        case "h3":
                            BlockElementWriter.WriteBlockElement(reader, target, "h3", children);
                            if (!hidden) children.Add("h3");
                            break;

                        case "h4":
                            BlockElementWriter.WriteBlockElement(reader, target, "h4", children);
                            if (!hidden) children.Add("h4");
                            break;

                        case "h5":
                            BlockElementWriter.WriteBlockElement(reader, target, "h5", children);
                            if (!hidden) children.Add("h5");
                            break;

                        case "h6":
                            BlockElementWriter.WriteBlockElement(reader, target, "h6", children);
                            if (!hidden) children.Add("h6");
                            break;

                        case "ol":
                            OrderedListHandler.Convert(reader, target, children);
                            if (!hidden) children.Add("ol");
                            break;

                        case "ul":
                            UnorderedListConverter.RenderUnorderedList(reader, target, children);
                            if (!hidden) children.Add("ul");
                            break;

                        case "dl":
                            DefinitionListConverter.RenderDefinitionList(reader, target, children);
                            if (!hidden) children.Add("dl");
                            break;

                        case "li":
                            // A visible li outside any list is wrapped in an fo:list-block on the
                            // main writer. When hidden, the item goes to hiddenWriter with no
                            // wrapper. Both calls pass true and 0 unchanged.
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

                        case "script":
                            // Unlike the other converters, the script converter is not given the
                            // children list.
                            ScriptConverter.ConvertScript(reader, target);
                            if (!hidden) children.Add("script");
                            break;

                        case "font":
                            FontConverter.Convert(reader, target, children);
                            if (!hidden) children.Add("font");
                            break;

                        case "form":
                            HtmlElementConverter.ConvertElement(reader, target, children);
                            if (!hidden) children.Add("form");
                            break;

                        case "label":
                            LabelElement.ConvertLabel(reader, target, children);
                            if (!hidden) children.Add("label");
                            break;

                        case "input":
                            bool isFileInput = false;
                            // InputConverter sets isFileInput through the ref argument. When it is
                            // true and the element is visible, an inline "Browse..." text with
                            // grey background and outset border is written to the main writer
                            // right after the converted input.
                            InputConverter.Convert(reader, target, ref isFileInput);

                            if (isFileInput && !hidden)
                            {
                                writer.WriteStartElement("fo:inline");
                                writer.WriteAttributeString("margin-left", "2pt");
                                writer.WriteAttributeString("margin-right", "2pt");
                                writer.WriteAttributeString("background", "lightgrey");
                                writer.WriteAttributeString("border", "1pt lightgrey outset");
                                writer.WriteString("Browse...");
                                writer.WriteEndElement();
                            }

                            if (!hidden) children.Add("input");
                            break;

                        case "textarea":
                            TextAreaConverter.Convert(reader, target, children);
                            if (!hidden) children.Add("textarea");
                            break;

                    }
                }
                // Called only after children have been read, so an empty element never reaches
                // ResetState.
                writer.ResetState();
            }
            // Closes the fo:block or fo:inline opened above. A hidden element opened nothing, so
            // nothing is closed here.
            if (display != "none")
            {
                writer.WriteEndElement();
            }
            if (useBlockContainer)
            {
                // Closes the outer fo:block-container, after the inner fo:block has been closed
                // just above.
                writer.WriteEndElement();
            }
            // Balances the PushElement made at the start of the method.
            writer.PopElement();
        }

        #endregion

    }
}
