namespace Dalronia.Document.Styling
{
	// The value sets the style sheet reader stores. Each enum takes the codes the attribute
	// parsers give the WordprocessingML keywords, because the reader casts an attribute's Type
	// straight to it.

	/// <summary>
	/// The kind of a style (w:type: character 1, paragraph 2, numbering 3, table 4); an
	/// element's own style has Element, the document defaults Document, the last fallback.
	/// </summary>
	public enum ParagraphKind
	{
		Element = 0,
		Run = 1,
		Paragraph = 2,
		List2 = 3,
		Table = 4,
		Document = 5
	}

	/// <summary>
	/// w:lineRule: atLeast 1, auto 2, exact 3.
	/// </summary>
	public enum LineSpacingKind
	{
		AtLeast = 1,
		Auto = 2,
		Exact = 3
	}

	/// <summary>
	/// w:jc: center 1, distribute 2, left 4, right 8, both 10.
	/// </summary>
	public enum ListStyle2
	{
		Center = 1,
		Distribute = 2,
		Left = 4,
		Right = 8,
		Both = 10
	}

	/// <summary>
	/// w:textAlignment: auto 1, baseline 2, bottom 3, center 4, top 5.
	/// </summary>
	public enum TextAlign
	{
		Auto = 1,
		Baseline = 2,
		Bottom = 3,
		Center = 4,
		Top = 5
	}

	/// <summary>
	/// w:vAlign: center 1, top 4, bottom 5 (the vertical justification codes).
	/// </summary>
	public enum VerticalAlign
	{
		Center = 1,
		Top = 4,
		Bottom = 5
	}

	/// <summary>
	/// w:textDirection: btLr 1 (turned 270 degrees), lrTb 2 (the default), tbRl 5 (turned 90
	/// degrees).
	/// </summary>
	public enum FieldKind
	{
		Rotate270 = 1,
		Horizontal = 2,
		Rotate90 = 5
	}

	/// <summary>
	/// The table part a conditional style applies to (w:tblStylePr w:type).
	/// </summary>
	public enum SectionKind
	{
		FirstRow = 1,
		LastRow = 2,
		FirstColumn = 3,
		LastColumn = 4,
		Band1Vertical = 5,
		Band2Vertical = 6,
		Band1Horizontal = 7,
		Band2Horizontal = 8,
		NorthEastCell = 9,
		NorthWestCell = 10,
		SouthEastCell = 11,
		SouthWestCell = 12,
		WholeTable = 13
	}

	/// <summary>
	/// w:u, the underline (keywords in code order, from 0): dash, dashDotDotHeavy, dashDotHeavy,
	/// dashLong, dashLongHeavy, dashedHeavy, dotDash, dotDotDash, dotted, dottedHeavy, double,
	/// none, single, thick, (wave, wavyDouble, wavyHeavy,) words. The reader takes 12 (single) for
	/// a w:u without a value.
	/// </summary>
	public enum BorderLineStyle
	{
		Dash = 0,
		DashDotDotHeavy = 1,
		DashDotHeavy = 2,
		DashLong = 3,
		DashLongHeavy = 4,
		DashedHeavy = 5,
		DotDash = 6,
		DotDotDash = 7,
		Dotted = 8,
		DottedHeavy = 9,
		Double = 10,
		None = 11,
		Single = 12,
		Thick = 13,
		Words = 17
	}

	/// <summary>
	/// w:numFmt of a list level: bullet (no number) 4, cardinalText 5, decimal 11,
	/// lowerLetter 43, lowerRoman 44, none 45, upperLetter 57, upperRoman 58.
	/// </summary>
	public enum SortKind
	{
		Unnumbered = 4,
		Cardinal = 5,
		Decimal = 11,
		LowerLetter = 43,
		LowerRoman = 44,
		None = 45,
		UpperLetter = 57,
		UpperRoman = 58
	}

	/// <summary>
	/// w:tab w:val: bar 1, center 2, clear 3, decimal 4, left 5, num 6, right 7.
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
	/// w:suff, what follows a list label: nothing 1, space 2, tab 3.
	/// </summary>
	public enum TabKind
	{
		Nothing = 1,
		Space = 2,
		Tab = 3
	}

	/// <summary>
	/// The border lines of a paragraph or table (w:pBdr, w:tblBorders): four sides and the two
	/// inside lines; a box made from one line (w:bdr) has it on all four sides.
	/// </summary>
	internal class EdgeInsets
	{
		public Dalronia.Numbering.BorderLine Top;
		public Dalronia.Numbering.BorderLine Bottom;
		public Dalronia.Numbering.BorderLine Left;
		public Dalronia.Numbering.BorderLine Right;
		public Dalronia.Numbering.BorderLine InsideHorizontal;
		public Dalronia.Numbering.BorderLine InsideVertical;
		/// <summary>The line between paragraphs that share these borders (w:pBdr/w:between), which ReportFormatter draws and pads
		/// between two bordered paragraphs; ReadThickness does not read it yet (its element code is not among the ones it names).</summary>
		public Dalronia.Numbering.BorderLine Between;

		public EdgeInsets()
		{
		}

		public EdgeInsets(Dalronia.Numbering.BorderLine line)
		{
			Top = line;
			Bottom = line;
			Left = line;
			Right = line;
		}
	}
}
