/*
 * Converts an HTML font element and its children into XSL-FO. Depending on the resolved CSS
 * display value, it writes either a block-level wrapper (an fo:block, optionally inside an
 * fo:block-container) or an fo:inline. The legacy size, face and color attributes and the common
 * id, lang, dir and xml:lang attributes are mapped to FO properties before the inline style and
 * the copied CSS attributes are applied. The same XmlReader then walks the children up to the
 * matching font end tag: text and entities are written directly, and each recognised child element
 * goes to its own converter, including this method for nested font elements. Under display:none no
 * element is opened on the main writer, and all children go to a separate in-memory writer, so the
 * reader still advances past the hidden content.
 */
using System;
using System.Xml;
using System.Collections;
namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// Converts an HTML font element and its content to XSL-FO
	/// </summary>
    class FontConverter
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FontConverter()
        {
        }
		
        /// <summary>
        /// Writes the font element as an fo:block or fo:inline and converts its children.
        /// </summary>
        public static void Convert(System.Xml.XmlReader reader, Dalronia.HtmlToFo.FoXmlWriter writer, System.Collections.ArrayList content)
        {
            // Records this element's name on the writer's element stack; it is paired with the
            // PopElement call that is the method's last step, after every FO element opened here
            // has been closed.
            writer.PushElement((string)reader.Name);
            // Set only on the block path. It later decides whether an inner fo:block is opened and
            // whether a second end element is written at the end.
            bool useContainer = false;
            // Set only for display:none. It routes every child node to hiddenWriter instead of the
            // main writer.
            bool hidden = false;
            // The display value from the inline style attribute takes precedence, and the helper
            // lookup below runs only when the style gives none. A null result from both matches
            // none of the checks and falls through to the inline branch.
            string display = Dalronia.HtmlToFo.StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
            if (display == null)
            {
                display = Dalronia.HtmlToFo.HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
            }
            // Example: style="display:none" sets hidden. Both branches below are then skipped, so
            // no FO element is opened, and the closing WriteEndElement at the end is suppressed as
            // well.
            if (display == "none")
            {
                hidden = true;
            }
            // list-item is treated the same as block here. Both produce a plain block-level
            // wrapper rather than any list structure.
            if (display == "block" || display == "list-item")
            {
                // Either this check or the overflow check below is enough to switch to a
                // block-container. Both receive the raw style string plus the reader and writer
                // for context.
                if (Dalronia.HtmlToFo.StyleAttribute.NeedsBlockContainer((string)reader.GetAttribute("style"),
                    reader, writer))
                {
                    useContainer = true;
                }
                if (Dalronia.HtmlToFo.StyleAttribute.HasOverflow((string)reader.GetAttribute("style"),
                    reader, writer))
                {
                    useContainer = true;
                }
                // The outer element is opened before any attributes are written, so on the
                // container path the id, language, font and style properties below land on the
                // block-container. The inner block is opened only after them.
                if (useContainer)
                {
                    writer.WriteStartElement("fo:block-container");
                }
                else
                {
                    writer.WriteStartElement("fo:block");
                }
                // One variable is reused for each attribute lookup. An attribute missing from the
                // source element is simply not written.
                string value = null;
                value = reader.GetAttribute("id");
                if (value != null)
                {
                    writer.WriteAttributeString("id", value);
                }
                value = reader.GetAttribute("lang");
                if (value != null)
                {
                    // Hyphens in the language tag are replaced with spaces before it is written as
                    // the FO language property; for example, lang="en-US" becomes language="en
                    // US".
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
                // Maps the HTML size scale 1 to 7 to fixed point sizes. Only these exact strings
                // match, so relative forms such as "+1" or "-2" fall to the default case.
                value = reader.GetAttribute("size");
                if (value != null)
                {
                    switch (value)
                    {
                        case "1":
                            {
                                writer.WriteAttributeString("font-size", "7pt");
                                break;
                            }

                        case "2":
                            {
                                writer.WriteAttributeString("font-size", "10pt");
                                break;
                            }

                        case "3":
                            {
                                writer.WriteAttributeString("font-size", "12pt");
                                break;
                            }

                        case "4":
                            {
                                writer.WriteAttributeString("font-size", "14pt");
                                break;
                            }

                        case "5":
                            {
                                writer.WriteAttributeString("font-size", "18pt");
                                break;
                            }

                        case "6":
                            {
                                writer.WriteAttributeString("font-size", "24pt");
                                break;
                            }

                        case "7":
                            {
                                writer.WriteAttributeString("font-size", "37pt");
                                break;
                            }

                        // An unrecognised size such as "+1" or "8" adds a warning to the shared
                        // conversion context, located from the writer and the offending value. It
                        // then falls back to 12pt, the same value as size 3, so the output still
                        // carries a font size.
                        default:
                            {
                                writer.ConversionContext.Warnings.Add(
                                    new Dalronia.Core.Warning(
                                    "invalid size range is used in font",
                                    "Dalronia.XHTML",
                                    Dalronia.HtmlToFo.WarningLocation.Create(writer, value)));
                                writer.WriteAttributeString("font-size", "12pt");
                                break;
                            }
                    }
                }
                // The face value is copied verbatim into font-family, so a comma-separated list of
                // faces passes through unchanged.
                value = reader.GetAttribute("face");
                if (value != null)
                {
                    writer.WriteAttributeString("font-family", value);
                }
                value = reader.GetAttribute("color");
                if (value != null)
                {
                    writer.WriteAttributeString("color", value);
                }
                // The style attribute and the copied CSS attributes are applied after the legacy
                // font attributes. Constructing StyleAttribute with the writer is the only use of
                // that object, and the instance is not kept.
                value = reader.GetAttribute("style");
                if (value != null)
                {
                    new Dalronia.HtmlToFo.StyleAttribute(writer, value);
                }
                // Runs for every visible font element on both branches, after the explicit
                // attribute mapping above.
                Dalronia.HtmlToFo.HtmlElementHelpers.CopyCssAttributes(reader, writer);
                // These container-only properties are written while the block-container is still
                // the open element, before the inner fo:block is started below. Written later,
                // they would attach to that inner block instead.
                if (useContainer)
                {
                    writer.WriteAttributeString("overflow", "visible");
                    writer.WriteAttributeString("top", "100%");
                }
                // The inner fo:block holds the actual content. The two WriteEndElement calls at
                // the end close it first and then the container.
                if (useContainer)
                {
                    writer.WriteStartElement("fo:block");
                }
            }
            else if (display != "none")
            {
                // Any display other than block, list-item or none, including no display value at
                // all, produces an fo:inline. It carries the same attribute mapping as the block
                // path but no container handling.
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
                    // Same hyphen-to-space conversion as on the block path, so "en-US" becomes "en
                    // US" here too.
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
                // Same size table and 12pt fallback as the block path. The two copies are
                // independent, so a change to one does not affect the other.
                value = reader.GetAttribute("size");
                if (value != null)
                {
                    switch (value)
                    {
                        case "1":
                            {
                                writer.WriteAttributeString("font-size", "7pt");
                                break;
                            }

                        case "2":
                            {
                                writer.WriteAttributeString("font-size", "10pt");
                                break;
                            }

                        case "3":
                            {
                                writer.WriteAttributeString("font-size", "12pt");
                                break;
                            }

                        case "4":
                            {
                                writer.WriteAttributeString("font-size", "14pt");
                                break;
                            }

                        case "5":
                            {
                                writer.WriteAttributeString("font-size", "18pt");
                                break;
                            }

                        case "6":
                            {
                                writer.WriteAttributeString("font-size", "24pt");
                                break;
                            }

                        case "7":
                            {
                                writer.WriteAttributeString("font-size", "37pt");
                                break;
                            }

                        default:
                            {
                                writer.ConversionContext.Warnings.Add(
                                    new Dalronia.Core.Warning(
                                    "invalid size range is used in font",
                                    "Dalronia.XHTML",
                                    Dalronia.HtmlToFo.WarningLocation.Create(writer, value)));
                                writer.WriteAttributeString("font-size", "12pt");
                                break;
                            }
                    }
                }
                value = reader.GetAttribute("face");
                if (value != null)
                {
                    writer.WriteAttributeString("font-family", value);
                }
                value = reader.GetAttribute("color");
                if (value != null)
                {
                    writer.WriteAttributeString("color", value);
                }
                value = reader.GetAttribute("style");
                if (value != null)
                {
                    new Dalronia.HtmlToFo.StyleAttribute(writer, value);
                }
                Dalronia.HtmlToFo.HtmlElementHelpers.CopyCssAttributes(reader, writer);
            }
            // This writer receives content under display:none. It shares the conversion and render
            // contexts, so anything the child converters record through those contexts still
            // reaches the shared ones. Its StringWriter text is never copied into the main writer.
            System.IO.StringWriter hiddenOutput = new System.IO.StringWriter();
            Dalronia.HtmlToFo.FoXmlWriter hiddenWriter = new Dalronia.HtmlToFo.FoXmlWriter(
                hiddenOutput, writer.ConversionContext, writer.RenderContext);
            // Holds tags for the visible children, each appended after its child is written, for
            // example "text", "b" or "p". The same list is also passed to every child converter.
            // Hidden children are not tagged here.
            System.Collections.ArrayList children = new System.Collections.ArrayList();
            // Moves the reader back from any attribute to the element node, so IsEmptyElement
            // below describes the font tag itself.
            reader.MoveToElement();
            // A self-closing <font/> has no children and no end tag. For it, the read loop, the
            // stylesheet loading and ResetState are all skipped.
            if (!reader.IsEmptyElement)
            {
                // Stylesheets are loaded and the line number is looked up once, before the first
                // child node is read.
                writer.LoadStylesheets(reader);
                writer.GetLineNumber(reader);
                // Font end tags are matched on their lower-cased local name. A nested font child
                // is handled by the recursive case below, which stops on its own end tag; the next
                // Read here then moves past that tag, so this loop continues until it reaches its
                // own end tag.
                while (reader.Read() && !(reader.NodeType 
                    == System.Xml.XmlNodeType.EndElement && 
                    reader.LocalName.ToLower().Equals("font")))
                {
                    // Before each node is handled, the writer's PageNumber is set from
                    // GetLineNumber and its Anchor from the node name, so the converters called
                    // below see values for the current node.
                    writer.PageNumber = writer.GetLineNumber(reader);
                    writer.Anchor = reader.Name;
                    // ReadString consumes the whole text run and leaves the reader on the next
                    // non-text node, which the checks below then handle in the same pass, which is
                    // why these are separate if statements. Example: in <font>hi<b>x</b></font>,
                    // "hi" is written, the reader lands on <b>, and the switch converts it in the
                    // same iteration.
                    if (System.Xml.XmlNodeType.CDATA == reader.NodeType ||
                        System.Xml.XmlNodeType.Text == reader.NodeType)
                    {
                        if (!hidden)
                        {
                            // Visible text goes directly into the current fo:block or fo:inline
                            // and is tagged "text".
                            writer.WriteString(reader.ReadString());
                            children.Add("text");
                        }
                        else
                        {
                            hiddenWriter.WriteString(reader.ReadString());
                        }
                    }
                    // Entity reference nodes appear only when the reader leaves entities
                    // unexpanded. Each one is decoded by name and wrapped in an fo:inline with
                    // linefeed-treatment="preserve", so any line feed it produces is kept.
                    if (System.Xml.XmlNodeType.EntityReference == reader.NodeType)
                    {
                        if (!hidden)
                        {
                            writer.WriteStartElement("fo:inline");
                            writer.WriteAttributeString("linefeed-treatment", "preserve");
                            writer.WriteString(Dalronia.HtmlToFo.HtmlEntityDecoder.DecodeEntities(reader.Name));
                            writer.WriteEndElement();
                            children.Add("text");
                        }
                        else
                        {
                            hiddenWriter.WriteStartElement("fo:inline");
                            hiddenWriter.WriteAttributeString("linefeed-treatment", "preserve");
                            hiddenWriter.WriteString(Dalronia.HtmlToFo.HtmlEntityDecoder.DecodeEntities(reader.Name));
                            hiddenWriter.WriteEndElement();
                        }
                    }
                    // This check is needed because ReadString can leave the reader directly on the
                    // closing font tag. The while condition only tests the node after the next
                    // Read, so it would never see this one. Example: in <font>hi</font>, reading
                    // "hi" stops on </font>, and this break ends the loop.
                    if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("font"))
                    {
                        break;
                    }
                    // Names are compared lower-cased, so <B> and <b> take the same case. Visible
                    // children go to writer and are tagged; hidden ones go to hiddenWriter
                    // untagged. An element name with no case has its tags skipped, but any text
                    // inside it is still written by the text handling above on later iterations.
                    switch (reader.LocalName.ToLower())
                    {
                        case "abbr": { if (!hidden) { Dalronia.HtmlToFo.ElementConverter.ConvertElement(reader, writer, children); children.Add("abbr"); } else { Dalronia.HtmlToFo.ElementConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "acronym": { if (!hidden) { Dalronia.HtmlToFo.ElementConverter2.ConvertElement(reader, writer, children); children.Add("acronym"); } else { Dalronia.HtmlToFo.ElementConverter2.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "br": { if (!hidden) { Dalronia.HtmlToFo.BrConverter.Convert(reader, writer, children); children.Add("br"); } else { Dalronia.HtmlToFo.BrConverter.Convert(reader, hiddenWriter, children); } break; }
                        case "cite": { if (!hidden) { Dalronia.HtmlToFo.CiteConverter.WriteCite(reader, writer, children); children.Add("cite"); } else { Dalronia.HtmlToFo.CiteConverter.WriteCite(reader, hiddenWriter, children); } break; }
                        case "code": { if (!hidden) { Dalronia.HtmlToFo.ElementConverter3.Convert(reader, writer, children); children.Add("code"); } else { Dalronia.HtmlToFo.ElementConverter3.Convert(reader, hiddenWriter, children); } break; }
                        case "dfn": { if (!hidden) { Dalronia.HtmlToFo.FoElementWriter.WriteElement(reader, writer, children); children.Add("dfn"); } else { Dalronia.HtmlToFo.FoElementWriter.WriteElement(reader, hiddenWriter, children); } break; }
                        case "em": { if (!hidden) { Dalronia.HtmlToFo.InlineTextConverter.ConvertElement(reader, writer, children); children.Add("em"); } else { Dalronia.HtmlToFo.InlineTextConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "kbd": { if (!hidden) { Dalronia.HtmlToFo.KbdElement.ConvertKbd(reader, writer, children); children.Add("kbd"); } else { Dalronia.HtmlToFo.KbdElement.ConvertKbd(reader, hiddenWriter, children); } break; }
                        case "q": { if (!hidden) { Dalronia.HtmlToFo.HtmlToFoConverter.ConvertElement(reader, writer, children); children.Add("q"); } else { Dalronia.HtmlToFo.HtmlToFoConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "samp": { if (!hidden) { Dalronia.HtmlToFo.ElementConverter4.ConvertElement(reader, writer, children); children.Add("samp"); } else { Dalronia.HtmlToFo.ElementConverter4.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "span": { if (!hidden) { Dalronia.HtmlToFo.StyledElementConverter.ConvertElement(reader, writer, children); children.Add("span"); } else { Dalronia.HtmlToFo.StyledElementConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "strong": { if (!hidden) { Dalronia.HtmlToFo.BlockElementConverter.Convert(reader, writer, children); children.Add("strong"); } else { Dalronia.HtmlToFo.BlockElementConverter.Convert(reader, hiddenWriter, children); } break; }
                        case "var": { if (!hidden) { Dalronia.HtmlToFo.ElementConverter5.Convert(reader, writer, children); children.Add("var"); } else { Dalronia.HtmlToFo.ElementConverter5.Convert(reader, hiddenWriter, children); } break; }
                        case "b": { if (!hidden) { Dalronia.HtmlToFo.BoldElementConverter.ConvertElement(reader, writer, children); children.Add("b"); } else { Dalronia.HtmlToFo.BoldElementConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "big": { if (!hidden) { Dalronia.HtmlToFo.ElementConverter6.ConvertElement(reader, writer, children); children.Add("big"); } else { Dalronia.HtmlToFo.ElementConverter6.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "i": { if (!hidden) { Dalronia.HtmlToFo.BlockElementConverter2.Convert(reader, writer, children); children.Add("i"); } else { Dalronia.HtmlToFo.BlockElementConverter2.Convert(reader, hiddenWriter, children); } break; }
                        case "small": { if (!hidden) { Dalronia.HtmlToFo.SmallElement.Convert(reader, writer, children); children.Add("small"); } else { Dalronia.HtmlToFo.SmallElement.Convert(reader, hiddenWriter, children); } break; }
                        case "sub": { if (!hidden) { Dalronia.HtmlToFo.SubscriptConverter.ConvertElement(reader, writer, children); children.Add("sub"); } else { Dalronia.HtmlToFo.SubscriptConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "sup": { if (!hidden) { Dalronia.HtmlToFo.SuperscriptConverter.ConvertElement(reader, writer, children); children.Add("sup"); } else { Dalronia.HtmlToFo.SuperscriptConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "tt": { if (!hidden) { Dalronia.HtmlToFo.TeletypeConverter.RenderTeletype(reader, writer, children); children.Add("tt"); } else { Dalronia.HtmlToFo.TeletypeConverter.RenderTeletype(reader, hiddenWriter, children); } break; }
                        case "del": { if (!hidden) { Dalronia.HtmlToFo.DelElementConverter.ConvertDelElement(reader, writer, children); children.Add("del"); } else { Dalronia.HtmlToFo.DelElementConverter.ConvertDelElement(reader, hiddenWriter, children); } break; }
                        case "ins": { if (!hidden) { Dalronia.HtmlToFo.InsConverter.ConvertInlineElement(reader, writer, children); children.Add("ins"); } else { Dalronia.HtmlToFo.InsConverter.ConvertInlineElement(reader, hiddenWriter, children); } break; }
                        case "bdo": { if (!hidden) { Dalronia.HtmlToFo.BdoConverter.ConvertBdo(reader, writer, children); children.Add("bdo"); } else { Dalronia.HtmlToFo.BdoConverter.ConvertBdo(reader, hiddenWriter, children); } break; }
                        case "img": { if (!hidden) { Dalronia.HtmlToFo.ImageConverter.Convert(reader, writer, children); children.Add("img"); } else { Dalronia.HtmlToFo.ImageConverter.Convert(reader, hiddenWriter, children); } break; }
                        case "a": { if (!hidden) { Dalronia.HtmlToFo.AnchorConverter.Convert(reader, writer, children); children.Add("a"); } else { Dalronia.HtmlToFo.AnchorConverter.Convert(reader, hiddenWriter, children); } break; }
                        case "p": { if (!hidden) { Dalronia.HtmlToFo.ParagraphHandler.Convert(reader, writer, children); children.Add("p"); } else { Dalronia.HtmlToFo.ParagraphHandler.Convert(reader, hiddenWriter, children); } break; }
                        case "pre": { if (!hidden) { Dalronia.HtmlToFo.BlockConverter.ConvertElement(reader, writer, children); children.Add("pre"); } else { Dalronia.HtmlToFo.BlockConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "div": { if (!hidden) { Dalronia.HtmlToFo.DivConverter.RenderBlock(reader, writer, children); children.Add("div"); } else { Dalronia.HtmlToFo.DivConverter.RenderBlock(reader, hiddenWriter, children); } break; }
                        case "blockquote": { if (!hidden) { Dalronia.HtmlToFo.BlockConverter2.ConvertBlock(reader, writer, children); children.Add("blockquote"); } else { Dalronia.HtmlToFo.BlockConverter2.ConvertBlock(reader, hiddenWriter, children); } break; }
                        case "address": { if (!hidden) { Dalronia.HtmlToFo.AddressConverter.ConvertElement(reader, writer, children); children.Add("address"); } else { Dalronia.HtmlToFo.AddressConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "hr": { if (!hidden) { Dalronia.HtmlToFo.HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children); children.Add("hr"); } else { Dalronia.HtmlToFo.HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children); } break; }
                        case "table": { if (!hidden) { Dalronia.HtmlToFo.TableConverter.ConvertElement(reader, writer, children); children.Add("table"); } else { Dalronia.HtmlToFo.TableConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "h1": { if (!hidden) { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h1", children); children.Add("h1"); } else { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children); } break; }
                        case "h2": { if (!hidden) { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h2", children); children.Add("h2"); } else { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", children); } break; }
                        case "h3": { if (!hidden) { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h3", children); children.Add("h3"); } else { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", children); } break; }
                        case "h4": { if (!hidden) { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h4", children); children.Add("h4"); } else { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", children); } break; }
                        case "h5": { if (!hidden) { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h5", children); children.Add("h5"); } else { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", children); } break; }
                        case "h6": { if (!hidden) { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, writer, "h6", children); children.Add("h6"); } else { Dalronia.HtmlToFo.BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", children); } break; }
                        case "ol": { if (!hidden) { Dalronia.HtmlToFo.OrderedListHandler.Convert(reader, writer, children); children.Add("ol"); } else { Dalronia.HtmlToFo.OrderedListHandler.Convert(reader, hiddenWriter, children); } break; }
                        case "ul": { if (!hidden) { Dalronia.HtmlToFo.UnorderedListConverter.RenderUnorderedList(reader, writer, children); children.Add("ul"); } else { Dalronia.HtmlToFo.UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children); } break; }
                        case "dl": { if (!hidden) { Dalronia.HtmlToFo.DefinitionListConverter.RenderDefinitionList(reader, writer, children); children.Add("dl"); } else { Dalronia.HtmlToFo.DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children); } break; }
                        // A bare li outside any list is wrapped in its own fo:list-block on the
                        // visible path. On the hidden path, ListItemWriter is called without that
                        // wrapper.
                        case "li": { if (!hidden) { writer.WriteStartElement("fo:list-block"); Dalronia.HtmlToFo.ListItemWriter.WriteListItem(reader, writer, true, 0, children); writer.WriteEndElement(); children.Add("li"); } else { Dalronia.HtmlToFo.ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children); } break; }
                        // ScriptConverter is the only converter here that does not receive the
                        // children list.
                        case "script": { if (!hidden) { Dalronia.HtmlToFo.ScriptConverter.ConvertScript(reader, writer); children.Add("script"); } else { Dalronia.HtmlToFo.ScriptConverter.ConvertScript(reader, hiddenWriter); } break; }
                        // Nested font elements recurse into this method. When the outer font is
                        // hidden, the nested call gets hiddenWriter, so its content stays out of
                        // the main output even if its own display is not none.
                        case "font": { if (!hidden) { Dalronia.HtmlToFo.FontConverter.Convert(reader, writer, children); children.Add("font"); } else { Dalronia.HtmlToFo.FontConverter.Convert(reader, hiddenWriter, children); } break; }
                        case "form": { if (!hidden) { Dalronia.HtmlToFo.HtmlElementConverter.ConvertElement(reader, writer, children); children.Add("form"); } else { Dalronia.HtmlToFo.HtmlElementConverter.ConvertElement(reader, hiddenWriter, children); } break; }
                        case "input":
                            {
                                if (!hidden)
                                {
                                    bool isFileInput = false;
                                    // InputConverter reports through the ref flag whether it wrote
                                    // a file input. Only in that case is a light-grey inline box
                                    // reading "Browse..." appended after it.
                                    Dalronia.HtmlToFo.InputConverter.Convert(reader, writer, ref isFileInput);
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
                                    // On the hidden path the flag is ignored, and no "Browse..."
                                    // box is written.
                                    bool ignored = false;
                                    Dalronia.HtmlToFo.InputConverter.Convert(reader, hiddenWriter, ref ignored);
                                }
                                break;
                            }

                        case "label": { if (!hidden) { Dalronia.HtmlToFo.LabelElement.ConvertLabel(reader, writer, children); children.Add("label"); } else { Dalronia.HtmlToFo.LabelElement.ConvertLabel(reader, hiddenWriter, children); } break; }
                        case "textarea": { if (!hidden) { Dalronia.HtmlToFo.TextAreaConverter.Convert(reader, writer, children); children.Add("textarea"); } else { Dalronia.HtmlToFo.TextAreaConverter.Convert(reader, hiddenWriter, children); } break; }
                    }
                }
                // Called once, after the last child, and only for font elements that are not
                // self-closing.
                writer.ResetState();
            }
            // Closes the fo:inline, or on the block path the fo:block, which is the inner block
            // when a container was opened. Nothing was opened for display:none, so nothing is
            // closed in that case.
            if (display != "none")
            {
                writer.WriteEndElement();
            }
            // Closes the fo:block-container last, which reverses the opening order of container
            // and then inner block.
            if (useContainer)
            {
                writer.WriteEndElement();
            }
            // Pairs with the PushElement call at the start and runs for every display value,
            // including none.
            writer.PopElement();
        }
    }
}
