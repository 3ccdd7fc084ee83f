/*
 * Maps odd, even and any to codes 1, 2 and 3, as the constants state. inherit yields
 * Values.Inherit, and every other value, including an empty string, warns and returns null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Attributes;


namespace Dalronia.Xml.FO.Attributes
{
	internal class ParityParser
	{
		public const byte OddValue = 1;

		public const byte EvenValue = 2;

		public const byte AnyValue = 3;
		public static IAttributeValue Parse(AttributeName name, IXmlElement element,
		    Factory factory, AttributeStore attributes, string value)
		{
			// Comparison is exact, so Odd with a capital letter is rejected.
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "odd":
				return new XmlEnum(1);
			case "even":
				return new XmlEnum(2);
			case "any":
				return new XmlEnum(3);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}
	}
}
