/*
 * Maps auto, paginate, bounded-in-one-dimension and unbounded to codes 1 to 4, matching the
 * constants declared here. inherit gives Values.Inherit, and anything else warns and returns null.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class OverflowModeParser
	{
		public const byte AutoValue = 1;

		public const byte PaginateValue = 2;

		/// <summary>
		/// BoundedValue is the code for the full keyword bounded-in-one-dimension; the text bounded
		/// on its own is rejected.
		/// </summary>
		public const byte BoundedValue = 3;

		public const byte UnboundedValue = 4;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element,
			Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "auto":
				return new XmlEnum(1);
			case "paginate":
				return new XmlEnum(2);
			case "bounded-in-one-dimension":
				return new XmlEnum(3);
			case "unbounded":
				return new XmlEnum(4);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), 
					"Unknown value : " + value);
				return null;
			}
		}
	}
}
