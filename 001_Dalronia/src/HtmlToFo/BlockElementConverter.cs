/*
 * Converts one HTML element to XSL-FO and consumes the reader up to the closing strong tag. It
 * first decides the element's display: an inline style value wins, and otherwise
 * HtmlElementHelpers supplies it. A block or list-item display opens fo:block, or
 * fo:block-container with an inner fo:block. A none display opens nothing and hides the content,
 * and any other value, including no value, opens fo:inline. Each child node is then dispatched by
 * name to a converter, either on the real writer or on a throwaway writer when hidden. The method
 * then closes what it opened and pops the element pushed at entry.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Dalronia.Css;
using Dalronia.Core;

namespace Dalronia.HtmlToFo
{
	internal class BlockElementConverter
	{
		public BlockElementConverter()
		{
		}
		
		/// <summary>
		/// Expects the reader on the start tag. Nested strong elements recurse through the "strong"
		/// case below, and each recursion consumes its own end tag.
		/// </summary>
		public static void Convert(XmlReader reader, FoXmlWriter writer, ArrayList stack)
		{
			writer.PushElement(reader.Name);
			bool isBlock = false;
			bool isHidden = false;

			string style = null;
			// A display value from the inline style attribute takes priority, so the helper is
			// asked only when the style attribute sets none.
			style = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");

			if (style == null)
			{
				style = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
			}

			// A hidden element writes no start element of its own, and its children are still read
			// so the reader moves past them.
			if (style == "none")
			{
				isHidden = true;
			}

			// A list-item display is treated the same as block.
			if (style == "block" || style == "list-item")
			{
				if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
				{
					isBlock = true;
				}
				if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
				{
					isBlock = true;
				}

				// Either check is enough to choose a block-container. The container then gets an
				// inner fo:block at the end of this branch, so two end elements are needed at the
				// end of the method.
				if (isBlock)
				{
					writer.WriteStartElement("fo:block-container");
				}
				else
				{
					writer.WriteStartElement("fo:block");
				}

				string id = null;
				id = reader.GetAttribute("id");
				if (id != null) {writer.WriteAttributeString("id", id);}

				string language = null;
				language = reader.GetAttribute("lang");
				if (language != null) 
				{
					// A lang of "en-US" is written as language "en US".
					language = language.Replace("-", " ");
					writer.WriteAttributeString("language", language);
				}

				string dir = null;
				dir = reader.GetAttribute("dir");
				if (dir != null) {writer.WriteAttributeString("dir", dir);}

				string xml_lang = null;
				xml_lang = reader.GetAttribute("xml:lang");
				if (xml_lang != null) {writer.WriteAttributeString("xml:lang", xml_lang);}

				string style_attr = null;
				style_attr = reader.GetAttribute("style");
				if (style_attr != null) 
				{
					StyleAttribute style_trans = new StyleAttribute(writer, style_attr);
				}

				HtmlElementHelpers.CopyCssAttributes(reader, writer);

				// These fixed font attributes are written on every visible element, after the
				// attributes copied from CSS.
				writer.WriteAttributeString("font-family", "Times Roman");
				writer.WriteAttributeString("font-weight", "bold");

				// The container's attributes must be written before the inner fo:block starts,
				// because an XmlWriter closes the attribute list of an element when a child
				// element begins.
				if (isBlock)
				{
					writer.WriteAttributeString("overflow", "visible");
					writer.WriteAttributeString("top", "100%");
				}

				// заворачиваем контент в блок //
				if (isBlock)
				{
					writer.WriteStartElement("fo:block");
				}

			}
			else if (style != "none")
			{
				writer.WriteStartElement("fo:inline");

				string id = null;
				id = reader.GetAttribute("id");
				if (id != null) {writer.WriteAttributeString("id", id);}

				string language = null;
				language = reader.GetAttribute("lang");
				if (language != null)
				{
					language = language.Replace("-", " ");
					writer.WriteAttributeString("language", language);
				}

				string dir = null;
				dir = reader.GetAttribute("dir");
				if (dir != null) {writer.WriteAttributeString("dir", dir);}

				string xml_lang = null;
				xml_lang = reader.GetAttribute("xml:lang");
				if (xml_lang != null) {writer.WriteAttributeString("xml:lang", xml_lang);}

				string style_attr = null;
				style_attr = reader.GetAttribute("style");
				if (style_attr != null) 
				{
					StyleAttribute style_trans = new StyleAttribute(writer, style_attr);
				}

				HtmlElementHelpers.CopyCssAttributes(reader, writer);

				writer.WriteAttributeString("font-family", "Times Roman");
				writer.WriteAttributeString("font-weight", "bold");
			}

			// Hidden content goes to atf, which shares the writer's conversion and render contexts
			// but writes into textout. This method never reads textout, so hidden content advances
			// the reader without reaching the output.
			StringWriter textout = new StringWriter();
			FoXmlWriter atf = new FoXmlWriter(textout, writer.ConversionContext, writer.RenderContext);

			// Holds the names of the children written to the real writer, and each child converter
			// receives it. Hidden children are never added.
			ArrayList sub_stack = new ArrayList();

			// Moves the reader back from any attribute to the element node, because IsEmptyElement
			// describes only the element node.
			reader.MoveToElement();
			// An empty element such as <strong/> has no children and no end tag, so the loop is
			// skipped and only the closing steps run.
			if (!reader.IsEmptyElement) 
			{
				// только если НЕ пустой элемент //
			
				writer.LoadStylesheets(reader);
				writer.GetLineNumber(reader);

				XmlNodeType type;

				// The loop stops at the end of input or at a strong end tag, compared
				// case-insensitively. A nested strong never stops it, because the recursive call
				// has already consumed that inner end tag.
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.ToLower().Equals("strong")))
				{
					// Records the current reader position and node name on the writer for every
					// node visited.
					writer.PageNumber = writer.GetLineNumber(reader);
					writer.Anchor = reader.Name;

					if (XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType)
					{
						if (!isHidden)
						{
							// ReadString leaves the reader on the node after the text. The checks
							// below therefore see that next node, which can be a child element to
							// dispatch or the closing strong tag.
							writer.WriteString(reader.ReadString());
							sub_stack.Add("text");
						}
						else // isHidden = true
						{
							atf.WriteString(reader.ReadString());
						}
					}

					// An entity reference is decoded by HtmlEntityDecoder and written inside an
					// fo:inline with linefeed-treatment preserve.
					if (XmlNodeType.EntityReference == reader.NodeType)
					{
						if (!isHidden)
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("linefeed-treatment", "preserve");
							writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							writer.WriteEndElement();
							sub_stack.Add("text");
						}
						else
						{
							atf.WriteStartElement("fo:inline");
							atf.WriteAttributeString("linefeed-treatment", "preserve");
							atf.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							atf.WriteEndElement();
						}
					}

					type = reader.NodeType;

					// Needed because a ReadString above can stop on the closing strong tag after
					// the loop condition was already checked. Without this break the loop would
					// read past the element.
					if (type == XmlNodeType.EndElement 
						&& reader.LocalName.ToLower().Equals("strong")) break;

					// Each case sends the child to atf when hidden, or to the writer when visible,
					// and records only visible children in sub_stack. Names not listed here are
					// skipped, but their text children are still written by the text branch on
					// later passes.
					switch(reader.LocalName.ToLower())
					{
						case "abbr":
							if (isHidden) {ElementConverter.ConvertElement(reader, atf, sub_stack);} else {ElementConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("abbr");}
							break;

						case "acronym":
							if (isHidden) {ElementConverter2.ConvertElement(reader, atf, sub_stack);} else {ElementConverter2.ConvertElement(reader, writer, sub_stack); sub_stack.Add("acronym");}
							break;

						case "br":
							if (isHidden) {BrConverter.Convert(reader, atf, sub_stack);} else {BrConverter.Convert(reader, writer, sub_stack); sub_stack.Add("br");}
							break;
            
						case "cite":
							if (isHidden) {CiteConverter.WriteCite(reader, atf, sub_stack);} else {CiteConverter.WriteCite(reader, writer, sub_stack); sub_stack.Add("cite");}
							break;

						case "code":
							if (isHidden) {ElementConverter3.Convert(reader, atf, sub_stack);} else {ElementConverter3.Convert(reader, writer, sub_stack); sub_stack.Add("code");}
							break;

						case "dfn":
							if (isHidden) {FoElementWriter.WriteElement(reader, atf, sub_stack);} else {FoElementWriter.WriteElement(reader, writer, sub_stack); sub_stack.Add("dfn");}
							break;

						case "em":
							if (isHidden) {InlineTextConverter.ConvertElement(reader, atf, sub_stack);} else {InlineTextConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("em");}
							break;

						case "kbd":
							if (isHidden) {KbdElement.ConvertKbd(reader, atf, sub_stack);} else {KbdElement.ConvertKbd(reader, writer, sub_stack); sub_stack.Add("kbd");}
							break;

						case "q":
							if (isHidden) {HtmlToFoConverter.ConvertElement(reader, atf, sub_stack);} else {HtmlToFoConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("q");}
							break;

						case "samp":
							if (isHidden) {ElementConverter4.ConvertElement(reader, atf, sub_stack);} else {ElementConverter4.ConvertElement(reader, writer, sub_stack); sub_stack.Add("samp");}
							break;

						case "span":
							if (isHidden) {StyledElementConverter.ConvertElement(reader, atf, sub_stack);} else {StyledElementConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("span");}
							break;

						case "strong":
							// Recurses into this same method, which reads the nested element
							// through its own closing strong tag.
							if (isHidden) {Convert(reader, atf, sub_stack);} else {Convert(reader, writer, sub_stack); sub_stack.Add("strong");}
							break;

						case "var":
							if (isHidden) {ElementConverter5.Convert(reader, atf, sub_stack);} else {ElementConverter5.Convert(reader, writer, sub_stack); sub_stack.Add("var");}
							break;

						case "b":
							if (isHidden) {BoldElementConverter.ConvertElement(reader, atf, sub_stack);} else {BoldElementConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("b");}
							break;

						case "big":
							if (isHidden) {ElementConverter6.ConvertElement(reader, atf, sub_stack);} else {ElementConverter6.ConvertElement(reader, writer, sub_stack); sub_stack.Add("big");}
							break;

						case "i":
							if (isHidden) {BlockElementConverter2.Convert(reader, atf, sub_stack);} else {BlockElementConverter2.Convert(reader, writer, sub_stack); sub_stack.Add("i");}
							break;

						case "small":
							if (isHidden) {SmallElement.Convert(reader, atf, sub_stack);} else {SmallElement.Convert(reader, writer, sub_stack); sub_stack.Add("small");}
							break;

						case "sub":
							if (isHidden) {SubscriptConverter.ConvertElement(reader, atf, sub_stack);} else {SubscriptConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("sub");}
							break;

						case "sup":
							if (isHidden) {SuperscriptConverter.ConvertElement(reader, atf, sub_stack);} else {SuperscriptConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("sup");}
							break;

						case "tt":
							if (isHidden) {TeletypeConverter.RenderTeletype(reader, atf, sub_stack);} else {TeletypeConverter.RenderTeletype(reader, writer, sub_stack); sub_stack.Add("tt");}
							break;

						case "del":
							if (isHidden) {DelElementConverter.ConvertDelElement(reader, atf, sub_stack);} else {DelElementConverter.ConvertDelElement(reader, writer, sub_stack); sub_stack.Add("del");}
							break;

						case "ins":
							if (isHidden) {InsConverter.ConvertInlineElement(reader, atf, sub_stack);} else {InsConverter.ConvertInlineElement(reader, writer, sub_stack); sub_stack.Add("ins");}
							break;

						case "bdo":
							if (isHidden) {BdoConverter.ConvertBdo(reader, atf, sub_stack);} else {BdoConverter.ConvertBdo(reader, writer, sub_stack); sub_stack.Add("bdo");}
							break;

						case "img":
							if (isHidden) {ImageConverter.Convert(reader, atf, sub_stack);} else {ImageConverter.Convert(reader, writer, sub_stack); sub_stack.Add("img");}
							break;

						case "a":
							if (isHidden) {AnchorConverter.Convert(reader, atf, sub_stack);} else {AnchorConverter.Convert(reader, writer, sub_stack); sub_stack.Add("a");}
							break;

						case "p":
							if (isHidden) {ParagraphHandler.Convert(reader, atf, sub_stack);} else {ParagraphHandler.Convert(reader, writer, sub_stack); sub_stack.Add("p");}
							break;

						case "pre":
							if (isHidden) {BlockConverter.ConvertElement(reader, atf, sub_stack);} else {BlockConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("pre");}
							break;

						case "div":
							if (isHidden) {DivConverter.RenderBlock(reader, atf, sub_stack);} else {DivConverter.RenderBlock(reader, writer, sub_stack); sub_stack.Add("div");}
							break;

						case "blockquote":
							if (isHidden) {BlockConverter2.ConvertBlock(reader, atf, sub_stack);} else {BlockConverter2.ConvertBlock(reader, writer, sub_stack); sub_stack.Add("blockquote");}
							break;

						case "address":
							if (isHidden) {AddressConverter.ConvertElement(reader, atf, sub_stack);} else {AddressConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("address");}
							break;

						case "hr":
							if (isHidden) {HorizontalRuleWriter.WriteHorizontalRule(reader, atf, sub_stack);} else {HorizontalRuleWriter.WriteHorizontalRule(reader, writer, sub_stack); sub_stack.Add("hr");}
							break;

						case "table":
							if (isHidden) {TableConverter.ConvertElement(reader, atf, sub_stack);} else {TableConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("table");}
							break;

						case "h1":
							// The six heading cases share one writer, which receives the tag name
							// as an argument.
							if (isHidden) {BlockElementWriter.WriteBlockElement(reader, atf, "h1", sub_stack);} else {BlockElementWriter.WriteBlockElement(reader, writer, "h1", sub_stack); sub_stack.Add("h1");}
							break;

						case "h2":
							if (isHidden) {BlockElementWriter.WriteBlockElement(reader, atf, "h2", sub_stack);} else {BlockElementWriter.WriteBlockElement(reader, writer, "h2", sub_stack); sub_stack.Add("h2");}
							break;

						case "h3":
							if (isHidden) {BlockElementWriter.WriteBlockElement(reader, atf, "h3", sub_stack);} else {BlockElementWriter.WriteBlockElement(reader, writer, "h3", sub_stack); sub_stack.Add("h3");}
							break;

						case "h4":
							if (isHidden) {BlockElementWriter.WriteBlockElement(reader, atf, "h4", sub_stack);} else {BlockElementWriter.WriteBlockElement(reader, writer, "h4", sub_stack); sub_stack.Add("h4");}
							break;

						case "h5":
							if (isHidden) {BlockElementWriter.WriteBlockElement(reader, atf, "h5", sub_stack);} else {BlockElementWriter.WriteBlockElement(reader, writer, "h5", sub_stack); sub_stack.Add("h5");}
							break;

						case "h6":
							if (isHidden) {BlockElementWriter.WriteBlockElement(reader, atf, "h6", sub_stack);} else {BlockElementWriter.WriteBlockElement(reader, writer, "h6", sub_stack); sub_stack.Add("h6");}
							break;

						case "ol":
							if (isHidden) {OrderedListHandler.Convert(reader, atf, sub_stack);} else {OrderedListHandler.Convert(reader, writer, sub_stack); sub_stack.Add("ol");}
							break;

						case "ul":
							if (isHidden) {UnorderedListConverter.RenderUnorderedList(reader, atf, sub_stack);} else {UnorderedListConverter.RenderUnorderedList(reader, writer, sub_stack); sub_stack.Add("ul");}
							break;

						case "dl":
							if (isHidden) {DefinitionListConverter.RenderDefinitionList(reader, atf, sub_stack);} else {DefinitionListConverter.RenderDefinitionList(reader, writer, sub_stack); sub_stack.Add("dl");}
							break;

						case "li":
							if (isHidden)
							{
								ListItemWriter.WriteListItem(reader, atf, true, 0, sub_stack);
							}
							else
							{
								// A visible li found here has no enclosing list, so it gets its
								// own fo:list-block around a single item.
								writer.WriteStartElement("fo:list-block");
								ListItemWriter.WriteListItem(reader, writer, true, 0, sub_stack);
								writer.WriteEndElement();
								sub_stack.Add("li");
							}
							break;

						case "script":
							// The script converter takes no sub_stack.
							if (isHidden) {ScriptConverter.ConvertScript(reader, atf);} else {ScriptConverter.ConvertScript(reader, writer); sub_stack.Add("script");}
							break;

						case "font":
							if (isHidden) {FontConverter.Convert(reader, atf, sub_stack);} else {FontConverter.Convert(reader, writer, sub_stack); sub_stack.Add("font");}
							break;

						case "form":
							if (isHidden) {HtmlElementConverter.ConvertElement(reader, atf, sub_stack);} else {HtmlElementConverter.ConvertElement(reader, writer, sub_stack); sub_stack.Add("form");}
							break;

						case "label":
							if (isHidden) {LabelElement.ConvertLabel(reader, atf, sub_stack);} else {LabelElement.ConvertLabel(reader, writer, sub_stack); sub_stack.Add("label");}
							break;

						case "input":
							if (!isHidden)
							{
								bool r_flag = false;

								// InputConverter sets r_flag through the ref parameter. When it is
								// true, a grey "Browse..." inline with an outset border is written
								// right after the input.
								InputConverter.Convert(reader, writer, ref r_flag);

								if (r_flag == true)
								{
									writer.WriteStartElement("fo:inline");
									writer.WriteAttributeString("margin-left", "2pt");
									writer.WriteAttributeString("margin-right", "2pt");
									writer.WriteAttributeString("background", "lightgrey");
									writer.WriteAttributeString("border", "1pt lightgrey outset");
									writer.WriteString("Browse...");
									writer.WriteEndElement();
								}
								sub_stack.Add("input");
							}
							else
							{
								bool flag = false;

								// A hidden input writes only to atf, so its flag is ignored and no
								// button is written.
								InputConverter.Convert(reader, atf, ref flag);
							}
							break;

						case "textarea":
							if (isHidden) {TextAreaConverter.Convert(reader, atf, sub_stack);} else {TextAreaConverter.Convert(reader, writer, sub_stack); sub_stack.Add("textarea");}
							break;

					}
		
				}

				writer.ResetState();

			} // только если НЕ пустой элемент //

			// Closes the fo:block or fo:inline opened above, which is the inner fo:block when a
			// container was used. A hidden element opened nothing, so nothing is closed.
			if (style != "none")
			{
				writer.WriteEndElement();
			}

			// Closes the fo:block-container. The inner fo:block was closed first, which keeps the
			// output nested correctly.
			if (isBlock)
			{
				writer.WriteEndElement();
			}

			// Balances the PushElement at entry on every path, since the method has no early
			// return.
			writer.PopElement();
		}
	}
}
