/*
 * Keeps attribute text verbatim as a String value, recognising only inherit and, in
 * ParseAutoOrText, auto as code 1; no input is rejected or warned about.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class FreeTextParser
	{
		public const byte Auto = 1;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
			}
			return new Dalronia.Xml.ElementTree.String(value);
		}

		/// <summary>
		/// Same as Parse, except that "auto" becomes code 1 instead of the text "auto".
		/// </summary>
		public static IAttributeValue ParseAutoOrText(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					return Values.Inherit;
				case "auto":
					return new XmlEnum(1);
			}
			return new Dalronia.Xml.ElementTree.String(value);
		}
	}
}
