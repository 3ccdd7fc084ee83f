/*
 * Converts an HTML em element and everything nested in it into XSL:FO, choosing an inline or a
 * block-level wrapper from the element's CSS display value. The single static method writes the
 * wrapper and its attributes, then walks the reader forward node by node to the matching end tag.
 * Along the way it copies text and entity references and hands each recognised child element to
 * the converter for that tag, recursing into itself for a nested em. Children go either to the
 * main writer or, when display is none, to a scratch FoXmlWriter built over a StringWriter, so the
 * hidden subtree is still consumed from the reader without being written to the main writer. The
 * element name is pushed on the writer before anything is written and popped at the end, and
 * wrappers are closed in reverse of the order they were opened.
 */
namespace Dalronia.HtmlToFo {
	using System;
	using System.Xml;
	using System.Xml.Xsl;
	using System.IO;
	using System.Text;
	using System.Drawing;

	using System.Collections;

	/// <summary>
	/// Holds only the static conversion method; no instance state is kept, so the constructor is
	/// not needed to use it.
	/// </summary>
	internal class InlineTextConverter {
		public InlineTextConverter() {
		}

		/// <summary>
		/// Writes the XSL:FO element for an HTML em element.
		/// </summary>
		/// <param name="reader">XmlReader from which elements and attributes are read from.</param>
		/// <param name="writer">XmlWriter into which formatting element is written to.</param>
		/// <param name="appliedStyle">Keeps track of applied formatting objects to the current XSL:FO element. Useful for setting attribute values.</param>
		public static void ConvertElement(XmlReader reader, FoXmlWriter writer,  ArrayList appliedStyle)  {
			// Pushed here and popped as the very last step, so the writer's element stack has em
			// on top for every child converter called below; an early return added between the two
			// would leave the stack unbalanced.
			writer.PushElement(reader.Name);
			// Set only in the block branch when a fo:block-container is chosen; it is read again
			// at the end to close both the inner fo:block and the container.
			bool useContainer = false;
			// True only for display none; it sends every child below to the scratch writer instead
			// of the main one.
			bool hidden = false;

			// The inline style attribute takes precedence: for style="display:block" the
			// stylesheet lookup below is skipped entirely.
			string display_type = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");

			// If no display attribute then check CSS file
			if (display_type == null)
			{
				display_type = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
			}

			if (display_type == "none")
			{
				hidden = true;
			}

			// Block and list-item both produce a block wrapper; any other value, including null
			// when neither style nor CSS sets display, falls to the fo:inline branch, and none
			// writes no wrapper at all.
			if (display_type == "block" || display_type == "list-item") 
			{
				// Either check alone is enough to switch to a fo:block-container; both are
				// evaluated, and either may set the flag.
				if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer)) 
				{
					useContainer = true;
				}

				if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer)) 
				{
					useContainer = true;
				}

				if (useContainer) 
				{
					writer.WriteStartElement("fo:block-container");
				} 
				else 
				{
					writer.WriteStartElement("fo:block");
				}

				// val is reused for each attribute, and each is written only when present, so a
				// missing id or dir produces no attribute rather than an empty one.
				string val = null;

				val = reader.GetAttribute("id" );
				if (val != null)
					 writer.WriteAttributeString("id", val);
				
				val = reader.GetAttribute("lang" );
				if (val != null) {
					// Hyphens become spaces before the value is written as the FO language
					// property, so lang="en-US" is written as language="en US"; the hyphenated
					// form is not kept.
					val = val.Replace("-", " ");
					writer.WriteAttributeString("language", val);
				}

				val = reader.GetAttribute("dir" );
				if (val != null)
					writer.WriteAttributeString("dir", val);
			
				// xml:lang is copied unchanged, unlike lang above.
				val = reader.GetAttribute("xml:lang" );
				if (val != null)
					writer.WriteAttributeString("xml:lang", val);
			
				val = reader.GetAttribute("style");

				// The StyleAttribute constructor is called for its effect on writer with the raw
				// style string; the instance itself is not kept.
				if (val != null)
					 new StyleAttribute(writer, val);

				// Stylesheet-derived properties are copied after the inline style, and italic is
				// written after both of them.
				HtmlElementHelpers.CopyCssAttributes(reader, writer);

				// The italic font style is what this converter adds on top of the copied
				// properties, and it is written whatever the style or CSS values contain.
				writer.WriteAttributeString("font-style", "italic");

				// The container's overflow and top are written while its start tag is still open;
				// they must come before the nested fo:block start, since XmlWriter accepts
				// attributes only before child content.
				if (useContainer) {
					writer.WriteAttributeString("overflow", "visible");
					writer.WriteAttributeString("top", "100%");
				}

				if (useContainer) {
					// Text and children go into this inner block, not directly into the container;
					// the end of the method closes this block first and the container second.
					writer.WriteStartElement("fo:block");
				}
			}
			else if (display_type != "none") 
			{
				// Same attribute copying and italic style as the block branch, wrapped in
				// fo:inline; a change to the attribute handling in one branch usually needs the
				// same change in the other.
				writer.WriteStartElement("fo:inline");

				string val = null;

				val = reader.GetAttribute("id" );
				if (val != null)
					 writer.WriteAttributeString("id", val);
				
				val = reader.GetAttribute("lang" );
				if (val != null) {
					val = val.Replace("-", " ");
					writer.WriteAttributeString("language", val);
				}

				val = reader.GetAttribute("dir" );
				if (val != null)
					writer.WriteAttributeString("dir", val);
			
				val = reader.GetAttribute("xml:lang" );
				if (val != null)
					writer.WriteAttributeString("xml:lang", val);
			
				val = reader.GetAttribute("style");

				if (val != null)
					new StyleAttribute(writer, val);

				HtmlElementHelpers.CopyCssAttributes(reader, writer);

				writer.WriteAttributeString("font-style",  "italic");
			}

			// Scratch destination for hidden content: it shares the main writer's conversion and
			// render contexts, so child converters run as they would on the main writer, but their
			// output lands in style_sw.
			StringWriter style_sw = new StringWriter();

			FoXmlWriter sw = new FoXmlWriter(style_sw, writer.ConversionContext, writer.RenderContext);

			// Records, in order, the tag names of children, or "text", that were written to the
			// main writer; it is passed to every child converter as its applied-style list, and
			// hidden children are never added.
			ArrayList style_childElements = new ArrayList();

			// Returns the reader to the em element itself so that IsEmptyElement below describes
			// em and not an attribute node.
			reader.MoveToElement();

			// For an empty <em/> the loop is skipped, but the wrapper start and end are still
			// written, so an empty fo:inline or fo:block results.
			if (!reader.IsEmptyElement) {
				// Stylesheets are loaded before any child is read, so CSS lookups made by the
				// child converters below can use them.
				writer.LoadStylesheets(reader);

				writer.GetLineNumber(reader);

				// Each Read moves one node forward, and the loop ends at the first em end tag it
				// meets. Nested em elements are handled by the recursive case below, which
				// consumes through its own end tag, so the tag that stops this loop is this
				// element's own.
				while (reader.Read() && !(reader.NodeType==XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("em")) ) {
					// Position and node name are stored on the writer before each node is handled,
					// so converters called in this pass see the current node's values.
					writer.PageNumber = writer.GetLineNumber(reader);

					writer.Anchor = reader.Name;

					// ReadString consumes the text and leaves the reader on the next markup node,
					// which may be a child start tag or the em end tag; the checks below therefore
					// run on that new node in the same pass instead of waiting for the next Read.
					if (XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType)
					{
						if (!hidden) 
						{
							writer.WriteString(reader.ReadString());

							style_childElements.Add("text");
						}
						else
						{
							sw.WriteString(reader.ReadString());
						}
					}

					// An entity reference is decoded by name and wrapped in its own fo:inline with
					// linefeed-treatment preserve, so line feeds in the decoded text are kept
					// rather than collapsed.
					if (XmlNodeType.EntityReference == reader.NodeType)
					{
						if (!hidden)
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("linefeed-treatment", "preserve");
							writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							writer.WriteEndElement();

							style_childElements.Add("text");
						}
						else
						{
							sw.WriteStartElement("fo:inline");
							sw.WriteAttributeString("linefeed-treatment", "preserve");
							sw.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							sw.WriteEndElement();
						}
					}

					// Needed after ReadString: if the text ended at </em>, the reader already sits
					// on the end tag, and without this break the next Read would step past it and
					// the loop would go on consuming the parent's content.
					if (reader.NodeType==XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("em")) {
						break;
					}

					// Dispatch on the lowercased local name, so EM and em match alike. Each case
					// calls the same converter with the main or the scratch writer depending on
					// hidden, and only the visible branch records the tag name; names not listed
					// produce no output.
					switch (reader.LocalName.ToLower()) {

						#region INLINE ELEMENTS
						case "abbr":
							if (!hidden)
							{
								ElementConverter.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("abbr");
							}
							else
							{
								ElementConverter.ConvertElement(reader, sw, style_childElements);
							}
							break;
							
						case "acronym":
							if (!hidden)
							{
								ElementConverter2.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("acronym");
							}
							else
							{
								ElementConverter2.ConvertElement(reader, sw, style_childElements);
							}
							break;
					
						case "br":
							if (!hidden)
							{
								BrConverter.Convert(reader, writer, style_childElements);
								style_childElements.Add("br");
							}
							else
							{
								BrConverter.Convert(reader, sw, style_childElements);
							}
							break;
					
						case "cite":
							if (!hidden)
							{
								CiteConverter.WriteCite(reader, writer, style_childElements);
								style_childElements.Add("cite");
							}
							else
							{
								CiteConverter.WriteCite(reader, sw, style_childElements);
							}
							break;
					
						case "code":
							if (!hidden)
							{
								ElementConverter3.Convert(reader, writer, style_childElements);
								style_childElements.Add("code");
							}
							else
							{
								ElementConverter3.Convert(reader, sw, style_childElements);
							}
							break;
					
						case "dfn":
							if (!hidden)
							{
								FoElementWriter.WriteElement(reader, writer, style_childElements);
								style_childElements.Add("dfn");
							}
							else
							{
								FoElementWriter.WriteElement(reader, sw, style_childElements);
							}
							break;
					
						// A nested em recurses into this method; when this em is hidden, the
						// scratch writer is passed, so the inner em's output stays out of the main
						// writer even if its own display value is visible.
						case "em":
							if (!hidden)
							{
								ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("em");
							}
							else
							{
								ConvertElement(reader, sw, style_childElements);
							}
							break;
					
						case "kbd":
							if (!hidden)
							{
								KbdElement.ConvertKbd(reader, writer, style_childElements);
								style_childElements.Add("kbd");
							}
							else
							{
								KbdElement.ConvertKbd(reader, sw, style_childElements);
							}
							break;
					
						case "q":
							if (!hidden)
							{
								HtmlToFoConverter.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("q");
							}
							else
							{
								HtmlToFoConverter.ConvertElement(reader, sw, style_childElements);
							}
							break;
					
						case "samp":
							if (!hidden)
							{
								ElementConverter4.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("samp");
							}
							else
							{
								ElementConverter4.ConvertElement(reader, sw, style_childElements);
							}
							break;
					
						case "span":
							if (!hidden)
							{
								StyledElementConverter.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("span");
							}
							else
							{
								StyledElementConverter.ConvertElement(reader, sw, style_childElements);
							}
							break;
					
						case "strong":
							if (!hidden)
							{
								BlockElementConverter.Convert(reader, writer, style_childElements);
								style_childElements.Add("strong");
							}
							else
							{
								BlockElementConverter.Convert(reader, sw, style_childElements);
							}
							break;
					
						case "var":
							if (!hidden)
							{
								ElementConverter5.Convert(reader, writer, style_childElements);
								style_childElements.Add("var");
							}
							else
							{
								ElementConverter5.Convert(reader, sw, style_childElements);
							}
							break;
					
						case "b":
							if (!hidden)
							{
								BoldElementConverter.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("b");
							}
							else
							{
								BoldElementConverter.ConvertElement(reader, sw, style_childElements);
							}
							break;
					
						case "big":
							if (!hidden)
							{
								ElementConverter6.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("big");
							}
							else
							{
								ElementConverter6.ConvertElement(reader, sw, style_childElements);
							}
							break;
					
						case "i":
							if (!hidden)
							{
								BlockElementConverter2.Convert(reader, writer, style_childElements);
								style_childElements.Add("i");
							}
							else
							{
								BlockElementConverter2.Convert(reader, sw, style_childElements);
							}
							break;
					
						case "small":
							if (!hidden)
							{
								SmallElement.Convert(reader, writer, style_childElements);
								style_childElements.Add("small");
							}
							else
							{
								SmallElement.Convert(reader, sw, style_childElements);
							}
							break;
					
						case "sub":
							if (!hidden)
							{
								SubscriptConverter.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("sub");
							}
							else
							{
								SubscriptConverter.ConvertElement(reader, sw, style_childElements);
							}
							break;
					
						case "sup":
							if (!hidden)
							{
								SuperscriptConverter.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("sup");
							}
							else
							{
								SuperscriptConverter.ConvertElement(reader, sw, style_childElements);
							}
							break;
					
						case "tt":
							if (!hidden)
							{
								TeletypeConverter.RenderTeletype(reader, writer, style_childElements);
								style_childElements.Add("tt");
							}
							else
							{
								TeletypeConverter.RenderTeletype(reader, sw, style_childElements);
							}
							break;
					
						case "del":
							if (!hidden)
							{
								DelElementConverter.ConvertDelElement(reader, writer, style_childElements);
								style_childElements.Add("del");
							}
							else
							{
								DelElementConverter.ConvertDelElement(reader, sw, style_childElements);
							}
							break;

						case "ins":
							if (!hidden)
							{
								InsConverter.ConvertInlineElement(reader, writer, style_childElements);
								style_childElements.Add("ins");
							}
							else
							{
								InsConverter.ConvertInlineElement(reader, sw, style_childElements);
							}
							break;

						case "bdo":
							if (!hidden)
							{
								BdoConverter.ConvertBdo(reader, writer, style_childElements);
								style_childElements.Add("bdo");
							}
							else
							{
								BdoConverter.ConvertBdo(reader, sw, style_childElements);
							}
							break;

						case "img":
							if (!hidden)
							{
								ImageConverter.Convert(reader, writer, style_childElements);
								style_childElements.Add("img");
							}
							else
							{
								ImageConverter.Convert(reader, sw, style_childElements);
							}
							break;
						case "a":
							if (!hidden)
							{
								AnchorConverter.Convert(reader, writer, style_childElements);
								style_childElements.Add("a");
							}
							else
							{
								AnchorConverter.Convert(reader, sw, style_childElements);
							}
							break;

						#endregion
						#region BLOCK ELEMENTS
						case "p":
							if (!hidden)
							{
								ParagraphHandler.Convert(reader, writer, style_childElements);
								style_childElements.Add("p");
							}
							else
							{
								ParagraphHandler.Convert(reader, sw, style_childElements);
							}
							break;

						case "pre":
							if (!hidden)
							{
								BlockConverter.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("pre");
							}
							else
							{
								BlockConverter.ConvertElement(reader, sw, style_childElements);
							}
							break;

						case "div":
							if (!hidden)
							{
								DivConverter.RenderBlock(reader, writer, style_childElements);
								style_childElements.Add("div");
							}
							else
							{
								DivConverter.RenderBlock(reader, sw, style_childElements);
							}
							break;

						case "blockquote":
							if (!hidden)
							{
								BlockConverter2.ConvertBlock(reader, writer, style_childElements);
								style_childElements.Add("blockquote");
							}
							else
							{
								BlockConverter2.ConvertBlock(reader, sw, style_childElements);
							}
							break;

						case "address":
							if (!hidden)
							{
								AddressConverter.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("address");
							}
							else
							{
								AddressConverter.ConvertElement(reader, sw, style_childElements);
							}
							break;

						case "hr":
							if (!hidden)
							{
								HorizontalRuleWriter.WriteHorizontalRule(reader, writer, style_childElements);
								style_childElements.Add("hr");
							}
							else
							{
								HorizontalRuleWriter.WriteHorizontalRule(reader, sw, style_childElements);
							}
							break;

						case "table":
							if (!hidden)
							{
								TableConverter.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("table");
							}
							else
							{
								TableConverter.ConvertElement(reader, sw, style_childElements);
							}
							break;

						// The six heading cases share one writer and differ only in the tag name
						// passed to it.
						case "h1":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h1", style_childElements);
								style_childElements.Add("h1");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, sw, "h1", style_childElements);
							}
							break;

						case "h2":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h2", style_childElements);
								style_childElements.Add("h2");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, sw, "h2", style_childElements);
							}
							break;

						case "h3":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h3", style_childElements);
								style_childElements.Add("h3");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, sw, "h3", style_childElements);
							}
							break;

						case "h4":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h4", style_childElements);
								style_childElements.Add("h4");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, sw, "h4", style_childElements);
							}
							break;

						case "h5":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h5", style_childElements);
								style_childElements.Add("h5");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, sw, "h5", style_childElements);
							}
							break;

						case "h6":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h6", style_childElements);
								style_childElements.Add("h6");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, sw, "h6", style_childElements);
							}
							break;

						case "ol":
							if (!hidden)
							{
								OrderedListHandler.Convert(reader, writer, style_childElements);
								style_childElements.Add("ol");
							}
							else
							{
								OrderedListHandler.Convert(reader, sw, style_childElements);
							}
							break;

						case "ul":
							if (!hidden)
							{
								UnorderedListConverter.RenderUnorderedList(reader, writer, style_childElements);
								style_childElements.Add("ul");
							}
							else
							{
								UnorderedListConverter.RenderUnorderedList(reader, sw, style_childElements);
							}
							break;

						case "dl":
							if (!hidden)
							{
								DefinitionListConverter.RenderDefinitionList(reader, writer, style_childElements);
								style_childElements.Add("dl");
							}
							else
							{
								DefinitionListConverter.RenderDefinitionList(reader, sw, style_childElements);
							}
							break;

						case "li":
							if (!hidden)
							{
								//In XSL:FO, list-items cannot survive outside a list-block element.
								//Hence, an HTML <li> is converted into both <fo:list-block></fo:list-block> and <fo:list-item></fo:list-item>.
								//<fo:list-block> surrounds <fo:list-item>
								//Examples: <HTML> <ol><li>abc</li></ol> </HTML> and
								//		<HTML> <li>abc</li> </HTML>
								writer.WriteStartElement("fo:list-block");
								// The same arguments are passed in both branches, but in the
								// hidden branch no fo:list-block is opened around the item.
								ListItemWriter.WriteListItem(reader, writer, true, 0, style_childElements);
								writer.WriteEndElement();

								style_childElements.Add("li");
							}
							else
							{
								ListItemWriter.WriteListItem(reader, sw, true, 0, style_childElements);
							}
							break;
						#endregion
						#region OTHER ELEMENTS

						case "script":
							if (!hidden)
							{
								ScriptConverter.ConvertScript(reader, writer);
								style_childElements.Add("script");
							}
							else
							{
								ScriptConverter.ConvertScript(reader, sw);
							}
							break;

						case "font":
							if (!hidden)
							{
								FontConverter.Convert(reader, writer, style_childElements);
								style_childElements.Add("font");
							}
							else
							{
								FontConverter.Convert(reader, sw, style_childElements);
							}
							break;

						case "form":
							if (!hidden)
							{
								HtmlElementConverter.ConvertElement(reader, writer, style_childElements);
								style_childElements.Add("form");
							}
							else
							{
								HtmlElementConverter.ConvertElement(reader, sw, style_childElements);
							}
							break;

						case "label":
							if (!hidden)
							{
								LabelElement.ConvertLabel(reader, writer, style_childElements);
								style_childElements.Add("label");
							}
							else
							{
								LabelElement.ConvertLabel(reader, sw, style_childElements);
							}
							break;

						case "input":
							// Reset to false before each call; InputConverter reports back through
							// the ref parameter.
							bool temp;

							if (!hidden)
							{
								temp = false;

								InputConverter.Convert(reader, writer, ref temp);

								// When the input converter sets the flag, a grey outset
								// "Browse..." label with 2pt side margins is appended after the
								// input; the hidden branch ignores the flag and writes no label.
								if (temp)
								{
									writer.WriteStartElement("fo:inline");
									writer.WriteAttributeString("margin-left", "2pt");
									writer.WriteAttributeString("margin-right", "2pt");
									writer.WriteAttributeString("background", "lightgrey");
									writer.WriteAttributeString("border", "1pt lightgrey outset");
									writer.WriteString("Browse...");
									writer.WriteEndElement();
								}
								style_childElements.Add("input");
							}
							else
							{
								temp = false;

								InputConverter.Convert(reader, sw, ref temp);
							}
							break;

						case "textarea":
							if (!hidden)
							{
								TextAreaConverter.Convert(reader, writer, style_childElements);
								style_childElements.Add("textarea");
							}
							else
							{
								TextAreaConverter.Convert(reader, sw, style_childElements);
							}
							break;

							#endregion

					}

				} //end while

				// Runs only when children were read; for an empty em the writer's state is left as
				// it was.
				writer.ResetState();

			}//end if

			// Closes the element opened for this em: fo:inline, fo:block, or, when a container was
			// used, the inner fo:block. With display none nothing was opened, so nothing is
			// closed.
			if (display_type != "none")
			{
				writer.WriteEndElement();
			}

			// The container is closed after its inner block, reversing the opening order; swapping
			// these two closes would close the wrong elements.
			if (useContainer) {
				writer.WriteEndElement();
			}

			// Matches the PushElement at the start, on every path through the method.
			writer.PopElement();
		} //end of method
	} //end of class
} //end of namespace
