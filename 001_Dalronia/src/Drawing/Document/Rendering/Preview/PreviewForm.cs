/*
 * Hosts one PreviewControl filling the whole window and passes pages and keyboard commands to it.
 * KeyPreview lets the form's KeyDown handler see keys before the focused preview control does. The
 * zoom, rotation, scrolling and selection shortcuts therefore work wherever focus is.
 */
namespace Dalronia.Drawing.Document.Rendering.Preview
{
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Dalronia.Drawing.Document.Rendering.Preview.ComponentModel;

    internal class PreviewForm : Form
    {
        private Container components = null;
        private PreviewControl preview;

        #region PreviewForm()
        public PreviewForm()
        {
            InitializeComponent();
        }
        #endregion

        #region void Dispose(bool disposing)
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the preview, as a child control, is
            // disposed by the base Form.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region void InitializeComponent()
        /// <summary>
        /// Each preview setter triggers a relayout of the still empty control, so the order of
        /// these assignments does not matter.
        /// </summary>
        private void InitializeComponent()
        {
            preview = new PreviewControl();
            SuspendLayout();
            // preview
            // 
            preview.Context = null;
            preview.Scale = 0;
            preview.Zoom = 100;
            preview.Dock = DockStyle.Fill;
            preview.Selection = null;
            preview.Location = new Point(0, 0);
            preview.CursorMode = CursorKind.None;
            preview.Name = "mPreview";
            preview.Size = new Size(648, 453);
            preview.TabIndex = 0;
            preview.ViewMode = ViewLayout.Continuous;
            // 
            // GraphicsOutputForm
            // 
            AutoScaleBaseSize = new Size(5, 13);
            AutoScroll = true;
            KeyPreview = true;
            ClientSize = new Size(648, 453);
            this.Controls.Add(preview);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GraphicsOutputForm";
            KeyDown += new KeyEventHandler(PreviewForm_KeyDown);
            ResumeLayout(false);
        }
        #endregion

        #region void PreviewForm_KeyDown(object sender, KeyEventArgs e)

        /// <summary>
        /// Keyboard shortcuts for the preview; the form receives these before the focused control
        /// does.
        /// </summary>
        private void PreviewForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Refresh on number-pad 4 forces an immediate repaint. Number-pad 7 and 1 turn
            // scrolling on and off. Keys.Next is the Page Down key, so Page Down selects all and
            // Page Up clears the selection.
            switch (e.KeyCode)
            {
                case Keys.Add:
                    preview.ZoomIn();
                    break;
                case Keys.Subtract:
                    preview.ZoomOut();
                    break;
                case Keys.NumPad4:
                    preview.Refresh();
                    break;
                case Keys.NumPad6:
                    preview.Rotate();
                    break;
                case Keys.NumPad7:
                    preview.SetScrollable(true);
                    break;
                case Keys.NumPad1:
                    preview.SetScrollable(false);
                    break;
                case Keys.NumPad2:
                    preview.FitToWindow();
                    break;
                case Keys.PageUp:
                    preview.ClearSelection();
                    break;
                case Keys.Next:
                    preview.SelectAll();
                    break;
            }
        }
        #endregion

        #region SetPages
        public void SetPages(ArrayList pages)
        {
            preview.SetPages(pages);
        }
        #endregion
    }
}

