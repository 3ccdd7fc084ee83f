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

		// PageFormatter.QueuePage's coded states, by ContentLayoutBase.QueuePage's twin lines: the state
		// every page after the first resolving one is forced to, and the one held back without a destination.
		n7AEB = Deferred,
		n7AEC = Unresolved,

		// PageFormatter.QueuePage's two states that do nothing (one `break` case group). The twin switch (ContentLayoutBase.QueuePage)
		// leaves Resolved/Printed pages to other cases, so the lines do not say which is which: distinct values.
		n37FC = 4,
		n9E0F = 5,
	}
}
