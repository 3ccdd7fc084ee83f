/*
 * Converts an HTML blockquote element, read from an XmlReader, into XSL-FO on a FoXmlWriter, then
 * walks its children and hands each recognised tag to a matching converter. The display style
 * picks the wrapper. Inline gives fo:inline, and none gives no wrapper and sends all content to a
 * throwaway writer. Anything else gives fo:block, or fo:block-container with an inner fo:block
 * when the style needs a container or has overflow. Child converters share the same reader and
 * advance it past their own elements, so the loop resumes on the node after each child, while the
 * names of visible children are collected in a list passed to every child converter.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// Holds only the static ConvertBlock method; the instance constructor below does nothing.
	/// </summary>
	internal class BlockConverter2
	{
		public BlockConverter2()
		{
		}

		/// <summary>
		/// This function renders an html 'blockquote' XML element.
		/// </summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="writer">The HTML context.</param>
		/// <param name="parentElements">The elements written so far by the parent.</param>
		public static void ConvertBlock(XmlReader reader, FoXmlWriter writer, ArrayList parentElements)
		{
			// Pushes the tag name onto the writer before anything is written; the PopElement at
			// the end of the method undoes it on every path, including hidden and empty elements.
			writer.PushElement(reader.Name);

			// Set when the block branch opens an fo:block-container; that branch then also opens
			// an inner fo:block, so two elements must be closed at the end instead of one.
			bool flgBlockContainer=false;

			bool itemHidden=false;
			// The display entry of the inline style attribute is read first, and the helper lookup
			// is consulted only when the style has no display entry. A display that stays null is
			// neither none nor inline, so it falls through to the block branch below.
			string itemDisplay=StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
			if (itemDisplay==null) {
				itemDisplay=HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
			}
			// With display none no FO element is opened on the writer, and all child content is
			// later sent to hiddenWriter instead of writer.
			if (itemDisplay!=null && itemDisplay=="none") {
				itemHidden=true;
			}

			// The inline branch opens a single fo:inline, so only one element has to be closed
			// after the children.
			if (itemDisplay=="inline")
			{
				writer.WriteStartElement("fo:inline");

				string xAttrVal=null;

				xAttrVal=reader.GetAttribute("id");
				if (xAttrVal!=null)
				{
					writer.WriteAttributeString("id", xAttrVal);
				}
				xAttrVal=reader.GetAttribute("lang");
				if (xAttrVal!=null)
				{
					// Hyphens in lang become spaces before the language attribute is written, so
					// lang="en-US" is written as language="en US".
					xAttrVal=xAttrVal.Replace("-", " ");
					writer.WriteAttributeString("language", xAttrVal);
				}
				xAttrVal=reader.GetAttribute("dir");
				if (xAttrVal!=null)
				{
					writer.WriteAttributeString("dir", xAttrVal);
				}
				xAttrVal=reader.GetAttribute("xml:lang");
				if (xAttrVal!=null)
				{
					writer.WriteAttributeString("xml:lang", xAttrVal);
				}
				xAttrVal=reader.GetAttribute("style");
				if (xAttrVal!=null)
				{
					// The StyleAttribute constructor is given the writer and the raw style text;
					// the object is created only for its effect on the writer and is not kept.
					new StyleAttribute(writer, xAttrVal);
				}

				HtmlElementHelpers.CopyCssAttributes(reader, writer);

				// Fixed margins of 1cm left and right and 0.5cm top and bottom are written after
				// the style and CSS attributes, with the same values as in the block branch.
				writer.WriteAttributeString("margin-left", "1cm");
				writer.WriteAttributeString("margin-right", "1cm");
				writer.WriteAttributeString("margin-top", "0.5cm");
				writer.WriteAttributeString("margin-bottom", "0.5cm");
			}
			else if (itemDisplay!="none")
			{
				string itemStyle=reader.GetAttribute("style");
				
				// Either check alone switches to a container; both are evaluated, so a style with
				// overflow alone still gets an fo:block-container.
				if (StyleAttribute.NeedsBlockContainer(itemStyle, reader, writer))
				{
					flgBlockContainer=true;
				}
				if (StyleAttribute.HasOverflow(itemStyle, reader, writer))
				{
					flgBlockContainer=true;
				}
				if (flgBlockContainer)
				{
					writer.WriteStartElement("fo:block-container");
				}
				else
				{
					writer.WriteStartElement("fo:block");
				}

				string xAttrVal=null;

				// Same attribute copying as the inline branch: id, lang written as language with
				// hyphens turned into spaces, dir, xml:lang, then the style and CSS attributes.
				xAttrVal=reader.GetAttribute("id");
				if (xAttrVal!=null)
				{
					writer.WriteAttributeString("id", xAttrVal);
				}
				xAttrVal=reader.GetAttribute("lang");
				if (xAttrVal!=null)
				{
					xAttrVal=xAttrVal.Replace("-", " ");
					writer.WriteAttributeString("language", xAttrVal);
				}
				xAttrVal=reader.GetAttribute("dir");
				if (xAttrVal!=null)
				{
					writer.WriteAttributeString("dir", xAttrVal);
				}
				xAttrVal=reader.GetAttribute("xml:lang");
				if (xAttrVal!=null)
				{
					writer.WriteAttributeString("xml:lang", xAttrVal);
				}
				xAttrVal=reader.GetAttribute("style");
				if (xAttrVal!=null)
				{
					new StyleAttribute(writer, xAttrVal);
				}

				HtmlElementHelpers.CopyCssAttributes(reader, writer);

				writer.WriteAttributeString("margin-left", "1cm");
				writer.WriteAttributeString("margin-right", "1cm");
				writer.WriteAttributeString("margin-top", "0.5cm");
				writer.WriteAttributeString("margin-bottom", "0.5cm");
				
				//need second fo:block
				if (flgBlockContainer)
				{
					// Content inside an fo:block-container is written into this inner fo:block;
					// the first WriteEndElement after the loop closes it, and the second closes
					// the container.
					writer.WriteStartElement("fo:block");
				}
			}

			// hiddenWriter shares the conversion and render contexts with writer but writes into a
			// StringWriter that this method never copies into writer. Hidden children are still
			// read and converted, which keeps the reader in step, while their output is dropped.
			StringWriter hiddenOutput=new StringWriter();
			FoXmlWriter hiddenWriter=new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);
			// Records visible children in order, with "text" for text, CDATA and entity
			// references; the list is passed to each child converter, and hidden children are not
			// added.
			ArrayList childElements=new ArrayList();

			// Moves back from any attribute position to the element node so IsEmptyElement reports
			// on the blockquote itself. For <blockquote/> the loop is skipped, since there is no
			// end tag to look for.
			reader.MoveToElement();
			if (!reader.IsEmptyElement)
			{
				writer.LoadStylesheets(reader);

				writer.GetLineNumber(reader);

				// Reads until the matching </blockquote>, compared by lowercased local name.
				// Nested blockquotes go through the recursive case below, which consumes its own
				// end tag, so the first end tag seen here belongs to this element.
				while (reader.Read() &&
					((reader.NodeType!=XmlNodeType.EndElement) || (!reader.LocalName.ToLower().Equals("blockquote"))))
				{
					// Before each node is handled, the writer's PageNumber is set from
					// GetLineNumber and its Anchor from the current node name.
					writer.PageNumber=writer.GetLineNumber(reader);
					writer.Anchor=reader.Name;

					if ((XmlNodeType.CDATA==reader.NodeType) || (XmlNodeType.Text==reader.NodeType))
					{
						if (!itemHidden)
						{
							// ReadString consumes the text and leaves the reader on the next
							// markup node, so the checks below run on that node in this same
							// iteration rather than on the text.
							writer.WriteString(reader.ReadString());
							childElements.Add("text");
						}
						else
						{
							hiddenWriter.WriteString(reader.ReadString());
						}
					}

					// Entity references are decoded and wrapped in an fo:inline with
					// linefeed-treatment preserve, so line feeds in the decoded text are kept.
					if (XmlNodeType.EntityReference==reader.NodeType)
					{
						if (!itemHidden)
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("linefeed-treatment", "preserve");
							writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							writer.WriteEndElement();

							childElements.Add("text");
						}
						else
						{
							hiddenWriter.WriteStartElement("fo:inline");
							hiddenWriter.WriteAttributeString("linefeed-treatment", "preserve");
							hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							hiddenWriter.WriteEndElement();
						}
					}

					// Needed because ReadString may already have moved onto the closing tag. For
					// <blockquote>hi</blockquote>, the first Read lands on the text and ReadString
					// returns "hi" and stops on </blockquote>. Breaking here keeps the next Read
					// from stepping past that end tag into the parent's content.
					if (reader.NodeType==XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("blockquote"))
					{
						break;
					}


					// Dispatch is on the lowercased local name, and text nodes match no case. Each
					// case calls the same converter for visible and hidden content, and only the
					// visible path records the tag in childElements. Start tags with no case are
					// not converted, but the loop keeps reading into them, so their text is still
					// written here.
					switch (reader.LocalName.ToLower())
					{

						case "abbr":
						{
							if (!(itemHidden))
							{
								ElementConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("abbr");
							}
							else
							{
								ElementConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "acronym":
						{
							if (!(itemHidden))
							{
								ElementConverter2.ConvertElement(reader, writer, childElements);

								childElements.Add("acronym");
							}
							else
							{
								ElementConverter2.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "br":
						{
							if (!(itemHidden))
							{
								BrConverter.Convert(reader, writer, childElements);

								childElements.Add("br");
							}
							else
							{
								BrConverter.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "cite":
						{
							if (!(itemHidden))
							{
								CiteConverter.WriteCite(reader, writer, childElements);

								childElements.Add("cite");
							}
							else
							{
								CiteConverter.WriteCite(reader, hiddenWriter, childElements);
							}
						}break;

						case "code":
						{
							if (!(itemHidden))
							{
								ElementConverter3.Convert(reader, writer, childElements);

								childElements.Add("code");
							}
							else
							{
								ElementConverter3.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "dfn":
						{
							if (!(itemHidden))
							{
								FoElementWriter.WriteElement(reader, writer, childElements);

								childElements.Add("dfn");
							}
							else
							{
								FoElementWriter.WriteElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "em":
						{
							if (!(itemHidden))
							{
								InlineTextConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("em");
							}
							else
							{
								InlineTextConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "kbd":
						{
							if (!(itemHidden))
							{
								KbdElement.ConvertKbd(reader, writer, childElements);

								childElements.Add("kbd");
							}
							else
							{
								KbdElement.ConvertKbd(reader, hiddenWriter, childElements);
							}
						}break;
						
						case "q":
						{
							if (!(itemHidden))
							{
								HtmlToFoConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("q");
							}
							else
							{
								HtmlToFoConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "samp":
						{
							if (!(itemHidden))
							{
								ElementConverter4.ConvertElement(reader, writer, childElements);

								childElements.Add("samp");
							}
							else
							{
								ElementConverter4.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "span":
						{
							if (!(itemHidden))
							{
								StyledElementConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("span");
							}
							else
							{
								StyledElementConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "strong":
						{
							if (!(itemHidden))
							{
								BlockElementConverter.Convert(reader, writer, childElements);

								childElements.Add("strong");
							}
							else
							{
								BlockElementConverter.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "var":
						{
							if (!(itemHidden))
							{
								ElementConverter5.Convert(reader, writer, childElements);

								childElements.Add("var");
							}
							else
							{
								ElementConverter5.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "b":
						{
							if (!(itemHidden))
							{
								BoldElementConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("b");
							}
							else
							{
								BoldElementConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "big":
						{
							if (!(itemHidden))
							{
								ElementConverter6.ConvertElement(reader, writer, childElements);

								childElements.Add("big");
							}
							else
							{
								ElementConverter6.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "i":
						{
							if (!(itemHidden))
							{
								BlockElementConverter2.Convert(reader, writer, childElements);

								childElements.Add("i");
							}
							else
							{
								BlockElementConverter2.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "small":
						{
							if (!(itemHidden))
							{
								SmallElement.Convert(reader, writer, childElements);

								childElements.Add("small");
							}
							else
							{
								SmallElement.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "sub":
						{
							if (!(itemHidden))
							{
								SubscriptConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("sub");
							}
							else
							{
								SubscriptConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "sup":
						{
							if (!(itemHidden))
							{
								SuperscriptConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("sup");
							}
							else
							{
								SuperscriptConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "tt":
						{
							if (!(itemHidden))
							{
								TeletypeConverter.RenderTeletype(reader, writer, childElements);

								childElements.Add("tt");
							}
							else
							{
								TeletypeConverter.RenderTeletype(reader, hiddenWriter, childElements);
							}
						}break;

						case "del":
						{
							if (!(itemHidden))
							{
								DelElementConverter.ConvertDelElement(reader, writer, childElements);

								childElements.Add("del");
							}
							else
							{
								DelElementConverter.ConvertDelElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "ins":
						{
							if (!(itemHidden))
							{
								InsConverter.ConvertInlineElement(reader, writer, childElements);

								childElements.Add("ins");
							}
							else
							{
								InsConverter.ConvertInlineElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "bdo":
						{
							if (!(itemHidden))
							{
								BdoConverter.ConvertBdo(reader, writer, childElements);

								childElements.Add("bdo");
							}
							else
							{
								BdoConverter.ConvertBdo(reader, hiddenWriter, childElements);
							}
						}break;

						case "img":
						{
							if (!(itemHidden))
							{
								ImageConverter.Convert(reader, writer, childElements);
								
								childElements.Add("img");
							}
							else
							{
								ImageConverter.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "a":
						{
							if (!(itemHidden))
							{
								AnchorConverter.Convert(reader, writer, childElements);

								childElements.Add("a");
							}
							else
							{
								AnchorConverter.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "p":
						{
							if (!(itemHidden))
							{
								ParagraphHandler.Convert(reader, writer, childElements);

								childElements.Add("p");
							}
							else
							{
								ParagraphHandler.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "pre":
						{
							if (!(itemHidden))
							{
								BlockConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("pre");
							}
							else
							{
								BlockConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "div":
						{
							if (!(itemHidden))
							{
								DivConverter.RenderBlock(reader, writer, childElements);

								childElements.Add("div");
							}
							else
							{
								DivConverter.RenderBlock(reader, hiddenWriter, childElements);
							}
						}break;

						case "blockquote":
						{
							if (!(itemHidden))
							{
								// Recursion for nested blockquotes: the inner call opens and
								// closes its own wrapper and returns positioned on its own end
								// tag, which the outer loop's next Read steps past. When this
								// blockquote is hidden, the inner one writes to hiddenWriter
								// whatever its own display is.
								ConvertBlock(reader, writer, childElements);

								childElements.Add("blockquote");
							}
							else
							{
								ConvertBlock(reader, hiddenWriter, childElements);
							}
						}break;

						case "address":
						{
							if (!(itemHidden))
							{
								AddressConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("address");
							}
							else
							{
								AddressConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "hr":
						{
							if (!(itemHidden))
							{
								HorizontalRuleWriter.WriteHorizontalRule(reader, writer, childElements);

								childElements.Add("hr");
							}
							else
							{
								HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, childElements);
							}
						}break;

						case "table":
						{
							if (!(itemHidden))
							{
								TableConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("table");
							}
							else
							{
								TableConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "h1":
						{
							if (!(itemHidden))
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h1", childElements);

								childElements.Add("h1");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", childElements);
							}
						}break;

						case "h2":
						{
							if (!(itemHidden))
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h2", childElements);

								childElements.Add("h2");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", childElements);
							}
						}break;

						case "h3":
						{
							if (!(itemHidden))
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h3", childElements);

								childElements.Add("h3");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", childElements);
							}
						}break;

						case "h4":
						{
							if (!(itemHidden))
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h4", childElements);

								childElements.Add("h4");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", childElements);
							}
						}break;

						case "h5":
						{
							if (!(itemHidden))
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h5", childElements);

								childElements.Add("h5");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", childElements);
							}
						}break;

						case "h6":
						{
							if (!(itemHidden))
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h6", childElements);

								childElements.Add("h6");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", childElements);
							}
						}break;

						case "ol":
						{
							if (!(itemHidden))
							{
								OrderedListHandler.Convert(reader, writer, childElements);

								childElements.Add("ol");
							}
							else
							{
								OrderedListHandler.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "ul":
						{
							if (!(itemHidden))
							{
								UnorderedListConverter.RenderUnorderedList(reader, writer, childElements);

								childElements.Add("ul");
							}
							else
							{
								UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, childElements);
							}
						}break;

						case "dl":
						{
							if (!(itemHidden))
							{
								DefinitionListConverter.RenderDefinitionList(reader, writer, childElements);

								childElements.Add("dl");
							}
							else
							{
								DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, childElements);
							}
						}break;

						case "li":
						{
							if (!(itemHidden))
							{
								// A visible li found directly in the blockquote is wrapped in its
								// own fo:list-block; the hidden path calls ListItemWriter without
								// that wrapper.
								writer.WriteStartElement("fo:list-block");
								ListItemWriter.WriteListItem(reader, writer, true, 0, childElements);
								writer.WriteEndElement();

								childElements.Add("li");
							}
							else
							{
								ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, childElements);
							}
						}break;

						case "script":
						{
							if (!(itemHidden))
							{
								// ScriptConverter takes no child list; only the tag name is
								// recorded for a visible script.
								ScriptConverter.ConvertScript(reader, writer);
								childElements.Add("script");
							}
							else
							{
								ScriptConverter.ConvertScript(reader, hiddenWriter);
							}
						}break;

						case "font":
						{
							if (!(itemHidden))
							{
								FontConverter.Convert(reader, writer, childElements);

								childElements.Add("font");
							}
							else
							{
								FontConverter.Convert(reader, hiddenWriter, childElements);
							}
						}break;

						case "form":
						{
							if (!(itemHidden))
							{
								HtmlElementConverter.ConvertElement(reader, writer, childElements);

								childElements.Add("form");
							}
							else
							{
								HtmlElementConverter.ConvertElement(reader, hiddenWriter, childElements);
							}
						}break;

						case "label":
						{
							if (!(itemHidden))
							{
								LabelElement.ConvertLabel(reader, writer, childElements);

								childElements.Add("label");
							}
							else
							{
								LabelElement.ConvertLabel(reader, hiddenWriter, childElements);
							}
						}break;

						case "input":
						{
							if (!(itemHidden))
							{
								bool flgInputButton=false;
								// InputConverter sets flgInputButton through the ref argument.
								// When it is set, a light grey inline box reading "Browse..." with
								// a 1pt outset border and 2pt side margins is written right after
								// the input.
								InputConverter.Convert(reader, writer, ref flgInputButton);
								if (flgInputButton)
								{
									writer.WriteStartElement("fo:inline");
									writer.WriteAttributeString("margin-left", "2pt");
									writer.WriteAttributeString("margin-right", "2pt");
									writer.WriteAttributeString("background", "lightgrey");
									writer.WriteAttributeString("border", "1pt lightgrey outset");
									writer.WriteString("Browse...");
									writer.WriteEndElement();
								}
								childElements.Add("input");
							}
							else
							{
								// The hidden path still runs InputConverter so the reader
								// advances, but the flag is ignored and no button box is written.
								bool flgInputButton=false;
								InputConverter.Convert(reader, hiddenWriter, ref flgInputButton);
							}
						}break;

						case "textarea":
						{
							if (!(itemHidden))
							{
								TextAreaConverter.Convert(reader, writer, childElements);
								childElements.Add("textarea");
							}
							else
							{
								TextAreaConverter.Convert(reader, hiddenWriter, childElements);
							}
						}break;
					}
				}

				// Runs only after children were read, so an empty <blockquote/> leaves the
				// writer's state untouched.
				writer.ResetState();
			}

			// Closes the fo:inline or fo:block opened above; in the container case this is the
			// inner fo:block. With display none nothing was opened, so nothing is closed here.
			if (itemDisplay!="none")
			{
				writer.WriteEndElement();
			}

			// flgBlockContainer is set only in the block branch, so this second close runs only
			// when both the container and its inner block were opened. It must come after the
			// close above to keep the nesting in order.
			if (flgBlockContainer)
			{
				writer.WriteEndElement();
			}

			//need to close configuration from the start of element
			writer.PopElement();
		}
	}
}
