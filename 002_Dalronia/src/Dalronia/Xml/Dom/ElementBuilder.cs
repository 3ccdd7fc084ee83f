using System.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Dom {
	using ContentModel = Dalronia.Xml.QualifiedName;
	/// <summary>
	/// Builds plain element and text nodes, attaching each to its parent when one is given.
	/// </summary>
	public class ElementBuilder : ContentModel {
		public ElementBuilder(Tag tag, Tag ownerTag, Cache<AttributeFactory> attributes)
			: base(tag, ownerTag, attributes) {
		}

		/// <summary>
		/// The attributes the element accepts (AddAnnotations under the name the HTML schema calls).
		/// </summary>
		internal void AddAttributes(params object[] items) {
			AddAnnotations(items);
		}

		/// <summary>
		/// One more attribute the element accepts (AddAnnotation under the name the HTML schema calls).
		/// </summary>
		internal void RegisterAttribute(AttributeFactory attribute) {
			AddAnnotation(attribute);
		}

		/// <summary>
		/// The child elements the element accepts (AddChildren under the name the HTML schema calls).
		/// </summary>
		internal void AddContent(params object[] items) {
			AddChildren(items);
		}

		/// <summary>
		/// A null parent makes a detached node, as for a root.
		/// </summary>
		public override IXmlNode CreateNode(IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			IXmlNode node = new ElementNode(this, parent, tree);
			if (parent != null)
				parent.Children.Add(node);
			return node;
		}

		/// <summary>
		/// The text node is not returned, so a text node with no parent stays detached.
		/// </summary>
		public override void AddText(string text, bool preserveSpace, IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			IXmlNode node = new TextNode(this, parent, tree, text, preserveSpace);
			if (parent != null)
				parent.Children.Add(node);
		}
	}
}
