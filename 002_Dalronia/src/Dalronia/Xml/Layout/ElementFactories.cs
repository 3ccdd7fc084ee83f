/*
 * Delegate types that build layout, MathML and chart elements. Each takes a definition or rule, a
 * parent node, and a style or tree.
 */
namespace Dalronia.Xml.Layout
{
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	internal delegate Element2 LayoutElementFactory(ElementRule rule, Node parent, NodeStyle style);
}

namespace Dalronia.Xml.MathML
{
	internal delegate MathElement MathElementFactory(ElementDefinition definition, IXmlNode parent, XmlTree tree);
}

namespace Dalronia.Charting
{
	internal delegate XmlElement ChartElementFactory(Dalronia.Xml.ElementDefinition definition, Dalronia.Xml.IXmlNode parent, Dalronia.Xml.XmlTree tree);
}
