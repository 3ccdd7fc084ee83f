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

		/// <summary>
		/// The warning kinds the formatters report through Log.Warning (a saved log writes the
		/// first three as "css-attribute", "fo-attribute" and "image not found").
		/// </summary>
		CssAttribute,

		FoAttribute,

		ImageNotFound,

		ImageZeroSize,

		LayoutAttribute,

		Warning,

		/// <summary>A setting of the output that cannot be applied (the PDF writer's conformance settings).</summary>
		InvalidSetting,
	}

	public enum LogSeverity
	{
		/// <summary>
		/// None is the only severity; Unknown (written as "unknown" in a saved log) and Default
		/// are the names the log and its callers give it.
		/// </summary>
		None,

		Unknown = None,

		Default = None,
	}

	internal delegate void ProgressHandler(string message, double current, double total);

	internal delegate void SeverityLogHandler(LogSeverity severity, string message, object source);

	internal delegate void LevelLogHandler(LogLevel level, string message, object source);

	internal delegate void NamedValueHandler(string name, string text, double value);
}
