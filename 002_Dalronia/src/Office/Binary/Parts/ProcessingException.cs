namespace Office.Binary.Parts {
	/// <summary>
	/// Класс исключений, вызываемых изнутри транслятора.
	/// </summary>
	internal class ProcessingException: System.Exception {
		/// <summary>
		/// Конструктор класса.
		/// </summary>
		public ProcessingException() {
		}

		/// <summary>
		/// Конструктор класса.
		/// </summary>
		/// <param name="message">Сообщение об ошибке.</param>
		public ProcessingException(string message) : base(message) {
		}

		/// <summary>
		/// Конструктор класса.
		/// </summary>
		/// <param name="message">Сообщение об ошибке.</param>
		/// <param name="innerException">Исключение, вызвавшее данное исключение.</param>
		public ProcessingException(string message, System.Exception innerException) : base(message, innerException) {
		}
	}
}
