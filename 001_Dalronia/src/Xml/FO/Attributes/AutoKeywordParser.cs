/*
 * Parses attribute text that may hold the keywords inherit or auto, and resolves the parsed value
 * against one LengthContext built once in the static constructor. ParseWithDefault reads a single
 * value with AttributeParser.ParseValue, while Parse reads a list with ParseList and wraps it in a
 * CompositeExpression. Both report unreadable text through factory.OnWarning and return null.
 */
using CompositeExpression = Dalronia.Xml.CompositeExpression;
using ValueResolver = Dalronia.Xml.AttributeParser;
using PropertyIds = Dalronia.Xml.FO.Formatting.XslFoSchema;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System.Collections;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class AutoKeywordParser
	{
		static AutoKeywordParser()
		{
			// Built once for the whole class and passed to Resolve by both parse methods, so any
			// change to its table affects every later call.
			keywordContext = new LengthContext();
			keywordContext.Attributes = new Hashtable();
			keywordContext.Attributes["inherit"] = Values.Inherit;
			// The auto entry uses 1, the same number as AutoValue.
			keywordContext.Attributes["auto"] = new XmlEnum(1);
		}

		public static IAttributeValue ParseWithDefault(AttributeName name, IXmlElement element,
			Factory factory, AttributeStore attributes, string value)
		{
			// Puts XmlEnum(100) under MarginAttribute only when the store has nothing there, so a
			// value stored earlier is kept.
			if (attributes[PropertyIds.MarginAttribute] == null)
				attributes[PropertyIds.MarginAttribute] = new XmlEnum(100);
			if (value == "inherit")
				return Values.Inherit;
			IAttributeValue result = ValueResolver.ParseValue(factory, value);
			// Resolve may itself return null, and that case falls through to the warning below,
			// just like unparsable text.
			if (result != null)
				result = result.Resolve(keywordContext);
			if (result != null)
				return result;
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), 
				"Unknown value : " + value);
			return null;
		}

		public const byte AutoValue = 1;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element,
					   Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			default:
				IAttributeValue[] values = ValueResolver.ParseList(factory, value);
				if (values == null)
				{
					factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
					return null;
				}
				// The whole list becomes one CompositeExpression, which is resolved once, as a
				// unit, against the keyword context.
				return ((IAttributeValue)new CompositeExpression(values)).Resolve(keywordContext);
			}
		}

		private static LengthContext keywordContext;
	}
}
