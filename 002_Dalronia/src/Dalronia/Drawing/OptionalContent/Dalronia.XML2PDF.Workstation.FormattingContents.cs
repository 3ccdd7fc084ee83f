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
	}

	internal enum TableLayoutMode
	{
		/// <summary>This is normal flow.</summary>
		Auto,

		Fixed,

		Default = Auto,
	}
}
