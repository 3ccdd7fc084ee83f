/*
 * Maps auto, suppress and retain to codes 1, 2 and 3 and inherit to the inherited value. Any other
 * text triggers a warning through the factory, carrying the element and line position, and the
 * parser returns null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;
using System.Xml.Schema;

namespace Dalronia.Xml.FO.Attributes
{
	class SpaceRetentionParser
	{
		public const byte Auto = 1;
		public const byte Suppress = 2;
		public const byte Retain = 3;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "auto":
					return new XmlEnum(1);
				case "suppress":
					return new XmlEnum(2);
				case "retain":
					return new XmlEnum(3);
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
