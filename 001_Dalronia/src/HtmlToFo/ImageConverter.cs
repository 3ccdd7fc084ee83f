/*
 * Converts an HTML img element into an fo:external-graphic. When
 * StyleAttribute.NeedsBlockContainer says so, the graphic is wrapped in a container: an
 * fo:block-container with an inner fo:block for position absolute, or otherwise an
 * fo:inline-container with an inner fo:block and fo:inline. In the wrapped case, exceptList names
 * the positioning properties placed on the container, and it is passed on when the graphic's own
 * style and CSS attributes are written. Any content inside the img element is skipped up to its
 * end tag, and every opened element is closed before PopElement.
 */
using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
namespace Dalronia.HtmlToFo {
	/// <summary>
	/// A class to handle the img tag.
	/// </summary>
	internal class ImageConverter {
		public ImageConverter() {}
		
		/// <summary>
		/// A static method to process the img tag.
		/// </summary>
		public static void Convert(System.Xml.XmlReader xmlReader, FoXmlWriter xslfoWriter, System.Collections.ArrayList skipXmlCommentBuf) {
			xslfoWriter.PushElement(xmlReader.Name);
			
			string style = xmlReader.GetAttribute("style");
					
			bool isAbsolute = false;
			bool hasWrapper = false;
			// This list stays empty unless a wrapper is opened, in which case it holds position,
			// top, bottom, left and right.
			ArrayList exceptList = new ArrayList();
			
			if (StyleAttribute.NeedsBlockContainer(style, xmlReader, xslfoWriter)) {
				exceptList.Add("position");
				exceptList.Add("top");
				exceptList.Add("bottom");
				exceptList.Add("left");
				exceptList.Add("right");
						
				// As elsewhere, the inline style wins and GetAttributeValue is only a fallback.
				// Only the exact value "absolute" selects the block-container.
				string position = StyleAttribute.GetAttribute(style, "position");
				if (position == null) {
					position = HtmlElementHelpers.GetAttributeValue(xmlReader, xslfoWriter, "position");
				}

				//start a new block or inline container
				if (position == "absolute") {
					xslfoWriter.WriteStartElement("fo:block-container");
					isAbsolute = true;
				} else {
					xslfoWriter.WriteStartElement("fo:inline-container");
				}
				string aux_style = null;
				// Plain HTML attributes with these names are copied as-is onto the container.
				aux_style = xmlReader.GetAttribute("top");
				if (aux_style != null) {
					xslfoWriter.WriteAttributeString("top", aux_style);
				}
							
				aux_style = xmlReader.GetAttribute("bottom");
				if (aux_style != null) {
					xslfoWriter.WriteAttributeString("bottom", aux_style); 
				}

				aux_style = xmlReader.GetAttribute("left");
				if (aux_style != null) {
					xslfoWriter.WriteAttributeString("left", aux_style);
				}

				aux_style = xmlReader.GetAttribute("right");
				if (aux_style != null) {
					xslfoWriter.WriteAttributeString("right", aux_style);
				}

				aux_style = xmlReader.GetAttribute("position");
				if (aux_style != null) {
					xslfoWriter.WriteAttributeString("position", aux_style);
				}
				
				aux_style = xmlReader.GetAttribute("width");
				if (aux_style != null) {
					xslfoWriter.WriteAttributeString("width", aux_style);
				}

				aux_style = xmlReader.GetAttribute("height");
				if (aux_style != null) {
					xslfoWriter.WriteAttributeString("height", aux_style);
				}
						
				// width and height can be written up to three times on the container: from the
				// HTML attribute, from the inline style, then from GetAttributeValue. How
				// FoXmlWriter treats repeats decides which value wins, so this order matters.
				aux_style = xmlReader.GetAttribute("style");
				if (aux_style != null) {
					StyleAttribute.WriteContainerStyle(xslfoWriter, aux_style);
				}
						
				string width = StyleAttribute.GetAttribute(aux_style, "width");
				if (width != null) {
					xslfoWriter.WriteAttributeString("width", width); 
				}

				string height = StyleAttribute.GetAttribute(aux_style, "height");
				if (height != null) {
					xslfoWriter.WriteAttributeString("height", height); 
				}
				
				StyleAttribute.WriteContainerAttributes(xmlReader, xslfoWriter);

				width = HtmlElementHelpers.GetAttributeValue(xmlReader, xslfoWriter, "width");
				if (width != null) {
					xslfoWriter.WriteAttributeString("width", width);
				}

				height = HtmlElementHelpers.GetAttributeValue(xmlReader, xslfoWriter, "height");
				if (height != null) {
					xslfoWriter.WriteAttributeString("height", height);
				}

				// With no absolute position, the graphic sits in block then inline inside the
				// inline-container. hasWrapper records that these elements need closing.
				xslfoWriter.WriteStartElement("fo:block");
					
				if (!isAbsolute) {
					xslfoWriter.WriteStartElement("fo:inline");
				}
							
				hasWrapper = true;
			}

			xslfoWriter.WriteStartElement("fo:external-graphic");
					
			string attributeValue = null;
			attributeValue = xmlReader.GetAttribute("width");
			if (attributeValue != null) {
				xslfoWriter.WriteAttributeString("content-width", attributeValue, true);
			}

			attributeValue = xmlReader.GetAttribute("height");
			if (attributeValue != null) {
				xslfoWriter.WriteAttributeString("content-height", attributeValue, true);
			}
					
			attributeValue = xmlReader.GetAttribute("src");
			if (attributeValue != null) {
				xslfoWriter.WriteAttributeString("src", attributeValue);
			}

			attributeValue = xmlReader.GetAttribute("align");
			if (attributeValue != null) {
				// Only left and right become a float. Other align values such as middle are
				// dropped.
				if (attributeValue.Equals("left") || attributeValue.Equals("right")) { 
					xslfoWriter.WriteAttributeString("float", attributeValue);
				}
			}

			attributeValue = xmlReader.GetAttribute("id");
			if (attributeValue != null) {
				xslfoWriter.WriteAttributeString("id", attributeValue);
			}
					
			attributeValue = xmlReader.GetAttribute("lang");
			if (attributeValue != null) {
				attributeValue = attributeValue.Replace("-", " ");				
				xslfoWriter.WriteAttributeString("language", attributeValue);
			}
						
			attributeValue = xmlReader.GetAttribute("dir");
			if (attributeValue != null) {
				xslfoWriter.WriteAttributeString("dir", attributeValue);
			}

			attributeValue = xmlReader.GetAttribute("xml:lang");
			if (attributeValue != null) {
				xslfoWriter.WriteAttributeString("xml:lang", attributeValue);
			}
					
			attributeValue = xmlReader.GetAttribute("style");
			if (attributeValue != null) {
				// exceptList is passed so the style writer can tell which positioning properties
				// were already handled on the wrapper.
				new StyleAttribute(xslfoWriter, attributeValue, exceptList, true);
			}
			
			HtmlElementHelpers.CopyCssAttributes(xmlReader, xslfoWriter, exceptList, true);
			
			xmlReader.MoveToElement();	//Moves the reader back to the element node if the 
			//reader is positioned on an attribute node.
					
			if (xmlReader.IsEmptyElement) { //just img with src
				//do nothing
			} else {
				while (xmlReader.Read()) { //skip everything up to the closing img tag
					if((xmlReader.NodeType == System.Xml.XmlNodeType.EndElement) && xmlReader.LocalName.ToLower().Equals("img")) {
						break;	//exits the while statement loop
					}
				}
			}

			// Each WriteEndElement closes the innermost open element. Non-absolute: graphic,
			// inline, block, then the container below (4 closes for 4 opens). Absolute: graphic,
			// block, then the container (3 for 3). With no wrapper, only the graphic is closed
			// below.
			if (hasWrapper) {
				xslfoWriter.WriteEndElement();
				xslfoWriter.WriteEndElement();
				if (!isAbsolute) {
					xslfoWriter.WriteEndElement();
				}
			}
						
			xslfoWriter.WriteEndElement();
			
			xslfoWriter.PopElement();
		}
	}
}
