namespace Dalronia.Publisher.Events
{
	public enum LogLevel
	{
		Element2,

		StyleAttribute,

		PageAttribute,

		/// <summary>
		/// Processing instruction open new level bookmark.
		/// </summary>
		Bookmark,

		/// <summary>
		/// Processing instruction create new page.
		/// </summary>
		PageBreak,
	}

	public enum LogSeverity
	{
		/// <summary>
		/// Only None exists, so any other severity value passed in is a cast integer with no
		/// declared name.
		/// </summary>
		None,
	}

	internal delegate void ProgressHandler(string message, double current, double total);

	internal delegate void SeverityLogHandler(LogSeverity severity, string message, object source);

	internal delegate void LevelLogHandler(LogLevel level, string message, object source);

	internal delegate void NamedValueHandler(string name, string text, double value);
}
