using System;

namespace Dalronia.Formatting.Layout
{
	/// <summary>
	/// What an arrange pass reports to its caller, as bits: Handled says the box took part (its caller
	/// keeps it as a child); the other bits say how the content ended. Stop: the content up to the limit
	/// is laid out; Completed: the box's whole content is laid out; Overflow: no more room in the current
	/// area; Retry: the pass must run again with the same context; Interrupt: a forced break ends the
	/// pass; NoRoom: a table row group did not fit. Break is the mask of the bits that end a loop over
	/// consecutive children (a Stop only ends the child that reports it).
	/// The cell layout (CellLayout, which calls this LayoutResult) names the same bits otherwise, as the
	/// parallel code of the two generations shows (LayoutBox.Lines and CellLayout.Segments end a pass alike, LayoutBox.Paragraphs
	/// and CellLayout.Core loop over root segments alike): Stopped = Overflow, Done = Stop, Continue =
	/// Completed, BreakLoop = Retry, Propagate = Break.
	/// </summary>
	[Flags]
	public enum ArrangeResult
	{
		None = 0,
		Stop = 1 << 0,
		Completed = 1 << 1,
		Overflow = 1 << 2,
		Retry = 1 << 3,
		Interrupt = 1 << 4,
		NoRoom = 1 << 5,
		Handled = 1 << 6,
		Break = Overflow | Retry | Interrupt | NoRoom,
		Stopped = Overflow,
		Done = Stop,
		Continue = Completed,
		BreakLoop = Retry,
		Propagate = Break,
		// The names the FO box's CreateLayoutInfo reads: the content fits (Stop), and the box takes part though it overflows (Handled).
		Fits = Stop,
		Split = Handled
	}
}
