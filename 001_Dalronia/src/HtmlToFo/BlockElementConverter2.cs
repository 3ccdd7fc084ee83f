/*
 * Converts an HTML i element, read from an XmlReader, into XSL-FO: an fo:block (wrapped in an
 * fo:block-container when the style needs one), an fo:inline, or no element at all when display is
 * none, with italic font-style on whatever it writes. After the opening element it reads child
 * nodes up to the matching i end tag. It writes text and entity content itself and hands each
 * recognised child tag to its own converter, including this method for a nested i. Hidden content
 * still goes through the same loop, so the reader moves past it, but it is written to a separate
 * writer over a local buffer that nothing reads. PushElement at entry is matched by PopElement at
 * exit, and the elements opened here are closed in reverse order at the end.
 */
namespace Dalronia.HtmlToFo {
	/// <summary>
	/// A class to handle the i tag.
	/// </summary>
	internal class BlockElementConverter2 {
		public BlockElementConverter2() {}


		/// <summary>
		/// A static method to process the i tag.
		/// </summary>
		public static void Convert(System.Xml.XmlReader xmlReader, FoXmlWriter xslfoWriter, System.Collections.ArrayList skipXmlCommentBuf) {
			xslfoWriter.PushElement(xmlReader.Name);

			bool hasContainer = false;
			bool isHidden = false;

			// display comes from the inline style first, and from
			// HtmlElementHelpers.GetAttributeValue only when the style has no display entry. For
			// example, style="display:block" takes the block branch, while a null result takes the
			// inline branch.
			string display = StyleAttribute.GetAttribute(xmlReader.GetAttribute("style"), "display");
			if (display == null) {
				display = HtmlElementHelpers.GetAttributeValue(xmlReader, xslfoWriter, "display");
			}
			if (display == "none") {
				isHidden = true;
			}

			// list-item is handled exactly like block. Every other value except none, including
			// null, falls to the inline branch.
			if (display == "block" || display == "list-item") {
				if (StyleAttribute.NeedsBlockContainer(xmlReader.GetAttribute("style"), xmlReader, xslfoWriter)) {
					hasContainer = true;
				}
				if (StyleAttribute.HasOverflow(xmlReader.GetAttribute("style"), xmlReader, xslfoWriter)) {
					hasContainer = true;
				}

				// When either check is true, the output is an fo:block-container with an inner
				// fo:block opened below. The end of the method closes both.
				if (hasContainer) {
					xslfoWriter.WriteStartElement("fo:block-container");
				} else {
					xslfoWriter.WriteStartElement("fo:block");
				}

				string blockAttribute = null;
				blockAttribute = xmlReader.GetAttribute("id");
				if (blockAttribute != null) {
					xslfoWriter.WriteAttributeString("id", blockAttribute);
				}

				blockAttribute = xmlReader.GetAttribute("lang");
				if (blockAttribute != null) {
					// Hyphens become spaces before the value is written as language, so "en-US" is
					// written as "en US".
					blockAttribute = blockAttribute.Replace("-", " ");
					xslfoWriter.WriteAttributeString("language", blockAttribute);
				}

				blockAttribute = xmlReader.GetAttribute("dir");
				if (blockAttribute != null) {
					xslfoWriter.WriteAttributeString("dir", blockAttribute);
				}

				blockAttribute = xmlReader.GetAttribute("style");
				if (blockAttribute != null) {
					// The instance is not kept, so only what the constructor does with xslfoWriter
					// matters here.
					new StyleAttribute(xslfoWriter, blockAttribute);
				}

				HtmlElementHelpers.CopyCssAttributes(xmlReader, xslfoWriter);

				// This is written after the style and CSS attributes, so any font-style those
				// wrote comes before it.
				xslfoWriter.WriteAttributeString("font-style", "italic");

				// These attributes go on the block-container, so they must be written before the
				// inner fo:block is opened below it.
				if (hasContainer) {
					xslfoWriter.WriteAttributeString("overflow", "visible");
					xslfoWriter.WriteAttributeString("top", "100%");
				}
				if (hasContainer) {
					xslfoWriter.WriteStartElement("fo:block");
				}
			} else if (display != "none") {
				xslfoWriter.WriteStartElement("fo:inline");

				string id = null;
				id = xmlReader.GetAttribute("id");
				if (id != null) {
					xslfoWriter.WriteAttributeString("id", id);
				}

				string lang = null;
				lang = xmlReader.GetAttribute("lang");
				if (lang != null) {
					lang = lang.Replace("-", " ");
					xslfoWriter.WriteAttributeString("language", lang);
				}

				string dir = null;
				dir = xmlReader.GetAttribute("dir");
				if (dir != null) {
					xslfoWriter.WriteAttributeString("dir", dir);
				}

				string style = null;
				style = xmlReader.GetAttribute("style");
				if (style != null) {
					new StyleAttribute(xslfoWriter, style);
				}

				HtmlElementHelpers.CopyCssAttributes(xmlReader, xslfoWriter);

				xslfoWriter.WriteAttributeString("font-style", "italic");
			}

			//read all contents till the i tag ends; hidden content goes to a discarded buffer
			System.IO.StringWriter openedTagBuf = new System.IO.StringWriter();
			// This writer shares the conversion and render contexts of xslfoWriter but writes into
			// openedTagBuf, which is never read. When isHidden, every child goes here and is
			// dropped. Children record what they wrote in the local skipXmlCommentBuf2 list.
			FoXmlWriter openedTagXslfoWriter = new FoXmlWriter(openedTagBuf, xslfoWriter.ConversionContext, xslfoWriter.RenderContext);
			System.Collections.ArrayList skipXmlCommentBuf2 = new System.Collections.ArrayList();
			FoXmlWriter targetWriter = isHidden ? openedTagXslfoWriter : xslfoWriter;

			// IsEmptyElement is only meaningful on the element node, so the reader must be moved
			// back there before the check.
			xmlReader.MoveToElement();	//Moves the reader back to the element node if the 
										//reader is positioned on an attribute node.
			if (xmlReader.IsEmptyElement) {
				//do nothing
			} else {
				xslfoWriter.LoadStylesheets(xmlReader);
				xslfoWriter.GetLineNumber(xmlReader);

				// Each pass handles the node the reader is on. Child converters consume their own
				// subtrees, including their end tags. For <i>a<i>b</i>c</i>, the nested call stops
				// at the first </i>, and this loop goes on to "c" and the second </i>.
				while (xmlReader.Read()) {
					if((xmlReader.NodeType == System.Xml.XmlNodeType.EndElement) && xmlReader.LocalName.ToLower().Equals("i")) {
						break; //exits the while statement loop
					}

					// These are updated for every node, before any text is written or any child is
					// dispatched.
					xslfoWriter.PageNumber = xslfoWriter.GetLineNumber(xmlReader);
					xslfoWriter.Anchor = xmlReader.Name;
					
					// ReadString consumes the text and leaves the reader on the next non-text
					// node. The checks below then test that node in the same pass, which is why
					// the end-tag check is repeated after this block.
					if (System.Xml.XmlNodeType.CDATA == xmlReader.NodeType || System.Xml.XmlNodeType.Text == xmlReader.NodeType) {
						targetWriter.WriteString(xmlReader.ReadString());
						if (!isHidden) {
							skipXmlCommentBuf2.Add("text");
						}
					}

					// An entity reference is decoded by HtmlEntityDecoder and written inside an
					// fo:inline that preserves linefeeds.
					if (System.Xml.XmlNodeType.EntityReference == xmlReader.NodeType) {
						targetWriter.WriteStartElement("fo:inline");
						targetWriter.WriteAttributeString("linefeed-treatment", "preserve");
						targetWriter.WriteString(HtmlEntityDecoder.DecodeEntities(xmlReader.Name));
						targetWriter.WriteEndElement();
						if (!isHidden) {
							skipXmlCommentBuf2.Add("text");
						}
					}

					if ((xmlReader.NodeType == System.Xml.XmlNodeType.EndElement) && xmlReader.LocalName.ToLower().Equals("i")) {
						break; //exits the while statement loop
					}

					// Text and other nameless nodes give an empty or unmatched name here and fall
					// through to default.
					string tagName = xmlReader.LocalName.ToLower();
					switch (tagName) {
						case "abbr":
							ElementConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "acronym":
							ElementConverter2.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "br":
							BrConverter.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "cite":
							CiteConverter.WriteCite(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "code":
							ElementConverter3.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "dfn":
							FoElementWriter.WriteElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "em":
							InlineTextConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "kbd":
							KbdElement.ConvertKbd(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "q":
							HtmlToFoConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "samp":
							ElementConverter4.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "span":
							StyledElementConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "strong":
							BlockElementConverter.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "var":
							ElementConverter5.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "b":
							BoldElementConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "big":
							ElementConverter6.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "i":
							// A nested i recurses into this method with the same target writer and
							// list, so it is hidden whenever its parent is.
							Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "small":
							SmallElement.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "sub":
							SubscriptConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "sup":
							SuperscriptConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "tt":
							TeletypeConverter.RenderTeletype(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "del":
							DelElementConverter.ConvertDelElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "ins":
							InsConverter.ConvertInlineElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "bdo":
							BdoConverter.ConvertBdo(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "img":
							ImageConverter.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "a": 
							AnchorConverter.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "p":
							ParagraphHandler.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "pre":
							BlockConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "div":
							DivConverter.RenderBlock(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "blockquote":
							BlockConverter2.ConvertBlock(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "address":
							AddressConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "hr":
							HorizontalRuleWriter.WriteHorizontalRule(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "table":
							TableConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "h1":
							BlockElementWriter.WriteBlockElement(xmlReader, targetWriter, "h1", skipXmlCommentBuf2); break;
						case "h2":
							BlockElementWriter.WriteBlockElement(xmlReader, targetWriter, "h2", skipXmlCommentBuf2); break;
						case "h3":
							BlockElementWriter.WriteBlockElement(xmlReader, targetWriter, "h3", skipXmlCommentBuf2); break;
						case "h4":
							BlockElementWriter.WriteBlockElement(xmlReader, targetWriter, "h4", skipXmlCommentBuf2); break;
						case "h5":
							BlockElementWriter.WriteBlockElement(xmlReader, targetWriter, "h5", skipXmlCommentBuf2); break;
						case "h6":
							BlockElementWriter.WriteBlockElement(xmlReader, targetWriter, "h6", skipXmlCommentBuf2); break;
						case "ol":
							OrderedListHandler.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "ul":
							UnorderedListConverter.RenderUnorderedList(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "dl":
							DefinitionListConverter.RenderDefinitionList(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "li":
							// The list-block wrapper is written straight to xslfoWriter and only
							// when visible. In the hidden case the list item goes to the discarded
							// writer, so no wrapper is needed.
							if (!isHidden) {
								xslfoWriter.WriteStartElement("fo:list-block");
							}
							ListItemWriter.WriteListItem(xmlReader, targetWriter, true, 0, skipXmlCommentBuf2);
							if (!isHidden) {
								xslfoWriter.WriteEndElement();
							}
							break;
						case "script":
							ScriptConverter.ConvertScript(xmlReader, targetWriter); break;
						case "font":
							FontConverter.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "form":
							HtmlElementConverter.ConvertElement(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "label":
							LabelElement.ConvertLabel(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						case "input":
							bool no_bogus = false;
							// InputConverter sets no_bogus only for type file. The Browse button
							// is then added here after the field, unless the content is hidden.
							InputConverter.Convert(xmlReader, targetWriter, ref no_bogus);
							if (no_bogus && !isHidden) {
								xslfoWriter.WriteStartElement("fo:inline");
								xslfoWriter.WriteAttributeString("margin-left", "2pt");
								xslfoWriter.WriteAttributeString("margin-right", "2pt");
								xslfoWriter.WriteAttributeString("background", "lightgrey");
								xslfoWriter.WriteAttributeString("border", "1pt lightgrey outset");
												
								xslfoWriter.WriteString("Browse...");
												
								xslfoWriter.WriteEndElement();
							}
							break;
						case "textarea":
							TextAreaConverter.Convert(xmlReader, targetWriter, skipXmlCommentBuf2); break;
						default: 
							// An unknown tag is not recorded and the loop moves on. Its child
							// nodes are then read by this loop as if they were direct children of
							// the i element.
							continue;
					}

					// Only visible tags are recorded, so the local list never reflects hidden
					// content.
					if (!isHidden) {
						skipXmlCommentBuf2.Add(tagName);
					}
				}	//end while
				
				xslfoWriter.ResetState();
			} //end else
			
			// This closes the fo:block or fo:inline, which is the inner fo:block when there is a
			// container. The block-container itself is closed next.
			if (display != "none") {
				xslfoWriter.WriteEndElement();
			}
			if (hasContainer) {
				xslfoWriter.WriteEndElement();
			}
			xslfoWriter.PopElement();
		}
	}
}
