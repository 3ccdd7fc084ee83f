/*
 * Parses baseline-shift text. inherit becomes Values.Inherit, and baseline, sub and super become
 * XmlEnum codes 1 to 3, matching the constants below; any other text is handed to the general
 * value parser.
 */
using IPropertyValue = Dalronia.Xml.FO.IAttributeValue;
namespace Dalronia.Xml.FO.Attributes
{
	using Dalronia.Xml;
	using ErrorLocation = Dalronia.Xml.FO.ErrorLocation;
	using Dalronia.Xml.ElementTree;


	internal class BaselineShiftParser
	{
		public const byte BaselineValue = 1;	// baseline
		public const byte SubValue = 2;	// sub
		public const byte SuperValue = 3;	// super

		#region public static IPropertyValue Parse (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue Parse(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			IPropertyValue result;
			#region Parse
			switch (value)
			{
				case "inherit":
					return Values.Inherit;

				case "baseline":
					return new XmlEnum(1);

				case "sub":
					return new XmlEnum(2);

				case "super":
					return new XmlEnum(3);
			}
			// If the general parser fails, a warning is raised and null is returned.
			result = AttributeParser.ParseValue(factory, value);
			if (result == null)
			{
				factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			}
			return result;
			#endregion
		}
		#endregion	// public static IPropertyValue Parse (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
	}
}
