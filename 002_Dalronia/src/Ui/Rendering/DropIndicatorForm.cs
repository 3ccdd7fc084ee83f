/*
 * Draws a borderless, partly see-through pop-up window showing docking targets (left, right, top,
 * bottom and centre) over a panel, and reports which target a screen point falls on. The
 * constructors fix which targets are enabled and whether the full backdrop is painted.
 * ShowAtTarget then places the window beside or centred on a screen rectangle and shows it without
 * activating it. Painting goes through OnIndicatorsPaint to either the large tab-style painters
 * (the methods ending in 2) or the small bevelled-shape painters, and each painter fills in its
 * target's hit rectangle the first time it runs. HitTest depends on those rectangles, so it can
 * only match targets after the form has painted once.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Win32;

namespace Ui.Rendering {
	/// <summary>
	/// The target flags, drawLarge and emptyScreen are set only by the constructors. After that,
	/// the only state that changes is the highlighted target, the window location and the hit
	/// rectangles, which are filled in lazily.
	/// </summary>
	public class DropIndicatorForm : Form {
		#region Fields

		/// <summary>
		/// Used as the width or height of a side hit rectangle when there is no centre target, and
		/// as the diameter of the small-mode centre circle.
		/// </summary>
		const int Indent = 32;
		const int Radius = 3;
		/// <summary>
		/// Side length of the square each small-mode side shape is built in, and the box size of
		/// that shape's curved inner edge.
		/// </summary>
		const int InnerRadius = 42;
		const int IndentedRadius = 12;
		/// <summary>
		/// Gap in pixels that ShowAtTarget keeps between a single-target graphic and the panel
		/// edge; also a step size in the small side-shape outlines.
		/// </summary>
		const int GripPadding = 10;
		const int WindowIndent = 20;
		/// <summary>
		/// Long side of the small window glyphs inside the side shapes and centre circle, and the
		/// offset from a shape's corner to its glyph.
		/// </summary>
		const int OuterRectWidth = 14;
		const int GripLeft = 7;
		const int InnerGripLeft = 12;
		const int InnerGripWidth = 4;
		const int MouseRadius = 6;
		const int MinimumRadius = 5;
		/// <summary>
		/// Amount added to and subtracted from each colour channel to get the light and dark bevel
		/// shades, clamped to 0..255.
		/// </summary>
		const int ColorShift = 35;
		/// <summary>
		/// Win32 ShowWindow command that displays a window without activating it, so the currently
		/// active window stays active.
		/// </summary>
		const int SW_SHOWNOACTIVATE = 4;

		/// <summary>
		/// True selects the tab-style painters (DrawDragLarge); false selects the small diamond
		/// painters (DrawDrag).
		/// </summary>
		bool drawLarge;
		/// <summary>
		/// Whether the full backdrop is painted: the cross in large mode, the diamond in small
		/// mode. When false, large mode paints a smaller backdrop that matches the enabled targets,
		/// and small mode paints no backdrop.
		/// </summary>
		bool emptyScreen;
		bool center;
		bool left;
		bool right;
		bool top;
		/// <summary>
		/// Enables the bottom target; it is passed to the painters as their bottom argument.
		/// </summary>
		bool bottom2;

		/// <summary>
		/// Currently highlighted target: 0 none, 1 left, 2 right, 3 top, 4 bottom, 5 centre.
		/// HitTest returns these same codes, and the paint handler compares against them.
		/// </summary>
		int focusedDropSquare;

		VisualStyle visualStyle;

		/// <summary>
		/// Hit rectangles in client coordinates. Each stays empty until its painter first runs, is
		/// set once and is never updated, so HitTest cannot match a target that has not yet been
		/// painted.
		/// </summary>
		Rectangle centerDropRect;
		Rectangle leftDropRect;
		Rectangle rightDropRect;
		Rectangle topDropRect;
		Rectangle bottomDropRect;

		System.ComponentModel.Container components;

		#endregion

		/// <summary>
		/// Enables all five targets in large mode with the full cross backdrop.
		/// </summary>
		public DropIndicatorForm (VisualStyle style) {
			visualStyle = style;
			drawLarge = true;
			emptyScreen = true;
			center = true;
			left = true;
			right = true;
			top = true;
			bottom2 = true;
			focusedDropSquare = 0;

			InitializeComponent();
		}

		/// <summary>
		/// Stores the requested targets and derives emptyScreen from how many are enabled and on
		/// which axes.
		/// </summary>
		public DropIndicatorForm (bool drawLarge, bool center, bool left, bool right, bool top, bool bottom, VisualStyle style) {
			this.visualStyle = style;
			this.drawLarge = drawLarge;
			this.center = center;
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom2 = bottom;
			focusedDropSquare = 0;

			// Counts the enabled targets; for example, left, top and center gives 3.
			int nTrue = 0;
			if (this.center) {
				nTrue++;
			}
			if (this.left) {
				nTrue++;
			}
			if (this.right) {
				nTrue++;
			}
			if (this.top) {
				nTrue++;
			}
			if (this.bottom2) {
				nTrue++;
			}

			// In small mode, two or more targets get the diamond backdrop. With one target or
			// none, emptyScreen keeps its default of false, so no diamond is drawn.
			if (!drawLarge) {
				if (nTrue > 1) {
					this.emptyScreen = true;
				}
			} else {
				// the full background is shown only when both a horizontal and a vertical target exist
				if (nTrue > 1) {
					if ((this.left || this.right) && (this.top || this.bottom2)) {
						this.emptyScreen = true;
					} else {
						this.emptyScreen = false;
					}
				} else {
					this.emptyScreen = false;
				}
			}
			InitializeComponent();
		}

		/// <summary>
		/// Shows the drop indicators centred on, or beside, the given rectangle in screen coordinates.
		/// </summary>
		public void ShowAtTarget (Rectangle panelBounds) {
			// Centre of the panel. For a panel at (100, 200) sized 400 x 300, x = 300 and y = 350.
			int y = panelBounds.Y + panelBounds.Height / 2;
			int x = panelBounds.X + panelBounds.Width / 2;
			// When the only enabled target is one side, the window sits against that edge of the
			// panel instead of its centre. In large mode the graphics span 0..87 pixels, so an
			// offset of GripPadding on the left or top, and of 97 (87 + 10) on the right or
			// bottom, leaves a 10-pixel gap to the panel edge.
			if (left && !right && !center && !top && !bottom2) {
				Location = new Point(panelBounds.Left + GripPadding, y - (drawLarge ? 43 : 52));
			} else if (!left && right && !center && !top && !bottom2) {
				Location = new Point(panelBounds.Right - (drawLarge ? 97 : 110), y - (drawLarge ? 43 : 52));
			} else if (!left && !right && !center && top && !bottom2) {
				Location = new Point(x - (drawLarge ? 43 : 50), panelBounds.Top + GripPadding);
			} else if (!left && !right && !center && !top && bottom2) {
				Location = new Point(x - (drawLarge ? 43 : 50), panelBounds.Bottom - (drawLarge ? 97 : 110));
			} else {
				// Otherwise the backdrop is centred on the panel: (43, 43) is the middle of the
				// 87-pixel large backdrop, and (50, 52) is the centre of the small diamond. In the
				// example above, large mode puts the window at (257, 307).
				Location = new Point(x - (drawLarge ? 43 : 50), y - (drawLarge ? 43 : 52));
			}
			// Reading Handle creates the native window if it does not exist yet; the window is
			// then shown through the Win32 ShowWindow call.
			NativeMethods.ShowWindow(this.Handle, SW_SHOWNOACTIVATE);
		}

		/// <summary>
		/// Maps a screen point to a target code (see focusedDropSquare) and makes it the
		/// highlighted target. Returns 0 when the point lies outside the rectangle of every enabled
		/// target.
		/// </summary>
		public int HitTest(Point pt) {
			Point pos = PointToClient(pt);
			int num = focusedDropSquare;
			focusedDropSquare = 0;
			// Side checks run in the order top, bottom, left, right, and each overwrites the one
			// before. Where rectangles overlap, the later check wins: a point inside both the top
			// and left rectangles returns 1.
			if (top && topDropRect.Contains(pos)) {
				focusedDropSquare = 3;
			} 
			if ( bottom2 && bottomDropRect.Contains(pos)) {
				focusedDropSquare = 4;
			} 
			if ( left && leftDropRect.Contains(pos)) {
				focusedDropSquare = 1;
			} 
			if ( right && rightDropRect.Contains(pos)) {
				focusedDropSquare = 2;
			} 
			// The centre is tested only if no side matched, so sides win where they overlap it. In
			// small mode the centre rectangle is (22, 24, 56, 56), which overlaps the bounds of
			// the side shapes.
			if ( focusedDropSquare== 0 && center && centerDropRect.Contains(pos)) {
				focusedDropSquare = 5;
			}
			// Repaints only when the code changed, so repeated calls with the mouse inside the
			// same target cause no redraw.
			if (focusedDropSquare != num)
				Invalidate();
			return focusedDropSquare;
		}

		/// <summary>
		/// Removes the highlight, and repaints only if a target was highlighted.
		/// </summary>
		public void ClearHover() {
			if (focusedDropSquare != 0) {
				focusedDropSquare = 0;
				Invalidate();
			}
		}

		#region Methods

		/// <summary>
		/// Disposes the component container when there is one, then the form itself.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Silver is both the back colour and the TransparencyKey, so every pixel the painters
        /// leave untouched is see-through. StartPosition Manual lets the Location set by
        /// ShowAtTarget take effect. All drawing happens in OnIndicatorsPaint.
        /// </summary>
        private void InitializeComponent() {
			BackColor = Color.Silver;
			ClientSize = new Size(105, 105);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.None;
			Location = new Point(100, 200);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "DropIndicators";
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Hide;
			StartPosition = FormStartPosition.Manual;
			Text = "DropIndicators";
			TransparencyKey = Color.Silver;
			Paint += new PaintEventHandler(OnIndicatorsPaint);
		}

		/// <summary>
		/// Passes each target's enabled flag and whether it is the highlighted one; with
		/// focusedDropSquare at 2, only rightSelected is true.
		/// </summary>
		private void OnIndicatorsPaint(object sender, PaintEventArgs e) {
			if (drawLarge) {
				DrawDragLarge(e.Graphics, 
					this.emptyScreen,
					this.left, focusedDropSquare == 1,
					this.right, focusedDropSquare == 2,
					this.top, focusedDropSquare == 3,
					this.bottom2, focusedDropSquare == 4,
					this.center, focusedDropSquare == 5);
			} else {
				DrawDrag(e.Graphics, 
					this.emptyScreen,
					this.left, focusedDropSquare == 1,
					this.right, focusedDropSquare == 2,
					this.top, focusedDropSquare == 3,
					this.bottom2, focusedDropSquare == 4,
					this.center, focusedDropSquare == 5);
			}
		}

		/// <summary>
		/// Large mode: paints the backdrop, then each enabled tab icon over it in the order left,
		/// right, top, bottom, centre.
		/// </summary>
		private void DrawDragLarge(Graphics g, 
			bool emptyScreen, 
			bool left, bool leftSelected, 
			bool right, bool rightSelected, 
			bool top, bool topSelected, 
			bool bottom, bool bottomSelected, 
			bool center, bool centerSelected) {

			Color activeColor;
			Color inactiveColor;
			// Office 2007 styles take their caption colours from StyleColors for the given style;
			// every other style uses the system caption colours.
			switch (visualStyle) {
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					activeColor = StyleColors.ActiveCaptionColor(visualStyle);
					inactiveColor = StyleColors.InactiveCaptionColor(visualStyle);
					break;

				default:
					activeColor = SystemColors.ActiveCaption;
					inactiveColor = SystemColors.InactiveCaption;
					break;
			}
			// Only emptyScreen is passed in; the backdrop painter reads the enabled-target flags
			// from the fields.
			DrawDragBackground(g, emptyScreen);
			if (left) {
				DrawLeft2(g, activeColor, inactiveColor, leftSelected);
			}
			if (right) {
				DrawRight2(g, activeColor, inactiveColor, rightSelected);
			}
			if (top) {
				DrawTop2(g, activeColor, inactiveColor, topSelected);
			}
			if (bottom) {
				DrawBottom2(g, activeColor, inactiveColor, bottomSelected);
			}
			if (center) {
				DrawCenter2(g, activeColor, inactiveColor, centerSelected);
			}
		}

		/// <summary>
		/// Small mode: paints the diamond backdrop when emptyScreen is set, then a bevelled shape
		/// with a glyph for each enabled target.
		/// </summary>
		private void DrawDrag(Graphics g, 
			bool emptyScreen, 
			bool left, bool leftSelected, 
			bool right, bool rightSelected, 
			bool top, bool topSelected, 
			bool bottom, bool bottomSelected, 
			bool center, bool centerSelected) {
			// Saved so the caller's Graphics gets its original smoothing mode back once
			// antialiased drawing is done.
			SmoothingMode sm = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			Color activeColor, inactiveColor, textColor;
			// Office 2007 styles fill the glyphs with the active caption colour; other styles use
			// the system caption text colour. DrawLeft and the similar methods apply alpha 128 to
			// it.
			switch (visualStyle) {
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					activeColor = StyleColors.ActiveCaptionColor(visualStyle);
					inactiveColor = StyleColors.InactiveCaptionColor(visualStyle);
					textColor = activeColor;
					break;

				default:
					activeColor = SystemColors.ActiveCaption;
					inactiveColor = SystemColors.InactiveCaption;
					textColor = SystemColors.ActiveCaptionText;
					break;
			}

			// The target offsets below are fixed positions inside the 105 x 105 client area. The
			// selected target takes activeColor and the others take inactiveColor.
			if (emptyScreen) {
				DrawDiamondBackground(g, 0, 0);
			}

			if (left) {
				DrawLeft(g, leftSelected ? activeColor : inactiveColor, 0, 31, textColor);
			}

			if (right) {
				DrawRight(g, rightSelected ? activeColor : inactiveColor, 58, 31, textColor);
			}

			if (top) {
				DrawTop(g, topSelected ? activeColor : inactiveColor, 29, 0, textColor);
			}

			if (bottom) {
				DrawBottom(g, bottomSelected ? activeColor : inactiveColor, 29, 62, textColor);
			}

			if (center) {
				DrawCenter(g, centerSelected ? activeColor : inactiveColor, 34, 36, textColor);
			}

			g.SmoothingMode = sm;
		}

		/// <summary>
		/// Paints the grey large-mode backdrop, whose outline follows the enabled targets: the full
		/// cross when emptyScreen is set, otherwise a band, a single arm rectangle or the centre
		/// octagon. Each polygon case fills the shape, lays shading strips along some of its inner
		/// edges, and draws the border last so it stays on top.
		/// </summary>
		private void DrawDragBackground(Graphics g, bool emptyScreen) {
			// colorFill is used only for the border pen; the body is filled with the lighter
			// colorGradientDark.
			Color colorFill = Color.FromArgb(181, 181, 181);
			Color colorGradientLight = Color.FromArgb(190, 190, 190);
			Color colorGradientDark = Color.FromArgb(228, 228, 228);
			// Each gradient brush covers only a 5-pixel square near one strip. LinearGradientBrush
			// tiles by default, so the gradient repeats along the strip.
			using (Pen penBorder = new Pen(colorFill))
			using (SolidBrush brushFill = new SolidBrush(colorGradientDark))
			using (LinearGradientBrush brushLightEdge1 = new LinearGradientBrush(new Rectangle(-1, -1, 5, 5), colorGradientLight, colorGradientDark, 0.0f))
			using (LinearGradientBrush brushLightEdge2 = new LinearGradientBrush(new Rectangle(-1, 23, 5, 5), colorGradientLight, colorGradientDark, 90.0f))
			using (LinearGradientBrush brushLightEdge3 = new LinearGradientBrush(new Rectangle(24, 25, 5, 5), colorGradientLight, colorGradientDark, 45.0f))
			using (LinearGradientBrush brushLightEdge4 = new LinearGradientBrush(new Rectangle(28, -1, 5, 5), colorGradientLight, colorGradientDark, 0.0f))
			using (LinearGradientBrush brushLightEdge5 = new LinearGradientBrush(new Rectangle(22, -1, 5, 5), colorGradientLight, colorGradientDark, 0.0f))
			using (LinearGradientBrush brushLightEdge6 = new LinearGradientBrush(new Rectangle(-1, 22, 5, 5), colorGradientLight, colorGradientDark, 90.0f))
			using (LinearGradientBrush brushLightEdge7 = new LinearGradientBrush(new Rectangle(-1, -1, 5, 5), colorGradientLight, colorGradientDark, 90.0f)) {

				// The branches are tested in order and the first match wins. With left, right and
				// center set, the band is drawn and center gets no separate case.
				if (emptyScreen) {
					// Set up path of original backround with the notch insets
					//
					//            29
					//             ____________________ 57
					//           /                    /|
					//         /                    /  |
					//       /                    /    |
					//	   / ________________ 23/      |
					//	29 |                   |       |
					//	   |                   |       |
					//	   |                   |      63
					//	   |                   |     /
					//	   |__________________ |23  /
					//	23                   | |   /
					//	                     |_______
					//						 29    57 

					Point[] path = new Point[]
						{
							new Point(0, 29),
							new Point(23, 29),
							new Point(29, 23),
							new Point(29, 0),
							new Point(57, 0),
							new Point(57, 23),
							new Point(63, 29),
							new Point(87, 29),
							new Point(87, 57),
							new Point(63, 57),
							new Point(57, 63),
							new Point(57, 87),
							new Point(29, 87),
							new Point(29, 63),
							new Point(23, 57),
							new Point(0, 57)
						};

					// Fill the main path
					g.FillPolygon(brushFill, path);

					// draw the shadows in parts
					g.FillPolygon(brushLightEdge1, new Point[] 
						{
							new Point(1, 57),
							new Point(1, 30),
							new Point(4, 33),
							new Point(4, 57)
						});
					g.FillPolygon(brushLightEdge2, new Point[] 
						{
							new Point(1, 30),
							new Point(25, 30),
							new Point(27, 33),
							new Point(3, 33)
						});
					g.FillPolygon(brushLightEdge3, new Point[] 
						{
							new Point(23, 30),
							new Point(30, 23),
							new Point(33, 26),
							new Point(26, 33)
						});
					g.FillPolygon(brushLightEdge4, new Point[] 
						{
							new Point(30, 1),
							new Point(30, 24),
							new Point(33, 26),
							new Point(33, 4)
						});
					g.FillPolygon(brushLightEdge7, new Point[] 
						{
							new Point(30, 1),
							new Point(57, 1),
							new Point(57, 4),
							new Point(33, 4)
						});
					g.FillPolygon(brushLightEdge4, new Point[] 
						{
							new Point(30, 63),
							new Point(30, 87),
							new Point(33, 87),
							new Point(33, 66)
						});
					g.FillPolygon(brushLightEdge2, new Point[] 
						{
							new Point(63, 30),
							new Point(87, 30),
							new Point(87, 33),
							new Point(66, 33)
						});

					// The border goes on last so the shading strips cannot cover it.
					g.DrawPolygon(penBorder, path);
				} else if (left && right) {
					Point[] path = new Point[]
						{
							new Point(0, 29),
							new Point(23, 29),
							new Point(29, 23),
							new Point(57, 23),
							new Point(63, 29),
							new Point(87, 29),
							new Point(87, 57),
							new Point(63, 57),
							new Point(57, 63),
							new Point(29, 63),
							new Point(23, 57),
							new Point(0, 57)
						};

					// Fill the main path
					g.FillPolygon(brushFill, path);

					// draw the shadows in parts
					g.FillPolygon(brushLightEdge1, new Point[] 
						{
							new Point(1, 57),
							new Point(1, 30),
							new Point(4, 33),
							new Point(4, 57)
						});
					g.FillPolygon(brushLightEdge2, new Point[] 
						{
							new Point(1, 30),
							new Point(25, 30),
							new Point(27, 33),
							new Point(3, 33)
						});
					g.FillPolygon(brushLightEdge3, new Point[] 
						{
							new Point(23, 30),
							new Point(30, 23),
							new Point(33, 26),
							new Point(26, 33)
						});
					g.FillPolygon(brushLightEdge6, new Point[] 
						{
							new Point(30, 24),
							new Point(57, 24),
							new Point(60, 27),
							new Point(33, 27)
						});

					g.FillPolygon(brushLightEdge2, new Point[] 
						{
							new Point(63, 30),
							new Point(87, 30),
							new Point(87, 33),
							new Point(66, 33)
						});

					g.DrawPolygon(penBorder, path);
				} else if (left) {
					// Single left arm: a plain 31 x 28 rectangle on the left edge, with no shading
					// strips.
					g.FillRectangle(brushFill, 0, 29, 31, 28);
					g.DrawRectangle(penBorder, 0, 29, 31, 28);
				} else if (right) {
					g.FillRectangle(brushFill, 56, 29, 31, 28);
					g.DrawRectangle(penBorder, 56, 29, 31, 28);
				} else if (top && bottom2) {
					Point[] path = new Point[]
						{
							new Point(23, 29),
							new Point(29, 23),
							new Point(29, 0),
							new Point(57, 0),
							new Point(57, 23),
							new Point(63, 29),
							new Point(63, 57),
							new Point(57, 63),
							new Point(57, 87),
							new Point(29, 87),
							new Point(29, 63),
							new Point(23, 57)
						};

					// Fill the main path
					g.FillPolygon(brushFill, path);

					// draw the shadows in parts
					g.FillPolygon(brushLightEdge4, new Point[] 
						{
							new Point(30, 1),
							new Point(30, 24),
							new Point(33, 26),
							new Point(33, 4)
						});
					g.FillPolygon(brushLightEdge7, new Point[] 
						{
							new Point(30, 1),
							new Point(57, 1),
							new Point(57, 4),
							new Point(33, 4)
						});
					g.FillPolygon(brushLightEdge3, new Point[] 
						{
							new Point(23, 30),
							new Point(30, 23),
							new Point(33, 26),
							new Point(26, 33)
						});
					g.FillPolygon(brushLightEdge5, new Point[] 
						{
							new Point(24, 57),
							new Point(24, 30),
							new Point(27, 33),
							new Point(27, 60)
						});
					g.FillPolygon(brushLightEdge4, new Point[] 
						{
							new Point(30, 63),
							new Point(30, 87),
							new Point(33, 87),
							new Point(33, 66)
						});

					g.DrawPolygon(penBorder, path);
				} else if (top) {
					g.FillRectangle(brushFill, 29, 0, 28, 31);
					g.DrawRectangle(penBorder, 29, 0, 28, 31);
				} else if (bottom2) {
					g.FillRectangle(brushFill, 29, 56, 28, 31);
					g.DrawRectangle(penBorder, 29, 56, 28, 31);
				} else if (center) {
					Point[] path = new Point[]
						{
							new Point(23, 29),
							new Point(29, 23),
							new Point(57, 23),
							new Point(63, 29),
							new Point(63, 57),
							new Point(57, 63),
							new Point(29, 63),
							new Point(23, 57)
						};

					// Fill the main path
					g.FillPolygon(brushFill, path);
					g.DrawPolygon(penBorder, path);
				}
			}
		} // DrawDragBackground

		/// <summary>
		/// Small-mode backdrop: a diamond with corners at (10, 52), (50, 12), (90, 52) and (50, 92)
		/// relative to (x, y), filled with the system control colour and outlined in the control
		/// text colour. The last point repeats the first to close the outline.
		/// </summary>
		private void DrawDiamondBackground(Graphics g, int x, int y) {
			Point[] path = new Point[] { new Point(x + GripPadding, y + 52), new Point(x + 50, y + 12), new Point(x + 90, y + 52), new Point(x + 50, y + 92), new Point(x + GripPadding, y + 52) };
			g.FillPolygon(SystemBrushes.Control, path);
			g.DrawPolygon(SystemPens.ControlText, path);
		}

		/// <summary>
		/// Large-mode left icon: a small window outline at 4..27 by 33..53 with a two-line shadow,
		/// gradient title rows, a translucent left half set off by a dotted line, and a
		/// left-pointing triangle. When highlighted, the outer edges of the backdrop's left arm are
		/// traced in the border colour.
		/// </summary>
		private void DrawLeft2(Graphics g, Color activeColor, Color inactiveColor, bool highLight) {
			// The border, dotted line and triangle use a darkened version of the active colour.
			Color colorFill = ControlPaint.Dark(activeColor);
			Color colorGradientLight = Color.FromArgb(190, 190, 190);
			Color colorGradientDark = Color.FromArgb(218, 218, 218);
			using (Pen penBorder = new Pen(colorFill))
			using (Pen penDashedLine = new Pen(colorFill))
			using (Pen penInnerShadow = new Pen(colorGradientLight))
			using (Pen penOuterShadow = new Pen(colorGradientDark))
			using (LinearGradientBrush brushTab = new LinearGradientBrush(new Rectangle(4, 33, 23, 1), ControlPaint.LightLight(inactiveColor), activeColor, 0.0f))
			using (LinearGradientBrush brushTabTop = new LinearGradientBrush(new Rectangle(4, 34, 23, 1), ControlPaint.Light(activeColor), activeColor, 0.0f))
			using (LinearGradientBrush brushTabBottom = new LinearGradientBrush(new Rectangle(4, 35, 11, 1), Color.FromArgb(160, inactiveColor), Color.FromArgb(64, inactiveColor), 0.0f))
			using (LinearGradientBrush brushTriangle = new LinearGradientBrush(new Rectangle(18, 40, 5, 8), colorFill, Color.FromArgb(175, colorFill), 0.0f)) {
				// draw the tab
				g.DrawLine(penBorder, 4, 33, 4, 53);
				g.DrawLine(penBorder, 27, 33, 27, 53);
				g.DrawLine(penBorder, 4, 53, 27, 53);
				g.DrawLine(penBorder, 4, 33, 27, 33);
				// The shadow is two lines offset 1 and 2 pixels right and down from the outline,
				// the outer one lighter.
				g.DrawLine(penInnerShadow, 5, 54, 28, 54);
				g.DrawLine(penInnerShadow, 28, 34, 28, 54);
				g.DrawLine(penOuterShadow, 6, 55, 29, 55);
				g.DrawLine(penOuterShadow, 29, 35, 29, 55);
				// fill the background
				g.FillRectangle(brushTab, 5, 34, 22, 1);
				g.FillRectangle(brushTabTop, 5, 35, 22, 1);
				g.FillRectangle(SystemBrushes.Window, 5, 36, 22, 17);
				// fill the tabs
				g.FillRectangle(brushTabBottom, 5, 36, 11, 17);
				penDashedLine.DashStyle = DashStyle.Dot;
				g.DrawLine(penDashedLine, 15, 37, 15, 52);
				g.FillPolygon(brushTriangle, new Point[] { new Point(19, 44), new Point(23, 40), new Point(23, 48), new Point(19, 44) });
				if (highLight) {
					g.DrawLine(penBorder, 0, 29, 23, 29);
					g.DrawLine(penBorder, 0, 57, 23, 57);
					g.DrawLine(penBorder, 0, 29, 0, 57);
				}
			}
			// With a centre target, the rectangle ends at x = 29, the edge of the backdrop's
			// centre square; without one, it is Indent (32) wide.
			if (leftDropRect.IsEmpty) {
				if (center) {
					leftDropRect = new Rectangle(0, 29, 29, 29);
				} else {
					leftDropRect = new Rectangle(0, 29, Indent, 29);
				}
			}
		}

		/// <summary>
		/// Mirror of DrawLeft2 for the right side: gradients run at 180 degrees, the translucent
		/// half, dotted line and triangle sit on the right and point right, and the highlight
		/// traces the right arm's outer edges.
		/// </summary>
		private void DrawRight2(Graphics g, Color activeColor, Color inactiveColor, bool highLight) {
			Color colorFill = ControlPaint.Dark(activeColor);
			Color colorGradientLight = Color.FromArgb(190, 190, 190);
			Color colorGradientDark = Color.FromArgb(218, 218, 218);
			using (Pen penBorder = new Pen(colorFill))
			using (Pen penDashedLine = new Pen(colorFill))
			using (Pen penInnerShadow = new Pen(colorGradientLight))
			using (Pen penOuterShadow = new Pen(colorGradientDark))
			using (LinearGradientBrush brushTab = new LinearGradientBrush(new Rectangle(60, 33, 23, 1), ControlPaint.LightLight(inactiveColor), activeColor, 0.0f))
			using (LinearGradientBrush brushTabTop = new LinearGradientBrush(new Rectangle(60, 34, 23, 1), ControlPaint.Light(activeColor), activeColor, 0.0f))
			using (LinearGradientBrush brushTabBottom = new LinearGradientBrush(new Rectangle(71, 35, 11, 1), Color.FromArgb(160, inactiveColor), Color.FromArgb(64, inactiveColor), 180.0f))
			using (LinearGradientBrush brushTriangle = new LinearGradientBrush(new Rectangle(68, 40, 5, 8), colorFill, Color.FromArgb(175, colorFill), 180.0f)) {
				// draw the tab
				g.DrawLine(penBorder, 60, 33, 60, 53);
				g.DrawLine(penBorder, 83, 33, 83, 53);
				g.DrawLine(penBorder, 60, 53, 83, 53);
				g.DrawLine(penBorder, 60, 33, 83, 33);
				g.DrawLine(penInnerShadow, 61, 54, 84, 54);
				g.DrawLine(penInnerShadow, 84, 34, 84, 54);
				g.DrawLine(penOuterShadow, 62, 55, 85, 55);
				g.DrawLine(penOuterShadow, 85, 35, 85, 55);
				// fill the background
				g.FillRectangle(brushTab, 61, 34, 22, 1);
				g.FillRectangle(brushTabTop, 61, 35, 22, 1);
				g.FillRectangle(SystemBrushes.Window, 61, 36, 22, 17);
				// fill the tabs
				g.FillRectangle(brushTabBottom, 72, 36, 11, 17);
				penDashedLine.DashStyle = DashStyle.Dot;
				g.DrawLine(penDashedLine, 72, 37, 72, 52);
				g.FillPolygon(brushTriangle, new Point[] { new Point(69, 44), new Point(65, 40), new Point(65, 48), new Point(69, 44) });
				if (highLight) {
					g.DrawLine(penBorder, 87, 29, 63, 29);
					g.DrawLine(penBorder, 87, 57, 63, 57);
					g.DrawLine(penBorder, 87, 29, 87, 57);
				}
			}
			// With a centre target the rectangle starts at x = 59; otherwise it covers 56..88.
			if (rightDropRect.IsEmpty) {
				if (center) {
					rightDropRect = new Rectangle(59, 29, 29, 29);
				} else {
					rightDropRect = new Rectangle(56, 29, Indent, 29);
				}
			}
		}

		/// <summary>
		/// Top icon: a window outline at 33..53 by 4..27, a translucent strip at the top above a
		/// horizontal dotted line, and an upward triangle. The highlight traces the top arm's outer
		/// edges.
		/// </summary>
		private void DrawTop2(Graphics g, Color activeColor, Color inactiveColor, bool highLight) {
			Color colorFill = ControlPaint.Dark(activeColor);
			Color colorGradientLight = Color.FromArgb(190, 190, 190);
			Color colorGradientDark = Color.FromArgb(218, 218, 218);
			using (Pen penBorder = new Pen(colorFill))
			using (Pen penDashedLine = new Pen(colorFill))
			using (Pen penInnerShadow = new Pen(colorGradientLight))
			using (Pen penOuterShadow = new Pen(colorGradientDark))
			using (LinearGradientBrush brushTab = new LinearGradientBrush(new Rectangle(33, 5, WindowIndent, 1), ControlPaint.LightLight(inactiveColor), activeColor, 0.0f))
			using (LinearGradientBrush brushTabTop = new LinearGradientBrush(new Rectangle(33, 6, WindowIndent, 1), ControlPaint.Light(activeColor), activeColor, 0.0f))
			using (LinearGradientBrush brushTabBottom = new LinearGradientBrush(new Rectangle(34, 6, 19, GripPadding), Color.FromArgb(160, inactiveColor), Color.FromArgb(64, inactiveColor), 90.0f))
			using (LinearGradientBrush brushTriangle = new LinearGradientBrush(new Rectangle(39, 40, 8, 4), colorFill, Color.FromArgb(175, colorFill), 90.0f)) {
				// draw the tab
				g.DrawLine(penBorder, 33, 4, 53, 4);
				g.DrawLine(penBorder, 53, 4, 53, 27);
				g.DrawLine(penBorder, 53, 27, 33, 27);
				g.DrawLine(penBorder, 33, 27, 33, 4);
				g.DrawLine(penInnerShadow, 34, 28, 54, 28);
				g.DrawLine(penInnerShadow, 54, 5, 54, 28);
				g.DrawLine(penOuterShadow, 35, 29, 55, 29);
				g.DrawLine(penOuterShadow, 55, 6, 55, 29);
				// fill the background
				g.FillRectangle(brushTab, 34, 5, 19, 1);
				g.FillRectangle(brushTabTop, 34, 6, 19, 1);
				g.FillRectangle(SystemBrushes.Window, 34, 7, 19, WindowIndent);
				// fill the tabs
				g.FillRectangle(brushTabBottom, 34, 7, 19, 9);
				penDashedLine.DashStyle = DashStyle.Dot;
				g.DrawLine(penDashedLine, 35, 15, 53, 15);
				g.FillPolygon(brushTriangle, new Point[] { new Point(43, 18), new Point(47, 23), new Point(39, 23), new Point(43, 18) });
				if (highLight) {
					g.DrawLine(penBorder, 29, 0, 29, 23);
					g.DrawLine(penBorder, 57, 0, 57, 23);
					g.DrawLine(penBorder, 29, 0, 57, 0);
				}
			}
			// Same sizing rule as the left target, with Indent as the height when there is no
			// centre target.
			if (topDropRect.IsEmpty) {
				if (center) {
					topDropRect = new Rectangle(29, 0, 29, 29);
				} else {
					topDropRect = new Rectangle(29, 0, 29, Indent);
				}
			}
		}

		/// <summary>
		/// Bottom icon: an outline at 33..53 by 60..83, a translucent strip at the bottom below a
		/// dotted line at y = 73, and a downward triangle.
		/// </summary>
		private void DrawBottom2(Graphics g, Color activeColor, Color inactiveColor, bool highLight) {
			Color colorFill = ControlPaint.Dark(activeColor);
			Color colorGradientLight = Color.FromArgb(190, 190, 190);
			Color colorGradientDark = Color.FromArgb(218, 218, 218);
			using (Pen penBorder = new Pen(colorFill))
			using (Pen penDashedLine = new Pen(colorFill))
			using (Pen penInnerShadow = new Pen(colorGradientLight))
			using (Pen penOuterShadow = new Pen(colorGradientDark))
			using (LinearGradientBrush brushTab = new LinearGradientBrush(new Rectangle(33, 61, WindowIndent, 1), ControlPaint.LightLight(inactiveColor), activeColor, 0.0f))
			using (LinearGradientBrush brushTabTop = new LinearGradientBrush(new Rectangle(33, 62, WindowIndent, 1), ControlPaint.Light(activeColor), activeColor, 0.0f))
			using (LinearGradientBrush brushTabBottom = new LinearGradientBrush(new Rectangle(34, 72, 19, 11), Color.FromArgb(160, inactiveColor), Color.FromArgb(64, inactiveColor), 270.0f))
			using (LinearGradientBrush brushTriangle = new LinearGradientBrush(new Rectangle(39, 66, 8, 4), colorFill, Color.FromArgb(175, colorFill), 270.0f)) {
				// draw the tab
				g.DrawLine(penBorder, 33, 60, 53, 60);
				g.DrawLine(penBorder, 53, 60, 53, 83);
				g.DrawLine(penBorder, 53, 83, 33, 83);
				g.DrawLine(penBorder, 33, 83, 33, 60);
				g.DrawLine(penInnerShadow, 34, 84, 54, 84);
				g.DrawLine(penInnerShadow, 54, 61, 54, 84);
				g.DrawLine(penOuterShadow, 35, 85, 55, 85);
				g.DrawLine(penOuterShadow, 55, 61, 55, 85);
				// fill the background
				g.FillRectangle(brushTab, 34, 61, 19, 1);
				g.FillRectangle(brushTabTop, 34, 62, 19, 1);
				g.FillRectangle(SystemBrushes.Window, 34, 63, 19, WindowIndent);
				// fill the tabs
				g.FillRectangle(brushTabBottom, 34, 73, 19, GripPadding);
				penDashedLine.DashStyle = DashStyle.Dot;
				g.DrawLine(penDashedLine, 35, 73, 53, 73);
				g.FillPolygon(brushTriangle, new Point[] { new Point(43, 71), new Point(47, 67), new Point(40, 67), new Point(43, 71) });
				if (highLight) {
					g.DrawLine(penBorder, 29, 63, 29, 87);
					g.DrawLine(penBorder, 57, 63, 57, 87);
					g.DrawLine(penBorder, 29, 87, 57, 87);
				}
			}
			// Without a centre target the rectangle covers 56..87, the same area as the
			// bottom-only backdrop rectangle.
			if (bottomDropRect.IsEmpty) {
				if (center) {
					bottomDropRect = new Rectangle(29, 59, 29, 29);
				} else {
					bottomDropRect = new Rectangle(29, 56, 29, 31);
				}
			}
		}

		/// <summary>
		/// Large-mode centre icon: a window outline with small tab shapes along its lower edge, a
		/// translucent body, dotted inner lines and a two-line shadow. When highlighted, the four
		/// diagonal corner cuts of the backdrop's centre square are traced.
		/// </summary>
		private void DrawCenter2(Graphics g, Color activeColor, Color inactiveColor, bool highLight) {
			Color colorFill = ControlPaint.Dark(activeColor);
			Color colorGradientLight = Color.FromArgb(190, 190, 190);
			Color colorGradientDark = Color.FromArgb(218, 218, 218);
			using (Pen penBorder = new Pen(colorFill))
			using (Pen penDashedLine = new Pen(colorFill))
			using (Pen penInnerShadow = new Pen(colorGradientLight))
			using (Pen penOuterShadow = new Pen(colorGradientDark)) {
				using (LinearGradientBrush brushTab = new LinearGradientBrush(new Rectangle(Indent, 34, 21, 1), ControlPaint.LightLight(inactiveColor), activeColor, 0.0f))
				using (LinearGradientBrush brushTabTop = new LinearGradientBrush(new Rectangle(Indent, 35, 21, 1), ControlPaint.Light(activeColor), activeColor, 0.0f)) {
					// draw the outline
					g.DrawLine(penBorder, 32, 32, 54, 32);
					g.DrawLine(penBorder, 32, 32, 32, 53);
					g.DrawLine(penBorder, 32, 53, 33, 54);
					g.DrawLine(penBorder, 33, 54, 41, 54);
					g.DrawLine(penBorder, 41, 54, 42, 52);
					g.DrawLine(penBorder, 42, 52, 42, 50);
					g.DrawLine(penBorder, 42, 50, 54, 50);
					g.DrawLine(penBorder, 54, 32, 54, 53);
					g.DrawLine(penBorder, 54, 53, 53, 54);
					g.DrawLine(penBorder, 53, 54, 49, 54);
					g.DrawLine(penBorder, 49, 54, 48, 53);
					g.DrawLine(penBorder, 48, 53, 48, 50);
					g.DrawLine(penBorder, 48, 53, 47, 54);
					g.DrawLine(penBorder, 47, 54, 43, 54);
					g.DrawLine(penBorder, 43, 54, 42, 53);
					// fill the background
					g.FillRectangle(brushTab, 33, 33, 21, 1);
					g.FillRectangle(brushTabTop, 33, 34, 21, 1);
					g.FillRectangle(SystemBrushes.Window, 33, 35, 21, 15);
					g.FillRectangle(SystemBrushes.Window, 33, 50, 9, 3);
					g.FillRectangle(SystemBrushes.Window, 33, 53, 9, 1);
					g.FillRectangle(SystemBrushes.Window, 43, 51, 5, 3);
					g.FillRectangle(SystemBrushes.Window, 49, 51, 5, 3);
					// fill the tabs
					using (SolidBrush brush = new SolidBrush(Color.FromArgb(64, inactiveColor))) {
						g.FillRectangle(brush, 34, 36, 19, 13);
						g.FillRectangle(brush, 34, 49, 7, 3);
						g.FillRectangle(brush, 35, 52, 5, 1);
					}
					// draw the text bars
					penDashedLine.DashStyle = DashStyle.Dot;
					g.DrawLine(penDashedLine, 34, 37, 34, 52);
					g.DrawLine(penDashedLine, 35, 52, 40, 52);
					g.DrawLine(penDashedLine, 40, 51, 40, 49);
					g.DrawLine(penDashedLine, 40, 51, 40, 48);
					g.DrawLine(penDashedLine, 41, 48, 53, 48);
					g.DrawLine(penDashedLine, 52, 47, 52, 36);
					g.DrawLine(penDashedLine, 35, 36, 52, 36);
					// draw the shadow
					g.DrawLine(penInnerShadow, 55, 33, 55, 53);
					g.DrawLine(penOuterShadow, 56, 34, 56, 53);
					g.DrawLine(penInnerShadow, 33, 55, 53, 55);
					g.DrawLine(penInnerShadow, 53, 55, 55, 53);
					g.DrawLine(penOuterShadow, 34, 56, 53, 56);
					g.DrawLine(penOuterShadow, 53, 56, 56, 53);
				}
				if (highLight) {
					g.DrawLine(penBorder, 23, 29, 29, 23);
					g.DrawLine(penBorder, 57, 23, 63, 29);
					g.DrawLine(penBorder, 63, 57, 57, 63);
					g.DrawLine(penBorder, 23, 57, 29, 63);
				}
			}
			// Matches the backdrop's centre square, 23..63 on both axes.
			if (centerDropRect.IsEmpty) {
				centerDropRect = new Rectangle(23, 23, 40, 40);
			}
		}

		/// <summary>
		/// Small-mode centre target: a bevelled circle of diameter Indent at (x, y), with the
		/// centre glyph inset by 9 pixels. Called with (34, 36), the circle spans 34..66 by 36..68
		/// and the glyph starts at (43, 45).
		/// </summary>
		private void DrawCenter(Graphics g, Color baseColor, int x, int y, Color textColor) {
			// The glyph fill is textColor at alpha 128, and the glyph outline is always white; the
			// brush is disposed after drawing.
			using (SolidBrush brushFill = new SolidBrush(Color.FromArgb(128, textColor))) {
				DrawCircle(g, baseColor, x, y, Indent, Indent);
				DrawCenterIcon(g, Pens.White, brushFill, x + 9, y + 9);
			}
		}

		/// <summary>
		/// Small-mode left target: a bevelled shape InnerRadius (42) pixels square at (x, y), plus
		/// a glyph offset by OuterRectWidth less one pixel horizontally. From DrawDrag's (0, 31),
		/// the glyph starts at (13, 45).
		/// </summary>
		private void DrawLeft(Graphics g, Color baseColor, int x, int y, Color textColor) {
			using (SolidBrush brushFill = new SolidBrush(Color.FromArgb(128, textColor))) {
				DrawLeftShape(g, baseColor, x, y, InnerRadius, InnerRadius);
				DrawLeftArrow(g, Pens.White, brushFill, x - 1 + OuterRectWidth, y + OuterRectWidth);
			}
		}

		/// <summary>
		/// Same as DrawLeft for the right side, but the glyph is shifted 3 pixels right, so from
		/// (58, 31) it starts at (75, 45).
		/// </summary>
		private void DrawRight(Graphics g, Color baseColor, int x, int y, Color textColor) {
			using (SolidBrush brushFill = new SolidBrush(Color.FromArgb(128, textColor))) {
				DrawRightShape(g, baseColor, x, y, InnerRadius, InnerRadius);
				DrawRightArrow(g, Pens.White, brushFill, x + 3 + OuterRectWidth, y + OuterRectWidth);
			}
		}

		/// <summary>
		/// The top glyph sits OuterRectWidth in on both axes, so from (29, 0) it starts at (43,
		/// 14).
		/// </summary>
		private void DrawTop(Graphics g, Color baseColor, int x, int y, Color textColor) {
			using (SolidBrush brushFill = new SolidBrush(Color.FromArgb(128, textColor))) {
				DrawTopShape(g, baseColor, x, y, InnerRadius, InnerRadius);
				DrawTopArrow(g, Pens.White, brushFill, x + OuterRectWidth, y + OuterRectWidth);
			}
		}

		/// <summary>
		/// The bottom glyph is shifted 2 pixels further down, so from (29, 62) it starts at (43,
		/// 78).
		/// </summary>
		private void DrawBottom(Graphics g, Color baseColor, int x, int y, Color textColor) {
			using (SolidBrush brushFill = new SolidBrush(Color.FromArgb(128, textColor))) {
				DrawBottomShape(g, baseColor, x, y, InnerRadius, InnerRadius);
				DrawBottomArrow(g, Pens.White, brushFill, x + OuterRectWidth, y + 2 + OuterRectWidth);
			}
		}

		/// <summary>
		/// The outer ring fades from a lighter to a darker shade of baseColor, and a solid baseColor disc inset
		/// by 3 pixels sits on top. This gives a bevelled look.
		/// </summary>
		private void DrawCircle(Graphics g, Color baseColor, int x, int y, int width, int height) {
			// The light and dark shades clamp each channel: a channel of 240 gives a light value
			// of min(255, 275) = 255, and a channel of 20 gives a dark value of max(0, -15) = 0.
			// Both shades are fully opaque whatever baseColor's alpha is.
			Color colorLight = Color.FromArgb(System.Math.Min(255, baseColor.R + ColorShift), System.Math.Min(255, baseColor.G + ColorShift), System.Math.Min(255, baseColor.B + ColorShift));
			Color colorDark = Color.FromArgb(System.Math.Max(0, baseColor.R - ColorShift), System.Math.Max(0, baseColor.G - ColorShift), System.Math.Max(0, baseColor.B - ColorShift));
			using (LinearGradientBrush ringBrush = new LinearGradientBrush(new Rectangle(x, y, width, height), colorLight, colorDark, 45.0f)) {
				g.FillEllipse(ringBrush, x, y, width, height);
			}
			using (SolidBrush discBrush = new SolidBrush(baseColor)) {
				g.FillEllipse(discBrush, x + 3, y + 3, width - 6, height - 6);
			}
			using (Pen penBorder = new Pen(baseColor)) {
				g.DrawEllipse(penBorder, x, y, width, height);
			}

			// Set on the first paint only, and padded by 12 pixels on every side, so the hit area
			// is larger than the circle. For the 32-pixel circle at (34, 36) it is (22, 24, 56,
			// 56).
			if (centerDropRect.IsEmpty) {
				centerDropRect = new Rectangle(x - 12,
					y - 12,
					width + 24,
					height + 24);
			}
		}

		/// <summary>
		/// Small-mode left shape, pointed at its left end. The outline runs from the left point to
		/// the top middle, down towards the right, along a curved edge facing the centre, and back
		/// through the bottom middle. The shape is filled, given bevel strips and outlined, and its
		/// bounds become leftDropRect on the first paint.
		/// </summary>
		private void DrawLeftShape(Graphics g, Color baseColor, int x, int y, int width, int height) {
			Color colorLight = Color.FromArgb(System.Math.Min(255, baseColor.R + ColorShift), System.Math.Min(255, baseColor.G + ColorShift), System.Math.Min(255, baseColor.B + ColorShift));
			Color colorDark = Color.FromArgb(System.Math.Max(0, baseColor.R - ColorShift), System.Math.Max(0, baseColor.G - ColorShift), System.Math.Max(0, baseColor.B - ColorShift));
			// For the 42-pixel size both halves are 21, so from (0, 31) the left point is at (0,
			// 52..53) and the top point at (21, 31).
			int halfHeight = height / 2;
			int halfWidth = width / 2;

			using (GraphicsPath path = new GraphicsPath()) {
				path.AddLine(x, y + halfHeight + 1, x, y + halfHeight);
				path.AddLine(x, y + halfHeight, x + halfWidth, y);
				path.AddLine(x + halfWidth, y, x + width - GripPadding, y + halfHeight - GripPadding);
				// The arc's box is InnerRadius square and starts 12 pixels left of the right edge.
				// It is swept from -155 to -207 degrees, and the path joins it to the straight
				// segments before and after it.
				path.AddArc(x + width - 12, y, InnerRadius, InnerRadius, -155.0f, -52.0f);
				path.AddLine(x + width - GripPadding, y + halfHeight + 1 + GripPadding, x + halfWidth, y + height + 1);
				path.AddLine(x + halfWidth, y + height + 1, x, y + halfHeight + 1);

				using (SolidBrush brush = new SolidBrush(baseColor)) {
					g.FillPath(brush, path);
				}
				// The bevel brushes cover only 4- or 5-pixel squares, so their tiled gradients
				// repeat along the strips. The light strip follows the upper-left edges and the
				// dark strip the lower-right edges.
				using (LinearGradientBrush lightBevelBrush = new LinearGradientBrush(new Rectangle(x - 1, y - 1, 4, 4), colorLight, baseColor, 45.0f))
				using (LinearGradientBrush darkBevelBrush = new LinearGradientBrush(new Rectangle(x + width + 1, y + height + 1, 5, 5), baseColor, colorDark, 45.0f))
				using (GraphicsPath lightBevelPath = new GraphicsPath())
				using (GraphicsPath darkBevelPath = new GraphicsPath()) {
					lightBevelPath.AddLine(x, y + halfHeight + 1, x, y + halfHeight);
					lightBevelPath.AddLine(x, y + halfHeight, x + halfWidth, y);
					lightBevelPath.AddLine(x + halfWidth, y, x + halfWidth + 3, y + 4);
					lightBevelPath.AddLine(x + halfWidth + 4, y + 4, x + 4, y + halfHeight + 4);

					darkBevelPath.AddLine(x + halfWidth, y + height, x + width - GripPadding, y + halfHeight + 1 + GripPadding);
					darkBevelPath.AddLine(x + width - GripPadding, y + halfHeight + 1 + GripPadding, x + width - GripPadding - 2, y + halfHeight + 1 + GripPadding - 6);
					darkBevelPath.AddLine(x + width - GripPadding - 2, y + halfHeight + 1 + GripPadding - 6, x + halfWidth - 4, y + height - 3);
					darkBevelPath.AddLine(x + halfWidth - 4, y + height - 3, x + halfWidth, y + height);

					g.FillPath(lightBevelBrush, lightBevelPath);
					g.FillPath(darkBevelBrush, darkBevelPath);
				}

				// Outlines the filled path in the same base colour, after the bevels.
				DrawPath(g, baseColor, path);
				// The bounds are truncated to whole pixels and kept from the first paint onward.
				if (leftDropRect.IsEmpty) {
					RectangleF rectf = path.GetBounds();
					leftDropRect = new Rectangle((int)rectf.Left, (int)rectf.Top, (int)rectf.Width, (int)rectf.Height);
				}
			}
		}

		/// <summary>
		/// Mirror of DrawLeftShape with the point at the right end; the arc's box starts 30 pixels
		/// left of x and is swept from -27 to 25 degrees.
		/// </summary>
		private void DrawRightShape(Graphics g, Color baseColor, int x, int y, int width, int height) {
			Color colorLight = Color.FromArgb(System.Math.Min(255, baseColor.R + ColorShift), System.Math.Min(255, baseColor.G + ColorShift), System.Math.Min(255, baseColor.B + ColorShift));
			Color colorDark = Color.FromArgb(System.Math.Max(0, baseColor.R - ColorShift), System.Math.Max(0, baseColor.G - ColorShift), System.Math.Max(0, baseColor.B - ColorShift));
			int halfHeight = height / 2;
			int halfWidth = width / 2;

			using (GraphicsPath path = new GraphicsPath()) {
				path.AddLine(x + width, y + halfHeight + 1, x + width, y + halfHeight);
				path.AddLine(x + width, y + halfHeight, x + width - halfWidth, y);
				path.AddLine(x + width - halfWidth, y, x + GripPadding, y + halfHeight - GripPadding);
				path.AddArc(x + 12 - InnerRadius, y, InnerRadius, InnerRadius, -27.0f, 52.0f);
				path.AddLine(x + GripPadding, y + halfHeight + 1 + GripPadding, x + width - halfWidth, y + height);
				path.AddLine(x + width - halfWidth, y + height + 1, x + width, y + halfHeight + 1);

				using (SolidBrush brush = new SolidBrush(baseColor)) {
					g.FillPath(brush, path);
				}
				using (LinearGradientBrush lightBevelBrush = new LinearGradientBrush(new Rectangle(x - 1, y - 1, 4, 4), colorLight, baseColor, 45.0f))
				using (LinearGradientBrush darkBevelBrush = new LinearGradientBrush(new Rectangle(x + width + 1, y + height + 1, 5, 5), baseColor, colorDark, 45.0f))
				using (GraphicsPath lightBevelPath = new GraphicsPath())
				using (GraphicsPath darkBevelPath = new GraphicsPath()) {
					lightBevelPath.AddLine(x + GripPadding, y + halfHeight - GripPadding, x + width - halfWidth, y);
					lightBevelPath.AddLine(x + width - halfWidth, y, x + width - halfWidth + 4, y + 4);
					lightBevelPath.AddLine(x + width - halfWidth + 4, y + 4, x + GripPadding + 3, y + halfHeight - GripPadding + 4);
					lightBevelPath.AddLine(x + GripPadding + 3, y + halfHeight - GripPadding + 4, x + GripPadding, y + halfHeight - GripPadding);

					darkBevelPath.AddLine(x + width - halfWidth, y + height, x + width, y + halfHeight + 1);
					darkBevelPath.AddLine(x + width, y + halfHeight + 1, x + width - 4, y + halfHeight - 3);
					darkBevelPath.AddLine(x + width - 4, y + halfHeight - 3, x + width - halfWidth - 4, y + height - 4);
					darkBevelPath.AddLine(x + width - halfWidth - 4, y + height - 4, x + width - halfWidth, y + height);

					g.FillPath(lightBevelBrush, lightBevelPath);
					g.FillPath(darkBevelBrush, darkBevelPath);
				}
				DrawPath(g, baseColor, path);
				if (rightDropRect.IsEmpty) {
					RectangleF rectf = path.GetBounds();
					rightDropRect = new Rectangle((int)rectf.Left, (int)rectf.Top, (int)rectf.Width, (int)rectf.Height);
				}
			}
		}

		/// <summary>
		/// Top shape, pointed at the top, with straight sides running down to a curved lower edge
		/// whose arc sweeps from -65 to -117 degrees. Its light bevel uses the same line layout as
		/// the left shape's.
		/// </summary>
		private void DrawTopShape(Graphics g, Color baseColor, int x, int y, int width, int height) {
			Color colorLight = Color.FromArgb(System.Math.Min(255, baseColor.R + ColorShift), System.Math.Min(255, baseColor.G + ColorShift), System.Math.Min(255, baseColor.B + ColorShift));
			Color colorDark = Color.FromArgb(System.Math.Max(0, baseColor.R - ColorShift), System.Math.Max(0, baseColor.G - ColorShift), System.Math.Max(0, baseColor.B - ColorShift));
			int halfHeight = height / 2;
			int halfWidth = width / 2;

			using (GraphicsPath path = new GraphicsPath()) {
				path.AddLine(x + halfWidth - 1, y + 1, x + halfWidth, y + 1);
				path.AddLine(x + halfWidth + 1, y + 1, x + width, y + halfHeight);
				path.AddLine(x + width, y + halfHeight, x + width - GripPadding, y + height - GripPadding);
				path.AddArc(x, y + height - GripPadding, InnerRadius, InnerRadius, -65.0f, -52.0f);
				path.AddLine(x + GripPadding, y + height - GripPadding, x, y + halfHeight);
				path.AddLine(x, y + halfHeight, x + halfWidth - 1, y + 1);

				using (SolidBrush brush = new SolidBrush(baseColor)) {
					g.FillPath(brush, path);
				}
				using (LinearGradientBrush lightBevelBrush = new LinearGradientBrush(new Rectangle(x - 1, y - 1, 4, 4), colorLight, baseColor, 45.0f))
				using (LinearGradientBrush darkBevelBrush = new LinearGradientBrush(new Rectangle(x + width + 1, y + height + 1, 5, 5), baseColor, colorDark, 45.0f))
				using (GraphicsPath lightBevelPath = new GraphicsPath())
				using (GraphicsPath darkBevelPath = new GraphicsPath()) {
					lightBevelPath.AddLine(x, y + halfHeight + 1, x, y + halfHeight);
					lightBevelPath.AddLine(x, y + halfHeight, x + halfWidth, y);
					lightBevelPath.AddLine(x + halfWidth, y, x + halfWidth + 3, y + 4);
					lightBevelPath.AddLine(x + halfWidth + 4, y + 4, x + 4, y + halfHeight + 4);

					darkBevelPath.AddLine(x + width, y + halfHeight, x + width - GripPadding - 3, y + height - GripPadding + 3);
					darkBevelPath.AddLine(x + width - GripPadding - 3, y + height - GripPadding + 3, x + width - GripPadding - 7, y + height - GripPadding - 1);
					darkBevelPath.AddLine(x + width - GripPadding - 7, y + height - GripPadding - 1, x + width - 4, y + halfHeight - 4);
					darkBevelPath.AddLine(x + width - 4, y + halfHeight - 4, x + width, y + halfHeight);

					g.FillPath(lightBevelBrush, lightBevelPath);
					g.FillPath(darkBevelBrush, darkBevelPath);
				}
				DrawPath(g, baseColor, path);
				if (topDropRect.IsEmpty) {
					RectangleF rectf = path.GetBounds();
					topDropRect = new Rectangle((int)rectf.Left, (int)rectf.Top, (int)rectf.Width, (int)rectf.Height);
				}
			}
		}

		/// <summary>
		/// Bottom shape, pointed at the bottom. Its arc box sits above the shape, InnerRadius minus
		/// GripPadding up from y, and is swept from 65 to 117 degrees to form the curved upper
		/// edge.
		/// </summary>
		private void DrawBottomShape(Graphics g, Color baseColor, int x, int y, int width, int height) {
			Color colorLight = Color.FromArgb(System.Math.Min(255, baseColor.R + ColorShift), System.Math.Min(255, baseColor.G + ColorShift), System.Math.Min(255, baseColor.B + ColorShift));
			Color colorDark = Color.FromArgb(System.Math.Max(0, baseColor.R - ColorShift), System.Math.Max(0, baseColor.G - ColorShift), System.Math.Max(0, baseColor.B - ColorShift));
			int halfHeight = height / 2;
			int halfWidth = width / 2;

			using (GraphicsPath path = new GraphicsPath()) {
				path.AddLine(x + halfWidth - 1, y + height - 1, x + halfWidth, y + height - 1);
				path.AddLine(x + halfWidth + 1, y + height - 1, x + width, y + height - halfHeight);
				path.AddLine(x + width, y + height - halfHeight, x + width - GripPadding, y + GripPadding);
				path.AddArc(x + 1, y - InnerRadius + GripPadding, InnerRadius, InnerRadius, 65.0f, 52.0f);
				path.AddLine(x + GripPadding, y + GripPadding, x, y + height - halfHeight);
				path.AddLine(x, y + height - halfHeight, x + halfWidth - 1, y + height - 1);

				using (SolidBrush brush = new SolidBrush(baseColor)) {
					g.FillPath(brush, path);
				}
				using (LinearGradientBrush lightBevelBrush = new LinearGradientBrush(new Rectangle(x - 1, y - 1, 4, 4), colorLight, baseColor, 45.0f))
				using (LinearGradientBrush darkBevelBrush = new LinearGradientBrush(new Rectangle(x + width, y + height, 5, 5), baseColor, colorDark, 45.0f))
				using (GraphicsPath lightBevelPath = new GraphicsPath())
				using (GraphicsPath darkBevelPath = new GraphicsPath()) {
					lightBevelPath.AddLine(x, y + height - halfHeight, x + GripPadding + 3, y + GripPadding - 1);
					lightBevelPath.AddLine(x + GripPadding + 3, y + GripPadding - 1, x + GripPadding + 7, y + GripPadding + 2);
					lightBevelPath.AddLine(x + GripPadding + 7, y + GripPadding + 2, x + 4, y + height - halfHeight + 4);
					lightBevelPath.AddLine(x + 4, y + height - halfHeight + 4, x, y + height - halfHeight);

					darkBevelPath.AddLine(x + halfWidth, y + height - 1, x + width, y + height - halfHeight);
					darkBevelPath.AddLine(x + width, y + height - halfHeight, x + width - 4, y + height - halfHeight - 4);
					darkBevelPath.AddLine(x + width - 4, y + height - halfHeight - 4, x + halfWidth - 4, y + height - 4);
					darkBevelPath.AddLine(x + halfWidth - 4, y + height - 4, x + halfWidth, y + height - 1);

					g.FillPath(lightBevelBrush, lightBevelPath);
					g.FillPath(darkBevelBrush, darkBevelPath);
				}
				DrawPath(g, baseColor, path);
				if (bottomDropRect.IsEmpty) {
					RectangleF rectf = path.GetBounds();
					bottomDropRect = new Rectangle((int)rectf.Left, (int)rectf.Top, (int)rectf.Width, (int)rectf.Height);
				}
			}
		}

		/// <summary>
		/// Left glyph: a 12 x 14 window outline with a 4-pixel strip on its left filled by the
		/// translucent brush, and a few short lines in the remaining area.
		/// </summary>
		private void DrawLeftArrow(Graphics g, Pen penBorder, Brush brushFill, int x, int y) {
			g.DrawRectangle(penBorder, x, y, 12, OuterRectWidth);
			g.DrawRectangle(penBorder, x, y, 4, OuterRectWidth);
			g.FillRectangle(brushFill, x + 1, y + 1, 3, 13);

			g.DrawLine(penBorder, x + 6, y + 5 + 2, x + 6 + 4, y + 5 + 2);
			g.DrawLine(penBorder, x + 6 + 1, y + 5 + 1, x + 6 + 2, y + 5 + 1);
			g.DrawLine(penBorder, x + 6 + 1, y + 5 + 3, x + 6 + 2, y + 5 + 3);
			g.DrawLine(penBorder, x + 6 + 2, y + 5, x + 6 + 2, y + 5 + 4);
		}

		/// <summary>
		/// Mirror of the left glyph, with the filled strip on the right starting at x + 8.
		/// </summary>
		private void DrawRightArrow(Graphics g, Pen penBorder, Brush brushFill, int x, int y) {
			g.DrawRectangle(penBorder, x, y, 12, OuterRectWidth);
			g.DrawRectangle(penBorder, x + 12 - 4, y, 4, OuterRectWidth);
			g.FillRectangle(brushFill, x + 12 - 4 + 1, y + 1, 3, 13);
			g.DrawLine(penBorder, x + 12 - 6, y + 5 + 2, (x + 12 - 6) - 4, y + 5 + 2);
			g.DrawLine(penBorder, x + 12 - 6 - 1, y + 5 + 1, x + 12 - 6 - 2, y + 5 + 1);
			g.DrawLine(penBorder, x + 12 - 6 - 1, y + 5 + 3, x + 12 - 6 - 2, y + 5 + 3);
			g.DrawLine(penBorder, x + 12 - 6 - 2, y + 5, x + 12 - 6 - 2, y + 5 + 4);
		}

		/// <summary>
		/// Top glyph: the window outline turned on its side (14 wide, 12 tall), with the filled
		/// strip along the top.
		/// </summary>
		private void DrawTopArrow(Graphics g, Pen penBorder, Brush brushFill, int x, int y) {
			g.DrawRectangle(penBorder, x, y, OuterRectWidth, 12);
			g.DrawRectangle(penBorder, x, y, OuterRectWidth, 4);
			g.FillRectangle(brushFill, x + 1, y + 1, 13, 3);

			g.DrawLine(penBorder, x + 5 + 2, y + 6, x + 5 + 2, y + 6 + 4);
			g.DrawLine(penBorder, x + 5 + 1, y + 6 + 1, x + 5 + 1, y + 6 + 2);
			g.DrawLine(penBorder, x + 5 + 3, y + 6 + 1, x + 5 + 3, y + 6 + 2);
			g.DrawLine(penBorder, x + 5, y + 6 + 2, x + 5 + 4, y + 6 + 2);
		}

		/// <summary>
		/// Bottom glyph: like the top glyph, but with the filled strip along the bottom starting at
		/// y + 8.
		/// </summary>
		private void DrawBottomArrow(Graphics g, Pen penBorder, Brush brushFill, int x, int y) {
			g.DrawRectangle(penBorder, x, y, OuterRectWidth, 12);
			g.DrawRectangle(penBorder, x, (y + 12) - 4, OuterRectWidth, 4);
			g.FillRectangle(brushFill, x + 1, (y + 12) - 4 + 1, 13, 3);

			g.DrawLine(penBorder, x + 5 + 2, (y + 12) - 6, x + 5 + 2, (y + 12 - 6) - 4);
			g.DrawLine(penBorder, x + 5 + 1, (y + 12) - 6 - 1, x + 5 + 1, (y + 12) - 6 - 2);
			g.DrawLine(penBorder, x + 5 + 3, (y + 12) - 6 - 1, x + 5 + 3, (y + 12) - 6 - 2);
			g.DrawLine(penBorder, x + 5, (y + 12) - 6 - 2, x + 5 + 4, (y + 12) - 6 - 2);
		}

		private void DrawCenterIcon(Graphics g, Pen penBorder, Brush brushFill, int x, int y) {
			g.DrawLine(penBorder, x, y, x, y + OuterRectWidth - 1);
			g.DrawLine(penBorder, x, y + OuterRectWidth - 1, x + 1, y + OuterRectWidth);
			g.DrawLine(penBorder, x + 1, y + OuterRectWidth, x + 7 - 1, y + OuterRectWidth);
			g.DrawLine(penBorder, x + 7 - 1, y + OuterRectWidth, x + 7, y + OuterRectWidth - 1);
			g.DrawLine(penBorder, x + 7, y + OuterRectWidth - 1, x + 7 + 1, y + OuterRectWidth);
			g.DrawLine(penBorder, x + 7 + 1, y + OuterRectWidth, x + OuterRectWidth - 1, y + OuterRectWidth);
			g.DrawLine(penBorder, x + OuterRectWidth - 1, y + OuterRectWidth, x + OuterRectWidth, y + OuterRectWidth - 1);
			g.DrawLine(penBorder, x + OuterRectWidth, y + OuterRectWidth - 1, x + OuterRectWidth, y);
			g.DrawLine(penBorder, x + OuterRectWidth, y, x, y);

			g.DrawLine(penBorder, x + 7, y + OuterRectWidth - 1, x + 7, y + OuterRectWidth - 3);
			g.DrawLine(penBorder, x + 7, y + OuterRectWidth - 3, x + OuterRectWidth, y + OuterRectWidth - 3);
			g.FillRectangle(brushFill, x + 1, y + 1, 13, GripPadding);
			g.FillRectangle(brushFill, x + 1, y + OuterRectWidth - 3, 6, 3);
		}

		/// <summary>
		/// Strokes the path with a one-pixel pen of the given colour and disposes the pen
		/// afterwards.
		/// </summary>
		private void DrawPath(Graphics g, Color color, GraphicsPath path) {
			using (Pen pen = new Pen(color)) {
				g.DrawPath(pen, path);
			}
		}
		#endregion
	}
}
