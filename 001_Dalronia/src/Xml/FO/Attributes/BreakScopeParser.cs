/*
 * Two keyword parsers share one numbering, so page is 1 in both and a code from either means the
 * same thing. Parse also accepts page-sequence (2) and document (3), and ParseTableBreakScope
 * accepts table (4) instead. Unknown text warns and returns null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class BreakScopeParser
	{
		public const byte PageValue = 1;

		public const byte PageSequenceValue = 2;

		/// <summary>
		/// TableValue is 4, so it never collides with the codes Parse can return.
		/// </summary>
		public const byte DocumentValue = 3;

		public const byte TableValue = 4;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "page":
				return new XmlEnum(1);
			case "page-sequence":
				return new XmlEnum(2);
			case "document":
				return new XmlEnum(3);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}

		public static IAttributeValue ParseTableBreakScope(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			switch(value)
			{
			case "inherit":
				return Values.Inherit;
			// In this table-only variant, page-sequence and document are rejected with a warning.
			case "page":
				return new XmlEnum(1);
			case "table":
				return new XmlEnum(4);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
		}
	}
}
