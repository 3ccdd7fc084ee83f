/*
 * Appends a run holding a single space to each Word paragraph that has no content of its own.
 * NormalizeParagraphs goes through every w:p and calls IsParagraphEmpty on each one. It skips
 * paragraphs whose properties carry a w:sectPr. IsParagraphEmpty reads the static Namespaces
 * field, which only NormalizeParagraphs sets, so it depends on that call having run first.
 */
using System.Xml;
using System.Windows.Forms;
using Dalronia.Drawing.Document;

namespace Dalronia.BinaryData
{
	internal class ParagraphNormalizer
	{
		public static System.Xml.XmlNamespaceManager Namespaces;

		public static void NormalizeParagraphs(XmlDocument document, XmlNamespaceManager namespaces)
		{
			ParagraphNormalizer.Namespaces=namespaces;

			XmlNodeList nn=document.SelectNodes("//w:p",namespaces);
			foreach(XmlElement paragraph in nn)
			{
				if(!IsParagraphEmpty(paragraph))continue;

				XmlElement pPr=(XmlElement)paragraph["pPr",namespaces.LookupNamespace("w")];
				XmlElement rPr=pPr==null?null:(XmlElement)pPr["rPr",namespaces.LookupNamespace("w")];
				if(pPr!=null && pPr["sectPr",namespaces.LookupNamespace("w")]!=null)continue;

				System.Xml.XmlNode run=document.CreateElement("w","r",namespaces.LookupNamespace("w"));
				System.Xml.XmlNode text=document.CreateElement("w","t",namespaces.LookupNamespace("w"));

				text.AppendChild(document.CreateTextNode(" "));
				// The new run copies the attributes of the paragraph mark's w:rPr but only its
				// w:sz child, so the space gets the mark's font size; for example, a mark with w:b
				// and w:sz yields a run whose w:rPr holds w:sz alone.
				if(rPr!=null && rPr["sz",namespaces.LookupNamespace("w")]!=null)
				{
					XmlElement rPr2=rPr.CloneNode(false) as XmlElement;
					rPr2.AppendChild(rPr["sz",namespaces.LookupNamespace("w")].CloneNode(true));
					run.AppendChild(rPr2);
				}
				run.AppendChild(text);
				paragraph.AppendChild(run);
				
			}
		}
		
		public static bool IsParagraphEmpty(XmlElement paragraph)
		{
			// A paragraph with no child nodes at all is reported as not empty; non-element
			// children such as whitespace text are passed over in the loop below.
			if (paragraph.ChildNodes.Count == 0)
				return false;
			foreach (XmlNode child in paragraph.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					if (child.LocalName == "r")
					{
						// A run counts as no content only when it holds text box content or a VML
						// rounded rectangle; any other run makes the paragraph non-empty.
						if (child.SelectSingleNode("*//w:txbxContent", Namespaces) != null || child.SelectSingleNode("w:pict/v:roundrect | *//v:roundrect", Namespaces)!=null)
						continue;
						return false;
					}
					if (child.LocalName != "pPr" && child.LocalName != "rPr")
						return false;
				}
			}

			// A paragraph placed directly in a table cell is never treated as empty.
			if(paragraph.ParentNode.LocalName == "tc")
				return false;
			return true;
		}
	}
}
