/*
 * Accepts inherit, none (code 1) or a URL. Every other text goes to UrlSourceAttribute.ParseUrl,
 * which strips url(), quote and file: wrappers and returns the rest as a String, so this parser
 * never warns.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	sealed class BackgroundImageParser
	{
		public static readonly IAttributeValue Inherit = Values.Inherit;
		public const byte None = 1;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Inherit;
				case "none":
					return new XmlEnum(1);
			}
			return UrlSourceAttribute.ParseUrl(name, element, factory, attributes, value);
		}
	}
}
