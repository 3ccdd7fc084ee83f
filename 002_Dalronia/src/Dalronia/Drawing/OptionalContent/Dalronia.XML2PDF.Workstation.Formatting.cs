namespace Dalronia.Formatting
{
	internal enum FormatOption
	{
		Format,

		Flags,

		MaxWidth,

		/// <summary>
		/// The width-estimating pass gen A's LayoutChildren tests (a new scope outside any Container keeps the
		/// current element). No twin in gen B's ProcessSegments; a distinct value.
		/// </summary>
		Estimate,

		None = Format,
		Default = Format,
		Normal = Format,
		Render = Format,
		MinWidth = Flags,
		// The pass the Word layout (FormatElement) names at the twin lines where ContentBlock tests `state.mode == 0`
		// (a pinned tab stop, a text box matched to its width): the formatting pass, 0.
		Measure = Format,
	}

	internal enum BorderMode
	{
		/// <summary>Doesn't apply anything.</summary>
		/// <example>
		/// String not centered, not stretched, records are packed in left topmost corner.
		/// </example>
		None,

		/// <summary>Centered block of lines.</summary>
		/// <remarks>
		/// No additional stretch applied.
		/// </remarks>
		/// <example>
		/// Block is centered, parts inside lines aren't stretched.
		/// </example>
		Center,

		/// <summary>Justifying block of lines.</summary>
		/// <remarks>
		/// Lines are adjusted by width independently.
		/// </remarks>
		/// <example>
		/// All lines are stretched from left margin to right, last lines are kept untouched.
		/// </example>
		JustifyLines,

		/// <summary>Justifying block of text.</summary>
		/// <remarks>
		/// The whole block is stretching. 
		/// </remarks>
		JustifyBlock,

		/// <summary>Makes each second line indented like <c>li</c> tag used in HTML.</summary>
		ListIndent,

		/// <summary>Makes each second line indented starting from the second character like <c>dt</c> tag, <c>dd</c> belongs to the line above.</summary>
		DefinitionIndent,
	}

	internal enum AlignMode
	{
		/// <summary>Doesn't stretch text.</summary>
		None,

		/// <summary>Narrows text, if text is too wide.</summary>
		/// <remarks>
		/// Narrows glyphs, if requested width is less than natural width of text.
		/// </remarks>
		Shrink,

		/// <summary>Either stretches or narrows text.</summary>
		Fit,
	}

	internal enum AlignmentMode
	{
		Space,

		Record,
	}

	[System.Flags]
	internal enum LayoutResult
	{
		/// <summary>Don't create optimized records.</summary>
		None = 0,

		Padding = 1 << 0,

		Sequential = 1 << 1,

		Packed = 1 << 2,

		Exceptions = 1 << 3,

		Simple = 1 << 4,

		Suffix = 1 << 5,

		/// <summary>
		/// Compact is 32 | 8 | 4 = 44.
		/// </summary>
		Compact = LayoutResult.Suffix | LayoutResult.Exceptions | LayoutResult.Packed,
	}
}
