/*
 * Parses a value that may be auto (code 1), inherit, or anything the shared value parser accepts;
 * a value that none of these accept raises a warning on the factory and yields null.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class AutoValueParser
	{
		public const byte Auto = 1;
		public static readonly IAttributeValue Inherit = Values.Inherit;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			IAttributeValue x;
			switch (value)
			{
				case "auto":
					return new XmlEnum(1);
				case "inherit":
					return Inherit;
			}
			// Non-keyword text is handed to the shared ParseValue, and only its null result counts
			// as an unknown value.
			x = ValueResolver.ParseValue(factory, value);
			if (x != null)
			{
				return x;
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
