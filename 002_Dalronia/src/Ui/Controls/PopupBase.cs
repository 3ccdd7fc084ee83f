/*
 * A borderless, top-most tool window used as the base for popups, optionally paired with a shadow
 * window. The visual style chosen at construction decides whether a shadow exists. Once created,
 * the shadow is shown before the popup, follows the popup's client area on every move and resize,
 * and is disposed with it.
 */
namespace Ui.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
    using Ui.Rendering;
    using Crownwood.DotNetMagic.Win32;

	public class PopupBase : System.Windows.Forms.Form
	{
		#region Constructors and Destructors

        public PopupBase()
        {
			// Required for Windows Form Designer support
			this.InitializeComponent();
            this.Initialize(Ui.Rendering.VisualStyle.MenuItem);
		}

        public PopupBase(Ui.Rendering.VisualStyle style)
		{
            // Only this constructor resolves the style through ColorHelper; the parameterless one
            // uses MenuItem as given.
            style = Ui.Rendering.ColorHelper.ResolveVisualStyle(style);

			// Required for Windows Form Designer support
			this.InitializeComponent();
            
            this.Initialize(style);
		}

        private void Initialize(Ui.Rendering.VisualStyle style)
        {
            // A shadow is created only for these five styles. For any other style, Backdrop
            // returns null and every shadow step is skipped.
            if (style == Ui.Rendering.VisualStyle.IDE2005 || style == Ui.Rendering.VisualStyle.MenuItem ||
                style == Ui.Rendering.VisualStyle.Office2007Blue || style == Ui.Rendering.VisualStyle.Office2007Silver || style == Ui.Rendering.VisualStyle.Office2007Black)
            {
                this.shadow = new ShadowWindow();
            }

            this.style = style;
        }

        public Ui.Rendering.VisualStyle Style
        {
            get
            {
                return this.style;
            }
        }

        public ShadowWindow Backdrop
		{
			get
			{
                return this.shadow;
			}
		}

        public virtual void ShowNoActivate()
		{
            // The shadow is shown first, and then the popup is shown through the native ShowWindow
            // call rather than Form.Show. Reading Handle creates the window handle if it does not
            // exist yet.
            if (this.shadow != null)
            {
                this.shadow.Show();
            }

            NativeMethods.ShowWindow(this.Handle, 4);
        }

		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				// The style values are assigned rather than OR-ed, which replaces every style bit
				// the base class set.
				System.Windows.Forms.CreateParams cp = base.CreateParams;

				cp.Style = unchecked((int)0x80000000); // WS_POPUP
				cp.ExStyle = (0x00000080 | 0x00000008);  // WS_EX_TOOLWINDOW | WS_EX_TOPMOST

				return cp;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
                if (this.shadow != null)
                {
                    this.shadow.Dispose();
                }

                if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		private void InitializeComponent()
		{
            this.SuspendLayout();

			// Configure default form state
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

            // Reposition child window as a result of my own repositioning 
			this.Resize += new System.EventHandler(this.OnResize);		
			this.Move += new System.EventHandler(this.OnMove);
			
			this.ResumeLayout(false);
		}

		private void OnMove(object sender, System.EventArgs e)
		{
			// This keeps the shadow on the client area in screen coordinates, and OnResize does
			// the same after size changes.
			if (this.shadow != null)
			{
				this.shadow.ShadowBounds = this.RectangleToScreen(this.ClientRectangle);
			}
		}

		private void OnResize(object sender, System.EventArgs e)
		{
            if (this.shadow != null)
            {
                this.shadow.ShadowBounds = this.RectangleToScreen(this.ClientRectangle);
            }
		}

		private System.ComponentModel.Container components = null;

        private Ui.Rendering.VisualStyle style;

        private ShadowWindow shadow;
    }
}
