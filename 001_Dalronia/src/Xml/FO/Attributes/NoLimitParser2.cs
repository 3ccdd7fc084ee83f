/*
 * Accepts the keyword no-limit as code 1 and inherit as Values.Inherit, and otherwise any value
 * that AttributeParser.ParseValue can read, warning when that gives null.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class NoLimitParser2
	{
		public const byte NoLimitValue = 1;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "no-limit":
				return new XmlEnum(1);
			default:
				// A value that ParseValue cannot read comes back as null, after the warning.
				IAttributeValue result = ValueResolver.ParseValue(factory, value);
				if (result == null)
					factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
						"Unknown value : " + value);
				return result;
			}
		}
	}
}
