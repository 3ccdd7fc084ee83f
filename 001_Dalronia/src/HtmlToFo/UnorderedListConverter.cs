/*
 * Lays out an HTML ul as an fo:table, placed inside an fo:float when a float value is found. Each
 * li is rendered by CellConverter into its own string buffer, while other children, including
 * text, are skipped. After all items are read, one table-column per item is written, followed by a
 * table-body holding the buffered markup.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace Dalronia.HtmlToFo
{
	internal class UnorderedListConverter
	{
		public UnorderedListConverter()
		{
		}
		public static void RenderUnorderedList(XmlReader r, FoXmlWriter w, ArrayList curent_table_stack)
		{
			w.PushElement(r.Name);
			string fl;
            
			// An inline style float wins; the helper lookup is tried only when the style gives
			// none.
			fl = StyleAttribute.GetAttribute(r.GetAttribute("style"), "float");
			if(fl == null)
			{
				fl = HtmlElementHelpers.GetAttributeValue(r, w, "float");
			}
			if(fl != null)
			{
                w.WriteStartElement("fo:float");
                w.WriteAttributeString("float", fl);
			}

            w.WriteStartElement("fo:table");
            
			HtmlElementHelpers.CopyCssAttributes(r, w);

			StringWriter sw;
			FoXmlWriter wl;
			int li_count;

			li_count = 0;
			string prev_li = null;
			string prev_li_s = null;

			ArrayList Li_ArrayList = new ArrayList();

			r.MoveToElement();
			if (!r.IsEmptyElement)
			{
				w.LoadStylesheets(r);
				w.GetLineNumber(r);

				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("ul")) break;
					w.PageNumber = w.GetLineNumber(r);
					w.Anchor = r.Name;

					switch (r.LocalName.ToLower())
					{
						case "li":
							sw = new StringWriter();
							// Each item gets a separate writer that shares the parent's contexts
							// and stylesheets, so its markup can be held until the column count is
							// known.
							wl = new FoXmlWriter(sw, w.ConversionContext, w.RenderContext);
							wl.Stylesheets = w.Stylesheets;
							CellConverter.WriteCell(r, wl, false, li_count, curent_table_stack, ref prev_li, ref prev_li_s);
							li_count++;
							Li_ArrayList.Add(sw.ToString());
							// CellConverter reports a value through prev_li_s, which becomes
							// prev_li for the next item.
							prev_li = prev_li_s;
							break;
					}
				}
				w.ResetState();
			}

			int i;

			// write after to properly calc information about number of columns
			for (i = 0; i < li_count; i++)
			{
				w.WriteStartElement("fo:table-column");
				w.WriteEndElement();
			} // for (i = 0; i < li_count; i++)

			w.WriteStartElement("fo:table-body");
			for (i = 0; i < Li_ArrayList.Count; i++)
			{
				w.WriteRaw(Li_ArrayList[i] as string);
			} // for (i = 0; i < Li_ArrayList.Count; i++)
			w.WriteEndElement();

			if(fl != null)
			{
                // With a float, this closes fo:table and the next call closes fo:float; otherwise
                // only the next call runs and closes fo:table.
                w.WriteEndElement();
            }

			w.WriteEndElement();
			w.PopElement();
		}
	}
}
