/*
 * Maps inherit, auto, integer-pixels and resample-any-method to the inherited value or to codes;
 * any other text warns and yields null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class ImageScalingParser
	{
		public const byte Auto = 1;
		public const byte IntegerPixels = 2;
		public const byte ResampleAnyMethod = 1;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "auto":
					return new XmlEnum(1);
				case "integer-pixels":
					return new XmlEnum(2);
				// resample-any-method gives code 1, the same code as auto and as the
				// ResampleAnyMethod constant, so the two keywords produce equal codes.
				case "resample-any-method":
					return new XmlEnum(1);
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
