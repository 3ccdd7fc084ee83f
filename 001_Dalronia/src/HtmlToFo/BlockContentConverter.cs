/*
 * Converts one HTML block element, read from an XmlReader positioned on its start tag, into
 * XSL-FO. It opens fo:inline, fo:block, or fo:block-container wrapping fo:block, chosen from the
 * CSS display value and the style checks, and copies the element's attributes onto that wrapper.
 * It then reads the element's child nodes and hands each recognised child tag to that tag's own
 * converter. Visible content goes to the caller's FoXmlWriter, while display:none content is
 * routed to a second FoXmlWriter over an in-memory StringWriter instead. The writer's element
 * stack is pushed on entry and popped at exit, and the FO elements opened here are closed in
 * reverse order before that pop.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;

namespace Dalronia.HtmlToFo {
	/// <summary>
	/// Holds only the static Convert entry point; the constructor does nothing and the class keeps
	/// no instance state.
	/// </summary>
	internal class BlockContentConverter {
		public BlockContentConverter() {

		}

		/// <summary>
		/// Expects the reader on the element's start tag. It returns with the reader on the first
		/// dd end tag found, or at end of input when Read returns false. For an empty element it
		/// returns with the reader still on that element.
		/// </summary>
		public static void Convert(XmlReader reader, FoXmlWriter writer, ArrayList parentTags)
		{
			// Records the HTML element name on the writer's stack; the matching PopElement is the
			// last step of this method, so every path through here must reach it.
			writer.PushElement(reader.Name);
			bool useContainer = false;
			bool hidden = false;
           
			// The inline style wins. For style="display:none" the element is hidden whatever else
			// would say. Only when the style attribute yields no display value does the helper get
			// asked.
			string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"),"display");
			if (display==null)
			{
				display = HtmlElementHelpers.GetAttributeValue(reader,writer,"display");
			}
			// hidden switches every child conversion below to stringPrinter and suppresses the
			// opening FO element, so nothing for this element is written to the caller's writer.
			if (display=="none")
				hidden=true;
			string attr;
			// An inline display produces an fo:inline wrapper that gets the same attribute copying
			// as the block path below, but never a block-container.
			if (display=="inline") 
			{
				writer.WriteStartElement("fo:inline");

				attr = null;
				attr = reader.GetAttribute("id");
				if (attr!=null)
				{
					writer.WriteAttributeString("id",attr);
				}
				attr = reader.GetAttribute("lang");
				if (attr!=null)
				{
					// Hyphens become spaces before the value is written as language, so
					// lang="en-US" is written as "en US".
					attr = attr.Replace("-", " ");
					writer.WriteAttributeString("language",attr);
				}
				attr = reader.GetAttribute("dir");
				if (attr!=null)
				{
					writer.WriteAttributeString("dir",attr);
				}
				attr = reader.GetAttribute("xml:" + "lang");
				if (attr!=null)
				{
					writer.WriteAttributeString("xml:" + "lang",attr);
				}
				attr = reader.GetAttribute("style");
				if (attr!=null)
				{
					// The StyleAttribute instance is created only for its effect on writer; it is
					// not stored.
					new StyleAttribute(writer, attr);
				}
				HtmlElementHelpers.CopyCssAttributes(reader, writer);
				// WrittenAttributes is checked so a margin already supplied by the style or CSS,
				// even margin:0, suppresses the 1cm default; only elements with no margin at all
				// get margin-left="1cm".
				if (!writer.WrittenAttributes.Contains("margin-left") && !writer.WrittenAttributes.Contains("margin"))
				{
					writer.WriteAttributeString("margin-left", "1cm");
				}
			}
			else if (display!="none")
			{				
				// Any display value other than none or inline, including null when nothing sets
				// one, takes this block path. Either style check alone is enough to switch to a
				// block-container.
				if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer) == true)
				{
					useContainer = true;
				}
				if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer) == true)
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

				// Same attribute copying as the inline branch; these attributes land on
				// fo:block-container when a container is used, otherwise on fo:block.
				attr = null;
				attr = reader.GetAttribute("id");
				if (attr!=null)
				{
					writer.WriteAttributeString("id",attr);
				}
				attr = reader.GetAttribute("lang");
				if (attr!=null)
				{
					attr = attr.Replace("-", " ");
					writer.WriteAttributeString("language",attr);
				}
				attr = reader.GetAttribute("dir");
				if (attr!=null)
				{
					writer.WriteAttributeString("dir",attr);
				}
				attr = reader.GetAttribute("xml:" + "lang");
				if (attr!=null)
				{
					writer.WriteAttributeString("xml:" + "lang",attr);
				}
				attr = reader.GetAttribute("style");
				if (attr!=null)
				{
					new StyleAttribute(writer, attr);
				}
				HtmlElementHelpers.CopyCssAttributes(reader, writer);
				if (!writer.WrittenAttributes.Contains("margin-left") && !writer.WrittenAttributes.Contains("margin"))
				{
					writer.WriteAttributeString("margin-left", "1cm");
				}
				// overflow and top are written before the inner fo:block is opened, so they belong
				// to the block-container, not to the block inside it.
				if (useContainer) 
				{
					writer.WriteAttributeString("overflow","visible");
					writer.WriteAttributeString("top","100%");
				}
				// Content of a container goes into an inner fo:block. It is closed first at the
				// end of the method, and the container after it.
				if (useContainer)
				{
					writer.WriteStartElement("fo:block");
				}
			}

			// stringPrinter shares the main writer's conversion and render contexts but writes
			// into its own StringWriter, so hidden content is converted with the same settings
			// without going to the caller's writer.
			StringWriter stringWriter = new StringWriter();
			FoXmlWriter stringPrinter = new FoXmlWriter(stringWriter, writer.ConversionContext, writer.RenderContext);

			// lastTags lists, in order, what has been written visibly inside this element ("text"
			// for text and entities, otherwise the tag name) and is passed to each child
			// converter. Hidden children are never added.
			ArrayList lastTags = new ArrayList();

			// GetAttribute calls do not move the reader, but this returns it to the element node
			// in case an attribute helper left it on an attribute, since IsEmptyElement is read
			// from the element.
			reader.MoveToElement();
			// An empty element such as <div/> has no children to read, so the loop and ResetState
			// are skipped and only the wrappers are closed.
			if (!reader.IsEmptyElement){ 
				writer.LoadStylesheets(reader);
				writer.GetLineNumber(reader);
				while (reader.Read())
				{
					// The loop ends at the first dd end tag, whatever element name was pushed on
					// entry. A dd end tag met here stops before any output for that node.
					if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("dd"))
						break;

					// Before any output for this node, the writer's PageNumber is set from
					// GetLineNumber and its Anchor from the current node name.
					writer.PageNumber = writer.GetLineNumber(reader);
					writer.Anchor = reader.Name;

					// ReadString consumes the text and leaves the reader on the following non-text
					// node. The checks below then see that node in the same iteration rather than
					// the next one.
					if (System.Xml.XmlNodeType.CDATA == reader.NodeType || System.Xml.XmlNodeType.Text == reader.NodeType)
					{
						if (hidden==false)
						{
							writer.WriteString(reader.ReadString());
							lastTags.Add("text");
						}
						else
							stringPrinter.WriteString(reader.ReadString());
					}

					// An entity reference becomes its own fo:inline with linefeed-treatment
					// preserve, holding the text DecodeEntities returns for the entity name.
					if (System.Xml.XmlNodeType.EntityReference == reader.NodeType)
					{
						if (hidden==false)
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("linefeed-treatment", "preserve");
							writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							writer.WriteEndElement();
							lastTags.Add("text");
						}
						else
						{
							stringPrinter.WriteStartElement("fo:inline");
							stringPrinter.WriteAttributeString("linefeed-treatment", "preserve");
							stringPrinter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							stringPrinter.WriteEndElement();
						}
					}

					// Repeated because ReadString above may have advanced the reader onto the dd
					// end tag. Without this check, the switch would still run on that tag.
					if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("dd"))
						break;

					// Dispatch is on the lowercase local name of whatever node the reader is on
					// now. A name with no case writes nothing itself, but the next Read steps into
					// its children, so text inside an unrecognised element is still converted.
					switch(reader.LocalName.ToLower())
					{
						case "abbr":
							if (hidden==false)
							{
								ElementConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("abbr");
							}
							else
								ElementConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "acronym":
							if (hidden==false)
							{
								ElementConverter2.ConvertElement(reader, writer, lastTags);
								lastTags.Add("acronym");
							}
							else
								ElementConverter2.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "br":
							if (hidden==false)
							{
								BrConverter.Convert(reader, writer, lastTags);
								lastTags.Add("br");
							}
							else
								BrConverter.Convert(reader, stringPrinter, lastTags);
							break;
						case "cite":
							if (hidden==false)
							{
								CiteConverter.WriteCite(reader, writer, lastTags);
								lastTags.Add("cite");
							}
							else
								CiteConverter.WriteCite(reader, stringPrinter, lastTags);
							break;
						case "code":
							if (hidden==false)
							{
								ElementConverter3.Convert(reader, writer, lastTags);
								lastTags.Add("code");
							}
							else
								ElementConverter3.Convert(reader, stringPrinter, lastTags);
							break;
						case "dfn":
							if (hidden==false)
							{
								FoElementWriter.WriteElement(reader, writer, lastTags);
								lastTags.Add("dfn");
							}
							else
								FoElementWriter.WriteElement(reader, stringPrinter, lastTags);
							break;
						case "em":
							if (hidden==false)
							{
								InlineTextConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("em");
							}
							else
								InlineTextConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "kbd":
							if (hidden==false)
							{
								KbdElement.ConvertKbd(reader, writer, lastTags);
								lastTags.Add("kbd");
							}
							else
								KbdElement.ConvertKbd(reader, stringPrinter, lastTags);
							break;
						case "q":
							if (hidden==false)
							{
								HtmlToFoConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("q");
							}
							else
								HtmlToFoConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "samp":
							if (hidden==false)
							{
								ElementConverter4.ConvertElement(reader, writer, lastTags);
								lastTags.Add("samp");
							}
							else
								ElementConverter4.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "span":
							if (hidden==false)
							{
								StyledElementConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("span");
							}
							else
								StyledElementConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "strong":
							if (hidden==false)
							{
								BlockElementConverter.Convert(reader, writer, lastTags);
								lastTags.Add("strong");
							}
							else
								BlockElementConverter.Convert(reader, stringPrinter, lastTags);
							break;
						case "var":
							if (hidden==false)
							{
								ElementConverter5.Convert(reader, writer, lastTags);
								lastTags.Add("var");
							}
							else
								ElementConverter5.Convert(reader, stringPrinter, lastTags);
							break;
						case "b":
							if (hidden==false)
							{
								BoldElementConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("b");
							}
							else
								BoldElementConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "big":
							if (hidden==false)
							{
								ElementConverter6.ConvertElement(reader, writer, lastTags);
								lastTags.Add("big");
							}
							else
								ElementConverter6.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "i":
							if (hidden==false)
							{
								BlockElementConverter2.Convert(reader, writer, lastTags);
								lastTags.Add("i");
							}
							else
								BlockElementConverter2.Convert(reader, stringPrinter, lastTags);
							break;
						case "small":
							if (hidden==false)
							{
								SmallElement.Convert(reader, writer, lastTags);
								lastTags.Add("small");
							}
							else
								SmallElement.Convert(reader, stringPrinter, lastTags);
							break;
						case "sub":
							if (hidden==false)
							{
								SubscriptConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("sub");
							}
							else
								SubscriptConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "sup":
							if (hidden==false)
							{
								SuperscriptConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("sup");
							}
							else
								SuperscriptConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "tt":
							if (hidden==false)
							{
								TeletypeConverter.RenderTeletype(reader, writer, lastTags);
								lastTags.Add("tt");
							}
							else
								TeletypeConverter.RenderTeletype(reader, stringPrinter, lastTags);
							break;
						case "del":
							if (hidden==false)
							{
								DelElementConverter.ConvertDelElement(reader, writer, lastTags);
								lastTags.Add("del");
							}
							else
								DelElementConverter.ConvertDelElement(reader, stringPrinter, lastTags);
							break;
						case "ins":
							if (hidden==false)
							{
								InsConverter.ConvertInlineElement(reader, writer, lastTags);
								lastTags.Add("ins");
							}
							else
								InsConverter.ConvertInlineElement(reader, stringPrinter, lastTags);
							break;
						case "bdo":
							if (hidden==false)
							{
								BdoConverter.ConvertBdo(reader, writer, lastTags);
								lastTags.Add("bdo");
							}
							else
								BdoConverter.ConvertBdo(reader, stringPrinter, lastTags);
							break;
						case "img":
							if (hidden==false)
							{
								ImageConverter.Convert(reader, writer, lastTags);
								lastTags.Add("img");
							}
							else
								ImageConverter.Convert(reader, stringPrinter, lastTags);
							break;
						case "a":
							if (hidden==false)
							{
								AnchorConverter.Convert(reader, writer, lastTags);
								lastTags.Add("a");
							}
							else
								AnchorConverter.Convert(reader, stringPrinter, lastTags);
							break;
						case "p":
							if (hidden==false)
							{
								ParagraphHandler.Convert(reader, writer, lastTags);
								lastTags.Add("p");
							}
							else
								ParagraphHandler.Convert(reader, stringPrinter, lastTags);
							break;
						case "pre":
							if (hidden==false)
							{
								BlockConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("pre");
							}
							else
								BlockConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "div":
							if (hidden==false)
							{
								DivConverter.RenderBlock(reader, writer, lastTags);
								lastTags.Add("div");
							}
							else
								DivConverter.RenderBlock(reader, stringPrinter, lastTags);
							break;
						case "blockquote":
							if (hidden==false)
							{
								BlockConverter2.ConvertBlock(reader, writer, lastTags);
								lastTags.Add("blockquote");
							}
							else
								BlockConverter2.ConvertBlock(reader, stringPrinter, lastTags);
							break;
						case "address":
							if (hidden==false)
							{
								AddressConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("address");
							}
							else
								AddressConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "hr":
							if (hidden==false)
							{
								HorizontalRuleWriter.WriteHorizontalRule(reader, writer, lastTags);
								lastTags.Add("hr");
							}
							else
								HorizontalRuleWriter.WriteHorizontalRule(reader, stringPrinter, lastTags);
							break;
						case "table":
							if (hidden==false)
							{
								TableConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("table");
							}
							else
								TableConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						// All six heading levels share BlockElementWriter and differ only in the
						// level name passed, e.g. "h3".
						case "h1":
							if (hidden==false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h1", lastTags);
								lastTags.Add("h1");
							}
							else
								BlockElementWriter.WriteBlockElement(reader, stringPrinter, "h1", lastTags);
							break;
						case "h2":
							if (hidden==false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h2", lastTags);
								lastTags.Add("h2");
							}
							else
								BlockElementWriter.WriteBlockElement(reader, stringPrinter, "h2", lastTags);
							break;
						case "h3":
							if (hidden==false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h3", lastTags);
								lastTags.Add("h3");
							}
							else
								BlockElementWriter.WriteBlockElement(reader, stringPrinter, "h3", lastTags);
							break;
						case "h4":
							if (hidden==false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h4", lastTags);
								lastTags.Add("h4");
							}
							else
								BlockElementWriter.WriteBlockElement(reader, stringPrinter, "h4", lastTags);
							break;
						case "h5":
							if (hidden==false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h5", lastTags);
								lastTags.Add("h5");
							}
							else
								BlockElementWriter.WriteBlockElement(reader, stringPrinter, "h5", lastTags);
							break;
						case "h6":
							if (hidden==false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h6", lastTags);
								lastTags.Add("h6");
							}
							else
								BlockElementWriter.WriteBlockElement(reader, stringPrinter, "h6", lastTags);
							break;
						case "ol":
							if (hidden==false)
							{
								OrderedListHandler.Convert(reader, writer, lastTags);
								lastTags.Add("ol");
							}
							else
								OrderedListHandler.Convert(reader, stringPrinter, lastTags);
							break;
						case "ul":
							if (hidden==false)
							{
								UnorderedListConverter.RenderUnorderedList(reader, writer, lastTags);
								lastTags.Add("ul");
							}
							else
								UnorderedListConverter.RenderUnorderedList(reader, stringPrinter, lastTags);
							break;
						case "dl":
							if (hidden==false)
							{
								DefinitionListConverter.RenderDefinitionList(reader, writer, lastTags);
								lastTags.Add("dl");
							}
							else
								DefinitionListConverter.RenderDefinitionList(reader, stringPrinter, lastTags);
							break;
						case "li":
							if (hidden==false)
							{
								// A stray li is wrapped in its own fo:list-block here; the call
								// passes true and 0 for its extra arguments. The hidden branch
								// below omits the wrapper.
								writer.WriteStartElement("fo:list-block");
								ListItemWriter.WriteListItem(reader, writer, true, 0, lastTags);
								writer.WriteEndElement();
								lastTags.Add("li");
							}		
							else
								ListItemWriter.WriteListItem(reader, stringPrinter, true, 0, lastTags);
							break;
						// The script converter takes no lastTags, though "script" is still added
						// to it after a visible conversion.
						case "script":
							if (hidden==false)
							{
								ScriptConverter.ConvertScript(reader, writer);
								lastTags.Add("script");
							}		
							else
								ScriptConverter.ConvertScript(reader, stringPrinter);
							break;
						case "font":
							if (hidden==false)
							{
								FontConverter.Convert(reader, writer, lastTags);
								lastTags.Add("font");
							}		
							else
								FontConverter.Convert(reader, stringPrinter, lastTags);
							break;
						case "form":
							if (hidden==false)
							{
								HtmlElementConverter.ConvertElement(reader, writer, lastTags);
								lastTags.Add("form");
							}		
							else
								HtmlElementConverter.ConvertElement(reader, stringPrinter, lastTags);
							break;
						case "label":
							if (hidden==false)
							{
								LabelElement.ConvertLabel(reader, writer, lastTags);
								lastTags.Add("label");
							}		
							else
								LabelElement.ConvertLabel(reader, stringPrinter, lastTags);
							break;
						case "input":
							if (hidden==false)
							{
								// InputConverter sets isFileInput through the ref parameter. When
								// it is set, a grey inline reading "Browse..." is written after
								// the input's own output.
								bool isFileInput = false;								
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
							    lastTags.Add("input");
							}		
							else
							{
								// In the hidden branch the file-input flag is received but never
								// read, so no "Browse..." text is written anywhere.
								bool hiddenFileInput = false;								
								InputConverter.Convert(reader, stringPrinter, ref hiddenFileInput);							    
							}
							break;
						case "textarea":
							if (hidden==false)
							{
								TextAreaConverter.Convert(reader, writer, lastTags);
								lastTags.Add("textarea");
							}		
							else
								TextAreaConverter.Convert(reader, stringPrinter, lastTags);
							break;
					}
				}
				// ResetState runs only after the child loop ends, so it is skipped for empty
				// elements.
				writer.ResetState();
			}
			// Closes the fo:inline or the fo:block opened above. Nothing was opened when display
			// is none, so nothing is closed.
			if (display!="none")
			{
				writer.WriteEndElement();
			}
			// useContainer can only be true on the block path, so this second close always matches
			// the fo:block-container opened there, after its inner fo:block.
			if (useContainer)
			{
				writer.WriteEndElement();
			}
			// Balances PushElement at the top; all FO elements opened here are already closed by
			// this point.
			writer.PopElement();
		}

	}
}
