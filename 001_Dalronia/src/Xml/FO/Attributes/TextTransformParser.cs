/*
 * Maps none, uppercase, lowercase and capitalize to codes 1 to 4, matching the constants declared
 * above, and inherit to the inherited value. Other text warns through the factory with the
 * element's location and yields null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Core;
using System.Xml.Schema;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class TextTransformParser
	{
		public const byte None = 1;
		public const byte Uppercase = 2;
		public const byte Lowercase = 3;
		public const byte Capitalize = 4;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "none":
					return new XmlEnum(1);
				case "uppercase":
					return new XmlEnum(2);
				case "lowercase":
					return new XmlEnum(3);
				case "capitalize":
					return new XmlEnum(4);
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
