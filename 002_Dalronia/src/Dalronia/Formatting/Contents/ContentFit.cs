namespace Dalronia.Formatting.Contents
{
	/// <summary>
	/// State of a laid-out page (ContentItem.State): waiting for unresolved references, resolved and
	/// ready to print, held back behind an earlier deferred page, or printed.
	/// </summary>
	public enum ContentFit
	{
		Unresolved,

		Resolved,

		Deferred,

		Printed,
	}
}
