namespace Dalronia.Formatting
{
	/// <summary>
	/// How a line's height is stacked from its inline boxes (Alignment.Placement): Baseline counts
	/// every child's extents as they stand (the max-height rule, and a plain alignment's), Auto
	/// takes the font's own ascent and descent and counts no child, Central adds each child's half
	/// leading (the line-height rule). CellLayout.FinalizeLayout names Auto and Central Before and
	/// After, the gen-A box layout (LayoutBox.Lines, TableCellBox) Proportional and Centered, Normal and
	/// Bordered, the XSL-FO blocks by their line-stacking-strategy keywords LineHeight, FontHeight and
	/// MaxHeight.
	/// </summary>
	internal enum ContentAlignment2
	{
		Baseline,
		Auto,
		Central,
		Before = Auto,
		After = Central,
		Normal = Baseline,
		Proportional = Auto,
		Centered = Central,
		Bordered = Central,
		LineHeight = Central,
		FontHeight = Auto,
		MaxHeight = Baseline
	}

	/// <summary>
	/// How the line's leading (Alignment.Source) is put into its before and after margins
	/// (Alignment.Sizing, read by CellLayout.FinalizeLayout): none, half each side, all before,
	/// all after, split by the margins' shares, or after and clamped at zero. Block leaves the
	/// margins as the block laid them out. The gen-A box layout (LayoutBox.Lines, TableCellBox) names them
	/// None, Center, Before, After, Distribute, AfterClamped and Outer; the Word blocks' at-least and exact line
	/// spacing (FormatElement and ContentBlock: Fixed and Proportional) are ClampLabels and ClipLabels.
	/// </summary>
	internal enum ScaleMode
	{
		NoLabels,
		CenteredLabels,
		StartLabels,
		EndLabels,
		ClipLabels,
		ClampLabels,
		Block,
		None = NoLabels,
		Center = CenteredLabels,
		Before = StartLabels,
		After = EndLabels,
		Distribute = ClipLabels,
		AfterClamped = ClampLabels,
		Outer = Block,
		Fixed = ClampLabels,
		Proportional = ClipLabels
	}

	/// <summary>
	/// Whether a child's baseline shift counts when the parent's extents grow (Alignment.Mode):
	/// Disregard places the child as if it sat on the baseline (gen A: Default and Absolute;
	/// the XSL-FO blocks by their line-height-shift-adjustment keywords Consider and Disregard).
	/// </summary>
	internal enum ContentDirection
	{
		LeftToRight,
		Disregard,
		Default = LeftToRight,
		Absolute = Disregard,
		Consider = LeftToRight
	}
}
