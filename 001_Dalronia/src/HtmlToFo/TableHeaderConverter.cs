/*
 * Converts an HTML thead element into an fo:table-header, copying its align, id, lang, dir,
 * xml:lang, style and CSS attributes, then walking its children until the matching </thead>. Rows
 * go to TableRowConverter, a few inline kinds (script, font, label, input, textarea) go to their
 * own converters, and text or entity references are written directly. Each handled child's kind is
 * added to a local list, and that list is passed to later children, so a converter sees only
 * earlier siblings. PushElement and PopElement bracket the work, and the fo:table-header opened
 * first is closed last.
 */
using System;
using System.Xml;
using System.Collections;

namespace Dalronia.HtmlToFo
{
	internal class TableHeaderConverter
	{
		public TableHeaderConverter()
		{
		}
		public static void RenderTableHeader(XmlReader r, FoXmlWriter w, ArrayList curent_table_stack)
		{
			w.PushElement(r.Name);
			w.WriteStartElement("fo:table-header");

			string currentElement = null;
			
			currentElement = r.GetAttribute("align");
			if(currentElement != null)
			{
				w.WriteAttributeString("text-align", currentElement);
			}

			currentElement = r.GetAttribute("id");
			if(currentElement != null)
			{
				w.WriteAttributeString("id", currentElement);
			}

			currentElement = r.GetAttribute("lang");
			if(currentElement != null)
			{
				// HTML language tags use hyphens, which are turned into spaces, so "en-US" is
				// written as language="en US".
				currentElement = currentElement.Replace("-", " ");
				w.WriteAttributeString("language", currentElement);
			}

			currentElement = r.GetAttribute("dir");
			if(currentElement != null)
			{
				w.WriteAttributeString("dir", currentElement);
			}

			currentElement = r.GetAttribute("xml:lang");
			if(currentElement != null)
			{
				w.WriteAttributeString("xml:lang", currentElement);
			}

			currentElement = r.GetAttribute("style");
			if (currentElement != null)
			{
				new StyleAttribute(w, currentElement);
			}

            HtmlElementHelpers.CopyCssAttributes(r, w);

			ArrayList thead_stack = new ArrayList();

			// The GetAttribute calls may leave the reader on an attribute. Moving back to the
			// element makes IsEmptyElement reflect <thead/> itself, which skips the loop and
			// yields an empty table-header.
			r.MoveToElement();
			if (!r.IsEmptyElement)
			{
				w.LoadStylesheets(r);
				w.GetLineNumber(r);

				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("thead")) break;
					w.PageNumber = w.GetLineNumber(r);
					w.Anchor = r.Name;

					if (XmlNodeType.CDATA == r.NodeType || XmlNodeType.Text == r.NodeType)
					{
						w.WriteStartElement("fo:table-cell");
						w.WriteStartElement("fo:block");
						// ReadString consumes the text and leaves the reader on the next non-text
						// node, which may be </thead> or a <tr>. The checks below then act on that
						// node without another Read.
						w.WriteString(r.ReadString());
						w.WriteEndElement();
						w.WriteEndElement();
						thead_stack.Add("text");
					}

					if (XmlNodeType.EntityReference == r.NodeType)
					{
						w.WriteStartElement("fo:inline");
						w.WriteAttributeString("linefeed-treatment", "preserve");
						w.WriteString(HtmlEntityDecoder.DecodeEntities(r.Name));
						w.WriteEndElement();
						thead_stack.Add("text");
					}

					if (r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("thead"))
					{
						break;
					}

					switch (r.LocalName.ToLower())
					{
						case "tr":
							TableRowConverter.RenderTableRow(r, w, thead_stack);
							thead_stack.Add("tr");
							break;
						case "script":
							ScriptConverter.ConvertScript(r, w);
							thead_stack.Add("script");
							break;
						case "font":
							FontConverter.Convert(r, w, thead_stack);
							thead_stack.Add("font");
							break;
						case "label":
							LabelElement.ConvertLabel(r, w, thead_stack);
							thead_stack.Add("label");
							break;
						case "input":
							bool isSubmit = false;
							InputConverter.Convert(r, w, ref isSubmit);
							if(isSubmit)
							{
								w.WriteStartElement("fo:inline");
								w.WriteAttributeString("margin-left", "2pt");
								w.WriteAttributeString("margin-right", "2pt");
								w.WriteAttributeString("background", "lightgrey");
								w.WriteAttributeString("border", "1pt lightgrey outset");
								w.WriteString("Browse...");
								w.WriteEndElement();
							}
							thead_stack.Add("input");
							break;
						case "textarea":
							TextAreaConverter.Convert(r, w, thead_stack);
							thead_stack.Add("textarea");
							break;
						default:
							break;
					}
				}
				w.ResetState();
			}

			w.WriteEndElement();
			w.PopElement();
		}
	}
}
