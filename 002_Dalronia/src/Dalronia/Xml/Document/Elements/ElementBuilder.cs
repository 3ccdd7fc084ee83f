/*
 * Creates document nodes for one qualified name: CreateNode builds an FoElement and AddText builds
 * a TextNode, and each is appended to the parent's children when a parent is given. With a null
 * parent the node stays detached; CreateNode still returns it, but AddText discards it.
 */
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Xml.Document.Elements {
  public class ElementBuilder : QualifiedName {
    public ElementBuilder(Tag namespaceName, Tag localName, Cache<AttributeFactory> attributes) : base(namespaceName, localName, attributes) { }

    public override IXmlNode CreateNode(IXmlNode parent, IXmlLineInfo lineInfo, XmlTree tree) {
      IXmlNode node = new FoElement(this, parent, tree);
      if (parent != null) {
        parent.Children.Add(node);
      }
      return node;
    }

    public override void AddText(string content, bool preserveSpace, IXmlNode parent, IXmlLineInfo lineInfo, XmlTree tree) {
      IXmlNode node = new TextNode(this, parent, tree, content, preserveSpace);
      if (parent != null) {
        parent.Children.Add(node);
      }
    }
  }
}
