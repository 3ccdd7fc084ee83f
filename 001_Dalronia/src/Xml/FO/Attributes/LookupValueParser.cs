/*
 * Passes any value except inherit to AttributeParser.ParseValue and returns whatever it gives.
 * When that is null, a warning is raised first and the null is still returned.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class LookupValueParser
	{
		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			// inherit is caught before ParseValue is called, so it always yields the shared
			// Values.Inherit instance.
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			default:
				IAttributeValue result = ValueResolver.ParseValue(factory, value);
				if (result == null)
				{
					factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), 
						"Unknown value : " + value);
				}
				return result;
			}
		}
	}
}
