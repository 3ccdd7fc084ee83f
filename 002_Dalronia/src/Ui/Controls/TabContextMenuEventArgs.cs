/*
 * Tab event arguments that also carry a ContextMenuStrip, stored with the leaf, tab strip and page
 * given at construction.
 */
using System.Windows.Forms;

namespace Ui.Controls
{
    internal class TabContextMenuEventArgs : TabEventArgs
    {
		private ContextMenuStrip contextMenuStrip;

        public TabContextMenuEventArgs(TabLeaf sender, TabStripPanel tab, DocumentTab page, ContextMenuStrip ctxMenu) 
        : base(sender, tab, page)
		{
            contextMenuStrip = ctxMenu;
		}
		
		public ContextMenuStrip ContextMenuStrip
		{
			get{return contextMenuStrip;}
		}
    }
}
