/*
 * Converts an HTML div into XSL-FO and serves as the general block dispatcher. RenderBlock first
 * opens wrappers from the div's float, clear and display values, then reads nodes up to the
 * closing div and sends each listed inline, block, heading, list, table, form and media tag to its
 * converter. A nested div recurses into RenderBlock, which consumes its own closing tag, so the
 * loop here stops only at this div's end. Inside a float a percentage width is rewritten against
 * the page width. After the children it joins the last visible table's caption value with the
 * block indent and stores the result of GetMinimumLength against the block width in writer.Caption
 * for the caller.
 */
namespace Dalronia.HtmlToFo
{
	using System;
	using System.Text;
	using System.IO;
	using System.Collections;
	internal class DivConverter
	{
		public DivConverter()
		{
		}

		/// <summary>
		/// On return the reader sits on this div's closing tag, or on the element itself when it is
		/// empty, and writer.Caption holds the value computed at the end.
		/// </summary>
		public static void RenderBlock(System.Xml.XmlReader reader, FoXmlWriter writer, System.Collections.ArrayList siblings)
		{
			writer.PushElement(reader.Name);
			bool useContainer = false;
			bool hidden = false;
			string display;
			// Display, float and clear each come from the inline style first; GetAttributeValue is
			// consulted only when the style lacks that property.
			display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
			if(display == null)
			{
				display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
			}
			string floatValue;
			floatValue = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "float");
			if(floatValue == null)
			{
				floatValue = HtmlElementHelpers.GetAttributeValue(reader, writer, "float");
			}
			string clearValue;
			clearValue = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "clear");
			if(clearValue == null)
			{
				clearValue = HtmlElementHelpers.GetAttributeValue(reader, writer, "clear");
			}
			// Float or clear puts an empty fo:block before an fo:float that wraps all that
			// follows; this happens even when display is none, and the fo:float is the last
			// element closed.
			if(floatValue != null || clearValue != null)
			{
				writer.WriteStartElement("fo:block");
				writer.WriteEndElement();
				writer.WriteStartElement("fo:float");
				if(floatValue != null)
				{
					// A float value of "both" is written as "center"; any other value, such as
					// "left", is copied as it stands.
					if(floatValue == "both")
						writer.WriteAttributeString("float", "center");
					else
						writer.WriteAttributeString("float", floatValue);
				}
				if(clearValue != null)
				{
					writer.WriteAttributeString("clear", clearValue);
				}
			}
			if(display == "none")
			{
				hidden = true;
			}
			string value;
			// The inline path copies style and CSS attributes without excluding width and writes
			// no width of its own.
			if(display == "inline")
			{
				writer.WriteStartElement("fo:inline");
				value = null;
				value = reader.GetAttribute("id");
				if(value != null)
				{
					writer.WriteAttributeString("id", value);
				}
				value = reader.GetAttribute("lang");
				if(value != null)
				{
					// Hyphens in the lang code become spaces, so "fr-CA" is written as language
					// "fr CA".
					value = value.Replace("-", " ");
					writer.WriteAttributeString("language", value);
				}
				value = reader.GetAttribute("dir");
				if(value != null)
				{
					writer.WriteAttributeString("dir", value);
				}
				value = reader.GetAttribute("xml:lang");
				if(value != null)
				{
					writer.WriteAttributeString("xml:lang", value);
				}
				value = reader.GetAttribute("style");
				if(value != null)
				{
					new StyleAttribute(writer, value);
				}
				HtmlElementHelpers.CopyCssAttributes(reader, writer);
			}
			else if(display != "none")
			{
				string style = reader.GetAttribute("style");
				// Either test switches the wrapper to fo:block-container, which then gets overflow
				// and top attributes and an inner fo:block for the content.
				if(StyleAttribute.NeedsBlockContainer(style, reader, writer)) 
					useContainer = true;
				if(StyleAttribute.HasOverflow(style, reader, writer)) 
					useContainer = true;
				if(useContainer)
				{
					writer.WriteStartElement("fo:block-container");
				}
				else
				{
					writer.WriteStartElement("fo:block");
				}
				string attribute;
				attribute = null;
				attribute = reader.GetAttribute("id");
				if(attribute != null)
				{
					writer.WriteAttributeString("id", attribute);
				}
				attribute = reader.GetAttribute("lang");
				if(attribute != null)
				{
					attribute = attribute.Replace("-", " ");
					writer.WriteAttributeString("language", attribute);
				}
				attribute = reader.GetAttribute("dir");
				if(attribute != null)
				{
					writer.WriteAttributeString("dir", attribute);
				}
				attribute = reader.GetAttribute("xml:lang");
				if(attribute != null)
				{
					writer.WriteAttributeString("xml:lang", attribute);
				}
				// Width is kept out of the style and CSS copies so that it is written once below,
				// possibly rewritten.
				System.Collections.ArrayList excluded;
				excluded = new System.Collections.ArrayList();
				excluded.Add("width");
				attribute = reader.GetAttribute("style");
				if(attribute != null)
				{
					new StyleAttribute(writer, attribute, excluded);
				}
				HtmlElementHelpers.CopyCssAttributes(reader, writer, excluded);
				string width;
				width = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "width");
				if(width == null)
				{
					width = HtmlElementHelpers.GetAttributeValue(reader, writer, "width");
				}
				// Inside a float a percentage width becomes an expression on the page width: "50%"
				// turns into "50*0.01*" followed by writer.PageWidth. Any other width, or any
				// width outside a float, is written unchanged, and a div with no width gets no
				// width attribute.
				if(floatValue != null || clearValue != null)
				{
					if(width != null && width.IndexOf("%") != -1)
					{
						try
						{
							width = width.Replace("%", "") + "*0.01*" + writer.PageWidth;
							writer.WriteAttributeString("width", width);
						}
						catch
						{
							// If anything in the rewrite throws, the catch writes width as it
							// holds at that point.
							writer.WriteAttributeString("width", width);
						}
					}
					else
					{
						if(width != null)
						{
							writer.WriteAttributeString("width", width);
						}
					}
				}
				else
				{
					if(width != null)
					{
						writer.WriteAttributeString("width", width);
					}
				}
				// Written before the inner fo:block starts so that they land on the container.
				if(useContainer)
				{
					writer.WriteAttributeString("overflow", "visible");
					writer.WriteAttributeString("top", "100%");
				}
				if(useContainer)
				{
					writer.WriteStartElement("fo:block");
				}
			}
			// Both expressions are taken before the children are read and are used only in the
			// caption step after the loop.
			string indent = writer.GetIndentExpression(reader);
			string blockWidth = writer.GetBlockWidthExpression(reader);
			// Hidden content goes to this writer, which shares the main writer's contexts, so
			// child converters still consume their nodes while the main output stays untouched.
			System.IO.StringWriter hiddenOutput = new System.IO.StringWriter();
			FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);
			// Stays empty unless a visible table child sets it; a later table overwrites the value
			// from an earlier one.
			string caption = "";
			System.Collections.ArrayList children = new System.Collections.ArrayList();
			// This entry is in the list before any child name, so every converter called below
			// receives a children list that already holds it.
			children.Add("Contain width");
			// MoveToElement returns from any attribute node to the element, where IsEmptyElement
			// is meaningful; an empty div skips the loop but still goes through the caption step
			// and closes its wrappers.
			reader.MoveToElement();
			if(!reader.IsEmptyElement)
			{
				writer.LoadStylesheets(reader);
				writer.GetLineNumber(reader);
				// Nested divs consume their own closing tags through the recursive call, so the
				// first div end tag this loop sees belongs to this div.
				while(reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.ToLower().Equals("div")))
				{
					writer.PageNumber = writer.GetLineNumber(reader);
					writer.Anchor = reader.Name;
					// ReadString leaves the reader on the next markup node; the checks that follow
					// are separate ifs, so that node is handled in this same pass.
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
					// Entity references are decoded by name and wrapped in an inline that
					// preserves line feeds.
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
					// Needed because ReadString may have stopped on the closing div tag, which the
					// next Read would otherwise pass.
					if(reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("div"))
					{
						break;
					}
					// The switch keys on the lower-cased local name alone. A tag not listed is not
					// consumed, so the tag itself is dropped while its text and any listed
					// descendants are still handled by this loop.
					switch (reader.LocalName.ToLower())
					{
						case "abbr" :
						{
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
						}

						case "acronym" :
						{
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
						}

						case "br" :
						{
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
						}

						case "cite" :
						{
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
						}

						case "code" :
						{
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
						}

						case "dfn" :
						{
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
						}

						case "em" :
						{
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
						}

						case "kbd" :
						{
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
						}

						case "q" :
						{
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
						}

						case "samp" :
						{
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
						}

						case "span" :
						{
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
						}

						case "strong" :
						{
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
						}

						case "var" :
						{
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
						}

						case "b" :
						{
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
						}

						case "big" :
						{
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
						}

						case "i" :
						{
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
						}

						case "small" :
						{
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
						}

						case "sub" :
						{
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
						}

						case "sup" :
						{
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
						}

						case "tt" :
						{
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
						}

						case "del" :
						{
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
						}

						case "ins" :
						{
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
						}

						case "bdo" :
						{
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
						}

						case "img" :
						{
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
						}

						case "a" :
						{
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
						}

						case "p" :
						{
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
						}

						case "pre" :
						{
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
						}

						case "div" :
						{
							if(!hidden)
							{
								// The recursive call takes this level's children as its siblings
								// and reads through the nested div's closing tag; it also sets
								// writer.Caption, which this level does not read back.
								RenderBlock(reader, writer, children);
								children.Add("div");
							}
							else
							{
								RenderBlock(reader, hiddenWriter, children);
							}
							break;
						}

						case "blockquote" :
						{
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
						}

						case "address" :
						{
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
						}

						case "hr" :
						{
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
						}

						case "table" :
						{
							if(!hidden)
							{
								TableConverter.ConvertElement(reader, writer, children);
								// The caption is read right after the table converter returns, so
								// only visible tables feed it and the last one wins.
								caption = writer.Caption;
								children.Add("table");
							}
							else
							{
								TableConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						}

						case "h1" :
						{
							if(!hidden)
							{
								// The six heading levels share one writer method, with the level
								// passed as its tag name.
								BlockElementWriter.WriteBlockElement(reader, writer, "h1", children);
								children.Add("h1");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children);
							}
							break;
						}

						case "h2" :
						{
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
						}

						case "h3" :
						{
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
						}

						case "h4" :
						{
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
						}

						case "h5" :
						{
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
						}

						case "h6" :
						{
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
						}

						case "ol" :
						{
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
						}

						case "ul" :
						{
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
						}

						case "dl" :
						{
							if(!hidden)
							{
								// DefinitionListConverter reads up to its own closing dl tag, so
								// the div loop resumes after the list.
								DefinitionListConverter.RenderDefinitionList(reader, writer, children);
								children.Add("dl");
							}
							else
							{
								DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
							}
							break;
						}

						case "li" :
						{
							if(!hidden)
							{
								// A stray li has no enclosing list, so it gets its own
								// fo:list-block; the hidden path writes it without that wrapper.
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
						}

						case "input" :
						{
							if(!hidden)
							{
								bool browseButton = false;
								InputConverter.Convert(reader, writer, ref browseButton);
								// When the flag comes back set, a grey "Browse..." inline with an
								// outset border follows the control.
								if(browseButton)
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
						}

						case "object" :
						{
							if(!hidden)
							{
								ObjectWriter.WriteObject(reader, writer, children);
								children.Add("object");
							}
							else
							{
								ObjectWriter.WriteObject(reader, hiddenWriter, children);
							}
							break;
						}

						case "embed" :
						{
							if(!hidden)
							{
								ImageConverter2.ConvertElement(reader, writer, children);
								children.Add("embed");
							}
							else
							{
								ImageConverter2.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						}

						case "script" :
						{
							if(!hidden)
							{
								// ScriptConverter takes no sibling list; the script name is still
								// recorded for later siblings.
								ScriptConverter.ConvertScript(reader, writer);
								children.Add("script");
							}
							else
							{
								ScriptConverter.ConvertScript(reader, hiddenWriter);
							}
							break;
						}

						case "font" :
						{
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
						}

						case "form" :
						{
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
						}

						case "label" :
						{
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
						}

						case "textarea" :
						{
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
				}
				// Runs only when children were read.
				writer.ResetState();
			}
			// With no table caption the indent stands alone; otherwise a non-empty indent is
			// appended, so "12cm" and "1em" give "12cm + 1em". If both are empty the value stays
			// empty.
			if(caption == "")
			{
				caption = indent;
			}
			else if(indent != "")
			{
				caption = caption + " + " + indent;
			}
			// The result is published on the writer passed in, including a hidden writer when this
			// div was reached through a hidden parent.
			writer.Caption = writer.GetMinimumLength(blockWidth, caption);
			// Ends are written in the reverse of the opening order: first the inline, block or
			// inner block, then the container, then the fo:float.
			if(display != "none")
			{
				writer.WriteEndElement();
			}
			if(useContainer)
			{
				writer.WriteEndElement();
			}
			if(floatValue != null || clearValue != null)
			{
				writer.WriteEndElement();
			}
			writer.PopElement();
		}
	}
}
