/*
 * Accepts an integer or "inherit", reports any other value as invalid, and defaults to the number
 * 1.0.
 */
using Dalronia.Xml;
using Tag = Dalronia.Tag;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	public class ColumnCountAttribute : AttributeBase
	{
		public ColumnCountAttribute(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{
			defaultValue = new Dalronia.Xml.Attributes.NumberAttribute(1.0);
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadInteger(context, node) && !TryReadInherit(context, node))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
