namespace Dalronia.Formatting.Contents
{
	internal enum Alignment2
	{
		/// <summary>Top-to-bottom, left-to-right (used in Latin alphabets and used in most of Non-Latin laguages).</summary>
		LeftToRight,

		/// <summary>Right to Left</summary>
		/// <remarks>
		/// Right-to-left writing mode.
		/// </remarks>
		RightToLeft,

		/// <summary>Vertical mode (XSL-FO compliant).</summary>
		/// <remarks>
		/// Top-to-bottom, left to right writing mode.
		/// </remarks>
		TopToBottom,

		/// <summary>Not specified.</summary>
		None,
	}

	internal enum CellVerticalAlign
	{
		Auto,

		Top,

		Middle,

		Bottom,

		Baseline,
	}

	internal enum PageState
	{
		None,

		Empty,

		Filling,

		Explicit,

		Separate,
	}

	internal enum ContentMetrics
	{
		/// <summary>Shrink.</summary>
		Shrink,

		Stretch,

		/// <summary>Render glyph ans scaled using anisotropic rendering.</summary>
		/// <remarks>
		/// May distort appearance of glyphs in unpredictable manner.
		/// </remarks>
		Anisotropic,

		// A content element whose run is clipped (the Word section formatter marks a run with the
		// clip toggle so, SectionFormatter.6); nothing reads it yet (DECISION 6: a distinct value).
		Clipped,
	}

	internal enum TableLayoutMode
	{
		/// <summary>This is normal flow.</summary>
		Auto,

		Fixed,

		Default = Auto,
	}
}
