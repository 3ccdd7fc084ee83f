using n1B74Attribute = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	sealed class BackgroundImageParser
	{
		public static readonly n1B74Attribute Inherit = Values.Inherit;
		public const byte None = 1;

		public static n1B74Attribute Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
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
