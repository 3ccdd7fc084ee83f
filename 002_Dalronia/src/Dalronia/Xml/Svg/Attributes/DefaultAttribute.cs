/*
 * Delegate that returns a default attribute value for a node and key.
 */
namespace Dalronia.Xml.Svg.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
    internal delegate AttributeValue DefaultAttribute(Dalronia.Xml.IXmlNode node, Dalronia.Xml.AttributeFactory key);
}
