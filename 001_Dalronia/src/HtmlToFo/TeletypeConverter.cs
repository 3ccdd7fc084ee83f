/*
 * Converts an HTML tt element into an fo:inline, copying id, lang, dir, style and CSS attributes,
 * then dispatching each child until the matching </tt>. Unlike the table converters, its switch
 * covers nearly every inline and block element, including headings, lists, tables, forms and
 * nested tt. Each of these is handed to its own converter along with the local list of sibling
 * kinds seen so far. Text is written straight into the inline, and entity references are decoded
 * into inlines that preserve linefeeds. Each child's kind is added to the list only after its
 * converter returns, so a converter sees only earlier siblings.
 */
using System;
using System.Xml;
using System.Collections;

namespace Dalronia.HtmlToFo
{
	internal class TeletypeConverter
	{
		public TeletypeConverter()
		{
		}
		public static void RenderTeletype(XmlReader r, FoXmlWriter w, ArrayList curent_table_stack)
		{
			w.PushElement(r.Name);
			w.WriteStartElement("fo:inline");

			string currentElement = null;
			
			currentElement = r.GetAttribute("id");
			if(currentElement != null)
			{
				w.WriteAttributeString("id", currentElement);
			}

			currentElement = r.GetAttribute("lang");
			if(currentElement != null)
			{
				// Hyphens in the language tag become spaces, so "pt-BR" is written as "pt BR".
				currentElement = currentElement.Replace("-", " ");
				w.WriteAttributeString("language", currentElement);
			}

			currentElement = r.GetAttribute("dir");
			if(currentElement != null)
			{
				w.WriteAttributeString("dir", currentElement);
			}

			currentElement = r.GetAttribute("style");
			if (currentElement != null)
			{
				new StyleAttribute(w, currentElement);
			}

			HtmlElementHelpers.CopyCssAttributes(r, w);

			ArrayList tt_stack = new ArrayList();

			// Returns the reader from any attribute to the element, so a self-closing <tt/> is
			// seen as empty and yields an fo:inline with only its attributes.
			r.MoveToElement();
			if (!r.IsEmptyElement)
			{
				w.LoadStylesheets(r);
				w.GetLineNumber(r);

				while (r.Read())
				{
					// The loop ends at the first </tt> it reads. Nested tt elements never reach
					// this test because the recursive call below consumes them.
					if (r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("tt")) break;
					w.PageNumber = w.GetLineNumber(r);
					w.Anchor = r.Name;

					if (XmlNodeType.CDATA == r.NodeType || XmlNodeType.Text == r.NodeType)
					{
						// Text goes straight into the inline with no block around it. ReadString
						// moves the reader to the next non-text node, which is why the end-tag
						// test is repeated below before the switch.
						w.WriteString(r.ReadString());
						tt_stack.Add("text");
					}

					if (XmlNodeType.EntityReference == r.NodeType)
					{
						// Entity names are decoded to their text and kept in a nested inline whose
						// linefeed-treatment is preserve.
						w.WriteStartElement("fo:inline");
						w.WriteAttributeString("linefeed-treatment", "preserve");
						w.WriteString(HtmlEntityDecoder.DecodeEntities(r.Name));
						w.WriteEndElement();
						tt_stack.Add("text");
					}

					if (r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("tt"))
					{
						break;
					}

					// The switch also runs right after text or an entity, on whatever node the
					// reader is then on. If that node is a start element, such as a <b> directly
					// following text, it is converted in the same pass.
					switch (r.LocalName.ToLower())
					{
						case "abbr":
							ElementConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("abbr");
							break;
						case "acronym":
							ElementConverter2.ConvertElement(r, w, tt_stack);
							tt_stack.Add("acronym");
							break;
						case "br":
							BrConverter.Convert(r, w, tt_stack);
							tt_stack.Add("br");
							break;
						case "cite":
							CiteConverter.WriteCite(r, w, tt_stack);
							tt_stack.Add("cite");
							break;
						case "code":
							ElementConverter3.Convert(r, w, tt_stack);
							tt_stack.Add("code");
							break;
						case "dfn":
							FoElementWriter.WriteElement(r, w, tt_stack);
							tt_stack.Add("dfn");
							break;
						case "em":
							InlineTextConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("em");
							break;
						case "kbd":
							KbdElement.ConvertKbd(r, w, tt_stack);
							tt_stack.Add("kbd");
							break;
						case "q":
							HtmlToFoConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("q");
							break;
						case "samp":
							ElementConverter4.ConvertElement(r, w, tt_stack);
							tt_stack.Add("samp");
							break;
						case "span":
							StyledElementConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("span");
							break;
						case "strong":
							BlockElementConverter.Convert(r, w, tt_stack);
							tt_stack.Add("strong");
							break;
						case "var":
							ElementConverter5.Convert(r, w, tt_stack);
							tt_stack.Add("var");
							break;
						case "b":
							BoldElementConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("b");
							break;
						case "big":
							ElementConverter6.ConvertElement(r, w, tt_stack);
							tt_stack.Add("big");
							break;
						case "i":
							BlockElementConverter2.Convert(r, w, tt_stack);
							tt_stack.Add("i");
							break;
						case "small":
							SmallElement.Convert(r, w, tt_stack);
							tt_stack.Add("small");
							break;
						case "sub":
							SubscriptConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("sub");
							break;
						case "sup":
							SuperscriptConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("sup");
							break;
						case "tt":
							// A nested tt recurses into this method. The inner call reads through
							// its own </tt>, so this loop resumes after it rather than stopping at
							// the inner end tag.
							RenderTeletype(r, w, tt_stack);
							tt_stack.Add("tt");
							break;
						case "del":
							DelElementConverter.ConvertDelElement(r, w, tt_stack);
							tt_stack.Add("del");
							break;
						case "ins":
							InsConverter.ConvertInlineElement(r, w, tt_stack);
							tt_stack.Add("ins");
							break;
						case "bdo":
							BdoConverter.ConvertBdo(r, w, tt_stack);
							tt_stack.Add("bdo");
							break;
						case "img":
							ImageConverter.Convert(r, w, tt_stack);
							tt_stack.Add("img");
							break;
						case "a":
							AnchorConverter.Convert(r, w, tt_stack);
							tt_stack.Add("a");
							break;
						case "p":
							ParagraphHandler.Convert(r, w, tt_stack);
							tt_stack.Add("p");
							break;
						case "pre":
							BlockConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("pre");
							break;
						case "div":
							DivConverter.RenderBlock(r, w, tt_stack);
							tt_stack.Add("div");
							break;
						case "blockquote":
							BlockConverter2.ConvertBlock(r, w, tt_stack);
							tt_stack.Add("blockquote");
							break;
						case "address":
							AddressConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("address");
							break;
						case "hr":
							HorizontalRuleWriter.WriteHorizontalRule(r, w, tt_stack);
							tt_stack.Add("hr");
							break;
						case "table":
							TableConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("table");
							break;
						case "h1":
							// All headings share one writer, which gets the tag name, so a single
							// method covers h1 through h6.
							BlockElementWriter.WriteBlockElement(r, w, "h1", tt_stack);
							tt_stack.Add("h1");
							break;
						case "h2":
							BlockElementWriter.WriteBlockElement(r, w, "h2", tt_stack);
							tt_stack.Add("h2");
							break;
						case "h3":
							BlockElementWriter.WriteBlockElement(r, w, "h3", tt_stack);
							tt_stack.Add("h3");
							break;
						case "h4":
							BlockElementWriter.WriteBlockElement(r, w, "h4", tt_stack);
							tt_stack.Add("h4");
							break;
						case "h5":
							BlockElementWriter.WriteBlockElement(r, w, "h5", tt_stack);
							tt_stack.Add("h5");
							break;
						case "h6":
							BlockElementWriter.WriteBlockElement(r, w, "h6", tt_stack);
							tt_stack.Add("h6");
							break;
						case "ol":
							OrderedListHandler.Convert(r, w, tt_stack);
							tt_stack.Add("ol");
							break;
						case "ul":
							UnorderedListConverter.RenderUnorderedList(r, w, tt_stack);
							tt_stack.Add("ul");
							break;
						case "dl":
							DefinitionListConverter.RenderDefinitionList(r, w, tt_stack);
							tt_stack.Add("dl");
							break;
						case "li":
							// An li found outside any list is wrapped in its own fo:list-block, so
							// what ListItemWriter writes is enclosed in a list-block.
							w.WriteStartElement("fo:list-block");
							ListItemWriter.WriteListItem(r, w, true, 0, tt_stack);
							w.WriteEndElement();
							tt_stack.Add("li");
							break;
						case "script":
							ScriptConverter.ConvertScript(r, w);
							tt_stack.Add("script");
							break;
						case "font":
							FontConverter.Convert(r, w, tt_stack);
							tt_stack.Add("font");
							break;
						case "form":
							HtmlElementConverter.ConvertElement(r, w, tt_stack);
							tt_stack.Add("form");
							break;
						case "label":
							LabelElement.ConvertLabel(r, w, tt_stack);
							tt_stack.Add("label");
							break;
						case "input":
							// InputConverter sets isSubmit through ref. When it comes back true, a
							// grey outset inline reading "Browse..." with 2pt side margins is
							// written after the input.
							bool isSubmit = false;
							InputConverter.Convert(r, w, ref isSubmit);
							if(isSubmit)
							{
								w.WriteStartElement("fo:inline");
								w.WriteAttributeString("margin-left", "2pt");
								w.WriteAttributeString("margin-right", "2pt");
								w.WriteAttributeString("background", "lightgrey");
								w.WriteAttributeString("border", "1pt lightgrey outset");
								w.WriteString("Browse...");
								w.WriteEndElement();
							}
							tt_stack.Add("input");
							break;
						case "textarea":
							TextAreaConverter.Convert(r, w, tt_stack);
							tt_stack.Add("textarea");
							break;
						default:
							break;
					}
				}
				// ResetState runs only for non-empty elements, after the children are processed
				// and before the inline is closed.
				w.ResetState();
			}

			w.WriteEndElement();
			w.PopElement();
		}
	}
}
