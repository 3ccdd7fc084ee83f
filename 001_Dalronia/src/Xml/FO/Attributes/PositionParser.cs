/*
 * Accepts static (1), relative (2) and inherit, which returns the InheritValue field. Any other
 * position keyword warns through the factory and gives null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class PositionParser
	{
		/// <summary>
		/// The same object as Values.Inherit, read once when the class is initialised.
		/// </summary>
		public static readonly IAttributeValue InheritValue = Values.Inherit;

		public const byte StaticValue = 1;

		public const byte RelativeValue = 2;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element,
				Factory factory, AttributeStore attributes, string value)
		{
			switch(value)
			{
			case "inherit":
				return InheritValue;
			case "static":
				return new XmlEnum(1);
			case "relative":
				return new XmlEnum(2);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}
	}
}
