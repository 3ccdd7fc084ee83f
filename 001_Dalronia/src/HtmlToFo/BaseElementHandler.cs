using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Drawing.Imaging;
using Dalronia.HtmlToFo;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// HTML to XSL-FO conversion of the base element.
	/// The href attribute sets the base URI of the document.
	/// </summary>
	class BaseElementHandler
	{

        #region base

        /// <summary>
        /// HTML base element.
        /// </summary>
        /// <param name="reader">The xml reader to parse.</param>
        /// <param name="writer">The xml writer to write to.</param>
        public static void ProcessBaseElement(XmlReader reader, FoXmlWriter writer)
        {
            // Pushed and popped around the whole method, so the element stack stays balanced.
            writer.PushElement(reader.Name);
            string href = null;
            href = reader.GetAttribute("href");
            if (href != null)
            {
                // Replaces the writer's base address, so relative links converted later resolve
                // against this href; a missing href keeps the previous one.
                writer.BaseUri = new Uri(href, true);
            }

            reader.MoveToElement();
            // Any content of the element is read and dropped until its closing tag; nothing is
            // written.
            if (!reader.IsEmptyElement)
            {
                while (reader.Read() && !((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.ToLower().ToLower().Equals("base"))))
                {
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.ToLower().Equals("base")))
                    {
                        break;
                    }
                }
            }
            writer.PopElement();
        }

        #endregion

    }
}
