namespace Dalronia.Xml.MathMl
{
	/// <summary>
	/// Creates the node for a MathML element definition under the parent (the factory an
	/// ElementNode2 definition calls from CreateNode).
	/// </summary>
	internal delegate ElementNode NodeCallback(QualifiedName model, IXmlNode parent, XmlTree tree);
}
