/*
 * A text or whitespace node that reuses the element base for its parent and line data. It writes
 * itself as its bare string, and ToString labels it as text or whitespace.
 */
using System.Collections.Generic;
using System.Xml;

namespace Dalronia.Xml
{
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	internal class XmlTextNode : XmlElementNode
	{
		internal readonly string Text;

		internal readonly bool IsWhitespace;

		public XmlTextNode(ElementDefinition qualifiedName, IXmlNode parentNode, XmlTree tree, string Text, bool IsWhitespace)
			: base(qualifiedName, parentNode, tree)
		{
			this.Text = Text;
			this.IsWhitespace = IsWhitespace;
		}

		/// <summary>
		/// Only the text is written: no start tag, attributes or children.
		/// </summary>
		public override void WriteTo(XmlWriter writer, IDictionary<string, string> prefixes)
		{
			writer.WriteString(Text);
		}

		public override string ToString()
		{
			if (!IsWhitespace)
			{
				return string.Format("#Text: {0}", (object)Text);
			}
			return "#wsp";
		}
	}
}
