/*
 * Accepts only before (1), baseline (2) and inherit; every other alignment keyword warns and
 * returns null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Attributes
{
	internal class DisplayAlignParser
	{		
		public const byte BeforeValue = 1;
		public const byte BaselineValue = 2;
		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			// The cases are not in code order, but each number matches its constant: baseline is 2
			// and before is 1.
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "baseline":
				return new XmlEnum(2);
			case "before":
				return new XmlEnum(1);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}
	}
}
