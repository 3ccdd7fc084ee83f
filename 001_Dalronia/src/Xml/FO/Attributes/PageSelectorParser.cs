/*
 * Maps the keywords only, first, last, rest and any to codes 1 to 5. It returns Values.Inherit for
 * inherit and warns, with a null result, for anything else.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class PageSelectorParser
	{
		public const byte OnlyValue = 1;

		public const byte FirstValue = 2;

		public const byte LastValue = 3;

		public const byte RestValue = 4;

		/// <summary>
		/// AnyValue is 5 here while ParityParser uses 3 for its own any, so an any code only has
		/// meaning together with the parser that produced it.
		/// </summary>
		public const byte AnyValue = 5;
		public static IAttributeValue Parse(AttributeName name, IXmlElement element, 
				Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "only":
				return new XmlEnum(1);
			case "first":
				return new XmlEnum(2);
			case "last":
				return new XmlEnum(3);
			case "rest":
				return new XmlEnum(4);
			case "any":
				return new XmlEnum(5);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
					"Unknown value : " + value);
				return null;
			}
		}
	}
}
