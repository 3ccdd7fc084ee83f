using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// Provides details for events that involve labels in a DotNetMagic TabControl.
	/// </summary>
	public class TabEventArgs
	{
		private TabLeaf leaf;
		private TabControl tabControl;
		private TabPage tabPage;
		/// <summary>
		/// Cancel starts false, and a handler sets it to stop the outcome of the event.
		/// </summary>
		private bool cancel;
		
		/// <summary>
		/// Initialize a new instance of the TabEventArgs class.
		/// </summary>
		/// <param name="leaf">Leaf related to this event.</param>
		/// <param name="tabControl">Tab control related to this event.</param>
		/// <param name="tabPage">Tab page related to this event.</param>
		public TabEventArgs(TabLeaf leaf, TabControl tabControl, TabPage tabPage)
		{
			this.leaf = leaf;
			this.tabControl = tabControl;
			this.tabPage = tabPage;
			cancel = false;
		}
		
		/// <summary>
		/// Gets the <see cref="TabLeaf"/> that is the subject of this event.
		/// </summary>
		public TabLeaf Page
		{
			// Page returns the leaf passed in. The tab page is exposed as Info, and the tab
			// control as TabControl.
			get { return leaf; }
		}

		/// <summary>
		/// Gets the <see cref="TabControl"/> that is the subject of this event.
		/// </summary>
		public TabControl TabControl
		{
			get { return tabControl; }
		}

		/// <summary>
		/// Gets the <see cref="TabPage"/> that is the subject of this event.
		/// </summary>
		public TabPage Info
		{
			get { return tabPage; }
		}
		
		/// <summary>
		/// Cancels the outcome of the event.
		/// </summary>
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
	}
}
