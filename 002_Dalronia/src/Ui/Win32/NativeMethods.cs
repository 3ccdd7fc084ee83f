/*
 * Declares P/Invoke signatures for user32, uxtheme and gdi32, together with structures laid out
 * field by field in declaration order for those calls to read or fill. Native handles for device
 * contexts, regions, brushes and bitmaps come back as IntPtr, so the caller must release them
 * through ReleaseDC or DeleteObject. The enum supplies the system command codes of caption
 * buttons.
 */
using System;
using System.Runtime.InteropServices;

namespace Crownwood.DotNetMagic.Win32
{
    /// <summary>
    /// Rectangle as the Win32 API lays it out: left, top, right and bottom edges.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeRect
    {
        /// <summary>
        /// Right and Bottom are edges, not sizes: width is Right - Left, so a 100 by 50 area at
        /// 10,20 holds 10, 20, 110, 70.
        /// </summary>
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// LOGBRUSH: style, colour and hatch (for a pattern brush, the bitmap handle).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeBrushInfo
    {
        public uint lbStyle;
        public uint lbColor;
        public uint lbHatch;
    }

    /// <summary>
    /// NCCALCSIZE_PARAMS: the proposed window rectangle first, then the old window and client
    /// rectangles, and the WINDOWPOS pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NcCalcSizeParams
    {
        /// <summary>
        /// On WM_NCCALCSIZE with wParam true, the window procedure writes the new client area into
        /// this first rectangle, so the field order cannot change.
        /// </summary>
        public NativeRect rgrc0;
        public NativeRect rgrc1;
        public NativeRect rgrc2;
        public IntPtr lppos;
    }

    /// <summary>
    /// TRACKMOUSEEVENT: the size of the structure, the TME_ flags, the window and the hover time.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TrackMouseEventData
    {
        /// <summary>
        /// Must be set to the marshalled size of this structure before TrackMouseEvent is called,
        /// or the call fails.
        /// </summary>
        public uint cbSize;
        public uint dwFlags;
        /// <summary>
        /// IntPtr gives this field a different size in 32-bit and 64-bit processes, so the right
        /// cbSize depends on the process bitness.
        /// </summary>
        public IntPtr hwndTrack;
        public uint dwHoverTime;
    }

    /// <summary>
    /// The WM_SYSCOMMAND codes a caption button sends.
    /// </summary>
    public enum CaptionHitTest : uint
    {
        Minimize = 0xF020,
        Maximize = 0xF030,
        Close = 0xF060,
        Restore = 0xF120
    }

    /// <summary>
    /// Window and device-context functions of user32.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Each DC returned by GetDC or GetWindowDC must be handed back through ReleaseDC with the
        /// same window handle. GetDC covers the client area, while GetWindowDC covers the whole
        /// window, non-client frame included.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        /// <summary>
        /// Fills rect in screen coordinates.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref NativeRect rect);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool RedrawWindow(IntPtr hWnd, IntPtr rectUpdate, IntPtr hRgnUpdate, uint flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, uint wParam, uint lParam);

        /// <summary>
        /// Grows a client rectangle in place to the window rectangle that the given styles would
        /// need.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool AdjustWindowRectEx(ref NativeRect rect, int style, bool menu, int exStyle);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool TrackMouseEvent(ref TrackMouseEventData tme);

        /// <summary>
        /// For the whole process, stops the system from replacing a window that stops responding
        /// with a ghost window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void DisableProcessWindowsGhosting();
    }

    /// <summary>
    /// Theme functions of uxtheme.
    /// </summary>
    public static class ThemeNative
    {
        [DllImport("uxtheme.dll")]
        public static extern bool IsAppThemed();

        [DllImport("uxtheme.dll")]
        public static extern bool IsThemeActive();

        /// <summary>
        /// Declared with Unicode strings because uxtheme exports this function only in
        /// wide-character form; the result is an HRESULT, zero on success.
        /// </summary>
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        public static extern int SetWindowTheme(IntPtr hWnd, string subAppName, string subIdList);
    }

    /// <summary>
    /// Region, brush and device-context functions of gdi32.
    /// </summary>
    public static class GdiNative
    {
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);

        /// <summary>
        /// dest must already be a region; it receives the combination, and the return value is a
        /// region type code.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern int CombineRgn(IntPtr dest, IntPtr src1, IntPtr src2, int flags);

        /// <summary>
        /// Regions, brushes and bitmaps created through these calls stay allocated until
        /// DeleteObject is called on them.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateRectRgnIndirect(ref NativeRect rect);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateBrushIndirect(ref NativeBrushInfo brush);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern int SelectClipRgn(IntPtr hDC, IntPtr hRgn);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern int GetClipBox(IntPtr hDC, ref NativeRect rectBox);

        /// <summary>
        /// Returns the object that was selected before. That object has to be selected back before
        /// the new one is deleted, because an object still selected into a DC is not freed.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool PatBlt(IntPtr hDC, int x, int y, int width, int height, uint rop);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int width, int height);

        /// <summary>
        /// The excluded area covers columns left to right - 1 and rows top to bottom - 1.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern int ExcludeClipRect(IntPtr hDC, int left, int top, int right, int bottom);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool BitBlt(IntPtr hDC, int x, int y, int width, int height, IntPtr hSrcDC, int xSrc, int ySrc, int rop);
    }
}
