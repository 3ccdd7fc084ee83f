/*
 * Turns the raw text into a name through AttributeParser.ParseName, using the factory's NameTable.
 * There is no inherit case, so inherit goes to ParseName like any other text.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class NamedValueParser
	{
		public static IAttributeValue Parse(AttributeName name, IXmlElement element, 
			Factory factory, AttributeStore attributes, string value)
		{
			// A warning is raised only when ParseName gives null, and the result is returned
			// either way.
			IAttributeValue result = ValueResolver.ParseName(value, null, factory.NameTable);
			if (result == null)
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), 
					"Unknown value : " + value);
			return result;
		}
	}
}
