namespace Dalronia.Fonts
{
	/// <summary>
	/// The baselines and edges a run or a cell is aligned by: the font's baseline table
	/// (FontMetrics2: alphabetic, ideographic, hanging, mathematical, central, middle and the text
	/// edges, as fractions of the em) and the line's own positions that the layout measures
	/// (LineMetrics, ColumnShift, ContentBlock: the line's baseline, its top and bottom (Forward,
	/// Backward), its text edges, its centre and the automatic alignment).
	/// </summary>
	public enum FontLocale
	{
		Alphabetic = 0,
		Ideographic = 1,
		Hanging = 2,
		Mathematical = 3,
		Central = 4,
		Middle = 5,
		TextBeforeEdge = 6,
		TextAfterEdge = 7,
		Baseline = Alphabetic,
		Forward = 9,
		Backward = 10,
		TextBefore = TextBeforeEdge,
		TextAfter = TextAfterEdge,
		Center = 13,
		Auto = 14
	}
}
