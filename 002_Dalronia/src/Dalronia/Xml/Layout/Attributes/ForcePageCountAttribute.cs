/*
 * Parses a page-count forcing attribute from seven keywords, "inherit" through "no-force". Unknown
 * values are reported as invalid. When the attribute is absent, the default is the "auto" entry.
 */
using Dalronia.Xml;
using Tag = Dalronia.Tag;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
	public class ForcePageCountAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Even = 2;
		public const int Odd = 3;
		public const int EndOnEven = 4;
		public const int EndOnOdd = 5;
		public const int NoForce = 6;
		
		private readonly StringKeyDictionary<PropertyValue> values = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "even", 3, "odd", 4, "end-on-even", 5, "end-on-odd", 6, "no-force");

		internal ForcePageCountAttribute(Tag attributeTag, Tag elementTag)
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
