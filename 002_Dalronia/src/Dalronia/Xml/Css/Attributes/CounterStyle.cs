using System;
using Dalronia.Xml;

namespace Dalronia.Xml.Css.Attributes
{
	/// <summary>
	/// Formats for counter output; values start at 2, so DateTime is 3 and LongDate is 16.
	/// </summary>
	public enum CounterStyle
	{
		/// <summary>
		/// No format. Display as is.
		/// </summary>
		None = 2,
		/// <summary>
		/// Date-time format.
		/// </summary>
		DateTime,
		/// <summary>
		/// Numeric format.
		/// </summary>
		Numeric,
		/// <summary>
		/// Size format provides data converted to internet size {units}.
		/// You should also use 'ptr' attribute to set up the pointer where to copy the size value.
		/// </summary>
		Size,
		/// <summary>
		/// Numeric rounded. Pattern: ###;minus;###.##;plus;###.00
		/// </summary>
		Decimal,
		/// <summary>
		/// Numeric all string. Pattern: ######;minus;#{#}0.{#}0;plus;#,##0.{#}0
		/// </summary>
		Full,
		/// <summary>
		/// Numeric grouped by thousands. Pattern: #,#;minus;###.00;plus;#,#.00
		/// </summary>
		Thousands,
		/// <summary>
		/// Date format catetory. Pattern: ;;yyyy-QQQ
		/// </summary>
		Quarter,
		/// <summary>
		/// Date format catetory. Pattern: ;;h:mm tt
		/// </summary>
		ShortTime,
		/// <summary>
		/// Date format catetory. Pattern: ;;yyyy-MM
		/// </summary>
		YearMonth,
		/// <summary>
		/// Date format catetory. Pattern: ;;dd-MM-yyyy
		/// </summary>
		DayMonthYear,
		/// <summary>
		/// Date format catetory. Pattern: ;;MMM d yyyy
		/// </summary>
		MonthDayYear,
		/// <summary>
		/// Date format catetory. Pattern: ;;d-MMM-yyyy
		/// </summary>
		DayMonthNameYear,

		/// <summary>
		/// Date format catetory. Pattern: ;;d-MMM
		/// </summary>
		DayMonthName,

		/// <summary>
		/// Date format catetory. Pattern: ;;MMM d, yyyy
		/// </summary>
		LongDate,

		// The list-style-type names the counter code uses, with the numbers of
		// ListStyleTypeProperty (a list-style-type value's Type is cast to this enum).
		Disc = 3,
		Circle = 4,
		Square = 5,
		DecimalLeadingZero = 7,
		LowerRoman = 8,
		UpperRoman = 9,
		Georgian = 10,
		Armenian = 11,
		LowerLatin = 12,
		LowerAlpha = 13,
		UpperLatin = 14,
		UpperAlpha = 15,
		LowerGreek = 16,
		// Two more names the list-item code switches on; the basic list-style-type table above has
		// no ids for them, so these are the ids of the extended table (ListStyleTypeAttribute).
		Thai = 48,
		UpperGreek = 91
	}
}
