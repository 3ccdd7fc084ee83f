using System;
using System.Collections.Generic;
using Dalronia.Publisher;

namespace Dalronia.Export.Modes
{
	/// <summary>
	/// The messages of the Workstation's notification panel: PDF mode and encryption notices, and
	/// the warnings and errors on the input, background document and stylesheet. Revalidate asks
	/// each message again; formatting and previewing are allowed only while no message other than
	/// a notice is visible.
	/// </summary>
	public class MessageSource
	{
		private readonly List<Message> messages = new List<Message>();

		public MessageSource(PublisherSection section)
		{
			messages.Add(new PdfModeMessage());
			messages.Add(new EncryptionNotice(section));
			messages.Add(new InvalidInputMessage());
			messages.Add(new InvalidDocumentMessage());
			messages.Add(new InvalidStylesheetMessage());
			foreach (Message message in messages)
				message.Changed += OnMessageChanged;
		}

		/// <summary>Raised when a message was evaluated again (its text or visibility may differ).</summary>
		public event EventHandler MessagesChanged;

		/// <summary>Raised after Revalidate, when CanFormat and CanPreview may have changed.</summary>
		public event EventHandler StateChanged;

		public IEnumerable<Message> Messages
		{
			get { return messages; }
		}

		public bool CanFormat
		{
			get { return !HasBlockingMessage(); }
		}

		public bool CanPreview
		{
			get { return !HasBlockingMessage(); }
		}

		public void Revalidate()
		{
			foreach (Message message in messages)
				message.Evaluate();
			if (StateChanged != null)
				StateChanged(this, EventArgs.Empty);
		}

		private bool HasBlockingMessage()
		{
			foreach (Message message in messages)
			{
				if (message.IsVisible && message.Kind != ExportLevel.NoticeTypes)
					return true;
			}
			return false;
		}

		private void OnMessageChanged(object sender, EventArgs e)
		{
			if (MessagesChanged != null)
				MessagesChanged(this, EventArgs.Empty);
		}
	}
}
