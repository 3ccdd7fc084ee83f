using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// The control a PanelStatusBar places for each of its ImagePanels (the older generation's
	/// BorderFrame): it holds the panel two pixels in from its edges, draws the panel's border in
	/// that margin and lets the bar paint its styled background behind it.
	/// </summary>
	[ToolboxItem(false)]
	internal class PanelWrapper : Panel
	{
		private readonly PanelStatusBar statusBar;
		private ImagePanel statusPanel;

		public event PaintEventHandler BackgroundPainting;

		public PanelWrapper(PanelStatusBar statusBar)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.statusBar = statusBar;
		}

		/// <summary>
		/// The panel shown in this wrapper; setting it replaces the panel held before.
		/// </summary>
		public ImagePanel StatusPanel
		{
			get { return statusPanel; }
			set
			{
				if (statusPanel != value)
				{
					if (statusPanel != null)
						Controls.Remove(statusPanel);

					statusPanel = value;

					if (statusPanel != null)
					{
						statusPanel.Dock = DockStyle.None;
						Controls.Add(statusPanel);
					}

					LayoutContent();
				}
			}
		}

		protected override void OnResize(System.EventArgs e)
		{
			LayoutContent();
			Invalidate();
			base.OnResize(e);
		}

		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			base.OnPaintBackground(pe);

			if (BackgroundPainting != null)
				BackgroundPainting(this, pe);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (statusPanel == null)
				return;

			// The Office 2007 styles draw the border in the palette's border colour, the others
			// in a shade of the back colour.
			Color color = ControlPaint.Light(BackColor);
			switch (statusBar.Style)
			{
				case Ui.Rendering.VisualStyle.Office2007Blue:
				case Ui.Rendering.VisualStyle.Office2007Silver:
				case Ui.Rendering.VisualStyle.Office2007Black:
					color = Ui.Rendering.StyleColors.BorderColor(statusBar.Style);
					break;
			}

			switch (statusPanel.Border)
			{
				case BorderStyle2.Sunken:
					ControlPaint.DrawBorder(e.Graphics, ClientRectangle, color, ButtonBorderStyle.Inset);
					break;
				case BorderStyle2.Raised:
					ControlPaint.DrawBorder(e.Graphics, ClientRectangle, color, ButtonBorderStyle.Outset);
					break;
				case BorderStyle2.Dotted:
					ControlPaint.DrawBorder(e.Graphics, ClientRectangle, color, ButtonBorderStyle.Dotted);
					break;
				case BorderStyle2.Dashed:
					ControlPaint.DrawBorder(e.Graphics, ClientRectangle, color, ButtonBorderStyle.Dashed);
					break;
				case BorderStyle2.Solid:
					using (Pen pen = new Pen(color))
						e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
					break;
			}
		}

		private void LayoutContent()
		{
			if (statusPanel != null)
				statusPanel.SetBounds(2, 2, Width - 4, Height - 4);
		}
	}
}
