/*
 * Shows a publication as a scrolling page flow, with a left strip of buttons where each button
 * opens one side panel at a time. Setting Document wraps the publication in one Document object
 * and hands that same instance to the page flow and to every side panel. Setting it to null clears
 * them all. The constructor has to run in a fixed order: InitializeComponent builds the designer
 * controls, CreateExtrasPanels builds the side panels and stores each one in its button's Tag, and
 * ConnectNavigator then links the page flow to panels that must already exist. ToggleExtras reads
 * the Tag back to decide what the side container shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalronia.Publisher;
using Dalronia.Publisher.Controls;

namespace Dalronia.Publisher.Controls.Attachments
{
    internal class PreviewPane : UserControl
    {
        /// <summary>
        /// Built in the Document setter; the getter returns its Publication, so null here means no
        /// publication is loaded.
        /// </summary>
        private Document document;

        /// <summary>
        /// True while a side panel is shown; ToggleExtras combines it with the container's contents
        /// to choose between closing and switching.
        /// </summary>
        private bool extrasVisible = false;

        private ThumbnailList thumbnailList;

        private InfoPanel infoPanel;

        private AttachmentListView attachmentListView;

        private BookmarksPanel bookmarksPanel;

        /// <summary>
        /// Every side-panel button, so ToggleExtras can reset all of their colours before
        /// highlighting the selected one.
        /// </summary>
        private List<Button> extrasButtons;

        private IContainer components;

        private PageFlowNavigator pageFlowNavigator;

        /// <summary>
        /// Left-docked strip holding the button column, the separator and the side container;
        /// ToggleExtras sets its width to the sum of whichever parts are visible.
        /// </summary>
        private Panel panelExtrasUnderlying;

        private Panel panelExtrasNavigator;

        private Splitter splitterSeparator;

        private Panel panelExtrasContainer;

        private Panel panelSeparator;

        private Button buttonPages;

        private INavigator pageFlow;

        private Button buttonAttachments;

        private Button buttonInfo;

        private Button buttonBookmarks;

        public Publication Document
        {
            get { return (document == null ? null : document.Publication); }
            set
            {
                if (value != null)
                {
                    // A fresh Document is created on each assignment, and all panels below receive
                    // that same instance.
                    document = new Document(value);
                    thumbnailList.Document = document;
                    pageFlow.Document = document;
                    infoPanel.Document = document;
                    attachmentListView.Document = document;
                    bookmarksPanel.Document = document;
                }
                else
                {
                    document = null;
                    pageFlow.Document = null;
                    thumbnailList.Document = null;
                    infoPanel.Document = null;
                    attachmentListView.Document = null;
                    bookmarksPanel.Document = null;
                }
            }
        }

        public PreviewPane()
        {
            // CreateExtrasPanels must come before ConnectNavigator, or null panels would be
            // attached to the page flow.
            InitializeComponent();
            CreateExtrasPanels();
            ConnectNavigator();
        }

        private void ConnectNavigator()
        {
            pageFlow.AttachNavigator(pageFlowNavigator);
            pageFlow.AttachThumbnails(thumbnailList);
            pageFlow.AttachBookmarks(bookmarksPanel);
        }

        private void CreateExtrasPanels()
        {
            extrasButtons = new List<Button>();
            extrasButtons.Add(buttonInfo);
            extrasButtons.Add(buttonPages);
            extrasButtons.Add(buttonBookmarks);
            extrasButtons.Add(buttonAttachments);
            // Each panel is built here rather than in the designer and is only placed on screen
            // when its button is clicked.
            thumbnailList = new ThumbnailList();
            thumbnailList.BackColor = SystemColors.ActiveCaption;
            thumbnailList.BorderStyle = BorderStyle.None;
            thumbnailList.Dock = DockStyle.Fill;
            // The Tag is the only link from a button to its panel; ToggleExtras casts it back to a
            // Control.
            buttonPages.Tag = thumbnailList;
            infoPanel = new InfoPanel();
            infoPanel.BorderStyle = Ui.Controls.BorderDrawStyle.None;
            infoPanel.Dock = DockStyle.Fill;
            buttonInfo.Tag = infoPanel;
            bookmarksPanel = new BookmarksPanel();
            bookmarksPanel.BorderStyle = Ui.Controls.BorderDrawStyle.None;
            bookmarksPanel.Dock = DockStyle.Fill;
            buttonBookmarks.Tag = bookmarksPanel;
            attachmentListView = new AttachmentListView();
            attachmentListView.BorderStyle = BorderStyle.None;
            attachmentListView.Margin = new Padding(10);
            attachmentListView.Dock = DockStyle.Fill;
            buttonAttachments.Tag = attachmentListView;
        }

        private void panelExtrasContainer_VisibleChanged(object sender, EventArgs e)
        {
            // Keeps the splitter visible only while the side container is visible.
            splitterSeparator.Visible = panelExtrasContainer.Visible;
        }

        private void extrasButton_Click(object sender, EventArgs e)
        {
            ToggleExtras(sender as Button);
        }

        private void ToggleExtras(Button sender)
        {
            // The panel comes from the clicked button's Tag, set in CreateExtrasPanels.
            Control panel = sender.Tag as Control;
            foreach (Button button in extrasButtons)
            {
                // Every button goes back to the unselected colour; only the button that opens a
                // panel is set to ControlDark further down.
                button.BackColor = SystemColors.ControlDarkDark;
            }

            // Clicking the button of the panel already shown closes it; any other click opens that
            // panel or swaps the current one for it.
            if (extrasVisible && panelExtrasContainer.Controls.Contains(panel))
            {
                extrasVisible = false;
                panelExtrasContainer.Visible = false;
                panelExtrasContainer.Controls.Clear();
                // With the designer widths this gives 32 + 1 = 33, matching the strip's initial
                // Size.
                panelExtrasUnderlying.Width = panelExtrasNavigator.Width + panelSeparator.Width;
            }
            else
            {
                extrasVisible = true;
                panelExtrasContainer.Visible = true;
                panelExtrasContainer.Controls.Clear();
                panelExtrasContainer.Controls.Add(panel);
                sender.BackColor = SystemColors.ControlDark;
                // With the container at its designer and minimum width of 150, this gives 32 + 1 +
                // 150 = 183.
                panelExtrasUnderlying.Width = panelExtrasNavigator.Width + panelSeparator.Width + panelExtrasContainer.Width;
                // Bookmarks are refreshed and info nodes rewrapped every time their panel is
                // shown, not only the first time.
                if (panel is BookmarksPanel)
                {
                    (panel as BookmarksPanel).RefreshBookmarks();
                }
                else if (panel is InfoPanel)
                {
                    (panel as InfoPanel).RewrapNodes();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PreviewPane));
            this.panelExtrasUnderlying = new Panel();
            this.buttonPages = new Button();
            this.panelExtrasContainer = new Panel();
            this.panelSeparator = new Panel();
            this.panelExtrasNavigator = new Panel();
            this.buttonAttachments = new Button();
            this.buttonInfo = new Button();
            this.buttonBookmarks = new Button();
            this.splitterSeparator = new Splitter();
            this.pageFlow = new INavigator(this.components);
            this.pageFlowNavigator = new PageFlowNavigator();
            this.panelExtrasUnderlying.SuspendLayout();
            this.panelExtrasNavigator.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelExtrasUnderlying
            // 
            this.panelExtrasUnderlying.Controls.Add(this.buttonPages);
            this.panelExtrasUnderlying.Controls.Add(this.panelExtrasContainer);
            this.panelExtrasUnderlying.Controls.Add(this.panelSeparator);
            this.panelExtrasUnderlying.Controls.Add(this.panelExtrasNavigator);
            this.panelExtrasUnderlying.Dock = DockStyle.Left;
            this.panelExtrasUnderlying.Location = new Point(0, 32);
            this.panelExtrasUnderlying.Name = "panelExtrasUnderlying";
            this.panelExtrasUnderlying.Size = new Size(33, 278);
            this.panelExtrasUnderlying.TabIndex = 6;
            // 
            // buttonPages
            // 
            this.buttonPages.BackColor = SystemColors.ControlDarkDark;
            this.buttonPages.FlatAppearance.BorderSize = 0;
            this.buttonPages.FlatStyle = FlatStyle.Flat;
            this.buttonPages.Image = ((Image)(resources.GetObject("buttonPages.Image")));
            this.buttonPages.Location = new Point(3, 6);
            this.buttonPages.Name = "buttonPages";
            this.buttonPages.Size = new Size(26, 26);
            this.buttonPages.TabIndex = 3;
            this.buttonPages.UseVisualStyleBackColor = false;
            this.buttonPages.Click += new EventHandler(this.extrasButton_Click);
            // 
            // panelExtrasContainer
            // 
            this.panelExtrasContainer.BackColor = SystemColors.AppWorkspace;
            this.panelExtrasContainer.Dock = DockStyle.Fill;
            this.panelExtrasContainer.Location = new Point(33, 0);
            this.panelExtrasContainer.MinimumSize = new Size(150, 0);
            this.panelExtrasContainer.Name = "panelExtrasContainer";
            this.panelExtrasContainer.Size = new Size(150, 278);
            this.panelExtrasContainer.TabIndex = 2;
            this.panelExtrasContainer.Visible = false;
            this.panelExtrasContainer.VisibleChanged += new EventHandler(this.panelExtrasContainer_VisibleChanged);
            // 
            // panelSeparator
            // 
            this.panelSeparator.BackColor = SystemColors.ControlLightLight;
            this.panelSeparator.Dock = DockStyle.Left;
            this.panelSeparator.Location = new Point(32, 0);
            this.panelSeparator.MaximumSize = new Size(1, 0);
            this.panelSeparator.MinimumSize = new Size(1, 0);
            this.panelSeparator.Name = "panelSeparator";
            this.panelSeparator.Size = new Size(1, 278);
            this.panelSeparator.TabIndex = 1;
            // 
            // panelExtrasNavigator
            // 
            this.panelExtrasNavigator.BackColor = SystemColors.ControlDarkDark;
            this.panelExtrasNavigator.Controls.Add(this.buttonAttachments);
            this.panelExtrasNavigator.Controls.Add(this.buttonInfo);
            this.panelExtrasNavigator.Controls.Add(this.buttonBookmarks);
            this.panelExtrasNavigator.Dock = DockStyle.Left;
            this.panelExtrasNavigator.Location = new Point(0, 0);
            this.panelExtrasNavigator.MaximumSize = new Size(32, 0);
            this.panelExtrasNavigator.MinimumSize = new Size(32, 0);
            this.panelExtrasNavigator.Name = "panelExtrasNavigator";
            this.panelExtrasNavigator.Size = new Size(32, 278);
            this.panelExtrasNavigator.TabIndex = 0;
            // 
            // buttonAttachments
            // 
            this.buttonAttachments.BackColor = SystemColors.ControlDarkDark;
            this.buttonAttachments.FlatAppearance.BorderSize = 0;
            this.buttonAttachments.FlatStyle = FlatStyle.Flat;
            this.buttonAttachments.Image = ((Image)(resources.GetObject("buttonAttachments.Image")));
            this.buttonAttachments.Location = new Point(3, 102);
            this.buttonAttachments.Name = "buttonAttachments";
            this.buttonAttachments.Size = new Size(26, 26);
            this.buttonAttachments.TabIndex = 6;
            this.buttonAttachments.UseVisualStyleBackColor = false;
            this.buttonAttachments.Visible = false;
            this.buttonAttachments.Click += new EventHandler(this.extrasButton_Click);
            // 
            // buttonInfo
            // 
            this.buttonInfo.BackColor = SystemColors.ControlDarkDark;
            this.buttonInfo.FlatAppearance.BorderSize = 0;
            this.buttonInfo.FlatStyle = FlatStyle.Flat;
            this.buttonInfo.Image = ((Image)(resources.GetObject("buttonInfo.Image")));
            this.buttonInfo.Location = new Point(3, 70);
            this.buttonInfo.Name = "buttonInfo";
            this.buttonInfo.Size = new Size(26, 26);
            this.buttonInfo.TabIndex = 5;
            this.buttonInfo.UseVisualStyleBackColor = false;
            this.buttonInfo.Visible = false;
            this.buttonInfo.Click += new EventHandler(this.extrasButton_Click);
            // 
            // buttonBookmarks
            // 
            this.buttonBookmarks.BackColor = SystemColors.ControlDarkDark;
            this.buttonBookmarks.FlatAppearance.BorderSize = 0;
            this.buttonBookmarks.FlatStyle = FlatStyle.Flat;
            this.buttonBookmarks.Image = ((Image)(resources.GetObject("buttonBookmarks.Image")));
            this.buttonBookmarks.Location = new Point(3, 38);
            this.buttonBookmarks.Name = "buttonBookmarks";
            this.buttonBookmarks.Size = new Size(26, 26);
            this.buttonBookmarks.TabIndex = 4;
            this.buttonBookmarks.UseVisualStyleBackColor = false;
            this.buttonBookmarks.Click += new EventHandler(this.extrasButton_Click);
            // 
            // splitterSeparator
            // 
            this.splitterSeparator.BackColor = SystemColors.ControlLight;
            this.splitterSeparator.Location = new Point(33, 32);
            this.splitterSeparator.Name = "splitterSeparator";
            this.splitterSeparator.Size = new Size(3, 278);
            this.splitterSeparator.TabIndex = 7;
            this.splitterSeparator.TabStop = false;
            this.splitterSeparator.Visible = false;
            // 
            // pageFlow
            // 
            this.pageFlow.AutoScroll = true;
            this.pageFlow.BackColor = SystemColors.AppWorkspace;
            this.pageFlow.Dock = DockStyle.Fill;
            this.pageFlow.Document = null;
            this.pageFlow.FlowDirection = FlowDirection.TopDown;
            this.pageFlow.Location = new Point(36, 32);
            this.pageFlow.Name = "pageFlow";
            this.pageFlow.Size = new Size(834, 278);
            this.pageFlow.TabIndex = 10;
            this.pageFlow.WrapContents = false;
            // 
            // pageFlowNavigator
            // 
            this.pageFlowNavigator.BackColor = SystemColors.ControlDarkDark;
            this.pageFlowNavigator.Dock = DockStyle.Top;
            this.pageFlowNavigator.Enabled = false;
            this.pageFlowNavigator.Location = new Point(0, 0);
            this.pageFlowNavigator.MaximumSize = new Size(0, 32);
            this.pageFlowNavigator.MinimumSize = new Size(600, 32);
            this.pageFlowNavigator.Name = "pageFlowNavigator";
            this.pageFlowNavigator.Size = new Size(870, 32);
            this.pageFlowNavigator.TabIndex = 4;
            // 
            // PreviewPane
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pageFlow);
            this.Controls.Add(this.splitterSeparator);
            this.Controls.Add(this.panelExtrasUnderlying);
            this.Controls.Add(this.pageFlowNavigator);
            this.Name = "Preview";
            this.Size = new Size(870, 310);
            this.panelExtrasUnderlying.ResumeLayout(false);
            this.panelExtrasNavigator.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
