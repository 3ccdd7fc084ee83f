namespace Dalronia.Xml.Svg
{
	/// <summary>
	/// Creates the node of an SVG element: SvgSchema gives each ElementDefinition the CreateElement
	/// factory of the element's class (the definition, the parent node, the tree being built).
	/// </summary>
	internal delegate XmlElementNode NodeHandler(QualifiedName definition, IXmlNode parent, XmlTree tree);
}
