/*
 * A ComboBox for file paths whose text and colors are kept in a ThemeColors object, exposed as
 * FocusStyle. When focus changes, the visible text and colors switch to the variant for the
 * focused or unfocused state, and text typed while focused is copied back into that object. Items
 * are owner-drawn, showing the file name in bold followed by its folder, and a dropped file sets
 * the stored text. changeNeutralSwitch keeps text that the control sets itself from being taken as
 * user input.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace Dalronia.Xml2PDF.Workstation.Controls
{
    class PathComboBox : ComboBox
    {
        /// <summary>
        /// Must be created before createEventHandlers subscribes to its Changed event, which is why
        /// the constructor calls createWatcher first.
        /// </summary>
        private Utils.ThemeColors contentWatcher;
        /// <summary>
        /// True only while ComboBoxRecentChangeState assigns Text, so the TextChanged that this
        /// raises is ignored.
        /// </summary>
        private bool changeNeutralSwitch = false;

        public PathComboBox()
            : base()
        {
            InitializeComponent();
            createWatcher();
            createEventHandlers();
            createDragHandlers();
        }

        private void createEventHandlers()
        {
            // Every drag is accepted; DragDrop then ignores data that is not a non-empty file
            // list.
            DragEnter += delegate(object sender, DragEventArgs e)
            {
                e.Effect = DragDropEffects.Move;
            };
            DragDrop += delegate(object sender, DragEventArgs e)
            {
                Object data = e.Data.GetData(DataFormats.FileDrop);
                string[] items = data as string[];
                if (items == null || items.Length == 0) return;
                // Only the first dropped file is used; focusing afterwards switches the control to
                // its focused display.
                contentWatcher.Text = items[0];
                this.Focus();
            };
            // All four focus events share one handler, which reads Focused at the moment it runs.
            this.Enter += ComboBoxRecentChangeState;
            this.Leave += ComboBoxRecentChangeState;
            this.GotFocus += ComboBoxRecentChangeState;
            this.LostFocus += ComboBoxRecentChangeState;
            this.TextChanged += ContentChanged;
            DrawItem += DrawComboBoxRecent;
            contentWatcher.Changed += WatcherChangeState;
        }

        private void createDragHandlers()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        private void createWatcher()
        {
            // The colors are read from this control when the constructor runs, so colors that a
            // host's designer code sets later are not part of them.
            contentWatcher = new Utils.ThemeColors(this.ForeColor, this.ForeColor, this.BackColor, Color.FromKnownColor(KnownColor.LightPink), this.ForeColor , Color.FromKnownColor(KnownColor.LightGray) );
        }

        private void ComboBoxRecentChangeState(object sender, EventArgs e)
        {
            Utils.ThemeColors.Variant state = Utils.ThemeColors.Variant.Focused;
            if (this.Focused)
                state = Utils.ThemeColors.Variant.Focused;
            else
                state = Utils.ThemeColors.Variant.NoFocus;

            // Without the guard, assigning the state text would reach ContentChanged and, while
            // focused, overwrite the stored text with it.
            changeNeutralSwitch = true;
            this.Text = contentWatcher.GetText( state );
            this.BackColor = contentWatcher.GetSecondaryColor( state );
            this.ForeColor = contentWatcher.GetPrimaryColor( state );
            changeNeutralSwitch = false;
        }

        /// <summary>
        /// Only while focused is the typed text stored. In either state, the colors are re-read for
        /// the current state.
        /// </summary>
        private void ContentChanged( object sender, EventArgs e )
        {
            if (changeNeutralSwitch) return;
            Utils.ThemeColors.Variant state = Utils.ThemeColors.Variant.Focused;
            if (this.Focused)
            {
                state = Utils.ThemeColors.Variant.Focused;
                this.contentWatcher.Text = this.Text;
            }
            else
                state = Utils.ThemeColors.Variant.NoFocus;
            this.BackColor = contentWatcher.GetSecondaryColor( state );
            this.ForeColor = contentWatcher.GetPrimaryColor( state );
        }

        #region Drawing Items

        private void DrawComboBoxRecent( object sender, DrawItemEventArgs e )
        {
            // Index -1 means there is no item to draw, for example an empty edit portion.
            if (e.Index < 0)
                return;
            e.DrawBackground();
            Object input = Items[e.Index];
            Font myFont = new Font(this.Font, FontStyle.Bold);
            Font pathFont = new Font(this.Font, FontStyle.Regular);
            Brush myBrush = new SolidBrush(SystemColors.ControlText);
            string outputFile = string.Empty;
            string outputFolderPath = string.Empty;
            string outputPath = input.ToString();
            if (string.IsNullOrEmpty(outputPath))
            {
                e.DrawFocusRectangle();
                return;
            }
            // Each item must parse as an absolute URI. A file path such as C:\cfg\app.xml splits
            // into the name app.xml and the folder C:\cfg, while any other URI is drawn whole.
            Uri outputUri = new Uri(outputPath);
            if (outputUri.IsFile)
            {
                FileInfo fi = new FileInfo(outputPath);
                outputFile = fi.Name;
                outputFolderPath = fi.DirectoryName;
            }
            else
            {
                outputFile = outputPath;
            }
            // In the dropdown list the folder is drawn after the measured width of the bold name;
            // the edit portion shows the full path in regular type.
            if ((e.State & DrawItemState.ComboBoxEdit) == 0)
            {
                e.Graphics.DrawString(outputFile, myFont, myBrush, new PointF(e.Bounds.X, e.Bounds.Y));
                if (outputUri.IsFile)
                {
                    e.Graphics.DrawString(" (" + outputFolderPath + ")", pathFont, myBrush, new PointF(e.Bounds.X + e.Graphics.MeasureString(outputFile, myFont).Width, e.Bounds.Y));
                }
            }
            else
            {
                e.Graphics.DrawString(outputPath, pathFont, myBrush, new PointF(e.Bounds.X, e.Bounds.Y));
            }
            e.DrawFocusRectangle();
        }

        #endregion
     
        public Utils.ThemeColors FocusStyle
        {
            get { return contentWatcher; }
        }

        /// <summary>
        /// Reapplies the state text through the guarded path, then recolors, after the text or
        /// colors in FocusStyle have been changed.
        /// </summary>
        public void RefreshStyle()
        {
            ComboBoxRecentChangeState(this, EventArgs.Empty);
            ContentChanged( this, EventArgs.Empty );
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PathComboBox
            // 
            this.Size = new System.Drawing.Size(210, 21);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Runs when the stored content changes. This assignment is not guarded, so ContentChanged
        /// also runs and recolors the control.
        /// </summary>
        private void WatcherChangeState()
        {
            this.Text = contentWatcher.GetText( this.Focused ? Utils.ThemeColors.Variant.Focused : Utils.ThemeColors.Variant.NoFocus );
        }

        #endregion
    }
}
