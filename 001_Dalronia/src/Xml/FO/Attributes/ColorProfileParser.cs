/*
 * Maps the colour-profile keywords auto, perceptual, relative-colorimetric, saturation and
 * absolute-colorimetric to codes 1 to 5, in the order of the constants. It returns Values.Inherit
 * for inherit and warns, with a null result, for anything else.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Attributes
{
	internal class ColorProfileParser
	{
		public const byte AutoValue = 1;
		public const byte PerceptualValue = 2;
		public const byte RelativeColorimetricValue = 3;
		public const byte SaturationValue = 4;
		public const byte AbsoluteColorimetricValue = 5;


		public static IAttributeValue Parse(AttributeName name, IXmlElement element, 
			Factory factory, AttributeStore attributes, string value)
		{
			// The hyphenated forms must match exactly, so relative colorimetric written with a
			// space gets a warning.
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "auto":
				return new XmlEnum(1);
			case "perceptual":
				return new XmlEnum(2);
			case "relative-colorimetric":
				return new XmlEnum(3);
			case "saturation":
				return new XmlEnum(4);
			case "absolute-colorimetric":
				return new XmlEnum(5);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}
	}
}
