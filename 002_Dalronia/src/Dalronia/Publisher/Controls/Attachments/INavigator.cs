/*
 * Scrolling page view that hosts one Page control per document page in a single top-down column
 * and keeps a NavigationState of zoom, current page and page mode. Assigning Document removes the
 * old controls, adds the new pages, centers them, resets the state to page 1 at 100% in continuous
 * mode, and raises StateChanged. Page-flow navigators, thumbnail lists and bookmark panels connect
 * through the Attach methods, and their page, zoom, mode and bookmark events move this view, which
 * rebroadcasts its state. Ctrl+wheel zooms; in continuous mode, plain scrolling and resizing
 * recompute the current page from the scroll position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GoToAction = Dalronia.Drawing.Navigation.GoToAction;

namespace Dalronia.Publisher.Controls.Attachments
{
    internal class INavigator: FlowLayoutPanel
    {
        private Document _document = null;
        /// <summary>
        /// A value type, so copies are independent and changes to a copy reach the view only when
        /// assigned back. Before any document opens, it holds default values: zoom 0 and page 0.
        /// </summary>
        private NavigationState _state;
        /// <summary>
        /// Zero-based index of the page last repainted by RefreshCurrentPage; it lets repaints for
        /// nearby pages be skipped.
        /// </summary>
        private int _lastRefreshedIndex = 0;
        private new System.ComponentModel.IContainer components = null;

        #region Public Properties and Events
        public Document Document
        {
            get { return _document; }
            set
            {
                execute_doc_closed();
                _document = value;
                execute_doc_opened();
            }
        }

        /// <summary>
        /// Returns a one-based page number. Single-page mode returns the stored page, while
        /// continuous mode estimates the page from the vertical scroll fraction.
        /// </summary>
        public int VisiblePage
        {
            get
            {
                if (_document == null)
                    return 0;

                if (_state.PageMode == PageMode.SinglePage)
                {
                    return _state.CurrentPage;
                }
                else
                {
                    // Example: Value 500, Maximum 1000 and 10 pages give 0.5 * 10 + 0.2 = 5.2,
                    // which truncates to 5, plus 1 = page 6. Value 0 gives page 1. The 0.2 makes
                    // the count advance a fifth of a page's share of the scroll range before the
                    // next page starts.
                    double scrollFactor = (
                        (double)(this.VerticalScroll.Value) /
                        (double)(this.VerticalScroll.Maximum)
                        );
                    return (int)(
                        scrollFactor * _document.Pages.Count + 0.2
                        ) + 1;
                }
            }
        }

        public event PageChangedHandler StateChanged;
        #endregion

        #region Contructor
        public INavigator()
        {
            InitializeComponent();
            InitializeEvents();
        }

        public INavigator(System.ComponentModel.IContainer container)
        {
            container.Add(this);

            InitializeComponent();
            InitializeEvents();
        }
        #endregion

        private void InitializeEvents()
        {
            this.Resize +=
                new EventHandler(
                    HandleResize
                );

            this.Scroll +=
                new ScrollEventHandler(
                    HandleScroll
                );

            this.MouseClick +=
                new MouseEventHandler(
                    HandleMouseClick
                );

            this.MouseWheel +=
                new MouseEventHandler(HandleMouseWheel);
        }

        /// <summary>
        /// Binds the navigator to this view and subscribes to its zoom, page and page-mode events.
        /// Each call adds another set of handlers, so attach a navigator once.
        /// </summary>
        public void AttachNavigator(PageFlowNavigator navigator)
        {
            navigator.BindNavigator(this);
            navigator.ZoomChanged += new PageChangedHandler(HandleZoomChanged);
            navigator.PageChanged += new PageChangedHandler(HandlePageChanged);
            navigator.PageModeChanged += new PageChangedHandler(HandlePageModeChanged);
        }

        /// <summary>
        /// HandlePageSelected treats the reported page number as one-based.
        /// </summary>
        public void AttachThumbnails(ThumbnailList thumbnails)
        {
            thumbnails.BindNavigator(this);
            thumbnails.PageSelected += new PageIndexHandler(HandlePageSelected);
        }

        public void AttachBookmarks(BookmarksPanel bookmarks)
        {
            bookmarks.LinkSelected += new PageEventHandler(HandleBookmarkSelected);
        }

        #region Private methods
        private void execute_doc_opened()
        {
            // There is nothing to show without a document or pages; Pages is null when the
            // document has no publication.
            if (_document == null || _document.Pages == null)
                return;

            this.SuspendLayout();

            // The panel stays hidden while every page is added, then is shown again before
            // UpdateLayout computes padding from the panel width.
            this.Hide();
            
            foreach (Page page in _document.Pages)
            {
                this.Controls.Add(page);
            }

            this.ResumeLayout();
            this.Show();

            UpdateLayout();

            // The state is rebuilt after the pages are in place, with the page count from the
            // document. Listeners receive page 1, 100% and continuous mode right away.
            _state = new NavigationState(_document.Pages.Count);

            if (StateChanged != null)
            {
                StateChanged(this, _state);
            }
        }

        private void execute_doc_closed()
        {
            this.SuspendLayout();
            
            this.Controls.Clear();
            
            this.ResumeLayout();

            _document = null;
        }

        /// <summary>
        /// Centers the column on the first page's width. A panel 800 wide with a page 600 wide
        /// gives a left padding of (800 - 600) / 2 = 100. When the panel is not wider, the left
        /// padding is 3, and the other sides are always 3.
        /// </summary>
        private void UpdateLayout()
        {
            this.SuspendLayout();

            if (_document != null && _document.Pages != null && _document.Pages.Count > 0)
            {
                Page page = _document.Pages[0];

                this.Padding =
                    new Padding(
                        this.Width > page.Width ? (this.Width - page.Width) / 2 : 3, 3, 3, 3);
            }


            this.ResumeLayout();
        }

        /// <summary>
        /// Acts only when the scroll-derived page differs from the stored one, so listeners are
        /// notified once per page change rather than on every scroll step.
        /// </summary>
        private void SyncCurrentPage()
        {
            if (VisiblePage != _state.CurrentPage)
            {
                _state.CurrentPage = VisiblePage;
                if (StateChanged != null)
                {
                    StateChanged(this, _state);
                }
                RefreshCurrentPage();
            }
        }

        /// <summary>
        /// pageNumber is one-based; offset is the fraction of the page's height to scroll into,
        /// where 0 is the page top.
        /// </summary>
        private void ScrollToPage(Int32 pageNumber, Double offset)
        {
            if (_document == null)
                return;

            if (_state.PageMode == PageMode.Continuous)
            {
                // Example: page 3 of 10 with offset 0.5 gives (3 - 1 + 0.5) / 10 = 0.25, so the
                // scroll goes to a quarter of Maximum. The mapping treats every page as an equal
                // share of the scroll range.
                double scrollFactor = ((
                    (double)pageNumber - 1 + offset) /
                    _document.Pages.Count);
                this.VerticalScroll.Value =
                    (int)(this.VerticalScroll.Maximum * scrollFactor);

                this.VerticalScroll.Value =
                    (int)(this.VerticalScroll.Maximum * scrollFactor);

                RefreshCurrentPage();
            }

            if (_state.PageMode == PageMode.SinglePage)
            {
                this.SuspendLayout();

                // Single-page mode shows only the target page, and offset then positions the view
                // within that page's scroll range.
                foreach (Page page in this.Controls)
                {
                    page.Visible = page.PageIndex + 1 == pageNumber;
                }

                this.VerticalScroll.Value = (int)(offset * this.VerticalScroll.Maximum);

                this.ResumeLayout();
            }
        }

        private void NavigateTo(Dalronia.Drawing.Destinations.Link link)
        {
        }

        /// <summary>
        /// Only DeferredAction destinations are followed; any other destination returns without
        /// moving.
        /// </summary>
        private void NavigateTo(GoToAction action)
        {
            Dalronia.Drawing.Destinations.DeferredAction pos = action.Destination as Dalronia.Drawing.Destinations.DeferredAction;
            if (pos == null)
            {
                return;
            }

            Dalronia.Publisher.Rendering.PublishedPage page;
            BoundingBox position;
            pos.ResolveTarget(out page, out position);

            // NumberValue is zero-based, so adding 1 gives the one-based number that ScrollToPage
            // expects.
            Int32 pageNum = page.NumberValue + 1;

            // The offset is the fraction of the page height between the page box's top and the
            // target's top. Example: box Top 792, Height 792 and target Top 396 give |396 - 792| /
            // 792 = 0.5, halfway down. Abs keeps the result positive whichever way the y axis
            // runs.
            double top = Math.Abs(
                (position.Top - page.BBox.Top) /
                (double)page.BBox.Height
                );

            // The state is set before scrolling, so RefreshCurrentPage, which reads
            // _state.CurrentPage, works on the target page.
            _state.CurrentPage = pageNum;
            ScrollToPage(pageNum, top);

            if (StateChanged != null)
            {
                StateChanged(this, _state);
            }
        }

        /// <summary>
        /// Continuous mode shows every page and single-page mode shows only the current page. Any
        /// other mode leaves visibility as it is, and the scroll returns to the top in every case.
        /// </summary>
        private void ApplyPageMode(PageMode pageMode)
        {
            this.SuspendLayout();

            switch (pageMode)
            {
                case PageMode.Continuous:

                    foreach (Page page in this.Controls)
                    {
                        page.Visible = true;
                    }
                    break;

                case PageMode.SinglePage:

                    foreach (Page page in this.Controls)
                    {
                        page.Visible = page.PageIndex + 1 == _state.CurrentPage;
                    }
                    break;
            }

            this.VerticalScroll.Value = 0;

            this.ResumeLayout();
        }

        /// <summary>
        /// A negative zoom is ignored. Pages are scaled from their current size, so the factor is
        /// the ratio of new to old: 100 to 120 gives 1.2, and 120 to 100 gives about 0.833. _state
        /// is replaced only after scaling, because the factor needs the old zoom.
        /// </summary>
        private void ApplyZoom(NavigationState newState)
        {
            if (newState.Zoom < 0) return;

            float factor = 100.0f / _state.Zoom * (newState.Zoom / 100.0f);

            this.SuspendLayout();

            foreach (Page page in this.Controls)
            {
                page.Scale(new SizeF(factor, factor));
            }

            this.ResumeLayout();
            UpdateLayout();

            this.Refresh();

            _state = newState;
            SyncCurrentPage();
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Only continuous mode recenters and recomputes the page; in single-page mode a resize is
        /// ignored.
        /// </summary>
        private void HandleResize(object sender, EventArgs e)
        {
            if (_state.PageMode != PageMode.Continuous)
                return;
            
            UpdateLayout();
            SyncCurrentPage();
        }

        private void HandleScroll(object sender, ScrollEventArgs e)
        {
            // With Ctrl held, the wheel zooms instead (see HandleMouseWheel), so that scroll is
            // not treated as page movement.
            if ((Control.ModifierKeys & Keys.Control) != 0)
                return;

            if (_state.PageMode != PageMode.Continuous)
                return;

            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                SyncCurrentPage();
            }
        }

        /// <summary>
        /// Ctrl+wheel changes zoom by e.Delta / 10 in integer division: one notch of 120 adds 12
        /// percent, and -120 subtracts 12. The change is made on a copy so ApplyZoom can compare
        /// the old and new zoom.
        /// </summary>
        private void HandleMouseWheel(object sender, MouseEventArgs e)
        {
            if ((Control.ModifierKeys & Keys.Control) != 0)
            {
                NavigationState newState;
                newState = _state;
                newState.Zoom = newState.Zoom + e.Delta / 10;
                ApplyZoom(newState);
                if (StateChanged != null)
                {
                    StateChanged(this, _state);
                }
            }
        }

        private void HandleZoomChanged(object sender, NavigationState newState)
        {
            ApplyZoom(newState);
        }

        /// <summary>
        /// Only the page number is taken from the navigator's state. The view scrolls to the top of
        /// that page and rebroadcasts its own full state.
        /// </summary>
        private void HandlePageChanged(object sender, NavigationState newState)
        {
            _state.CurrentPage = newState.CurrentPage;
            ScrollToPage(_state.CurrentPage, 0);
            if (StateChanged != null)
            {
                StateChanged(this, _state);
            }
        }

        /// <summary>
        /// The mode is stored in _state so VisiblePage and the scroll and resize handlers follow
        /// it. No StateChanged is raised here.
        /// </summary>
        private void HandlePageModeChanged(object sender, NavigationState newState)
        {
            _state.PageMode = newState.PageMode;
            ApplyPageMode(newState.PageMode);
        }

        private void HandlePageSelected(object sender, Int32 pageNumber)
        {
            _state.CurrentPage = pageNumber;
            ScrollToPage(pageNumber, 0);
            if (StateChanged != null)
            {
                StateChanged(this, _state);
            }
        }

        /// <summary>
        /// Null arrives when the picked bookmark's anchor was not a GoToAction.
        /// </summary>
        private void HandleBookmarkSelected(object sender, GoToAction action)
        {
            if (action == null)
                return;

            NavigateTo(action);
        }

        /// <summary>
        /// The panel takes focus on click so wheel events reach it. A click on a Page also hands
        /// focus here.
        /// </summary>
        private void HandleMouseClick(object sender, MouseEventArgs e)
        {
            this.Focus();
        }

        /// <summary>
        /// Forces a repaint only in continuous mode, on documents of at least 20 pages, and only
        /// when the current page is more than 20 pages from the last repainted one. Example: last
        /// index 0 and current page 25 give index 24, and 24 &gt; 20, so that control is hidden,
        /// shown, and stored. This relies on Controls order matching page order, as added in
        /// execute_doc_opened.
        /// </summary>
        private void RefreshCurrentPage()
        {
            if (_document.Pages.Count < 20 || _state.PageMode != PageMode.Continuous)
                return;

            int indx = _state.CurrentPage - 1;
            if (Math.Abs(indx - _lastRefreshedIndex) > 20)
            {
                this.Controls[indx].Hide();
                this.Controls[indx].Show();
                _lastRefreshedIndex = indx;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// AutoScroll with a top-down flow and no wrapping lays the pages out as one vertically
        /// scrolling column.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScroll = true;
            this.BackColor = SystemColors.AppWorkspace;
            this.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.WrapContents = false;

            this.Scroll +=
                new ScrollEventHandler(this.HandleScroll);

            this.ResumeLayout(false);
        }
        #endregion
    }
}
