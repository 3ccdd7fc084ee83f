namespace Dalronia.Drawing.Layout
{
	/// <summary>
	/// An item placed on a page at a position (PlacedElement): the page keeps these in its pending
	/// operations (GraphicsContext.PendingOps) and the writer turns them into annotations.
	/// </summary>
	public interface IPositioned
	{
	}
}
