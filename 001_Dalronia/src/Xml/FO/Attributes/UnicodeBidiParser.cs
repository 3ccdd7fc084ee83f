/*
 * Maps normal, embed and bidi-override to codes 1, 2 and 3 and inherit to the inherited value. Any
 * other text is reported through factory.OnWarning with the element and line position, and null is
 * returned.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class UnicodeBidiParser
	{
		public const byte Normal = 1;
		public const byte Embed = 2;
		public const byte BidiOverride = 3;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "normal":
					return new XmlEnum(1);
				case "embed":
					return new XmlEnum(2);
				case "bidi-override":
					return new XmlEnum(3);
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
