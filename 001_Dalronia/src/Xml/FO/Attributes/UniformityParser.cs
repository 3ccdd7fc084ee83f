/*
 * Accepts inherit, uniform (code 1) and non-uniform (code 2); anything else produces an "Unknown
 * value" warning located at the element and current line, and the parser returns null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class UniformityParser
	{
		public const byte Uniform = 1;
		public const byte NonUniform = 2;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "uniform":
					return new XmlEnum(1);
				case "non-uniform":
					return new XmlEnum(2);
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
