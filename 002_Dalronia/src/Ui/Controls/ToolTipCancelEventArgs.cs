/*
 * Cancelable event data for a tab page's tooltip, carrying the page and a tooltip text that
 * handlers may read or replace.
 */
namespace Ui.Controls
{
    using System.ComponentModel;
    using System.Windows.Forms;

    public class ToolTipCancelEventArgs : CancelEventArgs
    {
        private TabPage m_TabPage = null;
        private string m_ToolTip = null;

        public ToolTipCancelEventArgs(TabPage realTabPage)
        {
            m_TabPage = realTabPage;
            // Starts as the page's current tooltip; setting ToolTipText later changes only this
            // copy, never the page.
            m_ToolTip = realTabPage.ToolTipText;
        }

        public TabPage Source
        {
            get { return m_TabPage; }
        }

        public string ToolTipText
        {
            get { return m_ToolTip; }
            set { m_ToolTip = value; }
        }
    }
}
