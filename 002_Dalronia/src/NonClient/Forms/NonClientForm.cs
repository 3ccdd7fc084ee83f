/*
 * Replaces the standard window frame with one the form draws itself. WndProc sends non-client
 * Win32 messages to handler methods. Those handlers work out the frame size with
 * AdjustWindowRectEx, paint the frame through an off-screen memory DC, and pass hit tests, mouse
 * input and painting to virtual hooks that subclasses override. The handlers share the active
 * flag, the mouse-tracking flag, the VisualStylesApplied flag and the memory DC. Most messages are
 * intercepted only after VisualStylesApplied has been set to true, and setting it needs a window
 * handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Crownwood.DotNetMagic.Win32;
using Ui.Rendering;

namespace NonClient.Forms
{
    /// <summary>
    /// While VisualStylesApplied is false, only WM_NCCALCSIZE can be handled here, and only for a
    /// form that is not an MDI child; every other message goes to the base form.
    /// </summary>
    public class NonClientForm : Form
    {
        //Win32 constants
        private const int WM_SETTEXT = 0x000C;
        private const int WM_HELP = 0x0053;
        private const int WM_NCCALCSIZE = 0x0083;
        private const int WM_NCHITTEST = 0x0084;
        private const int WM_NCPAINT = 0x0085;
        private const int WM_NCACTIVATE = 0x0086;
        private const int WM_NCMOUSEMOVE = 0x00A0;
        private const int WM_NCLBUTTONDOWN = 0x00A1;
        /// <summary>
        /// WndProc swallows this message, so default processing never receives it while custom
        /// styles are applied.
        /// </summary>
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
        private const uint RDW_ERASE = 0x0004;
        private const uint RDW_FRAME = 0x0400;

        private const uint TME_LEAVE = 0x0002;
        private const uint TME_NONCLIENT = 0x0010;

        /// <summary>
        /// Raster operation for BitBlt that copies the source bitmap onto the destination
        /// unchanged.
        /// </summary>
        private const int SRCCOPY = 0x00CC0020;

        /// <summary>
        /// Used by IsMinimizedStyle to read the live minimize bit from the window style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const uint WS_MINIMIZE = 0x20000000;

        //Visual styles
        private static bool isVisualStyleEnabled;

        //WndProc
        private bool isActivated;
        /// <summary>
        /// True from the TrackMouseEvent call until WM_NCMOUSELEAVE arrives, so that tracking is
        /// not registered again on every non-client mouse move.
        /// </summary>
        private bool mouseTracking;
        private bool visualStylesApplied;

        //Graphics
        private IntPtr memoryDC;

        /// <summary>
        /// Runs once per process. If the query throws, the catch leaves the flag false, and
        /// WM_NCCALCSIZE is then never intercepted.
        /// </summary>
        static NonClientForm()
        {
            try
            {
                // Both conditions must hold: the user has styles enabled and a non-empty colour
                // scheme is reported.
                isVisualStyleEnabled =
                    VisualStyleInformation.IsEnabledByUser && !string.IsNullOrEmpty(VisualStyleInformation.ColorScheme);
            }
            catch { }
        }

        public NonClientForm()
        {
            // These flags double-buffer only the client area; the frame is buffered separately in
            // PaintNonClientArea.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // Created once, compatible with the screen, and reused by every PaintNonClientArea
            // call, which selects a fresh bitmap into it each time.
            memoryDC = GdiNative.CreateCompatibleDC(IntPtr.Zero);
        }

        protected internal bool VisualStylesApplied
        {
            get { return visualStylesApplied; }
            set
            {
                if (visualStylesApplied != value)
                {
                    visualStylesApplied = value;
                    if (visualStylesApplied)
                    {
                        try
                        {
                            // Reset to false first, so the flag stays false if themes are inactive
                            // or a theme call throws. It becomes true and the hook runs only after
                            // SetWindowTheme succeeds.
                            visualStylesApplied = false;
                            if (ThemeNative.IsAppThemed() && ThemeNative.IsThemeActive())
                            {
                                ThemeNative.SetWindowTheme(Handle, string.Empty, string.Empty);
                                visualStylesApplied = true;
                                OnVisualStylesApplied();
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            // Passing null for both arguments restores the window's default theme
                            // lookup, and then subclasses are notified.
                            ThemeNative.SetWindowTheme(Handle, null, null);
                            OnVisualStylesRemoved();
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Set by OnActivated, OnDeactivate and WM_NCACTIVATE, so it follows whichever of these ran
        /// last.
        /// </summary>
        protected bool IsActive { get { return isActivated; } }

        /// <summary>
        /// SWP_FRAMECHANGED makes Windows send WM_NCCALCSIZE again without moving, resizing,
        /// reordering or activating the window. This does nothing until custom styles are applied.
        /// </summary>
        protected void ApplyFrameChange()
        {
            if (VisualStylesApplied)
            {
                NativeMethods.SetWindowPos(Handle, IntPtr.Zero, 0, 0, 0, 0,
                    SWP_NOACTIVATE | SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER
                    | SWP_FRAMECHANGED | SWP_NOOWNERZORDER);
            }
        }

        /// <summary>
        /// The enum value is sent as the WM_SYSCOMMAND command word, so its numeric value must be a
        /// command that message accepts.
        /// </summary>
        internal void SendSystemCommand(CaptionHitTest sc)
        {
            NativeMethods.SendMessage(Handle, WM_SYSCOMMAND, (uint)sc, 0u);
        }

        /// <summary>
        /// Converts screen coordinates to client coordinates, then shifts by the top-left insets to
        /// give coordinates relative to the outer window corner. Example: with the client origin at
        /// screen (108,131) and insets of 8 left and 31 top, screen point (110,120) becomes client
        /// (2,-11) and then window point (10,20).
        /// </summary>
        protected Point ToWindowPoint(Point point)
        {
            Point rpoint = PointToClient(point);
            Padding padding = GetNonClientInsets();
            rpoint.Offset(padding.Left, padding.Top);
            return rpoint;
        }

        /// <summary>
        /// The guards keep this from touching a disposed form or forcing a handle to be created.
        /// </summary>
        protected void RefreshNonClient()
        {
            if (!IsDisposed && !Disposing)
            {
                if (IsHandleCreated)
                {
                    NativeMethods.SetWindowPos(Handle, IntPtr.Zero, 0, 0, 0, 0,
                        SWP_NOACTIVATE | SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER
                        | SWP_FRAMECHANGED | SWP_NOOWNERZORDER);
                    // RDW_FRAME includes the non-client area in the invalidation, so a WM_NCPAINT
                    // follows and repaints the custom frame.
                    NativeMethods.RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, RDW_FRAME | RDW_INVALIDATE
                        | RDW_ERASE);
                }
            }
        }

        /// <summary>
        /// Keeps only the size of the window rectangle, with origin 0,0, to match the coordinates
        /// of a window DC.
        /// </summary>
        protected Rectangle GetWindowBounds()
        {
            NativeRect rect = new NativeRect();
            NativeMethods.GetWindowRect(Handle, ref rect);
            return new Rectangle(0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top);
        }

        protected internal Padding GetNonClientInsets()
        {
            NativeRect rect = new NativeRect();
            rect.Left = 0;
            rect.Right = 0;
            rect.Top = 0;
            rect.Bottom = 0;
            // AdjustWindowRectEx grows the empty rectangle outward by the frame size of the
            // CreateParams styles, with no menu bar. Example: a result of (-8,-31,8,8) becomes
            // Padding(8,31,8,8).
            NativeMethods.AdjustWindowRectEx(ref rect, CreateParams.Style, false, CreateParams.ExStyle);
            return new Padding(-rect.Left, -rect.Top, rect.Right, rect.Bottom);
        }

        protected override void WndProc(ref Message m)
        {
            bool skipBaseCall = false;

            // This runs even before VisualStylesApplied is true. It is skipped only for an MDI
            // child without custom styles, or when styles are off system-wide.
            if (m.Msg == WM_NCCALCSIZE && isVisualStyleEnabled)
            {
                if (MdiParent == null || VisualStylesApplied)
                {
                    skipBaseCall = HandleNcCalcSize(ref m);
                }
            }

            if (VisualStylesApplied)
            {
                if (!IsDisposed && !Disposing)
                {
                    switch (m.Msg)
                    {
                        case WM_NCHITTEST:
                            skipBaseCall = HandleNcHitTest(ref m);
                            break;

                        case WM_NCACTIVATE:
                            skipBaseCall = HandleNcActivate(ref m);
                            break;

                        case WM_NCPAINT:
                            skipBaseCall = HandleNcPaint(ref m);
                            break;

                        // Default processing of these messages can draw the standard caption, so
                        // HandleFrameRedraw lets it run and then repaints the custom frame over
                        // it.
                        case WM_SETTEXT:
                        case WM_HELP:
                        case WM_SYSCOMMAND:
                        case WM_INITMENU:
                            skipBaseCall = HandleFrameRedraw(ref m);
                            break;

                        case WM_NCUAHDRAWCAPTION:
                            skipBaseCall = true;
                            break;

                        case WM_NCLBUTTONDOWN:
                            skipBaseCall = HandleNcLButtonDown(ref m);
                            break;

                        case WM_NCMOUSEMOVE:
                            skipBaseCall = HandleNcMouseMove(ref m);
                            break;

                        case WM_NCMOUSELEAVE:
                            skipBaseCall = HandleNcMouseLeave(ref m);
                            break;

                        case WM_MOUSEMOVE:
                            skipBaseCall = HandleClientMouseMove(ref m);
                            break;

                        case WM_LBUTTONUP:
                            skipBaseCall = HandleClientLButtonUp(ref m);
                            break;
                    }
                }
            }

            // Each handler's return value decides this: true means the message was fully handled
            // and the form must not process it again.
            if (!skipBaseCall)
            {
                base.WndProc(ref m);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            try
            {
                // Stops Windows from replacing an unresponsive window with its ghost frame, which
                // would show the standard caption. Failure, for example on a system without this
                // call, is ignored.
                NativeMethods.DisableProcessWindowsGhosting();
            }
            catch { }

            base.OnHandleCreated(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            isActivated = true;

            base.OnActivated(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            isActivated = false;

            base.OnDeactivate(e);
        }

        #region WndProc

        #region Message Handlers

        /// <summary>
        /// Shrinks the rectangle Windows proposes for the client area by the frame insets, and
        /// returns true so the base class does not recompute it. With FormBorderStyle.None the
        /// client area fills the whole window. Example: window (0,0,800,600) with insets (8,31,8,8)
        /// gives client (8,31,792,592).
        /// </summary>
        protected virtual bool HandleNcCalcSize(ref Message m)
        {
            Padding p;
            if (FormBorderStyle == FormBorderStyle.None)
            {
                p = Padding.Empty;
            }
            else
            {
                p = GetNonClientInsets();
            }

            // When wParam is zero, lParam points to a single RECT; otherwise it points to
            // NCCALCSIZE_PARAMS, whose first rectangle becomes the new client area.
            if (m.WParam == IntPtr.Zero)
            {
                NativeRect nc = (NativeRect)m.GetLParam(typeof(NativeRect));
                nc.Left = nc.Left + p.Left;
                nc.Top = nc.Top + p.Top;
                nc.Right = nc.Right - p.Right;
                nc.Bottom = nc.Bottom - p.Bottom;
                // GetLParam returns a marshalled copy, so the edited struct must be written back
                // through the pointer for Windows to see it.
                Marshal.StructureToPtr(nc, m.LParam, false);
            }
            else
            {
                NcCalcSizeParams ncsp = (NcCalcSizeParams)m.GetLParam(typeof(NcCalcSizeParams));
                ncsp.rgrc0.Left = ncsp.rgrc0.Left + p.Left;
                ncsp.rgrc0.Top = ncsp.rgrc0.Top + p.Top;
                ncsp.rgrc0.Right = ncsp.rgrc0.Right - p.Right;
                ncsp.rgrc0.Bottom = ncsp.rgrc0.Bottom - p.Bottom;
                Marshal.StructureToPtr(ncsp, m.LParam, false);
            }
            return true;
        }

        /// <summary>
        /// Ignores the update region in wParam and repaints the whole frame on every WM_NCPAINT.
        /// </summary>
        protected virtual bool HandleNcPaint(ref Message m)
        {
            PaintNonClientArea(m.HWnd);
            m.Result = (IntPtr)1;
            return true;
        }

        protected virtual bool HandleNcHitTest(ref Message m)
        {
            // lParam packs screen x and y as signed 16-bit halves. Point(int) splits them with
            // sign, so negative coordinates on other monitors survive, and the unchecked cast
            // keeps the low 32 bits on 64-bit.
            Point np = new Point(unchecked((int)m.LParam.ToInt64()));
            Point rp = ToWindowPoint(np);
            m.Result = GetNonClientHitTest(rp);
            return true;
        }

        protected virtual bool HandleNcActivate(ref Message m)
        {
            // wParam of 1 means the window is becoming active. A nonzero result lets the
            // activation change proceed without default caption drawing.
            isActivated = (m.WParam == (IntPtr)1);
            RefreshNonClient();
            m.Result = (IntPtr)1;
            return true;
        }

        protected virtual bool HandleFrameRedraw(ref Message m)
        {
            // Calls the default window procedure directly rather than base.WndProc, and WndProc
            // then skips the base call, so WinForms' own handling of these messages does not run.
            DefWndProc(ref m);
            RefreshNonClient();
            return true;
        }

        protected virtual bool HandleNcMouseMove(ref Message m)
        {
            Point np = new Point(unchecked((int)m.LParam.ToInt64()));
            Point rp = ToWindowPoint(np);
            OnNonClientMouseMove(rp);
            if (!mouseTracking)
            {
                TrackMouseEventData tme = new TrackMouseEventData();
                tme.cbSize = (uint)Marshal.SizeOf(typeof(TrackMouseEventData));
                // Hover time has no effect here because TME_HOVER is not requested. TME_NONCLIENT
                // makes Windows post WM_NCMOUSELEAVE when the pointer leaves the frame.
                tme.dwHoverTime = 100;
                tme.dwFlags = TME_LEAVE | TME_NONCLIENT;
                tme.hwndTrack = Handle;
                NativeMethods.TrackMouseEvent(ref tme);
                // Leave tracking ends once the leave message is posted, which is why
                // HandleNcMouseLeave clears this flag.
                mouseTracking = true;
            }
            m.Result = IntPtr.Zero;
            return true;
        }

        protected virtual bool HandleClientMouseMove(ref Message m)
        {
            // Client mouse messages already carry client-relative coordinates, so no inset offset
            // is applied. The hook's return value decides whether the base form still sees the
            // message.
            Point np = new Point(unchecked((int)m.LParam.ToInt64()));
            return OnClientMouseMove(np);
        }

        protected virtual bool HandleNcLButtonDown(ref Message m)
        {
            Point np = new Point(unchecked((int)m.LParam.ToInt64()));
            Point rp = ToWindowPoint(np);
            // If the hook returns true, the button-down is swallowed and default caption dragging
            // or border sizing does not start.
            return OnNcLButtonDown(rp);
        }

        protected virtual bool HandleClientLButtonUp(ref Message m)
        {
            Point np = new Point(unchecked((int)m.LParam.ToInt64()));
            return OnClientLButtonUp(np);
        }

        protected virtual bool HandleNcMouseLeave(ref Message m)
        {
            mouseTracking = false;
            OnNcMouseLeave();
            m.Result = IntPtr.Zero;
            // Repaints the frame so that any hover state drawn while the pointer was over the
            // frame is cleared.
            RefreshNonClient();
            return true;
        }

        #endregion

        #region Notification Methods
        protected virtual void PaintNonClientArea(IntPtr hwnd)
        {
            System.Drawing.Rectangle formRectangle = GetWindowBounds();
            if (formRectangle.Width > 0 && formRectangle.Height > 0)
            {
                IntPtr paintDC = NativeMethods.GetWindowDC(Handle);
                if (paintDC != IntPtr.Zero)
                {
                    try
                    {
                        // The bitmap is made compatible with the window DC, not with memoryDC,
                        // because a bitmap compatible with a fresh memory DC would be monochrome.
                        IntPtr dib = GdiNative.CreateCompatibleBitmap(paintDC, Width, Height);

                        if (dib != IntPtr.Zero)
                        {
                            IntPtr oldBitmap = IntPtr.Zero;
                            try
                            {
                                Padding np = GetNonClientInsets();
                                Rectangle clientRect = new Rectangle(np.Left, np.Top, Width - np.Horizontal, Height - np.Vertical);

                                bool isMinimized = IsMinimizedStyle;

                                // A minimized window may have no client area, so minimized windows
                                // skip the size check and the client exclusion.
                                if (isMinimized || (clientRect.Width > 0 && clientRect.Height > 0))
                                {

                                    if (!isMinimized)
                                    {
                                        // Removes the client area from the window DC's clip, so
                                        // the final BitBlt updates only the frame ring and leaves
                                        // client painting alone.
                                        GdiNative.ExcludeClipRect(paintDC, clientRect.Left, clientRect.Top, clientRect.Right, clientRect.Bottom);
                                    }

                                    oldBitmap = GdiNative.SelectObject(memoryDC, dib);

                                    using (Graphics g = Graphics.FromHdc(memoryDC))
                                    {
                                        if (WindowState == FormWindowState.Minimized)
                                        {
                                            PaintNonClientFrame(g, formRectangle);
                                        }
                                        else
                                        {
                                            Region clipRegion;
                                            if (Region == null)
                                            {
                                                // Clipping follows the form's Region when one is
                                                // set. The clone is disposed afterward without
                                                // affecting the form's own Region.
                                                clipRegion = new Region(formRectangle);
                                            }
                                            else
                                            {
                                                clipRegion = Region.Clone();
                                            }

                                            using (new ClipScope(g, clipRegion))
                                            {
                                                PaintNonClientFrame(g, formRectangle);
                                            }
                                            clipRegion.Dispose();
                                        }
                                    }

                                    // Copies the whole form-sized bitmap. The excluded clip limits
                                    // the copy on screen to the frame.
                                    GdiNative.BitBlt(paintDC, 0, 0, Width, Height, memoryDC, 0, 0, SRCCOPY);
                                }
                            }
                            finally
                            {
                                // The earlier bitmap is selected back into memoryDC before the one
                                // just drawn on is deleted, so memoryDC never holds a deleted
                                // bitmap.
                                if (oldBitmap != IntPtr.Zero)
                                {
                                    GdiNative.SelectObject(memoryDC, oldBitmap);
                                }
                                GdiNative.DeleteObject(dib);
                            }
                        }
                    }
                    finally
                    {
                        // Releases the DC from GetWindowDC on every path, including when bitmap
                        // creation fails.
                        NativeMethods.ReleaseDC(Handle, paintDC);
                    }
                }
            }
        }
        #endregion

        protected virtual void OnVisualStylesApplied()
        {
        }

        protected virtual void OnVisualStylesRemoved()
        {
        }

        /// <summary>
        /// Whatever this returns becomes the WM_NCHITTEST result that Windows acts on. The point is
        /// relative to the outer window corner.
        /// </summary>
        protected virtual IntPtr GetNonClientHitTest(Point np)
        {
            return (IntPtr)1;
        }

        /// <summary>
        /// The Graphics draws on the off-screen bitmap, and nearRectangle covers the whole window
        /// from origin 0,0, with the client area excluded only when the bitmap is copied.
        /// </summary>
        protected virtual void PaintNonClientFrame(Graphics dc, Rectangle nearRectangle)
        {
        }

        protected virtual void OnNonClientMouseMove(Point np)
        {
        }

        /// <summary>
        /// Returning true makes WndProc skip the base form's handling of the client mouse move.
        /// </summary>
        protected virtual bool OnClientMouseMove(Point np)
        {
            return false;
        }

        protected virtual bool OnNcLButtonDown(Point np)
        {
            return false;
        }

        protected virtual bool OnClientLButtonUp(Point np)
        {
            return false;
        }

        protected virtual void OnNcMouseLeave()
        {
        }
        #endregion

        /// <summary>
        /// Reads WS_MINIMIZE from the current window style, whereas PaintNonClientArea separately
        /// checks WindowState to choose how to paint.
        /// </summary>
        private bool IsMinimizedStyle
        {
            get
            {
                uint lresult = NativeMethods.GetWindowLong(Handle, GWL_STYLE);
                return (lresult & WS_MINIMIZE) != 0;
            }
        }
    }
}
