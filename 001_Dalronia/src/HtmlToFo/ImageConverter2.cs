namespace Dalronia.HtmlToFo {
	using System;
	using System.Xml;
	using System.Xml.Xsl;

	using System.Collections;

	/// <summary>
	/// Converts an HTML embed element into an fo:external-graphic carrying its source and size.
	/// </summary>
	internal class ImageConverter2 {
		public ImageConverter2() {
		}

		/// <summary>
		/// Writes the XSL:FO external-graphic element for an HTML embed element.
		/// </summary>
		/// <param name="reader">XmlReader from which elements and attributes are read from.</param>
		/// <param name="writer">XmlWriter into which formatting element is written to.</param>
		/// <param name="appliedStyle">Keeps track of applied formatting objects to the current XSL:FO element. Useful for setting attribute values.</param>
		public static void ConvertElement(XmlReader reader, FoXmlWriter writer,  ArrayList appliedStyle)  {
			writer.PushElement(reader.Name);
			writer.WriteStartElement("fo:external-graphic");

			string val=null;

			val=reader.GetAttribute("src");
			if(val!=null)
				writer.WriteAttributeString("src", val);
				
			// HTML width and height become the content size of the graphic and are copied
			// unchanged, so units or percentages pass through as written.
			val=reader.GetAttribute("width");
			if(val!=null)
				writer.WriteAttributeString("content-width", val);
				
			val=reader.GetAttribute("height");
			if(val!=null)
				writer.WriteAttributeString("content-height", val);

			reader.MoveToElement();

			// Any children of embed are read and dropped; the loop stops at the matching end tag
			// so the caller resumes after the element.
			if (!reader.IsEmptyElement) {
				while(reader.Read() && !(reader.NodeType==XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("embed")) ) {
					if(reader.NodeType==XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("embed")) {
						break;
					}
				}
			}
			
			writer.WriteEndElement();

			writer.PopElement();
		}//end of method
	}// end of class
}//end of namespace
