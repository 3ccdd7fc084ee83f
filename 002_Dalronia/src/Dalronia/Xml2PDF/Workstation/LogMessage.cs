using System;

namespace Dalronia.Xml2PDF.Workstation
{
	/// <summary>
	/// Сообщения, понятные OperationForm (связка работы с отображением)
	/// </summary>
    internal class LogMessage
	{
		/// <summary>
		/// Создать сообщение.
		/// </summary>
		/// <param name="message">Сообщение</param>
		/// <param name="type">Тип сообщения</param>
        public LogMessage(string message, MessageKind type)
		{
			// Both values are fixed at construction; the class exposes no setters.
			this.message = message;
			this.type = type;
		}

		/// <summary>
		/// Тип сообщения
		/// </summary>
		public enum MessageKind
		{
		    /// <summary>
		    /// Any kind other than Error is shown with the info icon.
		    /// </summary>
		    Info,
		    /// <summary>
			/// Ошибка
			/// </summary>
			Error
		}

	    string message;
        MessageKind type;

		/// <summary>
		/// Текст сообщения
		/// </summary>
		public string Message
		{
			get { return message; }
		}

		/// <summary>
		/// Тип сообщения
		/// </summary>
        public MessageKind Type
		{
			get { return type; }
		}
	}
}
