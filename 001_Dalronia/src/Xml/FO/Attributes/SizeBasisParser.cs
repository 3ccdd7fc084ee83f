using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class SizeBasisParser
	{
		public const byte Height = 2;
		public const byte Width = 1;

		/// <summary>
		/// Maps the keyword to an XmlEnum code: "height" yields 2 (Height) and "width" yields 1
		/// (Width), the schema's default.
		/// </summary>
		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "height":
					return new XmlEnum(2);
				case "width":
					return new XmlEnum(1);
			}
			// Unknown keywords are reported as a warning, not an exception, and null is returned
			// so the attribute is left unset.
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
	}
}
