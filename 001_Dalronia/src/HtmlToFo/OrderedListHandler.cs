/*
 * Converts an HTML ordered list from an XmlReader into XSL-FO list markup on an FoXmlWriter,
 * handing each supported child element to its own converter. The resolved display value picks the
 * path. With "none", no wrapper is opened and every child goes to a separate writer over a
 * StringWriter, so the reader still moves past the subtree while w gets nothing for it. Otherwise
 * a fo:list-block is opened, wrapped in a fo:block-container when the style needs one, and closed
 * once the loop reaches </ol>.
 */
namespace Dalronia.HtmlToFo
{
	using System;
	using System.Xml;
	using System.IO;
	using System.Text;
	using System.Collections;

	internal class OrderedListHandler {
		public OrderedListHandler(){}
		//@Description:Translates HTML <OL> tag to its XSL:FO equivalent.
		public static void Convert(XmlReader r , FoXmlWriter w , ArrayList childs) {
			// PushElement is matched by PopElement at the end, and nothing returns early in
			// between.
			w.PushElement(r.Name);
			
			bool isdivblock = false;
			bool isnone = false;

			// The inline style's display wins, and the helper lookup is only a fallback when the
			// style has none.
			string display = StyleAttribute.GetAttribute(r.GetAttribute("style") , "display");
			
			if(display == null)
				display = HtmlElementHelpers.GetAttributeValue(r , w , "display");

			if(display == "none")
				isnone = true;
			string style , sattr;

			if(display != "none"){
				style = r.GetAttribute("style");
			
				if(StyleAttribute.NeedsBlockContainer(style , r , w) == true)
					isdivblock = true;
			
				if(StyleAttribute.HasOverflow(style , r , w) == true)
					isdivblock = true;
			
			
				// With a container, the id, language and style attributes below go onto
				// fo:block-container, and the inner fo:list-block gets none of them.
				if(isdivblock == true)
					w.WriteStartElement("fo:block-container");
				else
					w.WriteStartElement("fo:list-block");
			
				sattr = null;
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
					// ListStylePosition takes the style's "color" entry first; the two later
					// helper lookups run only while it is still null.
					w.ListStylePosition = StyleAttribute.GetAttribute(sattr , "color");
				}
			
				HtmlElementHelpers.CopyCssAttributes(r , w);
			
				if(w.ListStylePosition == null)
					w.ListStylePosition = HtmlElementHelpers.GetAttributeValue(r , w , "color");

				HtmlElementHelpers.WriteSpacing(w , true);

				if(isdivblock == true){
					w.WriteAttributeString("overflow" , "visible");
					w.WriteAttributeString("top" , "100%");
				}

				if(isdivblock == true)
					w.WriteStartElement("fo:list-block");
			
				if(w.ListStylePosition == null)
					w.ListStylePosition = HtmlElementHelpers.GetAttributeValue(r , w , "color");
			}
			
			StringWriter sw = new StringWriter();
			FoXmlWriter nestedW = new FoXmlWriter(sw , w.ConversionContext , w.RenderContext);

			// Item numbers start at 1 and rise by one per <li>, so three items get 1, 2 and 3.
			int index = 1;
			
			// Records, in order, "text" or the tag name of each child written to visible output,
			// and is passed to the child converters.
			ArrayList childsli = new ArrayList();
			r.MoveToElement();

			if(!r.IsEmptyElement){

				w.LoadStylesheets(r);
				w.GetLineNumber(r);
								
				while(r.Read() && !(r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("ol")) ){
				
					w.PageNumber = w.GetLineNumber(r);
					w.Anchor = r.Name;
				
					// ReadString leaves the reader on the next markup node, which may be </ol> or
					// a following start tag, so the checks below still handle that node in this
					// pass.
					if(XmlNodeType.CDATA == r.NodeType || XmlNodeType.Text == r.NodeType){
						if(isnone == false){
							w.WriteString(r.ReadString());
							childsli.Add("text");
						}
						else {
							nestedW.WriteString(r.ReadString());
						}
					}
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

					// Catches a </ol> reached by ReadString above, which the loop condition has
					// not yet tested.
					if(r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("ol"))
						break;
												
					switch(r.LocalName.ToLower()){
						case "li":
							if(isnone == false){
								ListItemWriter.WriteListItem(r , w , false , index ++ , childsli);
								childsli.Add("li");}
							else ListItemWriter.WriteListItem(r , nestedW , false , index ++ , childsli);
							break;
						case "script":
							if(isnone == false){
								ScriptConverter.ConvertScript(r , w );
								childsli.Add("script");}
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
								// "Browse..." inline is written right after the input.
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
						case "textarea":
							if(isnone == false){
								TextAreaConverter.Convert(r , w , childsli);
								childsli.Add("textarea");}
							else TextAreaConverter.Convert(r , nestedW , childsli);
							break;
					}
				}
				
				w.ResetState();
			}
			
			// WriteEndElement closes the most recent open element, so the first call closes
			// fo:list-block and the second closes the block-container around it.
			if(display != "none"){
				w.WriteEndElement();

				if(isdivblock == true)
					w.WriteEndElement();
			}

			w.PopElement();
		}
	}
}
