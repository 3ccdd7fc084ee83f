/*
 * Turns an HTML tfoot element read from an XmlReader into an fo:table-footer on the FoXmlWriter.
 * The align, id, lang, dir and xml:lang attributes are copied across, and style goes to
 * StyleAttribute; then child nodes are read up to the closing tfoot tag. Loose text becomes its
 * own cell and block, entity references become preserved inline text, and tr, script, font, label,
 * input and textarea children go to their own converters. PushElement at the start and PopElement
 * at the end keep the writer's element stack balanced around the whole call.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace Dalronia.HtmlToFo
{
	internal class TableFooterConverter
	{
		public TableFooterConverter()
		{
		}

		/// <summary>
		/// The reader must sit on the tfoot start tag, because every attribute is read from it
		/// before any Read call moves it on. Child converters receive the local list al, not
		/// alStack.
		/// </summary>
		public static void Convert( XmlReader reader, FoXmlWriter xDoc, ArrayList alStack )
		{

			xDoc.PushElement( reader.Name );

			xDoc.WriteStartElement( "fo:table-footer");
		
			string aval = null;
			
			aval = reader.GetAttribute("align");
			if ( aval != null )
			{
				xDoc.WriteAttributeString("text-align", aval);
			}

	
			aval = reader.GetAttribute("id");
			if ( aval != null )
			{
				xDoc.WriteAttributeString("id", aval);
			}
	
			aval = reader.GetAttribute("lang");
			if ( aval != null )
			{
				// Hyphens become spaces, so lang="en-US" is written as language="en US".
				aval = aval.Replace("-"," ");				
				xDoc.WriteAttributeString("language", aval);
			}
	
			aval = reader.GetAttribute("dir");
			if ( aval != null )
			{
				xDoc.WriteAttributeString("dir", aval);
			}
	
			aval = reader.GetAttribute("xml:lang");
			if ( aval != null )
			{
				xDoc.WriteAttributeString("xml:lang", aval);
			}
	
			aval = reader.GetAttribute("style");
			if ( aval != null )
			{
				StyleAttribute s = new StyleAttribute( xDoc, aval );
			}
									



			ArrayList	al = new ArrayList();
		





			reader.MoveToElement();
			// A self-closing <tfoot/> skips the loop and leaves an empty fo:table-footer.
			if (!reader.IsEmptyElement) 
			{
				
				xDoc.LoadStylesheets( reader );


				string strElement = reader.Name;
				xDoc.GetLineNumber( reader );
				while (reader.Read()) 
				{
					if ((reader.NodeType == XmlNodeType.EndElement) && reader.LocalName.ToLower().Equals("tfoot"))
					{
						break;
					}
					
					xDoc.PageNumber = xDoc.GetLineNumber( reader );
					xDoc.Anchor = reader.Name;
					
					// ReadString gathers the text and leaves the reader on the next node, so the
					// checks below run against that node in the same pass.
					if ( XmlNodeType.CDATA== reader.NodeType || XmlNodeType.Text== reader.NodeType )
					{
						
						xDoc.WriteStartElement("fo:table-cell");
						xDoc.WriteStartElement("fo:block");
						xDoc.WriteString( reader.ReadString() );
						xDoc.WriteEndElement(); // fo:block
						xDoc.WriteEndElement(); // fo:table-cell
						
						
						
						
						
						al.Add("text");
					}
					if ( XmlNodeType.EntityReference== reader.NodeType)
					{
						xDoc.WriteStartElement("fo:inline");
						xDoc.WriteAttributeString("linefeed-treatment", "preserve");
						xDoc.WriteString( HtmlEntityDecoder.DecodeEntities( reader.Name ) );
						xDoc.WriteEndElement(); // fo:inline
						al.Add("text");
					}
				


					// Repeated because ReadString may have stopped on the closing tfoot tag;
					// without this check the loop would read on past the end of the footer.
					if ( (reader.NodeType == XmlNodeType.EndElement) && reader.LocalName.ToLower().Equals("tfoot") )
					{
						break;
					}
				
					// Names are matched lowercased. Any other element, such as a td placed
					// directly under tfoot, produces no output.
					switch( reader.LocalName.ToLower() )
					{

						case "tr":
							TableRowConverter.RenderTableRow( reader, xDoc, al );
							al.Add("tr");
							break;
						





						case "script":
							ScriptConverter.ConvertScript( reader, xDoc );
							al.Add("script");
							break;						

						case "font":
							FontConverter.Convert( reader, xDoc, al );
							al.Add("font");
							break;						

						case "label":
							LabelElement.ConvertLabel( reader, xDoc, al );
							al.Add("label");
							break;			

							


						case "input":	
							bool generate = false;
							// InputConverter sets generate through ref. When it comes back true, a
							// grey Browse... inline box is written after the input's own output.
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

				xDoc.ResetState();

			} // not empty element
			// Runs for empty and non-empty tfoot alike, so the footer element is always closed.
			xDoc.WriteEndElement();  // fo:table-footer
			xDoc.PopElement();
		} // Convert()
	}
}
