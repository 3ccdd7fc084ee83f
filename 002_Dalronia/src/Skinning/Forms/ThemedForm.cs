/*
 * Replaces the standard window frame with a custom-drawn one by intercepting non-client window
 * messages in WndProc. Once ThemeApplied is set, the native visual theme is switched off for the
 * window, and messages for frame sizing, hit testing, painting, activation and mouse movement are
 * routed to virtual Handle* methods. Those methods convert screen coordinates to frame coordinates
 * and call overridable hooks such as PaintFrame and HitTestFrame. Painting draws into a bitmap
 * selected into the memory DC created in the constructor, then copies the result onto the window
 * DC. Activation and mouse-tracking state live in fields that the message handlers update.
 */
namespace Skinning.Forms {
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using Forms2.Widgets.Win32;
	using System.Windows.Forms.VisualStyles;
	using Crownwood.DotNetMagic.Painting;


	internal class ThemedForm : Form {

		private const int WM_SETTEXT = 0x000C;
		private const int WM_HELP = 0x0053;
		private const int WM_NCCALCSIZE = 0x0083;
		private const int WM_NCHITTEST = 0x0084;
		private const int WM_NCPAINT = 0x0085;
		private const int WM_NCACTIVATE = 0x0086;
		private const int WM_NCMOUSEMOVE = 0x00A0;
		private const int WM_NCLBUTTONDOWN = 0x00A1;
		private const int WM_NCUAHDRAWCAPTION = 0x00AE;
		private const int WM_SYSCOMMAND = 0x0112;
		private const int WM_INITMENU = 0x0116;
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_NCMOUSELEAVE = 0x02A2;

		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOMOVE = 0x0002;
		private const uint SWP_NOZORDER = 0x0004;
		private const uint SWP_NOACTIVATE = 0x0010;
		private const uint SWP_FRAMECHANGED = 0x0020;
		private const uint SWP_NOOWNERZORDER = 0x0200;

		private const uint RDW_INVALIDATE = 0x0001;
		private const uint RDW_UPDATENOW = 0x0100;
		private const uint RDW_FRAME = 0x0400;

		private const uint TME_LEAVE = 0x0002;
		private const uint TME_NONCLIENT = 0x0010;

		private const int GWL_STYLE = -16;
		private const uint WS_MINIMIZE = 0x20000000;

		private const int SRCCOPY = 0x00CC0020;

		/// <summary>
		/// Set once by the static constructor; stays false if querying the visual style settings
		/// throws, so WM_NCCALCSIZE is then left to the base class.
		/// </summary>
		private static bool visualStylesActive;
		private bool activated;
		private bool trackingMouse;
		private bool themeApplied;

		/// <summary>
		/// Shared by every PaintNonClient call; created from a null DC so it is compatible with the
		/// screen, and each paint selects a fresh bitmap into it and restores the previous one.
		/// </summary>
		private IntPtr memoryDC;

		public ThemedForm() {
			//ResizeRedraw Otherwise resizing glases
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			memoryDC = Forms2.Widgets.Win32.GdiNative.CreateCompatibleDC(IntPtr.Zero);
		}

		static ThemedForm() {
			try {
				// True only when the user has visual styles enabled and a non-empty color scheme
				// is reported.
				visualStylesActive = VisualStyleInformation.IsEnabledByUser && !string.IsNullOrEmpty(VisualStyleInformation.ColorScheme);
			}
			catch {
			}
		}

		protected internal bool ThemeApplied {
			get { return themeApplied; }
			set {
				if (themeApplied != value) {
					themeApplied = value;
					if (themeApplied) {
						try {
							// Reset to false before the checks so the property ends up true only
							// if theming is active and SetWindowTheme returned without throwing;
							// any failure leaves it false without an error.
							themeApplied = false;
							if (ThemeNative.IsAppThemed() && ThemeNative.IsThemeActive()) {
								//Disable Theme
								ThemeNative.SetWindowTheme(Handle, string.Empty, string.Empty);

								themeApplied = true;
								OnThemeApplied();
							}
						}
						catch {
						}
					}
					else {
						try {
							// Passing null for both arguments restores the default theme for the
							// window.
							ThemeNative.SetWindowTheme(Handle, null, null);
							OnThemeRemoved();
						}
						catch {
						}
					}
				}
			}
		}
		protected bool IsActivated {
			get { return activated; }
		}

		protected void ApplyFrameChange() {
			if (ThemeApplied) {
				// SWP_FRAMECHANGED combined with NOMOVE/NOSIZE/NOZORDER makes the system resend
				// WM_NCCALCSIZE, so a new frame padding takes effect without moving or resizing
				// the window.
				NativeMethods.SetWindowPos(Handle, IntPtr.Zero, 0, 0, 0, 0,
					SWP_NOACTIVATE | SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_NOOWNERZORDER | SWP_FRAMECHANGED);
			}
		}

		internal void SendSysCommand(Forms2.Widgets.Win32.ChromeAction action) {
			Forms2.Widgets.Win32.NativeMethods.SendMessage(Handle, WM_SYSCOMMAND, (uint)action, 0);
		}

		protected Point ToFramePoint(Point screenPoint) {
			Point framePoint = PointToClient(screenPoint);
			Padding padding = GetNonClientPadding();
			// Shifts the client-relative point by the frame padding so the origin is the window's
			// top-left corner; with padding left 8 and top 31, client point (0,0) becomes (8,31).
			framePoint.Offset(padding.Left, padding.Top);
			return framePoint;
		}

		protected void RedrawFrame() {
			// Reading Handle on a form without one would create it, so the guard keeps disposed or
			// handle-less forms from being touched.
			if (!IsDisposed && !Disposing && IsHandleCreated) {
				NativeMethods.SetWindowPos(Handle, IntPtr.Zero, 0, 0, 0, 0,
					SWP_NOACTIVATE | SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_NOOWNERZORDER | SWP_FRAMECHANGED);
				// RDW_FRAME with RDW_INVALIDATE and RDW_UPDATENOW repaints the non-client area
				// immediately, which runs WM_NCPAINT and so PaintNonClient before the call
				// returns.
				NativeMethods.RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, RDW_UPDATENOW | RDW_FRAME | RDW_INVALIDATE);
			}
		}
		protected Rectangle GetWindowBounds() {
			NativeRect windowRect = new NativeRect();
			NativeMethods.GetWindowRect(Handle, ref windowRect);
			// Only the size is taken; the origin is 0,0 because painting happens in window-DC
			// coordinates.
			return new Rectangle(0, 0, windowRect.Right - windowRect.Left, windowRect.Bottom - windowRect.Top);
		}

		protected internal Padding GetNonClientPadding() {
			NativeRect rect = new NativeRect();
			rect.Left = 0;
			rect.Right = 0;
			rect.Top = 0;
			rect.Bottom = 0;
			// AdjustWindowRectEx grows the empty rectangle outward by the frame for the
			// CreateParams styles, with no menu counted, leaving left and top negative; for
			// example (-8,-31,8,8) becomes Padding(8,31,8,8).
			NativeMethods.AdjustWindowRectEx(ref rect, CreateParams.Style, false, CreateParams.ExStyle);
			return new Padding(-rect.Left, -rect.Top, rect.Right, rect.Bottom);
		}

		protected override void WndProc(ref Message m) {
			bool handled = false;
			if (m.Msg == WM_NCCALCSIZE && visualStylesActive) {
				//if we have parent MdiForm, then all child forms can dissapear
				//so we handle recalculation only if not used in mdi
				if (MdiParent == null || ThemeApplied) {
					// Runs whenever visual styles are active, even before a theme is applied,
					// except for MDI children without a theme.
					handled = HandleNcCalcSize(ref m);
				}
			}

			// All other non-client handling is active only while the theme is applied and the form
			// is not being torn down.
			if (ThemeApplied && !IsDisposed && !Disposing) {
				//nonclientarea painting
				switch (m.Msg) {
					case WM_NCACTIVATE:
						handled = HandleNcActivate(ref m);
						break;
					case WM_NCHITTEST:
						handled = HandleNcHitTest(ref m);
						break;
					case WM_NCPAINT:
						handled = HandleNcPaint(ref m);
						break;
					case WM_NCMOUSEMOVE:
						handled = HandleNcMouseMove(ref m);
						break;
					case WM_NCLBUTTONDOWN:
						handled = HandleNcLButtonDown(ref m);
						break;
					case WM_SETTEXT:
					case WM_HELP:
					case WM_SYSCOMMAND:
					case WM_INITMENU:
						handled = HandleFrameRefresh(ref m);
						break;
					case WM_NCUAHDRAWCAPTION:
						// Swallowed so the default handler does not draw its own caption over the
						// custom frame.
						handled = true;
						break;
					case WM_MOUSEMOVE:
						handled = HandleClientMouseMove(ref m);
						break;
					case WM_LBUTTONUP:
						handled = HandleClientLButtonUp(ref m);
						break;
					case WM_NCMOUSELEAVE:
						handled = HandleMouseLeave(ref m);
						break;
				}
			}

			// A handler that returns true fully replaces base processing for that message.
			if (!handled) {
				base.WndProc(ref m);
			}
		}
		protected override void OnHandleCreated(EventArgs e) {
			try {
				// Process-wide call; failures are ignored so handle creation continues.
				NativeMethods.DisableProcessWindowsGhosting();
			}
			catch {
			}
			base.OnHandleCreated(e);
		}

		protected override void OnActivated(EventArgs e) {
			activated = true;
			base.OnActivated(e);
		}

		protected override void OnDeactivate(EventArgs e) {
			activated = false;
			base.OnDeactivate(e);
		}


		protected virtual bool HandleNcCalcSize(ref Message m) {
			System.Windows.Forms.Padding padding;
			// A borderless form gets zero padding, so the client area fills the whole window.
			if (FormBorderStyle == FormBorderStyle.None) {
				padding = Padding.Empty;
			}
			else {
				padding = GetNonClientPadding();
			}
			// A zero wParam means lParam points to a single RECT; otherwise it points to
			// NCCALCSIZE_PARAMS, whose first rectangle is shrunk to become the new client
			// rectangle. Both are written back through StructureToPtr.
			if (m.WParam == IntPtr.Zero) {
				NativeRect rect = (NativeRect)m.GetLParam(typeof(NativeRect));
				rect.Left = rect.Left + padding.Left;
				rect.Top = rect.Top + padding.Top;
				rect.Right = rect.Right - padding.Right;
				rect.Bottom = rect.Bottom - padding.Bottom;
				Marshal.StructureToPtr(rect, m.LParam, false);
			}
			else {
				CalcSizeParams sizeParams = (CalcSizeParams)m.GetLParam(typeof(CalcSizeParams));
				sizeParams.rgrc0.Left = sizeParams.rgrc0.Left + padding.Left;
				sizeParams.rgrc0.Top = sizeParams.rgrc0.Top + padding.Top;
				sizeParams.rgrc0.Right = sizeParams.rgrc0.Right - padding.Right;
				sizeParams.rgrc0.Bottom = sizeParams.rgrc0.Bottom - padding.Bottom;

				Marshal.StructureToPtr(sizeParams, m.LParam, false);
			}
			return true;
		}


		protected virtual bool HandleNcPaint(ref Message m) {
			PaintNonClient(m.HWnd);
			m.Result = (IntPtr)1;
			return true;
		}
		protected virtual bool HandleNcHitTest(ref Message m) {
			// lParam packs the screen x in the low 16 bits and y in the high 16 bits; the
			// Point(int) constructor splits them as signed values, so negative coordinates on
			// left-hand monitors survive.
			Point screenPoint = new Point(unchecked((int)m.LParam.ToInt64()));
			Point framePoint = ToFramePoint(screenPoint);
			// The base HitTestFrame returns 1, which the system treats as the client area.
			m.Result = HitTestFrame(framePoint);
			return true;
		}
		protected virtual bool HandleNcActivate(ref Message m) {
			// A wParam of 1 means the window is becoming active; returning 1 lets the activation
			// change proceed.
			activated = m.WParam == (IntPtr)1;
			RedrawFrame();
			m.Result = (IntPtr)1;
			return true;
		}
		protected virtual bool HandleFrameRefresh(ref Message m) {
			// Default processing runs first, so whatever the system draws for the new text or menu
			// is then painted over by RedrawFrame.
			DefWndProc(ref m);
			RedrawFrame();
			return true;
		}
		protected virtual bool HandleNcMouseMove(ref Message m) {
			Point screenPoint = new Point(unchecked((int)m.LParam.ToInt64()));
			Point framePoint = ToFramePoint(screenPoint);
			OnNcMouseMove(framePoint);
			// Leave tracking ends after each WM_NCMOUSELEAVE, so the flag is cleared in
			// HandleMouseLeave and tracking is re-armed on the next non-client move.
			if (!trackingMouse) {
				TrackMouseInfo trackInfo = new TrackMouseInfo();
				trackInfo.cbSize = (uint)Marshal.SizeOf(typeof(TrackMouseInfo));
				trackInfo.dwHoverTime = 100;
				trackInfo.dwFlags = TME_LEAVE | TME_NONCLIENT;
				trackInfo.hwndTrack = Handle;
				NativeMethods.TrackMouseEvent(ref trackInfo);
				trackingMouse = true;
			}
			m.Result = IntPtr.Zero;
			return true;
		}
		protected virtual bool HandleClientMouseMove(ref Message m) {
			Point point = new Point(unchecked((int)m.LParam.ToInt64()));
			// Coordinates here are client-relative; the message reaches the base class only when
			// the hook returns false.
			return OnClientMouseMove(point);
		}
		protected virtual bool HandleNcLButtonDown(ref Message m) {
			Point point = new Point(unchecked((int)m.LParam.ToInt64()));
			Point framePoint = ToFramePoint(point);
			return OnNcLButtonDown(framePoint);

		}

		protected virtual bool HandleClientLButtonUp(ref Message m) {
			Point point = new Point(unchecked((int)m.LParam.ToInt64()));
			return OnClientLButtonUp(point);
		}
		protected virtual bool HandleMouseLeave(ref Message m) {
			// Cleared so the next non-client mouse move registers leave tracking again.
			trackingMouse = false;
			OnMouseLeave();
			m.Result = IntPtr.Zero;
			RedrawFrame();
			return true;
		}


		protected virtual void PaintNonClient(IntPtr hwnd) {
			Rectangle client = GetWindowBounds();
			// A window with zero width or height is not painted.
			if (client.Width > 0 && client.Height > 0) {
				IntPtr the_hdc = NativeMethods.GetWindowDC(Handle);
				if (the_hdc != IntPtr.Zero) {
					try {
						// The off-screen bitmap is sized to the form's Width and Height, matching
						// the window rectangle used for the BitBlt.
						IntPtr bitmap = Forms2.Widgets.Win32.GdiNative.CreateCompatibleBitmap(the_hdc, this.Width, this.Height);
						if (bitmap != IntPtr.Zero) {
							IntPtr oldBitmap = IntPtr.Zero;
							try {
								Padding padding = GetNonClientPadding();
								Rectangle clientArea = new Rectangle(padding.Left, padding.Top,
									Width - padding.Horizontal, Height - padding.Vertical);

								bool minimized = IsMinimizedWindow;
								// A minimized window has no usable client area, so the whole
								// window is drawn; otherwise an empty client rectangle skips
								// painting.
								if (minimized || (clientArea.Width > 0 && clientArea.Height > 0)) {
									if (!minimized) {
										// Removing the client rectangle from the window DC's clip
										// makes the BitBlt cover only the frame and leaves the
										// client contents untouched.
										Forms2.Widgets.Win32.GdiNative.ExcludeClipRect(the_hdc,
											clientArea.Left, clientArea.Top, clientArea.Right, clientArea.Bottom);
									}
									oldBitmap = Forms2.Widgets.Win32.GdiNative.SelectObject(memoryDC, bitmap);

									using (Graphics graphics = Graphics.FromHdc(memoryDC)) {
										if (WindowState == FormWindowState.Minimized) {
											PaintFrame(graphics, client);
										}
										else {
											Region clipRegion;
											// Clips to the form's Region when one is set,
											// otherwise to the full window bounds; the clone is
											// disposed here without affecting the form's own
											// Region.
											if (Region == null) {
												clipRegion = new Region(client);
											}
											else {
												clipRegion = (Region)Region.Clone();
											}
											using (new RegionClipScope(graphics, clipRegion)) {
												PaintFrame(graphics, client);
											}
											clipRegion.Dispose();
										}
									}

									Forms2.Widgets.Win32.GdiNative.BitBlt(the_hdc,
										0, 0, Width, Height, memoryDC, 0, 0, SRCCOPY);
								}
							}
							finally {
								// The old bitmap is selected back before deleting, because GDI
								// does not delete a bitmap that is still selected into a DC.
								if (oldBitmap != IntPtr.Zero) {
									Forms2.Widgets.Win32.GdiNative.SelectObject(memoryDC, oldBitmap);
								}
								Forms2.Widgets.Win32.GdiNative.DeleteObject(bitmap);
							}
						}
					}
					finally {
						NativeMethods.ReleaseDC(Handle, the_hdc);
					}
				}
			}
		}
		private bool IsMinimizedWindow {
			get {
				// Reads the minimize bit from the live window style instead of the WindowState
				// property.
				uint style = NativeMethods.GetWindowLong(Handle, GWL_STYLE);
				return (style & WS_MINIMIZE) != 0;
			}
		}


		protected virtual void OnThemeApplied() {
		}
		protected virtual void OnThemeRemoved() {
		}
		/// <summary>
		/// Hooks below do nothing by default; subclasses override them to draw the frame, report
		/// hit-test codes and react to mouse input.
		/// </summary>
		protected virtual IntPtr HitTestFrame(Point point) {
			return (IntPtr)1;
		}
		//Draw the form glasses
		protected virtual void PaintFrame(Graphics graphics, Rectangle bounds) {
		}

		//MouseMove in nonclient area
		protected virtual void OnNcMouseMove(Point point) {
		}
		protected virtual bool OnClientMouseMove(Point point) {
			return false;
		}
		protected virtual bool OnNcLButtonDown(Point point) {
			return false;
		}
		protected virtual bool OnClientLButtonUp(Point point) {
			return false;
		}
		protected virtual void OnMouseLeave() {
		}
	}

}
