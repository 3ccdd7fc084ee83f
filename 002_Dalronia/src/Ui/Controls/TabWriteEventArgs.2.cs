using System.Xml;

namespace Ui.Controls
{
	/// <summary>
	/// Provides details for events that involve the DotNetMagic TabControl serialization.
	/// </summary>
	public class TabWriteEventArgs
	{
		private TabPage tabPage;
		private XmlTextWriter writer;

		/// <summary>
		/// Initialize a new instance of the TabWriteEventArgs class.
		/// </summary>
		/// <param name="tabPage">Tab page currently being serialized.</param>
		/// <param name="writer">XmlTextWriter associated with serialization process.</param>
		public TabWriteEventArgs(TabPage tabPage, XmlTextWriter writer)
		{
			this.tabPage = tabPage;
			// The writer is the one used by the running serialization, so whatever a handler
			// writes goes into the same output. These arguments have no Cancel.
			this.writer = writer;
		}

		/// <summary>
		/// Gets the <see cref="TabPage"/> that is the subject of this event.
		/// </summary>
		public TabPage TabPage
		{
			get { return tabPage; }
		}

		/// <summary>
		/// Gets the <see cref="XmlTextWriter"/> that is the subject of this event.
		/// </summary>
		public XmlTextWriter Writer
		{
			get { return writer; }
		}
	}
}
