/*
 * Lists 28 table-element keywords, from "blankRow" at 0 to "wholeTable" at 27, and validates an
 * attribute value against them. It calls ReportInvalidValue when TryReadKeyword with this class's
 * map returns false. Codes follow alphabetical keyword order, so related elements are spread
 * across the range rather than grouped.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class TableStyleOverrideType : EnumAttributeBase
	{
		/// <summary>
		/// Because of that order, first and second variants sit far apart. FirstRowStripe is 5 and
		/// SecondRowStripe is 18, so the next stripe's code cannot be derived by adding one.
		/// </summary>
		public const int BlankRow = 0;
		public const int FirstColumn = 1;
		public const int FirstColumnStripe = 2;
		public const int FirstColumnSubheading = 3;
		public const int FirstHeaderCell = 4;
		public const int FirstRowStripe = 5;
		public const int FirstRowSubheading = 6;
		public const int FirstSubtotalColumn = 7;
		public const int FirstSubtotalRow = 8;
		public const int FirstTotalCell = 9;
		public const int HeaderRow = 10;
		public const int LastColumn = 11;
		public const int LastHeaderCell = 12;
		public const int LastTotalCell = 13;
		public const int PageFieldLabels = 14;
		public const int PageFieldValues = 15;
		public const int SecondColumnStripe = 16;
		public const int SecondColumnSubheading = 17;
		public const int SecondRowStripe = 18;
		public const int SecondRowSubheading = 19;
		public const int SecondSubtotalColumn = 20;
		public const int SecondSubtotalRow = 21;
		/// <summary>
		/// Only subheadings and subtotals go to a third level, at 22 to 25; column and row stripes
		/// stop at the second.
		/// </summary>
		public const int ThirdColumnSubheading = 22;
		public const int ThirdRowSubheading = 23;
		public const int ThirdSubtotalColumn = 24;
		public const int ThirdSubtotalRow = 25;
		/// <summary>
		/// TotalRow at 26 and WholeTable at 27 end the range, while HeaderRow sits at 10 among the
		/// first and last entries.
		/// </summary>
		public const int TotalRow = 26;
		public const int WholeTable = 27;
		/// <summary>
		/// Keep each pair in step with its constant. For example, 14 must stay "pageFieldLabels"
		/// and 15 "pageFieldValues", or the codes of those two page-field elements would swap.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"blankRow",
			1,
			"firstColumn",
			2,
			"firstColumnStripe",
			3,
			"firstColumnSubheading",
			4,
			"firstHeaderCell",
			5,
			"firstRowStripe",
			6,
			"firstRowSubheading",
			7,
			"firstSubtotalColumn",
			8,
			"firstSubtotalRow",
			9,
			"firstTotalCell",
			10,
			"headerRow",
			11,
			"lastColumn",
			12,
			"lastHeaderCell",
			13,
			"lastTotalCell",
			14,
			"pageFieldLabels",
			15,
			"pageFieldValues",
			16,
			"secondColumnStripe",
			17,
			"secondColumnSubheading",
			18,
			"secondRowStripe",
			19,
			"secondRowSubheading",
			20,
			"secondSubtotalColumn",
			21,
			"secondSubtotalRow",
			22,
			"thirdColumnSubheading",
			23,
			"thirdRowSubheading",
			24,
			"thirdSubtotalColumn",
			25,
			"thirdSubtotalRow",
			26,
			"totalRow",
			27,
			"wholeTable"
		});
		internal TableStyleOverrideType(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}
		/// <summary>
		/// On failure, Parse records nothing itself beyond calling ReportInvalidValue with the
		/// node, line info and tree.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.valueMap))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
