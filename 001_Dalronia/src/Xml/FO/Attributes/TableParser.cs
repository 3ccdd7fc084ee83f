/*
 * Holds two table helpers. Parse accepts inherit, the keyword force (1), or any value that
 * AttributeParser.ParseValue reads, and warns only when that gives null. GetTableLevel ranks table
 * elements by their local name as unitless LengthValues, from 6 for the table down to 0 for the
 * footer.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Attributes
{
	internal class TableParser
	{
		public const byte ForceValue = 1;	

		/// <summary>
		/// Each level is created once and shared, so every call for the same element kind returns
		/// the same object.
		/// </summary>
		private static readonly LengthValue TableLevel = new LengthValue(6, LengthValue.LengthUnit.None);
		private static readonly LengthValue CellLevel = new LengthValue(5, LengthValue.LengthUnit.None);
		private static readonly LengthValue ColumnLevel = new LengthValue(4, LengthValue.LengthUnit.None);
		private static readonly LengthValue RowLevel = new LengthValue(3, LengthValue.LengthUnit.None);
		private static readonly LengthValue BodyLevel = new LengthValue(2, LengthValue.LengthUnit.None);
		private static readonly LengthValue HeaderLevel = new LengthValue(1, LengthValue.LengthUnit.None);
		/// <summary>
		/// Header is 1 and footer is 0, both below body at 2.
		/// </summary>
		private static readonly LengthValue FooterLevel = new LengthValue(0, LengthValue.LengthUnit.None);

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, AttributeStore attributes, string value)
		{
			switch (value)
			{
			case "inherit":
				return Values.Inherit;
			case "force":
				return new XmlEnum(1);
			default:
				// force is matched first, so it never reaches ParseValue.
				IAttributeValue result = ValueResolver.ParseValue(factory, value);
				if (result == null)
				    factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return result;
			}
		}

		public static IAttributeValue GetTableLevel(IXmlElement element)
		{
			// Any local name not listed here returns null, without a warning.
			switch (element.Name.Name)
			{
			case "table":
				return TableLevel;
			case "table-cell":
				return CellLevel;
            case "table-column":
				return ColumnLevel;
            case "table-row":
				return RowLevel;
			case "table-body":
				return BodyLevel;
			case "table-header":
				return HeaderLevel;
			case "table-footer":
				return FooterLevel;
			default:
				return null;
			}
		}
	}
}
