/*
 * Two parsers map overlap-selection keywords to codes 1 to 4. Parse accepts only the within-page
 * forms. ParseWithinTable also accepts within-table forms, short forms with no suffix, and the
 * within-page forms, mapping each family to the same code: first-starting,
 * first-starting-within-table and first-starting-within-page all give 1. first-including-carryover
 * is 2 in both parsers.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class KeepOverlapParser
	{
		public const byte FirstStartingValue = 1;
		/// <summary>
		/// Paired constants share a value, so comparing a code against either name gives the same
		/// result.
		/// </summary>
		public const byte FirstStartingWithinPageValue = 1;

		public const byte FirstIncludingCarryoverValue = 2;

		public const byte LastStartingValue = 3;

		public const byte LastStartingWithinPageValue = 3;

		public const byte LastEndingValue = 4;

		public const byte LastEndingWithinPageValue = 4;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, 
			Factory factory, AttributeStore attributes, string value)
		{
			// Short forms with no suffix and within-table forms are not accepted here and fall to
			// the warning.
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "first-starting-within-page":
				return new XmlEnum(1);
			case "first-including-carryover":
				return new XmlEnum(2);
			case "last-starting-within-page":
				return new XmlEnum(3);
			case "last-ending-within-page":
				return new XmlEnum(4);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}

		public static IAttributeValue ParseWithinTable(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			switch(value)
			{
			case "inherit":
				return Values.Inherit;
			case "first-starting-within-table":
			case "first-starting":
				return new XmlEnum(1);
			case "first-including-carryover":
				return new XmlEnum(2);
			case "last-starting-within-table":
			case "last-starting":
				return new XmlEnum(3);
			case "last-ending-within-table":
			case "last-ending":
				return new XmlEnum(4);
			// These page cases repeat codes used above, so the table parser also accepts values
			// written in the within-page form.
			case "first-starting-within-page":
				return new XmlEnum(1);
			case "last-starting-within-page":
				return new XmlEnum(3);
			case "last-ending-within-page":
				return new XmlEnum(4);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}
	}
}
