/*
 * Converts one HTML pre element, read from an XmlReader, into XSL-FO written through an
 * FoXmlWriter, then walks its content and hands each recognised child element to its own
 * converter. The element's display value sets the output shape; it is taken from the inline style
 * or, failing that, from HtmlElementHelpers. Inline gives an fo:inline, none gives no wrapper at
 * all, and any other value gives an fo:block or an fo:block-container holding an fo:block. Content
 * of a display:none element is still read and converted, but into a second FoXmlWriter over a
 * StringWriter, so the reader moves past it without it reaching the main writer. Tag names of
 * visible children are collected in a list that becomes the parents argument of each child
 * converter, and nested pre elements re-enter this same method.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Collections;
using System.IO;
using System.Drawing;

namespace Dalronia.HtmlToFo
{
    /// <summary>
    /// Summary description for preElement.
    /// </summary>
    internal class BlockConverter
    {
        /// <summary>
        /// Holds no state; the conversion is done by the static ConvertElement, so no instance is
        /// needed to use it.
        /// </summary>
        public BlockConverter()
        {
        }

        //		<!ENTITY % flow "(#PCDATA | %fontstyle; | %phrase; | %special; | %formctrl; | %pre.exclusion; | %a.exclusion;)*">
        //		<!ENTITY % pre.content "(#PCDATA | %fontstyle; | %phrase; | %special;
        //			| %formctrl; | a | map)*">
        //		<!ELEMENT PRE - - (%pre.content;) -(%pre.exclusion;)>
        public static void ConvertElement(System.Xml.XmlReader reader, FoXmlWriter writer, System.Collections.ArrayList parents)
        {
            // Expects the reader on the pre start tag and leaves it on the matching end tag or at
            // the end of input; for an empty element it stays on the start tag. parents is the
            // caller's list of sibling names converted so far and is used here only for spacing.
            // The element name is pushed before anything is written and popped on both exit paths,
            // which keeps the writer's element stack balanced across the recursive calls made for
            // nested content.
            writer.PushElement(reader.Name);

            // Set only in the block branch when the style calls for it; it decides whether a
            // second element, an fo:block-container around the fo:block, must be opened and later
            // closed.
            bool useContainer = false;
            // When true, no FO wrapper is written and every child is sent to hiddenWriter instead
            // of writer.
            bool hidden = false;
            // The inline style wins: the fallback lookup below runs only when the style string
            // yields no display value.
            string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
            if (display == null)
            {
                // The helper receives both reader and writer; a null result here leads to the
                // block branch.
                display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
            }

            // A display of none opens no FO element at all; the flag only steers where the content
            // is written.
            if (display == "none")
            {
                hidden = true;
            }


            // The comparisons on display are exact, case-sensitive string matches; any value other
            // than inline or none, including null, takes the block branch.
            if (display == "inline")
            {
                // The attributes written next all attach to this fo:inline, because nothing else
                // is started before the loop.
                writer.WriteStartElement("fo:inline");

                string value = null;

                // The HTML align value is copied verbatim as the FO text-align property, with no
                // mapping of values.
                value = reader.GetAttribute("align");
                if (value != null)
                {
                    writer.WriteAttributeString("text-align", value);
                }

                value = reader.GetAttribute("id");
                if (value != null)
                {
                    writer.WriteAttributeString("id", value);
                }

                // Hyphens in the language tag become spaces before it is written as language, so
                // lang="en-US" is written as language="en US"; the xml:lang copy below keeps the
                // value unchanged.
                value = reader.GetAttribute("lang");
                if (value != null)
                {
                    value = value.Replace("-", " ");
                    writer.WriteAttributeString("language", value);
                }

                value = reader.GetAttribute("dir");
                if (value != null)
                {
                    writer.WriteAttributeString("dir", value);
                }

                value = reader.GetAttribute("xml:lang");
                if (value != null)
                {
                    writer.WriteAttributeString("xml:lang", value);
                }

                // The raw style string and the writer are handed to StyleAttribute's constructor.
                value = reader.GetAttribute("style");
                if (value != null)
                {
                    StyleAttribute stylesHelper = new StyleAttribute(writer, value);
                }
                // Runs whether or not a style attribute exists, after the explicit attribute
                // copies above.
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                // linefeed-treatment="preserve" keeps the line breaks of preformatted text in the
                // FO output instead of turning them into spaces.
                writer.WriteAttributeString("linefeed-treatment", "preserve");
            }
            else if (display != "none")
            {
                // Both checks below receive the raw style, the reader and the writer, and either
                // one alone is enough to switch to a container.
                string style = reader.GetAttribute("style");
                if (StyleAttribute.NeedsBlockContainer(style, reader, writer))
                {
                    useContainer = true;
                }

                if (StyleAttribute.HasOverflow(style, reader, writer))
                {
                    useContainer = true;
                }

                // Only the outer element is started here. When a container is used, its inner
                // fo:block is started after all attributes are written, so align, id, the style
                // properties, spacing, overflow and top land on the container and not on the inner
                // block.
                if (useContainer)
                    writer.WriteStartElement("fo:block-container");
                else
                    writer.WriteStartElement("fo:block");

                string value = null;

                value = reader.GetAttribute("align");
                if (value != null)
                {
                    writer.WriteAttributeString("text-align", value);
                }

                value = reader.GetAttribute("id");
                if (value != null)
                {
                    writer.WriteAttributeString("id", value);
                }

                // Same mapping as in the inline branch, this time onto the block or container, so
                // lang="de-CH" becomes language="de CH".
                value = reader.GetAttribute("lang");
                if (value != null)
                {
                    value = value.Replace("-", " ");
                    writer.WriteAttributeString("language", value);
                }

                value = reader.GetAttribute("dir");
                if (value != null)
                {
                    writer.WriteAttributeString("dir", value);
                }

                value = reader.GetAttribute("xml:lang");
                if (value != null)
                {
                    writer.WriteAttributeString("xml:lang", value);
                }

                // Process stylesheet attribute
                value = reader.GetAttribute("style");
                if (value != null)
                {
                    StyleAttribute stylesHelper = new StyleAttribute(writer, value);
                }
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                // Written before the spacing and container attributes; all of them go onto the
                // outer element opened above.
                writer.WriteAttributeString("linefeed-treatment", "preserve");

                // WriteSpacing receives parents, the caller's list of sibling names converted
                // before this element; this is the only use of parents in the method.
                HtmlElementHelpers.WriteSpacing(writer, parents);

                // For a style where NeedsBlockContainer or HasOverflow returns true, the output
                // starts as <fo:block-container ... overflow="visible" top="100%"><fo:block>, and
                // two WriteEndElement calls are needed at the end.
                if (useContainer)
                {
                    writer.WriteAttributeString("overflow", "visible");
                    writer.WriteAttributeString("top", "100%");
                }

                // The inner block gets no attributes of its own; it is opened last so that the
                // text written in the loop goes inside it.
                if (useContainer)
                    writer.WriteStartElement("fo:block");
            }

            // Created on every call, even when nothing is hidden; the second writer is built with
            // the main writer's ConversionContext and RenderContext.
            StringWriter hiddenOutput = new StringWriter();
            FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);
            // Collects, in order, the tag names of visible children and "text" for character data;
            // it is passed as the parents argument to each child converter, so a child sees which
            // siblings came before it.
            System.Collections.ArrayList children = new System.Collections.ArrayList();

            // Returns the reader to the element node in case a helper above left it on an
            // attribute; IsEmptyElement is only meaningful on the element node.
            reader.MoveToElement();

            // A self-closing <pre/> has no content and no end tag, so reading on would consume the
            // parent's nodes; the method closes what it opened and returns early. With a
            // container, the two end calls close the fo:block and then the fo:block-container.
            if (reader.IsEmptyElement)
            {
                if (display != "none")
                    writer.WriteEndElement();
                if (useContainer)
                    writer.WriteEndElement();
                writer.PopElement();
                return;
            }

            // LoadStylesheets and the first GetLineNumber call run once per non-empty pre, before
            // the first child node is read.
            writer.LoadStylesheets(reader);

            writer.GetLineNumber(reader);

            // Runs until the matching </pre> or the end of input; one iteration can move the
            // reader more than once, because ReadString and the child converters consume nodes
            // themselves.
            while (reader.Read())
            {
                // Each node read updates the writer's PageNumber with GetLineNumber's result and
                // its Anchor with the node's name.
                writer.PageNumber = writer.GetLineNumber(reader);

                writer.Anchor = reader.Name;

                // XmlReader.ReadString joins consecutive text, whitespace and CDATA and leaves the
                // reader on the next non-text node, so the checks below act on that node in the
                // same iteration. For <pre>abc</pre>, abc is written, the reader stops on </pre>,
                // and the end-tag test breaks the loop with no further Read; for abc<b>x</b>, the
                // reader stops on <b> and the switch converts it in the same pass.
                if ((reader.NodeType == System.Xml.XmlNodeType.CDATA) || (reader.NodeType == System.Xml.XmlNodeType.Text))
                {
                    if (!hidden)
                    {
                        writer.WriteString(reader.ReadString());
                        // Text counts as a sibling entry, so later converters see that character
                        // data came before them.
                        children.Add("text");
                    }
                    else
                    {
                        // Hidden text is still read with ReadString, so the reader moves past it
                        // exactly as in the visible case.
                        hiddenWriter.WriteString(reader.ReadString());
                    }
                }

                // Reached only when the reader reports entity references instead of expanding
                // them; the decoded entity gets its own fo:inline, which also preserves line
                // feeds.
                if (reader.NodeType == System.Xml.XmlNodeType.EntityReference)
                {
                    if (!hidden)
                    {
                        writer.WriteStartElement("fo:inline");
                        writer.WriteAttributeString("linefeed-treatment", "preserve");
                        // reader.Name holds the bare entity name, for example nbsp, without the
                        // ampersand and semicolon.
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

                // Nested pre elements are handled by the recursive call below, which consumes
                // their own end tags, so the first </pre> seen here belongs to this element;
                // ToLower makes the test case-insensitive.
                if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("pre"))
                {
                    break;
                }

                // Dispatches on the lowercased local name. Tags not listed are not converted
                // themselves, but the loop keeps reading, so their text and any listed descendants
                // are still processed.
                switch (reader.LocalName.ToLower())
                {
                    // Each case follows one pattern: a visible child is converted into writer and
                    // its name is then added to children, while a hidden child is converted into
                    // hiddenWriter and not recorded.
                    case "abbr":
                        if (!hidden)
                        {
                            ElementConverter.ConvertElement(reader, writer, children);
                            // The name is added only after the conversion returns, so the list the
                            // abbr converter receives does not yet contain this abbr.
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
                    // A nested pre re-enters this method with children as its parents list, so its
                    // WriteSpacing call sees the siblings converted so far inside this pre. It
                    // returns with the reader on its own end tag; when this pre is hidden, the
                    // nested one writes into hiddenWriter whatever its own display is.
                    case "pre":
                        if (!hidden)
                        {
                            ConvertElement(reader, writer, children);
                            children.Add("pre");
                        }
                        else
                        {
                            ConvertElement(reader, hiddenWriter, children);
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
                    // All six heading levels share one writer method, which takes the level as the
                    // tag name string, for example "h3" for <h3>.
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
                    // An fo:list-item belongs inside an fo:list-block in XSL-FO, so a visible li
                    // found here is wrapped in a list-block opened and closed around the call; the
                    // hidden branch writes the item without that wrapper.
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
                    // The script converter takes no parents list; its name is still recorded when
                    // it is visible.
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
                    // InputConverter reports through the ref flag whether the input was a file
                    // input, and only then is an extra inline written after it.
                    case "input":
                        if (!hidden)
                        {
                            bool isFileInput = false;
                            InputConverter.Convert(reader, writer, ref isFileInput);
                            if (isFileInput)
                            {
                                // RenderButton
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
                            // The call needs the flag, but nothing is drawn for a hidden input, so
                            // the result is not read.
                            bool ignored = false;
                            InputConverter.Convert(reader, hiddenWriter, ref ignored);
                        }
                        break;
                    case "object":
                        if (!hidden)
                        {
                            ObjectWriter.WriteObject(reader, writer, children);
                            children.Add("object");
                        }
                        else
                        {
                            ObjectWriter.WriteObject(reader, hiddenWriter, children);
                        }
                        break;
                    case "embed":
                        if (!hidden)
                        {
                            ImageConverter2.ConvertElement(reader, writer, children);
                            children.Add("embed");
                        }
                        else
                        {
                            ImageConverter2.ConvertElement(reader, hiddenWriter, children);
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
                }
            }
            // Reached when the loop breaks on </pre> or the reader runs out of input; ResetState
            // runs before the wrapper elements are closed.
            writer.ResetState();
            // Closes the fo:inline or the inner fo:block; nothing was opened for display:none.
            if (display != "none")
                writer.WriteEndElement();
            // With a container, this second call closes the fo:block-container, matching the two
            // starts in the block branch.
            if (useContainer)
                writer.WriteEndElement();
            // Pops the name pushed at entry, restoring the writer's element stack for the caller.
            writer.PopElement();
        }
    }
}
