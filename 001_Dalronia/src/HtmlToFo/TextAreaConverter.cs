/*
 * Turns an HTML textarea into an fo:block-container drawn as a bordered box, with the textarea's
 * contents written into an inner fo:block. The display property decides the path. It is looked up
 * in the inline style and, failing that, through HtmlElementHelpers. When it equals "none", no
 * container is opened and every child is routed to a second FoXmlWriter over a StringWriter
 * instead of the real writer. Child nodes are read until the closing textarea tag and dispatched
 * by name to inline, block, heading, table, list, script, font and form converters. The visible
 * path records each handled child's name in al and the hidden path does not, while PushElement and
 * PopElement bracket the whole call.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace Dalronia.HtmlToFo
{
	internal class TextAreaConverter
	{
		public TextAreaConverter()
		{
		}


		/*
				   
				Attribute 		Value 	 
				accesskey 		character	 
				cols 		number		 
				disabled 		disabled	 
				name 		cdata		 
				readonly 		readonly	 
				rows 		number		 
				tabindex 		number
				dir				ltr 
								rtl	 
				id 		id		 
				lang 		language code		 
				onblur 		script		 
				onchange 		script		 
				onclick 		script		 
				ondblclick 		script		 
				onfocus 		script		 
				onkeydown 		script		 
				onkeypress 		script		 
				onkeyup 		script		 
				onmousedown 		script		 
				onmousemove 		script		 
				onmouseout 		script		 
				onmouseover 		script		 
				onmouseup 		script		 
				onselect 		script			 
				style 		style		 
				title 		cdata		 
				xml:lang 		language code			 
				
		 */

		public static void Convert( XmlReader reader, FoXmlWriter xDoc, ArrayList alStack )
		{
			// Pushed before anything else and popped at the very end, whether or not the box is
			// drawn.
			xDoc.PushElement( reader.Name );

			// display:none
			// In this case the contents are written to a discarded writer
			bool nogenerate = false;
			// The inline style is consulted first; HtmlElementHelpers is asked only when style
			// yields no display value.
			string display = StyleAttribute.GetAttribute( reader.GetAttribute("style"), "display" );
			if ( display == null )
			{
				display = HtmlElementHelpers.GetAttributeValue( reader, xDoc, "display" );
			}
			// The comparison is exact and case-sensitive, so a value such as "None" counts as
			// visible.
			if ( display == "none" ) 
			{
				nogenerate=true;
			}

			// nogenerate and the display != "none" tests always agree, since both come from the
			// same display value.
			StringWriter strwOut = null;
			if ( display != "none" )
			{
			
				// wrap contents in TextArea box
				xDoc.WriteStartElement( "fo:block-container" );
				string cols = null;
				// The value is appended to "em" as a string, so cols="40" rows="5" gives
				// width="40em" and height="5em".
				cols = reader.GetAttribute("cols");
				if ( cols!= null )
				{
					xDoc.WriteAttributeString("width",  cols + "em" );
				}

				string rows = null;
				rows = reader.GetAttribute("rows");
				if ( rows != null )
				{
					// rows maps to height in the same way that cols maps to width.
					xDoc.WriteAttributeString("height",  rows + "em" );
				}
				


				string s1 = null;
				s1 = reader.GetAttribute("style");
				if ( s1 != null )
				{
					// Style is processed only on the visible path, while the block-container can
					// still take attributes.
					StyleAttribute s = new StyleAttribute( xDoc, s1 );
				}


				// font properties	
				HtmlElementHelpers.CopyCssAttributes( reader, xDoc );



				// These fixed values are written after the style and CSS attributes, giving every
				// visible textarea a grey inset border and visible overflow.
				xDoc.WriteAttributeString("border", "1pt grey inset");
				xDoc.WriteAttributeString("overflow", "visible");
				xDoc.WriteAttributeString("top", "100%");
				
				// Opened last, so that all container attributes above are already written; visible
				// content goes into this block.
				xDoc.WriteStartElement("fo:block");

			}

								// Create Writer to trap contents..
			strwOut = new StringWriter();
			// The capturing writer shares xDoc's ConversionContext and RenderContext. It is built
			// on both paths, but only hidden content is ever written to it, and this method never
			// reads strwOut back.
			FoXmlWriter xDocNEW = new FoXmlWriter( strwOut, xDoc.ConversionContext , xDoc.RenderContext );
		
			// Filled only on the visible path, yet handed to every child converter, hidden ones
			// included.
			ArrayList	al = new ArrayList();
		






			reader.MoveToElement();
			// An empty <textarea/> gives an empty box when visible, and no output at all when
			// hidden.
			if (!reader.IsEmptyElement) 
			{
				
				// Stylesheets are loaded through xDoc even when the contents are hidden.
				xDoc.LoadStylesheets( reader );


				string strElement = reader.Name;
				xDoc.GetLineNumber( reader );
				// The loop ends at the closing textarea tag or when the reader runs out of nodes.
				while (reader.Read()) 
				{
					// LocalName is lowercased first, so TEXTAREA also ends the loop.
					if ((reader.NodeType == XmlNodeType.EndElement) && reader.LocalName.ToLower().Equals("textarea"))
					{
						break;
					}
					
					// PageNumber and Anchor are set on xDoc on both paths, so xDoc is updated for
					// hidden content too.
					xDoc.PageNumber = xDoc.GetLineNumber( reader );
					xDoc.Anchor = reader.Name;
					
					
					
					// ReadString reads the text and stops on the next node, which the checks below
					// then see in the same pass.
					if ( XmlNodeType.CDATA== reader.NodeType || XmlNodeType.Text== reader.NodeType )
					{
						if ( nogenerate==false )
						{
							xDoc.WriteString( reader.ReadString() );
							al.Add("text");
						}
						else 
						{
							// Hidden text goes to the capturing writer and is not recorded in al.
							xDocNEW.WriteString( reader.ReadString() );
						}
					}


					// The entity name is decoded by HtmlEntityDecoder and wrapped in an inline
					// with linefeeds preserved, on whichever writer is active.
					if ( XmlNodeType.EntityReference== reader.NodeType)
					{
						if ( nogenerate==false )
						{
							xDoc.WriteStartElement("fo:inline");
							xDoc.WriteAttributeString("linefeed-treatment", "preserve");
							xDoc.WriteString( HtmlEntityDecoder.DecodeEntities( reader.Name ) );
							xDoc.WriteEndElement(); // fo:inline
							al.Add("text");
						}
						else 
						{
							xDocNEW.WriteStartElement("fo:inline");
							xDocNEW.WriteAttributeString("linefeed-treatment", "preserve");
							xDocNEW.WriteString( HtmlEntityDecoder.DecodeEntities( reader.Name ) );
							xDocNEW.WriteEndElement(); // fo:inline
						}
					}
				


					// Catches a closing textarea tag reached by ReadString; without it the loop
					// would read on past the element.
					if ( (reader.NodeType == XmlNodeType.EndElement) && reader.LocalName.ToLower().Equals("textarea") )
					{
						break;
					}
				
					// Every case has the same shape. The visible path calls the converter on xDoc
					// and records the tag in al, while the hidden path calls the same converter on
					// xDocNEW and records nothing. Converters run in full on both paths; only the
					// output target changes. Names with no case produce no output.
					switch( reader.LocalName.ToLower() )
					{

						case "abbr":
							if ( nogenerate==false )
							{
								ElementConverter.ConvertElement( reader, xDoc, al );
								al.Add("abbr");
							}
							else 
							{
								ElementConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;
			
						case "acronym":
							if ( nogenerate==false )
							{
								ElementConverter2.ConvertElement( reader, xDoc, al );
								al.Add("acronym");
							}
							else 
							{
								ElementConverter2.ConvertElement( reader, xDocNEW, al );
							}
							break;


						case "br":
							if ( nogenerate==false )
							{
								BrConverter.Convert( reader, xDoc, al );
								al.Add("br");
							}
							else 
							{
								BrConverter.Convert( reader, xDocNEW, al );
							}
							break;

						case "cite":
							if ( nogenerate==false )
							{
								CiteConverter.WriteCite( reader, xDoc, al );
								al.Add("cite");
							}
							else 
							{
								CiteConverter.WriteCite( reader, xDocNEW, al );
							}
							break;
			
						case "code":
							if ( nogenerate==false )
							{
								ElementConverter3.Convert( reader, xDoc, al );
								al.Add("code");
							}
							else 
							{
								ElementConverter3.Convert( reader, xDocNEW, al );
							}
							break;
			
						case "dfn":
							if ( nogenerate==false )
							{
								FoElementWriter.WriteElement( reader, xDoc, al );
								al.Add("dfn");
							}
							else 
							{
								FoElementWriter.WriteElement( reader, xDocNEW, al );
							}
							break;

						case "em":
							if ( nogenerate==false )
							{
								InlineTextConverter.ConvertElement( reader, xDoc, al );
								al.Add("em");
							}
							else 
							{
								InlineTextConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;
			
						case "kbd":
							if ( nogenerate==false )
							{
								KbdElement.ConvertKbd( reader, xDoc, al );
								al.Add("kbd");
							}
							else 
							{
								KbdElement.ConvertKbd( reader, xDocNEW, al );
							}
							break;
			
						case "q":
							if ( nogenerate==false )
							{
								HtmlToFoConverter.ConvertElement( reader, xDoc, al );
								al.Add("q");
							}
							else 
							{
								HtmlToFoConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;
			
						case "samp":
							if ( nogenerate==false )
							{
								ElementConverter4.ConvertElement( reader, xDoc, al );
								al.Add("samp");
							}
							else 
							{
								ElementConverter4.ConvertElement( reader, xDocNEW, al );
							}
							break;

						case "span":
							if ( nogenerate==false )
							{
								StyledElementConverter.ConvertElement( reader, xDoc, al );
								al.Add("span");
							}
							else 
							{
								StyledElementConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;
						
						case "strong":
							if ( nogenerate==false )
							{
								BlockElementConverter.Convert( reader, xDoc, al );
								al.Add("strong");
							}
							else 
							{
								BlockElementConverter.Convert( reader, xDocNEW, al );
							}
							break;
						
						case "var":
							if ( nogenerate==false )
							{
								ElementConverter5.Convert( reader, xDoc, al );
								al.Add("var");
							}
							else 
							{
								ElementConverter5.Convert( reader, xDocNEW, al );
							}
							break;
				
						case "b":
							if ( nogenerate==false )
							{
								BoldElementConverter.ConvertElement( reader, xDoc, al );
								al.Add("b");
							}
							else 
							{
								BoldElementConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;


						case "big":
							if ( nogenerate==false )
							{
								ElementConverter6.ConvertElement( reader, xDoc, al );
								al.Add("big");
							}
							else 
							{
								ElementConverter6.ConvertElement( reader, xDocNEW, al );
							}
							break;

						case "i":
							if ( nogenerate==false )
							{
								BlockElementConverter2.Convert( reader, xDoc, al );
								al.Add("i");
							}
							else 
							{
								BlockElementConverter2.Convert( reader, xDocNEW, al );
							}
							break;
						
						case "small":
							if ( nogenerate==false )
							{
								SmallElement.Convert( reader, xDoc, al );
								al.Add("small");
							}
							else 
							{
								SmallElement.Convert( reader, xDocNEW, al );
							}
							break;

						case "sub":
							if ( nogenerate==false )
							{
								SubscriptConverter.ConvertElement( reader, xDoc, al );
								al.Add("sub");
							}
							else 
							{
								SubscriptConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;
						
						case "sup":
							if ( nogenerate==false )
							{
								SuperscriptConverter.ConvertElement( reader, xDoc, al );
								al.Add("sup");
							}
							else 
							{
								SuperscriptConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;
						
						case "tt":
							if ( nogenerate==false )
							{
								TeletypeConverter.RenderTeletype( reader, xDoc, al );
								al.Add("tt");
							}
							else 
							{
								TeletypeConverter.RenderTeletype( reader, xDocNEW, al );
							}
							break;
						
						case "del":
							if ( nogenerate==false )
							{
								DelElementConverter.ConvertDelElement( reader, xDoc, al );
								al.Add("del");
							}
							else 
							{
								DelElementConverter.ConvertDelElement( reader, xDocNEW, al );
							}
							break;
						
						case "ins":
							if ( nogenerate==false )
							{
								InsConverter.ConvertInlineElement( reader, xDoc, al );
								al.Add("ins");
							}
							else 
							{
								InsConverter.ConvertInlineElement( reader, xDocNEW, al );
							}
							break;
						
						case "bdo":
							if ( nogenerate==false )
							{
								BdoConverter.ConvertBdo( reader, xDoc, al );
								al.Add("bdo");
							}
							else 
							{
								BdoConverter.ConvertBdo( reader, xDocNEW, al );
							}
							break;
						
						// Hidden images still pass through ImageConverter, but with the capturing
						// writer as target.
						case "img":
							if ( nogenerate==false )
							{
								ImageConverter.Convert( reader, xDoc, al );
								al.Add("img");
							}
							else 
							{
								ImageConverter.Convert( reader, xDocNEW, al );
							}
							break;

						case "a":
							if ( nogenerate==false )
							{
								AnchorConverter.Convert( reader, xDoc, al );
								al.Add("a");
							}
							else 
							{
								AnchorConverter.Convert( reader, xDocNEW, al );
							}
							break;

						case "p":
							if ( nogenerate==false )
							{
								ParagraphHandler.Convert( reader, xDoc, al );
								al.Add("p");
							}
							else 
							{
								ParagraphHandler.Convert( reader, xDocNEW, al );
							}
							break;
						
						case "pre":
							if ( nogenerate==false )
							{
								BlockConverter.ConvertElement( reader, xDoc, al );
								al.Add("pre");
							}
							else 
							{
								BlockConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;

						case "div":
							if ( nogenerate==false )
							{
								DivConverter.RenderBlock( reader, xDoc, al );
								al.Add("div");
							}
							else 
							{
								DivConverter.RenderBlock( reader, xDocNEW, al );
							}
							break;
						
						case "blockquote":
							if ( nogenerate==false )
							{
								BlockConverter2.ConvertBlock( reader, xDoc, al );
								al.Add("blockquote");
							}
							else 
							{
								BlockConverter2.ConvertBlock( reader, xDocNEW, al );
							}
							break;
						
						case "address":
							if ( nogenerate==false )
							{
								AddressConverter.ConvertElement( reader, xDoc, al );
								al.Add("address");
							}
							else 
							{
								AddressConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;
						
						case "hr":
							if ( nogenerate==false )
							{
								HorizontalRuleWriter.WriteHorizontalRule( reader, xDoc, al );
								al.Add("hr");
							}
							else 
							{
								HorizontalRuleWriter.WriteHorizontalRule( reader, xDocNEW, al );
							}
							break;

						case "table":
							if ( nogenerate==false )
							{
								TableConverter.ConvertElement( reader, xDoc, al );
								al.Add("table");
							}
							else 
							{
								TableConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;
						
						// All six headings go through one writer that receives the level as the
						// tag string.
						case "h1":
							if ( nogenerate==false )
							{
								BlockElementWriter.WriteBlockElement(  reader, xDoc, "h1", al );
								al.Add("h1");
							}
							else 
							{
								BlockElementWriter.WriteBlockElement(  reader, xDocNEW, "h1", al );
							}
							break;
						
						case "h2":
							if ( nogenerate==false )
							{
								BlockElementWriter.WriteBlockElement(  reader, xDoc, "h2", al );
								al.Add("h2");
							}
							else 
							{
								BlockElementWriter.WriteBlockElement(  reader, xDocNEW, "h2", al );
							}
							break;
						
						case "h3":
							if ( nogenerate==false )
							{
								BlockElementWriter.WriteBlockElement(  reader, xDoc, "h3", al );
								al.Add("h3");
							}
							else 
							{
								BlockElementWriter.WriteBlockElement(  reader, xDocNEW, "h3", al );
							}
							break;

						case "h4":
							if ( nogenerate==false )
							{
								BlockElementWriter.WriteBlockElement(  reader, xDoc, "h4", al );
								al.Add("h4");
							}
							else 
							{
								BlockElementWriter.WriteBlockElement(  reader, xDocNEW, "h4", al );
							}
							break;
						
						case "h5":
							if ( nogenerate==false )
							{
								BlockElementWriter.WriteBlockElement(  reader, xDoc, "h5", al );
								al.Add("h5");
							}
							else 
							{
								BlockElementWriter.WriteBlockElement(  reader, xDocNEW, "h5", al );
							}
							break;
						
						case "h6":
							if ( nogenerate==false )
							{
								BlockElementWriter.WriteBlockElement(  reader, xDoc, "h6", al );
								al.Add("h6");
							}
							else 
							{
								BlockElementWriter.WriteBlockElement(  reader, xDocNEW, "h6", al );
							}
							break;

						// List elements have cases here but not in the table converters above.
						case "ol":
							if ( nogenerate==false )
							{
								OrderedListHandler.Convert( reader, xDoc, al );
								al.Add("ol");
							}
							else 
							{
								OrderedListHandler.Convert( reader, xDocNEW, al );
							}
							break;						


						case "ul":
							if ( nogenerate==false )
							{
								UnorderedListConverter.RenderUnorderedList( reader, xDoc, al );
								al.Add("ul");
							}
							else 
							{
								UnorderedListConverter.RenderUnorderedList( reader, xDocNEW, al );
							}
							break;						


						case "dl":
							if ( nogenerate==false )
							{
								DefinitionListConverter.RenderDefinitionList( reader, xDoc, al );
								al.Add("dl");
							}
							else 
							{
								DefinitionListConverter.RenderDefinitionList( reader, xDocNEW, al );
							}
							break;						

						// A bare li has no enclosing list, so one fo:list-block is opened and
						// closed just around it, on whichever writer is active.
						case "li":
							if ( nogenerate==false )
							{
								xDoc.WriteStartElement( "fo:list-block" );
								ListItemWriter.WriteListItem( reader, xDoc, true, 0, al );
								xDoc.WriteEndElement();
								al.Add("li");
							}
							else 
							{
								xDocNEW.WriteStartElement( "fo:list-block" );
								ListItemWriter.WriteListItem( reader, xDocNEW, true, 0, al );
								xDocNEW.WriteEndElement();
							}
							break;						

						case "script":
							// ScriptConverter takes only the reader and a writer, with no list.
							if ( nogenerate==false )
							{
								ScriptConverter.ConvertScript( reader, xDoc );
								al.Add("script");
							}
							else 
							{
								ScriptConverter.ConvertScript( reader, xDocNEW );
							}
							break;						

						case "font":
							if ( nogenerate==false )
							{
								FontConverter.Convert( reader, xDoc, al );
								al.Add("font");
							}
							else 
							{
								FontConverter.Convert( reader, xDocNEW, al );
							}
							break;						

						// Forms nested in a hidden textarea are captured in the same way as every
						// other child.
						case "form":
							if ( nogenerate==false )
							{
								HtmlElementConverter.ConvertElement( reader, xDoc, al );
								al.Add("form");
							}
							else 
							{
								HtmlElementConverter.ConvertElement( reader, xDocNEW, al );
							}
							break;						
						
					} // switch
			
				} // while	



				// Runs only when the loop ran, and always on xDoc, in both modes.
				xDoc.ResetState();

			} // not empty element


			// Write Closing Block	
			if ( display != "none" )
			{
				// Guarded by the same display test as the opening, so the block and
				// block-container are closed only if they were opened, inner block first.
				xDoc.WriteEndElement(); // fo:block

				xDoc.WriteEndElement(); // fo:block-container
			}



			// Balances the PushElement at the top on every path.
			xDoc.PopElement();
		} // Convert()
	}
}
