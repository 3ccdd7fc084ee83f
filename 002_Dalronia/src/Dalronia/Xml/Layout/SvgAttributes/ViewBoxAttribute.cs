/*
 * Reads an SVG viewBox value as a numeric list and stores it on the element node only when it
 * passes validation; otherwise it reports the value as invalid.
 */
using System.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using Dalronia.Xml.Svg;

	internal class ViewBoxAttribute : StyleAttributeBase
	{
		internal ViewBoxAttribute(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ParseSettings settings)
		{
            int index = 0;
            Dalronia.Xml.Attributes.ListAttribute attr = ReadNumericList(context, ref index, node);

            // The list is stored only when it is non-null, has exactly four items and
            // SkipWhitespace returns false. For example, a list of three numbers fails the count
            // check and goes to ReportInvalidValue.
            if (attr != null && attr.Items.Count == 4  && !context.SkipWhitespace(ref index))
            {
                node.Attributes[this] = attr;
            }
            else
            {
                ReportInvalidValue(context, node, lineInfo, settings);
            }
		}
	}
}
