using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	/// <summary>
	/// Maps the whitespace keywords to enum values; "normal" gives 2 and "non-blank" gives 3, so they
	/// can be told apart after parsing.
	/// </summary>
	internal class WhitespaceParser
	{
		public const byte AllValue = 1;

		public const byte NormalValue = 2;
		
		public const byte NonBlankValue = 3;
		
		public static IAttributeValue Parse(AttributeName name, IXmlElement element,
			Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "all":
				return new XmlEnum(1);
			case "normal":
				return new XmlEnum(2);
			case "non-blank":
				return new XmlEnum(3);
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
					"Unknown value : " + value);
				return null;
			}
		}
	}
}
