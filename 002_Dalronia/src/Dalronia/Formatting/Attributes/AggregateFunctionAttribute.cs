/*
 * Recognizes an aggregate-function keyword: eleven keyword strings are paired with integer codes
 * in a per-instance map, and Parse hands that map to the inherited TryReadKeyword, calling
 * ReportInvalidValue with the node and its line info when that returns false.
 */
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using System.Xml;
	using Dalronia.Collections;
	using Dalronia.Xml;

	public class AggregateFunctionAttribute : EnumAttributeBase {
		/// <summary>
		/// Codes run from 0 to 10 in the alphabetical order of their keywords, and the map below
		/// pairs each one with exactly one keyword string.
		/// </summary>
		public const int Average = 0; // average
		public const int Count = 1; // count
		public const int CountNumbers = 2; // countNums
		public const int Max = 3; // max
		public const int Min = 4; // min
		public const int Product = 5; // product
		public const int StdDev = 6; // stdDev
		public const int StdDevPopulation = 7; // stdDevp
		public const int Sum = 8; // sum
		public const int Variance = 9; // var
		public const int VariancePopulation = 10; // varp

		/// <summary>
		/// The map is an instance field, so it is built again for every attribute object.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			Average, "average",
			Count, "count",
			CountNumbers, "countNums",
			Max, "max",
			Min, "min",
			Product, "product",
			StdDev, "stdDev",
			StdDevPopulation, "stdDevp",
			Sum, "sum",
			Variance, "var",
			VariancePopulation, "varp");

		internal AggregateFunctionAttribute(Tag namespaceTag, Tag nameTag)
			: base(namespaceTag, nameTag) { }

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
