/*
 * Accepts inherit, use-font-metrics (code 1) or any text the shared ParseValue accepts, and warns
 * when it accepts none of them.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class FontMetricsParser
	{
		public const byte UseFontMetrics = 1;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			IAttributeValue x;
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "use-font-metrics":
					return new XmlEnum(1);
			}
			x = ValueResolver.ParseValue(factory, value);
			// The warning does not end the method; the null from ParseValue is returned through
			// the same final statement.
			if (x == null)
			{
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			}
			return x;
		}
	}
}
