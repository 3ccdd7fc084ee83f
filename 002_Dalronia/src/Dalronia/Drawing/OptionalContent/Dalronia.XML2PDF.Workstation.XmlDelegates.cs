/*
 * Declares two delegates: a node transform over a tree with a deep flag, and a comparison of two
 * tags that returns an AttributeFactory.
 */
using QualifiedName = Dalronia.Xml.QualifiedName;
using AttributeFactory = Dalronia.Xml.AttributeFactory;
namespace Dalronia.Xml
{
	internal delegate IXmlNode NodeTransformer(QualifiedName definition, IXmlNode node, XmlTree tree, string name, bool deep);

	internal delegate AttributeFactory TagComparer(Tag left, Tag right);
}
