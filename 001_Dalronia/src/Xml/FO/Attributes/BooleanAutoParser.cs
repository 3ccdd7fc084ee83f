/*
 * Maps inherit, auto, true and false to the inherited value or to the codes 1, 2 and 3. Any other
 * text is reported through factory.OnWarning with the element and line position, and the parser
 * returns null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Xml.Schema;
using Dalronia.Xml.ElementTree;
using Dalronia.Core;

namespace Dalronia.Xml.FO.Attributes
{
	class BooleanAutoParser
	{
		public const byte Auto = 1;
		public const byte True = 2;
		public const byte False = 3;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "auto":
					return new XmlEnum(1);
				case "true":
					return new XmlEnum(2);
				case "false":
					return new XmlEnum(3);
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
