/*
 * Parses an SVG path-data value from the parse context, starting at its beginning, and stores the
 * result on the element node under this attribute object when parsing produces one.
 */
namespace Dalronia.Xml.Layout.SvgAttributes
{
	using PathDataAttribute2 = Dalronia.Xml.Svg.Attributes.PathDataAttribute;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using Dalronia.Xml.Svg;

	internal class PathDataAttribute : StyleAttributeBase
	{
		public PathDataAttribute(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ParseSettings settings)
		{
			int index = 0;
			PathDataAttribute2 pathAttribute = PathDataAttribute2.Parse(context, ref index);

			// A null parse result leaves the node's attributes unchanged and reports nothing.
			if (pathAttribute != null)
			{
				node.Attributes[this] = pathAttribute;
			}
		}
	}
}
