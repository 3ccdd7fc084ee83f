using System.Drawing;
using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// Dark, half transparent window that a PopupBase shows behind itself, a few pixels down and to
	/// the right of the popup's client area, as its drop shadow. It never takes focus and lets the
	/// mouse through.
	/// </summary>
	public class ShadowWindow : Form
	{
		private const int Depth = 4;

		private Rectangle shadowBounds;

		public ShadowWindow()
		{
			FormBorderStyle = FormBorderStyle.None;
			ControlBox = false;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = Color.Black;
			Opacity = 0.25;
		}

		/// <summary>
		/// Screen rectangle of the window that casts the shadow; the shadow lies Depth pixels below
		/// and to the right of it.
		/// </summary>
		public Rectangle ShadowBounds
		{
			get { return shadowBounds; }
			set
			{
				shadowBounds = value;
				Bounds = new Rectangle(value.X + Depth, value.Y + Depth, value.Width, value.Height);
			}
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// WS_EX_TOOLWINDOW | WS_EX_TOPMOST | WS_EX_TRANSPARENT: no taskbar entry, above
				// other windows, mouse input passes through.
				cp.ExStyle |= 0x00000080 | 0x00000008 | 0x00000020;
				return cp;
			}
		}
	}
}
