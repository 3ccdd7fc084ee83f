/*
 * Converts one HTML li element, read from an XmlReader positioned on its start tag, into an XSL-FO
 * fo:list-item with a label and a body, then walks the item's children and hands each known inline
 * or block tag to its own converter. The label comes from the writer's current list-style image or
 * type, and falls back to a numeral or a bullet chosen by the bulleted and itemNumber arguments.
 * Items whose display resolves to none get no FO wrapper at all. Their content is still read and
 * converted, but into a separate in-memory writer, so the reader still advances past the whole
 * item. The method leaves the reader on the item's closing tag and closes every FO element it
 * opened.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace Dalronia.HtmlToFo
{
	using ListNumberFormatter = Dalronia.WordML.NumberFormatter;
	//===========================================================
	//  <li.>
	//===========================================================
	internal class ListItemWriter
	{
		public ListItemWriter()
		{
		}

//---------------------------------------------------------------
		public static void WriteListItem(
			XmlReader reader,
			FoXmlWriter writer,
			bool bulleted,
			int itemNumber,
			ArrayList precedingElements)
		{
			// PushElement is paired with the PopElement at the very end, and both the hidden and
			// the visible path reach both calls.
			writer.PushElement(reader.Name);

			// needsContainer can only become true inside the visible branch, so the extra close
			// for the fo:block-container is never reached for hidden items.
			bool needsContainer = false;
			bool hidden = false;
			// Display is read from the inline style attribute first and only looked up through the
			// writer's stylesheet helper when the inline style does not set it, so inline CSS
			// takes precedence.
			string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
			if (display == null)
			{
				display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
			}
			if (display == "none")
			{
				hidden = true;
			}

			int number = itemNumber;

			// Everything opened from here up to the body block stays open while the children are
			// converted; the matching WriteEndElement calls come after the child loop.
			if (display != "none")
			{

				writer.WriteStartElement("fo:list-item");

				string attributeValue = null;
				string color = null;

				// The same list of positioning and size properties is passed to both the
				// inline-style writer and the CSS copier, so both routes handle the same set of
				// properties on the list item itself.
				ArrayList skippedProperties = new ArrayList();
				skippedProperties.Add("position");
				skippedProperties.Add("top");
				skippedProperties.Add("bottom");
				skippedProperties.Add("left");
				skippedProperties.Add("right");
				skippedProperties.Add("width");
				skippedProperties.Add("height");

				attributeValue = reader.GetAttribute("id");
				if (attributeValue != null)
				{
					writer.WriteAttributeString("id", attributeValue);
				}

				// Hyphens in lang become spaces before the value is written as language, so
				// "en-US" is written as "en US"; xml:lang below is copied unchanged.
				attributeValue = reader.GetAttribute("lang");
				if (attributeValue != null)
				{
					attributeValue = attributeValue.Replace("-", " ");
					writer.WriteAttributeString("language", attributeValue);
				}

				attributeValue = reader.GetAttribute("dir");
				if (attributeValue != null)
				{
					writer.WriteAttributeString("dir", attributeValue);
				}

				attributeValue = reader.GetAttribute("xml:lang");
				if (attributeValue != null)
				{
					writer.WriteAttributeString("xml:lang", attributeValue);
				}

				attributeValue = reader.GetAttribute("style");
				if (attributeValue != null)
				{
					new StyleAttribute(writer, attributeValue, skippedProperties);
					// Color is taken from the inline style first and falls back to the stylesheet
					// lookup below. When no color is found, each bullet writer receives
					// writer.ListStylePosition in place of a color.
					color = StyleAttribute.GetAttribute(attributeValue, "color");
				}

				HtmlElementHelpers.CopyCssAttributes(reader, writer, skippedProperties);

				if (color == null)
				{
					color = HtmlElementHelpers.GetAttributeValue(reader, writer, "color");
				}

				writer.WriteStartElement("fo:list-item-label");
				// label-end() and body-start() are XSL-FO functions that size the label and the
				// body from the provisional distances of the enclosing list block.
				writer.WriteAttributeString("end-indent", "label-end()");

				// A list-style image takes priority over any list-style type; both null and the
				// empty string count as unset.
				if (writer.ListStyleImage == null || writer.ListStyleImage == "")
				{
					if (writer.ListStyleType == null || writer.ListStyleType == "")
					{
						// With no list-style type, the caller's bulleted flag decides the label: a
						// numbered item writes itemNumber and a dot, so 3 gives "3.", while
						// itemNumber 0 leaves the inline empty.
						if (!bulleted)
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("margin-left", "10pt");
							if (itemNumber != 0)
							{
								writer.WriteString(number.ToString() + ".");
							}
							writer.WriteEndElement();
						}
						else
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("margin-left", "10pt");
							if (color == null)
							{
								HtmlElementHelpers.WriteCircleBullet(writer, writer.ListStylePosition);
							}
							else
							{
								HtmlElementHelpers.WriteCircleBullet(writer, color);
							}
							writer.WriteEndElement();
						}
					}
					else if (writer.ListStyleType == "circle")
					{
						// "circle" uses the outlined bullet, while "disc" and any unrecognised
						// type fall back to the filled circle used for plain bullets.
						writer.WriteStartElement("fo:block");
						writer.WriteAttributeString("margin-left", "10pt");
						if (color == null)
						{
							HtmlElementHelpers.WriteOutlinedCircleBullet(writer, writer.ListStylePosition);
						}
						else
						{
							HtmlElementHelpers.WriteOutlinedCircleBullet(writer, color);
						}
						writer.WriteEndElement();
					}
					else if (writer.ListStyleType == "square")
					{

						writer.WriteStartElement("fo:block");
						writer.WriteAttributeString("margin-left", "10pt");
						if (color == null)
						{
							HtmlElementHelpers.WriteSquareBullet(writer, writer.ListStylePosition);
						}
						else
						{
							HtmlElementHelpers.WriteSquareBullet(writer, color);
						}
						writer.WriteEndElement();
					}
					else if (writer.ListStyleType == "disc")
					{
						writer.WriteStartElement("fo:block");
						writer.WriteAttributeString("margin-left", "10pt");
						if (color == null)
						{
							HtmlElementHelpers.WriteCircleBullet(writer, writer.ListStylePosition);
						}
						else
						{
							HtmlElementHelpers.WriteCircleBullet(writer, color);
						}
						writer.WriteEndElement();
					}
					else if (writer.ListStyleType == "decimal")
					{
						// The decimal, roman and alpha branches number from the writer's shared
						// ListLevel counter, not from itemNumber, and advance it after each label.
						// Starting at ListLevel 1, successive items read "1.", "2.", "3.", so
						// whatever sets ListLevel between lists decides where numbering restarts.
						writer.WriteStartElement("fo:block");
						writer.WriteAttributeString("margin-left", "10pt");
						writer.WriteString(writer.ListLevel.ToString() + ".");
						writer.ListLevel = writer.ListLevel + 1;
						writer.WriteEndElement();
					}
					else if (writer.ListStyleType == "decimal-leading-zero")
					{
						// decimal-leading-zero repeats the no-type behaviour: the itemNumber
						// numeral for numbered lists, a filled circle for bulleted ones, but
						// wrapped in fo:block instead of fo:inline.
						if (!bulleted)
						{
							writer.WriteStartElement("fo:block");
							writer.WriteAttributeString("margin-left", "10pt");
							if (itemNumber != 0)
							{
								writer.WriteString(number.ToString() + ".");
							}
							writer.WriteEndElement();
						}
						else
						{
							writer.WriteStartElement("fo:block");
							writer.WriteAttributeString("margin-left", "10pt");
							if (color == null)
							{
								HtmlElementHelpers.WriteCircleBullet(writer, writer.ListStylePosition);
							}
							else
							{
								HtmlElementHelpers.WriteCircleBullet(writer, color);
							}
							writer.WriteEndElement();
						}
					}
					else if (writer.ListStyleType == "lower-roman" || writer.ListStyleType == "upper-roman")
					{
						writer.WriteStartElement("fo:block");
						writer.WriteAttributeString("margin-left", "10pt");
						if (writer.ListStyleType == "lower-roman")
						{
							// ListLevel is passed to the formatter with the "i"/"I" tokens here
							// and the "a"/"A" tokens below; lower-latin and upper-latin share the
							// alpha tokens.
							writer.WriteString(ListNumberFormatter.GetString(writer.ListLevel, "i") + ".");
						}
						else
						{
							writer.WriteString(ListNumberFormatter.GetString(writer.ListLevel, "I") + ".");
						}
						writer.ListLevel = writer.ListLevel + 1;
						writer.WriteEndElement();
					}
					else if (writer.ListStyleType == "lower-alpha" || writer.ListStyleType == "upper-alpha"
						|| writer.ListStyleType == "lower-latin" || writer.ListStyleType == "upper-latin")
					{
						writer.WriteStartElement("fo:block");
						writer.WriteAttributeString("margin-left", "10pt");
						if (writer.ListStyleType == "lower-alpha" || writer.ListStyleType == "lower-latin")
						{
							writer.WriteString(ListNumberFormatter.GetString(writer.ListLevel, "a") + ".");
						}
						else
						{
							writer.WriteString(ListNumberFormatter.GetString(writer.ListLevel, "A") + ".");
						}
						writer.ListLevel = writer.ListLevel + 1;
						writer.WriteEndElement();
					}
					else if (writer.ListStyleType == "none")
					{
						// For none, a block holding a single raw non-breaking space with
						// white-space preserved keeps the label present but shows no marker.
						writer.WriteStartElement("fo:block");
						writer.WriteAttributeString("white-space", "pre");
						writer.WriteRaw("&#160;");
						writer.WriteEndElement();
					}
					else
					{
						writer.WriteStartElement("fo:block");
						writer.WriteAttributeString("margin-left", "10pt");
						if (color == null)
						{
							HtmlElementHelpers.WriteCircleBullet(writer, writer.ListStylePosition);
						}
						else
						{
							HtmlElementHelpers.WriteCircleBullet(writer, color);
						}
						writer.WriteEndElement();
					}
				}
				else
				{
					// The image source is written exactly as stored in ListStyleImage, with no
					// size or colour attributes.
					writer.WriteStartElement("fo:block");
					writer.WriteStartElement("fo:external-graphic");
					writer.WriteAttributeString("src", writer.ListStyleImage);
					writer.WriteEndElement();
					writer.WriteEndElement();
				}

				// Closes fo:list-item-label; the list item itself stays open for the body.
				writer.WriteEndElement();
				// Returns the reader to the element node, so the style lookups and the
				// IsEmptyElement test below refer to the li itself.
				reader.MoveToElement();

				writer.WriteStartElement("fo:list-item-body");
				writer.WriteAttributeString("start-indent", "body-start()");

				string style = reader.GetAttribute("style");
				// Either a style that needs a block container or an overflow setting turns the
				// body into an fo:block-container with an inner fo:block; otherwise a plain
				// fo:block holds the content.
				if (StyleAttribute.NeedsBlockContainer(style, reader, writer))
				{
					needsContainer = true;
				}

				if (StyleAttribute.HasOverflow(style, reader, writer))
				{
					needsContainer = true;
				}

				if (needsContainer)
				{
					writer.WriteStartElement("fo:block-container");
				}
				else
				{
					writer.WriteStartElement("fo:block");
				}

				if (needsContainer)
				{
					// The container receives the li's full inline style through its own writers,
					// apart from the skipped-property handling used on the list item.
					string containerStyle = reader.GetAttribute("style");
					StyleAttribute.WriteContainerStyle(writer, containerStyle);
					StyleAttribute.WriteContainerAttributes(reader, writer);
				}

				if (needsContainer)
				{
					// These two attributes are written after the copied container style, on every
					// container.
					writer.WriteAttributeString("overflow", "visible");
					writer.WriteAttributeString("top", "100%");
				}

				if (needsContainer)
				{
					writer.WriteStartElement("fo:block");
				}
			}

			// Hidden items still need their children consumed from the reader. They are converted
			// into this StringWriter-backed writer, which shares the conversion and render
			// contexts, but its output never reaches the main writer.
			StringWriter hiddenOutput = new StringWriter();
			FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);

			// children records, in order, the tag names of visible children already written, and
			// each converter receives it as the list of preceding siblings; hidden content is
			// never added.
			ArrayList children = new ArrayList();
			reader.MoveToElement();
			// An empty li has no content or end tag to read, so the child loop and ResetState are
			// both skipped.
			if (!reader.IsEmptyElement)
			{
				writer.LoadStylesheets(reader);

				writer.GetLineNumber(reader);

				while (reader.Read())
				{
					// The comparison uses the lower-cased local name, so both LI and li end the
					// item.
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("li"))
						break;

					// Before each node is converted, the writer's PageNumber and Anchor are
					// updated from the current position and node name.
					writer.PageNumber = writer.GetLineNumber(reader);
					writer.Anchor = reader.Name;

					if (System.Xml.XmlNodeType.CDATA == reader.NodeType ||
						System.Xml.XmlNodeType.Text == reader.NodeType)
					{

						if (!hidden)
						{
							// ReadString joins the text and moves the reader to the next markup
							// node, which may be a child start tag. That is why the switch below
							// runs in the same pass and is not an else branch.
							writer.WriteString(reader.ReadString());
							children.Add("text");
						}
						else
						{
							hiddenWriter.WriteString(reader.ReadString());
						}
					}

					if (System.Xml.XmlNodeType.EntityReference == reader.NodeType)
					{
						if (!hidden)
						{
							// Entity references are decoded by name and wrapped in an inline that
							// preserves line feeds.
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

					// Reading the text can leave the reader on the closing li tag.
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("li"))
						break;

					// A visible child is converted to writer, recorded in children, and followed
					// by continue. A hidden child goes to hiddenWriter, and break reaches the next
					// Read in the same way. Tags not listed write nothing themselves, but later
					// Read calls still reach the text and tags inside them.
					switch (reader.LocalName.ToLower())
					{
						case "abbr":
							if (!hidden)
							{
								ElementConverter.ConvertElement(reader, writer, children);
								children.Add("abbr");
								continue;
							}
							ElementConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "acronym":
							if (!hidden)
							{
								ElementConverter2.ConvertElement(reader, writer, children);
								children.Add("acronym");
								continue;
							}
							ElementConverter2.ConvertElement(reader, hiddenWriter, children);
						break;

						case "br":
							if (!hidden)
							{
								BrConverter.Convert(reader, writer, children);
								children.Add("br");
								continue;
							}
							BrConverter.Convert(reader, hiddenWriter, children);
						break;

						case "cite":
							if (!hidden)
							{
								CiteConverter.WriteCite(reader, writer, children);
								children.Add("cite");
								continue;
							}
							CiteConverter.WriteCite(reader, hiddenWriter, children);
						break;

						case "code":
							if (!hidden)
							{
								ElementConverter3.Convert(reader, writer, children);
								children.Add("code");
								continue;
							}
							ElementConverter3.Convert(reader, hiddenWriter, children);
						break;

						case "dfn":
							if (!hidden)
							{
								FoElementWriter.WriteElement(reader, writer, children);
								children.Add("dfn");
								continue;
							}
							FoElementWriter.WriteElement(reader, hiddenWriter, children);
						break;

						case "em":
							if (!hidden)
							{
								InlineTextConverter.ConvertElement(reader, writer, children);
								children.Add("em");
								continue;
							}
							InlineTextConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "kbd":
							if (!hidden)
							{
								KbdElement.ConvertKbd(reader, writer, children);
								children.Add("kbd");
								continue;
							}
							KbdElement.ConvertKbd(reader, hiddenWriter, children);
						break;

						case "q":
							if (!hidden)
							{
								HtmlToFoConverter.ConvertElement(reader, writer, children);
								children.Add("q");
								continue;
							}
							HtmlToFoConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "samp":
							if (!hidden)
							{
								ElementConverter4.ConvertElement(reader, writer, children);
								children.Add("samp");
								continue;
							}
							ElementConverter4.ConvertElement(reader, hiddenWriter, children);
						break;

						case "span":
							if (!hidden)
							{
								StyledElementConverter.ConvertElement(reader, writer, children);
								children.Add("span");
								continue;
							}
							StyledElementConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "strong":
							if (!hidden)
							{
								BlockElementConverter.Convert(reader, writer, children);
								children.Add("strong");
								continue;
							}
							BlockElementConverter.Convert(reader, hiddenWriter, children);

						break;

						case "var":
							if (!hidden)
							{
								ElementConverter5.Convert(reader, writer, children);
								children.Add("var");
								continue;
							}
							ElementConverter5.Convert(reader, hiddenWriter, children);
						break;

						case "b":
							if (!hidden)
							{
								BoldElementConverter.ConvertElement(reader, writer, children);
								children.Add("b");
								continue;
							}
							BoldElementConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "big":
							if (!hidden)
							{
								ElementConverter6.ConvertElement(reader, writer, children);
								children.Add("big");
								continue;
							}
							ElementConverter6.ConvertElement(reader, hiddenWriter, children);
						break;

						case "i":
							if (!hidden)
							{
								BlockElementConverter2.Convert(reader, writer, children);
								children.Add("i");
								continue;
							}
							BlockElementConverter2.Convert(reader, hiddenWriter, children);
						break;

						case "small":
							if (!hidden)
							{
								SmallElement.Convert(reader, writer, children);
								children.Add("small");
								continue;
							}
							SmallElement.Convert(reader, hiddenWriter, children);
						break;

						case "sub":
							if (!hidden)
							{
								SubscriptConverter.ConvertElement(reader, writer, children);
								children.Add("sub");
								continue;
							}
							SubscriptConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "sup":
							if (!hidden)
							{
								SuperscriptConverter.ConvertElement(reader, writer, children);
								children.Add("sup");
								continue;
							}
							SuperscriptConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "tt":
							if (!hidden)
							{
								TeletypeConverter.RenderTeletype(reader, writer, children);
								children.Add("tt");
								continue;
							}
							TeletypeConverter.RenderTeletype(reader, hiddenWriter, children);
						break;

						case "del":
							if (!hidden)
							{
								DelElementConverter.ConvertDelElement(reader, writer, children);
								children.Add("del");
								continue;
							}
							DelElementConverter.ConvertDelElement(reader, hiddenWriter, children);
						break;

						case "ins":
							if (!hidden)
							{
								InsConverter.ConvertInlineElement(reader, writer, children);
								children.Add("ins");
								continue;
							}
							InsConverter.ConvertInlineElement(reader, hiddenWriter, children);
						break;

						case "bdo":
							if (!hidden)
							{
								BdoConverter.ConvertBdo(reader, writer, children);
								children.Add("bdo");
								continue;
							}
							BdoConverter.ConvertBdo(reader, hiddenWriter, children);
						break;

						case "img":
							if (!hidden)
							{
								ImageConverter.Convert(reader, writer, children);
								children.Add("img");
								continue;
							}
							ImageConverter.Convert(reader, hiddenWriter, children);
						break;

						case "a":
							if (!hidden)
							{
								AnchorConverter.Convert(reader, writer, children);
								children.Add("a");
								continue;
							}
							AnchorConverter.Convert(reader, hiddenWriter, children);
						break;

						case "p":
							if (!hidden)
							{
								ParagraphHandler.Convert(reader, writer, children);
								children.Add("p");
								continue;
							}
							ParagraphHandler.Convert(reader, hiddenWriter, children);

						break;

						case "pre":
							if (!hidden)
							{
								BlockConverter.ConvertElement(reader, writer, children);
								children.Add("pre");
								continue;
							}
							BlockConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "div":
							if (!hidden)
							{
								DivConverter.RenderBlock(reader, writer, children);
								children.Add("div");
								continue;
							}
							DivConverter.RenderBlock(reader, hiddenWriter, children);
						break;

						case "blockquote":
							if (!hidden)
							{
								BlockConverter2.ConvertBlock(reader, writer, children);
								children.Add("blockquote");
								continue;
							}
							BlockConverter2.ConvertBlock(reader, hiddenWriter, children);
						break;

						case "address":
							if (!hidden)
							{
								AddressConverter.ConvertElement(reader, writer, children);
								children.Add("address");
								continue;
							}
							AddressConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "hr":
							if (!hidden)
							{
								HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children);
								children.Add("hr");
								continue;
							}
							HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children);
							break;

						case "table":
							if (!hidden)
							{
								TableConverter.ConvertElement(reader, writer, children);
								children.Add("table");
								continue;
							}
							TableConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "h1":
							if (!hidden)
							{
								// All six heading levels share one writer, which receives the tag
								// name as an argument.
								BlockElementWriter.WriteBlockElement(reader, writer, "h1", children);
								children.Add("h1");
								continue;
							}
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children);

						break;

						case "h2":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h2", children);
								children.Add("h2");
								continue;
							}
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", children);

						break;

						case "h3":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h3", children);
								children.Add("h3");
								continue;
							}
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", children);

						break;

						case "h4":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h4", children);
								children.Add("h4");
								continue;
							}
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", children);

						break;

						case "h5":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h5", children);
								children.Add("h5");
								continue;
							}
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", children);

						break;

						case "h6":
							if (!hidden)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, "h6", children);
								children.Add("h6");
								continue;
							}
							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", children);

						break;

						case "ol":
							if (!hidden)
							{
								OrderedListHandler.Convert(reader, writer, children);
								children.Add("ol");
								continue;
							}
							OrderedListHandler.Convert(reader, hiddenWriter, children);
						break;

						case "ul":
							if (!hidden)
							{
								UnorderedListConverter.RenderUnorderedList(reader, writer, children);
								children.Add("ul");
								continue;
							}
							UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children);
						break;

						case "dl":
							if (!hidden)
							{
								DefinitionListConverter.RenderDefinitionList(reader, writer, children);
								children.Add("dl");
								continue;
							}
							DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);

						break;

						case "script":
							if (!hidden)
							{
								// ScriptConverter is the only converter here that is not given the
								// children list.
								ScriptConverter.ConvertScript(reader, writer);
								children.Add("script");
								continue;
							}
							ScriptConverter.ConvertScript(reader, hiddenWriter);

						break;

						case "font":
							if (!hidden)
							{
								FontConverter.Convert(reader, writer, children);
								children.Add("font");
								continue;
							}
							FontConverter.Convert(reader, hiddenWriter, children);
						break;

						case "form":
							if (!hidden)
							{
								HtmlElementConverter.ConvertElement(reader, writer, children);
								children.Add("form");
								continue;
							}
							HtmlElementConverter.ConvertElement(reader, hiddenWriter, children);
						break;

						case "label":
							if (!hidden)
							{
								LabelElement.ConvertLabel(reader, writer, children);
								children.Add("label");
								continue;
							}
							LabelElement.ConvertLabel(reader, hiddenWriter, children);
						break;

						case "input":
							if (!hidden)
							{
								// InputConverter reports through hasBrowseButton whether the input
								// needs a button; if it does, a grey outset "Browse..." inline is
								// written right after the input. The hidden branch discards the
								// flag.
								bool hasBrowseButton = false;
								InputConverter.Convert(
									reader,
									writer,
									ref hasBrowseButton);
								if (hasBrowseButton)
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
								continue;
							}
							bool hiddenHasBrowseButton = false;
							InputConverter.Convert(
								reader,
								hiddenWriter,
								ref hiddenHasBrowseButton);
						break;

						case "textarea":
							if (!hidden)
							{
								TextAreaConverter.Convert(reader, writer, children);
								children.Add("textarea");
								continue;
							}
							TextAreaConverter.Convert(reader, hiddenWriter, children);
						break;
					}
				}

				// ResetState runs only after children have been read, never for an empty item.
				writer.ResetState();
			}

			if (display != "none")
			{
				// Without a container, these three calls close the content block, the body and the
				// list item. With a container, they close the inner block, the container and the
				// body, and the extra close below ends the list item.
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
			}

			if (needsContainer)
			{
				writer.WriteEndElement();
			}

			writer.PopElement();
		}
	}
}
