using System;
using System.Xml;
using System.Windows.Forms;
namespace Dalronia.HtmlToFo {
	/// <summary>
	/// A class to handle the input tag.
	/// </summary>
	internal class InputConverter {
		public InputConverter() {}
	    
		/// <summary>
		/// A static method to process the input tag.
		/// </summary>
		/// <param name="no_Bogus">Set to true when the caller should write a Browse button after the field.</param>
		public static void Convert(System.Xml.XmlReader xmlReader, FoXmlWriter xslfoWriter, ref bool no_Bogus) {
			xslfoWriter.PushElement(xmlReader.Name);
						
			xslfoWriter.WriteStartElement("fo:inline");
			xslfoWriter.WriteAttributeString("wrap-option", "no-wrap");
						
			string attributeValue = null;	
			attributeValue = xmlReader.GetAttribute("size");
			if (attributeValue != null) {
				// size counts characters, so size="10" becomes width "10em".
				xslfoWriter.WriteAttributeString("width", attributeValue+"em");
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
				new StyleAttribute(xslfoWriter, attributeValue);
			}

			HtmlElementHelpers.CopyCssAttributes(xmlReader, xslfoWriter);
						
			xslfoWriter.WriteAttributeString("margin-left", "2pt");
			xslfoWriter.WriteAttributeString("margin-right", "2pt");

			//process other styles specific to this tag
			attributeValue = xmlReader.GetAttribute("type");
			string value = "";	//default value
			switch (attributeValue) {
				case "checkbox":
					xslfoWriter.WriteAttributeString("font-size", "0.5em");
					xslfoWriter.WriteAttributeString("background", "white");
					xslfoWriter.WriteAttributeString("border", "1pt grey inset");	

					// Two non-breaking spaces form the checkbox square, shrunk by the 0.5em font
					// size.
					xslfoWriter.WriteRaw("&#160; &#160;");
					
					break;

				case "submit":
				case "reset":
				case "button":
					xslfoWriter.WriteAttributeString("background", "lightgrey");
					xslfoWriter.WriteAttributeString("border", "1pt lightgrey outset");

					value = xmlReader.GetAttribute("value");

					if (value != null) {
						// A given value is used as the caption even when it is empty; the defaults
						// apply only when value is missing.
						xslfoWriter.WriteString(value);
					} else if (attributeValue == "submit") {
						xslfoWriter.WriteString("Submit Query");
					} else if (attributeValue == "reset") {
						xslfoWriter.WriteString("Reset");
					} else if (attributeValue == "button") {
						xslfoWriter.WriteRaw("&#160; ");
					} 
					break;
				case "file":
					xslfoWriter.WriteAttributeString("background", "white");
					xslfoWriter.WriteAttributeString("border", "1pt grey inset");

					// Eleven non-breaking spaces give the empty file field its width.
					xslfoWriter.WriteRaw("&#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160;");

					//the caller writes the Browse button
					no_Bogus = true;
					break;
				case "image":
					value = xmlReader.GetAttribute("src");
					xslfoWriter.WriteStartElement("fo:external-graphic");
					if (value != null) {
						xslfoWriter.WriteAttributeString("src", value);
					}
					xslfoWriter.WriteEndElement();
	
					break;
				case "hidden":
					//do nothing
					break;
				case "radio":
					//do nothing
					break;
				default:
					xslfoWriter.WriteAttributeString("background", "white");
					xslfoWriter.WriteAttributeString("border", "1pt grey inset");

					value = xmlReader.GetAttribute("value");

					// The value is escaped before WriteRaw, then padded with one "&#160; " per
					// character short of 20; values of 20 or more characters get no padding.
					if ( (value != null) && (attributeValue != "password") ) {
						string temp_value = System.Security.SecurityElement.Escape(value);
						temp_value += " ";
						// The padding count uses the unescaped length, so "abc" gets 17 padding
						// units.
						for (int i = 0; i < (20 - value.Length); i++) {
							temp_value += "&#160; ";
						}
						xslfoWriter.WriteRaw(temp_value);
					} else if (attributeValue == "password") {
						string masked_value = "";
						if (value != null) {
							// Each character becomes one asterisk, so a password never shows its
							// text.
							for (int i = 0; i < value.Length; i++) {
								masked_value += "*";
							}
							masked_value += " ";
							for (int i = 0; i < (20 - value.Length); i++) {
								masked_value += "&#160; ";
							}
							xslfoWriter.WriteRaw(masked_value);
						} else {
							// With no value, 15 non-breaking spaces keep the same width as an
							// empty text field.
							xslfoWriter.WriteRaw("&#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160;");
						}
					} else {
						xslfoWriter.WriteRaw("&#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160; &#160;");
					}

					break;

			}
		
			xmlReader.MoveToElement();	//Moves the reader back to the element node if the 
										//reader is positioned on an attribute node.
						
			if (xmlReader.IsEmptyElement) { //just input with type
				//do nothing
			} else {
				while (xmlReader.Read()) {
					// Any content inside input is consumed and discarded up to the closing tag.
					if( (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement) && xmlReader.LocalName.ToLower().ToLower().Equals("input")) {	//skip up to the closing input tag
						break;	//exits the while statement loop
					}
				}
			}
			
			xslfoWriter.WriteEndElement();
			xslfoWriter.PopElement();
		}
	}
}
