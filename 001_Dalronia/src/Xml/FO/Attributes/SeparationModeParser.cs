/*
 * Maps merge to 1 and leave-separate to 2, returns Values.Inherit for inherit, and warns with a
 * null result for any other text.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class SeparationModeParser
	{
		public const byte MergeValue = 1;

		public const byte LeaveSeparateValue = 2;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, 
			Factory factory, AttributeStore attributes, string value)
		{
			// Only the hyphenated leave-separate is matched; a form written with a space gets a
			// warning.
			switch(value)
			{
			case "inherit":
				return Values.Inherit;
			case "merge":
				return new XmlEnum(1);
			case "leave-separate":
				return new XmlEnum(2);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), 
					"Unknown value : " + value);
				return null;
			}
		}
	}
}
