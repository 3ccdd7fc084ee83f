using System;
using System.Windows.Forms;

namespace Skinning.Forms
{
    partial class StyledForm
    {
       
        #region Protected Overrides

        /// <summary>
        /// Applies the style once the handle exists, since property setters before that only store
        /// values.
        /// </summary>
        protected override void OnLoad(EventArgs ce)
        {
            // Do base class processing
            base.OnLoad(ce);

            // Make sure we override defaults
            OnStyleChanged();

            // Reframes so the non-client size matches the style just applied.
            ApplyFrameChange();
        }

        protected override void OnControlAdded(ControlEventArgs ce)
        {
            // Only the last added StatusStrip is watched; an earlier one is unhooked first.
            if (ce.Control is StatusStrip)
            {
                // Stop watching the current one if it exists
                UnhookStatusBar();

                statusBar = ce.Control as StatusStrip;

                // Start watching the new one for changes
                statusBar.VisibleChanged += new EventHandler(OnStatusBarVisibleChanged);
                statusBar.DockChanged += new EventHandler(OnStatusBarDockChanged);

                ApplyFrameChange();
            }

            base.OnControlAdded(ce);
        }

        protected override void OnControlRemoved(ControlEventArgs ce)
        {
            if (statusBar == ce.Control)
            {
                // Stop watching the current one if it exists
                UnhookStatusBar();

                ApplyFrameChange();
            }

            base.OnControlRemoved(ce);
        }

        /// <summary>
        /// The region depends on the window size, so it is rebuilt before the base resize handling
        /// while the custom chrome is on.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (ThemeApplied)
            {
                SetRegion(CreateRegion(new System.Drawing.Rectangle(0, 0, Width, Height)));
            }

            base.OnResize(e);
        }
        #endregion
    }
}
