namespace Dalronia.Publisher.Controls.Attachments
{
	internal enum PageMode
	{
		/// <summary>Neither document outline nor thumbnail images visible -- this is default</summary>
		None,

		/// <summary>Document outline visible.</summary>
		Outlines,

		/// <summary>Thumbnail images visible.</summary>
		Thumbnails,
	}

	internal delegate void PageEventHandler(object sender, Dalronia.Drawing.Navigation.GoToAction action);

	internal delegate void PageChangedHandler(object sender, NavigationState state);

	internal delegate void PageIndexHandler(object sender, int pageIndex);
}
