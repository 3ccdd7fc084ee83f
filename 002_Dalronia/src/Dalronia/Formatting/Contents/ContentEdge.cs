namespace Dalronia.Formatting.Contents
{
	/// <summary>
	/// Vertical alignment of a table cell's content inside its row band.
	/// </summary>
	public enum ContentEdge
	{
		Top,

		Middle,

		Bottom,

		/// <summary>First lines of the cells in a row share one baseline.</summary>
		Baseline,

		/// <summary>The content is spread over the cell's height.</summary>
		Justify,

		/// <summary>Same as <see cref="Middle"/>.</summary>
		Center = Middle,
	}
}
