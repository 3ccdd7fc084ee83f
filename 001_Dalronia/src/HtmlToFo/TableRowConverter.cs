/*
 * Converts an HTML tr into an fo:table-row: row attributes such as align, bgcolor and background
 * are mapped to FO properties, then children are read until </tr>. td and th cells go to their
 * cell converters, a few form and inline kinds go to theirs, and stray text is wrapped in its own
 * table-cell and block. While cells are converted, the writer's Caption property carries each td's
 * caption back here. The row joins these captions and leaves the joined value in Caption for its
 * caller. The element name is pushed on entry and popped after the row closes.
 */
using System;
using System.Xml;
using System.Collections;

namespace Dalronia.HtmlToFo
{
	internal class TableRowConverter
	{
		public TableRowConverter()
		{
		}
		public static void RenderTableRow(XmlReader r, FoXmlWriter w, ArrayList curent_table_stack)
		{
			w.PushElement(r.Name);
			w.WriteStartElement("fo:table-row");

			string currentElement = null;
			
			currentElement = r.GetAttribute("align");
			if(currentElement != null)
			{
				w.WriteAttributeString("text-align", currentElement);
			}

			currentElement = r.GetAttribute("bgcolor");
			if(currentElement != null)
			{
				w.WriteAttributeString("background-color", currentElement);
			}
			
			currentElement = r.GetAttribute("background");
			if(currentElement != null)
			{
				w.WriteAttributeString("background-image", currentElement);
			}

			currentElement = r.GetAttribute("id");
			if(currentElement != null)
			{
				w.WriteAttributeString("id", currentElement);
			}

			currentElement = r.GetAttribute("lang");
			if(currentElement != null)
			{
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
			
			// Accumulates td captions joined by "+": captions "A", "" and "B" give "A", stay "A",
			// then become "A+B". An empty first caption leaves it empty, so the next non-empty
			// caption starts it fresh.
			string td_and_th = "";
			ArrayList tr_stack = new ArrayList();

			r.MoveToElement();
			if (!r.IsEmptyElement)
			{
				w.LoadStylesheets(r);
				w.GetLineNumber(r);

				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("tr")) break;
					w.PageNumber = w.GetLineNumber(r);
					w.Anchor = r.Name;

					// Bare text in a row is wrapped in its own table-cell holding a block.
					// ReadString then leaves the reader on the next non-text node, which the
					// end-tag check below examines before the switch.
					if (XmlNodeType.CDATA == r.NodeType || XmlNodeType.Text == r.NodeType)
					{
						w.WriteStartElement("fo:table-cell");
						w.WriteStartElement("fo:block");
						w.WriteString(r.ReadString());
						w.WriteEndElement();
						w.WriteEndElement();
						tr_stack.Add("text");
					}

					if (XmlNodeType.EntityReference == r.NodeType)
					{
						w.WriteStartElement("fo:inline");
						w.WriteAttributeString("linefeed-treatment", "preserve");
						w.WriteString(HtmlEntityDecoder.DecodeEntities(r.Name));
						w.WriteEndElement();
						tr_stack.Add("text");
					}

					if (r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("tr"))
					{
						break;
					}

					switch (r.LocalName.ToLower())
					{
						case "td":
							TableCellConverter.ConvertTableCell(r, w, tr_stack);
							if (td_and_th != "")
							{
								if (w.Caption != "")
								{
									td_and_th += "+" + w.Caption;
								}
							}
							else
							{
								td_and_th = w.Caption;
							}
							tr_stack.Add("td");
							// Reset so the next cell's caption is not mixed with this one; th
							// cells add nothing to the joined value.
							w.Caption = "";
							break;
						case "th":
							TableHeaderCellConverter.Convert(r, w, tr_stack);
							tr_stack.Add("th");
							break;
						case "script":
							ScriptConverter.ConvertScript(r, w);
							tr_stack.Add("script");
							break;
						case "font":
							FontConverter.Convert(r, w, tr_stack);
							tr_stack.Add("font");
							break;
						case "label":
							LabelElement.ConvertLabel(r, w, tr_stack);
							tr_stack.Add("label");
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
							tr_stack.Add("input");
							break;
						case "textarea":
							TextAreaConverter.Convert(r, w, tr_stack);
							tr_stack.Add("textarea");
							break;
						default:
							break;
					}
				}
				w.ResetState();
			}

			w.WriteEndElement();
			// Set after the row's end tag is written, replacing whatever the last cell left, so
			// the caller reads the whole row's joined captions.
			w.Caption = td_and_th;
			w.PopElement();
		}
	}
}
