/*
 * Converts an HTML object element into XSL-FO wrapped in an fo:inline, choosing the output from
 * its type and data attributes. An SVG type with data becomes an fo:external-graphic; without
 * data, its inner markup is copied verbatim into an fo:instream-foreign-object. A missing type
 * with data also becomes an external graphic. Afterwards, unless the SVG markup has already been
 * consumed, the reader walks the object's children up to its closing tag, and only embed children
 * are converted.
 */
using System;
using System.Xml;
using System.Collections;



namespace Dalronia.HtmlToFo
{
	//===========================================================
	//  <object>
	//===========================================================
	internal class ObjectWriter
	{
		public ObjectWriter()
		{
		}

//---------------------------------------------------------------
		public static void WriteObject(
			XmlReader reader,
			FoXmlWriter writer,
			ArrayList precedingElements)
		{
			// PushElement pairs with PopElement at the end, and the fo:inline opened next is
			// closed just before that.
			writer.PushElement(reader.Name);
			writer.WriteStartElement("fo:inline");

			bool processChildren = true;

			string type = null;
			type = reader.GetAttribute("type");
			// The type check is a substring match, so "image/svg+xml" qualifies; any other
			// non-null type writes no graphic and only the child walk runs.
			if (type != null && type.IndexOf("svg") != -1)
			{
				string value = null;
				value = reader.GetAttribute("data");
				if (value != null)
				{
					writer.WriteStartElement("fo:external-graphic");
					writer.WriteAttributeString("src", value);
					processChildren = true;
				}
				else
				{
					writer.WriteStartElement("fo:instream-foreign-object");
					processChildren = false;
				}
				// width
				value = reader.GetAttribute("width");
				if (value != null)
				{
					writer.WriteAttributeString("width", value);
				}
				// height
				value = reader.GetAttribute("height");
				if (value != null)
				{
					writer.WriteAttributeString("height", value);
				}
				// style
				value = reader.GetAttribute("style");
				if (value != null)
				{
					new StyleAttribute(writer, value);
				}
				HtmlElementHelpers.CopyCssAttributes(reader, writer);

				// ReadInnerXml consumes the object's content and moves the reader past its end
				// tag, which is why processChildren is false on this path and the child loop is
				// skipped.
				if (!processChildren)
				{
					writer.WriteRaw(reader.ReadInnerXml());
				}

				writer.WriteEndElement();
			}
			else if (type == null)
			{
				// img
				string value = null;
				value = reader.GetAttribute("data");
				bool hasGraphic = false;
				if (value != null)
				{
					writer.WriteStartElement("fo:external-graphic");
					writer.WriteAttributeString("src", value);
					hasGraphic = true;
				}
				// width
				value = reader.GetAttribute("width");
				// When type is null and data is absent, no graphic is opened, so width, height and
				// style land on the enclosing fo:inline.
				if (value != null)
				{
					writer.WriteAttributeString("width", value);
				}
				// height
				value = reader.GetAttribute("height");
				if (value != null)
				{
					writer.WriteAttributeString("height", value);
				}
				// style
				value = reader.GetAttribute("style");
				if (value != null)
				{
					new StyleAttribute(writer, value);
				}
				HtmlElementHelpers.CopyCssAttributes(reader, writer);

				if (hasGraphic)
				{
					writer.WriteEndElement();
				}
			}
			if (processChildren)
			{
				ArrayList children = new ArrayList();
				reader.MoveToElement();
				if (!reader.IsEmptyElement)
				{
					writer.LoadStylesheets(reader);

					writer.GetLineNumber(reader);

					while (reader.Read())
					{
						// The loop stops at the first closing object tag; every other node,
						// including text, is read past without output unless it is an embed.
						if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("object"))
						{
							break;
						}

						writer.PageNumber = writer.GetLineNumber(reader);
						writer.Anchor = reader.Name;

						string name = reader.LocalName.ToLower();
						switch (name)
						{
							case "embed":
								ImageConverter2.ConvertElement(
									reader,
									writer,
									children);
								break;
						}
					}
				}
			}

			writer.WriteEndElement();

			writer.PopElement();
		}
	}
}
