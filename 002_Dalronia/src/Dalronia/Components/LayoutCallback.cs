namespace Dalronia.Components
{
	/// <summary>
	/// Builds the node for an element of the given name under the parent (TextRunContainer's node factory;
	/// the default makes a plain ElementNode).
	/// </summary>
	public delegate Dalronia.Xml.IXmlNode LayoutCallback(Dalronia.Xml.QualifiedName name, Dalronia.Xml.IXmlNode parent, Dalronia.Xml.XmlTree tree);
}
