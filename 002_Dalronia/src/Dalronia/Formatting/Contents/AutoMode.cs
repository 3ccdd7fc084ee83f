namespace Dalronia.Formatting.Contents
{
	/// <summary>
	/// Table layout mode: column widths from the content (Auto) or from the first row and the
	/// column definitions only (Fixed).
	/// </summary>
	public enum AutoMode
	{
		Auto,

		Fixed,
	}
}
