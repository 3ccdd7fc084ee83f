/*
 * Carries the runs, mode, fill run and text style through layout. Clone makes a child state whose
 * left run is the parent's current run, and whose own current run comes from Clone of the
 * parent's.
 */
using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.Publisher;

namespace Dalronia.Formatting
{
	using Vector = Dalronia.Formatting.EdgeValues;
	public class LayoutState
	{
		public Layout.StageStack		Kind;
		public Vector	leftRun;
		public Vector	rightRun;
		public Vector	currentRun;
		public ContentFormatMode mode;
		public double Clear;
		public Vector	fillRun;

		public TextBuffer		textStyle;

		public LayoutState()
		{
		}

		protected LayoutState(LayoutState source)
		{
			mode	= source.mode;
			leftRun	= source.currentRun;
			Kind	= source.Kind;

			currentRun = source.currentRun.Clone();
			// The right run is cloned only in Default mode; other modes share the parent's right
			// run, and a null right run stays null.
			if (source.rightRun == null)
				rightRun = null;
			else if (mode == ContentFormatMode.Default)
				rightRun = source.rightRun.Clone();
			else
				rightRun = source.rightRun;
			fillRun	= source.fillRun;

			textStyle	= source.textStyle;
		}

		public LayoutState Clone(bool anchorRight)
		{
			LayoutState state = new LayoutState(this);
			// When anchorRight is set, the child's right run becomes the parent's current run in
			// place of the one set above.
			if (anchorRight)
				state.rightRun = currentRun;

			return state;
		}
	}
}
