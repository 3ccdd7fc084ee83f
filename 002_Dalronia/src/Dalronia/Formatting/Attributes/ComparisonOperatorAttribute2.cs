/*
 * Parses a comparison-operator keyword such as greaterThanOrEqual into one of the numbers 0 to 5
 * declared below. When TryReadKeyword returns false, the node and its line info are passed to
 * ReportInvalidValue.
 */
using Dalronia.Collections;
using Dalronia.Xml;

#pragma warning disable 1591

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class ComparisonOperatorAttribute2 : EnumAttributeBase
	{
		public const int Equal = 0;
		public const int GreaterThan = 1;
		public const int GreaterThanOrEqual = 2;
		public const int LessThan = 3;
		public const int LessThanOrEqual = 4;
		public const int NotEqual = 5;

		/// <summary>
		/// The number before each keyword must match the constant of the same name, for example 3
		/// with lessThan and LessThan, or 5 with notEqual and NotEqual.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = Dalronia.Xml.AttributeFactory.CreateAttributeMap(
			0, "equal",
			1, "greaterThan",
			2, "greaterThanOrEqual",
			3, "lessThan",
			4, "lessThanOrEqual",
			5, "notEqual");

		internal ComparisonOperatorAttribute2(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values)) ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
