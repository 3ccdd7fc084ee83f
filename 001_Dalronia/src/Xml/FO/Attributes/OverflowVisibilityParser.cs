/*
 * Maps seven overflow keywords to codes 1 to 7 in the order of the constants, so visible is 1 and
 * stop is 7. inherit gives the shared Values.Inherit, and anything else warns through the factory
 * and returns null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class OverflowVisibilityParser
	{
		public const byte VisibleValue = 1;
		public const byte HiddenValue = 2;
		public const byte ScrollValue = 3;
		public const byte ErrorIfOverflowValue = 4;
		public const byte RepeatValue = 5;
		public const byte AutoValue = 6;
		public const byte StopValue = 7;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element,
			Factory factory, AttributeStore attributes, string value)
		{
			// These codes belong to this parser only: auto is 6 here, whereas other parsers in
			// this folder use 1 for auto.
			switch(value)
			{
			case "inherit":
				return Values.Inherit;
			case "visible":
				return new XmlEnum(1);
			case "hidden":
				return new XmlEnum(2);
			case "scroll":
				return new XmlEnum(3);
			case "error-if-overflow":
				return new XmlEnum(4);
			case "repeat":
				return new XmlEnum(5);
			case "auto":
				return new XmlEnum(6);
			case "stop":
				return new XmlEnum(7);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), 
					"Unknown value : " + value);
				return null;
			}
		}
	}
}
