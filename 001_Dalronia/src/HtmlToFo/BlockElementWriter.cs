/*
 * Converts one heading element read from an XmlReader into XSL-FO on an FoXmlWriter, then records
 * the heading in output.ResourceCache. The CSS display value picks the wrapper: fo:inline for
 * inline, nothing for none, otherwise fo:block, or an fo:block-container around an fo:block when
 * the style needs a container or has overflow. Heading attributes and fixed bold, size and
 * keep-with-next values go on that wrapper. Children are then read up to the heading's end tag and
 * handed to per-element converters. When display is none they go to a separate writer, so the
 * reader still advances but nothing reaches output.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// This class formats heading element.
	/// </summary>
	
	internal class BlockElementWriter
	{
			
		/// <summary>
		/// Writes Formatting Objects.
		/// </summary>	
		/// <param name="input">Input stream.</param>	
		/// <param name="output">Output stream.</param>
		/// <param name="localName">Local Name for XMLTextReader.</param>	
		public static void WriteBlockElement(XmlReader input, FoXmlWriter output, string localName, ArrayList idArray)
		{
			// Paired with the PopElement call at the end of the method; both run on every path
			// that returns normally.
			output.PushElement(input.Name);
			
			// id holds the value written as the wrapper's id and later stored in
			// ResourceCache.localName; it stays null when display is none, because neither branch
			// that sets it runs.
			string id = null;
			// innerId accumulates the heading's visible direct text and stays null when there is
			// none, as for an empty or hidden heading.
			string innerId = null;
			int level = 0;
			
			// Maps the tag to a heading level; any localName other than h1 to h6 leaves level at
			// 0, which later gives a 23pt font size.
			switch (localName)
			{
				case "h1":
					level =1;
					break;
				case "h2":
					level =2;
					break;
				case "h3":
					level =3;
					break;
				case "h4":
					level =4;
					break;
				case "h5":
					level =5;
					break;
				case "h6":
					level =6;
					break;
			}
	
			// bHeadAsBlock is only set in the block branch, so an inline heading never gets a
			// block-container; bHeadInvisible sends all child output to the side writer.
			bool bHeadAsBlock = false;
			bool bHeadInvisible = false;
			// The display entry in the inline style attribute takes precedence, and
			// HtmlElementHelpers.GetAttributeValue is consulted only when it yields null; if
			// display is still null afterwards, it falls into the block branch.
			string display = StyleAttribute.GetAttribute(input.GetAttribute("style"), "display");
			// Uses CSS "display" property 
			if (display == null)
			{
				display = HtmlElementHelpers.GetAttributeValue(input, output, "display");
			}

			// With display none no wrapper element is opened, which is why the closing call after
			// the loop is skipped for this case as well.
			if (display == "none")
				bHeadInvisible = true;

			if (display == "inline")
			{
				// Inline headings get the same attributes and font settings as block ones but no
				// spacing call and no container.
				output.WriteStartElement("fo:inline");

				//Gets ELEMENTS type id attribute.

				string heading = null;

				// Uses the element's own id when present, otherwise one from
				// RenderContext.GenerateId, so the wrapper always carries an id.
				heading = input.GetAttribute("id");

				if (heading != null)
				{
					id = heading;
					output.WriteAttributeString("id", id);
				}
				else
				{
					id = output.RenderContext.GenerateId();
					output.WriteAttributeString("id", id);
				}

				heading = input.GetAttribute("lang");
				if (heading != null)
				{
					// Hyphens become spaces for the FO language attribute, e.g. lang="en-US" is
					// written as language="en US"; xml:lang below is copied unchanged.
					heading = heading.Replace("-", " ");
					output.WriteAttributeString("language", heading);

				}

				heading = input.GetAttribute("dir");
				if (heading != null)
				{
					output.WriteAttributeString("dir", heading);
				}


				heading = input.GetAttribute("xml:lang");
				if (heading != null)
				{
					output.WriteAttributeString("xml:lang", heading);
				}

				heading = input.GetAttribute("style");
				if (heading != null)
				{
					// The constructor receives output and the raw style text; the object is not
					// kept, so whatever it contributes happens during construction.
					StyleAttribute cssStyle = new StyleAttribute(output, heading);
				}

				// Runs after the style handling and before the fixed bold, size and keep-with-next
				// values are written.
				HtmlElementHelpers.CopyCssAttributes(input, output);

				// Make bold
				output.WriteAttributeString("font-weight", "bold");

				// Make size in proportion to heading level 
				int headingSize = 23 - 3 * level;
				// Size falls by 3pt per level: h1 gives 23 - 3 = 20pt, h3 gives 14pt, h6 gives
				// 5pt.
				output.WriteAttributeString("font-size", headingSize.ToString() + "pt");
				// Prevents orphans
				output.WriteAttributeString("keep-with-next", "always");
			}
			else if (display != "none")
			{

				// Either check is enough to wrap the heading in an fo:block-container instead of a
				// plain fo:block.
				string style = input.GetAttribute("style");
				if (StyleAttribute.NeedsBlockContainer(style, input, output))
					bHeadAsBlock = true;

				if (StyleAttribute.HasOverflow(style, input, output))
					bHeadAsBlock = true;
				
		
				if (bHeadAsBlock)
				{
					//this block level inside. Needs separate formatter object.
					output.WriteStartElement("fo:block-container");
					
				}
				else
				{
					//this block level traditional.
					output.WriteStartElement("fo:block");

				}

				//Gets ELEMENTS type id attribute.
				string heading = null;
			
				// Same id, lang, dir, xml:lang and style handling as the inline branch; when a
				// container is used these attributes land on the container, because the inner
				// fo:block is only opened after them.
				heading = input.GetAttribute("id");
			
				if (heading != null)
				{
					id = heading;
					output.WriteAttributeString("id", id);
				}
				else
				{
					id = output.RenderContext.GenerateId();
					output.WriteAttributeString("id", id);
				}


				heading = input.GetAttribute("lang");
				if (heading != null)
				{
					heading = heading.Replace("-", " ");
					output.WriteAttributeString("language", heading);

				}

				heading = input.GetAttribute("dir");
				if (heading != null)
				{
					output.WriteAttributeString("dir", heading);
				}


				heading = input.GetAttribute("xml:lang");
				if (heading != null)
				{
					output.WriteAttributeString("xml:lang", heading);
				}
						

				heading = input.GetAttribute("style");
				if (heading != null)
				{
					StyleAttribute cssStyle = new StyleAttribute(output, heading);
				}

				HtmlElementHelpers.CopyCssAttributes(input, output);

				// Make bold
				output.WriteAttributeString("font-weight", "bold");

				//Make size in proportion to heading level 
				int headingSize = 23 - 3 * level;
				// Same level-to-size rule as the inline branch, e.g. h2 gives 23 - 6 = 17pt.
				output.WriteAttributeString("font-size", headingSize.ToString() + "pt");
				// Prevents orphans
				output.WriteAttributeString("keep-with-next", "always");
				// Only block-level headings get spacing; idArray is the child-tag list of whatever
				// called this method, so a nested heading receives its parent heading's list.
				HtmlElementHelpers.WriteSpacing(output, idArray);

				// Written while the block-container is still the open element; opening the inner
				// fo:block first would attach these values to the wrong element.
				if (bHeadAsBlock)
				{
					output.WriteAttributeString("overflow", "visible");
					output.WriteAttributeString("top", "100%");
				}

				if (bHeadAsBlock)
				{
					// This inner block holds the heading content; the first end call after the
					// loop closes it and the second closes the container.
					output.WriteStartElement("fo:block");

				}
			}
          
			// Side writer used only when display is none; it is given output's ConversionContext
			// and RenderContext, and the text collected in output1 is not read back in this
			// method, so hidden content is consumed from the reader without reaching output.
			StringWriter output1 = new StringWriter();

			FoXmlWriter output2 = new FoXmlWriter(output1, output.ConversionContext, output.RenderContext);
			
			// Records, in document order, the names of children converted into visible output; it
			// is passed to most converters and to nested headings, while hidden children add
			// nothing.
			ArrayList vectHeadChildTags = new ArrayList();

			// Move back to the element node before reading its content.
			input.MoveToElement();
			// An empty heading such as <h1/> has no end tag, so reading here would run past it
			// into the following content; such a heading keeps innerId null.
			if (!input.IsEmptyElement)
			{
				output.LoadStylesheets(input);

				string name = input.Name;
				
				// The result of this call is not used here; inside the loop the same call sets
				// PageNumber for each node.
				output.GetLineNumber(input);
                 
				// Reads until the end tag whose lowercased local name equals localName, so
				// localName must be passed in lowercase; nested headings are consumed by their own
				// recursive call, so their end tags never stop this loop.
				while (input.Read() && (input.NodeType != XmlNodeType.EndElement || !input.LocalName.ToLower().Equals(localName)))
				{
					// PageNumber and Anchor on output are updated for every node, hidden or not.
					output.PageNumber = output.GetLineNumber(input);
					output.Anchor = input.Name;

					// ReadString consumes consecutive text and leaves the reader on the next
					// markup node, so the checks after this one run on that node, not on the text.
					if (input.NodeType == XmlNodeType.CDATA || input.NodeType == XmlNodeType.Text)
					{
						//Writes inline data.
						if (!bHeadInvisible)
						{
							String heading = input.ReadString();
							output.WriteString(heading);

							vectHeadChildTags.Add("text");
							// Concatenates only the heading's direct text; for <h2>Intro <b>x</b>
							// end</h2> innerId becomes "Intro  end", because the text inside b is
							// handled by its converter, and appending to the initial null yields
							// just the text.
							innerId += heading;
						}
						else
						{
							output2.WriteString(input.ReadString());
						}
					}
					// Entity references that reach this point are decoded and wrapped in an inline
					// that preserves line feeds.
					if (input.NodeType == XmlNodeType.EntityReference)
					{
						if (!bHeadInvisible)
						{
							output.WriteStartElement("fo:inline");
							output.WriteAttributeString("linefeed-treatment", "preserve");
							output.WriteString(HtmlEntityDecoder.DecodeEntities(input.Name));
							output.WriteEndElement();
							vectHeadChildTags.Add("text");
						}
						else
						{
							output2.WriteStartElement("fo:inline");
							output2.WriteAttributeString("linefeed-treatment", "preserve");
							output2.WriteString(HtmlEntityDecoder.DecodeEntities(input.Name));
							output2.WriteEndElement();
						}
					}

					// Needed because ReadString may have left the reader on the heading's own end
					// tag; without this break the loop condition would call Read again and
					// continue past the heading.
					if (input.NodeType == XmlNodeType.EndElement && input.LocalName.ToLower().Equals(localName))
					{
						break;

					}

					// Dispatches on the current node's lowercase local name; text and other
					// unnamed nodes match no case. Each case sends the element to output and
					// records its tag when visible, or sends it to output2 without recording when
					// hidden.
					switch (input.LocalName.ToLower())
					{
						// Formatting Elements, Chapter 9 XHTML 1.0 Appendix B DTD file
						// -//W3C//DTD XHTML 1.0 Strict//EN

						case "abbr":
							if (!bHeadInvisible)
							{
								ElementConverter.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("abbr");
							}
							else
							{
								ElementConverter.ConvertElement(input, output2, vectHeadChildTags);
							}
							break;
						case "acronym":
							if (!bHeadInvisible)
							{
								ElementConverter2.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("acronym");
							}
							else
							{
								ElementConverter2.ConvertElement(input, output2, vectHeadChildTags);																
							}
							break;
						case "br":
							if (!bHeadInvisible)
							{
								BrConverter.Convert(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("br");
							}
							else
							{
								BrConverter.Convert(input, output2, vectHeadChildTags);																
							}
							break;
						case "cite":
							if (!bHeadInvisible)
							{
								CiteConverter.WriteCite(input, output, vectHeadChildTags);

								vectHeadChildTags.Add("cite");
							}
							else
							{
								CiteConverter.WriteCite(input, output2, vectHeadChildTags);								

							}
							break;
						case "code":
							if (!bHeadInvisible)
							{
								ElementConverter3.Convert(input, output, vectHeadChildTags);
								
								vectHeadChildTags.Add("code");
							}
							else
							{
								ElementConverter3.Convert(input, output2, vectHeadChildTags);
							}

							break;
						case "dfn":
							if (!bHeadInvisible)
							{
								FoElementWriter.WriteElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("dfn");
							}
							else
							{
								FoElementWriter.WriteElement(input, output2, vectHeadChildTags);
							}
							break;

						case "em":
							if (!bHeadInvisible)
							{
								InlineTextConverter.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("em");
							}
							else
							{
								InlineTextConverter.ConvertElement(input, output2, vectHeadChildTags);
							}
							break;

						case "kbd":
							if (!bHeadInvisible)
							{
								KbdElement.ConvertKbd(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("kbd");
							}
							else
							{
								KbdElement.ConvertKbd(input, output2, vectHeadChildTags);
							}
							break;
						
						case "q":
							if (!bHeadInvisible)
							{
								HtmlToFoConverter.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("q");
							}
							else
							{
								HtmlToFoConverter.ConvertElement(input, output2, vectHeadChildTags);
							}
							break;

						case "samp":
							if (!bHeadInvisible)
							{
								ElementConverter4.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("samp");
							}
							else
							{
								ElementConverter4.ConvertElement(input, output2, vectHeadChildTags);
							}
							break;

						case "span":
							if (!bHeadInvisible)
							{
								StyledElementConverter.ConvertElement(input, output, vectHeadChildTags);
								
								vectHeadChildTags.Add("span");
							}
							else
							{
								StyledElementConverter.ConvertElement(input, output2, vectHeadChildTags);								
							}
							break;

						case "strong":
							if (!bHeadInvisible)
							{
								BlockElementConverter.Convert(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("strong");
							}
							else
							{
								BlockElementConverter.Convert(input, output2, vectHeadChildTags);
							}
							break;

						case "var":
							if (!bHeadInvisible)
							{
								ElementConverter5.Convert(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("var");
							}
							else
							{
								ElementConverter5.Convert(input, output2, vectHeadChildTags);
							}
							break;

						case "b":
							if (!bHeadInvisible)
							{
								BoldElementConverter.ConvertElement(input, output, vectHeadChildTags);
							
								vectHeadChildTags.Add("b");
							}
							else
							{
								BoldElementConverter.ConvertElement(input, output2, vectHeadChildTags);
							}
							break;

						case "big":
							if (!bHeadInvisible)
							{
								ElementConverter6.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("big");
							}
							else
							{
								ElementConverter6.ConvertElement(input, output2, vectHeadChildTags);																
							}
							break;

						case "i":
							if (!bHeadInvisible)
							{
								BlockElementConverter2.Convert(input, output, vectHeadChildTags);
							
								vectHeadChildTags.Add("i");
							}
							else
							{
								BlockElementConverter2.Convert(input, output2, vectHeadChildTags);
							}
							break;

						case "small":
							if (!bHeadInvisible)
							{
								SmallElement.Convert(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("small");
							}
							else
							{
								SmallElement.Convert(input, output2, vectHeadChildTags);
							}
							break;

						case "sub":
							if (!bHeadInvisible)
							{
								SubscriptConverter.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("sub");
							}
							else
							{
								SubscriptConverter.ConvertElement(input, output2, vectHeadChildTags);
							}
							break;

						case "sup":
							if (!bHeadInvisible)
							{
								SuperscriptConverter.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("sup");
							}
							else
							{
								SuperscriptConverter.ConvertElement(input, output2, vectHeadChildTags);
							}
							break;

						case "tt":
							if (!bHeadInvisible)
							{
								TeletypeConverter.RenderTeletype(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("tt");
							}
							else
							{
								TeletypeConverter.RenderTeletype(input, output2, vectHeadChildTags);																
							}
							break;

						case "del":
							if (!bHeadInvisible)
							{
								DelElementConverter.ConvertDelElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("del");
							}
							else
							{
								DelElementConverter.ConvertDelElement(input, output2, vectHeadChildTags);
							}
							break;

						case "ins":
							if (!bHeadInvisible)
							{
								InsConverter.ConvertInlineElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("ins");
							}
							else
							{
								InsConverter.ConvertInlineElement(input, output2, vectHeadChildTags);
							}
							break;

						case "bdo":
							if (!bHeadInvisible)
							{
								BdoConverter.ConvertBdo(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("bdo");
							}
							else
							{
								BdoConverter.ConvertBdo(input, output2, vectHeadChildTags);
							}
							break;


						case "img":
							if (!bHeadInvisible)
							{
								ImageConverter.Convert(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("img");
							}
							else
							{
								ImageConverter.Convert(input, output2, vectHeadChildTags);
							}
							break;

							// Anchor, Chapter 13 XHTML 1.0 Appendix B DTD file
							// -//W3C//DTD XHTML 1.0 Strict//EN
						case "a":
							if (!bHeadInvisible)
							{
								AnchorConverter.Convert(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("a");
							}
							else
							{
								AnchorConverter.Convert(input, output2, vectHeadChildTags);
							}

							break;

							// Block Level Elements, Chapter 9 XHTML 1.0 Appendix B DTD file
							// -//W3C//DTD XHTML 1.0 Strict//EN

						case "p":
							if (!bHeadInvisible)
							{
								ParagraphHandler.Convert(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("p");
							}
							else
							{
								ParagraphHandler.Convert(input, output2, vectHeadChildTags);
							}
							break;

						case "pre":
							if (!bHeadInvisible)
							{
								BlockConverter.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("pre");
							}
							else
							{
								BlockConverter.ConvertElement(input, output2, vectHeadChildTags);
							}
							break;

						case "div":
							if (!bHeadInvisible)
							{
								DivConverter.RenderBlock(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("div");
							}
							else
							{
								DivConverter.RenderBlock(input, output2, vectHeadChildTags);
							}
							break;

						case "blockquote":
							if (!bHeadInvisible)
							{
								BlockConverter2.ConvertBlock(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("blockquote");
							}
							else
							{
								BlockConverter2.ConvertBlock(input, output2, vectHeadChildTags);
							}
							break;

						case "address":
							if (!bHeadInvisible)
							{
								AddressConverter.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("address");
							}
							else
							{
								AddressConverter.ConvertElement(input, output2, vectHeadChildTags);
							}
							break;

						case "hr":
							if (!bHeadInvisible)
							{
								HorizontalRuleWriter.WriteHorizontalRule(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("hr");
							}
							else
							{
								HorizontalRuleWriter.WriteHorizontalRule(input, output2, vectHeadChildTags);
							}
							break;

						case "table":
							if (!bHeadInvisible)
							{
								TableConverter.ConvertElement(input, output, vectHeadChildTags);
								
								vectHeadChildTags.Add("table");
							}
							else
							{
								TableConverter.ConvertElement(input, output2, vectHeadChildTags);
								
							}
							break;

						case "h1":

							if (!bHeadInvisible)
							{
								// For a nested heading, the inner call fills and possibly flushes
								// output.ResourceCache before this call does, so the inner heading
								// reaches output.Blocks first.
								BlockElementWriter.WriteBlockElement(input, output, "h1", vectHeadChildTags);
								vectHeadChildTags.Add("h1");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(input, output2, "h1", vectHeadChildTags);															
							}
							break;

						case "h2":
							if (!bHeadInvisible)
							{
								BlockElementWriter.WriteBlockElement(input, output, "h2", vectHeadChildTags);
								vectHeadChildTags.Add("h2");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(input, output2, "h2", vectHeadChildTags);
							}
							break;

						case "h3":
							if (!bHeadInvisible)
							{
								BlockElementWriter.WriteBlockElement(input, output, "h3", vectHeadChildTags);
								vectHeadChildTags.Add("h3");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(input, output2, "h3", vectHeadChildTags);
							}
							break;

						case "h4":
							if (!bHeadInvisible)
							{
								BlockElementWriter.WriteBlockElement(input, output, "h4", vectHeadChildTags);
								vectHeadChildTags.Add("h4");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(input, output2, "h4", vectHeadChildTags);
							}
							break;

						case "h5":
							if (!bHeadInvisible)
							{
								BlockElementWriter.WriteBlockElement(input, output, "h5", vectHeadChildTags);
								vectHeadChildTags.Add("h5");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(input, output2, "h5", vectHeadChildTags);
							}
							break;

						case "h6":
							if (!bHeadInvisible)
							{
								BlockElementWriter.WriteBlockElement(input, output, "h6", vectHeadChildTags);
								vectHeadChildTags.Add("h6");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(input, output2, "h6", vectHeadChildTags);																																
							}
							break;

							// List Elements, Chapter 10 XHTML 1.0 Appendix B DTD file
							// -//W3C//DTD XHTML 1.0 Strict//EN

						case "ol":
							if (!bHeadInvisible)
							{
								OrderedListHandler.Convert(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("ol");
							}
							else
							{
								OrderedListHandler.Convert(input, output2, vectHeadChildTags);
							}
							break;

						case "ul":
							if (!bHeadInvisible)
							{
								UnorderedListConverter.RenderUnorderedList(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("ul");
							}
							else
							{
								UnorderedListConverter.RenderUnorderedList(input, output2, vectHeadChildTags);
							}
							break;

							// This differs from the Listing 10.2: XHTML's Definition List DTD
							// fragment because that listing inlines the ``%list;''
							// parameter entity and is thus more difficult to parse.

						case "dl":
							if (!bHeadInvisible)
							{
								DefinitionListConverter.RenderDefinitionList(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("dl");
							}
							else
							{
								DefinitionListConverter.RenderDefinitionList(input, output2, vectHeadChildTags);
							}
							break;

						case "li":
							if (!bHeadInvisible)
							{
								// A list item needs an enclosing fo:list-block, which is opened
								// here and closed right after the item; in the hidden branch the
								// item is written without it.
								output.WriteStartElement("fo:list-block");
							}

							if (!bHeadInvisible)
							{
								ListItemWriter.WriteListItem(input, output, true, 0, vectHeadChildTags);
								output.WriteEndElement();
								vectHeadChildTags.Add("li");
							}
							else
							{
								ListItemWriter.WriteListItem(input, output2, true, 0, vectHeadChildTags);
							}

							break;

							// Script, chapter 19
							// -//W3C//DTD XHTML 1.0 Strict//EN

						case "script":
							if (!bHeadInvisible)
							{
								ScriptConverter.ConvertScript(input, output);
								vectHeadChildTags.Add("script");
							}
							else
							{
								ScriptConverter.ConvertScript(input, output2);
							}
							break;
						
						case "font":
							if (!bHeadInvisible)
							{
								FontConverter.Convert(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("font");
							}
							else
							{
								FontConverter.Convert(input, output2, vectHeadChildTags);
							}

							break;

							// Forms, Chapter 17 XHTML 1.0 Appendix B DTD file
							// -//W3C//DTD XHTML 1.0 Strict//EN

						case "form":
							if (!bHeadInvisible)
							{
								HtmlElementConverter.ConvertElement(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("form");
							}
							else
							{
								HtmlElementConverter.ConvertElement(input, output2, vectHeadChildTags);
							}

							break;

						case "label":
							if (!bHeadInvisible)
							{
								LabelElement.ConvertLabel(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("label");
							}
							else
							{
								LabelElement.ConvertLabel(input, output2, vectHeadChildTags);
							}

							break;

						// Input can be used outside of a form element, strictly speaking
						// illegal.

						case "input":
							if (!bHeadInvisible)
							{
								// HTML 4.0, Chapter 17 ``<input type=submit name=submit/>''
								bool submit = false;
								// InputConverter reports through the ref flag whether a submit
								// button must be drawn; only the visible branch acts on it.
								InputConverter.Convert(input, output, ref submit);
								if (submit)
								{
									// Create a cosmetic submit button. Do not make it look
									// like a hyperlink; legacy forms should be upgraded to
									// XForms (www.w3.org)
									output.WriteStartElement("fo:inline");
									output.WriteAttributeString("margin-left", "2pt");
									output.WriteAttributeString("margin-right", "2pt");
									output.WriteAttributeString("background", "lightgrey");
									output.WriteAttributeString("border", "1pt lightgrey outset");
									
									output.WriteString("Browse...");
									output.WriteEndElement();
								}
								vectHeadChildTags.Add("input");
							}
							else
							{
								// HTML 4.0, Chapter 17 ``<input type=submit name=submit/>''
								bool submit = false;
								InputConverter.Convert(input, output2, ref submit);
							}
							
							break;
						case "textarea":
							if (!bHeadInvisible)
							{
								TextAreaConverter.Convert(input, output, vectHeadChildTags);
								vectHeadChildTags.Add("textarea");
							}
							else
							{
								TextAreaConverter.Convert(input, output2, vectHeadChildTags);
							}

							break;

					}

				}
                // Called only for headings with content, after the loop has stopped at the end
                // tag.
                output.ResetState();
			}

			// Closes the fo:inline or fo:block opened above, which is the inner block when a
			// container is used; none is open for display none.
			if (display != "none")
			{
				output.WriteEndElement();
			}

			// Closes the container opened when the style needed one or had overflow; this flag is
			// never set for inline headings.
			if (bHeadAsBlock)
			{
				//this block container close out.
				output.WriteEndElement();
			}

			// Stores the heading's id, level and concatenated text in the pending element; with
			// display none the id is null, and a heading with no visible text stores null text.
			output.ResourceCache.localName =id; 
			output.ResourceCache.level =level;
			output.ResourceCache.namespaceUri = innerId;

			// A pending element that is not reported incomplete is moved into output.Blocks and
			// replaced by a fresh PendingElement; otherwise it stays, and the next heading
			// overwrites these three fields.
			if (!output.ResourceCache.IsIncomplete()) {
				output.Blocks.Add(output.ResourceCache);
				output.ResourceCache = new PendingElement();
			}

			// Matches the PushElement at the start of the method.
			output.PopElement();


		}

	}

}
