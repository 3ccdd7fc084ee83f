/*
 * Builds element and text nodes during parsing: each element comes from a pluggable factory, and
 * new nodes are attached to the parent's n3414 collection when a parent exists.
 */
using System.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Builders {
    internal class ElementBuilder: ContainerBuilder {
        private readonly NodeFactory nodeFactory;

        public ElementBuilder(Tag startTag, Tag endTag, NodeFactory nodeFactory)
            : base(startTag, endTag, (n1CAD<AttributeKey>)null) {
            // With no factory given, elements come from CreateDefaultElement, which makes a plain
            // ElementNode.
            this.nodeFactory = nodeFactory ?? new NodeFactory(CreateDefaultElement);
        }
        public ElementBuilder(Tag startTag, Tag endTag): this(startTag, endTag, (NodeFactory)null) {}

        private static ElementNode CreateDefaultElement(ContainerBuilder builder, AttributeNode parent, ParseErrorSink sink) {
            return new ElementNode(builder, parent, sink);
        }

        public override AttributeNode CreateElement(AttributeNode parent, IXmlLineInfo lineInfo, ParseErrorSink sink) {
            AttributeNode node = nodeFactory(this, parent, sink);
            // A null parent marks a root node, which is returned without being attached.
            if(parent != null) {
                parent.n3414.Add(node);
            }
            return node;
        }

        public override void AppendText(string text, bool isRaw, AttributeNode parent, IXmlLineInfo lineInfo, ParseErrorSink sink) {
            // Text is attached like an element but not returned to the caller.
            AttributeNode node = new TextNode(this, parent, sink, text);
            if(parent != null) {
                parent.n3414.Add(node);
            }
        }

    }
}
