/*
 * Builds XML tree nodes for a tag, creating element or attribute nodes bound to itself and adding
 * each one to its parent's children when a parent is given.
 */
namespace Dalronia.Publisher.Import.Alt
{
    using System.Xml;

    using Dalronia.Xml;

    internal class TagWriter : QualifiedName
    {
        public TagWriter(Tag tag, Tag srctag)
            : base(tag, srctag, null)
        {
        }

        public override IXmlNode CreateElement(IXmlNode parent, IXmlLineInfo lineInfo, XmlTree tree)
        {
            IXmlNode n = new ElementNode(this, parent, tree);
            if (parent != null)
                parent.Children.Add(n);

            return n;
        }

        /// <summary>
        /// Unlike CreateElement, the attribute node is attached but not returned, and lineInfo is
        /// not used.
        /// </summary>
        public override void CreateAttribute(string name, bool value, IXmlNode parent, IXmlLineInfo lineInfo, XmlTree tree)
        {
            IXmlNode n = new XmlAttribute2(this, parent, tree, name, value);
            if (parent != null)
                parent.Children.Add(n);
        }
    }
}
