namespace Dalronia.Formatting
{
	/// <summary>
	/// How a line's height is stacked from its inline boxes (Alignment.Placement): Baseline counts
	/// every child's extents as they stand (the max-height rule, and a plain alignment's), Auto
	/// takes the font's own ascent and descent and counts no child, Central adds each child's half
	/// leading (the line-height rule). CellLayout.FinalizeLayout names Auto and Central Before and
	/// After.
	/// </summary>
	internal enum ContentAlignment2
	{
		Baseline,
		Auto,
		Central,
		Before = Auto,
		After = Central,
		n5FDF = Baseline
	}

	/// <summary>
	/// How the line's leading (Alignment.Source) is put into its before and after margins
	/// (Alignment.Sizing, read by CellLayout.FinalizeLayout): none, half each side, all before,
	/// all after, split by the margins' shares, or after and clamped at zero. Block leaves the
	/// margins as the block laid them out.
	/// </summary>
	internal enum ScaleMode
	{
		NoLabels,
		CenteredLabels,
		StartLabels,
		EndLabels,
		ClipLabels,
		ClampLabels,
		Block
	}

	/// <summary>
	/// Whether a child's baseline shift counts when the parent's extents grow (Alignment.Mode):
	/// Disregard places the child as if it sat on the baseline.
	/// </summary>
	internal enum ContentDirection
	{
		LeftToRight,
		Disregard,
		n5FE2 = LeftToRight
	}
}
