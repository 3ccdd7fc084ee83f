/*
 * Gives the default region name for a region element, built from its local name with xsl- in
 * front, so region-body gives xsl-region-body. The name is created against the owning factory's
 * NameTable.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Attributes
{
	internal class RegionNameParser
	{
		public static IAttributeValue GetRegionName(IXmlElement element)
		{				
			// Any other element name yields null without a warning, so no default name is produced
			// for it.
			switch (element.Name.Name)
			{
			case "region-body":
				return new Name("xsl-region-body", element.Owner.Factory.NameTable);
			case "region-before":
				return new Name("xsl-region-before", element.Owner.Factory.NameTable);
			case "region-after":
				return new Name("xsl-region-after", element.Owner.Factory.NameTable);
			case "region-start":
				return new Name("xsl-region-start", element.Owner.Factory.NameTable);
			case "region-end":
				return new Name("xsl-region-end", element.Owner.Factory.NameTable);
			default:
				return null;
			}
		}
	}
}
