using System.Xml;

namespace Ui.Controls
{
	/// <summary>
	/// Provides details for events that involve the DotNetMagic TabControl deserialization.
	/// </summary>
	public class TabReadEventArgs
	{
		private TabPage tabPage;
		private XmlTextReader reader;
		private bool cancel;

		/// <summary>
		/// Initialize a new instance of the TabReadEventArgs class.
		/// </summary>
		/// <param name="tabPage">Tab page currently being deserialized.</param>
		/// <param name="reader">XmlTextReader associated with deserialization process.</param>
		public TabReadEventArgs(TabPage tabPage, XmlTextReader reader)
		{
			this.tabPage = tabPage;
			// The reader belongs to the running deserialization, so anything a handler reads also
			// moves its position for the caller.
			this.reader = reader;
			// Cancel starts false, and a handler sets it to stop deserialization.
			cancel = false;
		}

		/// <summary>
		/// Gets the <see cref="TabPage"/> that is the subject of this event.
		/// </summary>
		public TabPage TabPage
		{
			get { return tabPage; }
		}

		/// <summary>
		/// Gets the <see cref="XmlTextReader"/> that is the subject of this event.
		/// </summary>
		public XmlTextReader Reader
		{
			get { return reader; }
		}

		/// <summary>
		/// Cancels the deserialization process.
		/// </summary>
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
	}
}
