using System;
using System.Windows.Forms;

namespace Ui.Rendering
{
	/// <summary>
	/// Which selection modifier keys are held now.
	/// </summary>
	public static class KeyboardState
	{
		public static bool ShiftPressed
		{
			get { return (Control.ModifierKeys & Keys.Shift) == Keys.Shift; }
		}

		public static bool ControlPressed
		{
			get { return (Control.ModifierKeys & Keys.Control) == Keys.Control; }
		}
	}

	/// <summary>
	/// The state of the input devices as a whole.
	/// </summary>
	public static class InputState
	{
		/// <summary>
		/// True while Shift or Control is held.
		/// </summary>
		public static bool ModifierKeyDown
		{
			get { return KeyboardState.ShiftPressed || KeyboardState.ControlPressed; }
		}
	}
}
