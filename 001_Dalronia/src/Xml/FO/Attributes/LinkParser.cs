/*
 * Maps link to 1 and no-link to 2, returns Values.Inherit for inherit, and warns with a null
 * result on any other text, including an empty value.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class LinkParser
	{
		public const byte LinkValue = 1;

		public const byte NoLinkValue = 2;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element,
			Factory factory, AttributeStore attributes, string value)
		{
			// Matching is exact and case-sensitive, so No-Link gets a warning.
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "link":
				return new XmlEnum(1);
			case "no-link":
				return new XmlEnum(2);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
					"Unknown value : " + value);
				return null;
			}
		}
	}
}
