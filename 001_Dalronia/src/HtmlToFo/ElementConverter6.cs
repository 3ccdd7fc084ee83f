/*
 * Converts one HTML element into XSL-FO through FoXmlWriter, picking the wrapper from the CSS
 * display value: fo:block-container with an inner fo:block, or a plain fo:block, for block and
 * list-item; no wrapper for none; fo:inline for anything else. Any wrapper gets font-size "large".
 * The method then reads the element's content node by node until the closing big tag. It writes
 * text and decoded entity references itself and hands each recognised child element to that
 * element's converter, passing the same reader and children list. When display is none, all of
 * this goes to a second FoXmlWriter over a private StringWriter, so the content is consumed from
 * the reader but never reaches the main output.
 */
namespace Dalronia.HtmlToFo
{
	using System.Xml;
	using System.Collections;

	internal class ElementConverter6
	{
		/// <summary>
		/// The reader must be positioned on the element's start tag, because attributes are read
		/// before any Read call. On a normal return the reader sits on the closing big tag, or on
		/// the element itself when it is empty, so the caller's next Read moves past it. Each
		/// visible child that gets converted adds its tag name to children, and text and entity
		/// references add "text".
		/// </summary>
		public static void ConvertElement(XmlReader reader, FoXmlWriter writer, ArrayList elements)
		{
			// Paired with PopElement at the very end. The method has no early return, so every
			// normal exit pops what was pushed here.
			writer.PushElement(reader.Name);
			bool useContainer = false;
			bool hidden = false;
			// An inline style display value takes precedence. HtmlElementHelpers is consulted only
			// when the style attribute has no display. The result can still be null, and null
			// falls through to the inline branch below.
			string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
			if(display == null)
			{
				display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
			}
			// From here on, hidden decides which writer receives all child output, the main writer
			// or hiddenWriter.
			if(display == "none")
			{
				hidden = true;
			}
			if(display == "block" || display == "list-item")
			{
				// Either this check or the overflow check below is enough to switch to a
				// block-container. Both are evaluated, but they only ever set the flag to true.
				if(StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
				{
					useContainer = true;
				}
				if(StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
				{
					useContainer = true;
				}
				if(useContainer)
				{
					writer.WriteStartElement("fo:block-container");
				}
				else
				{
					writer.WriteStartElement("fo:block");
				}
				// The same id, lang and dir copying is repeated in the inline branch. Each
				// attribute is written only when it is present on the source element.
				string value = null;
				value = reader.GetAttribute("id");
				if(value != null)
				{
					writer.WriteAttributeString("id", value);
				}
				value = reader.GetAttribute("lang");
				if(value != null)
				{
					// Hyphens become spaces, so lang "en-US" is written as language "en US".
					value = value.Replace("-", " ");
					writer.WriteAttributeString("language", value);
				}
				value = reader.GetAttribute("dir");
				if(value != null)
				{
					writer.WriteAttributeString("dir", value);
				}
				value = reader.GetAttribute("style");
				if(value != null)
				{
					// The instance isn't kept. Any effect comes from the constructor, which
					// receives the writer and the raw style text.
					new StyleAttribute(writer, value);
				}
				HtmlElementHelpers.CopyCssAttributes(reader, writer);
				// Written after the style and CSS attributes, with no condition, on every block or
				// container wrapper.
				writer.WriteAttributeString("font-size", "large");
				if(useContainer)
				{
					// Only the container gets overflow and top. The inner fo:block opened just
					// below has neither, so content still lands in a block. The two are closed in
					// reverse order, the block at the first WriteEndElement after the loop and the
					// container at the second.
					writer.WriteAttributeString("overflow", "visible");
					writer.WriteAttributeString("top", "100%");
				}
				if(useContainer)
				{
					writer.WriteStartElement("fo:block");
				}
			}
			else
			{
				// Reached for a null display or any value other than block, list-item or none, for
				// example "inline" or "inline-block". When display is none, no start element is
				// written, and the matching end element is skipped after the loop too.
				if(display != "none")
				{
					writer.WriteStartElement("fo:inline");
					string inlineValue = null;
					inlineValue = reader.GetAttribute("id");
					if(inlineValue != null)
					{
						writer.WriteAttributeString("id", inlineValue);
					}
					inlineValue = reader.GetAttribute("lang");
					if(inlineValue != null)
					{
						inlineValue = inlineValue.Replace("-", " ");
						writer.WriteAttributeString("language", inlineValue);
					}
					inlineValue = reader.GetAttribute("dir");
					if(inlineValue != null)
					{
						writer.WriteAttributeString("dir", inlineValue);
					}
					inlineValue = reader.GetAttribute("style");
					if(inlineValue != null)
					{
						new StyleAttribute(writer, inlineValue);
					}
					HtmlElementHelpers.CopyCssAttributes(reader, writer);
					writer.WriteAttributeString("font-size", "large");
				}
			}
			// Created on every call, even when nothing is hidden. It shares the main writer's
			// conversion and render contexts, so child converters behave the same whichever writer
			// they receive.
			System.IO.StringWriter hiddenBuffer = new System.IO.StringWriter();
			FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenBuffer, writer.ConversionContext, writer.RenderContext);
			System.Collections.ArrayList children = new System.Collections.ArrayList();
			// GetAttribute does not move the reader, but MoveToElement guarantees IsEmptyElement
			// is read from the element node. For an empty <big/>, only the wrapper is written and
			// the content loop is skipped.
			reader.MoveToElement();
			if(!reader.IsEmptyElement)
			{
				writer.LoadStylesheets(reader);
				writer.GetLineNumber(reader);
				// Ends at the first end tag whose local name is big, case-insensitively, or at the
				// end of input. A nested big start tag is handled by the recursive case below,
				// which consumes its own closing tag, so the outer loop keeps going.
				while(reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.ToLower().Equals("big")))
				{
					// Updated for every node visited, including end tags and whitespace, before
					// any output for that node is written.
					writer.PageNumber = writer.GetLineNumber(reader);
					writer.Anchor = reader.Name;
					// ReadString consumes the text and leaves the reader on the next non-text
					// node. The checks that follow therefore look at that new node in the same
					// iteration, whether it is an entity reference, the closing big tag or a child
					// element.
					if(System.Xml.XmlNodeType.CDATA == reader.NodeType || System.Xml.XmlNodeType.Text == reader.NodeType)
					{
						if(!hidden)
						{
							writer.WriteString(reader.ReadString());
							children.Add("text");
						}
						else
						{
							hiddenWriter.WriteString(reader.ReadString());
						}
					}
					// Each entity reference becomes its own fo:inline with linefeeds preserved,
					// holding the text HtmlEntityDecoder produces from the entity name.
					if(System.Xml.XmlNodeType.EntityReference == reader.NodeType)
					{
						if(!hidden)
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("linefeed-treatment", "preserve");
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
					// Needed because a ReadString above can stop on the closing big tag, which the
					// loop condition only sees on the next Read. Without this break, the reader
					// would move past the element's end.
					if(reader.NodeType == System.Xml.XmlNodeType.EndElement)
					{
						if(reader.LocalName.ToLower().Equals("big"))
						{
							break;
						}
					}
					// Dispatch depends on the local name alone, lower-cased, whatever the node
					// type. Names not listed here are skipped without output, and the reader
					// simply moves on. In every case, the visible branch records the tag name in
					// children after the converter returns, and the hidden branch records nothing.
					switch(reader.LocalName.ToLower())
					{
						case "abbr":
							if(!hidden)
							{
								ElementConverter.ConvertElement(reader, writer, children);
								children.Add("abbr");
							}
							else
							{
								ElementConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case "acronym":
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
							{
								BoldElementConverter.ConvertElement(reader, writer, children);
								children.Add("b");
							}
							else
							{
								BoldElementConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						// A nested big element re-enters this method, which opens its own wrapper
						// and reads up to its own closing tag. The outer call then continues from
						// there.
						case "big":
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
							{
								ParagraphHandler.Convert(reader, writer, children);
								children.Add("p");
							}
							else
							{
								ParagraphHandler.Convert(reader, hiddenWriter, children);
							}
							break;
						case "pre":
							if(!hidden)
							{
								BlockConverter.ConvertElement(reader, writer, children);
								children.Add("pre");
							}
							else
							{
								BlockConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case "div":
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
							{
								TableConverter.ConvertElement(reader, writer, children);
								children.Add("table");
							}
							else
							{
								TableConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case "h1":
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
							{
								DefinitionListConverter.RenderDefinitionList(reader, writer, children);
								children.Add("dl");
							}
							else
							{
								DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
							}
							break;
						// A visible li is wrapped in its own fo:list-block so that the list item
						// has a list parent. The hidden branch calls WriteListItem without that
						// wrapper.
						case "li":
							if(!hidden)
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
							if(!hidden)
							{
								// ScriptConverter takes no children list, so children only
								// receives the "script" name added afterwards.
								ScriptConverter.ConvertScript(reader, writer);
								children.Add("script");
							}
							else
							{
								ScriptConverter.ConvertScript(reader, hiddenWriter);
							}
							break;
						case "font":
							if(!hidden)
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
							if(!hidden)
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
							if(!hidden)
							{
								LabelElement.ConvertLabel(reader, writer, children);
								children.Add("label");
							}
							else
							{
								LabelElement.ConvertLabel(reader, hiddenWriter, children);
							}
							break;
						case "input":
							if(!hidden)
							{
								bool hasBrowseButton = false;
								// InputConverter sets hasBrowseButton through the ref argument.
								// When it is set, a grey outset "Browse..." inline with 2pt side
								// margins is written right after the input. The hidden branch
								// discards the flag and writes no button.
								InputConverter.Convert(reader, writer, ref hasBrowseButton);
								if(hasBrowseButton)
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
								bool hiddenBrowseButton = false;
								InputConverter.Convert(reader, hiddenWriter, ref hiddenBrowseButton);
							}
							break;
						case "textarea":
							if(!hidden)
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
				// Called once after the whole content loop, and only for non-empty elements.
				writer.ResetState();
			}
			// Closes fo:inline, or the fo:block or inner fo:block opened before the loop. It uses
			// the same display test as the opening, so nothing is closed when display is none.
			if(display != "none")
			{
				writer.WriteEndElement();
			}
			// Closes the outer fo:block-container. This must come after the inner block's end
			// above, or the elements would nest the wrong way.
			if(useContainer)
			{
				writer.WriteEndElement();
			}
			// Balances the PushElement at entry, after all FO elements for this element have been
			// closed.
			writer.PopElement();
		}
	}
}
