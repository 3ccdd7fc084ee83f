/*
 * Owner-drawn combo box whose text and colors come from a `ThemeProfile` held in `state`. The
 * profile gives values for a focused or unfocused emphasis. Focus events re-apply the profile's
 * text and colors. Edits made while focused are copied back into the profile, and a `Changed`
 * event from the profile resets the displayed text. Dropping files puts the first file's path into
 * the profile. The `updating` flag stops the text handler from feeding programmatic text changes
 * back into the profile.
 */
namespace Dalronia.Xml2PDF.Workstation2009.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;
    using System.IO;
    using Utils;

    internal class PathComboBox : ComboBox
    {
        private System.ComponentModel.IContainer components;
        private ThemeProfile state;
        /// <summary>
        /// Set only while `OnFocusChanged` writes `Text`, so that `HandleTextChanged` ignores the
        /// change it causes.
        /// </summary>
        private bool updating;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PathComboBox
            // 
            this.Size = new System.Drawing.Size(210, 21);
            this.ResumeLayout(false);
        } 

        #endregion
        
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PathComboBox()
        {
            InitializeComponent();
            // The profile must exist before `AttachHandlers`, which subscribes to `State.Changed`;
            // with a null `state` that subscription would throw.
            InitializeProfile();
            AttachHandlers();
            SetDrawMode();
        } 

        #endregion

        #region Private methods
        private void AttachHandlers()
        {
            // drag-and-drop feature
            DragEnter += (object sender, DragEventArgs e) => { e.Effect = DragDropEffects.Move; };
            DragDrop += (object sender, DragEventArgs e) => {
                // Only the first dropped path is used; drops with no file list are ignored.
                object data = e.Data.GetData(DataFormats.FileDrop);
                string[] files = data as string[];
                if (files == null || files.Length == 0)
                    return; 
                State.Text = files[0];
                Focus();
            };

            // Gettin' focus
            Enter += new EventHandler(OnFocusChanged);
            Leave += new EventHandler(OnFocusChanged);
            // Enter/Leave and GotFocus/LostFocus all route to one handler, which reads `Focused`
            // itself, so repeated calls only re-apply the same values.
            GotFocus += new EventHandler(OnFocusChanged);
            LostFocus += new EventHandler(OnFocusChanged);

            // on changes
            TextChanged += new EventHandler(HandleTextChanged);

            DrawItem += new DrawItemEventHandler(DrawPathItem);

            State.Changed += new ThemeProfile.ChangedHandler(OnStateChanged);
        }

        private void SetDrawMode()
        {
            DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        }

        private void InitializeProfile()
        {
            state = new ThemeProfile(
                                ForeColor,
                                ForeColor,
                                BackColor,
                                Color.FromKnownColor(KnownColor.LightPink),
                                ForeColor,
                                Color.FromKnownColor(KnownColor.LightGray));
        }

        private void OnFocusChanged(object sender, EventArgs e)
        {
            ThemeProfile.Emphasis emphasis = Focused ? ThemeProfile.Emphasis.Focused : ThemeProfile.Emphasis.Unfocused;
            updating = true;
            Text = state.GetText(emphasis);
            BackColor = state.GetBackColor(emphasis);
            ForeColor = state.GetForeColor(emphasis);
            updating = false;
        }

        private void HandleTextChanged(object sender, EventArgs e)
        {
            // Skips changes made by `OnFocusChanged`, so profile text is not overwritten by the
            // text it just supplied.
            if (updating)
                return;
            ThemeProfile.Emphasis emphasis = Focused ? ThemeProfile.Emphasis.Focused : ThemeProfile.Emphasis.Unfocused;
            // Only typing while focused updates the profile. Colors are re-read in both cases, so
            // they follow the current text.
            if (Focused)
                state.Text = Text;
            BackColor = state.GetBackColor(emphasis);
            ForeColor = state.GetForeColor(emphasis);
        }

        private void DrawPathItem(object sender, DrawItemEventArgs e)
        {
            // A negative index means there is no item to draw.
            if (e.Index < 0)
                return;
            // Draw the background of the item
            e.DrawBackground();
            // Get the item using the index
            object item = Items[e.Index];
            Font boldFont = new Font(Font, FontStyle.Bold);
            Font regularFont = new Font(Font, FontStyle.Regular);
            Brush brush =
                new SolidBrush(System.Drawing.SystemColors.ControlText);
            string name = "";
            string directory = "";
            string text = item.ToString();
            // An empty item draws nothing but the focus rectangle.
            if (String.IsNullOrEmpty(text)) {
                e.DrawFocusRectangle();
                return;
            }
            Uri uri = new Uri(text);
            // For a file path such as `C:\docs\a.xml`, the name is `a.xml` and the directory is
            // `C:\docs`. Non-file URIs show their whole text as the name.
            if (uri.IsFile) {
                FileInfo fileInfo = new FileInfo(text);
                name =  fileInfo.Name;
                directory = fileInfo.DirectoryName;
            }
            else
                name = text;

            // List rows show a bold name and then ` (directory)`, placed after the measured width
            // of the bold name. The edit area shows the full text in the regular font.
            if ((e.State & DrawItemState.ComboBoxEdit) == 0) {
                // Write item name
                e.Graphics.DrawString(name, boldFont, brush, new PointF(e.Bounds.X, e.Bounds.Y));
                if (uri.IsFile)
                    // Write item path
                    e.Graphics.DrawString(" (" + directory + ")", regularFont, brush, new PointF(e.Bounds.X + e.Graphics.MeasureString(name, boldFont).Width, e.Bounds.Y));
            }
            else
                e.Graphics.DrawString(text, regularFont, brush, new PointF(e.Bounds.X, e.Bounds.Y));

            // Draw the focus rectangle
            e.DrawFocusRectangle();
        }

        private void OnStateChanged()
        {
            // Re-reads the profile text for the current emphasis whenever the profile reports a
            // change.
            Text = State.GetText(Focused ? ThemeProfile.Emphasis.Focused : ThemeProfile.Emphasis.Unfocused);
        }
        #endregion

        #region Internal properties/methods

        public ThemeProfile State
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Runs the focus pass first, applying the profile's text and colors. The text pass then
        /// recomputes colors and, when focused, stores the current text back into the profile.
        /// </summary>
        public void RefreshState()
        {
            OnFocusChanged(this, EventArgs.Empty);
            HandleTextChanged(this, EventArgs.Empty);
        }

        #endregion
    }
}
