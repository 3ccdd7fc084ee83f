using System;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Layout.Formatting;
using Dalronia.Numbering;

namespace Dalronia.Numbering
{
	/// <summary>
	/// Vertical alignment of text; starts at 1.
	/// </summary>
	internal enum TextAlign
	{
		Auto = 1,
		Baseline,
		Bottom,
		Center,
		Top
	}

	/// <summary>
	/// Represents the type of containers where the attributes are allowed.
	/// </summary>
	internal enum ContentScope
	{
		/// <summary>
		/// Values start at 1.
		/// </summary>
		Run = 1,
		Paragraph,
		Numbering,
		Section,
		Document,
		// the table style type: StyleType.Table is 4, the value Section takes.
		StyledTable = 4,
	}

	/// <summary>
	/// Tab settings; DefaultReset (0x3) is Default | Tab as bits.
	/// </summary>
	internal enum ContentKind
	{
		Tab = 0x2,
		Default = 0x1,
		// same as Default but reset default tabs
		DefaultReset = 0x3,
	}

	/// <summary>
	/// Tab and paragraph alignment; None is 0xA so the other values stay in 1 to 9.
	/// </summary>
	internal enum Alignment2
	{
		None = 0xA, // none
		Center = 0x1, // center
		Decimal = 0x2, // decimal
		Justify = 0x3, // justify
		Left = 0x4,
		LeftTrailing = 0x5, // left trailing
		RightLeading = 0x6, // right leading
		PredefinedDecimal = 0x7, // predefined .decimal
		Right = 0x8, // right
		Distributed = 0x9,
		// the name the Word layout reads the distributed alignment by
		Distribute = Distributed
	}

	/// <summary>
	/// Border collapsing mode; starts at 1.
	/// </summary>
	internal enum CollapseMode
	{
		Auto = 1,
		Collapse = 2,
		Separate = 3,
		Inherit = 4,
		Initial = 5,
		Hidden = 6,
		// The value of a style that sets no mode.
		Default = 0,
		// The text direction of a table cell, which the Word layout keeps under the same key
		// (Keys.ListStyle): horizontal, or turned a quarter turn down (clockwise, as w:tbRl) or up
		// (counterclockwise, as w:btLr).
		Horizontal = 7,
		DownRotated = 8,
		UpRotated = 9,
		Clockwise = DownRotated,
		CounterClockwise = UpRotated
	}

	/// <summary>
	/// Placement of an underline; None is 4, after the three positions.
	/// </summary>
	internal enum Underline2
	{
		None = 4,
		Bottom = 1,
		Center = 2,
		Top = 3
	}

	// The enumeration specifies possible line styles.
	internal enum BorderStyle2
	{
		/// <summary>
		/// Draw a dashed line.
		/// </summary>
		Dash = 18,
		/// <summary>
		/// Values 1 to 17 are in order; Dash sits at 18 above them.
		/// </summary>
		DashDot = 1,
		DashDotDot = 2,
		DashDotStroked = 3,
		DashLargeGap = 4,
		DashSmallGap = 5,
		Inset = 6,
		Outset = 7,
		/// <summary>
		/// Draw a dotted line.
		/// </summary>
		Dotted = 8,
		DotDotDash = 9,
		/// <summary>
		/// Draw a double solid line.
		/// </summary>
		Double = 10,
		/// <summary>
		/// Don't draw any line.
		/// </summary>
		None = 11,
		Single = 12,
		Groove = 13,
		Ridge = 14,
		Thick = 15,
		Triple = 16,
		Wave = 17,
		/// <summary>
		/// The underline styles of a run (w:u) beyond the line styles above, and Clear, the
		/// value read when a shading element names no pattern.
		/// </summary>
		Words = 19,
		DottedHeavy = 20,
		DashedHeavy = 21,
		DashLong = 22,
		DashLongHeavy = 23,
		DotDash = 24,
		DashDotHeavy = 25,
		DashDotDotHeavy = 26,
		Accounting = 27,
		Clear = 28
	}

	/// <summary>
	/// Represents the enumeration of attributes available for numbering and bulleting the chapters.
	/// </summary>
	internal enum NumberFormat
	{
		/// <summary>
		/// Numbering styles. Bullet is 1, below the rest; 10 and 44 are not used.
		/// </summary>
		UpperRoman = 2,
		LowerRoman,
		UpperLetter,
		LowerLetter,
		CardinalText,
		OrdinalText,
		Hex,
		Chicago,
		DecimalZero,
		// numeric
		Decimal = 11,
		DecimalEnclosedCircle,
		DecimalEnclosedFullstop,
		DecimalEnclosedParen,
		DecimalFullWidth,
		DecimalHalfWidth,
		IdeographDigital,
		IdeographTraditional,
		IdeographZodiac,
		IdeographEnclosedCircle,
		JapaneseCounting,
		JapaneseLegal,
		Hebrew,
		ArabicAbjad,
		ArabicAlpha,
		Hindi,
		Thai,
		Korean,
		KoreanCounting,
		KoreanLegal,
		Chinese,
		ChineseCounting,
		ChineseLegal,
		Taiwanese,
		TaiwaneseCounting,
		Vietnamese,
		Russian,
		RussianUpper,
		Aiueo,
		Iroha,
		Ganada,
		Chosung,
		NumberInDash,
		/// <summary>
		/// Pattern: #,#;minus;###.00;plus;#,#.00
		/// </summary>
		NumberFormatDefault, // #,#;minus;###.00;plus;#,#.00
		/// <summary>
		/// Explicit 45 keeps the values after it fixed.
		/// </summary>
		None = 45,
		DecimalZeroPadded,
		Ordinal = 47,
		UpperCardinal,
		UpperOrdinal,
		Persian,
		Armenian,
		Georgian,
		Greek,
		GreekUpper,
		Devanagari,
		Bengali,
		Gujarati,
		/// <summary>
		/// Tamil and Kannada are set explicitly to 58 and 59, continuing the run.
		/// </summary>
		Tamil = 58,
		Kannada = 59,
		Bullet = 1,
		Custom = 60,
	}

	/// <summary>
	/// How a numbered item is positioned; Absolute is 1 and Auto is 2.
	/// </summary>
	internal enum PositionMode
	{
		Auto = 0x2,
		Absolute = 0x1,
		Relative = 0x3,
		// The line rule FormatElement's switch names beside Auto (twin ContentBlock switches on 0 at the same step).
		Single = 0x0,
		// The keyword codes of a height or line rule: atLeast 1, auto 2, exact 3; a style that
		// sets no rule has auto.
		AtLeast = Absolute,
		Exact = Relative,
		Default = Auto
	}

	/// <summary>
	/// Tab stop kinds; starts at 1.
	/// </summary>
	public enum TabStopKind
	{
		Bar = 1,
		Center = 2,
		Clear = 3,
		Decimal = 4,
		Left = 5,
		Number = 6,
		Right = 7
	}

	/// <summary>
	/// Leader characters that fill tab space; starts at 1.
	/// </summary>
	public enum LeaderKind
	{
		Dot = 1,
		Hyphen = 2,
		Underscore = 3,
		Heavy = 4,
		None = 5,
		MiddleDot = 6
	}

	/// <summary>
	/// Hierarchy levels from Part (1) down to Text (13).
	/// </summary>
	internal enum Level
	{
		Part = 1,
		Chapter = 2,
		Section = 3,
		Subsection = 4,
		Paragraph = 5,
		Subparagraph = 6,
		Clause = 7,
		Subclause = 8,
		Item = 9,
		Subitem = 10,
		Point = 11,
		Subpoint = 12,
		Text = 13
	}

	/// <summary>
	/// A piece of text content.
	/// </summary>
	public struct TextRun
	{
		/// <summary>
		/// The text of the run.
		/// </summary>
		public string Content;

		/// <summary>
		/// The text read as a typeface name (the theme's major and minor fonts).
		/// </summary>
		public string Typeface
		{
			get { return Content; }
			set { Content = value; }
		}
	}
}
