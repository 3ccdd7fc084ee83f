/*
 * Describes one element for the parser and builds its nodes. The constructor fixes the tag pair
 * and a node factory, and DefineAttributes and DefineContent pass the allowed attributes and
 * children to the base. CreateNode and AddText then create nodes and attach them to the parent.
 */
namespace Dalronia.Xml.Svg {
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using ElementHandler = Dalronia.Xml.QualifiedName;
    internal class ElementDefinition : ElementHandler {

        private readonly NodeHandler nodeFactory;

        public ElementDefinition(Tag tag, Tag altTag, NodeHandler nodeFactory)
            : base(tag, altTag, null) {
            // Without a factory argument this falls back to CreateXmlElementNode, so nodeFactory
            // is never null afterwards.
            this.nodeFactory = nodeFactory ?? new NodeHandler(CreateXmlElementNode);
        }

        public ElementDefinition(Tag tag, Tag altTag)
            : this(tag, altTag, (NodeHandler)null) { }

        /// <summary>
        /// The attributes the element accepts (AddAnnotations under the name the schema calls).
        /// </summary>
        internal void DefineAttributes(params object[] items) {
            AddAnnotations(items);
        }

        /// <summary>
        /// The child elements the element accepts (AddChildren under the name the schema calls).
        /// </summary>
        internal void DefineContent(params object[] items) {
            AddChildren(items);
        }

        private static XmlElementNode CreateXmlElementNode(ElementHandler handler,
            ElementNode parent, ParseSettings settings) {
            return new XmlElementNode(handler, parent, settings);
        }

        public override ElementNode CreateNode(ElementNode parent, System.Xml.IXmlLineInfo lineInfo,
            ParseSettings settings) {
            // The node comes from the configured factory. It is appended to Children only when a
            // parent exists, so a root node is returned unattached.
            ElementNode node = nodeFactory(this, parent, settings);
            if (parent != null)
                parent.Children.Add(node);
            return node;
        }

        public override void AddText(string text, bool isWhitespace,
            ElementNode parent, System.Xml.IXmlLineInfo lineInfo, ParseSettings settings) {
            // Text becomes a TextElement tied to this definition. Nothing is returned, so with a
            // null parent the node is not kept anywhere.
            ElementNode node = new TextElement(this, parent, settings, text);
            if (parent != null)
                parent.Children.Add(node);
        }
    }
}
