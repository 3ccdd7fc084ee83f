/*
 * Parses a word-space attribute from "inherit", "auto", "true" or "false". Any other value is
 * reported as invalid. When the attribute is absent, the default is "auto".
 */
using Dalronia.Xml;
using Tag = Dalronia.Tag;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
	public class TreatAsWordSpaceAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int True = 2;
		public const int False = 3;
		
		private readonly StringKeyDictionary<PropertyValue> values = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "true", 3, "false");
		
		internal TreatAsWordSpaceAttribute(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{
			defaultValue = values["auto"];
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
