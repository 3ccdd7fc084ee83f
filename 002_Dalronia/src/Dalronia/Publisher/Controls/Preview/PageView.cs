/*
 * Scrolling preview panel that stacks one PagePreview control per document page and keeps a
 * PageViewState with the current one-based page, the zoom and the layout mode. Commands arrive
 * from a navigator, a page list and a bookmark tree through the Attach methods. Wheel, scroll and
 * resize events update the same state. PageChanged is raised with the state when the page changes.
 * The state is created only when a document with pages is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalronia.Drawing.Layout;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Controls.Preview
{
	using ImageResource = Dalronia.Drawing.Markup.Fragments.ImageResource;
	using PageBounds = Dalronia.BoundingBox;
	internal class PageView: FlowLayoutPanel
	{
		#region Fields

        private IContainer  components;

        private Document       document;
		private PageViewState       state;
        private int             lastShownPage;

		private ControlItemHandler       pageChanged;

		#endregion

        #region System

        protected override void Dispose (bool disposing)
        {
            if (disposing && components != null)
                components.Dispose ();
            base.Dispose (disposing);
        }

        /// <summary>
        /// A top-down flow without wrapping puts every page below the previous one in a single
        /// column.
        /// </summary>
        private void InitializeComponent ()
        {
            this.SuspendLayout ();
            this.AutoScroll = true;
            this.BackColor = SystemColors.AppWorkspace;
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            this.Scroll += HandleScroll;
            this.ResumeLayout (false);
        }
        #endregion 
		
		#region Shortens

		public event ControlItemHandler PageChanged
		{
			add {pageChanged += value;}
			remove {pageChanged -= value;}
		}

        public Document Document
        {
            get
            {
                return document;
            }
            set
            {
                ClearDocument ();
                document = value;
                SetDocument ();
            }
        }

        public int CurrentPage
		{
			get
			{
				if (document == null)   return 0;
				
				if (state.LayoutMode == ControlPart.SinglePage)
					return state.CurrentPage;

				// In continuous mode, the scroll value as a fraction of its maximum is multiplied
				// by the page count, 0.2 is added, and the result is truncated and made one-based.
				// With 10 pages, Value 450 and Maximum 1000, this gives 4.5 + 0.2 = 4.7, so page
				// 5.
				double scroll = (double) this.VerticalScroll.Value / this.VerticalScroll.Maximum;

				return (int) (scroll * document.Pages.Count + 0.2) + 1;
			}
		}
		#endregion

		#region ctor/init

        public PageView ()
        {
            InitializeComponent ();
            AttachEvents ();
        }

	    public PageView (IContainer container)
	    {
	        container.Add (this);

            InitializeComponent ();
            AttachEvents ();
	    }

        private void AttachEvents ()
        {
            this.Resize += HandleResize;
            this.Scroll += HandleScroll;
            this.MouseClick += HandleMouseClick;
            this.MouseWheel += HandleMouseWheel;
        }
		#endregion

		#region events
		
		public void AttachSource (PageFlowNavigator navigator)
		{
			navigator.setFlowDocumentView (this);
			navigator.EventPageZoomChanged += HandleZoomChanged;
			navigator.EventPageNumberChanged += HandlePageRequested;
			navigator.EventPageModeChanged += HandleLayoutChanged;
		}

		public void AttachNavigator (PageListView listView)
		{
			listView.AttachSource (this);
			listView.PageSelected += HandlePageSelected;
		}

		public void AttachLayout (BookmarkTree tree)
		{
            tree.NodeInvoked += HandleNodeInvoked;
		}
		#endregion
		
		#region methods
		/// <summary>
		/// The panel is hidden while the page controls are added. The state is rebuilt for the new
		/// page count after layout, and listeners are told. A null document or null page list
		/// returns early and leaves the state as it was.
		/// </summary>
		private void SetDocument ()
		{
			if (document == null || document.Pages == null)
				return;

			this.SuspendLayout ();
            
            Hide ();

			foreach (PagePreview page in document.Pages)
				Controls.Add (page);

            ResumeLayout ();
            Show ();

            UpdateLayout ();

            state = new PageViewState (document.Pages.Count);
			if (pageChanged != null)
				pageChanged (this, state);
		}

        private void ClearDocument ()
		{
			this.SuspendLayout ();
			Controls.Clear ();
			this.ResumeLayout ();
			document = null;
		}

		private void UpdateLayout()
		{
			this.SuspendLayout ();

            if (document != null && document.Pages != null && document.Pages.Count > 0)
            {
                PagePreview page = document.Pages [0];

                // Centers the pages by setting the left padding to half of the extra width,
                // measured against the first page only. A 1000-pixel panel with an 800-pixel page
                // gets 100; a narrower panel gets 3.
                this.Padding = new Padding(this.Width > page.Width ? (this.Width - page.Width) / 2 : 3, 3, 3, 3);
            }

            ResumeLayout();
		}

		private void UpdateCurrentPage ()
		{
            // Acts only when the scroll-derived page differs from the stored one, so scrolling
            // within a page raises no event.
            if (CurrentPage != state.CurrentPage)
			{
				state.CurrentPage = CurrentPage;

				if (pageChanged != null)
					pageChanged (this, state);
				
				RefreshVisiblePage ();
			}
		}

        /// <summary>
        /// Page is one-based, and offset is the fraction down that page. In continuous mode, page 3
        /// of 10 with offset 0.5 sets the scroll to 25% of its maximum. In single-page mode only
        /// that page stays visible, and the offset scrolls within it.
        /// </summary>
        private void ScrollToPage (int page, double offset)
        {
            if (document == null)
                return;

            if (state.LayoutMode == ControlPart.Continuous)
            {
                double value = (page - 1.0 + offset) / document.Pages.Count;

                this.VerticalScroll.Value = (int) (this.VerticalScroll.Maximum * value);
                this.VerticalScroll.Value = (int) (this.VerticalScroll.Maximum * value);

                RefreshVisiblePage ();
            }

            if (state.LayoutMode == ControlPart.SinglePage)
            {
                this.SuspendLayout();

                foreach (PagePreview p in Controls)
                    p.Visible = p.PageIndex + 1 == page;

                this.VerticalScroll.Value = (int) (offset * this.VerticalScroll.Maximum);
                ResumeLayout();
            }
        }

		#region another
		private void NavigateTo (ImageResource resource)
		{
            // Only fragments that are page locators can be navigated to; any other resource is
            // ignored.
            PageLocator locator = resource.Fragment as PageLocator;
			
            if (locator == null)
				return;

			Page page;
			PageBounds bounds;
			locator.GetLocation (out page, out bounds);

			// The +1 gives the one-based page used by the state. viewingY is the target's distance
			// below the page top as a fraction of page height: a target top of 200 on a page with
			// top 0 and height 800 gives 0.25.
			int pageNumber = page.Number + 1;
			double viewingY = (bounds.Top - page.Bounds.Top) / page.Bounds.Height;

			state.CurrentPage = pageNumber;
			ScrollToPage (pageNumber, viewingY);

			if (pageChanged != null)
				pageChanged (this, state);
		}

		/// <summary>
		/// Switching mode always returns the scroll to the top. In single-page mode only the
		/// current page stays visible.
		/// </summary>
		private void ApplyLayoutMode (ControlPart layoutMode)
        {
            this.SuspendLayout ();

            switch (layoutMode)
            {
                case ControlPart.Continuous:
                    foreach (PagePreview p in this.Controls)
                        p.Visible = true;

                    break;

                case ControlPart.SinglePage:
                    foreach (PagePreview p in this.Controls)
                        p.Visible = p.PageIndex + 1 == state.CurrentPage;
                    break;
            }

            this.VerticalScroll.Value = 0;

            this.ResumeLayout ();
        }
		
        private void ApplyZoom (PageViewState newState)
        {
			if (newState.Zoom < 0)
				return;
			
			// Scale multiplies each control's current size, so the factor is the ratio of the new
			// zoom to the old. Going from 100 to 150 gives 1.5, and going from 150 back to 100
			// gives about 0.67.
			float k = 100.0f / state.Zoom * (newState.Zoom / 100.0f);
				
			this.SuspendLayout ();

            foreach (PagePreview page in this.Controls)
                page.Scale (new SizeF (k, k));

			this.ResumeLayout ();

			UpdateLayout ();
			this.Refresh ();

			// The state is replaced only after scaling, because the ratio above reads the old
			// zoom.
			state = newState;
			UpdateCurrentPage ();
		}
		#endregion
		#endregion
		
		#region VWDControl

		#region event
		private void HandleMouseWheel (object sender, MouseEventArgs e)
		{
			// Ctrl plus the wheel zooms. One standard notch of 120 changes the zoom by 12.
			if ((ModifierKeys & Keys.Control) != 0)
			{
				PageViewState s;
				s = new PageViewState ();

				s = state;
				s.Zoom += e.Delta / 10;

				ApplyZoom (s);
				
				if (pageChanged != null)
					pageChanged (this, state);
			}
		}

		private void HandleResize (object sender, EventArgs e)
		{
			// Only continuous mode depends on the panel width for centering and on the scroll
			// position for the page.
			if (state.LayoutMode != ControlPart.Continuous)
				return;

			UpdateLayout ();

			UpdateCurrentPage ();
		}

		private void HandleScroll (object sender, ScrollEventArgs e)
		{
			// Scrolling with Ctrl held belongs to wheel zooming, so it doesn't change the page.
			if ((ModifierKeys & Keys.Control) != 0)	return;

			if (state.LayoutMode != ControlPart.Continuous)
				return;

			if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
                UpdateCurrentPage();
		}
		#endregion
		
		#region event handlers (command)
		private void HandleZoomChanged (object sender, PageViewState newState)
		{
			ApplyZoom (newState);
		}
		
		private void HandlePageRequested (object sender, PageViewState newState)
		{
			state.CurrentPage = newState.CurrentPage;
            ScrollToPage (state.CurrentPage, 0);

			if (pageChanged != null)
				pageChanged (this, state);
		}

		private void HandleLayoutChanged (object sender, PageViewState newState)
		{
			state.LayoutMode = newState.LayoutMode;
			ApplyLayoutMode (newState.LayoutMode);
		}
		#endregion 
		
		#region event handlers (control)
		private void HandlePageSelected (object sender, int pageNumber)
		{
			state.CurrentPage = pageNumber;
			ScrollToPage (pageNumber, 0);

			if (pageChanged != null)
				pageChanged (this, state);
		}

        private void HandleNodeInvoked(object sender, ImageResource resource)
        {
            if (resource == null) return;
            NavigateTo(resource);
        }
		#endregion
		
		#region native events 

		private void HandleMouseClick (object sender, MouseEventArgs e)
		{
			// Wheel messages go to the focused control, so a click lets the panel receive them.
			this.Focus ();
		}
		#endregion
		
		#region another
		private void RefreshVisiblePage ()
		{
            // Runs only for continuous documents of at least 20 pages. When the current page is
            // more than 20 pages from the last one handled, its control is hidden, shown again and
            // remembered. Controls are indexed by zero-based page because they were added in page
            // order.
            if (document == null || document.Pages.Count < 20 || state.LayoutMode != ControlPart.Continuous)
			    return;

            int page = state.CurrentPage - 1;

            if (Math.Abs(page - lastShownPage) > 20)
            {
                this.Controls[page].Hide();
                this.Controls[page].Show();
                lastShownPage = page;
            }
		}
		#endregion
		#endregion
	}
}
