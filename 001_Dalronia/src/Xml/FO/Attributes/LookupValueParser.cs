using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using n1B74Attribute = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	/// <summary>
	/// Any text except "inherit" is parsed as a general value, and a failed parse is reported.
	/// </summary>
	internal class LookupValueParser
	{
		public static n1B74Attribute Parse(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			default:
				n1B74Attribute result = ValueResolver.ParseValue(factory, value);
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
