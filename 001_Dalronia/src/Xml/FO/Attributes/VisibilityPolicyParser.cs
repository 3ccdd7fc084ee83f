/*
 * Maps all, none and custom to codes 1, 2 and 3 and inherit to the inherited value. Any other text
 * is reported through the factory's warning handler as an unknown value, and the parser returns
 * null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class VisibilityPolicyParser
	{
		public const byte All = 1;
		public const byte None = 2;
		public const byte Custom = 3;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "all":
					return new XmlEnum(1);
				case "none":
					return new XmlEnum(2);
				case "custom":
					return new XmlEnum(3);
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
