/*
 * Parses a trendline type attribute into one of six codes: "exp", "linear", "log", "movingAvg",
 * "poly" and "power" yield 0 to 5 in that order. When none of these texts matches, Parse reports
 * the value as invalid rather than choosing a default.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of a enumeration 'trendlineType'
	/// <!-- exp											                -->
	/// <!-- linear											            -->
	/// <!-- log											                -->
	/// <!-- movingAvg												        -->
	/// <!-- poly											                -->
	/// <!-- power											                -->
	/// </summary>
	internal class TrendlineTypeParser : EnumAttributeBase
	{
		public const int Exponential = 0;
		public const int Linear = 1;
		public const int Log = 2;
		public const int MovingAverage = 3;
		public const int Polynomial = 4;
		public const int Power = 5;

		/// <summary>
		/// The short texts "exp", "movingAvg" and "poly" pair with Exponential, MovingAverage and
		/// Polynomial.
		/// </summary>
		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(Exponential, "exp",
				  Linear, "linear",
				  Log, "log",
				  MovingAverage, "movingAvg",
				  Polynomial, "poly",
				  Power, "power");

		public TrendlineTypeParser()
		{
		}

		internal TrendlineTypeParser(Tag elementTag, Tag attributeTag) :
			 base(elementTag, attributeTag)
		{
		}

		public override void Parse(CharCursor cursor, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext context)
		{
			if(TryParseChoice(cursor, node, choices)) return;
			ReportInvalidValue(cursor, node, lineInfo, context);
		}
	}
}
