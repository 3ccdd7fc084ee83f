/*
 * Keeps a combo box's path text in a ThemeStyle object and renders it according to focus state.
 * Focus events and style changes set the displayed Text from the style's text for the current
 * state. Text typed while focused is copied into the style, and every text change triggers a
 * recolor. The isUpdating flag stops the control's own TextChanged handler from treating its
 * focus-driven Text writes as input. List items are owner-drawn as a bold file name followed by
 * its directory.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Dalronia.Dialogs;

namespace Dalronia.Core.Ui.Controls
{
    public class PathComboBox : ComboBox
    {
        Dalronia.Dialogs.ThemeStyle style;
        /// <summary>
        /// True only while HandleFocusChanged writes Text and colors; other TextChanged subscribers
        /// still run during that write.
        /// </summary>
        bool isUpdating = false;

        #region Constructors

        public PathComboBox()
        {
            InitializeComponent();
            // Must precede AttachEvents, which subscribes to ThemeStyle.Changed and would fail on
            // a null style.
            CreateStyle();
            AttachEvents();
            InitializeDrawMode();
        }

        void AttachEvents()
        {
            // Both Enter/Leave and GotFocus/LostFocus are hooked, so one focus change can run the
            // handler more than once. It recomputes from Focused each time, so repeated runs give
            // the same result.
            Enter += HandleFocusChanged;
            Leave += HandleFocusChanged;
            GotFocus += HandleFocusChanged;
            LostFocus += HandleFocusChanged;

            TextChanged += HandleTextChanged;
            DrawItem += new DrawItemEventHandler( HandleDrawItem );

            ThemeStyle.Changed += HandleStyleChanged;
        }

        void InitializeDrawMode()
        {
            // DrawItem is raised only in an owner-draw mode, so HandleDrawItem depends on this
            // setting.
            DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        }

        void CreateStyle()
        {
            style =
                new Dalronia.Dialogs.ThemeStyle(
                this.ForeColor,
                this.ForeColor,
                this.BackColor,
                System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.LightPink ),
                this.ForeColor,
                System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.LightGray ) );
        }

        #endregion

        #region Events

        void HandleFocusChanged( object sender, System.EventArgs e )
        {
            ThemeStyle.StateKind state = this.Focused ? ThemeStyle.StateKind.Focused : ThemeStyle.StateKind.Unfocused;

            isUpdating = true;
            this.Text = style.GetText( state );
            this.BackColor = style.GetForeColor( state );
            this.ForeColor = style.GetBackColor( state ); 
            isUpdating = false;
        }

        void HandleTextChanged( object sender, EventArgs e )
        {
            if( isUpdating )
            {
                return;
            }

            ThemeStyle.StateKind state = this.Focused ? ThemeStyle.StateKind.Focused : ThemeStyle.StateKind.Unfocused;
            
            // Only changes made while focused update the stored text; Text set from code while
            // unfocused leaves the style's value alone.
            if( this.Focused )
            {
                style.Text = this.Text;
            }

            this.BackColor = style.GetForeColor( state );
            this.ForeColor = style.GetBackColor( state );
        }

        void HandleDrawItem( object sender, DrawItemEventArgs e )
        {
            // A negative index means there is no item to draw, so the handler draws nothing, not
            // even the background.
            if( e.Index < 0 ) {
                return;
            }

            e.DrawBackground();

            object item = Items[e.Index];

            System.Drawing.Font boldFont = new System.Drawing.Font( this.Font, System.Drawing.FontStyle.Bold );
            System.Drawing.Font regularFont = new System.Drawing.Font( this.Font, System.Drawing.FontStyle.Regular );
            System.Drawing.Brush brush = new System.Drawing.SolidBrush( System.Drawing.SystemColors.ControlText );
            string fileName = String.Empty;
            string directoryName = String.Empty;

            string text = item.ToString();

            if( String.IsNullOrEmpty( text ) ) {
                e.DrawFocusRectangle();
                return;
            }

            // For C:\certs\a.pfx, the list row shows a.pfx in bold, then (C:\certs) in regular
            // type, offset by the bold name's measured width.
            FileInfo fileInfo = new FileInfo( text );
            fileName = fileInfo.Name;
            directoryName = fileInfo.DirectoryName;

            // Rows in the open list get the split rendering; the edit portion, flagged
            // ComboBoxEdit, shows the full path.
            if( ( e.State & DrawItemState.ComboBoxEdit ) == 0 ) {

                e.Graphics.DrawString( fileName, boldFont, brush, new PointF( e.Bounds.X, e.Bounds.Y ) );
                e.Graphics.DrawString( " (" + directoryName + ")", regularFont, brush, new PointF( e.Bounds.X + e.Graphics.MeasureString( fileName, boldFont ).Width, e.Bounds.Y ) );
            }
            else {
                e.Graphics.DrawString( text, regularFont, brush, new PointF( e.Bounds.X, e.Bounds.Y ) );
            }

            e.DrawFocusRectangle();
        }

        void HandleStyleChanged()
        {
            // Refreshes the shown text whenever the style raises Changed, using the focused or
            // unfocused variant as appropriate.
            this.Text = style.GetText(  ( this.Focused ? ThemeStyle.StateKind.Focused : ThemeStyle.StateKind.Unfocused ) );
        }

        #endregion

        #region Properties and methods

        public ThemeStyle ThemeStyle
        {
            get { return style; }
        }

        public void RefreshState()
        {
            // The focus handler runs first and sets Text and colors under isUpdating; the text
            // handler then recolors and, if the control is focused, copies Text back into the
            // style.
            HandleFocusChanged( this, new System.EventArgs() );
            HandleTextChanged( this, new System.EventArgs() );
        }

        #endregion
        
        #region Initialization

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // HistoryComboBox
            // 
            this.Size = new System.Drawing.Size( 210, 21 );

            this.ResumeLayout( false );
        }
        #endregion

        #endregion
    }
}
