/*
 * Maps page to 1 and reference to 2; any other text warns and returns null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class PageReferenceParser
	{
		public const byte PageValue = 1;

		public const byte ReferenceValue = 2;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element,
				Factory factory, AttributeStore attributes, string value)
		{
			// There is no inherit case, so inherit is reported as an unknown value like any other
			// text.
			switch(value)
			{
			case "page":
				return new XmlEnum(1);
			case "reference":
				return new XmlEnum(2);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}
	}
}
