using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Xml.Schema;
using Dalronia.Xml.ElementTree;
using Dalronia.Core;

namespace Dalronia.Xml.FO.Attributes
{
	class RendererTargetParser
	{
		public const byte FormattingObjects = 1;
		public const byte InternetExplorer = 2;
		public const byte Word = 3;
		public const byte Html = 4;

		/// <summary>
		/// Maps the target keywords to codes 1 to 4 as listed in the constants. Matching is
		/// case-sensitive, so "FO" is reported as unknown.
		/// </summary>
		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "fo":
					return new XmlEnum(1);
				case "ie":
					return new XmlEnum(2);
				case "word":
					return new XmlEnum(3);
				case "html":
					return new XmlEnum(4);
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
