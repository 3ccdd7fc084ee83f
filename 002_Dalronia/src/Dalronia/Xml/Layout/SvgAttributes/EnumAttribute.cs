/*
 * Parses an attribute that takes one of two keywords. Its default value is whatever the caller
 * supplies, or the objectBoundingBox entry when the caller passes null.
 */
namespace Dalronia.Xml.Layout.SvgAttributes
{
	using EnumeratedAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using System.Xml;
	using Dalronia.Collections;
	using Dalronia.Xml.Attributes;
	using Dalronia.Xml;

	internal class EnumAttribute : EnumeratedAttributeBase
	{
		internal EnumAttribute(Tag elementTag, Tag attributeTag, AttributeValue defaultValue)
			: base(elementTag, attributeTag)
		{
			// The values field is declared below, but as a field initializer it is filled before
			// this constructor body runs, so the lookup finds its entry. A null defaultValue
			// therefore yields the map's objectBoundingBox value.
			this.defaultValue = defaultValue ?? values["objectBoundingBox"];

		}

		protected override AttributeValue DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
		private readonly AttributeValue defaultValue;
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory
			.CreateAttributeMapFromPairs
		(
			UserSpaceOnUse, "userSpaceOnUse",
			ObjectBoundingBox, "objectBoundingBox"
		);

		public const int UserSpaceOnUse = 1;
		public const int ObjectBoundingBox = 2;

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
