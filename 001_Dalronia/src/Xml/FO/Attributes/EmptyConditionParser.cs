/*
 * Turns the text of a blank-condition property into a value. "inherit" gives the shared
 * Values.Inherit. Each keyword is wrapped in an XmlEnum whose number equals the matching constant
 * below. Any other text is reported to the factory as a warning and gives no value.
 */
using IPropertyValue = Dalronia.Xml.FO.IAttributeValue;
namespace Dalronia.Xml.FO.Attributes
{
	using Dalronia.Xml;
	using ErrorLocation = Dalronia.Xml.FO.ErrorLocation;
	using Dalronia.Xml.ElementTree;

	internal class EmptyConditionParser
	{
		public const byte BlankValue = 1;	// blank
		public const byte NotBlankValue = 2;	// not-blank
		public const byte AnyValue = 3;	// any

		#region public static IPropertyValue Parse (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		/// <summary>
		/// Keyword-only parser for blank conditions. An unknown value warns and returns null.
		/// </summary>
		public static IPropertyValue Parse(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			// Matching is exact and case-sensitive. A null value matches no case and falls through
			// to the warning, whose text then ends right after the colon.
			switch (value)
			{
				case "inherit":
					return Values.Inherit;

				case "blank":
					return new XmlEnum(1);

				case "not-blank":
					return new XmlEnum(2);

				case "any":
					return new XmlEnum(3);
			}
			factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
		#endregion
	}
}
