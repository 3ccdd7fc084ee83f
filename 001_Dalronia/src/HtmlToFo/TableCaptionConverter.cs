/*
 * Converts an HTML caption element, read from an XmlReader, into an XSL-FO fo:table-caption
 * written through FoXmlWriter. It first decides whether the caption is hidden, from the display
 * value in the style attribute or else from HtmlElementHelpers. For a visible caption it copies
 * align, id, lang, dir and style onto the new element. It then walks the caption's content and
 * hands each child element, by lowercase local name, to a matching converter. Hidden content goes
 * through the same converters but into a throwaway writer, so the reader still advances past it
 * while nothing reaches the real output.
 */
namespace   Dalronia.HtmlToFo
{
	using System;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Collections;
	
	
/// <summary>
/// Holds only the static ConvertCaption; the constructor does nothing and no instance state exists.
/// </summary>
internal class TableCaptionConverter {
	public TableCaptionConverter() {
	}
	/// <summary>
	/// Expects the reader on the caption start element. It leaves the reader on the caption's end
	/// tag, or at end of input. The writer is left balanced: the fo:table-caption opened here is
	/// closed before returning, and PushElement is matched by PopElement.
	/// </summary>
	public static void ConvertCaption(System.Xml.XmlReader reader, FoXmlWriter writer, System.Collections.ArrayList parents) {
		// Pushed with the raw reader name and popped at the very end, on both the visible and the
		// hidden path.
		writer.PushElement(reader.Name);
		bool     hidden  =  false;
		
		// Hide the caption if style="display:none"
		string   display  =  StyleAttribute.GetAttribute(reader.GetAttribute("style"),"display");
		// A display value inside the style attribute wins; the helper lookup runs only when style
		// has no display entry, e.g. style="color:red" gives null and falls through.
		if(display  ==  null)
			display  =  HtmlElementHelpers.GetAttributeValue(reader,writer,"display");
		// The comparison is exact and case-sensitive, so "None" or "none " does not hide the
		// caption.
		if(display  ==  "none")
			hidden  =  true;
		
		// Tests display again rather than hidden; the closing check near the end uses the same
		// condition, so the start and end of fo:table-caption stay paired.
		if(display  !=  "none")
		{
			writer.WriteStartElement("fo:table-caption");
			string  value  =  null;
			// The align value is copied verbatim, e.g. align="center" becomes text-align="center".
			value  =  reader.GetAttribute("align");
			if(value  !=  null)
				writer.WriteAttributeString("text-align",value);
			
			value  =  reader.GetAttribute("id");
			if(value  !=  null)
				writer.WriteAttributeString("id",value);
			
			value  =  reader.GetAttribute("lang");
			if(value  !=  null)
			{
				// Hyphens become spaces before the value is written as language, e.g. "en-US" is
				// written as "en US".
				value  =  value.Replace("-"," ");
				writer.WriteAttributeString("language",value);
			}
			
			value  =  reader.GetAttribute("dir");
			if(value  !=  null)
				writer.WriteAttributeString("dir",value);
			
			// The StyleAttribute object is not kept, so whatever it contributes comes from its
			// constructor acting on writer.
			value  =  reader.GetAttribute("style");
			if(value  !=  null)
				new StyleAttribute(writer,value);
			
			// All attribute writes happen in this block, before the loop below starts emitting
			// child content into the element.
			HtmlElementHelpers.CopyCssAttributes(reader,writer);
		}
		
		// Output of hidden children lands in this buffer, which is never read, so it is dropped.
		StringWriter   discardBuffer  =  new StringWriter();
		// Shares the real writer's ConversionContext and RenderContext, so converters run in the
		// same context whether or not their output is kept.
		FoXmlWriter    hiddenWriter   =  new FoXmlWriter(discardBuffer,writer.ConversionContext,writer.RenderContext);
		// Collects the names of visible children in document order and is passed to every
		// converter; hidden children are never added.
		ArrayList      children       =  new ArrayList();
		
		// IsEmptyElement is only meaningful on the element node itself, so the reader is returned
		// there from any attribute first.
		reader.MoveToElement();
		// An empty caption such as <caption/> has no content and no end tag, so entering the loop
		// would read past it into the table's next nodes.
		if (!reader.IsEmptyElement)
		{
			// Stylesheets are loaded only for non-empty captions, before any child is converted.
			writer.LoadStylesheets(reader);
			writer.GetLineNumber(reader);
			// Stops at the first caption end tag, matched case-insensitively through ToLower, or
			// when Read reports end of input.
			while(reader.Read()  &&  !(reader.NodeType  ==  XmlNodeType.EndElement  &&  reader.LocalName.ToLower().Equals("caption")))
			{
				// The current line number and node name are stored on the writer before each node
				// is handled, so converters called below can read them.
				writer.PageNumber  =  writer.GetLineNumber(reader);
				writer.Anchor  =  reader.Name;
				// ReadString consumes the text and leaves the reader on the following node, so the
				// checks below in this same pass apply to that next node. For "<caption>Total
				// <b>x</b></caption>", the text is written and the reader sits on <b>, which the
				// switch then dispatches.
				if(System.Xml.XmlNodeType.CDATA  ==  reader.NodeType  ||  System.Xml.XmlNodeType.Text  ==  reader.NodeType)
				{
					if(hidden  ==  false)
					{
						writer.WriteString(reader.ReadString());
						children.Add("text");
					}
					else
						hiddenWriter.WriteString(reader.ReadString());
				}
				// For an entity reference the reader's Name is the entity name; it is decoded and
				// wrapped in an fo:inline that preserves line feeds.
				if(System.Xml.XmlNodeType.EntityReference  ==  reader.NodeType)
				{
					if(hidden  ==  false)
					{
						writer.WriteStartElement("fo:inline");
						writer.WriteAttributeString("linefeed-treatment","preserve");
						writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
						writer.WriteEndElement();
						children.Add("text");
					}
					else
					{
						hiddenWriter.WriteStartElement("fo:inline");
						hiddenWriter.WriteAttributeString("linefeed-treatment","preserve");
						hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
						hiddenWriter.WriteEndElement();
					}
				}
				
				// Needed because ReadString can leave the reader on the caption end tag; without
				// this break, the while condition would call Read again and step past the end of
				// the caption.
				if(reader.NodeType  ==  XmlNodeType.EndElement  &&  reader.LocalName.ToLower().Equals("caption"))
					break;
				
				// Names not listed, and nodes such as whitespace or comments, fall through with
				// nothing written. For an unlisted element the loop simply reads on into its
				// content, so its text still appears. Each case runs the same converter either on
				// writer, then records the name, or on hiddenWriter with no record.
				switch(reader.LocalName.ToLower())
				{
					case "abbr" : 
						if(hidden  ==  false)
						{
							ElementConverter.ConvertElement(reader,writer,children);
							// The name is added only after the converter returns, so a converter
							// sees only earlier siblings in children.
							children.Add("abbr");
						}
						else
							ElementConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "acronym" : 
						if(hidden  ==  false)
						{
							ElementConverter2.ConvertElement(reader,writer,children);
							children.Add("acronym");
						}
						else
							ElementConverter2.ConvertElement(reader,hiddenWriter,children);
						break;
					case "br" : 
						if(hidden  ==  false)
						{
							BrConverter.Convert(reader,writer,children);
							children.Add("br");
						}
						else
							BrConverter.Convert(reader,hiddenWriter,children);
						break;
					case "cite" : 
						if(hidden  ==  false)
						{
							CiteConverter.WriteCite(reader,writer,children);
							children.Add("cite");
						}
						else
							CiteConverter.WriteCite(reader,hiddenWriter,children);
						break;
					case "code" : 
						if(hidden  ==  false)
						{
							ElementConverter3.Convert(reader,writer,children);
							children.Add("code");
						}
						else
							ElementConverter3.Convert(reader,hiddenWriter,children);
						break;
					case "dfn" : 
						if(hidden  ==  false)
						{
							FoElementWriter.WriteElement(reader,writer,children);
							children.Add("dfn");
						}
						else
							FoElementWriter.WriteElement(reader,hiddenWriter,children);
						break;
					case "em" : 
						if(hidden  ==  false)
						{
							InlineTextConverter.ConvertElement(reader,writer,children);
							children.Add("em");
						}
						else
							InlineTextConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "kbd" : 
						if(hidden  ==  false)
						{
							KbdElement.ConvertKbd(reader,writer,children);
							children.Add("kbd");
						}
						else
							KbdElement.ConvertKbd(reader,hiddenWriter,children);
						break;
					case "q" : 
						if(hidden  ==  false)
						{
							HtmlToFoConverter.ConvertElement(reader,writer,children);
							children.Add("q");
						}
						else
							HtmlToFoConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "samp" : 
						if(hidden  ==  false)
						{
							ElementConverter4.ConvertElement(reader,writer,children);
							children.Add("samp");
						}
						else
							ElementConverter4.ConvertElement(reader,hiddenWriter,children);
						break;
					case "span" : 
						if(hidden  ==  false)
						{
							StyledElementConverter.ConvertElement(reader,writer,children);
							children.Add("span");
						}
						else
							StyledElementConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "strong" : 
						if(hidden  ==  false)
						{
							BlockElementConverter.Convert(reader,writer,children);
							children.Add("strong");
						}
						else
							BlockElementConverter.Convert(reader,hiddenWriter,children);
						break;
					case "var" : 
						if(hidden  ==  false)
						{
							ElementConverter5.Convert(reader,writer,children);
							children.Add("var");
						}
						else
							ElementConverter5.Convert(reader,hiddenWriter,children);
						break;
					case "b" : 
						if(hidden  ==  false)
						{
							BoldElementConverter.ConvertElement(reader,writer,children);
							children.Add("b");
						}
						else
							BoldElementConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "big" : 
						if(hidden  ==  false)
						{
							ElementConverter6.ConvertElement(reader,writer,children);
							children.Add("big");
						}
						else
							ElementConverter6.ConvertElement(reader,hiddenWriter,children);
						break;
					case "i" : 
						if(hidden  ==  false)
						{
							BlockElementConverter2.Convert(reader,writer,children);
							children.Add("i");
						}
						else
							BlockElementConverter2.Convert(reader,hiddenWriter,children);
						break;
					case "small" : 
						if(hidden  ==  false)
						{
							SmallElement.Convert(reader,writer,children);
							children.Add("small");
						}
						else
							SmallElement.Convert(reader,hiddenWriter,children);
						break;
					case "sub" : 
						if(hidden  ==  false)
						{
							SubscriptConverter.ConvertElement(reader,writer,children);
							children.Add("sub");
						}
						else
							SubscriptConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "sup" : 
						if(hidden  ==  false)
						{
							SuperscriptConverter.ConvertElement(reader,writer,children);
							children.Add("sup");
						}
						else
							SuperscriptConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "tt" : 
						if(hidden  ==  false)
						{
							TeletypeConverter.RenderTeletype(reader,writer,children);
							children.Add("tt");
						}
						else
							TeletypeConverter.RenderTeletype(reader,hiddenWriter,children);
						break;
					case "del" : 
						if(hidden  ==  false)
						{
							DelElementConverter.ConvertDelElement(reader,writer,children);
							children.Add("del");
						}
						else
							DelElementConverter.ConvertDelElement(reader,hiddenWriter,children);
						break;
					case "ins" : 
						if(hidden  ==  false)
						{
							InsConverter.ConvertInlineElement(reader,writer,children);
							children.Add("ins");
						}
						else
							InsConverter.ConvertInlineElement(reader,hiddenWriter,children);
						break;
					case "bdo" : 
						if(hidden  ==  false)
						{
							BdoConverter.ConvertBdo(reader,writer,children);
							children.Add("bdo");
						}
						else
							BdoConverter.ConvertBdo(reader,hiddenWriter,children);
						break;
					case "img" : 
						if(hidden  ==  false)
						{
							ImageConverter.Convert(reader,writer,children);
							children.Add("img");
						}
						else
							ImageConverter.Convert(reader,hiddenWriter,children);
						break;
					case "a" : 
						if(hidden  ==  false)
						{
							AnchorConverter.Convert(reader,writer,children);
							children.Add("a");
						}
						else
							AnchorConverter.Convert(reader,hiddenWriter,children);
						break;
					case "p" : 
						if(hidden  ==  false)
						{
							ParagraphHandler.Convert(reader,writer,children);
							children.Add("p");
						}
						else
							ParagraphHandler.Convert(reader,hiddenWriter,children);
						break;
					case "pre" : 
						if(hidden  ==  false)
						{
							BlockConverter.ConvertElement(reader,writer,children);
							children.Add("pre");
						}
						else
							BlockConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "div" : 
						if(hidden  ==  false)
						{
							DivConverter.RenderBlock(reader,writer,children);
							children.Add("div");
						}
						else
							DivConverter.RenderBlock(reader,hiddenWriter,children);
						break;
					case "blockquote" : 
						if(hidden  ==  false)
						{
							BlockConverter2.ConvertBlock(reader,writer,children);
							children.Add("blockquote");
						}
						else
							BlockConverter2.ConvertBlock(reader,hiddenWriter,children);
						break;
					case "address" : 
						if(hidden  ==  false)
						{
							AddressConverter.ConvertElement(reader,writer,children);
							children.Add("address");
						}
						else
							AddressConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "hr" : 
						if(hidden  ==  false)
						{
							HorizontalRuleWriter.WriteHorizontalRule(reader,writer,children);
							children.Add("hr");
						}
						else
							HorizontalRuleWriter.WriteHorizontalRule(reader,hiddenWriter,children);
						break;
					case "table" : 
						if(hidden  ==  false)
						{
							TableConverter.ConvertElement(reader,writer,children);
							children.Add("table");
						}
						else
							TableConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "h1" : 
						if(hidden  ==  false)
						{
							// All six heading levels share one writer, with the level passed in as
							// a string.
							BlockElementWriter.WriteBlockElement(reader,writer,"h1",children);
							children.Add("h1");
						}
						else
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h1",children);
						break;
					case "h2" : 
						if(hidden  ==  false)
						{
							BlockElementWriter.WriteBlockElement(reader,writer,"h2",children);
							children.Add("h2");
						}
						else
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h2",children);
						break;
					case "h3" : 
						if(hidden  ==  false)
						{
							BlockElementWriter.WriteBlockElement(reader,writer,"h3",children);
							children.Add("h3");
						}
						else
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h3",children);
						break;
					case "h4" : 
						if(hidden  ==  false)
						{
							BlockElementWriter.WriteBlockElement(reader,writer,"h4",children);
							children.Add("h4");
						}
						else
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h4",children);
						break;
					case "h5" : 
						if(hidden  ==  false)
						{
							BlockElementWriter.WriteBlockElement(reader,writer,"h5",children);
							children.Add("h5");
						}
						else
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h5",children);
						break;
					case "h6" : 
						if(hidden  ==  false)
						{
							BlockElementWriter.WriteBlockElement(reader,writer,"h6",children);
							children.Add("h6");
						}
						else
							BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h6",children);
						break;
					case "ol" : 
						if(hidden  ==  false)
						{
							OrderedListHandler.Convert(reader,writer,children);
							children.Add("ol");
						}
						else
							OrderedListHandler.Convert(reader,hiddenWriter,children);
						break;
					case "ul" : 
						if(hidden  ==  false)
						{
							UnorderedListConverter.RenderUnorderedList(reader,writer,children);
							children.Add("ul");
						}
						else
							UnorderedListConverter.RenderUnorderedList(reader,hiddenWriter,children);
						break;
					case "dl" : 
						if(hidden  ==  false)
						{
							DefinitionListConverter.RenderDefinitionList(reader,writer,children);
							children.Add("dl");
						}
						else
							DefinitionListConverter.RenderDefinitionList(reader,hiddenWriter,children);
						break;
					case "li" : 
						if(hidden  ==  false)
						{
							// A bare li has no list parent here, so it gets its own fo:list-block
							// wrapper; the hidden path skips the wrapper since its output is
							// dropped anyway.
							writer.WriteStartElement("fo:list-block");
							ListItemWriter.WriteListItem(reader,writer,true,0,children);
							writer.WriteEndElement();
							children.Add("li");
						}
						else
							ListItemWriter.WriteListItem(reader,hiddenWriter,true,0,children);
						break;
					case "script" : 
						if(hidden  ==  false)
						{
							// This converter is called without the children list, unlike the other
							// cases.
							ScriptConverter.ConvertScript(reader,writer);
							children.Add("script");
						}
						else
							ScriptConverter.ConvertScript(reader,hiddenWriter);
						break;
					case "font" : 
						if(hidden  ==  false)
						{
							FontConverter.Convert(reader,writer,children);
							children.Add("font");
						}
						else
							FontConverter.Convert(reader,hiddenWriter,children);
						break;
					case "form" : 
						if(hidden  ==  false)
						{
							HtmlElementConverter.ConvertElement(reader,writer,children);
							children.Add("form");
						}
						else
							HtmlElementConverter.ConvertElement(reader,hiddenWriter,children);
						break;
					case "label" : 
						if(hidden  ==  false)
						{
							LabelElement.ConvertLabel(reader,writer,children);
							children.Add("label");
						}
						else
							LabelElement.ConvertLabel(reader,hiddenWriter,children);
						break;
					case "input" : 
						if(hidden  ==  false)
						{
							bool    file  =  false;
							// InputConverter reports through file whether a file-type field was
							// written.
							InputConverter.Convert(reader,writer,ref file);
							if(file)
							{
								writer.WriteStartElement("fo:inline");
								writer.WriteAttributeString("margin-left","2pt");
								writer.WriteAttributeString("margin-right","2pt");
								writer.WriteAttributeString("background","lightgrey");
								writer.WriteAttributeString("border","1pt lightgrey outset");
								writer.WriteString("Browse...");
								writer.WriteEndElement();
							}
							children.Add("input");
						}
						else
						{
							// The reported flag is ignored here because hidden output is discarded
							// and no box is needed.
							bool   flag  =  false;
							InputConverter.Convert(reader,hiddenWriter,ref flag);
						}
						break;
					case "textarea" : 
						if(hidden  ==  false)
						{
							TextAreaConverter.Convert(reader,writer,children);
							children.Add("textarea");
						}
						else
							TextAreaConverter.Convert(reader,hiddenWriter,children);
						break;
				}
			}
			// Runs once after the loop, and only for non-empty captions.
			writer.ResetState();
		}
		
		// Closes the fo:table-caption opened above, under the same display test, so both happen or
		// neither does.
		if(display  !=  "none")
			writer.WriteEndElement();
		
		// Matches the PushElement at the start and runs for empty, hidden and visible captions
		// alike.
		writer.PopElement();
	}
}
}
