/*
 * A ThemedButton subclass that holds a TabControl reference and paints its background just as the
 * base class does.
 */
namespace Ui.Controls
{
    using System.Windows.Forms;

    internal class BackgroundPanel : ThemedButton
    {
        private TabControl m_TabControl;

        public BackgroundPanel(TabControl tabControl)
        {
            m_TabControl = tabControl;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }
    }
}
