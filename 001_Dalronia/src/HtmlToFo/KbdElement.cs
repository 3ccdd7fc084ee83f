/*
 * Turns an HTML kbd element and everything inside it into XSL-FO in one streaming pass. ConvertKbd
 * picks a start element from the resolved display value and walks the child nodes with the same
 * XmlReader until the matching kbd end tag. Each recognised child element goes to its own
 * converter, and the method then closes what it opened. The display value comes from the inline
 * style attribute first and from class-based styling second. A value of "none" writes nothing for
 * the element and sends all child content to a separate in-memory writer. Each visible child's
 * name is added to a list that is passed on to the child converters, and a nested kbd recurses
 * into ConvertKbd itself.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// Converts an HTML kbd element to XSL-FO.
	/// Attributes
	///		General Core and Internationalization
	///Class	(none)
	///		Title	(none)
	///		style	CSS style information
	///		id	unique id
	///		lang	language code
	///		dir	text direction code
	/// </summary>
	internal class KbdElement
	{
		/// <summary>
		/// Instances hold no state; all the work is done by the static ConvertKbd.
		/// </summary>
		public KbdElement()
		{
		}

		/// <summary>
		/// Must be called with the reader on the kbd start tag, because attributes are read from
		/// the current node. On return the reader sits on the matching end tag, or still on the tag
		/// itself for an empty &lt;kbd/&gt;, or at end of input, so the caller's next Read moves
		/// past it. PushElement here and PopElement at the end bracket the whole conversion and
		/// must stay paired.
		/// </summary>
		public static void ConvertKbd(XmlReader reader,FoXmlWriter writer,ArrayList parentElements)
		{
			writer.PushElement(reader.Name);

			bool useBlockContainer=false;
			bool hidden= false;
			string display = null;
			// Inline style wins: the class lookup below runs only when the style attribute gives
			// no display value, so style="display:block" overrides whatever the class says.
			display=StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display"); // inline element style info.
			if (display == null)
					display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display"); // check class for display styling info
			
			// Three outcomes. "none" writes no element, "block" or "list-item" writes a block, and
			// any other value, including null, falls through to the fo:inline branch.
			if (display == "none") // dont generate output
			{
				hidden = true;
			}
			else if (display == "block" || display == "list-item")
			{
				// Either check alone is enough to switch to an fo:block-container. Both consult
				// the style attribute and also the reader for class styling.
				if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
				{
					useBlockContainer=true;	
				}
				if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
				{
					useBlockContainer=true;	
				}
				if (useBlockContainer)
				{
					writer.WriteStartElement("fo:block-container");
				}
				else
				{
					writer.WriteStartElement("fo:block");
				}

				string tempId = null;
				// id, lang, dir and xml:lang are each copied only when present; a missing
				// attribute writes nothing.
				tempId = reader.GetAttribute("id");
				if (tempId != null)
				{
					writer.WriteAttributeString("id", tempId);
				}

				tempId = reader.GetAttribute("lang");
				if (tempId != null)
				{
					// HTML language codes use a hyphen, which is replaced with a space before
					// being written as the FO language property, so lang="en-US" becomes
					// language="en US".
					tempId = tempId.Replace("-", " ");
					writer.WriteAttributeString("language", tempId); //fo:block does not have lang attribute, so its mapped to language
				}

				tempId = reader.GetAttribute("dir");
				if (tempId != null)
				{
					writer.WriteAttributeString("dir", tempId);
				}

				tempId = reader.GetAttribute("xml:lang");
				if (tempId != null)
				{
					writer.WriteAttributeString("xml:lang", tempId);
				}

				tempId = reader.GetAttribute("style");
				if (tempId != null)
				{
					// Only the constructor's effect through writer matters here, since the new
					// object is not kept.
					new StyleAttribute(writer,tempId); // parse style attributes in the fo:block element
				}

				HtmlElementHelpers.CopyCssAttributes(reader, writer); // parse class attributes in the fo:block element

				/* settign default attributes for html:kbd */
				writer.WriteAttributeString("font-family", "Courier");
				
				// In the container case these properties land on the fo:block-container, because
				// no inner block has been opened yet. The inner fo:block opened next receives the
				// content, and the closing code at the end ends it before the container.
				if(useBlockContainer)
				{
					writer.WriteAttributeString("overflow", "visible");
					writer.WriteAttributeString("top", "100%");
				}

				if(useBlockContainer)
				{
					writer.WriteStartElement("fo:block");
				}

			}
			else if (display != "none")
			{
				// The inline branch copies the same attributes as the block branch, but onto an
				// fo:inline with no container.
				writer.WriteStartElement("fo:inline");

				string tempId = null;
				tempId = reader.GetAttribute("id");
				if (tempId != null)
				{
					writer.WriteAttributeString("id", tempId);
				}

				tempId = reader.GetAttribute("lang");
				if (tempId != null)
				{
					tempId = tempId.Replace("-", " ");
					writer.WriteAttributeString("language", tempId); //fo:block does not have lang attribute, so its mapped to language
				}

				tempId = reader.GetAttribute("dir");
				if (tempId != null)
				{
					writer.WriteAttributeString("dir", tempId);
				}

				tempId = reader.GetAttribute("xml:lang");
				if (tempId != null)
				{
					writer.WriteAttributeString("xml:lang", tempId);
				}

				tempId = reader.GetAttribute("style");
				if (tempId != null)
				{
					new StyleAttribute(writer,tempId); // parse style attributes in the fo:inline element
				}

				HtmlElementHelpers.CopyCssAttributes(reader, writer); // parse class attributes in the fo:inline element;

				/* settign default attributes for html:kbd */
				writer.WriteAttributeString("font-family", "Courier");

			}

			// Content of a hidden kbd is still converted so that the reader advances past it. It
			// goes into this separate in-memory writer, which shares writer's conversion and
			// render contexts, instead of into writer.
			StringWriter hiddenOutput = new StringWriter();
			FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenOutput, writer.ConversionContext,writer.RenderContext); // to hold output of children elements
					
			// Holds the names of visible children in document order, e.g. "text", "b", "text" for
			// a<b>c</b>d. It is passed as the parent list to each child converter and is never
			// filled for hidden content.
			ArrayList childElements = new ArrayList();

			// The GetAttribute calls leave the reader on the element, and MoveToElement makes sure
			// it is there before IsEmptyElement is read. An empty <kbd/> skips the loop but still
			// gets its start and end elements.
			reader.MoveToElement();
			if (!reader.IsEmptyElement)
			{
				writer.LoadStylesheets(reader);

				writer.GetLineNumber(reader);
				// Tag names are compared lower-cased, so <KBD> and </Kbd> also match. The loop
				// ends at the first kbd end tag at this level: a nested kbd is handled by the
				// recursive call, which stops on its own end tag, and the next Read here steps
				// past it.
				while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("kbd"))) //has chilren
				{ 
					// PageNumber and Anchor are refreshed from every node before it is handled.
					writer.PageNumber=writer.GetLineNumber(reader);
					writer.Anchor=reader.Name;
					// ReadString consumes the text and leaves the reader on the next non-text
					// node. The same pass can therefore go on to handle an entity reference, the
					// closing kbd tag or a child element.
					if( XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text== reader.NodeType)
					{
						if(!hidden)
						{
							writer.WriteString(reader.ReadString());
							childElements.Add("text");
						}
						else
						{
							hiddenWriter.WriteString(reader.ReadString());
						}
					}
					// Entity references are decoded by name and wrapped in their own fo:inline
					// with linefeed-treatment preserve.
					if( XmlNodeType.EntityReference == reader.NodeType)
					{
						if(!hidden)
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("linefeed-treatment","preserve");
							writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							writer.WriteEndElement();
							childElements.Add("text");
						}
						else
						{
							hiddenWriter.WriteStartElement("fo:inline");
							hiddenWriter.WriteAttributeString("linefeed-treatment","preserve");
							hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							hiddenWriter.WriteEndElement();
						}
					}
					// Needed because ReadString above may have stopped on the kbd end tag. Without
					// this break, the loop's Read would skip past that tag and conversion would
					// run on into the parent's content.
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("kbd" )) 
					{
						break;
					}
					// Each case converts the child with its own converter, into writer when
					// visible and into the hidden writer otherwise, and records only visible
					// children. Elements with no case, and end tags, pass through untouched. An
					// unlisted element's tags are dropped, but its text is still picked up by
					// later passes of the loop.
					switch (reader.LocalName.ToLower())
					{
						case  "abbr"  :
						{
							if (!hidden)
							{										
								ElementConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("abbr"); 
							}
							else
							{
								ElementConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "acronym"  :
						{
							if (!hidden)
							{										
								ElementConverter2.ConvertElement(reader,writer,childElements); 
								childElements.Add("acronym"); 
							}
							else
							{
								ElementConverter2.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "br"  :
						{
							if (!hidden)
							{										
								BrConverter.Convert(reader,writer,childElements); 
								childElements.Add("br"); 
							}
							else
							{
								BrConverter.Convert(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "cite"  :
						{
							if (!hidden)
							{										
								CiteConverter.WriteCite(reader,writer,childElements); 
								childElements.Add("cite"); 
							}
							else
							{
								CiteConverter.WriteCite(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "code"  :
						{
							if (!hidden)
							{										
								ElementConverter3.Convert(reader,writer,childElements); 
								childElements.Add("code"); 
							}
							else
							{
								ElementConverter3.Convert(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "dfn"  :
						{
							if (!hidden)
							{										
								FoElementWriter.WriteElement(reader,writer,childElements); 
								childElements.Add("dfn"); 
							}
							else
							{
								FoElementWriter.WriteElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "em"  :
						{
							if (!hidden)
							{										
								InlineTextConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("em"); 
							}
							else
							{
								InlineTextConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "kbd"  :
						{
							if (!hidden)
							{										
								// A nested kbd recurses with this level's child list as its parent
								// list.
								ConvertKbd(reader,writer,childElements); 
								childElements.Add("kbd"); 
							}
							else
							{
								// In hidden mode the nested kbd also writes to the hidden writer,
								// whatever its own display value is.
								ConvertKbd(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "q"  :
						{
							if (!hidden)
							{										
								HtmlToFoConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("q"); 
							}
							else
							{
								HtmlToFoConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "samp"  :
						{
							if (!hidden)
							{										
								ElementConverter4.ConvertElement(reader,writer,childElements); 
								childElements.Add("samp"); 
							}
							else
							{
								ElementConverter4.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "span"  :
						{
							if (!hidden)
							{										
								StyledElementConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("span"); 
							}
							else
							{
								StyledElementConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "strong"  :
						{
							if (!hidden)
							{										
								BlockElementConverter.Convert(reader,writer,childElements); 
								childElements.Add("strong"); 
							}
							else
							{
								BlockElementConverter.Convert(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "var"  :
						{
							if (!hidden)
							{										
								ElementConverter5.Convert(reader,writer,childElements); 
								childElements.Add("var"); 
							}
							else
							{
								ElementConverter5.Convert(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "b"  :
						{
							if (!hidden)
							{										
								BoldElementConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("b"); 
							}
							else
							{
								BoldElementConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "big"  :
						{
							if (!hidden)
							{										
								ElementConverter6.ConvertElement(reader,writer,childElements); 
								childElements.Add("big"); 
							}
							else
							{
								ElementConverter6.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "i"  :
						{
							if (!hidden)
							{										
								BlockElementConverter2.Convert(reader,writer,childElements); 
								childElements.Add("i"); 
							}
							else
							{
								BlockElementConverter2.Convert(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "small"  :
						{
							if (!hidden)
							{										
								SmallElement.Convert(reader,writer,childElements); 
								childElements.Add("small"); 
							}
							else
							{
								SmallElement.Convert(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "sub"  :
						{
							if (!hidden)
							{										
								SubscriptConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("sub"); 
							}
							else
							{
								SubscriptConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "sup"  :
						{
							if (!hidden)
							{										
								SuperscriptConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("sup"); 
							}
							else
							{
								SuperscriptConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "tt"  :
						{
							if (!hidden)
							{										
								TeletypeConverter.RenderTeletype(reader,writer,childElements); 
								childElements.Add("tt"); 
							}
							else
							{
								TeletypeConverter.RenderTeletype(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "del"  :
						{
							if (!hidden)
							{										
								DelElementConverter.ConvertDelElement(reader,writer,childElements); 
								childElements.Add("del"); 
							}
							else
							{
								DelElementConverter.ConvertDelElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "ins"  :
						{
							if (!hidden)
							{										
								InsConverter.ConvertInlineElement(reader,writer,childElements); 
								childElements.Add("ins"); 
							}
							else
							{
								InsConverter.ConvertInlineElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "bdo"  :
						{
							if (!hidden)
							{										
								BdoConverter.ConvertBdo(reader,writer,childElements); 
								childElements.Add("bdo"); 
							}
							else
							{
								BdoConverter.ConvertBdo(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "img"  :
						{
							if (!hidden)
							{										
								ImageConverter.Convert(reader,writer,childElements); 
								childElements.Add("img"); 
							}
							else
							{
								ImageConverter.Convert(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "a"  :
						{
							if (!hidden)
							{										
								AnchorConverter.Convert(reader,writer,childElements); 
								childElements.Add("a"); 
							}
							else
							{
								AnchorConverter.Convert(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "p"  :
						{
							if (!hidden)
							{										
								ParagraphHandler.Convert(reader,writer,childElements); 
								childElements.Add("p"); 
							}
							else
							{
								ParagraphHandler.Convert(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "pre"  :
						{
							if (!hidden)
							{										
								BlockConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("pre"); 
							}
							else
							{
								BlockConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "div"  :
						{
							if (!hidden)
							{										
								DivConverter.RenderBlock(reader,writer,childElements); 
								childElements.Add("div"); 
							}
							else
							{
								DivConverter.RenderBlock(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "blockquote"  :
						{
							if (!hidden)
							{										
								BlockConverter2.ConvertBlock(reader,writer,childElements); 
								childElements.Add("blockquote"); 
							}
							else
							{
								BlockConverter2.ConvertBlock(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "address"  :
						{
							if (!hidden)
							{										
								AddressConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("address"); 
							}
							else
							{
								AddressConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "hr"  :
						{
							if (!hidden)
							{										
								HorizontalRuleWriter.WriteHorizontalRule(reader,writer,childElements); 
								childElements.Add("hr"); 
							}
							else
							{
								HorizontalRuleWriter.WriteHorizontalRule(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "table"  :
						{
							if (!hidden)
							{										
								TableConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("table"); 
							}
							else
							{
								TableConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "h1"  :
						{
							if(!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader,writer,"h1",childElements); 
								childElements.Add("h1");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h1",childElements); 
							}
							break; 
						}
						case  "h2"  :
						{
							if(!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader,writer,"h2",childElements); 
								childElements.Add("h2");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h2",childElements); 
							}
							break; 
						}
						case  "h3"  :
						{
							if(!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader,writer,"h3",childElements); 
								childElements.Add("h3");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h3",childElements); 
							}
							break; 
						}
						case  "h4"  :
						{
							if(!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader,writer,"h4",childElements); 
								childElements.Add("h4");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h4",childElements); 
							}
							break; 
						}
						case  "h5"  :
						{
							if(!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader,writer,"h5",childElements); 
								childElements.Add("h5");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h5",childElements); 
							}
							break; 
						}
						case  "h6"  :
						{
							if(!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader,writer,"h6",childElements); 
								childElements.Add("h6");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h6",childElements); 
							}
							break;  
						}
						case  "ol"  :
						{
							if (!hidden)
							{										
								OrderedListHandler.Convert(reader,writer,childElements); 
								childElements.Add("ol"); 
							}
							else
							{
								OrderedListHandler.Convert(reader,hiddenWriter,childElements); 
							}
							break;  
						}
						case  "ul"  :
						{
							if (!hidden)
							{										
								UnorderedListConverter.RenderUnorderedList(reader,writer,childElements); 
								childElements.Add("ul"); 
							}
							else
							{
								UnorderedListConverter.RenderUnorderedList(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "dl"  :
						{
							if (!hidden)
							{										
								DefinitionListConverter.RenderDefinitionList(reader,writer,childElements); 
								childElements.Add("dl"); 
							}
							else
							{
								DefinitionListConverter.RenderDefinitionList(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "li"  :
						{
							if(!hidden)
							{
								// A bare li is wrapped in an fo:list-block so the item has a list
								// container around it. The hidden path writes the item without the
								// wrapper.
								writer.WriteStartElement("fo:list-block");
								ListItemWriter.WriteListItem(reader,writer,true,0,childElements); 
								writer.WriteEndElement();
								childElements.Add("li"); 
							}
							else
							{
								ListItemWriter.WriteListItem(reader,hiddenWriter,true,0,childElements); 
							}
							break; 
						}
						case  "script"  :
						{
							if(!hidden)
							{
								ScriptConverter.ConvertScript(reader,writer);								
								childElements.Add("script");
							}
							else
							{
								ScriptConverter.ConvertScript(reader,hiddenWriter);								
							}
							break;
						}
						case  "font"  :
						{
							if(!hidden)
							{
								FontConverter.Convert(reader,writer,childElements);
								childElements.Add("font");
							}
							else
							{
								FontConverter.Convert(reader,hiddenWriter,childElements);								
							}
							break; 
						}
							
						case  "form"  :
						{
							if (!hidden)
							{										
								HtmlElementConverter.ConvertElement(reader,writer,childElements); 
								childElements.Add("form"); 
							}
							else
							{
								HtmlElementConverter.ConvertElement(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "label"  :
						{
							if(!hidden)
							{
								LabelElement.ConvertLabel(reader,writer,childElements); 
								childElements.Add("label");
							}
							else
							{
								LabelElement.ConvertLabel(reader,hiddenWriter,childElements); 
							}
							break; 
						}
						case  "input" :
						{
							if(!hidden)
							{
								bool isFileInput=false;
								// InputConverter sets isFileInput through the ref argument. When
								// it is set, a grey inline reading "Browse..." is written after
								// the input's own output. The hidden path ignores the flag.
								InputConverter.Convert(reader,writer,ref isFileInput); 
								if (isFileInput)
								{
									writer.WriteStartElement("fo:inline");
									writer.WriteAttributeString("margin-left","2pt");
									writer.WriteAttributeString("margin-right","2pt");
									writer.WriteAttributeString("background","lightgrey");
									writer.WriteAttributeString("border","1pt lightgrey outset");
									writer.WriteString("Browse...");
									writer.WriteEndElement();
								}
								childElements.Add("input");
							}
							else
							{
								bool isFileInput=false;
								InputConverter.Convert(reader,hiddenWriter,ref isFileInput);
							}
							break;
						}
						case  "textarea"  :
						{
							if(!hidden)
							{
								TextAreaConverter.Convert(reader,writer,childElements); 
								childElements.Add("textarea");
							}
							else
							{
								TextAreaConverter.Convert(reader,hiddenWriter,childElements); 
							}
							break; 
						}
					}
				}
				writer.ResetState();
			}

			// Closes the element opened above: the fo:inline or fo:block, or in the container case
			// the inner fo:block. Nothing was opened for a hidden kbd, so nothing is closed.
			if(display != "none")
				writer.WriteEndElement();

			// The block-container must be closed after its inner block, so these two ends cannot
			// swap order.
			if(useBlockContainer)
			{
				writer.WriteEndElement();
			}

			writer.PopElement();

		}
	}
}
