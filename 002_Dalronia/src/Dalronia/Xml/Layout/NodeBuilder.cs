#pragma warning disable 1591
using System.Xml;

namespace Dalronia.Xml.Layout {
	/// <summary>
	/// Builds the child nodes of an XML tag and attaches them to their parent node.
	/// </summary>
	internal class NodeBuilder : ElementRule {

		private readonly NodeFactory _createContentChildNode;

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <param name="tag">An XML tag object which describes the tag.</param>
		/// <param name="endTag">An XML tag object which describes the end tag of the tag.</param>
		/// <param name="createContentChildNode">A method to create child nodes of this node.</param>
		/// <remarks>
		/// If createContentChildNode is null the default implementation is
		/// <see cref="_CreateContentChildNode"/>.
		/// </remarks>
		public NodeBuilder(Tag tag, Tag endTag, NodeFactory createContentChildNode) : base(tag, endTag, (Dalronia.Collections.BoundsMap<AttributeKey>)null) {
			// Falling back to the default here keeps the field non-null, so CreateChild can invoke
			// it without a check.
			_createContentChildNode = createContentChildNode ?? new NodeFactory(_CreateContentChildNode);
		}

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <param name="tag">An XML tag object which describes the tag.</param>
		/// <param name="endTag">An XML tag object which describes the end tag of the tag.</param>
		public NodeBuilder(Tag tag, Tag endTag) : this(tag, endTag, (NodeFactory)null) {
		}

		/// <summary>
		/// The default factory wraps the child in an Element2 whose rule is this builder.
		/// </summary>
		private static Element2 _CreateContentChildNode(ElementRule parent, Node child, NodeStyle treeStruct) {
			return new Element2(parent, child, treeStruct);
		}

		/// <summary>
		/// Creates a node that represents a child tag of this node and adds it to the
		/// children of the given node.
		/// </summary>
		/// <param name="child">The node the new node is added to.</param>
		/// <param name="lineInfo">Line information for the tag.</param>
		/// <param name="treeStruct">
		/// Other info that determines the position of the new node in the tree.
		/// </param>
		/// <returns>The new child node.</returns>
		public override Node CreateChild(
			Node child, System.Xml.IXmlLineInfo lineInfo, NodeStyle treeStruct
		) {
			// The factory receives this builder as the rule the new node belongs to.
			Node ret = _createContentChildNode.Invoke(this, child, treeStruct);
			// A null node still gets a new child created and returned; the child is just not
			// attached to any tree.
			if (child != null) {
				child.Children.Add(ret);
			}
			return ret;
		}

		/// <summary>
		/// Creates a text node for a named tag and adds it to the children of the parent node.
		/// </summary>
		/// <param name="name">The name of the tag.</param>
		/// <param name="isEmpty">Indicates whether the tag is empty.</param>
		/// <param name="parent">The parent node of the tag.</param>
		/// <param name="lineInfo">Line information for the tag.</param>
		/// <param name="treeStruct">
		/// Contains tag information that determines the position of the tag in the tree.
		/// </param>
		public override void AddNamedChild(
			string name, bool isEmpty, Node parent, System.Xml.IXmlLineInfo lineInfo, NodeStyle treeStruct
		) {
			Node child = new TextNode(this, parent, treeStruct, name);
			// With a null parent the text node is neither attached nor returned, so nothing keeps
			// a reference to it.
			if (parent != null) {
				parent.Children.Add(child);
			}
		}
	}
}
#pragma warning restore 1591
