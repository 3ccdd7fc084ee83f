/*
 * Lists 66 filter keywords, each paired with an integer constant from 0 to 65, and validates an
 * attribute value against them. The constants and the map appear in the same order, so a keyword's
 * code equals the constant with the matching name. Parse passes the node and map to the inherited
 * TryReadKeyword. Only when that returns false does it call ReportInvalidValue, with the line info
 * and tree passed along.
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
	public class DynamicFilterType : EnumAttributeBase
	{
		/// <summary>
		/// Codes follow the alphabetical order of the keywords, so the caption, date and value
		/// comparisons are not grouped by kind. Count at 14 sits between the caption range (0 to
		/// 13) and the date range (15 to 22).
		/// </summary>
		public const int CaptionBeginsWith = 0;
		public const int CaptionBetween = 1;
		public const int CaptionContains = 2;
		public const int CaptionEndsWith = 3;
		public const int CaptionEqual = 4;
		public const int CaptionGreaterThan = 5;
		public const int CaptionGreaterThanOrEqual = 6;
		public const int CaptionLessThan = 7;
		public const int CaptionLessThanOrEqual = 8;
		public const int CaptionNotBeginsWith = 9;
		public const int CaptionNotBetween = 10;
		public const int CaptionNotContains = 11;
		public const int CaptionNotEndsWith = 12;
		public const int CaptionNotEqual = 13;
		public const int Count = 14;
		public const int DateBetween = 15;
		public const int DateEqual = 16;
		public const int DateNewerThan = 17;
		public const int DateNewerThanOrEqual = 18;
		public const int DateNotBetween = 19;
		public const int DateNotEqual = 20;
		public const int DateOlderThan = 21;
		public const int DateOlderThanOrEqual = 22;
		public const int LastMonth = 23;
		public const int LastQuarter = 24;
		public const int LastWeek = 25;
		public const int LastYear = 26;
		/// <summary>
		/// M1 to M12 are numbered in string order, not month order. "M1" is 27, then "M10", "M11"
		/// and "M12" take 28 to 30, so "M2" is 31. Month n therefore cannot be computed as 26 + n,
		/// because 26 + 2 = 28 is M10.
		/// </summary>
		public const int M1 = 27;
		public const int M10 = 28;
		public const int M11 = 29;
		public const int M12 = 30;
		public const int M2 = 31;
		public const int M3 = 32;
		public const int M4 = 33;
		public const int M5 = 34;
		public const int M6 = 35;
		public const int M7 = 36;
		public const int M8 = 37;
		public const int M9 = 38;
		public const int NextMonth = 39;
		public const int NextQuarter = 40;
		public const int NextWeek = 41;
		public const int NextYear = 42;
		public const int Percent = 43;
		/// <summary>
		/// Q1 to Q4 are consecutive, 44 to 47, so quarter q is 43 + q, unlike the month codes
		/// above.
		/// </summary>
		public const int Q1 = 44;
		public const int Q2 = 45;
		public const int Q3 = 46;
		public const int Q4 = 47;
		public const int Sum = 48;
		public const int ThisMonth = 49;
		public const int ThisQuarter = 50;
		public const int ThisWeek = 51;
		public const int ThisYear = 52;
		public const int Today = 53;
		public const int Tomorrow = 54;
		/// <summary>
		/// Unknown is an ordinary keyword, "unknown" at 55. Parse never substitutes it for
		/// unrecognised text; a value TryReadKeyword rejects goes to ReportInvalidValue instead.
		/// </summary>
		public const int Unknown = 55;
		public const int ValueBetween = 56;
		public const int ValueEqual = 57;
		public const int ValueGreaterThan = 58;
		public const int ValueGreaterThanOrEqual = 59;
		public const int ValueLessThan = 60;
		public const int ValueLessThanOrEqual = 61;
		public const int ValueNotBetween = 62;
		public const int ValueNotEqual = 63;
		public const int YearToDate = 64;
		public const int Yesterday = 65;
		/// <summary>
		/// The field is not static, so each instance builds its own map. The literals mix case:
		/// "M1" and "Q1" are upper case while "count" and "sum" are lower case.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"captionBeginsWith",
			1,
			"captionBetween",
			2,
			"captionContains",
			3,
			"captionEndsWith",
			4,
			"captionEqual",
			5,
			"captionGreaterThan",
			6,
			"captionGreaterThanOrEqual",
			7,
			"captionLessThan",
			8,
			"captionLessThanOrEqual",
			9,
			"captionNotBeginsWith",
			10,
			"captionNotBetween",
			11,
			"captionNotContains",
			12,
			"captionNotEndsWith",
			13,
			"captionNotEqual",
			14,
			"count",
			15,
			"dateBetween",
			16,
			"dateEqual",
			17,
			"dateNewerThan",
			18,
			"dateNewerThanOrEqual",
			19,
			"dateNotBetween",
			20,
			"dateNotEqual",
			21,
			"dateOlderThan",
			22,
			"dateOlderThanOrEqual",
			23,
			"lastMonth",
			24,
			"lastQuarter",
			25,
			"lastWeek",
			26,
			"lastYear",
			27,
			"M1",
			28,
			"M10",
			29,
			"M11",
			30,
			"M12",
			31,
			"M2",
			32,
			"M3",
			33,
			"M4",
			34,
			"M5",
			35,
			"M6",
			36,
			"M7",
			37,
			"M8",
			38,
			"M9",
			39,
			"nextMonth",
			40,
			"nextQuarter",
			41,
			"nextWeek",
			42,
			"nextYear",
			43,
			"percent",
			44,
			"Q1",
			45,
			"Q2",
			46,
			"Q3",
			47,
			"Q4",
			48,
			"sum",
			49,
			"thisMonth",
			50,
			"thisQuarter",
			51,
			"thisWeek",
			52,
			"thisYear",
			53,
			"today",
			54,
			"tomorrow",
			55,
			"unknown",
			56,
			"valueBetween",
			57,
			"valueEqual",
			58,
			"valueGreaterThan",
			59,
			"valueGreaterThanOrEqual",
			60,
			"valueLessThan",
			61,
			"valueLessThanOrEqual",
			62,
			"valueNotBetween",
			63,
			"valueNotEqual",
			64,
			"yearToDate",
			65,
			"yesterday"
		});
		internal DynamicFilterType(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}
		/// <summary>
		/// Records no default. On failure the only action is the ReportInvalidValue call.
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
