/*
 * Converts an HTML paragraph from an XmlReader into XSL-FO on an FoXmlWriter, dispatching each
 * supported child element to its converter and recursing into Convert for a nested <p>. The
 * resolved display value picks one of three shapes. "inline" opens a fo:inline. "none" opens
 * nothing and sends every child to a separate writer over a StringWriter, so the reader still
 * skips the subtree while w receives nothing. Any other value, including no value, opens a
 * fo:block, wrapped in a fo:block-container when the style calls for one. After the loop reaches
 * </p>, the one or two opened elements are closed and the element stack is popped.
 */
namespace Dalronia.HtmlToFo
{
	using System;
	using System.Xml;
	using System.IO;
	using System.Text;
	using System.Collections;

	internal class ParagraphHandler {
		public ParagraphHandler(){}
		//@Description:Translates HTML <P> tag to its XSL:FO equivalent.
		public static void Convert(XmlReader r , FoXmlWriter w , ArrayList childs) {
			// PushElement is matched by PopElement at the end, and no path returns early between
			// them, so the push is undone on every path that does not throw.
			w.PushElement(r.Name);
			
			bool isdivblock = false;
			string style , sattr;
			bool isnone = false;
			// display comes from the inline style first and falls back to the helper lookup only
			// when the style has none. If both give nothing it stays null, which is neither
			// "inline" nor "none" and so takes the block branch.
			string display = StyleAttribute.GetAttribute(r.GetAttribute("style") , "display");
			
			if(display == null){
				display = HtmlElementHelpers.GetAttributeValue(r , w , "display");
			}

			if(display == "none")
				isnone = true;
			
			// The inline branch skips the container and overflow checks, so an inline paragraph
			// never gets a fo:block-container and is closed by a single WriteEndElement.
			if(display == "inline"){

				w.WriteStartElement("fo:inline");
			
				sattr = null;
				// HTML align is copied to FO text-align unchanged, e.g. align="center" becomes
				// text-align="center".
				sattr = r.GetAttribute("align");
				if(sattr != null)
					w.WriteAttributeString("text-align" , sattr);
			
				sattr = r.GetAttribute("id");
				if(sattr != null)
					w.WriteAttributeString("id" , sattr);
			
				sattr = r.GetAttribute("lang");
				if(sattr != null){
					// Hyphens become spaces, so lang="en-US" is written as language="en US".
					sattr = sattr.Replace("-" , " ");
					w.WriteAttributeString("language" , sattr);
				}	
			
				sattr = r.GetAttribute("dir");
				if(sattr != null)
					w.WriteAttributeString("dir" , sattr);
				
				sattr = r.GetAttribute("xml:lang");
				if(sattr != null)
					w.WriteAttributeString("xml:lang" , sattr);
			
				sattr = r.GetAttribute("style");
				if(sattr != null){
					new StyleAttribute(w , sattr);
				}

				HtmlElementHelpers.CopyCssAttributes(r , w);
				// Spacing here receives the parent's childs list, while the ordered list handler
				// passes true.
				HtmlElementHelpers.WriteSpacing(w , childs);
			
			}

			else if(display != "none"){
				style = r.GetAttribute("style");
			
				// Both checks run and either one alone sets isdivblock.
				if(StyleAttribute.NeedsBlockContainer(style , r , w) == true)
					isdivblock = true;
			
				if(StyleAttribute.HasOverflow(style , r , w) == true)
					isdivblock = true;
			
				// With a container, the attributes written below go onto fo:block-container, and
				// the inner fo:block opened later carries none of them.
				if(isdivblock == true)
					w.WriteStartElement("fo:block-container");
				else
					w.WriteStartElement("fo:block");
			
				sattr = null;
				sattr = r.GetAttribute("align");
				if(sattr != null)
					w.WriteAttributeString("text-align" , sattr);
			
				sattr = r.GetAttribute("id");
				if(sattr != null)
					w.WriteAttributeString("id" , sattr);
			
				sattr = r.GetAttribute("lang");
				if(sattr != null){
					sattr = sattr.Replace("-" , " ");
					w.WriteAttributeString("language" , sattr);
				}	
			
				sattr = r.GetAttribute("dir");
				if(sattr != null)
					w.WriteAttributeString("dir" , sattr);
			
				sattr = r.GetAttribute("xml:lang");
				if(sattr != null)
					w.WriteAttributeString("xml:lang" , sattr);
			
				sattr = r.GetAttribute("style");
				if(sattr != null){
					new StyleAttribute(w , sattr);
				}

				HtmlElementHelpers.CopyCssAttributes(r , w);
				HtmlElementHelpers.WriteSpacing(w , childs);
			
				// These belong to the container, so they are written before the inner fo:block is
				// opened at the next step.
				if(isdivblock == true){
					w.WriteAttributeString("overflow" , "visible");
					w.WriteAttributeString("top" , "100%");
				}

				if(isdivblock == true)
					w.WriteStartElement("fo:block");
			}
			
			// nestedW shares w's ConversionContext and RenderContext but writes into its own
			// StringWriter. Hidden children are converted into it so the reader advances past them
			// while w receives none of their output.
			StringWriter sw = new StringWriter();
			FoXmlWriter nestedW = new FoXmlWriter(sw , w.ConversionContext , w.RenderContext) ;
			
			// Lists, in order, "text" or the tag name of every child written to visible output,
			// and is handed to each child converter. Hidden children are never added.
			ArrayList childsli = new ArrayList();
			// Returns the reader to the <p> element itself so that IsEmptyElement below is tested
			// on the element, not on an attribute.
			r.MoveToElement();

			// An empty <p/> has no children and no end tag to read, so the loop is skipped and
			// only the wrapper is opened and closed.
			if(!r.IsEmptyElement){

				w.LoadStylesheets(r);
				w.GetLineNumber(r);
				
				// Stops at the first </p> seen here. A nested <p> is handled by the recursive call
				// in its case, which stops on its own </p>. The outer Read then moves past it, so
				// the outer loop carries on to the parent's closing tag.
				while(r.Read() && !(r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("p")) ){
				
					// PageNumber and Anchor are refreshed from the current node before it is
					// handled, so they follow the node being converted.
					w.PageNumber = w.GetLineNumber(r);
					w.Anchor = r.Name;
		
					// ReadString gathers the text and leaves the reader on the next markup node,
					// which can be the closing </p> or a child start tag. The code below then
					// handles that node in the same pass.
					if(XmlNodeType.CDATA == r.NodeType || XmlNodeType.Text == r.NodeType){
						if(isnone == false){
							w.WriteString(r.ReadString());
							childsli.Add("text");
						}
						else {
							nestedW.WriteString(r.ReadString());
						}
					}
					// An entity reference is decoded from its name and placed in a fo:inline with
					// linefeed-treatment="preserve", so line breaks in the decoded text are kept
					// in layout.
					if(XmlNodeType.EntityReference == r.NodeType){
						if(isnone == false){
							w.WriteStartElement("fo:inline");
							w.WriteAttributeString("linefeed-treatment" , "preserve");
							w.WriteString(HtmlEntityDecoder.DecodeEntities(r.Name));
							w.WriteEndElement();
							childsli.Add("text");
						}
						else {
							nestedW.WriteStartElement("fo:inline");
							nestedW.WriteAttributeString("linefeed-treatment" , "preserve");
							nestedW.WriteString(HtmlEntityDecoder.DecodeEntities(r.Name));
							nestedW.WriteEndElement();
						}
					}
					
					// Catches a </p> reached by ReadString above, which the while condition has
					// not yet seen.
					if(r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("p"))
						break;

					// Names are compared lower-cased, so <EM> and <em> take the same case. Names
					// with no case here, such as the empty name of a text node, are skipped.
					switch(r.LocalName.ToLower()){
						case "abbr":
							if(isnone == false){
								ElementConverter.ConvertElement(r , w , childsli);
								childsli.Add("abbr");
							}
							else ElementConverter.ConvertElement(r , nestedW , childsli);
							break;
						case "acronym":
							if(isnone == false){
								ElementConverter2.ConvertElement(r , w , childsli);
								childsli.Add("acronym");
							}
							else ElementConverter2.ConvertElement(r , nestedW , childsli);
							break;
						case "br":
							if(isnone == false){
								BrConverter.Convert(r , w , childsli);
								childsli.Add("br");
							}
							else BrConverter.Convert(r , nestedW , childsli);
							break;
						case "cite":
							if(isnone == false){
								CiteConverter.WriteCite(r , w , childsli);
								childsli.Add("cite");
							}
							else CiteConverter.WriteCite(r , nestedW , childsli);
							break;
						case "code":
							if(isnone == false){
								ElementConverter3.Convert(r , w , childsli);
								childsli.Add("code");
							}
							else ElementConverter3.Convert(r , nestedW , childsli);
							break;
						case "dfn":
							if(isnone == false){
								FoElementWriter.WriteElement(r , w , childsli);
								childsli.Add("dfn");
							}
							else FoElementWriter.WriteElement(r , nestedW , childsli);
							break;
						case "em":
							if(isnone == false){
								InlineTextConverter.ConvertElement(r , w , childsli);
								childsli.Add("em");
							}
							else InlineTextConverter.ConvertElement(r , nestedW , childsli);
							break;
						case "kbd":
							if(isnone == false){
								KbdElement.ConvertKbd(r , w , childsli);
								childsli.Add("kbd");
							}
							else KbdElement.ConvertKbd(r , nestedW , childsli);
							break;
						case "q":
							if(isnone == false){
								HtmlToFoConverter.ConvertElement(r , w , childsli);
								childsli.Add("q");
							}
							else HtmlToFoConverter.ConvertElement(r , nestedW , childsli);
							break;
						case "samp":
							if(isnone == false){
								ElementConverter4.ConvertElement(r , w , childsli);
								childsli.Add("samp");
							}
							else ElementConverter4.ConvertElement(r , nestedW , childsli);
							break;
						case "span":
							if(isnone == false){
								StyledElementConverter.ConvertElement(r , w , childsli);
								childsli.Add("span");
							}
							else StyledElementConverter.ConvertElement(r , nestedW , childsli);
							break;
						case "strong":
							if(isnone == false){
								BlockElementConverter.Convert(r , w , childsli);
								childsli.Add("strong");
							}
							else BlockElementConverter.Convert(r , nestedW , childsli);
							break;
						case "var":
							if(isnone == false){
								ElementConverter5.Convert(r , w , childsli);
								childsli.Add("var");
							}
							else ElementConverter5.Convert(r , nestedW , childsli);
							break;
						case "b":
							if(isnone == false){
								BoldElementConverter.ConvertElement(r , w , childsli);
								childsli.Add("b");
							}
							else BoldElementConverter.ConvertElement(r , nestedW , childsli);
							break;
						case "big":
							if(isnone == false){
								ElementConverter6.ConvertElement(r , w , childsli);
								childsli.Add("big");
							}
							else ElementConverter6.ConvertElement(r , nestedW , childsli);
							break;
						case "i":
							if(isnone == false){
								BlockElementConverter2.Convert(r , w , childsli);
								childsli.Add("i");
							}
							else BlockElementConverter2.Convert(r , nestedW , childsli);
							break;
						case "small":
							if(isnone == false){
								SmallElement.Convert(r , w , childsli);
								childsli.Add("small");
							}
							else SmallElement.Convert(r , nestedW , childsli);
							break;
						case "sub":
							if(isnone == false){
								SubscriptConverter.ConvertElement(r , w , childsli);
								childsli.Add("sub");
							}
							else SubscriptConverter.ConvertElement(r , nestedW , childsli);
							break;
						case "sup":
							if(isnone == false){
								SuperscriptConverter.ConvertElement(r , w , childsli);
								childsli.Add("sup");
							}
							else SuperscriptConverter.ConvertElement(r , nestedW , childsli);
							break;
						case "tt":
							if(isnone == false){
								TeletypeConverter.RenderTeletype(r , w , childsli);
								childsli.Add("tt");
							}
							else TeletypeConverter.RenderTeletype(r , nestedW , childsli);
							break;
						case "del":
							if(isnone == false){
								DelElementConverter.ConvertDelElement(r , w , childsli);
								childsli.Add("del");
							}
							else DelElementConverter.ConvertDelElement(r , nestedW , childsli);
							break;
						case "ins":
							if(isnone == false){
								InsConverter.ConvertInlineElement(r , w , childsli);
								childsli.Add("ins");
							}
							else InsConverter.ConvertInlineElement(r , nestedW , childsli);
							break;
						case "bdo":
							if(isnone == false){
								BdoConverter.ConvertBdo(r , w , childsli);
								childsli.Add("bdo");
							}
							else BdoConverter.ConvertBdo(r , nestedW , childsli);
							break;
						case "img":
							if(isnone == false){
								ImageConverter.Convert(r , w , childsli);
								childsli.Add("img");
							}
							else ImageConverter.Convert(r , nestedW , childsli);
							break;
						case "a":
							if(isnone == false){
								AnchorConverter.Convert(r , w , childsli);
								childsli.Add("a");
							}
							else AnchorConverter.Convert(r , nestedW , childsli);
							break;
							
						// A nested paragraph recurses into this method. In a hidden paragraph it
						// is given nestedW, so all its output stays out of w whatever its own
						// display value is.
						case "p":
							if(isnone == false){
								Convert(r , w , childsli);
								childsli.Add("p");
							}
							else Convert(r , nestedW , childsli);
							break;
						case "pre":
							if(isnone == false){
								BlockConverter.ConvertElement(r , w , childsli);
								childsli.Add("pre");
							}
							else BlockConverter.ConvertElement(r , nestedW , childsli);
							break;
						case "div":
							if(isnone == false){
								DivConverter.RenderBlock(r , w , childsli);
								childsli.Add("div");
							}
							else DivConverter.RenderBlock(r , nestedW , childsli);
							break;
						case "blockquote":
							if(isnone == false){
								BlockConverter2.ConvertBlock(r , w , childsli);
								childsli.Add("blockquote");
							}
							else BlockConverter2.ConvertBlock(r , nestedW , childsli);
							break;
						case "address":
							if(isnone == false){
								AddressConverter.ConvertElement(r , w , childsli);
								childsli.Add("address");
							}
							else AddressConverter.ConvertElement(r , nestedW , childsli);
							break;
						case "hr":
							if(isnone == false){
								HorizontalRuleWriter.WriteHorizontalRule(r , w , childsli);
								childsli.Add("hr");
							}
							else HorizontalRuleWriter.WriteHorizontalRule(r , nestedW , childsli);
							break;
						case "table":
							if(isnone == false){
								TableConverter.ConvertElement(r , w , childsli);
								childsli.Add("table");
							}
							else TableConverter.ConvertElement(r , nestedW , childsli);
							break;
						// All six heading levels share one writer, which receives the level name
						// as an argument.
						case "h1":
							if(isnone == false){
								BlockElementWriter.WriteBlockElement(r , w , "h1" , childsli);
								childsli.Add("h1");
							}
							else BlockElementWriter.WriteBlockElement(r , nestedW , "h1" , childsli);
							break;
						case "h2":
							if(isnone == false){
								BlockElementWriter.WriteBlockElement(r , w , "h2" , childsli);
								childsli.Add("h2");
							}
							else BlockElementWriter.WriteBlockElement(r , nestedW , "h2" , childsli);
							break;
						case "h3":
							if(isnone == false){
								BlockElementWriter.WriteBlockElement(r , w , "h3" , childsli);
								childsli.Add("h3");
							}
							else BlockElementWriter.WriteBlockElement(r , nestedW , "h3" , childsli);
							break;
						case "h4":
							if(isnone == false){
								BlockElementWriter.WriteBlockElement(r , w , "h4" , childsli);
								childsli.Add("h4");
							}
							else BlockElementWriter.WriteBlockElement(r , nestedW , "h4" , childsli);
							break;
						case "h5":
							if(isnone == false){
								BlockElementWriter.WriteBlockElement(r , w , "h5" , childsli);
								childsli.Add("h5");
							}
							else BlockElementWriter.WriteBlockElement(r , nestedW , "h5" , childsli);
							break;
						case "h6":
							if(isnone == false){
								BlockElementWriter.WriteBlockElement(r , w , "h6" , childsli);
								childsli.Add("h6");
							}
							else BlockElementWriter.WriteBlockElement(r , nestedW , "h6" , childsli);
							break;
						case "ol":
							if(isnone == false){
								OrderedListHandler.Convert(r , w , childsli);
								childsli.Add("ol");
							}
							else OrderedListHandler.Convert(r , nestedW , childsli);
							break;
						case "ul":
							if(isnone == false){
								UnorderedListConverter.RenderUnorderedList(r , w , childsli);
								childsli.Add("ul");
							}
							else UnorderedListConverter.RenderUnorderedList(r , nestedW , childsli);
							break;
						case "dl":
							if(isnone == false){
								DefinitionListConverter.RenderDefinitionList(r , w , childsli);
								childsli.Add("dl");
							}
							else DefinitionListConverter.RenderDefinitionList(r , nestedW , childsli);
							break;
						case "li":
							// A lone <li> inside a paragraph is wrapped in its own fo:list-block
							// so it sits inside a list, and gets number 0 and the true flag
							// instead of a running number. In the hidden branch no wrapper is
							// written.
							if(isnone == false){
								w.WriteStartElement("fo:list-block");
								ListItemWriter.WriteListItem(r , w , true , 0 , childsli) ;//only one
								w.WriteEndElement();
								childsli.Add("li");
							}
							else ListItemWriter.WriteListItem(r , nestedW , true , 0 , childsli) ;
							break;
						case "script":
							if(isnone == false){
								ScriptConverter.ConvertScript(r , w );
								childsli.Add("script");
							}
							else ScriptConverter.ConvertScript(r , nestedW );
							break;
						case "font":
							if(isnone == false){
								FontConverter.Convert(r , w , childsli);childsli.Add("font");}
							else FontConverter.Convert(r , nestedW , childsli);
							break;
						case "form":
							if(isnone == false){
								HtmlElementConverter.ConvertElement(r , w , childsli);childsli.Add("form");}
							else HtmlElementConverter.ConvertElement(r , nestedW , childsli);
							break;
						case "label":
							if(isnone == false){
								LabelElement.ConvertLabel(r , w , childsli);childsli.Add("label");}
							else LabelElement.ConvertLabel(r , nestedW , childsli);
							break;
						case "input":
							if(isnone == false){
								bool writebrowse = false;
								InputConverter.Convert(r , w , ref writebrowse);
								// When InputConverter sets writebrowse, a grey bordered
								// "Browse..." inline with 2pt side margins is written right after
								// the input.
								if(writebrowse == true){//Browser button
									w.WriteStartElement("fo:inline");
									w.WriteAttributeString("margin-left" , "2pt");
									w.WriteAttributeString("margin-right" , "2pt");
									w.WriteAttributeString("background" , "lightgrey");
									w.WriteAttributeString("border" , "1pt lightgrey outset");
									w.WriteString("Browse...");
									w.WriteEndElement();
								}
								childsli.Add("input");}
							else {
								bool writebrowse = false;
								InputConverter.Convert(r , nestedW , ref writebrowse);
							}
							break;
						case "object":
							if(isnone == false){
								ObjectWriter.WriteObject(r , w , childsli );
								childsli.Add("object");}
							else ObjectWriter.WriteObject(r , nestedW , childsli );
							break;
						case "embed":
							if(isnone == false){
								ImageConverter2.ConvertElement(r , w , childsli );
								childsli.Add("embed");}
							else ImageConverter2.ConvertElement(r , nestedW , childsli );
							break;
						case "textarea":
							if(isnone == false){
								TextAreaConverter.Convert(r , w , childsli);
								childsli.Add("textarea");}
							else TextAreaConverter.Convert(r , nestedW , childsli);
							break;
					}
				}
				
				// Runs only after a non-empty paragraph's children have been read.
				w.ResetState();
			}
			
			// WriteEndElement closes the most recently opened element: first the inner fo:block,
			// then its fo:block-container. In the inline branch the single call closes fo:inline.
			if(display != "none"){
				w.WriteEndElement();

				if(isdivblock == true)
					w.WriteEndElement();
				
			}
			// Popped only after all output for this element, closing tags included, has been
			// written.
			w.PopElement();
		}
		
	}
}
