/*
 * A thin bar control that lets the user drag a boundary and reports how far it moved to its
 * IControlStyle host. Mouse down starts a drag only when the host hit-tests the bar and supplies
 * screen bounds. Each mouse move clamps the pointer to those bounds and redraws an inverted
 * outline of the bar at the new position. Mouse up erases the outline and passes the clamped
 * offset along the drag axis to host.SetHover. The bar's thickness comes from host.Opacity or a
 * per-style default, and its colors come from a ColorScheme whose cache is reset when system
 * colors or user preferences change.
 */
namespace Ui.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Ui.Rendering;

    [ToolboxItem(false)]
    public class SplitterBar : Control
    {
        /// <summary>
        /// Default thicknesses in pixels, used by Length when the host gives -1. ThinLength applies
        /// to the menu, IDE and Office 2007 styles, and ThickLength to every other style.
        /// </summary>
        private static int ThinLength = 4;
        private static int ThickLength = 6;

        #region Private fields
        /// <summary>
        /// True between a successful StartDrag and the next EndDrag; mouse moves redraw the outline
        /// only while it is set.
        /// </summary>
        private bool dragging;
        /// <summary>
        /// dragStart and dragCurrent are screen points: the press point and the last clamped
        /// pointer position. Their difference is the offset the outline is shifted by.
        /// </summary>
        private System.Drawing.Point dragStart;
        private System.Drawing.Point dragCurrent;
        /// <summary>
        /// Screen-space area the bar may move within, filled by host.TryGetBounds when a drag
        /// starts; ClampToBounds compares the shifted bar against it.
        /// </summary>
        private System.Drawing.Rectangle dragBounds;
        /// <summary>
        /// Screen rectangle of the outline currently inverted on screen. Rectangle.Empty means none
        /// is showing, so the next draw inverts a single rectangle instead of also re-inverting a
        /// previous one.
        /// </summary>
        private System.Drawing.Rectangle lastDragRect;
        private VisualStyle style;
        private Orientation2 direction;
        private IControlStyle host;
        private ColorScheme colors;
        #endregion

        #region Public members
        /// <summary>
        /// host must be non-null here, since its ForeColor and Style are read. host and colors are
        /// assigned before ApplyStyle because ApplyStyle sets colors.Style and reads Length, which
        /// reads host.Opacity.
        /// </summary>
        public SplitterBar(Orientation2 direction, IControlStyle host)
        {
            this.direction = direction;
            dragging = false;
            this.host = host;
            colors = new ColorScheme();
            style = VisualStyle.Office2007Blue;

            BackColor = this.host.ForeColor;
            ForeColor = SystemColors.ControlText;
            ApplyStyle(this.host.Style);

            // SystemEvents holds this handler, and through it the control, until Dispose removes
            // it.
            SystemEvents.UserPreferenceChanged += new
                UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
        }

        public VisualStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                // Assigning the current value does nothing. Any other value goes through
                // ApplyStyle, which stores the resolved style, resizes the bar and repaints.
                if (style != value)
                {
                    ApplyStyle(value);
                }
            }
        }

        public Orientation2 Direction
        {
            get
            {
                return direction;
            }
            set
            {
                if (direction != value)
                {
                    // Re-applying the current style resizes the bar along the new axis: Height for
                    // Vertical, Width for Horizontal.
                    direction = value;
                    ApplyStyle(style);
                }
            }
        }

        public int Length
        {
            get
            {
                // A host value other than -1 overrides the style default. For example, Opacity 8
                // gives 8 in any style. Opacity -1 with IDE2005 gives ThinLength, 4, and with a
                // style outside the five listed it gives ThickLength, 6.
                int length = host.Opacity;
                if (length == -1)
                {
                    switch (style)
                    {
                        case VisualStyle.MenuItem:
                        case VisualStyle.IDE2005:
                        case VisualStyle.Office2007Blue:
                        case VisualStyle.Office2007Silver:
                        case VisualStyle.Office2007Black:
                            length = ThinLength;
                            break;
                        default:
                            length = ThickLength;
                            break;
                    }
                }
                return length;
            }
            set
            {
                // The assigned value is not stored, because the length is always read from the
                // getter. A value different from the current length only makes ApplyStyle re-read
                // it with the host's current style.
                if (value != Length)
                {
                    ApplyStyle(host.Style);
                }
            }
        }

        /// <summary>
        /// Each key is tested separately, and keys not listed are ignored. The value is unboxed to
        /// the key's type, so a value of another type, or null, throws.
        /// </summary>
        public virtual void SetProperty(AppearanceKey key, object value)
        {
            if (key == AppearanceKey.Length)
            {
                Length = (int)value;
            }
            if (key == AppearanceKey.BackColor)
            {
                BackColor = (Color)value;
                Invalidate();
            }
            if (key == AppearanceKey.Style)
            {
                ApplyStyle((VisualStyle)value);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press while a drag is already running ends it at the press point. Otherwise
            // dragging becomes true only if StartDrag accepted the press.
            if (dragging)
            {
                EndDrag(e);
            }
            else
            {
                dragging = StartDrag(e);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (dragging)
            {
                EndDrag(e);
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The resize cursor follows the host's hit test on every move, whether or not a drag
            // is running. A Vertical bar is sized by its Height and moves up and down, hence
            // SizeNS; a Horizontal one moves sideways.
            if (host != null && host.HitTest(this))
            {
                if (direction == Orientation2.Vertical)
                {
                    Cursor = Cursors.SizeNS;
                }
                else
                {
                    Cursor = Cursors.SizeWE;
                }
            }
            else
            {
                Cursor = Cursors.Arrow;
            }

            if (dragging)
            {
                UpdateDrag(e);
            }
            base.OnMouseMove(e);
        }

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            // Clearing the scheme's cache lets later color reads start from the new system colors.
            colors.Reset();
            base.OnSystemColorsChanged(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Custom filling applies only while BackColor is SystemColors.Control itself.
            // System.Drawing.Color equality also compares known-color identity, so an ARGB-equal
            // color built another way takes the base path.
            if (BackColor == SystemColors.Control)
            {
                switch (style)
                {
                    // Menu and IDE styles fill with the scheme's styled base color, and Office
                    // 2007 styles take their back color from StyleColors for the current style.
                    // Styles other than these five fall through to base.OnPaintBackground.
                    case VisualStyle.MenuItem:
                    case VisualStyle.IDE2005:
                        SolidBrush plainBrush = new SolidBrush(colors.StyledBaseColor);
                        try
                        {
                            e.Graphics.FillRectangle(plainBrush,
                                e.ClipRectangle);
                        }
                        finally
                        {
                            if (plainBrush != null)
                                ((IDisposable)plainBrush).Dispose();
                        }
                        return;

                    case VisualStyle.Office2007Blue:
                    case VisualStyle.Office2007Silver:
                    case VisualStyle.Office2007Black:
                        SolidBrush styledBrush = new SolidBrush(
                            StyleColors.GetBackColor(style));
                        try
                        {
                            e.Graphics.FillRectangle(styledBrush,
                                e.ClipRectangle);
                        }
                        finally
                        {
                            if (styledBrush != null)
                                ((IDisposable)styledBrush).Dispose();
                        }
                        return;
                }
            }

            base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Only the MenuItem style draws a bevel: a light line on the leading edge, then shadow
            // and dark shadow lines on the last two pixel rows or columns. All three are shaded
            // from the host's BackColor rather than the bar's, and unassigned coordinates stay 0.
            if (style == VisualStyle.MenuItem)
            {
                Size size = ClientSize;
                Point[] highlight = new Point[2], shadow = new Point[2], 
                    darkShadow = new Point[2];
                // Vertical bars get horizontal lines. With a 100 by 4 client area: highlight
                // (0,0)-(100,0), shadow (0,2)-(100,2), dark shadow (0,3)-(100,3).
                if (direction == Orientation2.Vertical)
                {
                    shadow[0].Y = shadow[1].Y = size.Height - 2;
                    darkShadow[0].Y = darkShadow[1].Y = size.Height - 1;
                    highlight[1].X = shadow[1].X = darkShadow[1].X = size.Width;
                }
                else
                {
                    // Horizontal bars get vertical lines at x = 0, Width - 2 and Width - 1, each
                    // spanning the full height.
                    shadow[0].X = shadow[1].X = size.Width - 2;
                    darkShadow[0].X = darkShadow[1].X = size.Width - 1;
                    highlight[1].Y = shadow[1].Y = darkShadow[1].Y = size.Height;
                }

                // Nested try/finally blocks dispose each pen even if a later allocation or draw
                // throws.
                Pen lightPen = new Pen(ControlPaint.LightLight(host.BackColor));
                try
                {
                    Pen darkPen = new Pen(ControlPaint.Dark(host.BackColor));
                    try
                    {
                        Pen darkDarkPen = new Pen(ControlPaint.DarkDark(
                            host.BackColor));
                        try
                        {
                            e.Graphics.DrawLine(lightPen, highlight[0], highlight[1]);
                            e.Graphics.DrawLine(darkPen, shadow[0], shadow[1]);
                            e.Graphics.DrawLine(darkDarkPen, darkShadow[0], darkShadow[1]);
                        }
                        finally
                        {
                            if (darkDarkPen != null)
                                ((IDisposable)darkDarkPen).Dispose();
                        }
                    }
                    finally
                    {
                        if (darkPen != null)
                            ((IDisposable)darkPen).Dispose();
                    }
                }
                finally
                {
                    if (lightPen != null)
                        ((IDisposable)lightPen).Dispose();
                }
            }

            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate instance removes the earlier subscription because delegates
                // compare equal by target and method.
                SystemEvents.UserPreferenceChanged -= new
                    UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
                // The scheme was created by this bar, so it is disposed here, which releases its
                // cache.
                colors.Dispose();
            }
            base.Dispose(disposing);
        }

        internal ColorScheme Colors
        {
            get
            {
                return colors;
            }
        }
        #endregion

        #region Private members

        private void ApplyStyle(VisualStyle newStyle)
        {
            // The style field must be updated before Length is read, since Length picks its
            // default from it. colors gets the same resolved style so that the styled colors match
            // the bar.
            style = ColorHelper.ResolveVisualStyle(newStyle);

            colors.Style = style;

            int length = Length;
            if (direction == Orientation2.Vertical)
            {
                Height = length;
            }
            else
            {
                Width = length;
            }
            Invalidate();
        }

        private bool StartDrag(MouseEventArgs e)
        {
            // A drag starts only when the host exists, hit-tests this bar and fills dragBounds.
            // Otherwise false is returned and no outline is drawn.
            if (host != null && host.HitTest(this) && host.TryGetBounds(this,
                ref dragBounds))
            {
                // Clearing lastDragRect makes the first outline a single inverted rectangle at the
                // bar's own position, at offset zero.
                lastDragRect = Rectangle.Empty;
                // Converting to screen coordinates puts dragStart in the same space as dragBounds
                // and the outline rectangles.
                dragStart = PointToScreen(new Point(e.X, e.Y));
                dragCurrent = dragStart;
                DrawDragRectangle(dragCurrent);
                return true;
            }

            return false;
        }

        private void EndDrag(MouseEventArgs e)
        {
            if (host != null)
            {
                // With lastDragRect cleared, this call inverts only the rectangle last drawn at
                // dragCurrent; inverting the same area again removes the outline before the host
                // is told to move.
                lastDragRect = Rectangle.Empty;
                DrawDragRectangle(dragCurrent);

                Point point = PointToScreen(new Point(e.X, e.Y));
                ClampToBounds(ref point);

                // The offset is measured from the press point after clamping. For example, a drag
                // from screen (500,300) released at (540,310), within bounds, passes 40 to
                // SetHover for a Horizontal bar and 10 for a Vertical one.
                Point offset = new Point(point.X - dragStart.X,
                    point.Y - dragStart.Y);
                if (direction == Orientation2.Horizontal)
                {
                    host.SetHover(this, offset.X);
                }
                else
                {
                    host.SetHover(this, offset.Y);
                }
            }
            // The drag ends even when there is no host to notify.
            dragging = false;
        }

        private void UpdateDrag(MouseEventArgs e)
        {
            Point point = PointToScreen(new Point(e.X, e.Y));
            ClampToBounds(ref point);
            // Nothing is redrawn when clamping leaves the point where it was, for example while
            // the pointer moves past a bound. Otherwise, the call with the new point passes the
            // previous and the new rectangle together, so the old outline is inverted away as the
            // new one appears.
            if (point != dragCurrent)
            {
                DrawDragRectangle(dragCurrent);
                dragCurrent = point;
                DrawDragRectangle(dragCurrent);
            }
        }

        /// <summary>
        /// Shifts the bar's current screen rectangle by the pointer offset along the drag axis,
        /// then pulls the point back by however far the shifted bar overshoots dragBounds. Example:
        /// bar at screen X 200, dragStart.X 203 and point.X 150 give offset -53 and bar X 147; with
        /// dragBounds.X 180 the point becomes 183, so the bar lands at 180. If the bar is wider
        /// than the bounds, the right or bottom check runs last and wins.
        /// </summary>
        private void ClampToBounds(ref Point point)
        {
            Point offset = new Point(point.X - dragStart.X,
                point.Y - dragStart.Y);
            Rectangle bar = RectangleToScreen(ClientRectangle);

            if (direction == Orientation2.Horizontal)
            {
                bar.Offset(offset.X, 0);

                if (bar.X < dragBounds.X)
                {
                    point.X += dragBounds.X - bar.X;
                }
                if (bar.Right > dragBounds.Right)
                {
                    point.X -= bar.Right - dragBounds.Right;
                }
            }
            else
            {
                bar.Offset(0, offset.Y);
                if (bar.Y < dragBounds.Y)
                {
                    point.Y += dragBounds.Y - bar.Y;
                }
                if (bar.Bottom > dragBounds.Bottom)
                {
                    point.Y -= bar.Bottom - dragBounds.Bottom;
                }
            }
        }

        private void DrawDragRectangle(Point point)
        {
            // The outline is the bar's screen rectangle shifted by the point's offset from
            // dragStart along the drag axis only, so it slides in one dimension.
            Point offset = new Point(point.X - dragStart.X,
                point.Y - dragStart.Y);
            Rectangle rect = RectangleToScreen(ClientRectangle);

            if (direction == Orientation2.Horizontal)
            {
                rect.Offset(offset.X, 0);
            }
            else
            {
                rect.Offset(0, offset.Y);
            }

            // With no previous outline, a single rectangle is inverted. Otherwise the previous and
            // the new rectangles are passed together, so the previous one is re-inverted as the
            // new one is drawn. lastDragRect then records the new rectangle for the next call.
            if (lastDragRect == Rectangle.Empty)
            {
                GdiHelpers.DrawInvertedRectangle(rect, 0);
            }
            else
            {
                Rectangle[] rects = new Rectangle[2];
                rects[0] = lastDragRect;
                rects[1] = rect;
                GdiHelpers.DrawInvertedRectangles(rects, 0);
            }
            lastDragRect = rect;
        }

        private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Runs for any user preference change, not only color ones; clearing the cache is all
            // it does.
            colors.Reset();
        }
        #endregion

    }
}
