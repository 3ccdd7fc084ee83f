/*
 * An element node that holds a text string and writes only that string, escaped by
 * XmlWriter.WriteString, with no element tags and no use of the namespace map.
 */
namespace Dalronia.Xml.MathMl
{
	using System.Xml;
	using System.Collections.Generic;
	using Dalronia.Xml.Attributes;
	using Dalronia.Xml;

	internal class TextNode : ElementNode
	{
		public readonly string Content4;
		public TextNode(QualifiedName name, IXmlNode parent, XmlTree tree, string content)
			: base(name, parent, tree)
		{
			this.Content4 = content;
		}

		public override void WriteTo(XmlWriter writer, IDictionary<string, string> namespaces)
		{
			writer.WriteString(Content4);
		}
	}
}
