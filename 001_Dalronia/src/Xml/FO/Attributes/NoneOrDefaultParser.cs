/*
 * Handles inherit and none here and passes every other value to UrlSourceAttribute.ParseUrl, which
 * then decides the result and any warning.
 */
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class NoneOrDefaultParser
	{
		/// <summary>
		/// Holds the same shared instance as Values.Inherit, read once when the class is
		/// initialised.
		/// </summary>
		public static readonly IAttributeValue InheritValue = Values.Inherit;

		public const byte NoneValue = 1;
		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			switch(value)
			{
			case "inherit":
				return InheritValue;
			case "none":
				return new XmlEnum(1);
			default:
				return UrlSourceAttribute.ParseUrl(name, element, factory, attributes, value);
			}
		}
	}
}
