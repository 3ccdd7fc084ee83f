using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using n1B74Attribute = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Attributes
{
	internal class ValueParser
	{
		/// <summary>
		/// Reads a general value with no keywords, so "inherit" only works if the value parser
		/// accepts it.
		/// </summary>
		public static n1B74Attribute Parse(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			n1B74Attribute result = ValueResolver.ParseValue(factory, value);
			if (result == null)
			    factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return result;
		}
	}
}
