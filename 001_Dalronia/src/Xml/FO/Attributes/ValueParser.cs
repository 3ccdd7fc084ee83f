/*
 * Passes every value, inherit included, to AttributeParser.ParseValue, as this parser has no
 * keywords of its own. It raises a warning tied to the element and attribute when that returns
 * null, and returns the result either way.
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
	internal class ValueParser
	{
		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			IAttributeValue result = ValueResolver.ParseValue(factory, value);
			if (result == null)
			    factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return result;
		}
	}
}
