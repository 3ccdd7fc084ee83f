using System.Drawing;
using System.Windows.Forms;

namespace Ui.Rendering {
	/// <summary>
	/// Half transparent window that WindowOverlayRenderer lays over the screen while a tab is
	/// dragged: it covers the rectangle (or rectangles) where the tab would land, filled in the
	/// style's highlight colour and edged in a darker shade. An empty rectangle hides it.
	/// </summary>
	public class DropOverlayForm : NoActivateForm {
		private Color fillColor;
		private Color borderColor;
		private Rectangle[] dropRegions;

		public DropOverlayForm(VisualStyle style) {
			switch (style) {
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					fillColor = StyleColors.GetColor(style, StyleColor.HotEnd);
					borderColor = StyleColors.GetColor(style, StyleColor.PressedBegin);
					break;
				default:
					fillColor = SystemColors.Highlight;
					borderColor = ControlPaint.Dark(SystemColors.Highlight);
					break;
			}

			ControlBox = false;
			FormBorderStyle = FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = fillColor;
			Opacity = 0.5;
			Paint += new PaintEventHandler(OnOverlayPaint);
		}

		/// <summary>
		/// Shows the overlay without activating it, so the window being dragged keeps the focus
		/// and the drag goes on.
		/// </summary>
		public new void ShowWithoutActivation() {
			if (!Visible)
				Show();
		}

		/// <summary>
		/// Screen rectangle the overlay covers; an empty one hides it.
		/// </summary>
		public Rectangle DropRectangle {
			set { DropRegions = value.IsEmpty ? new Rectangle[0] : new Rectangle[] { value }; }
		}

		/// <summary>
		/// Screen rectangles the overlay covers; it spans their union and shows only them.
		/// </summary>
		public Rectangle[] DropRegions {
			set {
				dropRegions = value;
				if (value == null || value.Length == 0) {
					Hide();
					return;
				}

				Rectangle bounds = value[0];
				for (int i = 1; i < value.Length; i++)
					bounds = Rectangle.Union(bounds, value[i]);

				Region shape = new Region(Rectangle.Empty);
				foreach (Rectangle rect in value) {
					Rectangle local = rect;
					local.Offset(-bounds.X, -bounds.Y);
					shape.Union(local);
				}

				Bounds = bounds;
				Region = shape;
				ShowWithoutActivation();
				Invalidate();
			}
		}

		private void OnOverlayPaint(object sender, PaintEventArgs e) {
			if (dropRegions == null)
				return;

			using (Pen pen = new Pen(borderColor, 2)) {
				foreach (Rectangle rect in dropRegions) {
					Rectangle local = rect;
					local.Offset(-Left, -Top);
					local.Inflate(-1, -1);
					e.Graphics.DrawRectangle(pen, local);
				}
			}
		}
	}

	/// <summary>
	/// A form that never takes the focus when it is shown.
	/// </summary>
	public class NoActivateForm : Form {
		protected override bool ShowWithoutActivation {
			get { return true; }
		}
	}
}
