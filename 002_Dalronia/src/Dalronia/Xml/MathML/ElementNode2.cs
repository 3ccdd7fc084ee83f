/*
 * Serves as the schema model for one element: it records the attributes and children the element
 * accepts, and when the parser meets the element or text inside it, builds the matching node and
 * links it under the parent.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml2PDF;
using Dalronia.Xml.Layout.SvgAttributes;

namespace Dalronia.Xml.MathMl
{
	using ParseNode = Dalronia.Xml.QualifiedName;
	internal class ElementNode2 : ParseNode
	{
		private readonly NodeCallback factory;

		public ElementNode2(Tag name, Tag namespaceName, Cache<AttributeFactory> attributes, NodeCallback factory) : base(name, namespaceName, attributes)
		{
			// Without a callback, nodes are built by CreateDefaultNode as plain ElementNode
			// instances.
			this.factory = factory ?? new NodeCallback(CreateDefaultNode);
		}
		public ElementNode2(Tag name, Tag namespaceName, Cache<AttributeFactory> attributes) : this(name, namespaceName, attributes, null) { }

		/// <summary>
		/// The attributes the element accepts (AddAnnotations under the name the schema calls).
		/// </summary>
		internal void SetAttributes(params object[] items)
		{
			AddAnnotations(items);
		}

		/// <summary>
		/// The child elements the element accepts (AddChildren under the name the schema calls).
		/// </summary>
		internal void SetChildren(params object[] items)
		{
			AddChildren(items);
		}

		private static ElementNode CreateDefaultNode(ParseNode model, IXmlNode parent, XmlTree tree)
		{
			return new ElementNode(model, parent, tree);
		}

		public override IXmlNode CreateNode (IXmlNode parent, IXmlLineInfo lineInfo, XmlTree tree)
		{
			IXmlNode node = factory(this, parent, tree);
			// With a null parent, the node is returned without being attached anywhere.
			if (parent != null) parent.Children.Add(node);
			return node;
		}

		public override void AddText (string text, bool isWhitespace, IXmlNode parent, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Every text run becomes a TextNode, whitespace runs included, because isWhitespace is
			// not consulted.
			IXmlNode node = new TextNode(this, parent, tree, text);
			if (parent != null) parent.Children.Add(node);
		}
	}
}
