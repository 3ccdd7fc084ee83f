/*
 * Reads either a keyword, indefinite (1) or auto (2), or any general value that
 * AttributeParser.ParseValue can read. It warns and returns null only when both fail.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Attributes
{
	internal class IndefiniteParser
	{
		public const byte IndefiniteValue = 1;

		public const byte AutoValue = 2;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, 
			Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "auto":
				return new XmlEnum(2);
			case "indefinite":
				return new XmlEnum(1);
			default:
				// Keywords are checked first, so auto and indefinite never reach ParseValue.
				IAttributeValue result = ValueResolver.ParseValue(factory, value);
				if (result == null)
					factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), 
						"Unknown value : " + value);
				return result;
			}
		}
	}
}
