namespace Dalronia.Formatting.Contents
{
	/// <summary>
	/// Alignment rule of a table row's content (TableContent.RowLayout); Auto leaves it to the cells.
	/// </summary>
	public enum SizeRule
	{
		Auto,
	}
}
