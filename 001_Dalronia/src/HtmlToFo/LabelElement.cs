/*
 * Turns an HTML label element into a single fo:inline that carries the label's id, language,
 * direction and style, then streams its content into it. Text and decoded entities are written
 * directly, and only input, br, script, font and textarea children get their own converters. Tags
 * of any other child are dropped, while their text still comes through on later passes of the
 * loop. There is no display handling, so a label is always inline.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// Converts an HTML label element to XSL-FO.
	/// Attributes
	///(none)	Class	(none)
	///(none)	Title	(none)
	///style	style	CSS style information
	///inherited	Xml:space	(none)
	///id	id	unique id
	///lang	xml:lang	language code
	///dir	dir	text direction code
	/// </summary>
	internal class LabelElement
	{
		public LabelElement()
		{

		}

		/// <summary>
		/// Expects the reader on the label start tag and leaves it on the matching end tag. An
		/// empty &lt;label/&gt; still produces an empty fo:inline.
		/// </summary>
		public static void ConvertLabel(XmlReader reader,FoXmlWriter writer,ArrayList parentElements)
		{
			writer.PushElement(reader.Name);

			writer.WriteStartElement( "fo:inline" );

			string tempId = null;
			tempId = reader.GetAttribute("id");
			if (tempId != null)
			{
				writer.WriteAttributeString("id", tempId);
			}

			tempId = reader.GetAttribute("lang");
			if (tempId != null)
			{
				// lang="en-US" is written as language="en US".
				tempId = tempId.Replace("-", " ");
				writer.WriteAttributeString("language", tempId); //fo:block does not have lang attribute, so its mapped to language
			}

			tempId = reader.GetAttribute("dir");
			if (tempId != null)
			{
				writer.WriteAttributeString("dir", tempId);
			}

			tempId = reader.GetAttribute("xml:lang");
			if (tempId != null)
			{
				writer.WriteAttributeString("xml:lang", tempId);
			}

			tempId = reader.GetAttribute("style");
			if (tempId != null)
			{
				new StyleAttribute(writer,tempId); // parse style attributes in the fo:inline element;
			}

			HtmlElementHelpers.CopyCssAttributes(reader, writer); // parse class attributes in the fo:inline element;

			ArrayList childElements = new ArrayList();

			reader.MoveToElement();
			if (!reader.IsEmptyElement)
			{
				writer.LoadStylesheets(reader);

				writer.GetLineNumber(reader);
				// Stops at the first label end tag, compared case-insensitively. The check after
				// the text branches catches the case where ReadString has already stopped on that
				// tag.
				while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().ToLower().Equals("label"))) //has chilren
				{ 
					writer.PageNumber=writer.GetLineNumber(reader);
					writer.Anchor=reader.Name;
					if( XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text== reader.NodeType)
					{
						writer.WriteString(reader.ReadString());
						childElements.Add("text");
					}
					if( XmlNodeType.EntityReference == reader.NodeType)
					{
						writer.WriteStartElement("fo:inline");
						writer.WriteAttributeString("linefeed-treatment","preserve");
						writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
						writer.WriteEndElement();
						childElements.Add("text");
					}
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("label" )) 
					{
						break;
					}
					switch (reader.LocalName.ToLower())
					{
						// Unlike the other cases, an input is not added to childElements. A file
						// input gets the grey "Browse..." inline written after it.
						case  "input" :
						{
							bool isFileInput=false;
							InputConverter.Convert(reader,writer,ref isFileInput); 
							if (isFileInput)
							{
								writer.WriteStartElement("fo:inline");
								writer.WriteAttributeString("margin-left","2pt");
								writer.WriteAttributeString("margin-right","2pt");
								writer.WriteAttributeString("background","lightgrey");
								writer.WriteAttributeString("border","1pt lightgrey outset");
								writer.WriteString("Browse...");
								writer.WriteEndElement();
							}
							break;
						}
						case  "br"  :
						{
							BrConverter.Convert(reader,writer,childElements); 
							childElements.Add("br");
							break; 
						}
						case  "script"  :
						{
							ScriptConverter.ConvertScript(reader,writer);								
							childElements.Add("script");
							break;
						}
						case  "font"  :
						{
							FontConverter.Convert(reader,writer,childElements);
							childElements.Add("font");
							break; 
						}
							
						case  "textarea"  :
						{
							TextAreaConverter.Convert(reader,writer,childElements); 
							childElements.Add("textarea");
							break; 
						}


					}
				}
				writer.ResetState();
			}
			// Closes the fo:inline opened at the start, after all children have been written.
			writer.WriteEndElement();

			writer.PopElement();
		}
	}
}
