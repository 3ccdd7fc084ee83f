namespace Dalronia.Publisher.Paging
{
	/// <summary>
	/// What an IRenderContext places an item for: BeginItem gives it the canvas the item is drawn
	/// on (a page or a form). PageContext is one.
	/// </summary>
	internal interface IDestinationHolder
	{
		Dalronia.Publisher.Rendering.StateTrackingCanvas Dest { get; set; }
	}
}
