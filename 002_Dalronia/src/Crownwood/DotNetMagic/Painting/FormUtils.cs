/*
 * Covers a screen area with a borderless form that paints nothing and stays out of the taskbar,
 * and colours menu strips flat. ScreenOverlay places the form over a form's bounds or a control's
 * on-screen client area without taking focus, and Dispose closes it. MenuStripRenderer fills
 * MenuStrip backgrounds with the system Control colour and passes every other strip to the system
 * renderer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Painting
{
    [ToolboxItem(false)]
    internal class ScreenOverlay : IDisposable
    {
        private OverlayForm backgroundForm;
        public ScreenOverlay(Form parentForm)
        {
            // A null parent leaves backgroundForm null, so nothing is shown and Dispose does
            // nothing.
            if (parentForm != null)
            {
                backgroundForm = new OverlayForm();
                backgroundForm.ShowAt(parentForm.Bounds);
            }
        }
        public ScreenOverlay(Control parentControl)
        {
            if (parentControl != null)
            {
                backgroundForm = new OverlayForm();
                // RectangleToScreen turns the client rectangle from control coordinates into
                // screen coordinates, so the overlay covers only the client area.
                backgroundForm.ShowAt(parentControl.RectangleToScreen(parentControl.ClientRectangle));
            }
        }

        public void Dispose()
        {
            if (backgroundForm != null)
            {
                backgroundForm.Close();
                // Clearing the field makes a second Dispose call do nothing.
                backgroundForm = null;
            }
        }

        private class OverlayForm : Form
        {
            private const int SW_SHOWNOACTIVATE = 4;

            public OverlayForm()
            {
                StartPosition = FormStartPosition.Manual;
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
            }
            public void ShowAt(Rectangle bounds)
            {
                // A call from another thread is sent through Invoke to the form's own thread, with
                // the same bounds.
                if (InvokeRequired)
                {
                    OverlayForm.SetBoundsHandler d = new SetBoundsHandler(ShowAt);
                    this.Invoke(d, new object[] { bounds });
                }
                else
                {
                    // init and display
                    this.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                    // SW_SHOWNOACTIVATE shows the form without taking focus from the window
                    // beneath.
                    Crownwood.DotNetMagic.Win32.NativeMethods.ShowWindow(this.Handle, SW_SHOWNOACTIVATE);
                }
            }

            public delegate void SetBoundsHandler(Rectangle bounds);

            /// <summary>
            /// This override and OnPaint both draw nothing, so the form neither erases nor paints
            /// its area.
            /// </summary>
            protected override void OnPaintBackground(PaintEventArgs e)
            {
                // disable background painting
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                // disable paint operations
            }
        }
    }

    internal class MenuStripRenderer: ToolStripSystemRenderer
    {
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is MenuStrip)
            {
                e.Graphics.FillRectangle(SystemBrushes.Control, e.ToolStrip.Bounds);
            }
            else
            {
                base.OnRenderToolStripBackground(e);
            }
        }
    }
}
