/*
 * Parses a whitespace-collapse attribute from "inherit", "false" or "true" and defaults to "true".
 * A valid value sets the 4 bit of the node's Depth; an invalid one is reported and sets no flag.
 */
using Dalronia.Xml;
using Tag = Dalronia.Tag;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
	public class WhiteSpaceCollapseAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int False = 1;
		public const int True = 2;
		
		private readonly StringKeyDictionary<PropertyValue> values = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "false", 2, "true");
		
		internal WhiteSpaceCollapseAttribute(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{
			defaultValue = values["true"];
			// Inherited is set, unlike the other attributes here, so descendants take the value
			// when they do not set it.
			Inherited = true;
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
				return;
			}
			ApplyFlags(node);
		}
		
		public override void ApplyFlags(IXmlNode node)
		{
			node.Depth |= 4;
		}
	}
}
