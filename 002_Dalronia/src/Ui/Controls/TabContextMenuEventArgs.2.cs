using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// Provides details for events that involve the DotNetMagic TabControl display context menu.
	/// </summary>
	public class TabContextMenuEventArgs : TabEventArgs
	{
		private ContextMenuStrip contextMenuStrip;

		/// <summary>
		/// Initialize a new instance of the TabContextMenuEventArgs class.
		/// </summary>
		/// <param name="leaf">Leaf related to this event.</param>
		/// <param name="tabControl">Tab control related to this event.</param>
		/// <param name="tabPage">Tab page related to this event.</param>
		/// <param name="menu">ContextMenuStrip that is going to be displayed.</param>
		public TabContextMenuEventArgs(TabLeaf leaf, TabControl tabControl, TabPage tabPage, ContextMenuStrip menu) : 
			base(leaf, tabControl, tabPage)
		{
			// The menu is kept as the same instance, so a handler can change its items before it
			// is displayed.
			contextMenuStrip = menu;
		}
		
		/// <summary>
		/// Gets the <see cref="ContextMenuStrip"/> that is going to be displayed.
		/// </summary>
		public ContextMenuStrip ContextMenuStrip
		{
			// Cancel is inherited from the base arguments and applies to this menu event as well.
			get { return contextMenuStrip; }
		}
	}
}
