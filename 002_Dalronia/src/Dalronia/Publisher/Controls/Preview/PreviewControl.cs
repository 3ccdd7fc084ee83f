/*
 * Builds a document preview: a page view that fills the control, a navigator strip across the top,
 * and a left column of four buttons that open side panels for pages, document info, bookmarks and
 * attachments. The constructor first runs the designer layout, then creates the side panels and
 * ties each one to its button through Tag, then links the page view to the navigator, page list
 * and bookmark tree. That order matters because the links use panels made in the second step.
 * Setting Document wraps the source and hands it to all five views.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Ui.Controls;

namespace Dalronia.Publisher.Controls.Preview
{
    using PageDocument = Dalronia.Publisher.PublishDocument;
    public class PreviewControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private PageFlowNavigator pageFlowNavigator;
        private Panel panelExtrasUnderlying;
        private Panel panelExtrasNavigator;
        private Splitter splitterSeparator;
        private Panel panelExtrasContainer;
        private Panel panelSeparator;
        private Button buttonPages;
        private PageView pageFlow;
        private Button buttonAttachments;
        private Button buttonInfo;
        private Button buttonBookmarks;
        private Document document;
        private Boolean extrasShown;
        private PageListView pageList;
        private DocumentInfoView documentInfo;
        private AttachmentListView attachmentList;
        private BookmarkTree bookmarkTree;
        private List<Button> extraButtons;

        /// <summary>
        /// Of the controls built here, only pageFlow is created with components, so disposing the
        /// container covers it.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            panelExtrasUnderlying = new Panel();
            buttonPages = new Button();
            panelExtrasContainer = new Panel();
            panelSeparator = new Panel();
            panelExtrasNavigator = new Panel();
            buttonAttachments = new Button();
            buttonInfo = new Button();
            buttonBookmarks = new Button();
            splitterSeparator = new Splitter();
            pageFlow = new PageView(components);
            pageFlowNavigator = new PageFlowNavigator();
            panelExtrasUnderlying.SuspendLayout();
            panelExtrasNavigator.SuspendLayout();
            SuspendLayout();
            // 
            // panelExtrasUnderlying
            // 
            panelExtrasUnderlying.Controls.Add(buttonPages);
            panelExtrasUnderlying.Controls.Add(panelExtrasContainer);
            panelExtrasUnderlying.Controls.Add(panelSeparator);
            panelExtrasUnderlying.Controls.Add(panelExtrasNavigator);
            panelExtrasUnderlying.Dock = DockStyle.Left;
            panelExtrasUnderlying.Location = new Point(0, 32);
            panelExtrasUnderlying.Name = "panelExtrasUnderlying";
            panelExtrasUnderlying.Size = new Size(33, 278);
            panelExtrasUnderlying.TabIndex = 6;
            // 
            // buttonPages
            // 
            buttonPages.BackColor = SystemColors.ControlDarkDark;
            buttonPages.FlatAppearance.BorderSize = 0;
            buttonPages.FlatStyle = FlatStyle.Flat;
            buttonPages.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.pages_24.png");
            buttonPages.Location = new Point(3, 6);
            buttonPages.Name = "buttonPages";
            buttonPages.Size = new Size(26, 26);
            buttonPages.TabIndex = 3;
            buttonPages.UseVisualStyleBackColor = false;
            buttonPages.Click += new EventHandler(OnExtraButtonClick);
            // 
            // panelExtrasContainer
            // 
            panelExtrasContainer.BackColor = SystemColors.AppWorkspace;
            panelExtrasContainer.Dock = DockStyle.Fill;
            panelExtrasContainer.Location = new Point(33, 0);
            panelExtrasContainer.MinimumSize = new Size(150, 0);
            panelExtrasContainer.Name = "panelExtrasContainer";
            panelExtrasContainer.Size = new Size(150, 278);
            panelExtrasContainer.TabIndex = 2;
            panelExtrasContainer.Visible = false;
            panelExtrasContainer.VisibleChanged += new EventHandler(OnExtrasContainerVisibleChanged);
            // 
            // panelSeparator
            // 
            panelSeparator.BackColor = SystemColors.ControlLightLight;
            panelSeparator.Dock = DockStyle.Left;
            panelSeparator.Location = new Point(32, 0);
            panelSeparator.MaximumSize = new Size(1, 0);
            panelSeparator.MinimumSize = new Size(1, 0);
            panelSeparator.Name = "panelSeparator";
            panelSeparator.Size = new Size(1, 278);
            panelSeparator.TabIndex = 1;
            // 
            // panelExtrasNavigator
            // 
            panelExtrasNavigator.BackColor = SystemColors.ControlDarkDark;
            panelExtrasNavigator.Controls.Add(buttonAttachments);
            panelExtrasNavigator.Controls.Add(buttonInfo);
            panelExtrasNavigator.Controls.Add(buttonBookmarks);
            panelExtrasNavigator.Dock = DockStyle.Left;
            panelExtrasNavigator.Location = new Point(0, 0);
            panelExtrasNavigator.MaximumSize = new Size(32, 0);
            panelExtrasNavigator.MinimumSize = new Size(32, 0);
            panelExtrasNavigator.Name = "panelExtrasNavigator";
            panelExtrasNavigator.Size = new Size(32, 278);
            panelExtrasNavigator.TabIndex = 0;
            // 
            // buttonAttachments
            // 
            buttonAttachments.BackColor = SystemColors.ControlDarkDark;
            buttonAttachments.FlatAppearance.BorderSize = 0;
            buttonAttachments.FlatStyle = FlatStyle.Flat;
            buttonAttachments.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.attachments_24.png");
            buttonAttachments.Location = new Point(3, 102);
            buttonAttachments.Name = "buttonAttachments";
            buttonAttachments.Size = new Size(26, 26);
            buttonAttachments.TabIndex = 6;
            buttonAttachments.UseVisualStyleBackColor = false;
            buttonAttachments.Visible = false;
            buttonAttachments.Click += new EventHandler(OnExtraButtonClick);
            // 
            // buttonInfo
            // 
            buttonInfo.BackColor = SystemColors.ControlDarkDark;
            buttonInfo.FlatAppearance.BorderSize = 0;
            buttonInfo.FlatStyle = FlatStyle.Flat;
            buttonInfo.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.info_24.png");
            buttonInfo.Location = new Point(3, 70);
            buttonInfo.Name = "buttonInfo";
            buttonInfo.Size = new Size(26, 26);
            buttonInfo.TabIndex = 5;
            buttonInfo.UseVisualStyleBackColor = false;
            buttonInfo.Visible = false;
            buttonInfo.Click += new EventHandler(OnExtraButtonClick);
            // 
            // buttonBookmarks
            // 
            buttonBookmarks.BackColor = SystemColors.ControlDarkDark;
            buttonBookmarks.FlatAppearance.BorderSize = 0;
            buttonBookmarks.FlatStyle = FlatStyle.Flat;
            buttonBookmarks.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.bookmarks_24.png");
            buttonBookmarks.Location = new Point(3, 38);
            buttonBookmarks.Name = "buttonBookmarks";
            buttonBookmarks.Size = new Size(26, 26);
            buttonBookmarks.TabIndex = 4;
            buttonBookmarks.UseVisualStyleBackColor = false;
            buttonBookmarks.Visible = false;
            buttonBookmarks.Click += new EventHandler(OnExtraButtonClick);
            // 
            // splitterSeparator
            // 
            splitterSeparator.BackColor = SystemColors.ControlLight;
            splitterSeparator.Location = new Point(33, 32);
            splitterSeparator.Name = "splitterSeparator";
            splitterSeparator.Size = new Size(3, 278);
            splitterSeparator.TabIndex = 7;
            splitterSeparator.TabStop = false;
            splitterSeparator.Visible = false;
            // 
            // pageFlow
            // 
            pageFlow.AutoScroll = true;
            pageFlow.BackColor = SystemColors.AppWorkspace;
            pageFlow.Dock = DockStyle.Fill;
            pageFlow.Document = null;
            pageFlow.FlowDirection = FlowDirection.TopDown;
            pageFlow.Location = new Point(36, 32);
            pageFlow.Name = "pageFlow";
            pageFlow.Size = new Size(834, 278);
            pageFlow.TabIndex = 10;
            pageFlow.WrapContents = false;
            // 
            // pageFlowNavigator
            // 
            pageFlowNavigator.BackColor = SystemColors.ControlDarkDark;
            pageFlowNavigator.Dock = DockStyle.Top;
            pageFlowNavigator.Enabled = false;
            pageFlowNavigator.Location = new Point(0, 0);
            pageFlowNavigator.MaximumSize = new Size(0, 32);
            pageFlowNavigator.MinimumSize = new Size(600, 32);
            pageFlowNavigator.Name = "pageFlowNavigator";
            pageFlowNavigator.Size = new Size(870, 32);
            pageFlowNavigator.TabIndex = 4;
            // 
            // Preview
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pageFlow);
            Controls.Add(splitterSeparator);
            Controls.Add(panelExtrasUnderlying);
            Controls.Add(pageFlowNavigator);
            Name = "Preview";
            Size = new Size(870, 310);
            panelExtrasUnderlying.ResumeLayout(false);
            panelExtrasNavigator.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// The getter returns the original source, not the wrapper. Each set builds a fresh
        /// wrapper, so no view keeps one from an earlier document, and null clears all five views.
        /// </summary>
        public PageDocument Document
        {
            get { return document == null ? null : document.Source; }
            set
            {
                if (value != null)
                {
                    document = new Document(value);
                    pageList.Document = document;
                    pageFlow.Document = document;
                    documentInfo.Document = document;
                    attachmentList.Document = document;
                    bookmarkTree.Document = document;
                }
                else
                {
                    document = null;
                    pageFlow.Document = null;
                    pageList.Document = null;
                    documentInfo.Document = null;
                    attachmentList.Document = null;
                    bookmarkTree.Document = null;
                }
            }
        }

        public PreviewControl()
        {
            InitializeComponent();
            InitializeExtras();
            ConnectPageFlow();
        }

        /// <summary>
        /// Must run after InitializeExtras, because pageList and bookmarkTree are still null before
        /// it.
        /// </summary>
        private void ConnectPageFlow()
        {
            pageFlow.AttachSource(pageFlowNavigator);
            pageFlow.AttachNavigator(pageList);
            pageFlow.AttachLayout(bookmarkTree);
        }

        private void InitializeExtras()
        {
            // The list holds all four buttons so ToggleExtra can reset every highlight. Only
            // buttonPages starts visible; the designer code hides the other three.
            extraButtons = new List<Button>();
            extraButtons.Add(buttonInfo);
            extraButtons.Add(buttonPages);
            extraButtons.Add(buttonBookmarks);
            extraButtons.Add(buttonAttachments);

            pageList = new PageListView();
            pageList.BackColor = SystemColors.ActiveCaption;
            pageList.BorderStyle = BorderStyle.None;
            pageList.Dock = DockStyle.Fill;
            buttonPages.Tag = pageList;

            documentInfo = new DocumentInfoView();
            documentInfo.BorderStyle = TreeBorderStyle.None;
            documentInfo.Dock = DockStyle.Fill;
            buttonInfo.Tag = documentInfo;

            bookmarkTree = new BookmarkTree();
            bookmarkTree.BorderStyle = TreeBorderStyle.None;
            bookmarkTree.Dock = DockStyle.Fill;
            buttonBookmarks.Tag = bookmarkTree;

            attachmentList = new AttachmentListView();
            attachmentList.BorderStyle = BorderStyle.None;
            attachmentList.Margin = new Padding(10);
            attachmentList.Dock = DockStyle.Fill;
            buttonAttachments.Tag = attachmentList;
        }

        /// <summary>
        /// Keeps the splitter hidden whenever no side panel is shown.
        /// </summary>
        private void OnExtrasContainerVisibleChanged(Object sender, EventArgs e)
        {
            splitterSeparator.Visible =
                panelExtrasContainer.Visible;
        }

        private void OnExtraButtonClick(Object sender, EventArgs e)
        {
            ToggleExtra(sender as Button);
        }

        /// <summary>
        /// Clicking the button of the panel already open closes it; any other click swaps the
        /// container's content to that button's panel. With the designer sizes, the column is 32 +
        /// 1 = 33 wide when closed and 32 + 1 + 150 = 183 when open, where 150 is the container's
        /// minimum width.
        /// </summary>
        private void ToggleExtra(Button button)
        {
            var extra = button.Tag as Control;
            foreach (var other in extraButtons)
                other.BackColor = SystemColors.ControlDarkDark;
            if (extrasShown && panelExtrasContainer.Controls.Contains(extra))
            {
                extrasShown = false;
                panelExtrasContainer.Visible = false;
                panelExtrasContainer.Controls.Clear();
                panelExtrasUnderlying.Width = panelExtrasNavigator.Width + panelSeparator.Width;
            }
            else
            {
                extrasShown = true;
                panelExtrasContainer.Visible = true;
                panelExtrasContainer.Controls.Clear();
                panelExtrasContainer.Controls.Add(extra);
                button.BackColor = SystemColors.ControlDark;
                panelExtrasUnderlying.Width = panelExtrasNavigator.Width + panelSeparator.Width + panelExtrasContainer.Width;
                // This runs after the panel is added to the container and the column is widened.
                if (extra is BookmarkTree) (extra as BookmarkTree).ExpandAll();
                else if (extra is DocumentInfoView) (extra as DocumentInfoView).RewrapAllNodes();
            }
        }
    }
}
