using System;
using System.Drawing;
using System.Windows.Forms;
using Ui.Rendering;

namespace Ui.Controls
{
	/// <summary>
	/// Tooltip window of a TabControl: a borderless window sized to its text, drawn in the colours
	/// of the visual style and shown without taking the focus.
	/// </summary>
	public class ContextPopup : Form
	{
		private const int TextPadding = 3;

		private readonly VisualStyle style;
		private string toolTipText = string.Empty;
		private int itemHeight;

		public ContextPopup(VisualStyle style)
		{
			this.style = style;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			Font = SystemInformation.MenuFont;
			BackColor = SystemColors.Info;
			ForeColor = SystemColors.InfoText;
		}

		/// <summary>
		/// A tip drawn in the given font (the tree shows a node's whole text in the node's font).
		/// </summary>
		public ContextPopup(VisualStyle style, Font font) : this(style)
		{
			Font = font;
		}

		/// <summary>
		/// The text of the tip (the tree's names for ToolTipText: TipText for a node's tooltip, Caption for
		/// its whole text).
		/// </summary>
		public string TipText
		{
			get { return ToolTipText; }
			set { ToolTipText = value; }
		}

		public string Caption
		{
			get { return ToolTipText; }
			set { ToolTipText = value; }
		}

		/// <summary>
		/// When above zero, the window takes this height (the row height of the node it covers) instead
		/// of the text's.
		/// </summary>
		public int ItemHeight
		{
			get { return itemHeight; }
			set { itemHeight = value; }
		}

		public string ToolTipText
		{
			get { return toolTipText; }
			set
			{
				toolTipText = value ?? string.Empty;
				Invalidate();
			}
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		/// <summary>
		/// Shows the tip with its top-left corner at the screen point, without activating it.
		/// </summary>
		public void ShowWithoutFocus(Point screenPos)
		{
			Size textSize = TextRenderer.MeasureText(toolTipText, Font);
			int height = itemHeight > 0 ? itemHeight : textSize.Height + TextPadding * 2;
			Bounds = new Rectangle(screenPos, new Size(textSize.Width + TextPadding * 2, height));
			Show();
		}

		public void ShowAt(Point screenPos)
		{
			ShowWithoutFocus(screenPos);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rect = ClientRectangle;
			Color border = SystemColors.InfoText;
			switch (style)
			{
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					border = StyleColors.GetColor(style, StyleColor.Border);
					break;
			}
			using (SolidBrush back = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(back, rect);
			using (Pen pen = new Pen(border))
				e.Graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
			TextRenderer.DrawText(e.Graphics, toolTipText, Font, new Point(TextPadding, TextPadding), ForeColor);
		}
	}
}
