/*
 * Maps the border-style keywords to XmlEnum codes 1 through 7, matching the byte constants
 * declared here, and returns the shared Values.Inherit for inherit. Any other text, including an
 * empty string, raises a warning through the factory and yields null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Attributes
{
	internal class BorderStyleParser
	{
		/// <summary>
		/// Each constant equals the number that Parse wraps in XmlEnum for the keyword of the same
		/// name. For example, solid gives 4.
		/// </summary>
		public const byte NoneValue = 1;

		public const byte DottedValue = 2;

		public const byte DashedValue = 3;

		public const byte SolidValue = 4;

		public const byte DoubleValue = 5;

		public const byte GrooveValue = 6;

		public const byte RidgeValue = 7;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, 
			Factory factory, AttributeStore attributes, string value)
		{
			// C# string switches compare exactly and case-sensitively, so Solid or a value with
			// spaces around it falls to the warning.
			switch(value)
			{
			case "inherit":
				return Values.Inherit;
			case "none":
				return new XmlEnum(1);
			case "dotted":
				return new XmlEnum(2);
			case "dashed":
				return new XmlEnum(3);
			case "solid":
				return new XmlEnum(4);
			case "double":
				return new XmlEnum(5);
			case "groove":
				return new XmlEnum(6);
			case "ridge":
				return new XmlEnum(7);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}
	}
}
