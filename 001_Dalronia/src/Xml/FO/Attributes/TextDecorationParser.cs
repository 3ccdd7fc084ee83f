/*
 * Parses a decoration list with the shared ParseList and replaces each named item with its code,
 * so none, underline and the other keywords become codes 1 to 9. The list is returned as a
 * CompositeExpression.
 */
using CompositeExpression = Dalronia.Xml.CompositeExpression;
using ValueResolver = Dalronia.Xml.AttributeParser;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;
using System.Xml.Schema;

namespace Dalronia.Xml.FO.Attributes
{
	class TextDecorationParser
	{
		public const byte None = 1;
		public const byte Underline = 2;
		public const byte NoUnderline = 3;
		public const byte Overline = 4;
		public const byte NoOverline = 5;
		public const byte LineThrough = 6;
		public const byte NoLineThrough = 7;
		public const byte Blink = 8;
		public const byte NoBlink = 9;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			IAttributeValue[] values = ValueResolver.ParseList(factory, value);
			if (values != null)
			{
				for (int i = 0; i < values.Length; i++)
				{
					// Only items that are ImageMarker instances are translated; other items stay
					// in the list unchanged.
					ImageMarker marker = values[i] as ImageMarker;
					if (marker != null)
					{
						switch (marker.ToString())
						{
							case "underline":
								values[i] = new XmlEnum(2);
								break;
							case "no-underline":
								values[i] = new XmlEnum(3);
								break;
							case "overline":
								values[i] = new XmlEnum(4);
								break;
							case "no-overline":
								values[i] = new XmlEnum(5);
								break;
							case "line-through":
								values[i] = new XmlEnum(6);
								break;
							case "no-line-through":
								values[i] = new XmlEnum(7);
								break;
							case "blink":
								values[i] = new XmlEnum(8);
								break;
							case "no-blink":
								values[i] = new XmlEnum(9);
								break;
							case "none":
								values[i] = new XmlEnum(1);
								break;
							// One unrecognised name rejects the whole value: the warning quotes
							// the full text and null is returned, discarding names already
							// translated. For the two names underline and blink, the result holds
							// codes 2 and 8.
							default:
								factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
								return null;
						}
					}
				}
				return new CompositeExpression(values);
			}
			// A null list from ParseList returns null without a warning from this method.
			return null;
		}
	}
}
