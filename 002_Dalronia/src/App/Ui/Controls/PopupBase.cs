/*
 * A borderless, topmost tool-window form that is shown without taking focus, optionally paired
 * with a PopupFrame for the Office-family styles. InitStyle creates the frame, ShowNoActivate
 * shows it just before the popup itself, the Move and Resize handlers keep it over the popup's
 * client area in screen coordinates, and Dispose releases it. For any other style the frame stays
 * null, so every use of it is guarded.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Crownwood.DotNetMagic.Win32;

namespace App.Ui.Controls
{
	
	/// <summary>
	/// A borderless popup window that is shown without being activated.
	/// </summary>
	internal class PopupBase : System.Windows.Forms.Form
	{
		private const int SW_SHOWNOACTIVATE = 4;
		/// <summary>
		/// 0x80000000 is above int.MaxValue, so the unchecked cast is needed to store it as the int
		/// sign bit.
		/// </summary>
		private const int WS_POPUP = unchecked( (int) 0x80000000 );
		private const int WS_EX_TOPMOST = 0x00000008;
		private const int WS_EX_TOOLWINDOW = 0x00000080;

		private PopupFrame frame;
		private App.Ui.Styling.VisualStyle style;

		public PopupBase()
		{
			InitializeComponent();

			InitStyle(App.Ui.Styling.VisualStyle.Office2007);
		}

		public PopupBase( App.Ui.Styling.VisualStyle popupStyle )
		{
			// The requested style is first mapped through StyleHelper.GetRenderer, so InitStyle
			// tests and stores the mapped value rather than the raw argument.
			popupStyle = App.Ui.Styling.StyleHelper.GetRenderer( popupStyle );

			InitializeComponent();

			InitStyle( popupStyle );
		}

		/// <summary>
		/// Setup to make this popup base class evaluate
		/// the initial styles correctly.
		/// </summary>
		/// <param name="popupStyle"></param>
		private void InitStyle( App.Ui.Styling.VisualStyle popupStyle )
		{
			// Only these five styles get a frame; otherwise frame stays null and Shadow returns
			// null.
			if ( ( popupStyle == App.Ui.Styling.VisualStyle.OfficeXP ) ||
				 ( popupStyle == App.Ui.Styling.VisualStyle.Office2007 ) ||
				 ( popupStyle == App.Ui.Styling.VisualStyle.Office2007Blue ) ||
				 ( popupStyle == App.Ui.Styling.VisualStyle.Office2007Black ) ||
				 ( popupStyle == App.Ui.Styling.VisualStyle.Office2007Black2 ) )
			{
				frame = new PopupFrame();
			}

			style = popupStyle;
		}

		#region Properties

		public App.Ui.Styling.VisualStyle Style
		{
			get
			{
				return style;
			}
		}

		public PopupFrame Shadow
		{
			get
			{
				return frame;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Triggers the actual show of our window.
		/// </summary>
		public virtual void ShowNoActivate()
		{
			// The frame is shown first, also without activation, so it is already up when the
			// popup appears.
			if ( frame != null )
			{
				frame.ShowNoActivate();
			}

			// show us
			NativeMethods.ShowWindow( this.Handle, SW_SHOWNOACTIVATE );
		}

		#endregion Methods

		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Style and ExStyle are replaced outright rather than combined, dropping every bit
				// the base form set and leaving a topmost tool window that stays out of the
				// taskbar and Alt+Tab list.
				cp.Style = WS_POPUP;
				cp.ExStyle = WS_EX_TOPMOST | WS_EX_TOOLWINDOW;
				return cp;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( frame != null )
				{
					frame.Dispose();
				}

				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PopupBase
			// 
			this.ClientSize = new System.Drawing.Size(100, 100);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PopupBase";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "PopupBase";
			this.Resize += new System.EventHandler(this.OnResize);
			this.Move += new System.EventHandler(this.OnMove);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnMove( object sender, System.EventArgs e )
		{
			if ( frame != null )
			{
				// The frame follows the client rectangle converted to screen coordinates, so it
				// lines up with the popup wherever it is placed.
				frame.ScreenBounds = this.RectangleToScreen( this.ClientRectangle );
			}
		}

		private void OnResize( object sender, System.EventArgs e )
		{
			if ( frame != null )
			{
				frame.ScreenBounds = this.RectangleToScreen( this.ClientRectangle );
			}
		}
	}
}
