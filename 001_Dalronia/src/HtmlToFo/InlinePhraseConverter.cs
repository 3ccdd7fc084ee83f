/*
 * Converts one HTML inline phrase element into XSL-FO and puts a single fixed FO property on the
 * wrapper, such as baseline-shift sub or font-style italic. Convert takes display from the inline
 * style, or from GetAttributeValue when the style gives none. For block or list-item it opens an
 * fo:block, inside an fo:block-container when the style needs one; for none it opens nothing; for
 * anything else it opens an fo:inline. It then walks the children up to the matching end tag,
 * sends each known element to its own converter and records the visible ones by tag name in a
 * shared list. SubscriptConverter and CiteConverter are thin entry points that supply the tag name
 * and the property.
 */
namespace Dalronia.HtmlToFo
{
	using sc = System.Collections;
	using x = System.Xml;
	using io = System.IO;

	/// <summary>
	/// An inline phrase element (sub, cite) converted as SuperscriptConverter converts sup: into an
	/// fo:block, fo:block-container or fo:inline that carries the one FO property the element
	/// stands for, with its children converted inside it. When display is none, no wrapper is
	/// opened and the children go to a scratch writer, so hidden content is consumed from the
	/// reader but never reaches the output.
	/// </summary>
	internal class InlinePhraseConverter
	{
		/// <summary>
		/// Expects the reader on the element's start tag and tagName in lower case, because end
		/// tags are matched against the lower-cased LocalName. On return the reader sits on that
		/// end tag, or still on the start tag when the element is empty. propertyName and
		/// propertyValue are written on the outer wrapper after every copied attribute.
		/// </summary>
		public static void Convert(x::XmlReader reader, FoXmlWriter writer, sc::ArrayList siblings, string tagName, string propertyName, string propertyValue)
		{
			// Paired with the PopElement call at the end of the method.
			writer.PushElement(reader.Name);
			bool useContainer=false;
			bool hidden=false;
			// A display in the inline style wins. GetAttributeValue is consulted only when the
			// style has no display, and a null result from both falls to the fo:inline branch
			// below.
			string display=StyleAttribute.GetAttribute(reader.GetAttribute("style"),"display");
			if(display==null){
				display=HtmlElementHelpers.GetAttributeValue(reader,writer,"display");
			}
			// Hidden opens no wrapper. The children are still read, so the reader ends past them,
			// but their output goes to the scratch writer created below and is dropped.
			if(display=="none"){
				hidden=true;
			}
			string blockValue,inlineValue;
			// list-item is treated as a plain block, and no list structure is produced here.
			if(display=="block"||display=="list-item"){
				// Either check alone switches to a block-container, so the container is used when
				// the style needs one, when it has overflow, or both.
				if(StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"),reader,writer)){
					useContainer=true;
				}
				if(StyleAttribute.HasOverflow(reader.GetAttribute("style"),reader,writer)){
					useContainer=true;
				}
				if(useContainer){
					writer.WriteStartElement("fo:block-container");
				}
				else{
					writer.WriteStartElement("fo:block");
				}
				blockValue=null;
				blockValue=reader.GetAttribute("id");
				if(blockValue!=null){
					writer.WriteAttributeString("id",blockValue);
				}
				blockValue=reader.GetAttribute("lang");
				if(blockValue!=null){
					// Hyphens become spaces before language is written, so lang en-US is written
					// as language en US; xml:lang below is copied unchanged.
					blockValue=blockValue.Replace("-"," ");
					writer.WriteAttributeString("language",blockValue);
				}
				blockValue=reader.GetAttribute("dir");
				if(blockValue!=null){
					writer.WriteAttributeString("dir",blockValue);
				}
				blockValue=reader.GetAttribute("xml:lang");
				if(blockValue!=null){
					writer.WriteAttributeString("xml:lang",blockValue);
				}
				blockValue=reader.GetAttribute("style");
				if(blockValue!=null){
					new StyleAttribute(writer,blockValue);
				}
				HtmlElementHelpers.CopyCssAttributes(reader,writer);
				// For a container this goes on the fo:block-container and not on the inner
				// fo:block opened below; for sub it writes baseline-shift sub.
				writer.WriteAttributeString(propertyName,propertyValue);
				if(useContainer){
					writer.WriteAttributeString("overflow","visible");
					writer.WriteAttributeString("top","100%");
				}
				// XSL-FO allows only block-level children in fo:block-container, so an inner
				// fo:block holds the content. At the end of the method it is closed first, then
				// the container.
				if(useContainer){
					writer.WriteStartElement("fo:block");
				}
			}
			else if(display!="none"){
				writer.WriteStartElement("fo:inline");
				inlineValue=null;
				inlineValue=reader.GetAttribute("id");
				if(inlineValue!=null){
					writer.WriteAttributeString("id",inlineValue);
				}
				inlineValue=reader.GetAttribute("lang");
				if(inlineValue!=null){
					inlineValue=inlineValue.Replace("-"," ");
					writer.WriteAttributeString("language",inlineValue);
				}
				inlineValue=reader.GetAttribute("dir");
				if(inlineValue!=null){
					writer.WriteAttributeString("dir",inlineValue);
				}
				inlineValue=reader.GetAttribute("xml:lang");
				if(inlineValue!=null){
					writer.WriteAttributeString("xml:lang",inlineValue);
				}
				inlineValue=reader.GetAttribute("style");
				if(inlineValue!=null){
					new StyleAttribute(writer,inlineValue);
				}
				HtmlElementHelpers.CopyCssAttributes(reader,writer);
				writer.WriteAttributeString(propertyName,propertyValue);
			}
			// Created on every call but written only when hidden. Its text is never read back,
			// which is how hidden content is discarded. It is built with writer's
			// ConversionContext and RenderContext.
			io::StringWriter hiddenOutput=new io::StringWriter();
			FoXmlWriter hiddenWriter=new FoXmlWriter(hiddenOutput,writer.ConversionContext,writer.RenderContext);
			// Records in order the tag names of visible children, with text for text runs and
			// entities; hidden children are never added.
			sc::ArrayList children=new sc::ArrayList();
			reader.MoveToElement();
			// An empty element has no children and no end tag, so the loop and ResetState are
			// skipped, but the wrappers opened above are still closed.
			if(!reader.IsEmptyElement){
				writer.LoadStylesheets(reader);
				writer.GetLineNumber(reader);
				// Stops at the end tag whose lower-cased local name equals tagName, or at end of
				// input. A nested element of the same name goes to its own converter; for sub and
				// cite that converter runs this same loop up to its own end tag, so the outer loop
				// does not stop early.
				while(reader.Read()&&(reader.NodeType!=x::XmlNodeType.EndElement||!reader.LocalName.ToLower().Equals(tagName))){
					writer.PageNumber=writer.GetLineNumber(reader);
					writer.Anchor=reader.Name;
					// ReadString leaves the reader on the next markup node. The entity, end-tag
					// and switch checks below therefore run on that node in this same iteration,
					// which is why they are separate ifs and not else branches.
					if(x::XmlNodeType.CDATA==reader.NodeType||x::XmlNodeType.Text==reader.NodeType){
						if(!hidden){
							writer.WriteString(reader.ReadString());
							children.Add("text");
						}
						else{
							hiddenWriter.WriteString(reader.ReadString());
						}
					}
					// An entity reference is decoded from its name and wrapped in an inline that
					// preserves linefeeds, and it is counted as text in the children list.
					if(x::XmlNodeType.EntityReference==reader.NodeType){
						if(!hidden){
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("linefeed-treatment","preserve");
							writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							writer.WriteEndElement();
							children.Add("text");
						}
						else{
							hiddenWriter.WriteStartElement("fo:inline");
							hiddenWriter.WriteAttributeString("linefeed-treatment","preserve");
							hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							hiddenWriter.WriteEndElement();
						}
					}
					// Needed besides the loop condition, because ReadString can move the reader
					// onto the closing tag within this iteration.
					if(reader.NodeType==x::XmlNodeType.EndElement&&reader.LocalName.ToLower().Equals(tagName)){
						break;
					}
					// Each case calls its converter with the scratch writer when hidden and with
					// writer otherwise, and only the visible branch records the tag.
					switch(reader.LocalName.ToLower()){
						case "abbr":if(hidden){
							ElementConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						ElementConverter.ConvertElement(reader,writer,children);
						children.Add("abbr");
						continue;
						case "acronym":if(hidden){
							ElementConverter2.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						ElementConverter2.ConvertElement(reader,writer,children);
						children.Add("acronym");
						continue;
						case "br":if(hidden){
							BrConverter.Convert(reader,hiddenWriter,children);
							continue;
						}
						BrConverter.Convert(reader,writer,children);
						children.Add("br");
						continue;
						case "cite":if(hidden){
							CiteConverter.WriteCite(reader,hiddenWriter,children);
							continue;
						}
						CiteConverter.WriteCite(reader,writer,children);
						children.Add("cite");
						continue;
						case "code":if(hidden){
							ElementConverter3.Convert(reader,hiddenWriter,children);
							continue;
						}
						ElementConverter3.Convert(reader,writer,children);
						children.Add("code");
						continue;
						case "dfn":if(hidden){
							FoElementWriter.WriteElement(reader,hiddenWriter,children);
							continue;
						}
						FoElementWriter.WriteElement(reader,writer,children);
						children.Add("dfn");
						continue;
						case "em":if(hidden){
							InlineTextConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						InlineTextConverter.ConvertElement(reader,writer,children);
						children.Add("em");
						continue;
						case "kbd":if(hidden){
							KbdElement.ConvertKbd(reader,hiddenWriter,children);
							continue;
						}
						KbdElement.ConvertKbd(reader,writer,children);
						children.Add("kbd");
						continue;
						case "q":if(hidden){
							HtmlToFoConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						HtmlToFoConverter.ConvertElement(reader,writer,children);
						children.Add("q");
						continue;
						case "samp":if(hidden){
							ElementConverter4.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						ElementConverter4.ConvertElement(reader,writer,children);
						children.Add("samp");
						continue;
						case "span":if(hidden){
							StyledElementConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						StyledElementConverter.ConvertElement(reader,writer,children);
						children.Add("span");
						continue;
						case "strong":if(hidden){
							BlockElementConverter.Convert(reader,hiddenWriter,children);
							continue;
						}
						BlockElementConverter.Convert(reader,writer,children);
						children.Add("strong");
						continue;
						case "var":if(hidden){
							ElementConverter5.Convert(reader,hiddenWriter,children);
							continue;
						}
						ElementConverter5.Convert(reader,writer,children);
						children.Add("var");
						continue;
						case "b":if(hidden){
							BoldElementConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						BoldElementConverter.ConvertElement(reader,writer,children);
						children.Add("b");
						continue;
						case "big":if(hidden){
							ElementConverter6.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						ElementConverter6.ConvertElement(reader,writer,children);
						children.Add("big");
						continue;
						case "i":if(hidden){
							BlockElementConverter2.Convert(reader,hiddenWriter,children);
							continue;
						}
						BlockElementConverter2.Convert(reader,writer,children);
						children.Add("i");
						continue;
						case "small":if(hidden){
							SmallElement.Convert(reader,hiddenWriter,children);
							continue;
						}
						SmallElement.Convert(reader,writer,children);
						children.Add("small");
						continue;
						case "sub":if(hidden){
							SubscriptConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						SubscriptConverter.ConvertElement(reader,writer,children);
						children.Add("sub");
						continue;
						case "sup":if(hidden){
							SuperscriptConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						SuperscriptConverter.ConvertElement(reader,writer,children);
						children.Add("sup");
						continue;
						case "tt":if(hidden){
							TeletypeConverter.RenderTeletype(reader,hiddenWriter,children);
							continue;
						}
						TeletypeConverter.RenderTeletype(reader,writer,children);
						children.Add("tt");
						continue;
						case "del":if(hidden){
							DelElementConverter.ConvertDelElement(reader,hiddenWriter,children);
							continue;
						}
						DelElementConverter.ConvertDelElement(reader,writer,children);
						children.Add("del");
						continue;
						case "ins":if(hidden){
							InsConverter.ConvertInlineElement(reader,hiddenWriter,children);
							continue;
						}
						InsConverter.ConvertInlineElement(reader,writer,children);
						children.Add("ins");
						continue;
						case "bdo":if(hidden){
							BdoConverter.ConvertBdo(reader,hiddenWriter,children);
							continue;
						}
						BdoConverter.ConvertBdo(reader,writer,children);
						children.Add("bdo");
						continue;
						case "img":if(hidden){
							ImageConverter.Convert(reader,hiddenWriter,children);
							continue;
						}
						ImageConverter.Convert(reader,writer,children);
						children.Add("img");
						continue;
						case "a":if(hidden){
							AnchorConverter.Convert(reader,hiddenWriter,children);
							continue;
						}
						AnchorConverter.Convert(reader,writer,children);
						children.Add("a");
						continue;
						case "p":if(hidden){
							ParagraphHandler.Convert(reader,hiddenWriter,children);
							continue;
						}
						ParagraphHandler.Convert(reader,writer,children);
						children.Add("p");
						continue;
						case "pre":if(hidden){
							BlockConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						BlockConverter.ConvertElement(reader,writer,children);
						children.Add("pre");
						continue;
						case "div":if(hidden){
							DivConverter.RenderBlock(reader,hiddenWriter,children);
							continue;
						}
						DivConverter.RenderBlock(reader,writer,children);
						children.Add("div");
						continue;
						case "blockquote":if(hidden){
							BlockConverter2.ConvertBlock(reader,hiddenWriter,children);
							continue;
						}
						BlockConverter2.ConvertBlock(reader,writer,children);
						children.Add("blockquote");
						continue;
						case "address":if(hidden){
							AddressConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						AddressConverter.ConvertElement(reader,writer,children);
						children.Add("address");
						continue;
						case "hr":if(hidden){
							HorizontalRuleWriter.WriteHorizontalRule(reader,hiddenWriter,children);
							continue;
						}
						HorizontalRuleWriter.WriteHorizontalRule(reader,writer,children);
						children.Add("hr");
						continue;
						case "table":if(hidden){
							TableConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						TableConverter.ConvertElement(reader,writer,children);
						children.Add("table");
						continue;
						case "h1":if(hidden){
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h1",children);
							continue;
						}
						BlockElementWriter.WriteBlockElement(reader,writer,"h1",children);
						children.Add("h1");
						continue;
						case "h2":if(hidden){
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h2",children);
							continue;
						}
						BlockElementWriter.WriteBlockElement(reader,writer,"h2",children);
						children.Add("h2");
						continue;
						case "h3":if(hidden){
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h3",children);
							continue;
						}
						BlockElementWriter.WriteBlockElement(reader,writer,"h3",children);
						children.Add("h3");
						continue;
						case "h4":if(hidden){
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h4",children);
							continue;
						}
						BlockElementWriter.WriteBlockElement(reader,writer,"h4",children);
						children.Add("h4");
						continue;
						case "h5":if(hidden){
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h5",children);
							continue;
						}
						BlockElementWriter.WriteBlockElement(reader,writer,"h5",children);
						children.Add("h5");
						continue;
						case "h6":if(hidden){
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h6",children);
							continue;
						}
						BlockElementWriter.WriteBlockElement(reader,writer,"h6",children);
						children.Add("h6");
						continue;
						case "ol":if(hidden){
							OrderedListHandler.Convert(reader,hiddenWriter,children);
							continue;
						}
						OrderedListHandler.Convert(reader,writer,children);
						children.Add("ol");
						continue;
						case "ul":if(hidden){
							UnorderedListConverter.RenderUnorderedList(reader,hiddenWriter,children);
							continue;
						}
						UnorderedListConverter.RenderUnorderedList(reader,writer,children);
						children.Add("ul");
						continue;
						case "dl":if(hidden){
							DefinitionListConverter.RenderDefinitionList(reader,hiddenWriter,children);
							continue;
						}
						DefinitionListConverter.RenderDefinitionList(reader,writer,children);
						children.Add("dl");
						continue;
						case "li":if(hidden){
							// In XSL-FO fo:list-item may appear only inside fo:list-block, so the
							// visible branch wraps a stray li in a one-item list. The hidden
							// branch skips the wrapper because its output is discarded.
							ListItemWriter.WriteListItem(reader,hiddenWriter,true,0,children);
							continue;
						}
						writer.WriteStartElement("fo:list-block");
						ListItemWriter.WriteListItem(reader,writer,true,0,children);
						writer.WriteEndElement();
						children.Add("li");
						continue;
						case "script":if(hidden){
							ScriptConverter.ConvertScript(reader,hiddenWriter);
							continue;
						}
						ScriptConverter.ConvertScript(reader,writer);
						children.Add("script");
						continue;
						case "font":if(hidden){
							FontConverter.Convert(reader,hiddenWriter,children);
							continue;
						}
						FontConverter.Convert(reader,writer,children);
						children.Add("font");
						continue;
						case "form":if(hidden){
							HtmlElementConverter.ConvertElement(reader,hiddenWriter,children);
							continue;
						}
						HtmlElementConverter.ConvertElement(reader,writer,children);
						children.Add("form");
						continue;
						case "label":if(hidden){
							LabelElement.ConvertLabel(reader,hiddenWriter,children);
							continue;
						}
						LabelElement.ConvertLabel(reader,writer,children);
						children.Add("label");
						continue;
						case "input":if(hidden){
							// InputConverter reports through the ref flag whether it wrote a file
							// input, and only then is a button-like Browse... inline added after
							// it. The hidden branch uses its own flag and adds nothing.
							bool hiddenFileInput=false;
							InputConverter.Convert(reader,hiddenWriter,ref hiddenFileInput);
							continue;
						}
						bool fileInput;
						fileInput=false;
						InputConverter.Convert(reader,writer,ref fileInput);
						if(fileInput){
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("margin-left","2pt");
							writer.WriteAttributeString("margin-right","2pt");
							writer.WriteAttributeString("background","lightgrey");
							writer.WriteAttributeString("border","1pt lightgrey outset");
							writer.WriteString("Browse...");
							writer.WriteEndElement();
						}
						children.Add("input");
						continue;
						case "textarea":if(hidden){
							TextAreaConverter.Convert(reader,hiddenWriter,children);
							continue;
						}
						TextAreaConverter.Convert(reader,writer,children);
						children.Add("textarea");
						continue;
						// Unknown elements get no wrapper, but the next Read descends into them,
						// so their text and known descendants are still converted by this loop.
						default:continue;
					}
				}
				writer.ResetState();
			}
			// Closes the fo:inline, or the fo:block, which is the inner block when a container is
			// used. A hidden element opened nothing here and closes nothing.
			if(display!="none"){
				writer.WriteEndElement();
			}
			// Then the fo:block-container is closed, keeping the nesting opened above.
			if(useContainer){
				writer.WriteEndElement();
			}
			writer.PopElement();
		}
	}

	/// <summary>
	/// Converts a sub element: baseline-shift sub, as sup gets baseline-shift super.
	/// </summary>
	internal class SubscriptConverter
	{
		/// <summary>
		/// Passes sub as the tag name, so the shared loop ends at the closing sub tag, and writes
		/// baseline-shift sub on the wrapper.
		/// </summary>
		public static void ConvertElement(x::XmlReader reader, FoXmlWriter writer, sc::ArrayList siblings)
		{
			InlinePhraseConverter.Convert(reader, writer, siblings, "sub", "baseline-shift", "sub");
		}
	}

	/// <summary>
	/// Converts a cite element in italics, the rendering HTML gives cite.
	/// </summary>
	internal class CiteConverter
	{
		/// <summary>
		/// Passes cite as the tag name, so the shared loop ends at the closing cite tag, and
		/// forwards siblings unchanged.
		/// </summary>
		public static void WriteCite(x::XmlReader reader, FoXmlWriter writer, sc::ArrayList siblings)
		{
			InlinePhraseConverter.Convert(reader, writer, siblings, "cite", "font-style", "italic");
		}
	}
}
