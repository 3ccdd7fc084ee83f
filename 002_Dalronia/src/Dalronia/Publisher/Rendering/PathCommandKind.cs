namespace Dalronia
{
	/// <summary>
	/// The writing mode of a text graphic or a layout context: the direction glyphs progress in and
	/// the direction lines stack in. The values are the writing-mode codes that Direction keeps as
	/// its Justification (0 lr-tb, 1 rl-tb, 2 lr-bt, 3 rl-bt, 4 tb-rl, 5 bt-rl, 6 tb-lr, 7 bt-lr), so
	/// a code read back from an ALT file (the writer leaves 0 implicit and writes the others as their
	/// number) is the same mode.
	/// None marks a direction not recorded yet; it is no writing mode.
	/// </summary>
	public enum PathCommandKind
	{
		None = -1,
		Horizontal = 0,
		LeftToRight = Horizontal,
		RightToLeft = 1,
		Reversed = RightToLeft,
		LeftToRightBottomToTop = 2,
		RightToLeftBottomToTop = 3,
		TopToBottomRightToLeft = 4,
		BottomToTopRightToLeft = 5,
		TopToBottomLeftToRight = 6,
		BottomToTopLeftToRight = 7
	}
}
