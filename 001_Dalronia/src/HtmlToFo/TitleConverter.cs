/*
 * Reads the text of an HTML title into the writer's Title property without writing any FO output;
 * when several text runs are separated by other nodes, the last run read replaces the earlier
 * ones.
 */
using System;
using System.Xml;

namespace Dalronia.HtmlToFo
{
	internal class TitleConverter
	{
		public TitleConverter()
		{
		}
		public static void RenderTitle(XmlReader r, FoXmlWriter w)
		{
			w.PushElement(r.Name);

			r.MoveToElement();
			if (!r.IsEmptyElement)
			{
				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("title")) break;
					w.PageNumber = w.GetLineNumber(r);
					w.Anchor = r.Name;

					if (XmlNodeType.CDATA == r.NodeType || XmlNodeType.Text == r.NodeType)
					{
						w.Title = r.ReadString();
					}

					if (r.NodeType == XmlNodeType.EndElement && r.LocalName.ToLower().Equals("title"))
					{
						break;
					}
				}
			}

			w.PopElement();
		}
	}
}
