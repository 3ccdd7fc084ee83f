/*
 * Turns an HTML th element into an fo:table-cell that holds a single fo:block. The cell's
 * attributes are mapped first: align, bgcolor, background, colspan, rowspan, width, height, id,
 * lang, dir, xml:lang and style, followed by shared CSS properties through HtmlElementHelpers.
 * Only after that is the block opened, because an XmlWriter accepts attributes only before an
 * element gets content. Child nodes are then read until the closing th tag: text and CDATA go
 * straight into the block, entity references become preserved inline text, and known inline,
 * block, heading, table and form elements go to their own converters. The element name is pushed
 * on entry and popped on exit, so the writer's stack is balanced on return.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace Dalronia.HtmlToFo
{
	internal class TableHeaderCellConverter
	{
		public TableHeaderCellConverter()
		{
		}

		/// <summary>
		/// Expects the reader on the th start tag. The fresh list al, not alStack, is what child
		/// converters receive.
		/// </summary>
		public static void Convert( XmlReader reader, FoXmlWriter xDoc, ArrayList alStack )
		{

			xDoc.PushElement( reader.Name );

			xDoc.WriteStartElement("fo:table-cell");		

			string s = null;
			
			s = reader.GetAttribute("align");
			if ( s != null )
			{
				xDoc.WriteAttributeString("text-align", s);
			}

			// HTML attribute names are renamed to their XSL-FO counterparts. Values are copied
			// verbatim, with no unit or colour conversion.
			s = reader.GetAttribute("bgcolor");
			if ( s != null )
			{
				xDoc.WriteAttributeString("background-color", s);
			}
			
			s = reader.GetAttribute("background");
			if ( s != null )
			{
				xDoc.WriteAttributeString("background-image", s);
			}

			// colspan="3" is written as number-columns-spanned="3"; rowspan below works the same
			// way for rows.
			s = reader.GetAttribute("colspan");
			if ( s != null )
			{				
				xDoc.WriteAttributeString("number-columns-spanned", s);
			}
			
			s = reader.GetAttribute("rowspan");
			if ( s != null )
			{				
				xDoc.WriteAttributeString("number-rows-spanned", s);
			}
			


			s = reader.GetAttribute("width");
			if ( s != null )
			{				
				xDoc.WriteAttributeString("width", s);
			}
			
			s = reader.GetAttribute("height");
			if ( s != null )
			{				
				xDoc.WriteAttributeString("height", s);
			}

			
			
			
			
			s = reader.GetAttribute("id");
			if ( s != null )
			{
				xDoc.WriteAttributeString("id", s);
			}
	
			s = reader.GetAttribute("lang");
			if ( s != null )
			{
				// For example, lang="fr-CA" becomes language="fr CA".
				s = s.Replace("-"," ");				
				xDoc.WriteAttributeString("language", s);
			}
	
			s = reader.GetAttribute("dir");
			if ( s != null )
			{
				xDoc.WriteAttributeString("dir", s);
			}
	
			s = reader.GetAttribute("xml:lang");
			if ( s != null )
			{
				xDoc.WriteAttributeString("xml:lang", s);
			}
	
			s = reader.GetAttribute("style");
			if ( s != null )
			{
				StyleAttribute st = new StyleAttribute( xDoc, s );
			}
									

			// This must come before the fo:block is started; otherwise these attributes would land
			// on the block instead of the cell.
			HtmlElementHelpers.CopyCssAttributes( reader, xDoc );


			// XSL-FO table cells hold block-level content, so everything read below is written
			// inside this block.
			xDoc.WriteStartElement("fo:block");

			ArrayList	al = new ArrayList();
		
			reader.MoveToElement();
			// A self-closing <th/> skips the loop and yields a cell with one empty block.
			if (!reader.IsEmptyElement) 
			{
				
				xDoc.LoadStylesheets( reader );


				string strElement = reader.Name;
				xDoc.GetLineNumber( reader );
				while (reader.Read()) 
				{
					// The match is on the lowercased LocalName, so TH or a prefixed th also ends
					// the loop.
					if ((reader.NodeType == XmlNodeType.EndElement) && reader.LocalName.ToLower().Equals("th"))
					{
						break;
					}
					
					xDoc.PageNumber = xDoc.GetLineNumber( reader );
					xDoc.Anchor = reader.Name;
					
					if ( XmlNodeType.CDATA== reader.NodeType || XmlNodeType.Text== reader.NodeType )
					{
					
						// Text lands directly in the open block. ReadString leaves the reader on
						// the node after the text, which the checks below then examine in the same
						// pass.
						xDoc.WriteString( reader.ReadString() );
						al.Add("text");
					}
					if ( XmlNodeType.EntityReference== reader.NodeType)
					{
						// The entity name is decoded by HtmlEntityDecoder and kept in an inline
						// with linefeeds preserved.
						xDoc.WriteStartElement("fo:inline");
						xDoc.WriteAttributeString("linefeed-treatment", "preserve");
						xDoc.WriteString( HtmlEntityDecoder.DecodeEntities( reader.Name ) );
						xDoc.WriteEndElement(); // fo:inline
						al.Add("text");
					}
				


					// Catches a closing th reached by ReadString; without it the loop would keep
					// reading past the cell.
					if ( (reader.NodeType == XmlNodeType.EndElement) && reader.LocalName.ToLower().Equals("th") )
					{
						break;
					}
				
					// Names not listed, including a td or tr met inside a th, produce no output.
					// Each handled child's name is appended to al after its converter returns.
					switch( reader.LocalName.ToLower() )
					{


						
						
						////Fonts
						case "abbr":
							ElementConverter.ConvertElement( reader, xDoc, al );
							al.Add("abbr");
							break;

						case "acronym":
							ElementConverter2.ConvertElement( reader, xDoc, al );
							al.Add("acronym");
							break;

						case "br":
							BrConverter.Convert( reader, xDoc, al );
							al.Add("br");
							break;

						case "cite":
							CiteConverter.WriteCite( reader, xDoc, al );
							al.Add("cite");
							break;
			
						case "code":
							ElementConverter3.Convert( reader, xDoc, al );
							al.Add("code");
							break;
			
						case "dfn":
							FoElementWriter.WriteElement( reader, xDoc, al );
							al.Add("dfn");
							break;

						case "em":
							InlineTextConverter.ConvertElement( reader, xDoc, al );
							al.Add("em");
							break;
			
						case "kbd":
							KbdElement.ConvertKbd( reader, xDoc, al );
							al.Add("kbd");
							break;
			
						case "q":
							HtmlToFoConverter.ConvertElement( reader, xDoc, al );
							al.Add("q");
							break;
			
						case "samp":
							ElementConverter4.ConvertElement( reader, xDoc, al );
							al.Add("samp");
							break;

						case "span":
							StyledElementConverter.ConvertElement( reader, xDoc, al );
							al.Add("span");
							break;
						
						case "strong":
							BlockElementConverter.Convert( reader, xDoc, al );
							al.Add("strong");
							break;
						
						case "var":
							ElementConverter5.Convert( reader, xDoc, al );
							al.Add("var");
							break;
				
						case "b":
							BoldElementConverter.ConvertElement( reader, xDoc, al );
							al.Add("b");
							break;

						case "big":
							ElementConverter6.ConvertElement( reader, xDoc, al );
							al.Add("big");
							break;

						case "i":
							BlockElementConverter2.Convert( reader, xDoc, al );
							al.Add("i");
							break;
						
						case "small":
							SmallElement.Convert( reader, xDoc, al );
							al.Add("small");
							break;

						case "sub":
							SubscriptConverter.ConvertElement( reader, xDoc, al );
							al.Add("sub");
							break;
						
						case "sup":
							SuperscriptConverter.ConvertElement( reader, xDoc, al );
							al.Add("sup");
							break;
						
						case "tt":
							TeletypeConverter.RenderTeletype( reader, xDoc, al );
							al.Add("tt");
							break;
						
						case "del":
							DelElementConverter.ConvertDelElement( reader, xDoc, al );
							al.Add("del");
							break;
						
						case "ins":
							InsConverter.ConvertInlineElement( reader, xDoc, al );
							al.Add("ins");
							break;
						
						case "bdo":
							BdoConverter.ConvertBdo( reader, xDoc, al );
							al.Add("bdo");
							break;
						
						case "img":
							ImageConverter.Convert( reader, xDoc, al );
							al.Add("img");
							break;

						case "a":
							AnchorConverter.Convert( reader, xDoc, al );
							al.Add("a");
							break;

						case "p":
							ParagraphHandler.Convert( reader, xDoc, al );
							al.Add("p");
							break;
						
						case "pre":
							BlockConverter.ConvertElement( reader, xDoc, al );
							al.Add("pre");
							break;

						case "div":
							DivConverter.RenderBlock( reader, xDoc, al );
							al.Add("div");
							break;
						
						case "blockquote":
							BlockConverter2.ConvertBlock( reader, xDoc, al );
							al.Add("blockquote");
							break;
						
						case "address":
							AddressConverter.ConvertElement( reader, xDoc, al );
							al.Add("address");
							break;
						
						case "hr":
							HorizontalRuleWriter.WriteHorizontalRule( reader, xDoc, al );
							al.Add("hr");
							break;

						// A nested table is converted inside this cell's block.
						case "table":
							TableConverter.ConvertElement( reader, xDoc, al );
							al.Add("table");
							break;
						
						case "h1":
							// All six headings share one writer that takes the tag name as an
							// argument, so h1 through h6 differ only in that string.
							BlockElementWriter.WriteBlockElement(  reader, xDoc, "h1", al );
							al.Add("h1");
							break;
						
						case "h2":
							BlockElementWriter.WriteBlockElement(  reader, xDoc, "h2", al );
							al.Add("h2");
							break;
						
						case "h3":
							BlockElementWriter.WriteBlockElement(  reader, xDoc, "h3", al );
							al.Add("h3");
							break;

						case "h4":
							BlockElementWriter.WriteBlockElement(  reader, xDoc, "h4", al );
							al.Add("h4");
							break;
						
						case "h5":
							BlockElementWriter.WriteBlockElement(  reader, xDoc, "h5", al );
							al.Add("h5");
							break;
						
						case "h6":
							BlockElementWriter.WriteBlockElement(  reader, xDoc, "h6", al );
							al.Add("h6");
							break;






						case "script":
							// ScriptConverter receives no list, unlike the other converters here.
							ScriptConverter.ConvertScript( reader, xDoc );
							al.Add("script");
							break;						

						case "font":
							FontConverter.Convert( reader, xDoc, al );
							al.Add("font");
							break;						

						case "form":
							HtmlElementConverter.ConvertElement( reader, xDoc, al );
							al.Add("form");
							break;						
		
						
						case "label":
							LabelElement.ConvertLabel( reader, xDoc, al );
							al.Add("label");
							break;			

							


						case "input":	
							bool generate = false;
							// InputConverter sets generate through ref. When it comes back true, a
							// grey Browse... inline box is added after whatever the converter
							// wrote.
							InputConverter.Convert( reader, xDoc, ref generate );
							
							// If we are displaying input button/radio/image			
							if ( generate==true )
							{
								xDoc.WriteStartElement("fo:inline");
								xDoc.WriteAttributeString("margin-left", "2pt");
								xDoc.WriteAttributeString("margin-right", "2pt");
								xDoc.WriteAttributeString("background", "lightgrey");
								xDoc.WriteAttributeString("border", "1pt lightgrey outset");
								xDoc.WriteString("Browse...");
								xDoc.WriteEndElement(); // fo:inline
							}
							


							al.Add("input");	
							break;




						case "textarea":
							TextAreaConverter.Convert( reader, xDoc, al );
							al.Add("textarea");
							break;						



					} // switch
			
				} // while	

				// Called only when the loop ran, that is, for a non-empty th.
				xDoc.ResetState();

			} // not empty element
				


			// Write Closing Tags														
			xDoc.WriteEndElement(); // fo:block
			// The block was closed just above; the cell closes second because it was opened first.
			// PopElement then matches the PushElement at the top.
			xDoc.WriteEndElement();  // fo:table-cell
			xDoc.PopElement();






		} // Convert()
	}
}
