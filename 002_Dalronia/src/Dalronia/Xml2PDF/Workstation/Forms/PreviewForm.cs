/*
 * Shows previewed documents in a tabbed window, with one PreviewPane for each tracked document.
 * ShowDocument selects the tab that already holds a document, or builds a new pane and tab with a
 * shortened title and raises the tracked document's reference count. Tab strip events keep the
 * window title in step with the selected tab. A flag set on close is exposed through Disposed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dalronia.Publisher.Controls.Attachments;
using Dalronia.Xml2PDF.Workstation.Properties;
using Dalronia.Xml2PDF.Workstation.Utils;
using Crownwood.DotNetMagic.Painting;
using Ui.Controls;

namespace Dalronia.Xml2PDF.Workstation.Forms
{
    class PreviewForm : Form
    {
        private bool closed;
        private string caption;
        private System.ComponentModel.IContainer components = null;
        private TabStripPanel tcPreview;

        public PreviewForm(string caption) : base()
        {
            InitializeComponent();
            closed = false;
            this.caption = caption;
            this.Icon = ImageLoader.LoadIcon("Dalronia.Xml2PDF.Workstation.Resources.preview_icon_16.png");
        }

        private void PreviewForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            closed = true;
        }

        private void tcPreview_ActiveDocumentChanged(TabStripPanel sender, DocumentTab oldTab, DocumentTab newTab)
        {
            // The title reads "tab - caption - PreviewWindowName", and the tab part is dropped
            // when no tab is selected.
            this.Text = tcPreview.SelectedTab != null ? tcPreview.SelectedTab.Title + " - " + caption + " - " + Dalronia.Xml2PDF.Workstation.Properties.AppSettings.Default.PreviewWindowName : caption + " - " + Dalronia.Xml2PDF.Workstation.Properties.AppSettings.Default.PreviewWindowName;
        }

        private void tcPreview_DocumentClosed(object sender, EventArgs e)
        {
            tcPreview.TabPages.Remove(tcPreview.SelectedTab);
        }

        public void ShowDocument(DocumentTracker.TrackedDocument trackedDocument, String title)
        {
            // Check if document is already loaded
            foreach (DocumentTab tab in tcPreview.TabPages)
            {
                // Tabs whose control is not a PreviewPane are skipped.
                var pane = tab.Control as PreviewPane;

                if (pane != null)
                    if (pane.Document == trackedDocument.Document)
                    {
                        tcPreview.SelectedTab = tab;
                        // Reusing a tab leaves RefCount alone, so only a new tab counts as a
                        // reference.
                        return;
                    }
            }

            // Create new preview window
            PreviewPane previewPane = new PreviewPane();
            previewPane.Dock = DockStyle.Fill;
            previewPane.Document = trackedDocument.Document;
            // This is set before the title is shortened, so the window caption keeps the full
            // title.
            this.Text = title + " - " + caption + " - " + Dalronia.Xml2PDF.Workstation.Properties.AppSettings.Default.PreviewWindowName;

            if (title.Length > 32)
            {
                // If the name is under three characters or the suffix is over 29, Substring throws
                // and the catch keeps the full title.
                try
                {
                    var file_name = Path.GetFileNameWithoutExtension(title);
                    // The last three name characters plus the extension are kept and the front is
                    // cut to fit 32: "quarterly_financial_report_final_v2.pdf" (39) gives
                    // "quarterly_financial_re..._v2.pdf".
                    var suffix = file_name.Substring(file_name.Length - 3) + Path.GetExtension(title);
                    var prefix = file_name.Substring(0, 29 - suffix.Length);
                    title = prefix + "..." + suffix;
                }
                catch { }
            }

            DocumentTab newTab = new DocumentTab(title, previewPane);
            tcPreview.TabPages.Add(newTab);
            tcPreview.SelectedTab = newTab;
            trackedDocument.RefCount += 1; // Increase reference count
        }

        /// <summary>
        /// Returns the flag set by PreviewForm_FormClosed, and `new` hides the inherited
        /// Control.Disposed member.
        /// </summary>
        public new bool Disposed
        {
            get { return closed; }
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
            this.tcPreview = new TabStripPanel();
            this.SuspendLayout();
            // 
            // tcPreview
            // 
            this.tcPreview.DisplayMode = Ui.Controls.TabAlignment.Top;
            this.tcPreview.Dock = DockStyle.Fill;
            this.tcPreview.Location = new Point(0, 0);
            this.tcPreview.Name = "tcPreview";
            this.tcPreview.HideTabsWhenSingle = false;
            this.tcPreview.OfficeThemeProperty = ThemeMode.Dark;
            this.tcPreview.ShowNextButton = false;
            this.tcPreview.ShowDropDownButton = false;
            this.tcPreview.Size = new Size(813, 446);
            this.tcPreview.Style = VisualStyle.Plain;
            this.tcPreview.TabIndex = 1;
            this.tcPreview.AutoScrollEnabled = true;
            this.tcPreview.PropertyChangedTabs += new SelectionChangedHandler(this.tcPreview_ActiveDocumentChanged);
            this.tcPreview.SelectionChanged += new EventHandler(this.tcPreview_DocumentClosed);
            // 
            // PreviewForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(813, 446);
            this.Controls.Add(this.tcPreview);
            this.Name = "ViewerForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Preview";
            this.FormClosed += new FormClosedEventHandler(this.PreviewForm_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
