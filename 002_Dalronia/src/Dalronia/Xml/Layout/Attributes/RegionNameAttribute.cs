/*
 * Parses a region name: one of the five standard region keywords or "inherit", or else any
 * identifier. Anything else is reported as invalid.
 */
using Dalronia.Xml;
using Tag = Dalronia.Tag;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
	public class RegionNameAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int RegionBody = 1;
		public const int RegionStart = 2;
		public const int RegionEnd = 3;
		public const int RegionBefore = 4;
		public const int RegionAfter = 5;
		
		private readonly StringKeyDictionary<PropertyValue> values = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "xsl-region-body", 2, "xsl-region-start", 3, "xsl-region-end", 4, "xsl-region-before", 5, "xsl-region-after");

		/// <summary>
		/// No fixed default is set here, because GetDefaultAttribute derives one per element.
		/// </summary>
		internal RegionNameAttribute(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{ }

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Keywords are tried first, so a standard region name maps to its code; other
			// identifiers are kept as custom names.
			if (!TryReadKeyword(context, node, values) && !TryReadIdentifier(context, node))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
		
		protected override PropertyValue GetDefaultAttribute(IXmlNode node)
		{
			// With no region-name given, the value is derived from the element's local-name id.
			// Ids not listed give null.
			switch (node.Name.LocalName.Id)
			{
				case 642: return values["xsl-region-body"];
				case 641: return values["xsl-region-before"];
				case 640: return values["xsl-region-after"];
				case 647: return values["xsl-region-start"];
				case 643: return values["xsl-region-end"];
				default: return null;
			}
		}
	}
}
