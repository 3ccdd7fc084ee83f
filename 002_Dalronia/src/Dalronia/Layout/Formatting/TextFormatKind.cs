namespace Dalronia.Layout.Formatting
{
	/// <summary>
	/// Format of the text content.
	/// </summary>
	internal enum TextFormatKind
	{
		Plain = 0,
		Formatted = 1,
		Html = 2,
		Xml = 3
	}

	/// <summary>
	/// Layout mode; Static is 3, after Inline and Block.
	/// </summary>
	internal enum ModeKind
	{
		Static = 3,
		Inline = 1,
		Block = 2,
		// The restart of note numbers, as FootnoteNumbering reads it (3694): continuous, eachPage, eachSect.
		Continuous = 0,
		EachPage = 1,
		EachSect = 2
	}
}
