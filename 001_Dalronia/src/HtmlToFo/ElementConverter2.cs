/*
 * Converts one HTML acronym element into XSL-FO, reading from an XmlReader positioned on its start
 * tag and writing to an FoXmlWriter. It then walks the element's children until the matching
 * acronym end tag. The display value picks the wrapper: fo:block, or fo:block-container around
 * fo:block, for block and list-item; nothing for none; and fo:inline otherwise. Each recognized
 * child element name is dispatched to its own converter with the same reader. That converter gets
 * the main writer, or, when the acronym is hidden, a second writer over an in-memory buffer. The
 * childTags list, handed to every child converter, records in order which children reached the
 * visible output.
 */
using System;
using System.Xml;

namespace Dalronia.HtmlToFo
{
	using System.Collections;
	using System.IO;
	
	/// <summary>
	/// Converts an acronym element to XSL-FO.
	/// </summary>
	internal class ElementConverter2
	{
		/// <summary>
		/// The constructor holds no state; all the work is in the static ConvertElement.
		/// </summary>
		public ElementConverter2()
		{
		}
		
		/// <summary>
		/// Expects the reader on the acronym start tag. It normally returns with the reader on the
		/// acronym end tag, or still on the start tag when the element is empty, so the caller's
		/// own read loop carries on after the element.
		/// </summary>
		public static void ConvertElement(XmlReader reader, FoXmlWriter writer, ArrayList parentTags)
		{
			// Set only in the block branch; it decides both whether an inner fo:block is opened
			// and whether a second end element is written at the end.
			bool useContainer = false;
			writer.PushElement(reader.Name);
			bool hidden = false;
		
		
			// An inline style display wins, and the helper lookup runs only when the style
			// attribute gives none. If both give null, display stays null and the element falls
			// into the inline branch, because null is neither block, list-item nor none.
			string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
			if (display == null)
			{
				display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
			}
			
			// A hidden element still has its children read and converted, but their output goes to
			// the side writer and no wrapper element is opened.
			if (display == "none")
			{
				hidden = true;
			}
			
			string blockValue, inlineValue;
			
			// list-item is handled exactly like block here; no list markup is produced for the
			// acronym itself.
			if (display == "block" || display == "list-item")
			{
				// Either test alone is enough to switch to a block-container.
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
				
				// Attributes can only be written while the start element just opened is still
				// open, so all of these must come before any child content or nested element.
				blockValue = null;
				blockValue = reader.GetAttribute("id");
				if (blockValue != null)
				{
					writer.WriteAttributeString("id", blockValue);
				}
				
				// Hyphens become spaces before the value is written as language, so lang="en-US"
				// is written as language="en US".
				blockValue = reader.GetAttribute("lang");
				if (blockValue != null)
				{
					blockValue = blockValue.Replace("-", " ");
					writer.WriteAttributeString("language", blockValue);
				}
				
				blockValue = reader.GetAttribute("dir");
				if (blockValue != null)
				{
					writer.WriteAttributeString("dir", blockValue);
				}
				
				// xml:lang is copied unchanged, unlike lang above.
				blockValue = reader.GetAttribute("xml:lang");
				if (blockValue != null)
				{
					writer.WriteAttributeString("xml:lang", blockValue);
				}
				
				blockValue = reader.GetAttribute("style");
				if (blockValue != null)
				{
					// The StyleAttribute instance is not kept; it is constructed only for its work
					// on the writer.
					new StyleAttribute(writer, blockValue);
				}

				HtmlElementHelpers.CopyCssAttributes(reader, writer);       

				// Written on every visible wrapper, after the style and copied CSS attributes.
				writer.WriteAttributeString("font-family", "Times Roman");
				
				// Only the container gets overflow and top; the inner block opened next carries
				// none of the copied attributes.
				if (useContainer)
				{
					writer.WriteAttributeString("overflow", "visible");
					writer.WriteAttributeString("top", "100%");
				}

				if (useContainer)
				{
					// The inner fo:block holds the content inside the container. It is closed by
					// the display != none end element below, before the container's own end
					// element.
					writer.WriteStartElement("fo:block");
				}
			}
			else if (display != "none")
			{
				// Reached for inline, for null and for any other display value except none.
				writer.WriteStartElement("fo:inline");
				
				// Same attribute copying as the block branch, applied to fo:inline.
				inlineValue = null;
				inlineValue = reader.GetAttribute("id");
				if (inlineValue != null)
				{
					writer.WriteAttributeString("id", inlineValue);
				}
				
				inlineValue = reader.GetAttribute("lang");
				if (inlineValue != null)
				{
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
				writer.WriteAttributeString("font-family", "Times Roman");
			}
			
			// Side writer for hidden content, sharing the main writer's conversion and render
			// contexts so child converters run the same way. What it writes lands in hiddenBuffer
			// rather than in the main output.
			StringWriter hiddenBuffer = new StringWriter();
			FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenBuffer, writer.ConversionContext, writer.RenderContext);
			
			// Holds this acronym's own visible children, separate from parentTags, so each child
			// converter can see which siblings came before it.
			ArrayList childTags = new ArrayList();
			
			// Ensures IsEmptyElement is asked of the element node itself. For <acronym/> the loop
			// is skipped and the reader is not advanced, so only the wrapper's end elements are
			// written.
			reader.MoveToElement();	
			if (! reader.IsEmptyElement)
			{
				writer.LoadStylesheets(reader);
				writer.GetLineNumber(reader); 
			
				// Reads node by node until the acronym end tag or the end of input. A nested
				// acronym is handled by the recursive call below, which consumes its own end tag,
				// so this loop does not stop on it.
				while(reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.ToLower().Equals("acronym")))
				{
					writer.PageNumber = writer.GetLineNumber(reader);
					writer.Anchor = reader.Name;   
					
					// ReadString consumes the text and moves the reader to the next non-text node.
					// That is why the checks that follow are separate ifs rather than else-ifs.
					// The node they see may be the one after the text, for example a child start
					// tag that the switch then handles in this same iteration.
					if (XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType)
					{ 
						if (! hidden)
						{
							writer.WriteString(reader.ReadString());
							childTags.Add("text");
						}
						else
						{
							hiddenWriter.WriteString(reader.ReadString());
						}
					} 
					
					// Entity references are decoded by name and wrapped in an fo:inline with
					// linefeed-treatment preserve, so a decoded line feed is kept rather than
					// collapsed. Like text, they count as "text" in childTags only when visible.
					if (XmlNodeType.EntityReference == reader.NodeType)
					{				
						if (! hidden)
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("linefeed-treatment", "preserve");
							writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							writer.WriteEndElement();
							childTags.Add("text");
						}
						else
						{
							hiddenWriter.WriteStartElement("fo:inline");
							hiddenWriter.WriteAttributeString("linefeed-treatment", "preserve");
							hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							hiddenWriter.WriteEndElement();
						}
					}				
					 
					// Needed because ReadString above may have stopped on the acronym end tag.
					// Without this break, the Read in the while condition would move past that tag
					// and the loop would run on into the parent's content.
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("acronym"))
					{
						break;
					}

					// The switch keys on the lowercased local name, so <B> and <b> take the same
					// case. Every case follows one pattern: visible children go to the main writer
					// and their name is appended to childTags after conversion; hidden ones go to
					// hiddenWriter and are not recorded.
					switch (reader.LocalName.ToLower())
					{
						case "abbr":
						if (! hidden)
						{
							ElementConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("abbr");
							break;
						}
							
							ElementConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "acronym":
							if (! hidden)
							{
							// Recursive call for a nested acronym; it reads up to the nested end
							// tag and returns there.
							ConvertElement(reader, writer, childTags);
							childTags.Add("acronym");
							break;
							}
							
							ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "br":
							if (! hidden)
							{
							BrConverter.Convert(reader, writer, childTags);
							childTags.Add("br");
							break;
							}
							
							BrConverter.Convert(reader, hiddenWriter, childTags);
							break;
						case "cite":
							if (! hidden)
							{
							CiteConverter.WriteCite(reader, writer, childTags);
							childTags.Add("cite");
							break;
							}
							
							CiteConverter.WriteCite(reader, hiddenWriter, childTags);
							break;
						case "code":
							if (! hidden)
							{
							ElementConverter3.Convert(reader, writer, childTags);
							childTags.Add("code");
							break;
							}
							
							ElementConverter3.Convert(reader, hiddenWriter, childTags);
							break;
						case "dfn":
							if (! hidden)
							{
							FoElementWriter.WriteElement(reader, writer, childTags);
							childTags.Add("dfn");
							break;
							}
							
							FoElementWriter.WriteElement(reader, hiddenWriter, childTags);
							break;
						case "em":
							if (! hidden)
							{
							InlineTextConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("em");
							break;
							}
							
							InlineTextConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "kbd":
							if (! hidden)
							{
							KbdElement.ConvertKbd(reader, writer, childTags);
							childTags.Add("kbd");
							break;
							}
							
							KbdElement.ConvertKbd(reader, hiddenWriter, childTags);
							break;
						case "q":
							if (! hidden)
							{
							HtmlToFoConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("q");
							break;
							}
							
							HtmlToFoConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "samp":
							if (! hidden)
							{
							ElementConverter4.ConvertElement(reader, writer, childTags);
							childTags.Add("samp");
							break;
							}
							
							ElementConverter4.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "span":
							if (! hidden)
							{
							StyledElementConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("span");
							break;
							}
							
							StyledElementConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "strong":
													if (! hidden)
													{
													BlockElementConverter.Convert(reader, writer, childTags);
													childTags.Add("strong");
							break;
													}

													BlockElementConverter.Convert(reader, hiddenWriter, childTags);
													break;
						case "var":
							if (! hidden)
							{
							ElementConverter5.Convert(reader, writer, childTags);
							childTags.Add("var");
							break;
							}
							
							ElementConverter5.Convert(reader, hiddenWriter, childTags);
							break;
						case "b":
							if (! hidden)
							{
							BoldElementConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("b");
							break;
							}
							
							BoldElementConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "big":
							if (! hidden)
							{
							ElementConverter6.ConvertElement(reader, writer, childTags);
							childTags.Add("big");
							break;
							}
							
							ElementConverter6.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "i":
							if (! hidden)
							{
							BlockElementConverter2.Convert(reader, writer, childTags);
							childTags.Add("i");
							break;

							}
							
							BlockElementConverter2.Convert(reader, hiddenWriter, childTags);
							break;
						case "small":
							if (! hidden)
							{
							SmallElement.Convert(reader, writer, childTags);
							childTags.Add("small");
							break;
							}
							
							SmallElement.Convert(reader, hiddenWriter, childTags);
							break;
						case "sub":
							if (! hidden)
							{
							SubscriptConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("sub");
							break;
							}
							
							SubscriptConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "sup":
							if (! hidden)
							{
							SuperscriptConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("sup");
							break;
							}
							
							SuperscriptConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "tt":
							if (! hidden)
							{
							TeletypeConverter.RenderTeletype(reader, writer, childTags);
							childTags.Add("tt");
							break;
							}
							
							TeletypeConverter.RenderTeletype(reader, hiddenWriter, childTags);
							break;
						case "del":
							if (! hidden)
							{
							DelElementConverter.ConvertDelElement(reader, writer, childTags);
							childTags.Add("del");
							break;
							}
							
							DelElementConverter.ConvertDelElement(reader, hiddenWriter, childTags);
							break;
						case "ins":
							if (! hidden)
							{
							InsConverter.ConvertInlineElement(reader, writer, childTags);
							childTags.Add("ins");
							break;
							}
							
							InsConverter.ConvertInlineElement(reader, hiddenWriter, childTags);
							break;
						case "bdo":
							if (! hidden)
							{
							BdoConverter.ConvertBdo(reader, writer, childTags);
							childTags.Add("bdo");
							break;
							}
							
							BdoConverter.ConvertBdo(reader, hiddenWriter, childTags);
							break;
						case "img":
							if (! hidden)
							{
							ImageConverter.Convert(reader, writer, childTags);
							childTags.Add("img");
							break;
							}
							
							ImageConverter.Convert(reader, hiddenWriter, childTags);
							break;
						case "a":
							if (! hidden)
							{
							AnchorConverter.Convert(reader, writer, childTags);
							childTags.Add("a");
							break;
							}
							
							AnchorConverter.Convert(reader, hiddenWriter, childTags);
							break;
						case "p":
							if (! hidden)
							{
							ParagraphHandler.Convert(reader, writer, childTags);
							childTags.Add("p");
							break;
							}
							
							ParagraphHandler.Convert(reader, hiddenWriter, childTags);
							break;
						case "pre":
							if (! hidden)
							{
							BlockConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("pre");
							break;
							}
							
							BlockConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "div":
							if (! hidden)
							{
							DivConverter.RenderBlock(reader, writer, childTags);
							childTags.Add("div");
							break;
							}
							
							DivConverter.RenderBlock(reader, hiddenWriter, childTags);
							break;
						case "blockquote":
							if (! hidden)
							{
							BlockConverter2.ConvertBlock(reader, writer, childTags);
							childTags.Add("blockquote");
							break;
							}
							
							BlockConverter2.ConvertBlock(reader, hiddenWriter, childTags);
							break;
						case "address":
							if (! hidden)
							{
							AddressConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("address");
							break;
							}
							
							AddressConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "hr":
							if (! hidden)
							{
							HorizontalRuleWriter.WriteHorizontalRule(reader, writer, childTags);
							childTags.Add("hr");
							break;
							}
							
							HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, childTags);
							break;
						case "table":
							if (! hidden)
							{
							TableConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("table");
							break;
							}
							
							TableConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "h1":
							if (! hidden)
							{
							BlockElementWriter.WriteBlockElement(reader, writer, "h1", childTags);
							childTags.Add("h1");
							break;
							}
							
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", childTags);
							break;
						case "h2":
							if (! hidden)
							{
							BlockElementWriter.WriteBlockElement(reader, writer, "h2", childTags);
							childTags.Add("h2");
							break;
							}
							
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", childTags);
							break;
						case "h3":
							if (! hidden)
							{
							BlockElementWriter.WriteBlockElement(reader, writer, "h3", childTags);
							childTags.Add("h3");
							break;
							}
							
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", childTags);
							break;
						case "h4":
							if (! hidden)
							{
							BlockElementWriter.WriteBlockElement(reader, writer, "h4", childTags);
							childTags.Add("h4");
							break;
							}
							
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", childTags);
							break;
						case "h5":
							if (! hidden)
							{
							BlockElementWriter.WriteBlockElement(reader, writer, "h5", childTags);
							childTags.Add("h5");
							break;
							}
							
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", childTags);
							break;
						case "h6":
							if (! hidden)
							{
							BlockElementWriter.WriteBlockElement(reader, writer, "h6", childTags);
							childTags.Add("h6");
							break;
							}
							
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", childTags);
							break;
						case "ol":
							if (! hidden)
							{
							OrderedListHandler.Convert(reader, writer, childTags);
							childTags.Add("ol");
							break;
							}
							
							OrderedListHandler.Convert(reader, hiddenWriter, childTags);
							break;
						case "ul":
							if (! hidden)
							{
							UnorderedListConverter.RenderUnorderedList(reader, writer, childTags);
							childTags.Add("ul");
							break;
							}
							
							UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, childTags);
							break;
						case "dl":
							if (! hidden)
							{
							DefinitionListConverter.RenderDefinitionList(reader, writer, childTags);
							childTags.Add("dl");
							break;
							}
							
							DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, childTags);
							break;
						case "li":
							if (! hidden)
							{
							// A lone li has no list parent here, so it is wrapped in its own
							// fo:list-block, because an XSL-FO list item must sit inside a list
							// block. The hidden branch writes the item without that wrapper.
							writer.WriteStartElement("fo:list-block");
							ListItemWriter.WriteListItem(reader, writer, true, 0, childTags);
							writer.WriteEndElement();
							childTags.Add("li");
							break;
							}
							
							ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, childTags);
							break;
						case "script":
							if (! hidden)
							{
							// The script converter is the one call here that takes no childTags.
							ScriptConverter.ConvertScript(reader, writer);
							childTags.Add("script");
							break;
							}
							
							ScriptConverter.ConvertScript(reader, hiddenWriter);
							break;
						case "font":
							if (! hidden)
							{
							FontConverter.Convert(reader, writer, childTags);
							childTags.Add("font");
							break;
							}
							
							FontConverter.Convert(reader, hiddenWriter, childTags);
							break;
						case "form":
							if (! hidden)
							{
							HtmlElementConverter.ConvertElement(reader, writer, childTags);
							childTags.Add("form");
							break;
							}
							
							HtmlElementConverter.ConvertElement(reader, hiddenWriter, childTags);
							break;
						case "label":
							if (! hidden)
							{
							LabelElement.ConvertLabel(reader, writer, childTags);
							childTags.Add("label");
							break;
							}
							
							LabelElement.ConvertLabel(reader, hiddenWriter, childTags);
							break;
						case "input":
							if (! hidden)
							{
								bool isFileInput = false;
								// InputConverter reports through the ref flag whether the input
								// was a file input. Only then is a button-like "Browse..." inline
								// appended after it, with a light grey background and an outset
								// border.
								InputConverter.Convert(reader, writer, ref isFileInput);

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
								childTags.Add("input");
								break;
							}
							else
							{
							// The flag is still required by the call but is not read for hidden
							// content.
							bool hiddenFileInput = false;
							InputConverter.Convert(reader, hiddenWriter, ref hiddenFileInput);
								break;
							}
							
						case "textarea":
							if (! hidden)
							{
							TextAreaConverter.Convert(reader, writer, childTags);
							childTags.Add("textarea");
							break;
							}
							
							TextAreaConverter.Convert(reader, hiddenWriter, childTags);
							break;
						// Unrecognized elements produce nothing here, but the loop keeps reading,
						// so their text children still arrive as text nodes in later iterations.
						default:
							break;
					}
				}

				// Runs only after a non-empty element's children were processed.
				writer.ResetState();
			}
				
			// Closes the fo:block or fo:inline opened above; a hidden element opened nothing, so
			// nothing is closed.
			if (display != "none")
			{
				writer.WriteEndElement();
			}

			if (useContainer)
			{
				// With a container, the end element above closed the inner fo:block and this one
				// closes fo:block-container, the reverse of the opening order.
				writer.WriteEndElement();
			}
			
			// Pairs with PushElement at the start and is reached on every path that does not
			// throw.
			writer.PopElement();
		}
	}
}
