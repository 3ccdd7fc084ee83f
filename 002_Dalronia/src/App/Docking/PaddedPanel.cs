namespace App.Docking
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Hosts one child and insets it by PanelPadding on every side. Hidden from the designer
	/// toolbox.
	/// </summary>
	[ToolboxItem(false)]
	public class PaddedPanel : System.Windows.Forms.UserControl
	{
		public PaddedPanel() : this(null, 2)
		{
		}

		public PaddedPanel(Control control) : this(control, 2)
		{
		}

		public PaddedPanel(Control control, int padding)
		{
			this.Initialize(control, padding);
		}

		private void Initialize(Control control, int padding)
		{
			this.panelPadding = padding;

			if (control != null)
			{
				// Host control inside this container
				control.Dock = DockStyle.None;
				// Dock was cleared above so that LayoutChild's SetBounds positions the child, not
				// docking.
				this.Controls.Add(control);
			}
		}

		public int PanelPadding
		{
			get
			{
				return this.panelPadding;
			}
			set
			{
				// Changing this does not relayout. The new value applies on the next resize or
				// layout.
				this.panelPadding = value;
			}
		}

		protected override void OnResize(System.EventArgs e)
		{
			this.LayoutChild();
			base.OnResize (e);
		}
		
		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
		{
			this.LayoutChild();
			base.OnLayout (e);
		}

		private void LayoutChild()
		{
			// Only Controls[0] is positioned; any further children keep their own bounds. Example:
			// a 100 x 50 panel with padding 2 puts the child at (2, 2), sized 96 x 46.
			if (this.Controls.Count >= 1)
			{
				// Find the size we have to work within
				Size size = this.Size;

				// Find the only child control
				Control child = this.Controls[0];

				// Set the size of the control to padding pixels smaller on all sides
                child.SetBounds(this.panelPadding, this.panelPadding, size.Width - this.panelPadding * 2, 
                    size.Height - this.panelPadding * 2);
			}
		}

		private int panelPadding = 2;
	}
}
