/*
 * Converts an HTML br element into an fo:block, copying its id, inline style and global attributes
 * onto that block. When the previous sibling was a br, div, p, pre or table, the block gets
 * preserved white space and a single space so that it still takes up a line. Any content inside
 * the br is read past and discarded up to its end tag. Convert is an alias that delegates to
 * ConvertBr.
 */
using System;
using System.Collections;
using System.Xml;
namespace Dalronia.HtmlToFo
{
    internal class BrConverter
    {
        /// <summary>
        /// Writes a br as an fo:block. previousElements must hold the tag names of earlier
        /// siblings, with the latest last.
        /// </summary>
        // The name the block and inline converters call.
        public static void Convert(XmlReader reader, FoXmlWriter writer, ArrayList previousElements)
        {
            ConvertBr(reader, writer, previousElements);
        }

        public static void ConvertBr(XmlReader reader, FoXmlWriter writer, ArrayList previousElements)
        {
            // Track current element
            writer.PushElement(reader.Name);

            // The block is opened before the attributes are read, so the id, style and global
            // attributes all land on it.
            writer.WriteStartElement("fo:block");
            string value = null;

            value = reader.GetAttribute("id");
            if (value != null)
            {
                writer.WriteAttributeString("id", value);
            }

            value = reader.GetAttribute("style");
            if (value != null)
            {
                StyleAttribute styleAttribute = new StyleAttribute(writer, value);
            }

            // parse global html attributes
            HtmlElementHelpers.CopyCssAttributes(reader, (FoXmlWriter) writer);

            // fixes missing <br/>s after <br/> s in FO
            if ((previousElements.Count > 0)
             && ((previousElements[previousElements.Count - 1] as string == "br")
              || (previousElements[previousElements.Count - 1] as string == "div")
              || (previousElements[previousElements.Count - 1] as string == "p")
              || (previousElements[previousElements.Count - 1] as string == "pre")
              || (previousElements[previousElements.Count - 1] as string == "table")))
            {
                // previousElements holds the sibling tag names with the latest last. Only its last
                // entry is checked, and an empty list skips this step.
                writer.WriteAttributeString("white-space", "pre");
                writer.WriteRaw(" ");
            }

            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
                // Reads past and drops any child nodes, leaving the reader on the br end tag or at
                // end of input.
                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("br")))
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("br"))
                    {
                        break;
                    }
                }
            }
            writer.WriteEndElement(); // fo:block
            writer.PopElement();
        }
    }
}
