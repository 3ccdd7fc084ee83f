/*
 * Writes an ElementInfo's node tree as VML XML. Write opens a v:group root, and WriteChildren then
 * recurses through the tree, writing each node's attributes before its child elements, because
 * XmlWriter accepts attributes only right after a start tag.
 */
using System.Collections;
using System.Text;
using System.Xml;

namespace Dalronia.XML.Shapes
{
	internal sealed class VmlWriter
	{
        private VmlWriter()
		{
		}

        public static void SaveToFile(ElementInfo source, string fileName)
		{
			XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.UTF8);
			try
			{
				writer.Formatting = System.Xml.Formatting.Indented;
				writer.Indentation = 3;
				writer.IndentChar = ' ';
				WriteDocument(source, writer);
			}
			finally
			{
				// Runs in finally, so the file is closed even when writing throws.
				writer.Close();
			}
		}

        public static void WriteDocument(ElementInfo source, XmlWriter writer)
		{
			writer.WriteStartDocument();
			Write(source, writer);
			writer.WriteEndDocument();
		}

        public static void Write(ElementInfo source, XmlWriter writer)
		{
			writer.WriteStartElement("v", "group", "urn:schemas-microsoft-com:vml");
			// Starts from source.Owner, so the root's attributes and children come from that node.
			WriteChildren(source.Owner, writer);
			writer.WriteEndElement();
		}

        public static void WriteChildren(IXmlNode node, XmlWriter writer)
		{
			if (node == null)
			{
				return;
			}

			if (node.Attributes != null)
			{
				foreach (DictionaryEntry de in node.Attributes)
				{
					// Only the local name is written, so any namespace prefix on an attribute is
					// dropped. Each key must be a QualifiedName, or the cast throws.
					writer.WriteAttributeString(((QualifiedName) de.Key).LocalName.ToString(),
						de.Value.ToString());
				}
			}
			
			foreach (IXmlNode child in node.Children)
			{
                // Every child element gets the vml namespace URI, whatever namespace its own
                // QualifiedName holds.
                writer.WriteStartElement(child.Name.Prefix, child.Name.LocalName.ToString(),
					"urn:schemas-microsoft-com:vml");
				WriteChildren(child, writer);
				writer.WriteEndElement();
			}
		}
	} // VmlWriter
}
