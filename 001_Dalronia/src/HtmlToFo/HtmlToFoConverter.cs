/*
 * Converts one HTML element, read from an XmlReader positioned on its start tag, into XSL-FO
 * markup through an FoXmlWriter. It picks fo:block, fo:block-container wrapping fo:block, or
 * fo:inline from the element's CSS display value. It then walks the child nodes until an end tag
 * named q, writing text and entity references itself and handing each recognised child element to
 * its own converter; a nested q recurses into ConvertElement. When display is none, no FO element
 * is opened and every child is sent to a second writer over a StringWriter, so the reader still
 * moves past the content but nothing reaches the main output. PushElement at the start and
 * PopElement at the end bracket each call on the writer.
 */
namespace Dalronia.HtmlToFo
{
    using System;
    using System.Xml;
    using System.IO;
    using System.Collections;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Text;

    /// <summary>
    /// Holds the single static conversion routine; the public constructor sets no state, so
    /// instances carry nothing and callers use ConvertElement directly.
    /// </summary>
    internal class HtmlToFoConverter
    {
        public HtmlToFoConverter()
        {
        }

        /// <summary>
        /// Reads from the element's start tag through its matching end tag, leaving the reader on
        /// that end tag so the caller's next Read moves past it. The third argument is the sibling
        /// list of the calling converter, and this method builds its own children list for the
        /// nodes it contains. Output is written straight to the writer, so the attribute and
        /// element order below follows XML writer rules.
        /// </summary>
        public static void ConvertElement(XmlReader reader, FoXmlWriter writer, ArrayList parents)
        {
            // Set only in the block branch, so it is true only when display is block or list-item
            // and one of the two style checks asks for a container; the closing code at the end
            // relies on this to close the extra outer element.
            bool useContainer = false;
            // Fixed once from the display value. It decides, for every child below, whether output
            // goes to the main writer or to the second writer.
            bool hidden = false;
            // Balanced by PopElement as the last step, so the writer's element stack stays matched
            // even when display is none and no FO element is opened.
            writer.PushElement(reader.Name);
            // The inline style attribute is checked first. Example: style="color:red;
            // display:block" gives "block" here, and HtmlElementHelpers is never asked.
            string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
            // A null result from the style means no display was given inline, so the value is
            // looked up through HtmlElementHelpers instead. If that also gives null, display stays
            // null, which is neither none nor block, so the element falls through to the inline
            // branch.
            if (display == null)
                display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
            // Only the exact lowercase string none hides the element; any other value, including
            // null or an unknown keyword, leaves the content visible.
            if (display == "none")
                hidden = true;
            // Both block and list-item produce block-level FO. Any other value other than none,
            // such as inline or inline-block, takes the fo:inline branch below.
            if (display == "block" || display == "list-item")
            {
                // Either of these two checks on the style can switch the element to a
                // block-container; they are combined with a logical or, so one true result is
                // enough.
                if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
                    useContainer = true;
                if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
                    useContainer = true;
                // The outer element is chosen here and its attributes follow at once, because an
                // XML writer accepts attributes only before the element gets any content.
                if (useContainer)
                    writer.WriteStartElement("fo:block-container");
                else
                    writer.WriteStartElement("fo:block");
                // The same variable is reused for each attribute, and each one is written only
                // when the HTML element has it, so a missing id, lang, dir or xml:lang adds
                // nothing.
                string value = null;
                value = reader.GetAttribute("id");
                if (value != null)
                {
                    writer.WriteAttributeString("id", value);
                }
                // The HTML lang value goes to the FO language attribute with hyphens turned into
                // spaces. Example: lang="en-US" is written as language="en US". xml:lang, checked
                // below, is copied unchanged under its own name.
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
                // The StyleAttribute object is built with the writer and the raw style string and
                // then dropped, so whatever it adds to the output comes from its constructor,
                // while the current element is still open for attributes.
                value = reader.GetAttribute("style");
                if (value != null)
                {
                    new StyleAttribute(writer, value);
                }
                // Runs after the style string, so attributes written here come later on the same
                // element than those from the style.
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                // Written after the style and the copied CSS attributes for every visible element,
                // whatever font the style asked for.
                writer.WriteAttributeString("font-family", "Times Roman");
                // These two attributes go on the block-container, not on the inner block, because
                // the inner block has not been opened yet.
                if (useContainer)
                {
                    writer.WriteAttributeString("overflow", "visible");
                    writer.WriteAttributeString("top", "100%");
                }
                // The container needs a block inside it for the content, so a second element is
                // opened here. Two elements are now open, and both are closed at the end by the
                // display check and then the container check.
                if (useContainer)
                    writer.WriteStartElement("fo:block");
            }
            else if (display != "none")
            {
                // The inline branch writes the same attribute set as the block branch but never
                // uses a container, so useContainer stays false and only one element is closed at
                // the end.
                writer.WriteStartElement("fo:inline");
                string value = null;
                value = reader.GetAttribute("id");
                if (value != null)
                {
                    writer.WriteAttributeString("id", value);
                }
                value = reader.GetAttribute("lang");
                if (value != null)
                {
                    // Same hyphen-to-space change as in the block branch, so both branches write
                    // the same language value for the same lang.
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
                value = reader.GetAttribute("style");
                if (value != null)
                {
                    new StyleAttribute(writer, value);
                }
                HtmlElementHelpers.CopyCssAttributes(reader, writer);
                // As in the block branch, the fixed font family follows the style and CSS
                // attributes.
                writer.WriteAttributeString("font-family", "Times Roman");
            }
            // Backs the second writer. Its text is kept in memory and is not copied to the main
            // writer anywhere in this method.
            StringWriter hiddenOutput = new StringWriter();
            // Shares the main writer's ConversionContext and RenderContext, so hidden children go
            // through the same converters with the same shared context while their markup stays
            // out of the main output.
            FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);
            // Filled in document order with one tag per visible child that was written, such as
            // text, em or p. It is passed to every child converter as its third argument, so a
            // converter can see what came before it inside this element.
            ArrayList children = new ArrayList();
            // Moves the reader back from any attribute node to the element node, so IsEmptyElement
            // below describes the element and not an attribute.
            reader.MoveToElement();
            // A self-closing element such as <q/> has no child nodes and no separate end tag, so
            // the loop is skipped and the method goes straight to closing its FO elements.
            if (!reader.IsEmptyElement)
            {
                // Called before any child is read, while the reader is still on this element's
                // start tag.
                writer.LoadStylesheets(reader);
                writer.GetLineNumber(reader);
                // Stops at the first end tag whose local name is q, compared without case. A
                // nested q is read to its own end tag by the recursive call below, so the outer
                // loop does not see that tag and keeps going until its own. If Read returns false
                // at end of input, the loop also ends.
                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.ToLower().Equals("q")))
                {
                    // Both writer properties are refreshed from the current node before it is
                    // handled, so any converter called in this pass sees values for the node it
                    // starts on.
                    writer.PageNumber = writer.GetLineNumber(reader);
                    writer.Anchor = reader.Name;
                    // Text and CDATA are handled first, and ReadString moves the reader on to the
                    // next node that is not text. The checks below are separate ifs, not else-ifs,
                    // so that node is handled in the same pass. Example: for "a<em>b</em>",
                    // ReadString returns "a" and leaves the reader on <em>, which the switch then
                    // sends to its converter.
                    if (XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType)
                    {
                        if (!hidden)
                        {
                            // Text is written into whichever FO element is open, the inner
                            // fo:block or the fo:inline, and is recorded as the tag text.
                            writer.WriteString(reader.ReadString());
                            children.Add("text");
                        }
                        else
                        {
                            // Hidden text is still consumed with ReadString, so the reader moves
                            // forward exactly as it does for visible text.
                            hiddenWriter.WriteString(reader.ReadString());
                        }
                    }
                    // Entity reference nodes only appear when the reader reports entities without
                    // expanding them. Each one is decoded by HtmlEntityDecoder from its name and
                    // wrapped in its own inline element.
                    if (XmlNodeType.EntityReference == reader.NodeType)
                    {
                        if (!hidden)
                        {
                            // linefeed-treatment="preserve" keeps any line feed in the decoded
                            // text instead of letting the formatter turn it into a space.
                            writer.WriteStartElement("fo:inline");
                            writer.WriteAttributeString("linefeed-treatment", "preserve");
                            // The reader is not moved here, so it stays on the entity reference
                            // node. The end-tag check and the switch below then look at that same
                            // node.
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
                    // Needed because ReadString can stop on the closing q tag. Without this break,
                    // the loop condition would call Read again and move past the end tag, and this
                    // call would go on reading the parent's content.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("q"))
                    {
                        break;
                    }
                    // Dispatch uses the lowercased local name of the current node, so the tag's
                    // case does not matter. Text and other nodes with an empty local name match no
                    // case and are skipped.
                    switch (reader.LocalName.ToLower())
                    {
                        // Every case follows one pattern: when visible, convert into the main
                        // writer and then add the tag name to children; when hidden, convert into
                        // the second writer and add nothing. The tag is added only after the
                        // converter returns, so the converter sees children without itself.
                        case "abbr":
                            {
                                if (!hidden)
                                {
                                    ElementConverter.ConvertElement(reader, writer, children);
                                    children.Add("abbr");
                                    break;
                                }
                                else
                                {
                                    ElementConverter.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "acronym":
                            {
                                if (!hidden)
                                {
                                    ElementConverter2.ConvertElement(reader, writer, children);
                                    children.Add("acronym");
                                    break;
                                }
                                else
                                {
                                    ElementConverter2.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "br":
                            {
                                if (!hidden)
                                {
                                    BrConverter.Convert(reader, writer, children);
                                    children.Add("br");
                                    break;
                                }
                                else
                                {
                                    BrConverter.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "cite":
                            {
                                if (!hidden)
                                {
                                    CiteConverter.WriteCite(reader, writer, children);
                                    children.Add("cite");
                                    break;
                                }
                                else
                                {
                                    CiteConverter.WriteCite(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "code":
                            {
                                if (!hidden)
                                {
                                    ElementConverter3.Convert(reader, writer, children);
                                    children.Add("code");
                                    break;
                                }
                                else
                                {
                                    ElementConverter3.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "dfn":
                            {
                                if (!hidden)
                                {
                                    FoElementWriter.WriteElement(reader, writer, children);
                                    children.Add("dfn");
                                    break;
                                }
                                else
                                {
                                    FoElementWriter.WriteElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "em":
                            {
                                if (!hidden)
                                {
                                    InlineTextConverter.ConvertElement(reader, writer, children);
                                    children.Add("em");
                                    break;
                                }
                                else
                                {
                                    InlineTextConverter.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "kbd":
                            {
                                if (!hidden)
                                {
                                    KbdElement.ConvertKbd(reader, writer, children);
                                    children.Add("kbd");
                                    break;
                                }
                                else
                                {
                                    KbdElement.ConvertKbd(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        // A nested q re-enters this method with the current children list as its
                        // parents argument. The nested call gets its own display, hidden flag,
                        // second writer and children list, and returns on its own end tag.
                        case "q":
                            {
                                if (!hidden)
                                {
                                    // Only the outer element's hidden flag is checked here. A
                                    // nested q whose own display is none is still written into the
                                    // main writer, but the nested call opens no element and sends
                                    // its content to its own second writer.
                                    ConvertElement(reader, writer, children);
                                    children.Add("q");
                                    break;
                                }
                                else
                                {
                                    ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "samp":
                            {
                                if (!hidden)
                                {
                                    ElementConverter4.ConvertElement(reader, writer, children);
                                    children.Add("samp");
                                    break;
                                }
                                else
                                {
                                    ElementConverter4.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "span":
                            {
                                if (!hidden)
                                {
                                    StyledElementConverter.ConvertElement(reader, writer, children);
                                    children.Add("span");
                                    break;
                                }
                                else
                                {
                                    StyledElementConverter.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "strong":
                            {
                                if (!hidden)
                                {
                                    BlockElementConverter.Convert(reader, writer, children);
                                    children.Add("strong");
                                    break;
                                }
                                else
                                {
                                    BlockElementConverter.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "var":
                            {
                                if (!hidden)
                                {
                                    ElementConverter5.Convert(reader, writer, children);
                                    children.Add("var");
                                    break;
                                }
                                else
                                {
                                    ElementConverter5.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "b":
                            {
                                if (!hidden)
                                {
                                    BoldElementConverter.ConvertElement(reader, writer, children);
                                    children.Add("b");
                                    break;
                                }
                                else
                                {
                                    BoldElementConverter.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "big":
                            {
                                if (!hidden)
                                {
                                    ElementConverter6.ConvertElement(reader, writer, children);
                                    children.Add("big");
                                    break;
                                }
                                else
                                {
                                    ElementConverter6.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "i":
                            {
                                if (!hidden)
                                {
                                    BlockElementConverter2.Convert(reader, writer, children);
                                    children.Add("i");
                                    break;
                                }
                                else
                                {
                                    BlockElementConverter2.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "small":
                            {
                                if (!hidden)
                                {
                                    SmallElement.Convert(reader, writer, children);
                                    children.Add("small");
                                    break;
                                }
                                else
                                {
                                    SmallElement.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "sub":
                            {
                                if (!hidden)
                                {
                                    SubscriptConverter.ConvertElement(reader, writer, children);
                                    children.Add("sub");
                                    break;
                                }
                                else
                                {
                                    SubscriptConverter.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "sup":
                            {
                                if (!hidden)
                                {
                                    SuperscriptConverter.ConvertElement(reader, writer, children);
                                    children.Add("sup");
                                    break;
                                }
                                else
                                {
                                    SuperscriptConverter.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "tt":
                            {
                                if (!hidden)
                                {
                                    TeletypeConverter.RenderTeletype(reader, writer, children);
                                    children.Add("tt");
                                    break;
                                }
                                else
                                {
                                    TeletypeConverter.RenderTeletype(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "del":
                            {
                                if (!hidden)
                                {
                                    DelElementConverter.ConvertDelElement(reader, writer, children);
                                    children.Add("del");
                                    break;
                                }
                                else
                                {
                                    DelElementConverter.ConvertDelElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "ins":
                            {
                                if (!hidden)
                                {
                                    InsConverter.ConvertInlineElement(reader, writer, children);
                                    children.Add("ins");
                                    break;
                                }
                                else
                                {
                                    InsConverter.ConvertInlineElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "bdo":
                            {
                                if (!hidden)
                                {
                                    BdoConverter.ConvertBdo(reader, writer, children);
                                    children.Add("bdo");
                                    break;
                                }
                                else
                                {
                                    BdoConverter.ConvertBdo(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "img":
                            {
                                if (!hidden)
                                {
                                    ImageConverter.Convert(reader, writer, children);
                                    children.Add("img");
                                    break;
                                }
                                else
                                {
                                    ImageConverter.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "a":
                            {
                                if (!hidden)
                                {
                                    AnchorConverter.Convert(reader, writer, children);
                                    children.Add("a");
                                    break;
                                }
                                else
                                {
                                    AnchorConverter.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "p":
                            {
                                if (!hidden)
                                {
                                    ParagraphHandler.Convert(reader, writer, children);
                                    children.Add("p");
                                    break;
                                }
                                else
                                {
                                    ParagraphHandler.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "pre":
                            {
                                if (!hidden)
                                {
                                    BlockConverter.ConvertElement(reader, writer, children);
                                    children.Add("pre");
                                    break;
                                }
                                else
                                {
                                    BlockConverter.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "div":
                            {
                                if (!hidden)
                                {
                                    DivConverter.RenderBlock(reader, writer, children);
                                    children.Add("div");
                                    break;
                                }
                                else
                                {
                                    DivConverter.RenderBlock(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "blockquote":
                            {
                                if (!hidden)
                                {
                                    BlockConverter2.ConvertBlock(reader, writer, children);
                                    children.Add("blockquote");
                                    break;
                                }
                                else
                                {
                                    BlockConverter2.ConvertBlock(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "address":
                            {
                                if (!hidden)
                                {
                                    AddressConverter.ConvertElement(reader, writer, children);
                                    children.Add("address");
                                    break;
                                }
                                else
                                {
                                    AddressConverter.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "hr":
                            {
                                if (!hidden)
                                {
                                    HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children);
                                    children.Add("hr");
                                    break;
                                }
                                else
                                {
                                    HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "table":
                            {
                                if (!hidden)
                                {
                                    TableConverter.ConvertElement(reader, writer, children);
                                    children.Add("table");
                                    break;
                                }
                                else
                                {
                                    TableConverter.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        // The six heading cases share one writer method and differ only in the
                        // level name passed to it, which is also the tag recorded in children.
                        case "h1":
                            {
                                if (!hidden)
                                {
                                    BlockElementWriter.WriteBlockElement(reader, writer, "h1", children);
                                    children.Add("h1");
                                    break;
                                }
                                else
                                {
                                    BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children);
                                    break;
                                }
                            }
                        case "h2":
                            {
                                if (!hidden)
                                {
                                    BlockElementWriter.WriteBlockElement(reader, writer, "h2", children);
                                    children.Add("h2");
                                    break;
                                }
                                else
                                {
                                    BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", children);
                                    break;
                                }
                            }
                        case "h3":
                            {
                                if (!hidden)
                                {
                                    BlockElementWriter.WriteBlockElement(reader, writer, "h3", children);
                                    children.Add("h3");
                                    break;
                                }
                                else
                                {
                                    BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", children);
                                    break;
                                }
                            }
                        case "h4":
                            {
                                if (!hidden)
                                {
                                    BlockElementWriter.WriteBlockElement(reader, writer, "h4", children);
                                    children.Add("h4");
                                    break;
                                }
                                else
                                {
                                    BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", children);
                                    break;
                                }
                            }
                        case "h5":
                            {
                                if (!hidden)
                                {
                                    BlockElementWriter.WriteBlockElement(reader, writer, "h5", children);
                                    children.Add("h5");
                                    break;
                                }
                                else
                                {
                                    BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", children);
                                    break;
                                }
                            }
                        case "h6":
                            {
                                if (!hidden)
                                {
                                    BlockElementWriter.WriteBlockElement(reader, writer, "h6", children);
                                    children.Add("h6");
                                    break;
                                }
                                else
                                {
                                    BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", children);
                                    break;
                                }
                            }
                        case "ol":
                            {
                                if (!hidden)
                                {
                                    OrderedListHandler.Convert(reader, writer, children);
                                    children.Add("ol");
                                    break;
                                }
                                else
                                {
                                    OrderedListHandler.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "ul":
                            {
                                if (!hidden)
                                {
                                    UnorderedListConverter.RenderUnorderedList(reader, writer, children);
                                    children.Add("ul");
                                    break;
                                }
                                else
                                {
                                    UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "dl":
                            {
                                if (!hidden)
                                {
                                    DefinitionListConverter.RenderDefinitionList(reader, writer, children);
                                    children.Add("dl");
                                    break;
                                }
                                else
                                {
                                    DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        // A list item on its own is wrapped in a list block first, because XSL-FO
                        // only allows fo:list-item inside fo:list-block. The wrapper is closed
                        // right after the item, so each bare li gets its own list block.
                        case "li":
                            {
                                if (!hidden)
                                {
                                    writer.WriteStartElement("fo:list-block");
                                    ListItemWriter.WriteListItem(reader, writer, true, 0, children);
                                    writer.WriteEndElement();
                                    children.Add("li");
                                    break;
                                }
                                else
                                {
                                    // In the hidden path the item is written without the
                                    // list-block wrapper; only the visible path adds it.
                                    ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children);
                                    break;
                                }
                            }
                        // The script converter gets only the reader and a writer, not the children
                        // list, and the tag script is still recorded when visible.
                        case "script":
                            {
                                if (!hidden)
                                {
                                    ScriptConverter.ConvertScript(reader, writer);
                                    children.Add("script");
                                    break;
                                }
                                else
                                {
                                    ScriptConverter.ConvertScript(reader, hiddenWriter);
                                    break;
                                }
                            }
                        case "font":
                            {
                                if (!hidden)
                                {
                                    FontConverter.Convert(reader, writer, children);
                                    children.Add("font");
                                    break;
                                }
                                else
                                {
                                    FontConverter.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "form":
                            {
                                if (!hidden)
                                {
                                    HtmlElementConverter.ConvertElement(reader, writer, children);
                                    children.Add("form");
                                    break;
                                }
                                else
                                {
                                    HtmlElementConverter.ConvertElement(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "label":
                            {
                                if (!hidden)
                                {
                                    LabelElement.ConvertLabel(reader, writer, children);
                                    children.Add("label");
                                    break;
                                }
                                else
                                {
                                    LabelElement.ConvertLabel(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                        case "input":
                            {
                                if (!hidden)
                                {
                                    // Reset to false for each input so one input's result never
                                    // affects the next; InputConverter sets it through the ref
                                    // parameter.
                                    bool isFileInput = false;
                                    InputConverter.Convert(reader, writer, ref isFileInput);
                                    // When the converter reports a file input, a separate inline
                                    // styled as a light grey outset box with the text Browse... is
                                    // added after the converter's own output, standing in for the
                                    // browse button.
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
                                    break;
                                }
                                else
                                {
                                    // The hidden path passes its own flag so the converter can
                                    // still write its result, and no Browse... inline is added to
                                    // either writer.
                                    bool ignored = false;
                                    InputConverter.Convert(reader, hiddenWriter, ref ignored);
                                    break;
                                }
                            }
                        case "textarea":
                            {
                                if (!hidden)
                                {
                                    TextAreaConverter.Convert(reader, writer, children);
                                    children.Add("textarea");
                                    break;
                                }
                                else
                                {
                                    TextAreaConverter.Convert(reader, hiddenWriter, children);
                                    break;
                                }
                            }
                    }
                }
                // Runs once after the last child, only for elements that have content; empty
                // elements skip it along with the loop.
                writer.ResetState();
            }
            // Closes the FO element opened at the start: fo:inline in the inline branch, the block
            // in the plain block case, or the inner fo:block when a container was used. With
            // display none nothing was opened, so nothing is closed.
            if (display != "none")
            {
                writer.WriteEndElement();
            }
            // Closes the outer fo:block-container after the inner block, keeping the nesting the
            // start of the method opened.
            if (useContainer)
            {
                writer.WriteEndElement();
            }
            // Matches the PushElement at the start and runs on every path, whether the element was
            // hidden, empty, inline or block.
            writer.PopElement();
        }
    }
}
