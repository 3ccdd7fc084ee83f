/*
 * Preview window that shows each open document in its own tab, and keeps a dictionary from each
 * PreviewControl back to its OpenDocument. ShowDocument either selects the existing tab for the
 * same publisher or builds a new tab and increments the document's reference count. Closing a tab
 * or the whole form goes through ReleasePreview, which decrements the count and disposes the
 * control. The window title follows the selected tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Dalronia.Configuration2;
using Dalronia.Dialogs;
using Dalronia.Publisher.Controls.Preview;
using Ui.Controls;

namespace Dalronia.Workstation.Forms {
    using ResourceLoader = Dalronia.AboutBox.ResourceLoader;
    using ColorScheme = Ui.Controls.TabColorScheme;
    public class PreviewForm : Form {
        public PreviewForm(string caption) {
            this.InitializeComponent();
            isClosed = false;
            this.caption = caption;
            Icon = ResourceLoader.LoadIcon("Dalronia.Xml2PDF.Workstation2009.Resources.preview_icon_16.png");
        }

        private void PreviewForm_FormClosed(object sender, FormClosedEventArgs e) {
            isClosed = true;
            // Iterates over a copy of the keys because ReleasePreview removes entries from the
            // dictionary during the loop.
            foreach (PreviewControl preview in new List<PreviewControl>(documents.Keys)) {
                ReleasePreview(preview);
            }
        }

        private void tcPreview_SelectionChanged(Ui.Controls.TabControl sender, Ui.Controls.TabPage oldPage, Ui.Controls.TabPage newPage) {
            this.Text = tcPreview.SelectedPage != null ? tcPreview.SelectedPage.Title + " - " + caption + " - " + AppSettings.Default.PreviewWindowName : caption + " - " + AppSettings.Default.PreviewWindowName;
        }

        private void tcPreview_CloseRequested(object sender, EventArgs e) {
            Ui.Controls.TabPage closing = tcPreview.SelectedPage;
            tcPreview.Pages.Remove(closing);
            if (closing != null) {
                ReleasePreview(closing.Control as PreviewControl);
            }
        }

        private void ReleasePreview(PreviewControl preview) {
            if (preview == null) {
                return;
            }
            OpenDocuments.OpenDocument document;
            // Only previews still in the map lower the count, so releasing the same control twice
            // does not decrement twice; the control is disposed either way.
            if (documents.TryGetValue(preview, out document)) {
                documents.Remove(preview);
                document.ReferenceCount -= 1;
            }
            preview.Dispose();
        }

        public void ShowDocument(OpenDocuments.OpenDocument document, string title) {
            foreach (Ui.Controls.TabPage page in tcPreview.Pages) {
                PreviewControl existing = page.Control as PreviewControl;
                // Matching by publisher means that showing the same document again only selects
                // its tab and leaves the reference count unchanged.
                if ((existing != null) && (existing.Document == document.Publisher)) {
                    tcPreview.SelectedPage = page;
                    return;
                }
            }
            PreviewControl preview = new PreviewControl();
            preview.Dock = DockStyle.Fill;
            preview.Document = document.Publisher;
            // The window caption uses the full title; only the tab label is shortened below.
            this.Text = title + " - " + caption + " - " + AppSettings.Default.PreviewWindowName;
            // Titles over 32 characters keep the name's last three characters plus the extension,
            // and fill the rest up to 32 from the start. For example,
            // "quarterly_financial_report_final.pdf" (36) becomes
            // "quarterly_financial_re...nal.pdf". If a Substring throws, as when the name has
            // fewer than three characters, the title stays unchanged.
            if (title.Length > 32) try {
                    string name = Path.GetFileNameWithoutExtension(title);
                    string tail = name.Substring(name.Length - 3) + Path.GetExtension(title);
                    string head = name.Substring(0, 29 - tail.Length);
                    title = head + "..." + tail;
                } catch {
                }
            Ui.Controls.TabPage newPage = new Ui.Controls.TabPage(title, preview);
            tcPreview.Pages.Add(newPage);
            tcPreview.SelectedPage = newPage;
            // Paired with the decrement in ReleasePreview; each new tab holds one reference.
            document.ReferenceCount += 1;
            documents[preview] = document;
        }

        /// <summary>
        /// Reports whether FormClosed has fired, not whether the form object was disposed.
        /// </summary>
        public bool Disposed {
            get {
                return this.isClosed;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.tcPreview = new Ui.Controls.TabControl();
            this.SuspendLayout();
            this.tcPreview.LayoutMode = Ui.Controls.TabAppearance.Single;
            this.tcPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcPreview.Location = new System.Drawing.Point(0, 0);
            this.tcPreview.Name = "tcPreview";
            this.tcPreview.GradientHeader = false;
            this.tcPreview.ColorScheme = ColorScheme.Dark;
            this.tcPreview.ShowNavButtons = false;
            this.tcPreview.ShowDropButton = false;
            this.tcPreview.Size = new System.Drawing.Size(813, 446);
            this.tcPreview.Style = Ui.Rendering.VisualStyle.Office2007Black;
            this.tcPreview.TabIndex = 1;
            this.tcPreview.ShowTipOnHover = true;
            this.tcPreview.SelectionChanged += new SelectedItemChangedHandler(tcPreview_SelectionChanged);
            this.tcPreview.CloseRequested += new System.EventHandler(tcPreview_CloseRequested);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(813, 446);
            this.Controls.Add(this.tcPreview);
            this.Name = "ViewerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Preview";
            FormClosed += new FormClosedEventHandler(PreviewForm_FormClosed);
            this.ResumeLayout(false);
        }

        private bool isClosed;
        private string caption;
        private readonly Dictionary<PreviewControl, OpenDocuments.OpenDocument> documents = new Dictionary<PreviewControl, OpenDocuments.OpenDocument>();
        private System.ComponentModel.IContainer components;
        private Ui.Controls.TabControl tcPreview;
    }
}
