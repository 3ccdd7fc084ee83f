/*
 * Accepts inherit or a unitless number that is a multiple of 90. Everything else, including values
 * with units, warns and returns null.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{	
	internal class RotationParser
	{
		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			default:
				IAttributeValue result = ValueResolver.ParseValue(factory, value);
				if((result!=null)&&(result is LengthValue))
				{
					LengthValue rotation = (LengthValue)result;
					// IEEERemainder measures from the nearest multiple of 90, so 270 and -90 give
					// 0 and pass, while 45 gives 45 and is rejected.
					if((rotation.Unit == LengthValue.LengthUnit.None) && (Math.IEEERemainder(rotation.Value, 90) == 0))
						return rotation;
				}
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}
	}
}
