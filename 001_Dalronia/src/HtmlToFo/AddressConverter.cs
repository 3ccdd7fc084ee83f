/*
 * Turns one HTML address element, read from an XmlReader positioned on its start tag, into XSL-FO
 * markup on an FoXmlWriter. It first resolves the CSS display value, which decides the wrapper: an
 * italic fo:inline, an italic fo:block, a fo:block-container holding a fo:block, or no wrapper at
 * all when display is none. It then reads the element's content node by node until the matching
 * end tag, and hands each recognised child element to its own converter. When the element is
 * hidden, that content goes to a separate writer instead of the main output. The wrappers are
 * closed in reverse order, and the PushElement/PopElement pair brackets the whole call.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// HTML element address represents formatted information such as an address.
	/// Equivalent to XSL-FO block
	/// </summary>
	internal class AddressConverter
	{
		public AddressConverter()
		{
		}

		/// <summary>
		/// Method uses XmlReader instance to read XML fragment representing address element
		/// and produces XSL-FO markup, that is send to FoXmlWriter. CSS style sheets are
		/// processed and apply on xsl-fo markup. Markup will be placed in a fo:block element.
		/// </summary>
		/// <param name="xmlr">Current HTML XmlReader</param>
		/// <param name="xslfowr">Current XSL-FO XmlWriter</param>
	    public static void ConvertElement(XmlReader xmlr, FoXmlWriter xslfowr, ArrayList parent)
		{   
			// Paired with the PopElement at the end of the method, so the writer's element stack
			// sees address for the whole conversion, including nested children.
			xslfowr.PushElement(xmlr.Name);
			// Set only in the block branch; it tells the closing code whether a second end element
			// is needed for the outer fo:block-container.
			bool isContainer = false;
			bool hidden = false;
			// An inline style attribute takes priority; only when it gives no display value is the
			// helper consulted, so style="display:none" overrides any other source.
			string display = StyleAttribute.GetAttribute(xmlr.GetAttribute("style"), "display");
			if (display == null) 
			{
				display = HtmlElementHelpers.GetAttributeValue(xmlr, xslfowr, "display");
			}
			// When hidden, no wrapper element is opened, and the closing code below checks the
			// same display value to skip the matching WriteEndElement.
			if (display == "none")
			{
				hidden = true;
			}
            
			// Inline display produces fo:inline instead of a block, so the address flows within
			// the surrounding line rather than starting a new one.
			if (display=="inline")
			{
				xslfowr.WriteStartElement("fo:inline");
				string value = null;
				value = xmlr.GetAttribute("id");
				if (value != null)
				{
					xslfowr.WriteAttributeString("id", value);
				}
				value = xmlr.GetAttribute("lang");
				if (value != null)
				{
					// Hyphens become spaces before the value is written as the FO language
					// attribute, for example lang "en-US" is written as "en US".
					string temp=value.Replace("-"," ");
					xslfowr.WriteAttributeString("language", temp);
				}
				value = xmlr.GetAttribute("dir");
				if (value != null)
				{
					xslfowr.WriteAttributeString("dir", value);
				}
				value = xmlr.GetAttribute("xml:lang");
				if (value != null)
				{
					xslfowr.WriteAttributeString("xml:lang", value);
				}
				value = xmlr.GetAttribute("style");
				if (value != null)
				{
					// The StyleAttribute instance is not kept; only what its constructor does with
					// xslfowr and the style text matters here.
					new StyleAttribute(xslfowr, value);
				}
				
				HtmlElementHelpers.CopyCssAttributes(xmlr, xslfowr);
				// Written after the copied CSS attributes, so every rendered address carries
				// italic font-style regardless of which wrapper branch was taken.
				xslfowr.WriteAttributeString("font-style", "italic");
			} 
				
			else if (display != "none")
			{
				string value = xmlr.GetAttribute("style");
				// Either a need for a block container or an overflow setting switches the wrapper
				// to fo:block-container; both checks read the same style text.
				if (StyleAttribute.NeedsBlockContainer(value, xmlr, xslfowr))
				{
					isContainer = true;
				}
				if (StyleAttribute.HasOverflow(value, xmlr, xslfowr))
				{
					isContainer = true;
				}
					
				if (isContainer)
				{
					xslfowr.WriteStartElement("fo:block-container");
				}	
				else 
				{
					xslfowr.WriteStartElement("fo:block"); // create a block
				}
                
                
				// Reset before reuse; the same local first held the style text used for the
				// container decision and now walks the identity and language attributes.
				value = null;
				value = xmlr.GetAttribute("id");
				if (value != null)
				{
					xslfowr.WriteAttributeString("id", value);
				}
				value = xmlr.GetAttribute("lang");
				if (value != null)
            		{
					string temp=value.Replace("-"," ");
					xslfowr.WriteAttributeString("language", temp);
				}
				value = xmlr.GetAttribute("dir");
				if (value != null)
				{
					xslfowr.WriteAttributeString("dir", value);
				}
				value = xmlr.GetAttribute("xml:lang");
				if (value != null)
				{
					xslfowr.WriteAttributeString("xml:lang", value);
				}
				value = xmlr.GetAttribute("style");
				if (value != null)
				{
					new StyleAttribute(xslfowr, value);
				}
				
				HtmlElementHelpers.CopyCssAttributes(xmlr, xslfowr);
				xslfowr.WriteAttributeString("font-style", "italic");
                
				// A fo:block-container cannot take text directly, so an inner fo:block is opened
				// here; the two end elements at the close of the method then unwind it.
				if (isContainer)
				{
					xslfowr.WriteStartElement("fo:block");
				}
			}
			// Hidden content is converted into this writer, which is backed by a StringWriter and
			// shares the conversion and render contexts, so it never reaches xslfowr's output
			// while child converters still consume the reader normally.
			StringWriter stwriter = new StringWriter();
			FoXmlWriter hiddenwriter = new FoXmlWriter(stwriter, xslfowr.ConversionContext, xslfowr.RenderContext);
			// Collects the tag names of the visible children that have been written ("text" for
			// text and entities), and is handed to each child converter; hidden children are never
			// added.
			ArrayList proc = new ArrayList();
			// GetAttribute calls do not move the reader, but this makes sure it sits on the
			// element node itself, because IsEmptyElement is only meaningful there.
			xmlr.MoveToElement();
			// For a self-closing address there is no content to read and no end tag, so the loop
			// is skipped, and ResetState is skipped as well.
			if (!xmlr.IsEmptyElement)
			{
				xslfowr.LoadStylesheets(xmlr);
				xslfowr.GetLineNumber(xmlr);
				while (xmlr.Read())
				{
					// Stops at the first end tag named address, compared without case. A nested
					// address is consumed by its recursive call up to its own end tag, so this
					// test only ever sees the end of the current element.
					if (!(xmlr.NodeType == XmlNodeType.EndElement && xmlr.LocalName.ToLower().Equals("address")))
					{
						xslfowr.PageNumber = xslfowr.GetLineNumber(xmlr);
						xslfowr.Anchor = xmlr.Name;
						// ReadString concatenates the text and moves the reader to the next markup
						// node. The checks below therefore look at that node within the same pass,
						// which is why the end-tag test is repeated further down.
						if (XmlNodeType.CDATA == xmlr.NodeType || XmlNodeType.Text == xmlr.NodeType)
						{
							if (!hidden)
							{
								xslfowr.WriteString(xmlr.ReadString());
								proc.Add("text");
							}
							else
							{
								hiddenwriter.WriteString(xmlr.ReadString());
							}
						}
						// Entity references are decoded by name and wrapped in fo:inline with
						// linefeed-treatment preserve, so line breaks in the decoded text are kept
						// in the output.
						if (XmlNodeType.EntityReference == xmlr.NodeType)
						{
							if (!hidden)
							{
								xslfowr.WriteStartElement("fo:inline");
								xslfowr.WriteAttributeString("linefeed-treatment", "preserve");
								xslfowr.WriteString(HtmlEntityDecoder.DecodeEntities(xmlr.Name));
								xslfowr.WriteEndElement();
								proc.Add("text");
							}
							else
							{
								hiddenwriter.WriteStartElement("fo:inline");
								hiddenwriter.WriteAttributeString("linefeed-treatment", "preserve");
								hiddenwriter.WriteString(HtmlEntityDecoder.DecodeEntities(xmlr.Name));
								hiddenwriter.WriteEndElement();
							}
						}
						// Repeated because ReadString above may have left the reader on the
						// closing address tag; without this check that end tag would fall into the
						// switch instead of ending the loop.
						if (!(xmlr.NodeType == XmlNodeType.EndElement && xmlr.LocalName.ToLower().Equals("address")))
						{
							// Each case follows the same pattern: a visible child goes to its
							// converter on xslfowr and then its tag is recorded in proc; a hidden
							// one goes to hiddenwriter and is not recorded.
							switch (xmlr.LocalName.ToLower())
							{
								case "abbr":
									if (!hidden)
									{
										ElementConverter.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("abbr");
									}
									else
									{
										ElementConverter.ConvertElement(xmlr, hiddenwriter, proc);						
									}
									break;
								case "acronym":
									if (!hidden)									{
										ElementConverter2.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("acronym");									
									}									
									else									{
										ElementConverter2.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "br":
									if (!hidden)							
									{
										BrConverter.Convert(xmlr, xslfowr, proc);
										proc.Add("br");
									}
									else
									{
										BrConverter.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								case "cite":
									if (!hidden)
									{
										CiteConverter.WriteCite(xmlr, xslfowr, proc);
										proc.Add("cite");
									}
									else									{
										CiteConverter.WriteCite(xmlr, hiddenwriter, proc);
									}
									break;
								case "code":
									if (!hidden)									{
										ElementConverter3.Convert(xmlr, xslfowr, proc);
										proc.Add("code");
									}
									else									{
										ElementConverter3.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								case "dfn":
									if (!hidden)									{
										FoElementWriter.WriteElement(xmlr, xslfowr, proc);
										proc.Add("dfn");
									}
									else									{
										FoElementWriter.WriteElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "em":
									if (!hidden)									{
										InlineTextConverter.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("em");
									}
									else									{
										InlineTextConverter.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "kbd":
									if (!hidden)									{
										KbdElement.ConvertKbd(xmlr, xslfowr, proc);
										proc.Add("kbd");
									}
									else									{
										KbdElement.ConvertKbd(xmlr, hiddenwriter, proc);
									}
									break;
								case "q":
									if (!hidden)									{
										HtmlToFoConverter.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("q");
									}
									else									{
										HtmlToFoConverter.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "samp":
									if (!hidden)									{
										ElementConverter4.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("samp");
									}
									else									{
										ElementConverter4.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "span":
									if (!hidden)      								{
										StyledElementConverter.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("span");
									}
									else									{
										StyledElementConverter.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "strong":
									if (!hidden)									{
										BlockElementConverter.Convert(xmlr, xslfowr, proc);
										proc.Add("strong");
									}
									else									{
										BlockElementConverter.Convert(xmlr, hiddenwriter, proc);
									}									
									break;
	                                        			case "var":
									if (!hidden)									{
										ElementConverter5.Convert(xmlr, xslfowr, proc);
										proc.Add("var");
									}
									else									{
											ElementConverter5.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								case "b":
									if (!hidden)  									{
										BoldElementConverter.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("b");
									}
									else									{
													BoldElementConverter.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "big":
									if (!hidden)									{
										ElementConverter6.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("big");
									}
									else									{
												ElementConverter6.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "i":
									if (!hidden)								{
										BlockElementConverter2.Convert(xmlr, xslfowr, proc);
										proc.Add("i");
									}
									else									{
													BlockElementConverter2.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								case "small":
									if (!hidden)									{
										SmallElement.Convert(xmlr, xslfowr, proc);
										proc.Add("small");
									}
									else									{
										SmallElement.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								case "sub":
									if (!hidden)									{
										SubscriptConverter.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("sub");
									}
									else									{
										SubscriptConverter.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "sup":
									if (!hidden)									{
										SuperscriptConverter.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("sup");
									}
									else									{
										SuperscriptConverter.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "tt":
									if (!hidden)									{
										TeletypeConverter.RenderTeletype(xmlr, xslfowr, proc);
										proc.Add("tt");
									}
									else									{
										TeletypeConverter.RenderTeletype(xmlr, hiddenwriter, proc);
									}
									break;
								case "del":
									if (!hidden)									{
										DelElementConverter.ConvertDelElement(xmlr, xslfowr, proc);
										proc.Add("del");
									}
									else									{
										DelElementConverter.ConvertDelElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "ins":
									if (!hidden)									{
										InsConverter.ConvertInlineElement(xmlr, xslfowr, proc);
										proc.Add("ins");
									}
									else									{
									InsConverter.ConvertInlineElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "bdo":
									if (!hidden)									{
										BdoConverter.ConvertBdo(xmlr, xslfowr, proc);
										proc.Add("bdo");
									}
									else									{
										BdoConverter.ConvertBdo(xmlr, hiddenwriter, proc);
									}
									break;
								case "img":
									if (!hidden)	{
										ImageConverter.Convert(xmlr, xslfowr, proc);
										proc.Add("img");
									}
									else	{
										ImageConverter.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								case "a":
									if (!hidden)	{
										AnchorConverter.Convert(xmlr, xslfowr, proc);
										proc.Add("a");
									}
									else	{
										AnchorConverter.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								case "p":
									if (!hidden)	{
										ParagraphHandler.Convert(xmlr, xslfowr, proc);
										proc.Add("p");
									}
									else	{
										ParagraphHandler.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								case "pre":
									if (!hidden)	{
										BlockConverter.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("pre");
									}
									else	{
										BlockConverter.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "div":
									if (!hidden)	{
										DivConverter.RenderBlock(xmlr, xslfowr, proc);
										proc.Add("div");
									}
									else	{
										DivConverter.RenderBlock(xmlr, hiddenwriter, proc);
									}
									break;
								case "blockquote":
									if (!hidden)	{
										BlockConverter2.ConvertBlock(xmlr, xslfowr, proc);
										proc.Add("blockquote");
									}
									else	{
										BlockConverter2.ConvertBlock(xmlr, hiddenwriter, proc);
									}
									break;
								// A nested address recurses into this method, which reads up to
								// the nested end tag and leaves the reader there for the next Read
								// of this loop.
								case "address":
									if (!hidden)	{
										ConvertElement(xmlr, xslfowr, proc);
										proc.Add("address");
									}
									else	{
										ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "hr":
									if (!hidden)	{
										HorizontalRuleWriter.WriteHorizontalRule(xmlr, xslfowr, proc);
										proc.Add("hr");
									}
									else	{
										HorizontalRuleWriter.WriteHorizontalRule(xmlr, hiddenwriter, proc);
									}
									break;
								case "table":
									if (!hidden)	{
										TableConverter.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("table");
									}
									else	{
										TableConverter.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								// All six heading levels share BlockElementWriter and pass their
								// tag name, so the level-specific formatting is decided there.
								case "h1":
									if (!hidden)	{
										BlockElementWriter.WriteBlockElement(xmlr, xslfowr, "h1", proc);
										proc.Add("h1");
									}
									else	{
										BlockElementWriter.WriteBlockElement(xmlr, hiddenwriter, "h1", proc);
									}
									break;
								case "h2":
									if (!hidden)	{
										BlockElementWriter.WriteBlockElement(xmlr, xslfowr, "h2", proc);
										proc.Add("h2");
									}
									else	{
										BlockElementWriter.WriteBlockElement(xmlr, hiddenwriter, "h2", proc);
									}
									break;
								case "h3":
									if (!hidden)	{
										BlockElementWriter.WriteBlockElement(xmlr, xslfowr, "h3", proc);
										proc.Add("h3");
									}
									else	{
										BlockElementWriter.WriteBlockElement(xmlr, hiddenwriter, "h3", proc);
									}
									break;
								case "h4":
									if (!hidden)	{
										BlockElementWriter.WriteBlockElement(xmlr, xslfowr, "h4", proc);
										proc.Add("h4");
									}
									else	{
										BlockElementWriter.WriteBlockElement(xmlr, hiddenwriter, "h4", proc);
									}
									break;
								case "h5":
									if (!hidden)	{
										BlockElementWriter.WriteBlockElement(xmlr, xslfowr, "h5", proc);
										proc.Add("h5");
									}
									else	{
										BlockElementWriter.WriteBlockElement(xmlr, hiddenwriter, "h5", proc);
									}
									break;
								case "h6":
									if (!hidden)	{
										BlockElementWriter.WriteBlockElement(xmlr, xslfowr, "h6", proc);
										proc.Add("h6");
									}
									else	{
										BlockElementWriter.WriteBlockElement(xmlr, hiddenwriter, "h6", proc);
									}
									break;
								case "ol":
									if (!hidden)	{
										OrderedListHandler.Convert(xmlr, xslfowr, proc);
										proc.Add("ol");
									}
									else	{
										OrderedListHandler.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								case "ul":
									if (!hidden)	{
										UnorderedListConverter.RenderUnorderedList(xmlr, xslfowr, proc);
										proc.Add("ul");
									}
									else	{
										UnorderedListConverter.RenderUnorderedList(xmlr, hiddenwriter, proc);
									}
									break;
								case "dl":
									if (!hidden)	{
										DefinitionListConverter.RenderDefinitionList(xmlr, xslfowr, proc);
										proc.Add("dl");
									}
									else	{
										DefinitionListConverter.RenderDefinitionList(xmlr, hiddenwriter, proc);
									}
									break;
								// A stray li outside a list is given its own fo:list-block,
								// because XSL-FO only allows fo:list-item inside a list block. In
								// the hidden branch no list block is written around it.
								case "li":
									if (!hidden)	{
										xslfowr.WriteStartElement("fo:list-block");
										ListItemWriter.WriteListItem(xmlr, xslfowr, true, 0, proc);
										xslfowr.WriteEndElement();
										proc.Add("li");

									}
									else	{
										ListItemWriter.WriteListItem(xmlr, hiddenwriter, true, 0, proc);
									}
									break;
								// ScriptConverter is the only converter here that is not given
								// proc.
								case "script":
									if (!hidden)	{
										ScriptConverter.ConvertScript(xmlr, xslfowr);
										proc.Add("script");
									}
									else	{
										ScriptConverter.ConvertScript(xmlr, hiddenwriter);
									}
									break;
								case "font":
									if (!hidden)	{
										FontConverter.Convert(xmlr, xslfowr, proc);
										proc.Add("font");
									}
									else	{
										FontConverter.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								case "form":
									if (!hidden)	{
										HtmlElementConverter.ConvertElement(xmlr, xslfowr, proc);
										proc.Add("form");
									}
									else	{
										HtmlElementConverter.ConvertElement(xmlr, hiddenwriter, proc);
									}
									break;
								case "label":
									if (!hidden)	{
										LabelElement.ConvertLabel(xmlr, xslfowr, proc);
										proc.Add("label");
									}
									else	{
										LabelElement.ConvertLabel(xmlr, hiddenwriter, proc);
									}
									break;
								case "input":
									if (!hidden)	{
										// InputConverter sets this flag through ref. When it comes
										// back true, a grey inline labelled Browse... with an
										// outset border is written after the control.
										bool write_browse_button = false;
										InputConverter.Convert(xmlr, xslfowr, ref write_browse_button);
										if (write_browse_button)	{
											xslfowr.WriteStartElement("fo:inline");
											xslfowr.WriteAttributeString("margin-left", "2pt");
											xslfowr.WriteAttributeString("margin-right", "2pt");
											xslfowr.WriteAttributeString("background", "lightgrey");
											xslfowr.WriteAttributeString("border", "1pt lightgrey outset");
											xslfowr.WriteString("Browse...");
											xslfowr.WriteEndElement();
										}
										proc.Add("input");
									}
									else {
										// In the hidden branch the flag is still required by the
										// call signature, but its value is not acted upon.
										bool write_browse_button = false;
									InputConverter.Convert(xmlr, hiddenwriter, ref write_browse_button);
									}
									break;
								case "textarea":
									if (!hidden)	{
										TextAreaConverter.Convert(xmlr, xslfowr, proc);
										proc.Add("textarea");
									}
									else	{
										TextAreaConverter.Convert(xmlr, hiddenwriter, proc);
									}
									break;
								// Unrecognised elements and the end tags of children are ignored
								// here; the loop keeps reading, so text inside an unknown element
								// is still written by the text branch.
								default:
									break;
							}
						}
						else
						{
							break;
						}
					}
					else
					{
						break;
					}
				}
				// Called once after the content loop ends, whether it ended on the end tag or
				// because the reader ran out.
				xslfowr.ResetState();
			}
			// Closes the wrapper opened above: fo:inline, fo:block, or, for a container, the inner
			// fo:block. Nothing was opened for display none, so nothing is closed.
			if (display != "none")
			{
				xslfowr.WriteEndElement();
			}
			// Closes the outer fo:block-container after its inner fo:block. For example, a style
			// that needs a container produces block-container then block on the way in, and block
			// then block-container on the way out.
			if (isContainer)
			{
				xslfowr.WriteEndElement();
			}
			xslfowr.PopElement();
		}
	}
}
