/*
 * Lists one thumbnail item per page of a Document and keeps the list in step with a PageView: page
 * changes in the view select the matching item, and a user's selection raises PageSelected with a
 * 1-based page number.
 */
namespace Dalronia.Publisher.Controls.Preview {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	internal partial class PageListView : ListView {
		private Document document;
		private bool updating;

		public Document Document {
			get { 
				return document;
			}
			set {
				// Must run before the assignment, because ClearPages does nothing while the
				// document field is null.
				ClearPages();
				document = value;
				LoadPages();
			}
		}

		public event ControlIndexHandler PageSelected;

		public PageListView() {
			InitializeComponent();
		}

		public PageListView(IContainer container) {
			container.Add(this);
			InitializeComponent();
		}

		public void AttachSource(PageView pageView) {
			pageView.PageChanged += OnPageChanged;
		}

		private void ClearPages() {
			if (document == null)
				return;

			Items.Clear();
			foreach (Image image in pagesImages.Images)
				image.Dispose();
			pagesImages.Images.Clear();
			GC.Collect();
		}

		private void LoadPages() {
			if (document == null || document.Pages.Count == 0)
				return;

			this.SuspendLayout();
			pagesImages.ImageSize = document.Pages[0].Thumbnail.Size;
			foreach (PagePreview page in document.Pages) {
				pagesImages.Images.Add(page.Thumbnail);
				// The image index equals the page index, since thumbnails are added in page order.
				ListViewItem item = new ListViewItem("Page " + (document.Pages.IndexOf(page) + 1).ToString(),
					document.Pages.IndexOf(page));
				Items.Add(item);
			}
			// Setting updating stops this initial selection from raising PageSelected; the same
			// guard in OnPageChanged keeps selections driven by the view from echoing back.
			updating = true;
			if (Items.Count > 0)
				Items[0].Selected = true;
			updating = false;
			this.ResumeLayout();
		}

		private void OnPageChanged(object sender, PageViewState e) {
			if (e.CurrentPage == 0 || Items.Count == 0)
				return;

			updating = true;
			SelectedItems.Clear();
			// CurrentPage is 1-based with 0 for no page, so page 3 selects item 2.
			Items[e.CurrentPage - 1].Selected = true;
			EnsureVisible(e.CurrentPage - 1);
			updating = false;
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e) {
			if (updating || SelectedIndices.Count != 1)
				return;

			updating = true;
			if (PageSelected != null)
				PageSelected(this, SelectedIndices[0] + 1);
			updating = false;
		}
	}
}
