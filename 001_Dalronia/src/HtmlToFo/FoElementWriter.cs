/*
 * Converts one HTML dfn element, read from an XmlReader, into XSL-FO on an FoXmlWriter. The
 * element becomes an fo:inline, or an fo:block (wrapped in an fo:block-container when style
 * helpers ask for one) when its display is block or list-item. It gets copied id, language,
 * direction and style attributes and is always forced to italic. Child nodes are then read one by
 * one until the closing dfn and handed to a per-tag converter, which shares the reader and a list
 * that records what was written. When display is none, the children go to a throwaway writer
 * instead, so they are consumed from the reader but never reach the output.
 */
namespace Dalronia.HtmlToFo
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Xml;

    internal class FoElementWriter
    {
        /// <summary>
        /// Expects the reader on a dfn start element and leaves it on the matching dfn end element,
        /// or at end of input. PushElement and PopElement bracket the whole call, so the writer's
        /// element stack is the same on return. The al argument is not read or changed here;
        /// children record into the local al1 instead.
        /// </summary>
        public static void WriteElement(XmlReader reader, FoXmlWriter writer, ArrayList al)
        {
            writer.PushElement(reader.Name);

            bool pblock = false;
            // Set only for display none; from then on every child converter is given tempWriter
            // instead of writer.
            bool isUnderDisplayNone = false;

            // True when the block branch below opened an fo:block; it picks between the block and
            // inline branches and the closing path.
            bool isBlockInline = false;

            // A display value in the inline style attribute wins; the helper lookup runs only when
            // the style has no display entry.
            string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");

            if (display == null)
            {
                display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
            }

            if (display == "none")
            {
                isUnderDisplayNone = true;
            }
            
            // list-item is treated the same as block. A null display, none, or any other value
            // falls through to the inline branch.
            if (display == "block" || display == "list-item")
            {
            	isBlockInline = true;
            
                if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
                {
                    pblock = true;
                }

				// Either check alone is enough to switch to a block-container; pblock is never
				// reset to false once set.
				if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
				{
					pblock = true;
				}

                // With pblock the output nests fo:block-container > fo:block > content. Without
                // it, a single fo:block holds the content.
                if (pblock)
                {
                    writer.WriteStartElement("fo:block-container");
                }
                else
                {
                    writer.WriteStartElement("fo:block");
                }

                string s = null;

                // The attributes below are written onto the element just opened, which is the
                // block-container when pblock is true.
                s = reader.GetAttribute("id");
                if (s != null)
                {
                    writer.WriteAttributeString("id",s);
                }

                s = reader.GetAttribute("lang");
                if (s != null)
                {
                    // Hyphens become spaces, so lang="en-US" is written as language="en US".
                    s = s.Replace("-"," ");
                    writer.WriteAttributeString("language", s);
                }
                
                s = reader.GetAttribute("dir");
                if (s != null)
                {
                	writer.WriteAttributeString("dir", s);
                }

                s = reader.GetAttribute("xml:lang");
                if (s != null)
                {
                    writer.WriteAttributeString("xml:lang", s);
                }

                s = reader.GetAttribute("style");
                if (s != null)
                {
                    // The instance is discarded; the constructor is called only for what it writes
                    // to writer.
                    new StyleAttribute(writer, s);
                }

				HtmlElementHelpers.CopyCssAttributes(reader, writer);

				// Written after the style and CSS copies, so every dfn carries font-style="italic"
				// whatever its own style says.
				writer.WriteAttributeString("font-style", "italic");

                // These must be written while the block-container is still the open element; after
                // the inner fo:block opens they would land on that block instead.
                if (pblock)
                {
                    writer.WriteAttributeString("overflow", "visible");
                    writer.WriteAttributeString("top", "100%");
                }

                // Opens the inner block that holds the content; it is the first element closed at
                // the end.
                if (pblock)
                {
                    writer.WriteStartElement("fo:block");
                }
            }

            // Inline path for every display other than block and list-item, including none. A
            // hidden dfn therefore still writes an empty fo:inline with its attributes to the real
            // output.
            if (!isBlockInline)
            {
                writer.WriteStartElement("fo:inline");

                string s = null;

                // Same attribute copying as the block branch, in the same order, ending with the
                // forced italic.
                s = reader.GetAttribute("id");
                if (s != null)
                {
                    writer.WriteAttributeString("id",s);
                }

                s=reader.GetAttribute("lang");
                if (s != null)
                {
                    s=s.Replace("-", " ");
                    writer.WriteAttributeString("language",s);
                }
                
                s=reader.GetAttribute("dir");
                if (s != null)
                {
                    writer.WriteAttributeString("dir",s);
                                }
                s=reader.GetAttribute("xml:lang");
                if (s != null)
                {
                    writer.WriteAttributeString("xml:lang",s);
                }

                s=reader.GetAttribute("style");
                if (s != null)
                {
                    new StyleAttribute(writer,s);
                }

				HtmlElementHelpers.CopyCssAttributes(reader, writer);

				writer.WriteAttributeString("font-style", "italic");
			}

            // Sink for hidden content: it shares the real writer's conversion and render contexts,
            // but its StringWriter output is never read, so anything written here is dropped.
            StringWriter sw = new StringWriter();
            FoXmlWriter tempWriter = new FoXmlWriter(sw, writer.ConversionContext, writer.RenderContext);
			// Collects a marker per visible child ("text" or the tag name) for the child
			// converters to share; hidden children add nothing.
			ArrayList al1 = new ArrayList();

            // The attribute helpers above may leave the reader on an attribute node.
            // IsEmptyElement is only meaningful on the element node, so the reader is moved back
            // first.
            reader.MoveToElement();
            // For <dfn/> the loop is skipped and only the closing steps run, giving an empty
            // fo:inline or fo:block.
            if (!reader.IsEmptyElement)
            {
				// Runs once, before any child is converted.
				writer.LoadStylesheets(reader);

				writer.GetLineNumber(reader);

				// Each pass handles the node Read lands on, then any node a text read moved the
				// reader onto. The loop ends on the closing dfn or at end of input.
				while (reader.Read())
                {
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("dfn"))
						break;

					// Refreshed for every node so that child converters see the current position
					// and node name through the writer.
					writer.PageNumber = writer.GetLineNumber(reader);
					writer.Anchor = reader.Name;
					
					if (XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType)
					{
						if (!isUnderDisplayNone)
						{
							// ReadString consumes the text and leaves the reader on the following
							// node. That node is then checked and switched on in this same pass,
							// not skipped by the next Read.
							writer.WriteString(reader.ReadString());
							// One "text" marker per text run, so "a &amp; b" written as three
							// pieces adds three markers.
							al1.Add("text"); 
						}
						else
						{
							tempWriter.WriteString(reader.ReadString());
						}

						
					}

					if (XmlNodeType.EntityReference == reader.NodeType)
					{
						if (!isUnderDisplayNone)
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("linefeed-treatment","preserve");
							// The entity name is decoded to its characters and wrapped in its own
							// fo:inline with linefeed-treatment preserve.
							writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							writer.WriteEndElement();
							al1.Add("text"); 
						}
						else
						{
							tempWriter.WriteStartElement("fo:inline");
							tempWriter.WriteAttributeString("linefeed-treatment","preserve");
							tempWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							tempWriter.WriteEndElement();
						}
					}

                        // Needed in addition to the check at the top: after ReadString the reader
                        // may already sit on </dfn>, and without this the loop would read past the
                        // element's end.
                        if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("dfn"))
                        {
                           	break;
                        }
             		
						// Matching is case-insensitive on the local name. Names with no case,
						// including text and whitespace nodes, fall through and the loop simply
						// reads on. In each case the converter is called first and the marker is
						// added only after it returns, and only when visible.
						switch(reader.LocalName.ToLower())
						{
							case "abbr": if (!isUnderDisplayNone)
									{
										ElementConverter.ConvertElement(reader,writer,al1); 
										al1.Add("abbr"); 
									}
									else
									{
										ElementConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;

							case "acronym": if (!isUnderDisplayNone)
									{
										ElementConverter2.ConvertElement(reader,writer,al1); 
										al1.Add("acronym");
									}
									else
									{
										ElementConverter2.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "br": if (!isUnderDisplayNone)
									{
										BrConverter.Convert(reader,writer,al1); 
										al1.Add("br"); 
									}
									else
									{
										BrConverter.Convert(reader,tempWriter,al1); 
									}
								break;
							
							case "cite": if (!isUnderDisplayNone)
									{
										CiteConverter.WriteCite(reader,writer,al1); 
										al1.Add("cite"); 
									}
									else
									{
										CiteConverter.WriteCite(reader,tempWriter,al1); 
									}
								break;
							
							case "code": if (!isUnderDisplayNone)
									{
										ElementConverter3.Convert(reader,writer,al1); 
										al1.Add("code"); 
									}
									else
									{
										ElementConverter3.Convert(reader,tempWriter,al1); 
									}
								break;
							
							// A nested dfn recurses. The inner call consumes up to its own </dfn>,
							// so the outer loop does not stop on that end tag; it gets the same
							// hidden or visible writer as any other child.
							case "dfn": if (!isUnderDisplayNone)
									{
										WriteElement(reader,writer,al1); 
										al1.Add("dfn"); 
									}
									else
									{
										WriteElement(reader,tempWriter,al1); 
									}
								break;
							
							case "em": if (!isUnderDisplayNone)
									{
										InlineTextConverter.ConvertElement(reader,writer,al1); 
										al1.Add("em"); 
									}
									else
									{
										InlineTextConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "kbd": if (!isUnderDisplayNone)
									{
										KbdElement.ConvertKbd(reader,writer,al1); 
										al1.Add("kbd"); 
									}
									else
									{
										KbdElement.ConvertKbd(reader,tempWriter,al1); 
									}
								break;
							
							case "q": if (!isUnderDisplayNone)
									{
										HtmlToFoConverter.ConvertElement(reader,writer,al1); 
										al1.Add("q"); 
									}
									else
									{
										HtmlToFoConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "samp": if (!isUnderDisplayNone)
									{
										ElementConverter4.ConvertElement(reader,writer,al1); 
										al1.Add("samp"); 
									}
									else
									{
										ElementConverter4.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "span": if (!isUnderDisplayNone)
									{
										StyledElementConverter.ConvertElement(reader,writer,al1); 
										al1.Add("span"); 
									}
									else
									{
										StyledElementConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "strong": if (!isUnderDisplayNone)
									{
										BlockElementConverter.Convert(reader,writer,al1); 
										al1.Add("strong"); 
									}
									else
									{
										BlockElementConverter.Convert(reader,tempWriter,al1); 
									}
								break;
							
							case "var": if (!isUnderDisplayNone)
									{
										ElementConverter5.Convert(reader,writer,al1); 
										al1.Add("var"); 
									}
									else
									{
										ElementConverter5.Convert(reader,tempWriter,al1); 
									}
								break;

							case "b": if (!isUnderDisplayNone)
									{
										BoldElementConverter.ConvertElement(reader,writer,al1); 
										al1.Add("b"); 
									}
									else
									{
										BoldElementConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "big": if (!isUnderDisplayNone)
									{
										ElementConverter6.ConvertElement(reader,writer,al1); 
										al1.Add("big"); 
									}
									else
									{
										ElementConverter6.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "i": if (!isUnderDisplayNone)
									{
										BlockElementConverter2.Convert(reader,writer,al1); 
										al1.Add("i"); 
									}
									else
									{
										BlockElementConverter2.Convert(reader,tempWriter,al1); 
									}
								break;
							
							case "small": if (!isUnderDisplayNone)
									{
										SmallElement.Convert(reader,writer,al1); 
										al1.Add("small"); 
									}
									else
									{
										SmallElement.Convert(reader,tempWriter,al1); 
									}
								break;
							
							case "sub": if (!isUnderDisplayNone)
									{
										SubscriptConverter.ConvertElement(reader,writer,al1); 
										al1.Add("sub"); 
									}
									else
									{
										SubscriptConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "sup": if (!isUnderDisplayNone)
									{
										SuperscriptConverter.ConvertElement(reader,writer,al1); 
										al1.Add("sup"); 
									}
									else
									{
										SuperscriptConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "tt": if (!isUnderDisplayNone)
									{
										TeletypeConverter.RenderTeletype(reader,writer,al1); 
										al1.Add("tt"); 
									}
									else
									{
										TeletypeConverter.RenderTeletype(reader,tempWriter,al1); 
									}
								break;
							
							case "del": if (!isUnderDisplayNone)
									{
										DelElementConverter.ConvertDelElement(reader,writer,al1); 
										al1.Add("del"); 
									}
									else
									{
										DelElementConverter.ConvertDelElement(reader,tempWriter,al1); 
									}
								break;
							
							case "ins": if (!isUnderDisplayNone)
									{
										InsConverter.ConvertInlineElement(reader,writer,al1); 
										al1.Add("ins"); 
									}
									else
									{
										InsConverter.ConvertInlineElement(reader,tempWriter,al1); 
									}
								break;
							
							case "bdo": if (!isUnderDisplayNone)
									{
										BdoConverter.ConvertBdo(reader,writer,al1); 
										al1.Add("bdo"); 
									}
									else
									{
										BdoConverter.ConvertBdo(reader,tempWriter,al1); 
									}
								break;

							case "img": if (!isUnderDisplayNone)
									{
										ImageConverter.Convert(reader,writer,al1); 
										al1.Add("img"); 
									}
									else
									{
										ImageConverter.Convert(reader,tempWriter,al1); 
									}
								break;
							
							case "a": if (!isUnderDisplayNone)
									{
										AnchorConverter.Convert(reader,writer,al1); 
										al1.Add("a"); 
									}
									else
									{
										AnchorConverter.Convert(reader,tempWriter,al1); 
									}
								break;
							
							case "p": if (!isUnderDisplayNone)
									{
										ParagraphHandler.Convert(reader,writer,al1); 
										al1.Add("p"); 
									}
									else
									{
										ParagraphHandler.Convert(reader,tempWriter,al1); 
									}
								break;
							
							case "pre":	if (!isUnderDisplayNone)
									{
										BlockConverter.ConvertElement(reader,writer,al1); 
										al1.Add("pre"); 
									}
									else
									{
										BlockConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "div":	if (!isUnderDisplayNone)
									{
										DivConverter.RenderBlock(reader,writer,al1); 
										al1.Add("div"); 
									}
									else
									{
										DivConverter.RenderBlock(reader,tempWriter,al1); 
									}
								break;
							
							case "blockquote": if (!isUnderDisplayNone)
									{
										BlockConverter2.ConvertBlock(reader,writer,al1); 
										al1.Add("blockquote"); 
									}
									else
									{
										BlockConverter2.ConvertBlock(reader,tempWriter,al1); 
									}
								break;
							
							case "address": if (!isUnderDisplayNone)
									{
										AddressConverter.ConvertElement(reader,writer,al1); 
										al1.Add("address"); 
									}
									else
									{
										AddressConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;
							
							case "hr": if (!isUnderDisplayNone)
									{
										HorizontalRuleWriter.WriteHorizontalRule(reader,writer,al1); 
										al1.Add("hr"); 
									}
									else
									{
										HorizontalRuleWriter.WriteHorizontalRule(reader,tempWriter,al1); 
									}
								break;
								
							case "table": if (!isUnderDisplayNone)
									{
										TableConverter.ConvertElement(reader,writer,al1); 
										al1.Add("table"); 
									}
									else
									{
										TableConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;

							case "h1":	if (!isUnderDisplayNone)
									{
										BlockElementWriter.WriteBlockElement(reader,writer,"h1",al1); 
										al1.Add("h1"); 
									}
									else
									{
										BlockElementWriter.WriteBlockElement(reader,tempWriter,"h1",al1); 
									}
								break;
							
							case "h2":	if (!isUnderDisplayNone)
									{
										BlockElementWriter.WriteBlockElement(reader,writer,"h2",al1); 
										al1.Add("h2"); 
									}
									else
									{
										BlockElementWriter.WriteBlockElement(reader,tempWriter,"h2",al1); 
									}
								break;
							
							case "h3":	if (!isUnderDisplayNone)
									{
										BlockElementWriter.WriteBlockElement(reader,writer,"h3",al1); 
										al1.Add("h3"); 
									}
									else
									{
										BlockElementWriter.WriteBlockElement(reader,tempWriter,"h3",al1); 
									}
								break;
							
							case "h4":	if (!isUnderDisplayNone)
									{
										BlockElementWriter.WriteBlockElement(reader,writer,"h4",al1); 
										al1.Add("h4"); 
									}
									else
									{
										BlockElementWriter.WriteBlockElement(reader,tempWriter,"h4",al1); 
									}
								break;
							
							case "h5":	if (!isUnderDisplayNone)
									{
										BlockElementWriter.WriteBlockElement(reader,writer,"h5",al1); 
										al1.Add("h5"); 
									}
									else
									{
										BlockElementWriter.WriteBlockElement(reader,tempWriter,"h5",al1); 
									}
								break;
							
							case "h6":	if (!isUnderDisplayNone)
									{
										BlockElementWriter.WriteBlockElement(reader,writer,"h6",al1); 
										al1.Add("h6"); 
									}
									else
									{
										BlockElementWriter.WriteBlockElement(reader,tempWriter,"h6",al1); 
									}
								break;

							case "ol":	if (!isUnderDisplayNone)
									{
										OrderedListHandler.Convert(reader,writer,al1); 
										al1.Add("ol"); 
									}
									else
									{
										OrderedListHandler.Convert(reader,tempWriter,al1); 
									}
								break;
								
							case "ul":	if (!isUnderDisplayNone)
									{
										UnorderedListConverter.RenderUnorderedList(reader,writer,al1); 
										al1.Add("ul"); 
									}
									else
									{
										UnorderedListConverter.RenderUnorderedList(reader,tempWriter,al1); 
									}
								break;
								
							case "dl":	if (!isUnderDisplayNone)
									{
										DefinitionListConverter.RenderDefinitionList(reader,writer,al1); 
										al1.Add("dl"); 
									}
									else
									{
										DefinitionListConverter.RenderDefinitionList(reader,tempWriter,al1); 
									}
								break;

							case "li":	if (!isUnderDisplayNone)
									{
										// A stray li outside a list is wrapped in its own
										// fo:list-block so the list item has a valid parent. The
										// hidden path omits the wrapper because that output is
										// discarded anyway.
										writer.WriteStartElement("fo:list-block");
										ListItemWriter.WriteListItem(reader,writer,true,0,al1);
										writer.WriteEndElement();
										al1.Add("li");
									}
									else
									{
										ListItemWriter.WriteListItem(reader,tempWriter,true,0,al1);
									}
								break;
								
							case "script": if (!isUnderDisplayNone)
									{
										ScriptConverter.ConvertScript(reader,writer); 
										al1.Add("script"); 
									}
									else
									{
										ScriptConverter.ConvertScript(reader,tempWriter); 
									}
								break;
								
							case "font": if (!isUnderDisplayNone)
									{
										FontConverter.Convert(reader,writer,al1); 
										al1.Add("font"); 
									}
									else
									{
										FontConverter.Convert(reader,tempWriter,al1); 
									}
								break;

							case "form": if (!isUnderDisplayNone)
									{
										HtmlElementConverter.ConvertElement(reader,writer,al1); 
										al1.Add("form"); 
									}
									else
									{
										HtmlElementConverter.ConvertElement(reader,tempWriter,al1); 
									}
								break;
								
							case  "label": if (!isUnderDisplayNone)
									{
										LabelElement.ConvertLabel(reader,writer,al1); 
										al1.Add("label"); 
									}
									else
									{
										LabelElement.ConvertLabel(reader,tempWriter,al1); 
									}
								break;
							
							case "input": if (!isUnderDisplayNone)
									{
										bool _havaMarkerStart = false;
										// The converter reports through the ref flag whether the
										// extra button-like text must follow it.
										InputConverter.Convert(reader,writer, ref _havaMarkerStart);

										// When set, a grey outset box reading "Browse..." with 2pt
										// side margins is appended right after the input's own
										// output.
										if (_havaMarkerStart)
										{
											writer.WriteStartElement("fo:inline");
											writer.WriteAttributeString("margin-left","2pt");
											writer.WriteAttributeString("margin-right","2pt");
											writer.WriteAttributeString("background","lightgrey");
											writer.WriteAttributeString("border","1pt lightgrey outset");
											writer.WriteString("Browse...");
											writer.WriteEndElement();
										}
										
										al1.Add("input");
									}
									else
									{
										bool _havaMarkerStart1 = false;

										// The flag is filled in but ignored here, so hidden inputs
										// never get the extra box.
										InputConverter.Convert(reader,tempWriter, ref _havaMarkerStart1);
									}
								break;
								
							case "textarea": if (!isUnderDisplayNone)
									{
										TextAreaConverter.Convert(reader,writer,al1); 
										al1.Add("textarea"); 
									}
									else
									{
										TextAreaConverter.Convert(reader,tempWriter,al1); 
									}
								break;
						}
                }

				// Called once after all children are done, and only for non-empty elements.
				writer.ResetState();
			}

            // Both branches close one element: the fo:inline, or the fo:block. With pblock that is
            // the inner fo:block, opened last.
            if (!isBlockInline)
            {
				writer.WriteEndElement();
            }
            else
            {
				writer.WriteEndElement();
            }
            
            // Closes the outer fo:block-container, which opens only when pblock is true, so start
            // and end elements stay balanced.
            if (pblock)
            {
                writer.WriteEndElement();
            }

            // Matches the PushElement at entry. It is reached only when nothing above throws.
            writer.PopElement();
        }
    }
}
