/*
 * A list view that shows one large-icon thumbnail per page of an assigned Document and keeps its
 * selection in step with a navigator. Assigning Document disposes the old images and items, then
 * loads the new pages. A navigator state change selects the current page and scrolls it into view.
 * A single user selection raises PageSelected with a 1-based page number, and the updating flag
 * keeps selections made by code from being reported as user choices.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalronia.Publisher.Controls.Attachments
{
    internal class ThumbnailList : ListView
    {
        private Document document;
        private bool updating;
        private IContainer components;
        private ImageList imageList1;

        public Document Document
        {
            get { return document; }
            set
            {
                // The old document is detached before it is replaced, because DetachPages does
                // nothing when document is null.
                DetachPages();
                document = value;
                LoadDocument();
            }
        }

        public event PageIndexHandler PageSelected;
        public ThumbnailList()
        {
            InitializeComponent();
        }

        public ThumbnailList(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        public void BindNavigator(INavigator navigator)
        {
            navigator.StateChanged += OnStateChange;
        }

        private void DetachPages()
        {
            if (document == null)
            {
                return;
            }

            Items.Clear();
            // Each image is disposed before the list is cleared, and then a collection is forced.
            foreach (System.Drawing.Image img in imageList1.Images)
            {
                img.Dispose();
            }
            imageList1.Images.Clear();
            System.GC.Collect();
        }

        private void LoadDocument()
        {
            if (document == null || document.Pages.Count == 0)
            {
                return;
            }

            this.SuspendLayout();

            // Фиксируем размер миниатюр
            imageList1.ImageSize = document.Pages[0].PageImage.Size;

            // Each item's image index equals its page index, which matches the order images are
            // added. Labels are 1-based, for example "Page 1".
            ListViewItem item;
            foreach (Page p in document.Pages)
            {
                imageList1.Images.Add(p.PageImage);
                item = new ListViewItem("Page " + (document.Pages.IndexOf(p) + 1).ToString(), document.Pages.IndexOf(p));
                Items.Add(item);
            }

            // Selecting the first item under updating keeps that selection from raising
            // PageSelected.
            updating = true;

            if (Items.Count > 0)
            {
                Items[0].Selected = true;
            }

            updating = false;

            this.ResumeLayout();
        }

        private void OnStateChange(object sender, NavigationState state)
        {
            // CurrentPage is 1-based, so page 3 selects item 2. A page of 0 or an empty list
            // leaves the selection unchanged.
            if (state.CurrentPage == 0 || Items.Count == 0)
            {
                return;
            }

            updating = true;
            SelectedItems.Clear();
            Items[state.CurrentPage - 1].Selected = true;
            EnsureVisible(state.CurrentPage - 1);
            updating = false;
        }

        private void ThumbnailList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (updating)
            {
                return;
            }

            // A selection move can raise this event with nothing selected. Only a single selected
            // item is reported.
            if (SelectedIndices.Count != 1)
            {
                return;
            }

            // The flag stays set during the event, so a state change the handler causes comes back
            // through OnStateChange without raising PageSelected again.
            updating = true;

            if (PageSelected != null)
            {
                PageSelected(this, SelectedIndices[0] + 1);
            }

            updating = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up a 32-bit image list as LargeImageList and allows only one selection.
        /// HideSelection is false, so the highlight stays visible when the list is not focused.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            imageList1 = new ImageList(components);
            SuspendLayout();
            // 
            // imageList1
            // 
            imageList1.ColorDepth = ColorDepth.Depth32Bit;
            imageList1.ImageSize = new System.Drawing.Size(16, 16);
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ThumbnailList
            // 
            BackColor = System.Drawing.SystemColors.AppWorkspace;
            BorderStyle = BorderStyle.None;
            HideSelection = false;
            LargeImageList = imageList1;
            MultiSelect = false;
            SelectedIndexChanged += ThumbnailList_SelectedIndexChanged;
            ResumeLayout(false);
        }
    }
}
