/*
 * A text leaf in the same tree: it keeps the element's name, parent and position but writes only
 * its raw text, and ToString shows whitespace-only text as "#wsp".
 */
using System.Collections.Generic;
using System.Xml;

using Dalronia.Xml.Collections;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Dom {
	using TreeNode2 = Dalronia.Xml.IXmlNode;
	using NodeName = Dalronia.Xml.QualifiedName;
	using LineInfo = Dalronia.Xml.XmlTree;

	public class TextNode : ElementNode {

		public TextNode(NodeName name, TreeNode2 parent, LineInfo lineInfo, string text, bool isWhiteSpace) : base(name, parent, lineInfo) {
			this.text = text;
			this.isWhiteSpace = isWhiteSpace;
		}

		/// <summary>
		/// Only the text is written; the inherited name, attributes and children are never output.
		/// </summary>
		public override void WriteTo(XmlWriter writer, IDictionary<string, string> prefixes) {
			writer.WriteString(text);
		}

		public string Text {
			get {
				return text;
			}
		}

		public bool IsWhiteSpace {
			get {
				return isWhiteSpace;
			}
		}

		public override string ToString() {
			if (isWhiteSpace) {
				return "#wsp";
			}
			return text;
		}

		private readonly string text;

		private readonly bool isWhiteSpace;
	}
}
