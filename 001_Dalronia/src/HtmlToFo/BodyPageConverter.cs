/*
 * Turns an HTML body element into the XSL-FO page setup and main flow. ConvertBody first reads the
 * body's presentational attributes into a table keyed by FO attribute names. It then converts the
 * child nodes into a separate buffered FoXmlWriter, dispatching on the lower-cased tag name,
 * recording each handled tag name in order and collecting the captions that div and table leave
 * behind. Only after the children are done does it write the layout-master-set, page-sequence,
 * title and flow to the real writer, since the page width step needs those captions. The buffered
 * markup is then copied in raw inside a block carrying the body's margins, fonts, colour and
 * alignment. The child writer is seeded from the parent's state beforehand, and the parent takes
 * the child's context back afterwards.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Drawing;
using System.IO;
using Dalronia.Xml;
namespace Dalronia.HtmlToFo
{
    using StyleMap = System.Collections.Hashtable;
    using LengthExpressionAttribute = Dalronia.Xml.LengthAttribute;
    internal class BodyPageConverter
    {
        /// <summary>
        /// Expects the reader on the body start element. For a non-empty body it returns with the
        /// reader on the matching body end element, or at end of input if none is found. Every FO
        /// element opened here is closed again before return.
        /// </summary>
        public static void ConvertBody(XmlReader reader, FoXmlWriter writer)
        {
            // Track current element
            writer.PushElement(reader.Name);

            string caption = "";
            System.Collections.ArrayList captions = new ArrayList();
            string value = null;
            // Maps FO attribute names to values. Each explicit Add below uses a different key, so
            // these Adds cannot collide with one another. Hashtable.Add throws on a key that is
            // already present.
            System.Collections.Hashtable attributes = new System.Collections.Hashtable();

            value = reader.GetAttribute("bgcolor");
            if (value != null)
            {
                attributes.Add("background-color", value);
            }

            value = reader.GetAttribute("background");
            if (value != null)
            {
                attributes.Add("background-image", value);
            }

            value = reader.GetAttribute("text");
            if (value != null)
            {
                attributes.Add("color", value);
            }

            value = reader.GetAttribute("link");
            if (value != null)
            {
                // The link colour goes onto the writer instead of into the table, so it never
                // becomes an attribute of region-body.
                writer.LinkColor = value;
            }

            value = reader.GetAttribute("id");
            if (value != null)
            {
                attributes.Add("id", value);
            }

            value = reader.GetAttribute("lang");
            if (value != null)
            {
                // Hyphens become spaces, so "en-US" is stored as "en US".
                value = value.Replace("-", " ");
                attributes.Add("language", value);
            }

            value = reader.GetAttribute("dir");
            if (value != null)
            {
                attributes.Add("dir", value);
            }

            value = reader.GetAttribute("xml:lang");
            if (value != null)
            {
                attributes.Add("xml:lang", value);
            }

            // parse html style attribute if exists
            value = reader.GetAttribute("style");
            if (value != null)
            {
                // The object is not kept. The table is passed in, so whatever the constructor
                // records there is later used for region-body and the flow block.
                StyleAttribute styleAttribute = new StyleAttribute(writer, value, attributes);
            }

            // parse global html attributes
            HtmlElementHelpers.CopyCssAttributes(reader, (FoXmlWriter) writer, attributes);

            // Children are written into a string buffer, not straight to the writer, because the
            // layout-master-set must come first in the output. Its width depends on the captions
            // that are only known once the children have been converted.
            System.IO.StringWriter buffer = new System.IO.StringWriter();
            FoXmlWriter childWriter = new FoXmlWriter(buffer, writer.ConversionContext, writer.RenderContext);
            // The child writer starts from the parent's state, so nested converters see the same
            // settings the parent has.
            childWriter.CopyStateFrom(writer);

            bool hasContent = false; // check for text content
            System.Collections.ArrayList elements = new ArrayList();
            // Moves the reader back from any attribute to the element so that IsEmptyElement
            // refers to the body itself.
            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
                childWriter.LoadStylesheets(reader);
                childWriter.GetLineNumber(reader);
                // Reads up to the body end element. Handlers are expected to consume their own
                // element, so the next Read lands on the following sibling.
                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement
                    && reader.LocalName.ToLower().Equals("body")))
                {
                    // Both are refreshed on each node before any handler runs, so handlers see
                    // values for the current node.
                    childWriter.PageNumber = childWriter.GetLineNumber(reader);
                    childWriter.Anchor = reader.Name;

                    //   handle CDATA
                    if (XmlNodeType.CDATA == reader.NodeType
                        || XmlNodeType.Text == reader.NodeType)
                    {
                        // ReadString consumes the text and leaves the reader on the next node.
                        // That node is then handled by the checks below within the same iteration,
                        // not by the next Read.
                        childWriter.WriteString(reader.ReadString());
                        hasContent = true;
                        elements.Add("text");
                    }
                    //   handle entity references
                    if (XmlNodeType.EntityReference == reader.NodeType)
                    {
                        // An entity reference becomes an inline holding the decoded text, with
                        // line feeds preserved.
                        childWriter.WriteStartElement("fo:inline");
                        childWriter.WriteAttributeString("linefeed-treatment", "preserve");
                        childWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
                        childWriter.WriteEndElement();
                        hasContent = true;
                        elements.Add("text");
                    }

                    // Needed because ReadString can stop on the body end element. Without this
                    // check, the loop's next Read would step past it and go on converting nodes
                    // beyond the body.
                    if (reader.NodeType == XmlNodeType.EndElement
                        && reader.LocalName.ToLower().Equals("body"))
                    { break; }

                    // switch
                    //     maps HTML tag name to tag handler
                    switch (reader.LocalName.ToLower())
                    {
                        // block tags
                        case "p": ParagraphHandler.Convert(reader, childWriter, elements); hasContent = true; elements.Add("p"); break;
                        case "pre": BlockConverter.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("pre"); break;
                        // A div or table handler leaves a caption on childWriter. It is read
                        // straight after the call and collected for the page width step.
                        case "div": DivConverter.RenderBlock(reader, childWriter, elements); caption = childWriter.Caption; captions.Add(caption); hasContent = true; elements.Add("div"); break;
                        case "blockquote": BlockConverter2.ConvertBlock(reader, childWriter, elements); hasContent = true; elements.Add("blockquote"); break;
                        case "address": AddressConverter.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("address"); break;
                        case "hr": HorizontalRuleWriter.WriteHorizontalRule(reader, childWriter, elements); hasContent = true; elements.Add("hr"); break;
                        case "table": TableConverter.ConvertElement(reader, childWriter, elements); caption = childWriter.Caption; captions.Add(caption); hasContent = true; elements.Add("table"); break;
                        case "h1": BlockElementWriter.WriteBlockElement(reader, childWriter, "h1", elements); hasContent = true; elements.Add("h1"); break;
                        case "h2": BlockElementWriter.WriteBlockElement(reader, childWriter, "h2", elements); hasContent = true; elements.Add("h2"); break;
                        case "h3": BlockElementWriter.WriteBlockElement(reader, childWriter, "h3", elements); hasContent = true; elements.Add("h3"); break;
                        case "h4": BlockElementWriter.WriteBlockElement(reader, childWriter, "h4", elements); hasContent = true; elements.Add("h4"); break;
                        case "h5": BlockElementWriter.WriteBlockElement(reader, childWriter, "h5", elements); hasContent = true; elements.Add("h5"); break;
                        case "h6": BlockElementWriter.WriteBlockElement(reader, childWriter, "h6", elements); hasContent = true; elements.Add("h6"); break;

                        // inline tags
                        case "abbr": ElementConverter.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("abbr"); break;
                        case "acronym": ElementConverter2.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("acronym"); break;
                        case "br": BrConverter.ConvertBr(reader, childWriter, elements); hasContent = true; elements.Add("br"); break;
                        case "cite": CiteConverter.WriteCite(reader, childWriter, elements); hasContent = true; elements.Add("cite"); break;
                        case "code": ElementConverter3.Convert(reader, childWriter, elements); hasContent = true; elements.Add("code"); break;
                        case "dfn": FoElementWriter.WriteElement(reader, childWriter, elements); hasContent = true; elements.Add("dfn"); break;
                        case "em": InlineTextConverter.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("em"); break;
                        case "kbd": KbdElement.ConvertKbd(reader, childWriter, elements); hasContent = true; elements.Add("kbd"); break;
                        case "q": HtmlToFoConverter.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("q"); break;
                        case "samp": ElementConverter4.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("samp"); break;
                        case "span": StyledElementConverter.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("span"); break;
                        case "strong": BlockElementConverter.Convert(reader, childWriter, elements); hasContent = true; elements.Add("strong"); break;
                        case "var": ElementConverter5.Convert(reader, childWriter, elements); hasContent = true; elements.Add("var"); break;
                        case "b": BoldElementConverter.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("b"); break;
                        case "big": ElementConverter6.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("big"); break;
                        case "i": BlockElementConverter2.Convert(reader, childWriter, elements); hasContent = true; elements.Add("i"); break;
                        case "small": SmallElement.Convert(reader, childWriter, elements); hasContent = true; elements.Add("small"); break;
                        case "sub": SubscriptConverter.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("sub"); break;
                        case "sup": SuperscriptConverter.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("sup"); break;
                        case "tt": TeletypeConverter.RenderTeletype(reader, childWriter, elements); hasContent = true; elements.Add("tt"); break;
                        case "del": DelElementConverter.ConvertDelElement(reader, childWriter, elements); hasContent = true; elements.Add("del"); break;
                        case "ins": InsConverter.ConvertInlineElement(reader, childWriter, elements); hasContent = true; elements.Add("ins"); break;
                        case "bdo": BdoConverter.ConvertBdo(reader, childWriter, elements); hasContent = true; elements.Add("bdo"); break;
                        case "img": ImageConverter.Convert(reader, childWriter, elements); hasContent = true; elements.Add("img"); break;
                        case "a": AnchorConverter.Convert(reader, childWriter, elements); hasContent = true; elements.Add("a"); break;

                        // lists
                        case "ol": OrderedListHandler.Convert(reader, childWriter, elements); hasContent = true; elements.Add("ol"); break;
                        case "ul": UnorderedListConverter.RenderUnorderedList(reader, childWriter, elements); hasContent = true; elements.Add("ul"); break;
                        case "dl": DefinitionListConverter.RenderDefinitionList(reader, childWriter, elements); hasContent = true; elements.Add("dl"); break;
                        // An li outside a list is wrapped in its own fo:list-block so the list
                        // item has a valid parent.
                        case "li": childWriter.WriteStartElement("fo:list-block");
                            ListItemWriter.WriteListItem(reader, childWriter, true, 0, elements);
                            childWriter.WriteEndElement();

                            elements.Add("li"); break;

                        // special tags
                        case "script": ScriptConverter.ConvertScript(reader, childWriter); hasContent = true; elements.Add("script"); break;

                        // forms
                        case "font": FontConverter.Convert(reader, childWriter, elements); hasContent = true; elements.Add("font"); break;
                        case "form": HtmlElementConverter.ConvertElement(reader, childWriter, elements); hasContent = true; elements.Add("form"); break;
                        case "label": LabelElement.ConvertLabel(reader, childWriter, elements); hasContent = true; elements.Add("label"); break;
                        case "input":
                            bool isFileInput = false;
                            // The converter reports through the ref flag whether the input was a
                            // file input. In that case a grey inline reading "Browse..." is
                            // written after it.
                            InputConverter.Convert(reader, childWriter, ref isFileInput);
                            if (isFileInput)
                            {
                                childWriter.WriteStartElement("fo:inline");
                                childWriter.WriteAttributeString("margin-left", "2pt");
                                childWriter.WriteAttributeString("margin-right", "2pt");
                                childWriter.WriteAttributeString("background", "lightgrey");
                                childWriter.WriteAttributeString("border", "1pt lightgrey outset");
                                childWriter.WriteString("Browse...");
                                childWriter.WriteEndElement();
                            }
                            hasContent = true; elements.Add("input");
                            break;
                        case "textarea": TextAreaConverter.Convert(reader, childWriter, elements); hasContent = true; elements.Add("textarea"); break;
                    }
                }
                // Runs only when the body had content to read.
                childWriter.ResetState();
            }

            // A copy taken before the bgcolor handling and the removal of color and text-align.
            // The margin and font values below are read from this copy.
            System.Collections.Hashtable styles = new System.Collections.Hashtable();
            foreach (string key in attributes.Keys)
            {
                styles.Add(key, attributes[key]);
            }
            StyleMap styleMap = new StyleMap(attributes);

            // Starts from the writer's current page width. That width is used as-is when no
            // captions were collected.
            LengthExpressionAttribute widthAttribute = new LengthExpressionAttribute(null, writer.PageWidth);
            {
                string width;
                int i;
                if (captions.Count > 0)
                {
                    width = writer.PageWidth;
                    // Folds each caption into the width. With captions "a" and "b" this yields
                    // GetMinimumLength(GetMinimumLength(PageWidth, "a"), "b").
                    for (i = 0; i < captions.Count; i++)
                    {
                        width = childWriter.GetMinimumLength(width, captions[i] as string);
                    }
                    widthAttribute = new LengthExpressionAttribute(null, width);
                }

                writer.PageWidth = widthAttribute.ToString();

                if (attributes.Contains("padding-left"))
                {
                    // Padding is added to the width expression only when its value contains none
                    // of "em", "ex" or "%". For example, width "600px" with padding-left "10px"
                    // becomes "600px + 10px".
                    if ((attributes["padding-left"].ToString().IndexOf("em") == -1)
                    && (attributes["padding-left"].ToString().IndexOf("ex") == -1)
                    && (attributes["padding-left"].ToString().IndexOf("%") == -1))
                    {
                        writer.PageWidth = writer.PageWidth + " + " + attributes["padding-left"];
                    }
                }

                if (attributes.Contains("padding-right"))
                {
                    if ((attributes["padding-right"].ToString().IndexOf("em") == -1)
                    && (attributes["padding-right"].ToString().IndexOf("ex") == -1)
                    && (attributes["padding-right"].ToString().IndexOf("%") == -1))
                    {
                        writer.PageWidth = writer.PageWidth + " + " + attributes["padding-right"];
                    }
                }

                // Rewrites every px unit into a pt expression with a factor. "600px + 10px"
                // becomes "600pt*0.7443 + 10pt*0.7443", which LengthExpressionAttribute then
                // parses.
                writer.PageWidth = writer.PageWidth.Replace("px", "pt*0.7443");
                writer.PageHeight = writer.PageHeight.Replace("px", "pt*0.7443");

                // Re-parses the rewritten width into its string form before the page size is set
                // from it.
                widthAttribute = new LengthExpressionAttribute(null, writer.PageWidth);
                writer.PageWidth = widthAttribute.ToString();
                writer.SetPageSize(writer.PageWidth);

                LengthExpressionAttribute heightAttribute = new LengthExpressionAttribute(null, writer.PageHeight);
                writer.PageHeight = heightAttribute.ToString();

                // replace , with . for negative length resolving
                writer.PageWidth = writer.PageWidth.Replace(",", ".");
                writer.PageHeight = writer.PageHeight.Replace(",", ".");

                // The page-width and page-height written below come from the configured page size
                // in points. The strings computed above are replaced here.
                writer.PageWidth = new LengthValue(writer.config.Page.Width, LengthValue.LengthUnit.Point).ToString();
                writer.PageHeight = new LengthValue(writer.config.Page.Height, LengthValue.LengthUnit.Point).ToString();

                // XSL-FO requires the layout-master-set before any page-sequence. This is why the
                // children were buffered rather than written in place.
                writer.WriteStartElement("fo:layout-master-set");
                writer.WriteStartElement("fo:simple-page-master");
                writer.WriteAttributeString("page-width", writer.PageWidth);
                writer.WriteAttributeString("page-height", writer.PageHeight);
                // The name "only" is the master that the page-sequence references further down.
                writer.WriteAttributeString("master-name", "only");
                writer.WriteStartElement("fo:region-body");

                // replace bgcolor with background-color
                if (attributes.Contains("bgcolor"))
                {
                    // A bgcolor entry is copied to background-color only when none exists.
                    // Otherwise it is dropped, so the two never both reach region-body.
                    if (!attributes.Contains("background-color"))
                    {
                        attributes.Add("background-color", attributes["bgcolor"]);
                    }
                    else
                    {
                        attributes.Remove("bgcolor");
                    }
                }

                // Writes all collected attributes onto region-body in Hashtable order, not
                // insertion order. Color and text-align are skipped here because they are written
                // onto the flow's block below.
                foreach (string name in attributes.Keys)
                {
                    // this durty color bug fixer
                    if ((name != "text-align")
                    && (name != "color"))
                    {
                        writer.WriteAttributeString(name, attributes[name] as string);
                    }
                }
                writer.WriteEndElement(); // fo:region-body
                writer.WriteEndElement(); // fo:simple-page-master

                // Defines a repeating sequence master over "only". The page-sequence below refers
                // to "only" directly.
                writer.WriteStartElement("fo:page-sequence-master");
                writer.WriteAttributeString("master-name", "all-pages");
                writer.WriteStartElement("fo:repeatable-page-master-reference");
                writer.WriteAttributeString("master-reference", "only");
                writer.WriteEndElement(); // fo:repeatable-page-master-reference
                writer.WriteEndElement(); // fo:page-sequence-master

                writer.WriteEndElement(); // fo:layout-master-set

                writer.WriteStartElement("fo:page-sequence");
                writer.WriteAttributeString("master-reference", "only");

                writer.WriteStartElement("fo:title");
                // The title comes from writer state set elsewhere, not from this body element.
                writer.WriteString(writer.Title);
                writer.WriteEndElement(); // fo:title

                writer.WriteStartElement("fo:flow");
                // "xsl-region-body" is the default name of the region-body declared above, so the
                // flow fills that region.
                writer.WriteAttributeString("flow-name", "xsl-region-body");

                // this durty margin empty block bug fixer
                writer.WriteStartElement("fo:block");
                writer.WriteAttributeString("padding-bottom", "0.01pt");
                writer.WriteEndElement(); // fo:block

                // The block that holds the converted body content and carries the body-level
                // margins, fonts and colour.
                writer.WriteStartElement("fo:block");

                if (styles.Contains("margin"))
                {
                    writer.WriteAttributeString("margin", styles["margin"] as string);
                }

                // When the body gives no margin for a side, that side falls back to the configured
                // crop value in points. Top, left, right and bottom are handled the same way.
                if (styles.Contains("margin-top"))
                {
                    writer.WriteAttributeString("margin-top", styles["margin-top"] as string);
                }
                else
                {
                    writer.WriteAttributeString("margin-top", new LengthValue(writer.config.Page.CropTop, LengthValue.LengthUnit.Point).ToString());
                }

                if (styles.Contains("margin-left"))
                {
                    writer.WriteAttributeString("margin-left", styles["margin-left"] as string);
                }
                else
                {
                    writer.WriteAttributeString("margin-left", new LengthValue(writer.config.Page.CropLeft, LengthValue.LengthUnit.Point).ToString());
                }

                if (styles.Contains("margin-right"))
                {
                    writer.WriteAttributeString("margin-right", styles["margin-right"] as string);
                }
                else
                {
                    writer.WriteAttributeString("margin-right", new LengthValue(writer.config.Page.CropRight, LengthValue.LengthUnit.Point).ToString());
                }

                if (styles.Contains("margin-bottom"))
                {
                    writer.WriteAttributeString("margin-bottom", styles["margin-bottom"] as string);
                }
                else
                {
                    writer.WriteAttributeString("margin-bottom", new LengthValue(writer.config.Page.CropBottom, LengthValue.LengthUnit.Point).ToString());
                }

                // Font properties are copied only when present. Nothing is written for them by
                // default.
                if (styles.Contains("font"))
                {
                    writer.WriteAttributeString("font", styles["font"] as string);
                }
                if (styles.Contains("font-family"))
                {
                    writer.WriteAttributeString("font-family", styles["font-family"] as string);
                }
                if (styles.Contains("font-style"))
                {
                    writer.WriteAttributeString("font-style", styles["font-style"] as string);
                }
                if (styles.Contains("font-weight"))
                {
                    writer.WriteAttributeString("font-weight", styles["font-weight"] as string);
                }
                if (styles.Contains("font-size"))
                {
                    writer.WriteAttributeString("font-size", styles["font-size"] as string);
                }
                if (styles.Contains("font-variant"))
                {
                    writer.WriteAttributeString("font-variant", styles["font-variant"] as string);
                }
                if (styles.Contains("font-stretch"))
                {
                    writer.WriteAttributeString("font-stretch", styles["font-stretch"] as string);
                }

                if (attributes.Contains("color"))
                {
                    // Color goes on this block so the content inherits it. It is removed from the
                    // table after writing.
                    writer.WriteAttributeString("color", attributes["color"] as string);
                    attributes.Remove("color");
                }

                // write text-align attr
                bool hasTextAlign = attributes.Contains("text-align");
                if (hasTextAlign)
                {
                    // Text alignment gets its own nested block around the content. It is closed
                    // again after the buffer is written.
                    writer.WriteStartElement("fo:block");
                    writer.WriteAttributeString("text-align", attributes["text-align"] as string);
                    attributes.Remove("text-align");
                }
                // The buffer is written only when hasContent is set. li sets no flag, so a body
                // holding only li elements yields an empty block.
                if (hasContent)
                {
                    // The buffered FO markup is inserted unescaped, and the parent then takes over
                    // the child writer's context.
                    writer.WriteRaw(buffer.ToString());
                    writer.CopyContextFrom(childWriter);
                }
                if (hasTextAlign)
                {
                    writer.WriteEndElement();
                }

                // Closes the content block, flow and page-sequence in reverse order of opening.
                writer.WriteEndElement(); // fo:block
                writer.WriteEndElement(); // fo:flow
                writer.WriteEndElement(); // fo:page-sequence
                // Pairs with the PushElement at the start of the method.
                writer.PopElement();
            }
        }
    }
}
