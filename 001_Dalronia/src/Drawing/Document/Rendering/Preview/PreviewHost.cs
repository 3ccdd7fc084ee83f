namespace Dalronia.Drawing.Document.Rendering.Preview
{
    /// <summary>
    /// Carries out what the hot spots of a previewed page ask the viewer for: moving to a named
    /// destination, opening a URI and showing the link cursor.
    /// </summary>
    internal class PreviewHost
    {
        private IViewer viewer;

        public PreviewHost(IViewer viewer)
        {
            this.viewer = viewer;
        }

        /// <summary>
        /// An ID link moves the viewer to the named destination.
        /// </summary>
        public void ShowStatus(string destination)
        {
            viewer.Navigate(destination);
        }

        /// <summary>
        /// A URI link is handed to the program the system opens such links with.
        /// </summary>
        public void OpenLink(string uri)
        {
            System.Diagnostics.Process.Start(uri);
        }

        /// <summary>
        /// Only a viewer that is a control shows a cursor: the hand over links, the arrow
        /// elsewhere.
        /// </summary>
        public void SetCursor(Cursors cursor)
        {
            System.Windows.Forms.Control control = viewer as System.Windows.Forms.Control;
            if (control != null)
                control.Cursor = cursor == Cursors.Hand ? System.Windows.Forms.Cursors.Hand : System.Windows.Forms.Cursors.Default;
        }
    }
}
