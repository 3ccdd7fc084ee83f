/*
 * Shows a list of pages in a scrollable control, either stacked (continuous) or one at a time,
 * scaled by zoom and screen resolution and turned by a rotation. Every setting change goes through
 * UpdateLayout. UpdateLayout sizes the scroll area from PageSize, rebuilds the link hot spots
 * through CollectHotSpots and repaints. OnPaint and CollectHotSpots both take page placement from
 * PageTransform, so drawn pages and clickable areas line up. That transform includes the scroll
 * offset, so hot spots are rebuilt on every scroll, and mouse events are passed on to them.
 */
namespace Dalronia.Drawing.Document.Rendering.Preview
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using Rectangle2 = Dalronia.Core.Rectangle2;

    /// <summary>
    /// The window of the GDI+ preview: shows the pages that the TIFF/GDI+ writer drew (PoweredByBadge
    /// pages), one below the other or one at a time, with zoom, rotation, named destinations and the
    /// link areas of each page.
    /// </summary>
    internal class PreviewControl : UserControl, IViewer
    {
        /// <summary>
        /// Margin in pixels around each page and between stacked pages.
        /// </summary>
        private const int Gap = 10;

        /// <summary>
        /// Entries are cast to Page2 in layout and painting, so every element must be one.
        /// </summary>
        private ArrayList pages = new ArrayList();
        /// <summary>
        /// Pointer handlers in control coordinates, valid only for the current layout and scroll
        /// position; cleared and refilled by CollectHotSpots.
        /// </summary>
        private ArrayList hotSpots = new ArrayList();
        private Hashtable context;
        private PreviewHost selection;
        /// <summary>
        /// Zoom in percent; 100 shows a page at its size in points converted by Dpi.
        /// </summary>
        private int zoom = 100;
        private int scale;
        private int rotation;
        /// <summary>
        /// Index of the page shown in single-page layout and the base for NextPage and
        /// PreviousPage; GoToPage keeps it in range.
        /// </summary>
        private int current;
        /// <summary>
        /// Only changes painting: every shown page gets a translucent highlight.
        /// </summary>
        private bool allSelected;
        private CursorKind cursorMode = CursorKind.None;
        private ViewLayout viewMode = ViewLayout.Continuous;

        public PreviewControl()
        {
            DoubleBuffered = true;
            AutoScroll = true;
            BackColor = SystemColors.AppWorkspace;
        }

        #region IViewer properties
        public int Zoom
        {
            get { return zoom; }
            set
            {
                // Values below 1 are raised to 1, so ZoomOut never reaches 0 and PageSize never
                // gets a zero factor.
                if (value < 1) value = 1;
                zoom = value;
                UpdateLayout();
            }
        }

        /// <summary>
        /// Screen dots per inch at zoom 100; 0 takes the resolution of the display.
        /// </summary>
        public new int Scale
        {
            get { return scale; }
            set { scale = value; UpdateLayout(); }
        }

        public CursorKind CursorMode
        {
            get { return cursorMode; }
            set
            {
                cursorMode = value;
                // Only Pan gets the hand cursor; every other mode shows the default cursor.
                Cursor = value == CursorKind.Pan ? System.Windows.Forms.Cursors.Hand : System.Windows.Forms.Cursors.Default;
            }
        }

        public ViewLayout ViewMode
        {
            get { return viewMode; }
            set { viewMode = value; UpdateLayout(); }
        }

        /// <summary>
        /// Named destinations: name to PageLocation.
        /// </summary>
        public Hashtable Context
        {
            get { return context; }
            set { context = value; }
        }

        public PreviewHost Selection
        {
            get { return selection; }
            set { selection = value; UpdateLayout(); }
        }

        public int PageCount
        {
            get { return pages.Count; }
        }
        #endregion

        #region IViewer methods
        public void SetPages(ArrayList pages)
        {
            // A null list becomes an empty one, so PageCount and the layout code can always count
            // on a list.
            this.pages = pages == null ? new ArrayList() : pages;
            current = 0;
            UpdateLayout();
        }

        public void ZoomIn()
        {
            // The added 1 keeps zoom moving at small values: from 3, 3*5/4 is 3 and would stick,
            // but with the 1 it becomes 4. From 100 it gives 126.
            Zoom = zoom * 5 / 4 + 1;
        }

        public void ZoomOut()
        {
            // Integer division: 100 becomes 80; 1 becomes 0, which the setter raises back to 1.
            Zoom = zoom * 4 / 5;
        }

        /// <summary>
        /// Pages are numbered from 0.
        /// </summary>
        public void GoToPage(int page)
        {
            if (pages.Count == 0) return;
            // Out-of-range numbers are clamped to the first or last page rather than rejected.
            current = Math.Max(0, Math.Min(pages.Count - 1, page));
            // In continuous layout all pages are already laid out, so scrolling to the page's top
            // is enough. In single-page layout the shown page and the scroll size change, so the
            // layout is redone.
            if (viewMode == ViewLayout.Continuous)
                AutoScrollPosition = new Point(0, PageTop(current));
            else
                UpdateLayout();
            Invalidate();
        }

        public void NextPage() { GoToPage(current + 1); }
        public void PreviousPage() { GoToPage(current - 1); }
        public void FirstPage() { GoToPage(0); }
        public void LastPage() { GoToPage(pages.Count - 1); }

        public void Rotate()
        {
            SetRotation(rotation + 90);
        }

        public void SetRotation(int angle)
        {
            // Normalises to 0..359, also for negative input: -90 gives 270, 450 gives 90.
            rotation = ((angle % 360) + 360) % 360;
            UpdateLayout();
        }

        public void FitToWindow()
        {
            if (pages.Count == 0) return;
            // Size at zoom 100 of the current page with the rotation already applied, so a turned
            // page fits by its turned sides.
            Size natural = PageSize((Page2)pages[current], 100);
            if (natural.Width <= 0 || natural.Height <= 0) return;
            Size room = ClientSize;
            // Example: a 620x840 client and a natural size of 600x800 give byWidth
            // (620-20)*100/600 = 100 and byHeight (840-20)*100/800 = 102, so zoom becomes 100. A
            // very small client can give 0 or less, which the Zoom setter raises to 1.
            int byWidth = (room.Width - 2 * Gap) * 100 / natural.Width;
            int byHeight = (room.Height - 2 * Gap) * 100 / natural.Height;
            Zoom = Math.Min(byWidth, byHeight);
        }

        public void SetScrollable(bool scrollable)
        {
            AutoScroll = scrollable;
            UpdateLayout();
        }

        public void SelectAll()
        {
            allSelected = true;
            Invalidate();
        }

        public void ClearSelection()
        {
            allSelected = false;
            Invalidate();
        }

        public void Close()
        {
            // Closes the form hosting the control; without one nothing happens.
            Form form = FindForm();
            if (form != null)
                form.Close();
        }

        /// <summary>
        /// Goes to a named destination of the document (an ID link).
        /// </summary>
        public void Navigate(string name)
        {
            // Unknown names, a missing map or a null name are ignored.
            if (context == null || name == null || !context.ContainsKey(name)) return;
            PageLocation location = (PageLocation)context[name];
            // The destination's page is looked up in the current page list; if it is not there, no
            // navigation happens.
            int index = pages.IndexOf(location.Page);
            if (index >= 0)
                GoToPage(index);
        }

        /// <summary>
        /// Opens the target of a URI link.
        /// </summary>
        public void Search(string text)
        {
            if (text != null && text.Length > 0)
                System.Diagnostics.Process.Start(text);
        }
        #endregion

        #region Layout and painting
        private int Dpi
        {
            get
            {
                // A positive Scale wins. Otherwise a Graphics is created on each call to read the
                // display's horizontal resolution.
                if (scale > 0) return scale;
                using (Graphics graphics = CreateGraphics())
                    return (int)graphics.DpiX;
            }
        }

        /// <summary>
        /// The size of a page on the screen at a zoom, after the rotation.
        /// </summary>
        private Size PageSize(Page2 page, int atZoom)
        {
            // Page bounds are in points (1/72 inch). Example: a 612x792 page at 96 dpi and zoom
            // 100 has factor 1.333 and gives 816x1056; rotated by 90 or 270 it is 1056x816. The
            // casts truncate.
            double factor = Dpi / 72.0 * atZoom / 100.0;
            int width = (int)(page.Bounds.Width * factor);
            int height = (int)(page.Bounds.Height * factor);
            return rotation % 180 == 0 ? new Size(width, height) : new Size(height, width);
        }

        private int PageTop(int index)
        {
            // Top of a page in layout coordinates, without the scroll offset. In continuous layout
            // the heights of all earlier pages, each plus a gap, are added. In single-page layout
            // it is always Gap.
            int top = Gap;
            if (viewMode == ViewLayout.Continuous)
            {
                for (int i = 0; i < index; i++)
                    top += PageSize((Page2)pages[i], zoom).Height + Gap;
            }
            return top;
        }

        /// <summary>
        /// Returns boxed indices: every page in continuous layout, otherwise just current; empty
        /// when there are no pages.
        /// </summary>
        private IEnumerable VisiblePages()
        {
            ArrayList result = new ArrayList();
            if (viewMode == ViewLayout.Continuous)
            {
                for (int i = 0; i < pages.Count; i++) result.Add(i);
            }
            else if (pages.Count > 0)
            {
                result.Add(current);
            }
            return result;
        }

        /// <summary>
        /// Maps page space onto the control (scroll position included).
        /// </summary>
        private Matrix PageTransform(int index)
        {
            Page2 page = (Page2)pages[index];
            Size size = PageSize(page, zoom);
            // The page is centred in the wider of the client area and the page plus margins,
            // matching the scroll width set by UpdateLayout.
            int width = Math.Max(ClientSize.Width, size.Width + 2 * Gap);
            int left = (width - size.Width) / 2;
            int top = viewMode == ViewLayout.Continuous ? PageTop(index) : Gap;

            // GDI+ matrix operations prepend by default, so points go through the steps in
            // reverse. First the page bounds map to an unrotated pixel rectangle, which is shifted
            // so its centre sits at the origin and rotated about that centre. Last it moves to the
            // page's slot plus the scroll offset; AutoScrollPosition is negative when scrolled,
            // moving pages up and left.
            Matrix matrix = new Matrix();
            matrix.Translate(AutoScrollPosition.X + left + size.Width / 2f, AutoScrollPosition.Y + top + size.Height / 2f);
            matrix.Rotate(rotation);
            double factor = Dpi / 72.0 * zoom / 100.0;
            float w = (float)(page.Bounds.Width * factor), h = (float)(page.Bounds.Height * factor);
            matrix.Translate(-w / 2, -h / 2);
            Matrix onPage = AffineMatrix.FromRectangles(page.Bounds, new Rectangle2(0, 0, w, h));
            matrix.Multiply(onPage);
            onPage.Dispose();
            // The caller owns the returned matrix and must dispose it.
            return matrix;
        }

        private void UpdateLayout()
        {
            // height starts with the top margin, and each page adds its height and a gap below it,
            // matching PageTop.
            int width = 0, height = Gap;
            foreach (int i in VisiblePages())
            {
                Size size = PageSize((Page2)pages[i], zoom);
                width = Math.Max(width, size.Width + 2 * Gap);
                height += size.Height + Gap;
            }
            // When scrolling is off, the minimum size is cleared, so no scroll bars appear and
            // pages beyond the client area are cut off.
            AutoScrollMinSize = AutoScroll ? new Size(width, height) : Size.Empty;
            CollectHotSpots();
            Invalidate();
        }

        /// <summary>
        /// The link areas of the pages shown, in control coordinates.
        /// </summary>
        private void CollectHotSpots()
        {
            hotSpots.Clear();
            // Without a selection no hot spots are built, so the control offers no links.
            if (selection == null) return;
            foreach (int i in VisiblePages())
            {
                // Pages that are not PageBase carry no destinations and are skipped.
                PageBase page = pages[i] as PageBase;
                if (page == null) continue;
                using (Matrix matrix = PageTransform(i))
                {
                    foreach (ResolvedDestination target in page.CollectDestinations())
                    {
                        HotSpot spot = HotSpot.Create(target, selection, matrix);
                        // HotSpot.Create can return null; such destinations get no clickable area.
                        if (spot != null) hotSpots.Add(spot);
                    }
                }
            }
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            // Hot spots hold control coordinates that include the scroll offset, so they must be
            // rebuilt after every scroll.
            CollectHotSpots();
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Page centring depends on the client width, so the layout and hot spots are redone.
            UpdateLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            VisibilityOptions options = new VisibilityOptions();
            options.Show2 = true;
            foreach (int i in VisiblePages())
            {
                Page2 page = (Page2)pages[i];
                // State is saved and restored per page so one page's transform does not carry over
                // to the next.
                GraphicsState saved = graphics.Save();
                using (Matrix matrix = PageTransform(i))
                {
                    graphics.Transform = matrix;
                    // White sheet behind the page content, drawn in page coordinates.
                    RectangleF sheet = new RectangleF((float)page.Bounds.Left, (float)page.Bounds.Bottom, (float)page.Bounds.Width, (float)page.Bounds.Height);
                    graphics.FillRectangle(Brushes.White, sheet);
                    PoweredByBadge rendered = page as PoweredByBadge;
                    if (rendered != null)
                        rendered.Render(graphics, matrix, options);
                    // Set again after Render so the selection shade uses this page's transform,
                    // whatever Render left on the Graphics.
                    graphics.Transform = matrix;
                    if (allSelected)
                    {
                        // An alpha of 48 of 255 tints the page with the highlight colour while the
                        // content stays visible.
                        using (Brush shade = new SolidBrush(Color.FromArgb(48, SystemColors.Highlight)))
                            graphics.FillRectangle(shade, sheet);
                    }
                }
                graphics.Restore(saved);
            }
        }
        #endregion

        #region Pointer
        private Dalronia.Core.Point2D ToPoint(MouseEventArgs e)
        {
            // Mouse positions are already in client coordinates, the space the hot spots were
            // built in.
            return new Dalronia.Core.Point2D(e.X, e.Y);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            foreach (IPointerHandler spot in hotSpots) spot.MouseMove(ToPoint(e));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            foreach (IPointerHandler spot in hotSpots) spot.MouseDown(ToPoint(e));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A handler can lead to code that clears and refills hotSpots, such as a relayout, and
            // changing an ArrayList during foreach throws, so the loop runs over a copy.
            foreach (IPointerHandler spot in (ArrayList)hotSpots.Clone()) spot.MouseUp(ToPoint(e));
        }
        #endregion
    }
}
