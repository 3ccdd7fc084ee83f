/*
 * Reads one of six build-step keywords into a code and routes unmatched text to the invalid-value
 * report.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class ChartBuildStep : EnumAttributeBase
	{
		public const int AllPoints = 0;
		public const int Category = 1;
		public const int GridLegend = 2;
		public const int PointInCategory = 3;
		public const int PointInSeries = 4;
		public const int Series = 5;

		/// <summary>
		/// Keywords are shorter than the constant names: "allPts" gives 0 (AllPoints),
		/// "ptInCategory" gives 3 and "ptInSeries" gives 4. These exact spellings are the only ones
		/// listed.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "allPts",
			1, "category",
			2, "gridLegend",
			3, "ptInCategory",
			4, "ptInSeries",
			5, "series"
			);

		internal ChartBuildStep(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
		{
		}

		/// <summary>
		/// Only a failed lookup triggers a report; on success nothing further happens in this
		/// method.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
