/*
 * Element kind of a qualified name: CreateNode builds an ElementNode for it, and text handling is
 * left entirely to the base class.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Components
{
    public class ElementHandle : QualifiedName
    {
        public ElementHandle(Tag tag, Tag parentTag, Cache<AttributeFactory> attributeCache) : base(tag, parentTag, attributeCache) { }

        /// <summary>
        /// The new node is appended to the parent's Children before it is returned, so callers
        /// receive a node that is already attached to the tree.
        /// </summary>
        public override IXmlNode CreateNode(IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            IXmlNode element = new ElementNode(this, parent, tree);
            parent.Children.Add(element);
            return element;
        }

        public override void AddText(string text, bool preserveWhitespace, IXmlNode parent, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            base.AddText(text, preserveWhitespace, parent, lineInfo, tree);
        }
    }
}
