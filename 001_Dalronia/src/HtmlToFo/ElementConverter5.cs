/*
 * Converts one element of the HTML input into XSL-FO. It picks a block, a block container or an
 * inline wrapper from the element's CSS display value, then walks the content until the matching
 * end tag. Each child element is passed by name to its own converter. That converter writes to the
 * real writer, or to a throwaway writer when the element is display:none, so hidden content is
 * read from the input but never reaches the output. The method calls itself for a nested element
 * of the same kind and relies on that call leaving the reader on the nested end tag. A push and a
 * pop of the element name on the writer bracket the whole conversion.
 */
namespace Dalronia.HtmlToFo 
{ 
 using System; 
 using System.IO; 
 using System.Collections; 
 using System.Xml; 
 using Dalronia.XML; 
 using Dalronia.XML.Css; 
 
 /// <summary>
 /// Holds only the static Convert entry point; all working state lives in locals of a single call,
 /// so nothing carries over between calls.
 /// </summary>
 internal class ElementConverter5 
 {
   /// <summary>
   /// Expects the reader on the element's start tag. It returns with the reader on the matching end
   /// tag when one is found, or still on the start tag when the element is empty.
   /// </summary>
   static public void Convert(XmlReader reader, FoXmlWriter writer, ArrayList parentElements) 
   { 
     // The name is pushed before anything is written and popped as the very last step, so the
     // writer's element stack stays balanced on every path that does not throw.
     writer.PushElement(reader.Name); 
  
     // inBlock means two FO elements were opened, a block-container with a block inside, so two
     // must be closed at the end; hidden routes all content to the discard writer.
     bool inBlock = false; 
     bool hidden = false; 
  
     // An inline style wins: display is read from the style attribute first, and the helper is
     // asked only when it is absent there. A value found nowhere leaves display null, which later
     // takes the fo:inline branch because null is not equal to "none".
     string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), 
				       "display"); 
     if (display == null) 
       display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display"); 
  
     // Example: style="display:none" sets hidden and opens no FO element. It later skips both
     // end-element calls, so the output nesting stays balanced.
     if (display == "none") 
       hidden = true; 
 
     // Both block and list-item produce block output; every other value except none falls to the
     // fo:inline branch.
     if (display == "block" || display == "list-item") 
       { 
     // Either check on its own switches the wrapper from a plain fo:block to an
     // fo:block-container.
     if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer)) 
       inBlock = true; 
     if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer)) 
       inBlock = true; 
 
     if (inBlock) 
       writer.WriteStartElement("fo:block-container"); 
     else 
       writer.WriteStartElement("fo:block"); 
      
     string xmlattr; 
      
     // The same attribute-copying sequence is repeated in the inline branch below, so a change to
     // one list of copied attributes usually needs the same change in the other.
     xmlattr = null; 
     xmlattr = reader.GetAttribute("id"); 
     if (xmlattr != null) 
       writer.WriteAttributeString("id", xmlattr); 
        
     xmlattr = reader.GetAttribute("lang"); 
     if (xmlattr != null) 
       { 
         // Each hyphen becomes a space before the value is written as the FO language attribute,
         // so lang="en-US" is written as language="en US".
         xmlattr = xmlattr.Replace("-", " "); 
         writer.WriteAttributeString("language", xmlattr); 
       } 
      
     xmlattr = reader.GetAttribute("dir"); 
     if (xmlattr != null) 
       writer.WriteAttributeString("dir", xmlattr); 
  
     xmlattr = reader.GetAttribute("xml:lang"); 
     if (xmlattr != null) 
       writer.WriteAttributeString("xml:lang", xmlattr); 
  
     xmlattr = reader.GetAttribute("style"); 
     if (xmlattr != null) 
       { 
         // The new object is not stored anywhere, so any output from this step comes from what the
         // constructor itself does with the writer.
         StyleAttribute cssStyles = new StyleAttribute(writer, xmlattr); 
       } 
     HtmlElementHelpers.CopyCssAttributes(reader, writer); 
     // Italic is written unconditionally after the copied CSS attributes, here and in the inline
     // branch alike.
     writer.WriteAttributeString("font-style", "italic"); 
      
     if (inBlock) 
       { 
         // These two attributes go on the block-container before the inner block is opened,
         // because an element's attributes must be written while its start tag is still the
         // current one.
         writer.WriteAttributeString("overflow", "visible"); 
         writer.WriteAttributeString("top", "100%"); 
       } 
      
     // The inner fo:block holds the content. The first WriteEndElement at the end closes it and
     // the second closes the container.
     if (inBlock) 
       writer.WriteStartElement("fo:block"); 
       } 
      else if ( display != "none" ) 
       { 
     // Reached for any display value other than block, list-item or none, a null display included.
     writer.WriteStartElement("fo:inline"); 
 
    
     string xmlattr; 
      
     xmlattr = null; 
     xmlattr = reader.GetAttribute("id"); 
     if (xmlattr != null) 
       writer.WriteAttributeString("id", xmlattr); 
        
     xmlattr = reader.GetAttribute("lang"); 
     if (xmlattr != null) 
       { 
         xmlattr = xmlattr.Replace("-", " "); 
         writer.WriteAttributeString("language", xmlattr); 
       } 
      
     xmlattr = reader.GetAttribute("dir"); 
     if (xmlattr != null) 
       writer.WriteAttributeString("dir", xmlattr); 
  
     xmlattr = reader.GetAttribute("xml:lang"); 
     if (xmlattr != null) 
       writer.WriteAttributeString("xml:lang", xmlattr); 
  
     xmlattr = reader.GetAttribute("style"); 
     if (xmlattr != null) 
       { 
         StyleAttribute cssStyles = new StyleAttribute(writer, xmlattr); 
       } 
     HtmlElementHelpers.CopyCssAttributes(reader, writer); 
     writer.WriteAttributeString("font-style", "italic"); 
       } 
  
     // Content of a hidden element is written here instead of to the real writer. The buffer is
     // local and never read, so that content is dropped. The writer is built with the real
     // writer's conversion and render contexts.
     StringWriter hiddenBuffer = new StringWriter(); 
     FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenBuffer, writer.ConversionContext, writer.RenderContext); 
  
     // Collects the names of the children written so far, in document order, with "text" for text,
     // CDATA and entity nodes. Hidden children are converted but never recorded, and the same list
     // is handed to every child converter.
     ArrayList children = new ArrayList(); 
      
     // Moves back to the element node in case the reader sits on an attribute, so IsEmptyElement
     // tests the element itself.
     reader.MoveToElement(); 
     // An empty element such as <var/> has no content and no end tag, so the read loop is skipped.
     // The FO wrappers opened above are still closed below.
     if (!reader.IsEmptyElement) 
       { 
     writer.LoadStylesheets(reader); 
     string elementName = reader.Name; 
   
     writer.GetLineNumber(reader); 
     // Each pass handles the node the reader is on. The switch also runs for the node reached
     // after a text read, so one pass can handle a text run and the element that follows it.
     while (reader.Read()) 
       { 
         // Stops at the first end tag named var, in any letter case. A nested var is converted by
         // the recursive call below, which stops on the nested end tag; the next Read steps past
         // it, so this test sees only this element's own end tag.
         if ((reader.NodeType == XmlNodeType.EndElement) && 
             (reader.LocalName.ToLower().Equals("var"))) 
           break; 
          
         writer.PageNumber = writer.GetLineNumber(reader); 
         writer.Anchor = reader.Name; 
          
         if ((XmlNodeType.CDATA == reader.NodeType) || 
             (XmlNodeType.Text == reader.NodeType)) 
           { 
         // ReadString consumes the text and leaves the reader on the next non-text node. That is
         // why the entity, end-tag and element checks that follow still run in this same pass.
         if (!hidden) 
           { 
             writer.WriteString(reader.ReadString()); 
             children.Add("text"); 
           } 
         else 
           hiddenWriter.WriteString(reader.ReadString()); 
           } 
         // An entity reference is decoded from its name and wrapped in an fo:inline that preserves
         // line feeds; a visible one counts as text in the children list.
         if (XmlNodeType.EntityReference == reader.NodeType) 
           { 
         if (!hidden) 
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
         // Repeated because the text read above may have moved the reader onto this element's end
         // tag. Without this test, that end tag would reach the switch, whose var case would treat
         // it as a new nested element.
         if ((reader.NodeType == XmlNodeType.EndElement) && 
             (reader.LocalName.ToLower().Equals("var"))) 
           break; 
          
         // Dispatch uses only the lowercased local name, not the node type. Names not listed here
         // get no handling, so the loop reads straight into their content and writes their text as
         // if it belonged to this element. A visible child's name is added to the list after its
         // converter returns.
         switch(reader.LocalName.ToLower()) 
           { 
         case "abbr": 
           { 
             if (!hidden) 
               { 
             ElementConverter.ConvertElement(reader, writer, children); 
             children.Add("abbr"); 
               } 
             else 
               ElementConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "acronym": 
           { 
             if (!hidden) 
               { 
             ElementConverter2.ConvertElement(reader, writer, children); 
             children.Add("acronym"); 
               } 
             else 
               ElementConverter2.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "br": 
           { 
             if (!hidden) 
               { 
             BrConverter.Convert(reader, writer, children); 
             children.Add("br"); 
               } 
             else 
               BrConverter.Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "cite": 
           { 
             if (!hidden) 
               { 
             CiteConverter.WriteCite(reader, writer, children); 
             children.Add("cite"); 
               } 
             else 
               CiteConverter.WriteCite(reader, hiddenWriter, children); 
             break; 
           } 
         case "code": 
           { 
             if (!hidden) 
               { 
             ElementConverter3.Convert(reader, writer, children); 
             children.Add("code"); 
               } 
             else 
               ElementConverter3.Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "dfn": 
           { 
             if (!hidden) 
               { 
             FoElementWriter.WriteElement(reader, writer, children); 
             children.Add("dfn"); 
               } 
             else 
               FoElementWriter.WriteElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "em": 
           { 
             if (!hidden) 
               { 
             InlineTextConverter.ConvertElement(reader, writer, children); 
             children.Add("em"); 
               } 
             else 
               InlineTextConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "kbd": 
           { 
             if (!hidden) 
               { 
             KbdElement.ConvertKbd(reader, writer, children); 
             children.Add("kbd"); 
               } 
             else 
               KbdElement.ConvertKbd(reader, hiddenWriter, children); 
             break; 
           } 
         case "q": 
           { 
             if (!hidden) 
               { 
             HtmlToFoConverter.ConvertElement(reader, writer, children); 
             children.Add("q"); 
               } 
             else 
               HtmlToFoConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "samp": 
           { 
             if (!hidden) 
               { 
             ElementConverter4.ConvertElement(reader, writer, children); 
             children.Add("samp"); 
               } 
             else 
               ElementConverter4.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "span": 
           { 
             if (!hidden) 
               { 
             StyledElementConverter.ConvertElement(reader, writer, children); 
             children.Add("span"); 
               } 
             else 
               StyledElementConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "strong": 
           { 
             if (!hidden) 
               { 
             BlockElementConverter.Convert(reader, writer, children); 
             children.Add("strong"); 
               } 
             else 
               BlockElementConverter.Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "var": 
           { 
             if (!hidden) 
               { 
             // The recursive call opens its own wrapper from the nested element's display value
             // and returns with the reader on the nested end tag. The next Read here steps over
             // that tag.
             Convert(reader, writer, children); 
             children.Add("var"); 
               } 
             else 
               Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "b": 
           { 
             if (!hidden) 
               { 
             BoldElementConverter.ConvertElement(reader, writer, children); 
             children.Add("b"); 
               } 
             else 
               BoldElementConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "big": 
           { 
             if (!hidden) 
               { 
             ElementConverter6.ConvertElement(reader, writer, children); 
             children.Add("big"); 
               } 
             else 
               ElementConverter6.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "i": 
           { 
             if (!hidden) 
               { 
             BlockElementConverter2.Convert(reader, writer, children); 
             children.Add("i"); 
               } 
             else 
               BlockElementConverter2.Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "small": 
           { 
             if (!hidden) 
               { 
             SmallElement.Convert(reader, writer, children); 
             children.Add("small"); 
               } 
             else 
               SmallElement.Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "sub": 
           { 
             if (!hidden) 
               { 
             SubscriptConverter.ConvertElement(reader, writer, children); 
             children.Add("sub"); 
               } 
             else 
               SubscriptConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "sup": 
           { 
             if (!hidden) 
               { 
             SuperscriptConverter.ConvertElement(reader, writer, children); 
             children.Add("sup"); 
               } 
             else 
               SuperscriptConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "tt": 
           { 
             if (!hidden) 
               { 
             TeletypeConverter.RenderTeletype(reader, writer, children); 
             children.Add("tt"); 
               } 
             else 
               TeletypeConverter.RenderTeletype(reader, hiddenWriter, children); 
             break; 
           } 
         case "del": 
           { 
             if (!hidden) 
               { 
             DelElementConverter.ConvertDelElement(reader, writer, children); 
             children.Add("del"); 
               } 
             else 
               DelElementConverter.ConvertDelElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "ins": 
           { 
             if (!hidden) 
               { 
             InsConverter.ConvertInlineElement(reader, writer, children); 
             children.Add("ins"); 
               } 
             else 
               InsConverter.ConvertInlineElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "bdo": 
           { 
             if (!hidden) 
               { 
             BdoConverter.ConvertBdo(reader, writer, children); 
             children.Add("bdo"); 
               } 
             else 
               BdoConverter.ConvertBdo(reader, hiddenWriter, children); 
             break; 
           } 
         case "img": 
           { 
             if (!hidden) 
               { 
             ImageConverter.Convert(reader, writer, children); 
             children.Add("img"); 
               } 
             else 
               ImageConverter.Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "a": 
           { 
             if (!hidden) 
               { 
             AnchorConverter.Convert(reader, writer, children); 
             children.Add("a"); 
               } 
             else 
               AnchorConverter.Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "p": 
           { 
             if (!hidden) 
               { 
             ParagraphHandler.Convert(reader, writer, children); 
             children.Add("p"); 
               } 
             else 
               ParagraphHandler.Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "pre": 
           { 
             if (!hidden) 
               { 
             BlockConverter.ConvertElement(reader, writer, children); 
             children.Add("pre"); 
               } 
             else 
               BlockConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "div": 
           { 
             if (!hidden) 
               { 
             DivConverter.RenderBlock(reader, writer, children); 
             children.Add("div"); 
               } 
             else 
               DivConverter.RenderBlock(reader, hiddenWriter, children); 
             break; 
           } 
         case "blockquote": 
           { 
             if (!hidden) 
               { 
             BlockConverter2.ConvertBlock(reader, writer, children); 
             children.Add("blockquote"); 
               } 
             else 
               BlockConverter2.ConvertBlock(reader, hiddenWriter, children); 
             break; 
           } 
         case "address": 
           { 
             if (!hidden) 
               { 
             AddressConverter.ConvertElement(reader, writer, children); 
             children.Add("address"); 
               } 
             else 
               AddressConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "hr": 
           { 
             if  (!hidden) 
               { 
             HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children); 
             children.Add("hr"); 
               } 
             else 
               HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children); 
             break; 
           } 
         case "table": 
           { 
             if (!hidden) 
               { 
             TableConverter.ConvertElement(reader, writer, children); 
             children.Add("table"); 
               } 
             else 
               TableConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "h1": 
           { 
             if (!hidden) 
               { 
             BlockElementWriter.WriteBlockElement(reader, writer, "h1", children); 
             children.Add("h1"); 
               } 
             else 
               BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children); 
             break; 
           } 
         case "h2": 
           { 
             if (!hidden) 
               { 
             BlockElementWriter.WriteBlockElement(reader, writer, "h2", children); 
             children.Add("h2"); 
               } 
             else 
               BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", children); 
             break; 
           } 
         case "h3": 
           { 
             if (!hidden) 
               { 
             BlockElementWriter.WriteBlockElement(reader, writer, "h3", children); 
             children.Add("h3"); 
               } 
             else 
               BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", children); 
             break; 
           } 
         case "h4": 
           { 
             if (!hidden) 
               { 
             BlockElementWriter.WriteBlockElement(reader, writer, "h4", children); 
             children.Add("h4"); 
               } 
             else 
               BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", children); 
             break; 
           } 
         case "h5": 
           { 
             if (!hidden) 
               { 
             BlockElementWriter.WriteBlockElement(reader, writer, "h5", children); 
             children.Add("h5"); 
               } 
             else 
               BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", children); 
             break; 
           } 
         case "h6": 
           { 
             if (!hidden) 
               { 
             BlockElementWriter.WriteBlockElement(reader, writer, "h6", children); 
             children.Add("h6"); 
               } 
             else 
               BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", children); 
             break; 
           } 
         case "ol": 
           { 
             if (!hidden) 
               { 
             OrderedListHandler.Convert(reader, writer, children); 
             children.Add("ol"); 
               } 
             else 
               OrderedListHandler.Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "ul": 
           { 
             if (!hidden) 
               { 
             UnorderedListConverter.RenderUnorderedList(reader, writer, children); 
             children.Add("ul"); 
               } 
             else 
               UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children); 
             break; 
           } 
         case "dl": 
           { 
             if (!hidden) 
               { 
             DefinitionListConverter.RenderDefinitionList(reader, writer, children); 
             children.Add("dl"); 
               } 
             else 
               DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children); 
             break; 
           } 
         case "li": 
           { 
             if (!hidden) 
               { 
             // A list item met outside a list gets its own fo:list-block wrapper here, since an
             // XSL-FO list item needs a list-block parent. The hidden branch writes no wrapper
             // because its output is discarded.
             writer.WriteStartElement("fo:list-block"); 
             ListItemWriter.WriteListItem(reader, writer, true, 0, children); 
             writer.WriteEndElement(); 
             children.Add("li"); 
               } 
             else 
               ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children); 
             break; 
           } 
         case "script": 
           { 
             if (!hidden) 
               { 
             // Like the input case, this converter is given no children list.
             ScriptConverter.ConvertScript(reader, writer); 
             children.Add("script"); 
               } 
             else 
               ScriptConverter.ConvertScript(reader, hiddenWriter); 
             break; 
           } 
         case "font": 
           { 
             if (!hidden) 
               { 
             FontConverter.Convert(reader, writer, children); 
             children.Add("font"); 
               } 
             else 
               FontConverter.Convert(reader, hiddenWriter, children); 
             break; 
           } 
         case "form": 
           { 
             if (!hidden) 
               { 
             HtmlElementConverter.ConvertElement(reader, writer, children); 
             children.Add("form"); 
               } 
             else 
               HtmlElementConverter.ConvertElement(reader, hiddenWriter, children); 
             break; 
           } 
         case "label": 
           { 
             if (!hidden) 
               { 
             LabelElement.ConvertLabel(reader, writer, children); 
             children.Add("label"); 
               } 
             else 
               LabelElement.ConvertLabel(reader, hiddenWriter, children); 
             break; 
           } 
         case "input": 
           { 
             if (!hidden) 
               { 
             bool hasFileButton = false; 
             // When the converter sets hasFileButton, an inline "Browse..." label is written right
             // after its output. The label has a lightgrey background, an outset border and 2pt
             // side margins.
             InputConverter.Convert(reader, writer, ref hasFileButton); 
              
             if (hasFileButton) 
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
             bool hasFileButton = false; 
             // Here the flag is not checked, so no label is written for a hidden input.
             InputConverter.Convert(reader, hiddenWriter, ref hasFileButton); 
               } 
             break; 
           } 
         case "textarea": 
           { 
             if (!hidden) 
               { 
             TextAreaConverter.Convert(reader, writer, children); 
             children.Add("textarea"); 
               } 
             else 
               TextAreaConverter.Convert(reader, hiddenWriter, children); 
             break; 
           } 
           } 
       } 
     // endwhile 
     writer.ResetState(); 
       } 
  
       // Closes the inner fo:block, the plain fo:block or the fo:inline opened above. Nothing was
       // opened for display none, so nothing is closed.
       if ( display != "none" ) 
       writer.WriteEndElement(); 
            
       // Closes the block-container that wrapped the inner block.
       if (inBlock) 
       writer.WriteEndElement(); 
  
       // Matches the PushElement at the start, keeping the writer's element stack balanced.
       writer.PopElement(); 
   } 
 } 
}
