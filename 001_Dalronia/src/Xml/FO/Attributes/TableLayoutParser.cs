/*
 * Accepts inherit, auto (code 1) and fixed (code 2); any other text is reported through
 * factory.OnWarning as an unknown value, and null is returned.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class TableLayoutParser
	{
		public const byte Auto = 1;
		public const byte Fixed = 2;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "auto":
					return new XmlEnum(1);
				case "fixed":
					return new XmlEnum(2);
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
