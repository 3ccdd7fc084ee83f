namespace Dalronia.Publisher.Controls.Preview
{
	/// <summary>
	/// How the page view lays out the pages: all pages one under another, or one page at a time.
	/// </summary>
	internal enum ControlPart
	{
		Continuous,
		SinglePage
	}

	/// <summary>
	/// Raised when the view's state (current page, zoom, layout) changes.
	/// </summary>
	internal delegate void ControlItemHandler(object sender, PageViewState state);

	/// <summary>
	/// Raised with the number of the page chosen in the page list.
	/// </summary>
	internal delegate void ControlIndexHandler(object sender, int pageNumber);

	/// <summary>
	/// Raised with the target of the outline entry that was clicked; null when the target is no
	/// image resource.
	/// </summary>
	internal delegate void ControlEventHandler(object sender, Dalronia.Drawing.Markup.Fragments.ImageResource resource);
}
