/*
 * Shows a borderless, partly see-through window of drop targets that a caller places over an area
 * with AlignToBounds and then polls with HitTest as the pointer moves. The constructor flags
 * choose which of five targets appear. m_alsoCaption picks one of two drawing sets: window icons
 * on a grey cross-shaped backdrop, or shaded arrow shapes with small white glyphs. Painting draws
 * each enabled target and highlights the one matching the stored hit code; the first paint also
 * records each target's client-space rectangle in the bounds fields. HitTest checks screen points
 * against those rectangles and invalidates the form when the code changes, and ClearHover resets
 * the code. The rectangles are filled in only while painting, so hit tests made before the first
 * paint find no target.
 */
namespace Crownwood.DotNetMagic.Painting
{
	using Forms2.Widgets.Win32;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// Its instance state is the five target flags, the drawing mode, the current hit code and the
	/// five lazily computed hit rectangles; drawing methods write the rectangles and HitTest reads
	/// them.
	/// </summary>
	internal class DropIndicatorForm : Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Pixel sizes used by the layout and drawing code. Some constants are derived from others
		/// by integer division. For example, arrowBoundsInflater is 32 / 3 = 10 and docArrowSize is
		/// 14 / 2 = 7.
		/// </summary>
		private const int arrowSize = 32;
		/// <summary>
		/// Glyph width/height, and also the offset from a bar's corner to the glyph drawn inside
		/// it.
		/// </summary>
		private const int glyphSize = 14;
		/// <summary>
		/// Width and height of each no-caption arrow bar, and also the diameter of the arc that
		/// forms the bar's inner end.
		/// </summary>
		private const int indicatorSize = 42;
		/// <summary>
		/// Gap kept between the form and the edge of the target area when AlignToBounds moves a
		/// single target to that edge.
		/// </summary>
		private const int arrowBoundsInflater = arrowSize / 3;
		private const int docArrowSize = glyphSize / 2;
		/// <summary>
		/// Used in the caption-mode top and bottom icons as the width of the title gradients and
		/// the height of the window body fill.
		/// </summary>
		private const int docIndLeftInflater = 20;
		private const int glyphLineSize = 12;
		private const int glyphParenSize = 4;
		private const int glyphParenHalfSize = 6;
		private const int glyphVertLineOffset = 5;
		private const int bevelSize = 3;
		/// <summary>
		/// Amount added to or taken from each RGB channel to get the light and dark bevel colours
		/// of the arrow bars. Results are clamped to 0..255.
		/// </summary>
		private const int arcInset = 12;
		private const int colorShift = 35;

		/// <summary>
		/// Which targets are offered. Each one is paired with a hit code: m_alsoFloat 1,
		/// m_alsoInner 2, m_alsoOuter 3, m_alsoTabbed 4, m_alsoDocked 5. m_alsoCaption selects the
		/// drawing set and is not a target.
		/// </summary>
		private bool m_alsoCaption;
		private bool m_alsoDocked;
		private bool m_alsoFloat;
		private bool m_alsoInner;
		private bool m_alsoOuter;
		private bool m_alsoTabbed;
		/// <summary>
		/// Controls the backdrop. In caption mode, true draws the full grey cross under every arm.
		/// In no-caption mode, true draws a grey diamond behind the bars.
		/// </summary>
		private bool m_transparentDocTabs;
		/// <summary>
		/// Current hover code, 0 for none or 1 to 5 as listed for the flags. HitTest sets it,
		/// ClearHover clears it, and the paint handler reads it to choose the highlighted target.
		/// </summary>
		private int m_hitTest;
		private VisualStyle m_outerColor;
		/// <summary>
		/// Hit rectangles in client coordinates. They stay Rectangle.Empty until a draw method
		/// fills them, and they are only assigned while empty, so the first paint fixes them. The
		/// pairing with codes follows HitTest, not the field names: m_boundsDock1 is code 1,
		/// m_boundsDock2 is 2, m_boundsOuter is 3, m_boundsCaption is 4 and m_boundsInner is 5.
		/// </summary>
		private Rectangle m_boundsCaption;
		private Rectangle m_boundsDock1;
		private Rectangle m_boundsDock2;
		private Rectangle m_boundsInner;
		private Rectangle m_boundsOuter;

		/// <summary>
		/// Enables every target in caption mode with the full cross backdrop, starting with no
		/// hover.
		/// </summary>
		public DropIndicatorForm(VisualStyle outerColor)
		{
			this.m_outerColor = outerColor;
			this.m_alsoCaption = true;
			this.m_alsoDocked = true;
			this.m_alsoFloat = true;
			this.m_alsoInner = true;
			this.m_alsoOuter = true;
			this.m_alsoTabbed = true;
			this.m_transparentDocTabs = true;
			this.m_hitTest = 0;
			InitializeComponent();
		}

		/// <summary>
		/// Stores the chosen targets and derives m_transparentDocTabs from how many targets, not
		/// counting the caption flag, are enabled.
		/// </summary>
		public DropIndicatorForm(bool alsoCaption, bool alsoDocked, bool alsoFloat, bool alsoInner, bool alsoOuter, bool alsoTabbed, VisualStyle outerColor)
		{
			this.m_outerColor = outerColor;
			this.m_alsoCaption = alsoCaption;
			this.m_alsoDocked = alsoDocked;
			this.m_alsoFloat = alsoFloat;
			this.m_alsoInner = alsoInner;
			this.m_alsoOuter = alsoOuter;
			this.m_alsoTabbed = alsoTabbed;
			this.m_hitTest = 0;

			// Counts enabled targets. For example, float plus outer gives num = 2, and float alone
			// gives num = 1.
			int num = 0;
			if (this.m_alsoDocked)
			{
				num++;
			}
			if (this.m_alsoFloat)
			{
				num++;
			}
			if (this.m_alsoInner)
			{
				num++;
			}
			if (this.m_alsoOuter)
			{
				num++;
			}
			if (this.m_alsoTabbed)
			{
				num++;
			}
			// Without a caption, two or more targets turn on the diamond backdrop. With one target
			// or none the field keeps its default of false.
			if (!alsoCaption)
			{
				if (num > 1)
				{
					this.m_transparentDocTabs = true;
				}
			}
			else if (num > 1)
			{
				// In caption mode the full cross is used only if a horizontal arm (float or inner)
				// and a vertical arm (outer or tabbed) are both present. Float plus inner gives
				// false, and DrawTopLeft then draws the horizontal bar shape instead.
				this.m_transparentDocTabs = (this.m_alsoFloat || this.m_alsoInner) && (this.m_alsoOuter || this.m_alsoTabbed);
			}
			else
			{
				// A single caption-mode target, or none, never uses the full cross.
				this.m_transparentDocTabs = false;
			}
			this.InitializeComponent();
		}

		/// <summary>
		/// Moves the form relative to the centre of dockUIArea (a rectangle in the coordinates used
		/// by Location) and then shows it through NativeMethods.ShowWindow with command 4. Offsets
		/// differ between caption and no-caption mode because the two drawing sets place their
		/// shapes differently inside the 105x105 client area.
		/// </summary>
		public void AlignToBounds(Rectangle dockUIArea)
		{
			// num is the vertical centre of the area and num2 the horizontal centre. For an area
			// of (0, 0, 400, 300), num = 150 and num2 = 200.
			int num = dockUIArea.Y + (dockUIArea.Height / 2);
			int num2 = dockUIArea.X + (dockUIArea.Width / 2);
			// Only float is enabled, so the form is pinned 10 pixels inside the left edge and
			// centred vertically.
			if (this.m_alsoFloat && !this.m_alsoInner && !this.m_alsoDocked && !this.m_alsoOuter && !this.m_alsoTabbed)
			{
				// The form top is moved up by 0x2b (43) in caption mode or 0x34 (52) in no-caption
				// mode. With the example area and a caption, Location becomes (10, 107).
				base.Location = new Point(dockUIArea.Left + arrowBoundsInflater, num - (this.m_alsoCaption ? 0x2b : 0x34));
			}
			else if (!this.m_alsoFloat && this.m_alsoInner && !this.m_alsoDocked && !this.m_alsoOuter && !this.m_alsoTabbed)
			{
				base.Location = new Point(dockUIArea.Right - (this.m_alsoCaption ? 0x61 : 110), num - (this.m_alsoCaption ? 0x2b : 0x34));
			}
			else if (!this.m_alsoFloat && !this.m_alsoInner && !this.m_alsoDocked && this.m_alsoOuter && !this.m_alsoTabbed)
			{
				base.Location = new Point(num2 - (this.m_alsoCaption ? 0x2b : 0x32), dockUIArea.Top + arrowBoundsInflater);
			}
			else if (!this.m_alsoFloat && !this.m_alsoInner && !this.m_alsoDocked && !this.m_alsoOuter && this.m_alsoTabbed)
			{
				base.Location = new Point(num2 - (this.m_alsoCaption ? 0x2b : 0x32), dockUIArea.Bottom - (this.m_alsoCaption ? 0x61 : 110));
			}
			else
			{
				base.Location = new Point(num2 - (this.m_alsoCaption ? 0x2b : 0x32), num - (this.m_alsoCaption ? 0x2b : 0x34));
			}
			// The handle is requested here, so calling this creates the window if it does not
			// exist yet.
			NativeMethods.ShowWindow(base.Handle, 4);
		}

		/// <summary>
		/// Returns the hit code (0 to 5) for a screen point and keeps it for painting. The code is
		/// built by checking the rectangles in order, with later matches overwriting earlier ones.
		/// The priority is therefore 2 over 1 over 4 over 3, and code 5 is checked only when
		/// nothing else matched.
		/// </summary>
		public int HitTest(Point pt)
		{
			// The stored rectangles are in client coordinates, so the screen point is converted
			// first.
			Point point = base.PointToClient(pt);
			// Keeps the previous code so a repaint is requested only when the hover target
			// actually changes.
			int num = this.m_hitTest;
			this.m_hitTest = 0;
			// A disabled target's rectangle is never tested, even if it was computed.
			if (this.m_alsoOuter && this.m_boundsOuter.Contains(point))
			{
				this.m_hitTest = 3;
			}
			if (this.m_alsoTabbed && this.m_boundsCaption.Contains(point))
			{
				this.m_hitTest = 4;
			}
			if (this.m_alsoFloat && this.m_boundsDock1.Contains(point))
			{
				this.m_hitTest = 1;
			}
			if (this.m_alsoInner && this.m_boundsDock2.Contains(point))
			{
				this.m_hitTest = 2;
			}
			// The centre rectangle overlaps the arms in both drawing sets, so it loses to any arm.
			// For example, client point (25, 40) in caption mode lies in both m_boundsDock1 (0,
			// 29, 29, 29) and m_boundsInner (23, 23, 40, 40), and the result is 1.
			if (((this.m_hitTest == 0) && this.m_alsoDocked) && this.m_boundsInner.Contains(point))
			{
				this.m_hitTest = 5;
			}
			// Repaints so that the newly hovered target is drawn highlighted and the old one is
			// drawn plain.
			if (this.m_hitTest != num)
			{
				this.Invalidate();
			}
			return this.m_hitTest;
		}

		/// <summary>
		/// Drops any hover highlight, for example when the pointer leaves the form. It repaints
		/// only if something was highlighted.
		/// </summary>
		public void ClearHover()
		{
			if (this.m_hitTest != 0)
			{
				this.m_hitTest = 0;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.BackColor = Color.Silver;
			base.ClientSize = new Size(105, 105);
			base.ControlBox = false;
			base.FormBorderStyle = FormBorderStyle.None;
			base.Location = new Point(100, 200);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "DropIndicators";
			base.ShowInTaskbar = false;
			base.SizeGripStyle = SizeGripStyle.Hide;
			base.StartPosition = FormStartPosition.Manual;
			this.Text = "DropIndicators";
			base.TransparencyKey = Color.Silver;
			base.Paint += new PaintEventHandler(this.DropIndicators_Paint);
		}

		#endregion

		/// <summary>
		/// Turns the hit code into one highlight flag per target and hands all the flags to the
		/// drawing set chosen by m_alsoCaption.
		/// </summary>
		private void DropIndicators_Paint(object sender, PaintEventArgs e)
		{
			if (this.m_alsoCaption)
			{
				// The pairs are (flag, code): float 1, inner 2, outer 3, tabbed 4, docked 5.
				DrawCaption(e.Graphics, this.m_transparentDocTabs, this.m_alsoFloat, this.m_hitTest == 1, this.m_alsoInner, this.m_hitTest == 2, this.m_alsoOuter, this.m_hitTest == 3, this.m_alsoTabbed, this.m_hitTest == 4, this.m_alsoDocked, this.m_hitTest == 5);
			}
			else
			{
				DrawNoCaption(e.Graphics, this.m_transparentDocTabs, this.m_alsoFloat, this.m_hitTest == 1, this.m_alsoInner, this.m_hitTest == 2, this.m_alsoOuter, this.m_hitTest == 3, this.m_alsoTabbed, this.m_hitTest == 4, this.m_alsoDocked, this.m_hitTest == 5);
			}
		}

		/// <summary>
		/// Caption-mode painter. It draws the grey backdrop, then an icon for each enabled target
		/// in a fixed order.
		/// </summary>
		private void DrawCaption(Graphics graphics, bool transparentDocTabs, bool alsoFloat, bool highlightedFloat, bool alsoInner, bool highlightedInner, bool alsoOuter, bool highlightedOuter, bool alsoTabbed, bool highlightedTabbed, bool alsoDocked, bool highlightedDocked)
		{
			Color color;
			Color color2;
			// color is the main tint and color2 the secondary tint for every icon. Three styles
			// take them from StyleColors; any other style uses the system caption colours.
			switch (this.m_outerColor)
			{
				case VisualStyle.Office2003:
				case VisualStyle.Standard:
				case VisualStyle.IDE2005:
				{
					color = StyleColors.GetControlLightLight(this.m_outerColor);
					color2 = StyleColors.GetControlLight(this.m_outerColor);
					break;
				}
				default:
				{
					color = SystemColors.ActiveCaption;
					color2 = SystemColors.InactiveCaption;
					break;
				}
			}
			// The backdrop goes first so the icons are painted over it.
			DrawTopLeft(graphics, transparentDocTabs);
			if (alsoFloat)
			{
				DrawDock1(graphics, color, color2, highlightedFloat);
			}
			if (alsoInner)
			{
				DrawDock2(graphics, color, color2, highlightedInner);
			}
			if (alsoOuter)
			{
				DrawOuter(graphics, color, color2, highlightedOuter);
			}
			// The tabbed target is drawn by DrawInner. Its rectangle, m_boundsCaption, is the one
			// HitTest maps to code 4.
			if (alsoTabbed)
			{
				DrawInner(graphics, color, color2, highlightedTabbed);
			}
			// The docked target is drawn by the four-argument DrawCaption overload, which fills
			// m_boundsInner for code 5.
			if (alsoDocked)
			{
				DrawCaption(graphics, color, color2, highlightedDocked);
			}
		}

		/// <summary>
		/// No-caption painter. It draws rounded arrow bars at fixed offsets inside the client area
		/// and tints the hovered one with the active colour.
		/// </summary>
		private void DrawNoCaption(Graphics graphics, bool transparentDocTabs, bool alsoFloat, bool highlightedFloat, bool alsoInner, bool highlightedInner, bool alsoOuter, bool highlightedOuter, bool alsoTabbed, bool highlightedTabbed, bool alsoDocked, bool highlightedDocked)
		{
			// Antialiasing is needed for the arcs and diagonals of the bars. The caller's
			// smoothing mode is saved here and put back at the end.
			SmoothingMode smoothingMode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Color caption;
			Color inactiveCaption;
			Color text;
			switch (this.m_outerColor)
			{
				case VisualStyle.Office2003:
				case VisualStyle.Standard:
				case VisualStyle.IDE2005:
				{
					caption = StyleColors.GetControlLightLight(this.m_outerColor);
					inactiveCaption = StyleColors.GetControlLight(this.m_outerColor);
					// For the three named styles the glyph fill colour is the same as the
					// highlight colour; otherwise the system caption text colour is used. Either
					// way it is drawn at alpha 0x80 (128) inside the glyphs.
					text = caption;
					break;
				}
				default:
				{
					caption = SystemColors.ActiveCaption;
					inactiveCaption = SystemColors.InactiveCaption;
					text = SystemColors.ActiveCaptionText;
					break;
				}
			}
			// The diamond spans x 10..90 and y 12..92 and sits behind every bar.
			if (transparentDocTabs)
			{
				this.DrawTopLeft(graphics, 0, 0);
			}
			if (alsoFloat)
			{
				// Bars are placed at fixed offsets: float left (0, 31), inner right (58, 31),
				// outer top (29, 0), tabbed bottom (29, 62), docked centre (34, 36).
				this.DrawBarLt(graphics, highlightedFloat ? caption : inactiveCaption, 0, 0x1f, text);
			}
			if (alsoInner)
			{
				this.DrawBarRt(graphics, highlightedInner ? caption : inactiveCaption, 0x3a, 0x1f, text);
			}
			if (alsoOuter)
			{
				this.DrawBarLtBottom(graphics, highlightedOuter ? caption : inactiveCaption, 0x1d, 0, text);
			}
			if (alsoTabbed)
			{
				this.DrawBarRtBottom(graphics, highlightedTabbed ? caption : inactiveCaption, 0x1d, 0x3e, text);
			}
			if (alsoDocked)
			{
				this.DrawBar(graphics, highlightedDocked ? caption : inactiveCaption, 0x22, 0x24, text);
			}
			// Restores the smoothing mode saved above.
			graphics.SmoothingMode = smoothingMode;
		}

		/// <summary>
		/// Draws the caption-mode grey backdrop. Its shape depends on the flags: the full cross, or
		/// the horizontal bar, the vertical bar, one arm or the centre octagon alone. The first
		/// matching case wins, and nothing is drawn if no case matches.
		/// </summary>
		private void DrawTopLeft(Graphics graphics, bool transparentDocTabs)
		{
			// color is the outline, color2 and color3 are the ends of the bevel gradients, and
			// color3 is also the flat fill.
			Color color = Color.FromArgb(0xb5, 0xb5, 0xb5);
			Color color2 = Color.FromArgb(190, 190, 190);
			Color color3 = Color.FromArgb(0xe4, 0xe4, 0xe4);
			// All brushes are created up front and released together. Each gradient brush is
			// anchored on a small 5x5 rectangle placed at the edge it shades, with an angle of 0,
			// 45 or 90 degrees to match that edge.
			using (Pen pen = new Pen(color))
			{
				using (SolidBrush brush = new SolidBrush(color3))
				{
					using (LinearGradientBrush brush2 = new LinearGradientBrush(new Rectangle(-1, -1, 5, 5), color2, color3, 0f))
					{
						using (LinearGradientBrush brush3 = new LinearGradientBrush(new Rectangle(-1, 0x17, 5, 5), color2, color3, 90f))
						{
							using (LinearGradientBrush brush4 = new LinearGradientBrush(new Rectangle(0x18, 0x19, 5, 5), color2, color3, 45f))
							{
								using (LinearGradientBrush brush5 = new LinearGradientBrush(new Rectangle(0x1c, -1, 5, 5), color2, color3, 0f))
								{
									using (LinearGradientBrush brush6 = new LinearGradientBrush(new Rectangle(0x16, -1, 5, 5), color2, color3, 0f))
									{
										using (LinearGradientBrush brush7 = new LinearGradientBrush(new Rectangle(-1, 0x16, 5, 5), color2, color3, 90f))
										{
											using (LinearGradientBrush brush8 = new LinearGradientBrush(new Rectangle(-1, -1, 5, 5), color2, color3, 90f))
											{
												if (transparentDocTabs)
												{
													// The 16 points trace a plus sign 88 pixels across
													// (0..0x57) with 29-pixel-wide arms and chamfered
													// inner corners.
													Point[] points = new Point[] { new Point(0, 0x1d), new Point(0x17, 0x1d), new Point(0x1d, 0x17), new Point(0x1d, 0), new Point(0x39, 0), new Point(0x39, 0x17), new Point(0x3f, 0x1d), new Point(0x57, 0x1d), new Point(0x57, 0x39), new Point(0x3f, 0x39), new Point(0x39, 0x3f), new Point(0x39, 0x57), new Point(0x1d, 0x57), new Point(0x1d, 0x3f), new Point(0x17, 0x39), new Point(0, 0x39) };
													graphics.FillPolygon(brush, points);
													// The thin polygons that follow shade a 3-pixel
													// strip just inside several of the cross's edges to
													// give a bevel.
													graphics.FillPolygon(brush2, new Point[] { new Point(1, 0x39), new Point(1, 30), new Point(4, 0x21), new Point(4, 0x39) });
													graphics.FillPolygon(brush3, new Point[] { new Point(1, 30), new Point(0x19, 30), new Point(0x1b, 0x21), new Point(3, 0x21) });
													graphics.FillPolygon(brush4, new Point[] { new Point(0x17, 30), new Point(0x1e, 0x17), new Point(0x21, 0x1a), new Point(0x1a, 0x21) });
													graphics.FillPolygon(brush5, new Point[] { new Point(0x1e, 1), new Point(0x1e, 0x18), new Point(0x21, 0x1a), new Point(0x21, 4) });
													graphics.FillPolygon(brush8, new Point[] { new Point(0x1e, 1), new Point(0x39, 1), new Point(0x39, 4), new Point(0x21, 4) });
													graphics.FillPolygon(brush5, new Point[] { new Point(0x1e, 0x3f), new Point(0x1e, 0x57), new Point(0x21, 0x57), new Point(0x21, 0x42) });
													graphics.FillPolygon(brush3, new Point[] { new Point(0x3f, 30), new Point(0x57, 30), new Point(0x57, 0x21), new Point(0x42, 0x21) });
													graphics.DrawPolygon(pen, points);
												}
												else if (this.m_alsoFloat && this.m_alsoInner)
												{
													Point[] pointArray2 = new Point[] { new Point(0, 0x1d), new Point(0x17, 0x1d), new Point(0x1d, 0x17), new Point(0x39, 0x17), new Point(0x3f, 0x1d), new Point(0x57, 0x1d), new Point(0x57, 0x39), new Point(0x3f, 0x39), new Point(0x39, 0x3f), new Point(0x1d, 0x3f), new Point(0x17, 0x39), new Point(0, 0x39) };
													graphics.FillPolygon(brush, pointArray2);
													graphics.FillPolygon(brush2, new Point[] { new Point(1, 0x39), new Point(1, 30), new Point(4, 0x21), new Point(4, 0x39) });
													graphics.FillPolygon(brush3, new Point[] { new Point(1, 30), new Point(0x19, 30), new Point(0x1b, 0x21), new Point(3, 0x21) });
													graphics.FillPolygon(brush4, new Point[] { new Point(0x17, 30), new Point(0x1e, 0x17), new Point(0x21, 0x1a), new Point(0x1a, 0x21) });
													graphics.FillPolygon(brush7, new Point[] { new Point(30, 0x18), new Point(0x39, 0x18), new Point(60, 0x1b), new Point(0x21, 0x1b) });
													graphics.FillPolygon(brush3, new Point[] { new Point(0x3f, 30), new Point(0x57, 30), new Point(0x57, 0x21), new Point(0x42, 0x21) });
													graphics.DrawPolygon(pen, pointArray2);
												}
												else if (this.m_alsoFloat)
												{
													graphics.FillRectangle(brush, 0, 0x1d, 0x1f, 0x1c);
													graphics.DrawRectangle(pen, 0, 0x1d, 0x1f, 0x1c);
												}
												else if (this.m_alsoInner)
												{
													graphics.FillRectangle(brush, 0x38, 0x1d, 0x1f, 0x1c);
													graphics.DrawRectangle(pen, 0x38, 0x1d, 0x1f, 0x1c);
												}
												else if (this.m_alsoOuter && this.m_alsoTabbed)
												{
													Point[] pointArray3 = new Point[] { new Point(0x17, 0x1d), new Point(0x1d, 0x17), new Point(0x1d, 0), new Point(0x39, 0), new Point(0x39, 0x17), new Point(0x3f, 0x1d), new Point(0x3f, 0x39), new Point(0x39, 0x3f), new Point(0x39, 0x57), new Point(0x1d, 0x57), new Point(0x1d, 0x3f), new Point(0x17, 0x39) };
													graphics.FillPolygon(brush, pointArray3);
													graphics.FillPolygon(brush5, new Point[] { new Point(0x1e, 1), new Point(0x1e, 0x18), new Point(0x21, 0x1a), new Point(0x21, 4) });
													graphics.FillPolygon(brush8, new Point[] { new Point(0x1e, 1), new Point(0x39, 1), new Point(0x39, 4), new Point(0x21, 4) });
													graphics.FillPolygon(brush4, new Point[] { new Point(0x17, 30), new Point(0x1e, 0x17), new Point(0x21, 0x1a), new Point(0x1a, 0x21) });
													graphics.FillPolygon(brush6, new Point[] { new Point(0x18, 0x39), new Point(0x18, 30), new Point(0x1b, 0x21), new Point(0x1b, 60) });
													graphics.FillPolygon(brush5, new Point[] { new Point(0x1e, 0x3f), new Point(0x1e, 0x57), new Point(0x21, 0x57), new Point(0x21, 0x42) });
													graphics.DrawPolygon(pen, pointArray3);
												}
												else if (this.m_alsoOuter)
												{
													graphics.FillRectangle(brush, 0x1d, 0, 0x1c, 0x1f);
													graphics.DrawRectangle(pen, 0x1d, 0, 0x1c, 0x1f);
												}
												else if (this.m_alsoTabbed)
												{
													graphics.FillRectangle(brush, 0x1d, 0x38, 0x1c, 0x1f);
													graphics.DrawRectangle(pen, 0x1d, 0x38, 0x1c, 0x1f);
												}
												else if (this.m_alsoDocked)
												{
													Point[] pointArray4 = new Point[] { new Point(0x17, 0x1d), new Point(0x1d, 0x17), new Point(0x39, 0x17), new Point(0x3f, 0x1d), new Point(0x3f, 0x39), new Point(0x39, 0x3f), new Point(0x1d, 0x3f), new Point(0x17, 0x39) };
													graphics.FillPolygon(brush, pointArray4);
													graphics.DrawPolygon(pen, pointArray4);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws a diamond centred at (x + 50, y + 52) with half-diagonals of 40 pixels. The first
		/// point is repeated to close the outline.
		/// </summary>
		private void DrawTopLeft(Graphics graphics, int x, int y)
		{
			// With (0, 0) the corners are (10, 52), (50, 12), (90, 52) and (50, 92).
			Point[] points = new Point[] { new Point(x + 10, y + 52), new Point(x + 50, y + 12), new Point(x + 90, y + 52), new Point(x + 50, y + 92), new Point(x + 10, y + 52) };
			graphics.FillPolygon(SystemBrushes.Control, points);
			graphics.DrawPolygon(SystemPens.ControlText, points);
		}

		/// <summary>
		/// Draws the caption-mode left-arm icon: a small outlined window with a drop shadow, a
		/// gradient title strip, a shaded left half split off by a dotted line, and a small
		/// triangle. It also records the arm's hit rectangle for code 1.
		/// </summary>
		private void DrawDock1(Graphics graphics, Color color, Color colorNeg, bool bold)
		{
			// The outline colour is a darkened form of the main tint; the two greys draw the two
			// shadow lines.
			Color color2 = ControlPaint.Dark(color);
			Color color3 = Color.FromArgb(190, 190, 190);
			Color color4 = Color.FromArgb(0xda, 0xda, 0xda);
			using (Pen pen = new Pen(color2))
			{
				using (Pen pen2 = new Pen(color2))
				{
					using (Pen pen3 = new Pen(color3))
					{
						using (Pen pen4 = new Pen(color4))
						{
							// brush and brush2 are one-pixel-high gradients for the two title
							// rows. brush3 shades the left half of the body from alpha 160 down to
							// alpha 64 of the secondary tint.
							using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(4, 0x21, 0x17, 1), ControlPaint.LightLight(colorNeg), color, 0f))
							{
								using (LinearGradientBrush brush2 = new LinearGradientBrush(new Rectangle(4, 0x22, 0x17, 1), ControlPaint.Light(color), color, 0f))
								{
									using (LinearGradientBrush brush3 = new LinearGradientBrush(new Rectangle(4, 0x23, 11, 1), Color.FromArgb(0xa0, colorNeg), Color.FromArgb(0x40, colorNeg), 0f))
									{
										using (LinearGradientBrush brush4 = new LinearGradientBrush(new Rectangle(0x12, 40, 5, 8), color2, Color.FromArgb(0xaf, (int)color2.R, (int)color2.G, (int)color2.B), 0f))
										{
											// Outlines the 23x20 window icon from (4, 33) to (27,
											// 53).
											graphics.DrawLine(pen, 4, 0x21, 4, 0x35);
											graphics.DrawLine(pen, 0x1b, 0x21, 0x1b, 0x35);
											graphics.DrawLine(pen, 4, 0x35, 0x1b, 0x35);
											graphics.DrawLine(pen, 4, 0x21, 0x1b, 0x21);
											// The two shadow lines sit 1 and 2 pixels below and to
											// the right of the outline, with the second one
											// lighter.
											graphics.DrawLine(pen3, 5, 0x36, 0x1c, 0x36);
											graphics.DrawLine(pen3, 0x1c, 0x22, 0x1c, 0x36);
											graphics.DrawLine(pen4, 6, 0x37, 0x1d, 0x37);
											graphics.DrawLine(pen4, 0x1d, 0x23, 0x1d, 0x37);
											graphics.FillRectangle(brush, 5, 0x22, 0x16, 1);
											graphics.FillRectangle(brush2, 5, 0x23, 0x16, 1);
											// Window body first, then the translucent shaded half
											// over it.
											graphics.FillRectangle(SystemBrushes.Window, 5, 0x24, 0x16, 0x11);
											graphics.FillRectangle(brush3, 5, 0x24, 11, 0x11);
											// Only pen2 becomes dotted; pen keeps solid strokes
											// for the outline and the highlight.
											pen2.DashStyle = DashStyle.Dot;
											graphics.DrawLine(pen2, 15, 0x25, 15, 0x34);
											graphics.FillPolygon(brush4, new Point[] { new Point(0x13, 0x2c), new Point(0x17, 40), new Point(0x17, 0x30), new Point(0x13, 0x2c) });
											// When highlighted, the arm's own outer edge (top,
											// bottom and left of x 0..23, y 29..57) is redrawn in
											// the dark outline colour.
											if (bold)
											{
												graphics.DrawLine(pen, 0, 0x1d, 0x17, 0x1d);
												graphics.DrawLine(pen, 0, 0x39, 0x17, 0x39);
												graphics.DrawLine(pen, 0, 0x1d, 0, 0x39);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The arm is 29 pixels wide when a centre target exists and 32 pixels when it does
			// not. In the second case the hit area takes in the strip a centre target would
			// otherwise win.
			if (this.m_boundsDock1.IsEmpty)
			{
				if (this.m_alsoDocked)
				{
					this.m_boundsDock1 = new Rectangle(0, 0x1d, 0x1d, 0x1d);
				}
				else
				{
					this.m_boundsDock1 = new Rectangle(0, 0x1d, 0x20, 0x1d);
				}
			}
		}

		/// <summary>
		/// Mirror of DrawDock1 for the right arm. The gradients run at 180 degrees so the shaded
		/// half and the triangle face the other way. It records the rectangle for code 2.
		/// </summary>
		private void DrawDock2(Graphics graphics, Color color, Color colorNeg, bool bold)
		{
			Color color2 = ControlPaint.Dark(color);
			Color color3 = Color.FromArgb(190, 190, 190);
			Color color4 = Color.FromArgb(0xda, 0xda, 0xda);
			using (Pen pen = new Pen(color2))
			{
				using (Pen pen2 = new Pen(color2))
				{
					using (Pen pen3 = new Pen(color3))
					{
						using (Pen pen4 = new Pen(color4))
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(60, 0x21, 0x17, 1), ControlPaint.LightLight(colorNeg), color, 0f))
							{
								using (LinearGradientBrush brush2 = new LinearGradientBrush(new Rectangle(60, 0x22, 0x17, 1), ControlPaint.Light(color), color, 0f))
								{
									// brush3 fades toward the window's outer right edge, which
									// matches the right-hand shaded half drawn below.
									using (LinearGradientBrush brush3 = new LinearGradientBrush(new Rectangle(0x47, 0x23, 11, 1), Color.FromArgb(0xa0, colorNeg), Color.FromArgb(0x40, colorNeg), 180f))
									{
										using (LinearGradientBrush brush4 = new LinearGradientBrush(new Rectangle(0x44, 40, 5, 8), color2, Color.FromArgb(0xaf, (int)color2.R, (int)color2.G, (int)color2.B), 180f))
										{
											graphics.DrawLine(pen, 60, 0x21, 60, 0x35);
											graphics.DrawLine(pen, 0x53, 0x21, 0x53, 0x35);
											graphics.DrawLine(pen, 60, 0x35, 0x53, 0x35);
											graphics.DrawLine(pen, 60, 0x21, 0x53, 0x21);
											graphics.DrawLine(pen3, 0x3d, 0x36, 0x54, 0x36);
											graphics.DrawLine(pen3, 0x54, 0x22, 0x54, 0x36);
											graphics.DrawLine(pen4, 0x3e, 0x37, 0x55, 0x37);
											graphics.DrawLine(pen4, 0x55, 0x23, 0x55, 0x37);
											graphics.FillRectangle(brush, 0x3d, 0x22, 0x16, 1);
											graphics.FillRectangle(brush2, 0x3d, 0x23, 0x16, 1);
											graphics.FillRectangle(SystemBrushes.Window, 0x3d, 0x24, 0x16, 0x11);
											graphics.FillRectangle(brush3, 0x48, 0x24, 11, 0x11);
											pen2.DashStyle = DashStyle.Dot;
											graphics.DrawLine(pen2, 0x48, 0x25, 0x48, 0x34);
											graphics.FillPolygon(brush4, new Point[] { new Point(0x45, 0x2c), new Point(0x41, 40), new Point(0x41, 0x30), new Point(0x45, 0x2c) });
											if (bold)
											{
												graphics.DrawLine(pen, 0x57, 0x1d, 0x3f, 0x1d);
												graphics.DrawLine(pen, 0x57, 0x39, 0x3f, 0x39);
												graphics.DrawLine(pen, 0x57, 0x1d, 0x57, 0x39);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// As in DrawDock1: 29 pixels wide starting at x 59 with a centre target, otherwise 32
			// pixels starting at x 56.
			if (this.m_boundsDock2.IsEmpty)
			{
				if (this.m_alsoDocked)
				{
					this.m_boundsDock2 = new Rectangle(0x3b, 0x1d, 0x1d, 0x1d);
				}
				else
				{
					this.m_boundsDock2 = new Rectangle(0x38, 0x1d, 0x20, 0x1d);
				}
			}
		}

		/// <summary>
		/// Rotated form of the side icons for the top arm, with the shaded half at the top. It
		/// records the rectangle for code 3.
		/// </summary>
		private void DrawOuter(Graphics graphics, Color color, Color colorNeg, bool bold)
		{
			Color color2 = ControlPaint.Dark(color);
			Color color3 = Color.FromArgb(190, 190, 190);
			Color color4 = Color.FromArgb(0xda, 0xda, 0xda);
			using (Pen pen = new Pen(color2))
			{
				using (Pen pen2 = new Pen(color2))
				{
					using (Pen pen3 = new Pen(color3))
					{
						using (Pen pen4 = new Pen(color4))
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0x21, 5, docIndLeftInflater, 1), ControlPaint.LightLight(colorNeg), color, 0f))
							{
								using (LinearGradientBrush brush2 = new LinearGradientBrush(new Rectangle(0x21, 6, docIndLeftInflater, 1), ControlPaint.Light(color), color, 0f))
								{
									// A 90-degree angle makes the shading and the triangle
									// gradient run vertically.
									using (LinearGradientBrush brush3 = new LinearGradientBrush(new Rectangle(0x22, 6, 0x13, 10), Color.FromArgb(0xa0, colorNeg), Color.FromArgb(0x40, colorNeg), 90f))
									{
										using (LinearGradientBrush brush4 = new LinearGradientBrush(new Rectangle(0x27, 40, 8, 4), color2, Color.FromArgb(0xaf, (int)color2.R, (int)color2.G, (int)color2.B), 90f))
										{
											graphics.DrawLine(pen, 0x21, 4, 0x35, 4);
											graphics.DrawLine(pen, 0x35, 4, 0x35, 0x1b);
											graphics.DrawLine(pen, 0x35, 0x1b, 0x21, 0x1b);
											graphics.DrawLine(pen, 0x21, 0x1b, 0x21, 4);
											graphics.DrawLine(pen3, 0x22, 0x1c, 0x36, 0x1c);
											graphics.DrawLine(pen3, 0x36, 5, 0x36, 0x1c);
											graphics.DrawLine(pen4, 0x23, 0x1d, 0x37, 0x1d);
											graphics.DrawLine(pen4, 0x37, 6, 0x37, 0x1d);
											graphics.FillRectangle(brush, 0x22, 5, 0x13, 1);
											graphics.FillRectangle(brush2, 0x22, 6, 0x13, 1);
											graphics.FillRectangle(SystemBrushes.Window, 0x22, 7, 0x13, docIndLeftInflater);
											graphics.FillRectangle(brush3, 0x22, 7, 0x13, 9);
											pen2.DashStyle = DashStyle.Dot;
											graphics.DrawLine(pen2, 0x23, 15, 0x35, 15);
											graphics.FillPolygon(brush4, new Point[] { new Point(0x2b, 0x12), new Point(0x2f, 0x17), new Point(0x27, 0x17), new Point(0x2b, 0x12) });
											if (bold)
											{
												graphics.DrawLine(pen, 0x1d, 0, 0x1d, 0x17);
												graphics.DrawLine(pen, 0x39, 0, 0x39, 0x17);
												graphics.DrawLine(pen, 0x1d, 0, 0x39, 0);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// 29 pixels tall with a centre target, otherwise 32 pixels so the rectangle reaches y
			// 31.
			if (this.m_boundsOuter.IsEmpty)
			{
				if (this.m_alsoDocked)
				{
					this.m_boundsOuter = new Rectangle(0x1d, 0, 0x1d, 0x1d);
				}
				else
				{
					this.m_boundsOuter = new Rectangle(0x1d, 0, 0x1d, 0x20);
				}
			}
		}

		/// <summary>
		/// Bottom-arm icon with the shaded half at the bottom. It records m_boundsCaption, which
		/// HitTest pairs with the tabbed flag and code 4.
		/// </summary>
		private void DrawInner(Graphics graphics, Color color, Color colorNeg, bool bold)
		{
			Color color2 = ControlPaint.Dark(color);
			Color color3 = Color.FromArgb(190, 190, 190);
			Color color4 = Color.FromArgb(0xda, 0xda, 0xda);
			using (Pen pen = new Pen(color2))
			{
				using (Pen pen2 = new Pen(color2))
				{
					using (Pen pen3 = new Pen(color3))
					{
						using (Pen pen4 = new Pen(color4))
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0x21, 0x3d, docIndLeftInflater, 1), ControlPaint.LightLight(colorNeg), color, 0f))
							{
								using (LinearGradientBrush brush2 = new LinearGradientBrush(new Rectangle(0x21, 0x3e, docIndLeftInflater, 1), ControlPaint.Light(color), color, 0f))
								{
									// A 270-degree angle makes the gradients run from bottom to
									// top.
									using (LinearGradientBrush brush3 = new LinearGradientBrush(new Rectangle(0x22, 0x48, 0x13, 11), Color.FromArgb(0xa0, colorNeg), Color.FromArgb(0x40, colorNeg), 270f))
									{
										using (LinearGradientBrush brush4 = new LinearGradientBrush(new Rectangle(0x27, 0x42, 8, 4), color2, Color.FromArgb(0xaf, (int)color2.R, (int)color2.G, (int)color2.B), 270f))
										{
											graphics.DrawLine(pen, 0x21, 60, 0x35, 60);
											graphics.DrawLine(pen, 0x35, 60, 0x35, 0x53);
											graphics.DrawLine(pen, 0x35, 0x53, 0x21, 0x53);
											graphics.DrawLine(pen, 0x21, 0x53, 0x21, 60);
											graphics.DrawLine(pen3, 0x22, 0x54, 0x36, 0x54);
											graphics.DrawLine(pen3, 0x36, 0x3d, 0x36, 0x54);
											graphics.DrawLine(pen4, 0x23, 0x55, 0x37, 0x55);
											graphics.DrawLine(pen4, 0x37, 0x3d, 0x37, 0x55);
											graphics.FillRectangle(brush, 0x22, 0x3d, 0x13, 1);
											graphics.FillRectangle(brush2, 0x22, 0x3e, 0x13, 1);
											graphics.FillRectangle(SystemBrushes.Window, 0x22, 0x3f, 0x13, docIndLeftInflater);
											graphics.FillRectangle(brush3, 0x22, 0x49, 0x13, 10);
											pen2.DashStyle = DashStyle.Dot;
											graphics.DrawLine(pen2, 0x23, 0x49, 0x35, 0x49);
											graphics.FillPolygon(brush4, new Point[] { new Point(0x2b, 0x47), new Point(0x2f, 0x43), new Point(40, 0x43), new Point(0x2b, 0x47) });
											if (bold)
											{
												graphics.DrawLine(pen, 0x1d, 0x3f, 0x1d, 0x57);
												graphics.DrawLine(pen, 0x39, 0x3f, 0x39, 0x57);
												graphics.DrawLine(pen, 0x1d, 0x57, 0x39, 0x57);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// With a centre target the rectangle starts at y 59 and is 29 tall; otherwise it
			// starts at y 56 and is 31 tall.
			if (this.m_boundsCaption.IsEmpty)
			{
				if (this.m_alsoDocked)
				{
					this.m_boundsCaption = new Rectangle(0x1d, 0x3b, 0x1d, 0x1d);
				}
				else
				{
					this.m_boundsCaption = new Rectangle(0x1d, 0x38, 0x1d, 0x1f);
				}
			}
		}

		/// <summary>
		/// Draws the centre icon: a window outline with a notched bottom edge, a faint inner shade
		/// bounded by dotted lines, and a double shadow. When highlighted it darkens the four
		/// chamfered corners of the centre octagon, and it records the rectangle for code 5.
		/// </summary>
		private void DrawCaption(Graphics graphics, Color color, Color colorNeg, bool bold)
		{
			Color color2 = ControlPaint.Dark(color);
			Color color3 = Color.FromArgb(190, 190, 190);
			Color color4 = Color.FromArgb(0xda, 0xda, 0xda);
			using (Pen pen = new Pen(color2))
			{
				using (Pen pen2 = new Pen(color2))
				{
					using (Pen pen3 = new Pen(color3))
					{
						using (Pen pen4 = new Pen(color4))
						{
							using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(arrowSize, 0x22, 0x15, 1), ControlPaint.LightLight(colorNeg), color, 0f))
							{
								using (LinearGradientBrush brush2 = new LinearGradientBrush(new Rectangle(arrowSize, 0x23, 0x15, 1), ControlPaint.Light(color), color, 0f))
								{
									// These segments trace a single outline whose bottom edge
									// steps up between x 42 and x 48 to form the notch.
									graphics.DrawLine(pen, 0x20, 0x20, 0x36, 0x20);
									graphics.DrawLine(pen, 0x20, 0x20, 0x20, 0x35);
									graphics.DrawLine(pen, 0x20, 0x35, 0x21, 0x36);
									graphics.DrawLine(pen, 0x21, 0x36, 41, 0x36);
									graphics.DrawLine(pen, 41, 0x36, 0x2a, 0x34);
									graphics.DrawLine(pen, 0x2a, 0x34, 0x2a, 50);
									graphics.DrawLine(pen, 0x2a, 50, 0x36, 50);
									graphics.DrawLine(pen, 0x36, 0x20, 0x36, 0x35);
									graphics.DrawLine(pen, 0x36, 0x35, 0x35, 0x36);
									graphics.DrawLine(pen, 0x35, 0x36, 0x31, 0x36);
									graphics.DrawLine(pen, 0x31, 0x36, 0x30, 0x35);
									graphics.DrawLine(pen, 0x30, 0x35, 0x30, 50);
									graphics.DrawLine(pen, 0x30, 0x35, 0x2f, 0x36);
									graphics.DrawLine(pen, 0x2f, 0x36, 0x2b, 0x36);
									graphics.DrawLine(pen, 0x2b, 0x36, 0x2a, 0x35);
									graphics.FillRectangle(brush, 0x21, 0x21, 0x15, 1);
									graphics.FillRectangle(brush2, 0x21, 0x22, 0x15, 1);
									// Window fills cover the body and the notched bottom area so
									// the backdrop does not show through inside the outline.
									graphics.FillRectangle(SystemBrushes.Window, 0x21, 0x23, 0x15, 15);
									graphics.FillRectangle(SystemBrushes.Window, 0x21, 50, 9, 3);
									graphics.FillRectangle(SystemBrushes.Window, 0x21, 0x35, 9, 1);
									graphics.FillRectangle(SystemBrushes.Window, 0x2b, 0x33, 5, 3);
									graphics.FillRectangle(SystemBrushes.Window, 0x31, 0x33, 5, 3);
									// A 25%-alpha wash of the secondary tint shades the inside of
									// the icon.
									using (SolidBrush brush3 = new SolidBrush(Color.FromArgb(0x40, colorNeg)))
									{
										graphics.FillRectangle(brush3, 0x22, 0x24, 0x13, 13);
										graphics.FillRectangle(brush3, 0x22, 0x31, 7, 3);
										graphics.FillRectangle(brush3, 0x23, 0x34, 5, 1);
									}
									pen2.DashStyle = DashStyle.Dot;
									graphics.DrawLine(pen2, 0x22, 0x25, 0x22, 0x34);
									graphics.DrawLine(pen2, 0x23, 0x34, 40, 0x34);
									graphics.DrawLine(pen2, 40, 0x33, 40, 0x31);
									graphics.DrawLine(pen2, 40, 0x33, 40, 0x30);
									graphics.DrawLine(pen2, 0x29, 0x30, 0x35, 0x30);
									graphics.DrawLine(pen2, 0x34, 0x2f, 0x34, 0x24);
									graphics.DrawLine(pen2, 0x23, 0x24, 0x34, 0x24);
									// Shadow lines follow the right edge, the bottom edge and the
									// diagonal that joins them.
									graphics.DrawLine(pen3, 0x37, 0x21, 0x37, 0x35);
									graphics.DrawLine(pen4, 0x38, 0x22, 0x38, 0x35);
									graphics.DrawLine(pen3, 0x21, 0x37, 0x35, 0x37);
									graphics.DrawLine(pen3, 0x35, 0x37, 0x37, 0x35);
									graphics.DrawLine(pen4, 0x22, 0x38, 0x35, 0x38);
									graphics.DrawLine(pen4, 0x35, 0x38, 0x38, 0x35);
								}
							}
							// The highlight uses the same four diagonal corners as the backdrop
							// octagon, from (23, 29)/(29, 23) around to (23, 57)/(29, 63).
							if (bold)
							{
								graphics.DrawLine(pen, 0x17, 0x1d, 0x1d, 0x17);
								graphics.DrawLine(pen, 0x39, 0x17, 0x3f, 0x1d);
								graphics.DrawLine(pen, 0x3f, 0x39, 0x39, 0x3f);
								graphics.DrawLine(pen, 0x17, 0x39, 0x1d, 0x3f);
							}
						}
					}
				}
			}
			// The centre hit area is the 40x40 square from (23, 23) to (63, 63). It overlaps the
			// arm rectangles, which is why HitTest checks it last.
			if (this.m_boundsInner.IsEmpty)
			{
				this.m_boundsInner = new Rectangle(0x17, 0x17, 40, 40);
			}
		}

		/// <summary>
		/// Draws the no-caption centre target as a 32x32 bar with its glyph 9 pixels in from the
		/// corner. colorEmph is used at half alpha for the glyph fill.
		/// </summary>
		private void DrawBar(Graphics graphics, Color colorNeg, int x, int y, Color colorEmph)
		{
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(0x80, colorEmph)))
			{
				this.DrawHorzBar(graphics, colorNeg, x, y, 32, 0x20);
				// The glyph is drawn with the stock white pen, so its outline stays white whatever
				// the tint.
				this.DrawGlyphLt(graphics, Pens.White, brush, x + 9, y + 9);
			}
		}

		/// <summary>
		/// Left bar, 42x42, with the window glyph placed 13 pixels right and 14 pixels down from
		/// the bar's corner.
		/// </summary>
		private void DrawBarLt(Graphics graphics, Color colorNeg, int x, int y, Color colorEmph)
		{
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(0x80, colorEmph)))
			{
				this.DrawVertBar(graphics, colorNeg, x, y, indicatorSize, indicatorSize);
				// For the float bar at (0, 31) the glyph lands at (13, 45).
				this.DrawGlyph(graphics, Pens.White, brush, x - 1 + glyphSize, y + glyphSize);
			}
		}

		/// <summary>
		/// Right bar. The glyph offset is 3 + 14, so at (58, 31) the glyph lands at (75, 45).
		/// </summary>
		private void DrawBarRt(Graphics graphics, Color colorNeg, int x, int y, Color colorEmph)
		{
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(0x80, colorEmph)))
			{
				this.DrawVertBarRt(graphics, colorNeg, x, y, indicatorSize, indicatorSize);
				this.DrawGlyphRt(graphics, Pens.White, brush, x + 3 + glyphSize, y + glyphSize);
			}
		}

		/// <summary>
		/// Top bar, with its glyph 14 pixels in from both edges of the corner.
		/// </summary>
		private void DrawBarLtBottom(Graphics graphics, Color colorNeg, int x, int y, Color colorEmph)
		{
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(0x80, colorEmph)))
			{
				this.DrawVertBarLtBottom(graphics, colorNeg, x, y, indicatorSize, indicatorSize);
				this.DrawGlyphLtBottom(graphics, Pens.White, brush, x + glyphSize, y + glyphSize);
			}
		}

		/// <summary>
		/// Bottom bar. The glyph sits 2 pixels lower than in the top bar, so at (29, 62) it lands
		/// at (43, 78).
		/// </summary>
		private void DrawBarRtBottom(Graphics graphics, Color colorNeg, int x, int y, Color colorEmph)
		{
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(0x80, colorEmph)))
			{
				this.DrawVertBarRtBottom(graphics, colorNeg, x, y, indicatorSize, indicatorSize);
				this.DrawGlyphRtBottom(graphics, Pens.White, brush, x + glyphSize, y + 2 + glyphSize);
			}
		}

		/// <summary>
		/// Draws a ring-bevelled disc: the outer ellipse gets a 45-degree gradient from light to
		/// dark, and a flat disc inset 3 pixels covers its middle. On first use it records
		/// m_boundsInner.
		/// </summary>
		private void DrawHorzBar(Graphics graphics, Color color, int x, int y, int width, int height)
		{
			// Light and dark variants move each channel by 35 and clamp. For example, (200, 230,
			// 250) becomes (235, 255, 255) for the light variant and (165, 195, 215) for the dark
			// one.
			Color color2 = Color.FromArgb(Math.Min(0xff, color.R + colorShift), Math.Min(0xff, color.G + colorShift), Math.Min(0xff, color.B + colorShift));
			Color color3 = Color.FromArgb(Math.Max(0, color.R - colorShift), Math.Max(0, color.G - colorShift), Math.Max(0, color.B - colorShift));
			using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(x, y, width, height), color2, color3, 45f))
			{
				graphics.FillEllipse(brush, x, y, width, height);
			}
			using (SolidBrush brush2 = new SolidBrush(color))
			{
				// Leaves a 3-pixel gradient ring visible around the flat centre.
				graphics.FillEllipse(brush2, x + 3, y + 3, width - 6, height - 6);
			}
			using (Pen pen = new Pen(color))
			{
				graphics.DrawEllipse(pen, x, y, width, height);
			}
			// The hit area is the disc grown by 12 pixels on every side. For the docked bar at
			// (34, 36) with size 32 that is (22, 24, 56, 56).
			if (this.m_boundsInner.IsEmpty)
			{
				this.m_boundsInner = new Rectangle(x - 12, y - 12, width + 0x18, height + 0x18);
			}
		}

		/// <summary>
		/// Builds the left arrow outline as a path: a point on the left, diagonals up and down to
		/// the middle top and bottom, and a concave arc cut into the right side. It fills the path,
		/// adds light and dark bevel strips, outlines it, and on first use records the path bounds
		/// as m_boundsDock1.
		/// </summary>
		private void DrawVertBar(Graphics graphics, Color color, int x, int y, int width, int height)
		{
			Color color2 = Color.FromArgb(Math.Min(0xff, color.R + colorShift), Math.Min(0xff, color.G + colorShift), Math.Min(0xff, color.B + colorShift));
			Color color3 = Color.FromArgb(Math.Max(0, color.R - colorShift), Math.Max(0, color.G - colorShift), Math.Max(0, color.B - colorShift));
			// num and num2 are the half height and half width. With the standard 42x42 size both
			// are 21.
			int num = height / 2;
			int num2 = width / 2;
			// The path is used both for the flat fill and for the outline. It is also the source
			// of the hit rectangle, so the hit area follows the drawn shape's extent.
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddLine(x, (y + num) + 1, x, y + num);
				path.AddLine(x, y + num, x + num2, y);
				path.AddLine(x + num2, y, (x + width) - 10, (y + num) - 10);
				// The arc is centred to the right of the bar, so it forms the concave right end
				// between the two diagonal ends 10 pixels in from the right edge.
				path.AddArc((x + width) - 12, y, indicatorSize, indicatorSize, -155f, -52f);
				path.AddLine((x + width) - 10, ((y + num) + 1) + 10, x + num2, (y + height) + 1);
				path.AddLine(x + num2, (y + height) + 1, x, (y + num) + 1);
				// The flat fill goes down before the bevel strips and the outline, which are drawn
				// over it.
				using (SolidBrush brush = new SolidBrush(color))
				{
					graphics.FillPath(brush, path);
				}
				// brush2 shades a strip along the upper-left edges, from light to base, and brush3
				// shades a strip along the lower edge, from base to dark. Each is anchored on a
				// small square at the matching corner.
				using (LinearGradientBrush brush2 = new LinearGradientBrush(new Rectangle(x - 1, y - 1, 4, 4), color2, color, 45f))
				{
					using (LinearGradientBrush brush3 = new LinearGradientBrush(new Rectangle((x + width) + 1, (y + height) + 1, 5, 5), color, color3, 45f))
					{
						using (GraphicsPath path2 = new GraphicsPath())
						{
							using (GraphicsPath path3 = new GraphicsPath())
							{
								path2.AddLine(x, (y + num) + 1, x, y + num);
								path2.AddLine(x, y + num, x + num2, y);
								path2.AddLine(x + num2, y, (x + num2) + 3, y + 4);
								path2.AddLine((x + num2) + 4, y + 4, x + 4, (y + num) + 4);
								path3.AddLine(x + num2, y + height, (x + width) - 10, ((y + num) + 1) + 10);
								path3.AddLine((x + width) - 10, ((y + num) + 1) + 10, (x + width) - 12, ((y + num) + 1) + 4);
								path3.AddLine((x + width) - 12, ((y + num) + 1) + 4, (x + num2) - 4, (y + height) - 3);
								path3.AddLine((x + num2) - 4, (y + height) - 3, x + num2, y + height);
								graphics.FillPath(brush2, path2);
								graphics.FillPath(brush3, path3);
							}
						}
					}
				}
				// The outline is drawn last so it stays crisp over the bevel strips.
				this.DrawPath(graphics, color, path);
				// The float-flag target uses this only if DrawDock1 has not filled it already;
				// both write the same field.
				if (this.m_boundsDock1.IsEmpty)
				{
					// The bounds are truncated to int before they are stored, so fractional edges
					// from the arc are rounded down.
					RectangleF bounds = path.GetBounds();
					this.m_boundsDock1 = new Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
				}
			}
		}

		/// <summary>
		/// Horizontal mirror of DrawVertBar: the point is on the right edge and the concave arc is
		/// on the left. It records m_boundsDock2.
		/// </summary>
		private void DrawVertBarRt(Graphics graphics, Color color, int x, int y, int width, int height)
		{
			Color color2 = Color.FromArgb(Math.Min(0xff, color.R + colorShift), Math.Min(0xff, color.G + colorShift), Math.Min(0xff, color.B + colorShift));
			Color color3 = Color.FromArgb(Math.Max(0, color.R - colorShift), Math.Max(0, color.G - colorShift), Math.Max(0, color.B - colorShift));
			int num = height / 2;
			int num2 = width / 2;
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddLine(x + width, (y + num) + 1, x + width, y + num);
				path.AddLine(x + width, y + num, (x + width) - num2, y);
				path.AddLine((x + width) - num2, y, x + 10, (y + num) - 10);
				// The arc circle sits mostly left of the bar (its x is x + 12 - 42), and the sweep
				// runs from -27 to +25 degrees, so only its right edge is used.
				path.AddArc((x + 12) - indicatorSize, y, indicatorSize, indicatorSize, -27f, 52f);
				path.AddLine(x + 10, ((y + num) + 1) + 10, (x + width) - num2, y + height);
				path.AddLine((x + width) - num2, (y + height) + 1, x + width, (y + num) + 1);
				using (SolidBrush brush = new SolidBrush(color))
				{
					graphics.FillPath(brush, path);
				}
				using (LinearGradientBrush brush2 = new LinearGradientBrush(new Rectangle(x - 1, y - 1, 4, 4), color2, color, 45f))
				{
					using (LinearGradientBrush brush3 = new LinearGradientBrush(new Rectangle((x + width) + 1, (y + height) + 1, 5, 5), color, color3, 45f))
					{
						using (GraphicsPath path2 = new GraphicsPath())
						{
							using (GraphicsPath path3 = new GraphicsPath())
							{
								path2.AddLine(x + 10, (y + num) - 10, (x + width) - num2, y);
								path2.AddLine((x + width) - num2, y, ((x + width) - num2) + 4, y + 4);
								path2.AddLine(((x + width) - num2) + 4, y + 4, (x + 10) + 3, ((y + num) - 10) + 4);
								path2.AddLine((x + 10) + 3, ((y + num) - 10) + 4, x + 10, (y + num) - 10);
								path3.AddLine((x + width) - num2, y + height, x + width, (y + num) + 1);
								path3.AddLine(x + width, (y + num) + 1, (x + width) - 4, (y + num) - 3);
								path3.AddLine((x + width) - 4, (y + num) - 3, ((x + width) - num2) - 4, (y + height) - 4);
								path3.AddLine(((x + width) - num2) - 4, (y + height) - 4, (x + width) - num2, y + height);
								graphics.FillPath(brush2, path2);
								graphics.FillPath(brush3, path3);
							}
						}
					}
				}
				this.DrawPath(graphics, color, path);
				// Shared with DrawDock2; whichever runs first sets the rectangle for code 2.
				if (this.m_boundsDock2.IsEmpty)
				{
					RectangleF bounds = path.GetBounds();
					this.m_boundsDock2 = new Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
				}
			}
		}

		/// <summary>
		/// Top bar path: the point faces up (the path starts and ends near the top middle) and the
		/// concave arc is at the bottom. It records m_boundsOuter for code 3.
		/// </summary>
		private void DrawVertBarLtBottom(Graphics graphics, Color color, int x, int y, int width, int height)
		{
			Color color2 = Color.FromArgb(Math.Min(0xff, color.R + colorShift), Math.Min(0xff, color.G + colorShift), Math.Min(0xff, color.B + colorShift));
			Color color3 = Color.FromArgb(Math.Max(0, color.R - colorShift), Math.Max(0, color.G - colorShift), Math.Max(0, color.B - colorShift));
			int num = height / 2;
			int num2 = width / 2;
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddLine((x + num2) - 1, y + 1, x + num2, y + 1);
				path.AddLine(x + num2 + 1, y + 1, x + width, y + num);
				path.AddLine(x + width, y + num, (x + width) - 10, (y + height) - 10);
				// The arc circle's top is 10 pixels above the bar's bottom, so the arc cuts the
				// underside between the two lower corners.
				path.AddArc(x, (y + height) - 10, indicatorSize, indicatorSize, -65f, -52f);
				path.AddLine(x + 10, (y + height) - 10, x, y + num);
				path.AddLine(x, y + num, (x + num2) - 1, y + 1);
				using (SolidBrush brush = new SolidBrush(color))
				{
					graphics.FillPath(brush, path);
				}
				using (LinearGradientBrush brush2 = new LinearGradientBrush(new Rectangle(x - 1, y - 1, 4, 4), color2, color, 45f))
				{
					using (LinearGradientBrush brush3 = new LinearGradientBrush(new Rectangle((x + width) + 1, (y + height) + 1, 5, 5), color, color3, 45f))
					{
						using (GraphicsPath path2 = new GraphicsPath())
						{
							using (GraphicsPath path3 = new GraphicsPath())
							{
								path2.AddLine(x, (y + num) + 1, x, y + num);
								path2.AddLine(x, y + num, x + num2, y);
								path2.AddLine(x + num2, y, (x + num2) + 3, y + 4);
								path2.AddLine((x + num2) + 4, y + 4, x + 4, (y + num) + 4);
								path3.AddLine(x + width, y + num, (x + width) - 10 - 3, (y + height) - 10 + 3);
								path3.AddLine((x + width) - 10 - 3, (y + height) - 10 + 3, (x + width) - 10 - 7, (y + height) - 10 - 1);
								path3.AddLine((x + width) - 10 - 7, (y + height) - 10 - 1, (x + width) - 4, (y + num) - 4);
								path3.AddLine((x + width) - 4, (y + num) - 4, x + width, y + num);
								graphics.FillPath(brush2, path2);
								graphics.FillPath(brush3, path3);
							}
						}
					}
				}
				this.DrawPath(graphics, color, path);
				// Shared with DrawOuter; whichever runs first sets the rectangle for code 3.
				if (this.m_boundsOuter.IsEmpty)
				{
					RectangleF bounds = path.GetBounds();
					this.m_boundsOuter = new Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
				}
			}
		}

		/// <summary>
		/// Bottom bar path: the point faces down and the concave arc is at the top. It records
		/// m_boundsCaption, the rectangle HitTest pairs with code 4.
		/// </summary>
		private void DrawVertBarRtBottom(Graphics graphics, Color color, int x, int y, int width, int height)
		{
			Color color2 = Color.FromArgb(Math.Min(0xff, color.R + colorShift), Math.Min(0xff, color.G + colorShift), Math.Min(0xff, color.B + colorShift));
			Color color3 = Color.FromArgb(Math.Max(0, color.R - colorShift), Math.Max(0, color.G - colorShift), Math.Max(0, color.B - colorShift));
			int num = height / 2;
			int num2 = width / 2;
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddLine((x + num2) - 1, (y + height) - 1, x + num2, (y + height) - 1);
				path.AddLine(x + num2 + 1, (y + height) - 1, x + width, (y + height) - num);
				path.AddLine(x + width, (y + height) - num, (x + width) - 10, y + 10);
				// The arc circle sits above the bar, with its bottom 10 pixels below the bar's
				// top, so only its lower rim shapes the bar's top edge.
				path.AddArc(x + 1, (y - indicatorSize) + 10, indicatorSize, indicatorSize, 65f, 52f);
				path.AddLine(x + 10, y + 10, x, (y + height) - num);
				path.AddLine(x, (y + height) - num, (x + num2) - 1, (y + height) - 1);
				using (SolidBrush brush = new SolidBrush(color))
				{
					graphics.FillPath(brush, path);
				}
				using (LinearGradientBrush brush2 = new LinearGradientBrush(new Rectangle(x - 1, y - 1, 4, 4), color2, color, 45f))
				{
					using (LinearGradientBrush brush3 = new LinearGradientBrush(new Rectangle(x + width, y + height, 5, 5), color, color3, 45f))
					{
						using (GraphicsPath path2 = new GraphicsPath())
						{
							using (GraphicsPath path3 = new GraphicsPath())
							{
								path2.AddLine(x, (y + height) - num, x + 10 + 3, y + 10 - 1);
								path2.AddLine(x + 10 + 3, y + 10 - 1, x + 10 + 7, y + 10 + 2);
								path2.AddLine(x + 10 + 7, y + 10 + 2, x + 4, ((y + height) - num) + 4);
								path2.AddLine(x + 4, ((y + height) - num) + 4, x, (y + height) - num);
								path3.AddLine(x + num2, (y + height) - 1, x + width, (y + height) - num);
								path3.AddLine(x + width, (y + height) - num, (x + width) - 4, ((y + height) - num) - 4);
								path3.AddLine((x + width) - 4, ((y + height) - num) - 4, (x + num2) - 4, (y + height) - 4);
								path3.AddLine((x + num2) - 4, (y + height) - 4, x + num2, (y + height) - 1);
								graphics.FillPath(brush2, path2);
								graphics.FillPath(brush3, path3);
							}
						}
					}
				}
				this.DrawPath(graphics, color, path);
				// Shared with DrawInner; whichever runs first sets the rectangle for code 4.
				if (this.m_boundsCaption.IsEmpty)
				{
					RectangleF bounds = path.GetBounds();
					this.m_boundsCaption = new Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
				}
			}
		}

		/// <summary>
		/// Draws a 12x14 window outline with a filled 4-pixel strip on its left. To its right, four
		/// short lines form a small mark centred at (x + 8, y + 7).
		/// </summary>
		private void DrawGlyph(Graphics graphics, Pen pen, Brush brush, int x, int y)
		{
			graphics.DrawRectangle(pen, x, y, 12, glyphSize);
			graphics.DrawRectangle(pen, x, y, 4, glyphSize);
			graphics.FillRectangle(brush, x + 1, y + 1, 3, 13);
			// The horizontal stroke at y + 7 and the vertical stroke at x + 8 cross at the mark's
			// centre, and the two short stubs thicken it.
			graphics.DrawLine(pen, x + 6, y + 5 + 2, (x + 6) + 4, y + 5 + 2);
			graphics.DrawLine(pen, (x + 6) + 1, y + 5 + 1, (x + 6) + 2, y + 5 + 1);
			graphics.DrawLine(pen, (x + 6) + 1, y + 5 + 3, (x + 6) + 2, y + 5 + 3);
			graphics.DrawLine(pen, (x + 6) + 2, y + 5, (x + 6) + 2, (y + 5) + 4);
		}

		/// <summary>
		/// Mirror of DrawGlyph: the filled strip is on the right and the mark is reflected about
		/// the glyph's vertical axis.
		/// </summary>
		private void DrawGlyphRt(Graphics graphics, Pen pen, Brush brush, int x, int y)
		{
			graphics.DrawRectangle(pen, x, y, 12, glyphSize);
			graphics.DrawRectangle(pen, (x + 12) - 4, y, 4, glyphSize);
			graphics.FillRectangle(brush, ((x + 12) - 4) + 1, y + 1, 3, 13);
			graphics.DrawLine(pen, (x + 12) - 6, y + 5 + 2, ((x + 12) - 6) - 4, y + 5 + 2);
			graphics.DrawLine(pen, ((x + 12) - 6) - 1, y + 5 + 1, ((x + 12) - 6) - 2, y + 5 + 1);
			graphics.DrawLine(pen, ((x + 12) - 6) - 1, y + 5 + 3, ((x + 12) - 6) - 2, y + 5 + 3);
			graphics.DrawLine(pen, ((x + 12) - 6) - 2, y + 5, ((x + 12) - 6) - 2, (y + 5) + 4);
		}

		/// <summary>
		/// Rotated form of DrawGlyph: a 14x12 outline with its filled strip along the top and the
		/// mark below it.
		/// </summary>
		private void DrawGlyphLtBottom(Graphics graphics, Pen pen, Brush brush, int x, int y)
		{
			graphics.DrawRectangle(pen, x, y, glyphSize, 12);
			graphics.DrawRectangle(pen, x, y, glyphSize, 4);
			graphics.FillRectangle(brush, x + 1, y + 1, 13, 3);
			graphics.DrawLine(pen, x + 5 + 2, y + 6, x + 5 + 2, (y + 6) + 4);
			graphics.DrawLine(pen, x + 5 + 1, y + 6 + 1, x + 5 + 1, (y + 6) + 2);
			graphics.DrawLine(pen, x + 5 + 3, y + 6 + 1, x + 5 + 3, (y + 6) + 2);
			graphics.DrawLine(pen, x + 5, y + 6 + 2, (x + 5) + 4, y + 6 + 2);
		}

		/// <summary>
		/// Like DrawGlyphLtBottom but with the filled strip along the bottom, and the mark placed
		/// above it and reflected vertically.
		/// </summary>
		private void DrawGlyphRtBottom(Graphics graphics, Pen pen, Brush brush, int x, int y)
		{
			graphics.DrawRectangle(pen, x, y, glyphSize, 12);
			graphics.DrawRectangle(pen, x, (y + 12) - 4, glyphSize, 4);
			graphics.FillRectangle(brush, x + 1, ((y + 12) - 4) + 1, 13, 3);
			graphics.DrawLine(pen, x + 5 + 2, (y + 12) - 6, x + 5 + 2, ((y + 12) - 6) - 4);
			graphics.DrawLine(pen, x + 5 + 1, ((y + 12) - 6) - 1, x + 5 + 1, ((y + 12) - 6) - 2);
			graphics.DrawLine(pen, x + 5 + 3, ((y + 12) - 6) - 1, x + 5 + 3, ((y + 12) - 6) - 2);
			graphics.DrawLine(pen, x + 5, ((y + 12) - 6) - 2, (x + 5) + 4, ((y + 12) - 6) - 2);
		}

		/// <summary>
		/// Draws a 14-pixel square outline whose bottom edge has a 2-pixel notch at x + 7, with a
		/// divider from the notch to the right edge. It then fills most of the inside with the
		/// translucent brush.
		/// </summary>
		private void DrawGlyphLt(Graphics graphics, Pen pen, Brush brush, int x, int y)
		{
			graphics.DrawLine(pen, x, y, x, y + glyphSize - 1);
			graphics.DrawLine(pen, x, y + glyphSize - 1, x + 1, y + glyphSize);
			graphics.DrawLine(pen, x + 1, y + glyphSize, (x + 7) - 1, y + glyphSize);
			graphics.DrawLine(pen, (x + 7) - 1, y + glyphSize, x + 7, y + glyphSize - 1);
			graphics.DrawLine(pen, x + 7, y + glyphSize - 1, x + 7 + 1, y + glyphSize);
			graphics.DrawLine(pen, x + 7 + 1, y + glyphSize, (x + glyphSize) - 1, y + glyphSize);
			graphics.DrawLine(pen, (x + glyphSize) - 1, y + glyphSize, x + glyphSize, y + glyphSize - 1);
			graphics.DrawLine(pen, x + glyphSize, y + glyphSize - 1, x + glyphSize, y);
			graphics.DrawLine(pen, x + glyphSize, y, x, y);
			graphics.DrawLine(pen, x + 7, y + glyphSize - 1, x + 7, y + (glyphSize - 1) - 2);
			graphics.DrawLine(pen, x + 7, y + (glyphSize - 1) - 2, x + glyphSize, y + (glyphSize - 1) - 2);
			// Both fills stay one pixel inside the white outline so the outline is not covered.
			graphics.FillRectangle(brush, x + 1, y + 1, 13, 10);
			graphics.FillRectangle(brush, x + 1, y + (glyphSize - 1) - 2, 6, 3);
		}

		/// <summary>
		/// Outlines a path with a one-pixel pen in the given colour and disposes of the pen
		/// straight after.
		/// </summary>
		private void DrawPath(Graphics graphics, Color color, GraphicsPath path)
		{
			using (Pen pen = new Pen(color))
			{
				graphics.DrawPath(pen, path);
			}
		}
	}
}
