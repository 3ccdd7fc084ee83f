/*
 * Passes navigation, link and cursor requests from the preview on to the viewer it was built with.
 */
namespace Dalronia.Drawing.Document.Rendering.Preview
{
    using System.Windows.Forms;

    internal class PreviewHost
    {
        private IViewer viewer;

        #region PreviewHost(IViewer viewer)
        public PreviewHost(IViewer viewer)
        {
            this.viewer = viewer;
        }
        #endregion

        #region void ShowStatus(string destination)
        public void ShowStatus(string destination)
        {
            viewer.Navigate(destination);
        }
        #endregion

        #region void OpenLink(string uri)
        public void OpenLink(string uri)
        {
            viewer.Search(uri);
        }
        #endregion

        #region void SetCursor(Cursors cursor)
        /// <summary>
        /// Acts only when the viewer is a WinForms control. Values other than Default and Hand
        /// leave the cursor unchanged.
        /// </summary>
        public void SetCursor(Cursors cursor)
        {
            if (viewer is Control)
            {
                Control control = viewer as Control;
                // Maps the library's own cursor values onto the WinForms cursors of the same name.
                switch (cursor)
                {
                    case Cursors.Default:
                        control.Cursor = System.Windows.Forms.Cursors.Default; break;
                    case Cursors.Hand:
                        control.Cursor = System.Windows.Forms.Cursors.Hand; break;
                }
            }
        }
        #endregion
    }
}
