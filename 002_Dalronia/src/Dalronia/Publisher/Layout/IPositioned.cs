namespace Dalronia.Drawing.Layout
{
	/// <summary>
	/// An item placed on a page outside its content stream, such as a link area: the page's
	/// PendingOps hold them and the PDF writer writes each as an annotation with its rectangle
	/// (Position) and its target (Anchor). PlacedElement is the one the layout creates.
	/// </summary>
	public interface IPositioned
	{
		PagePosition Position { get; }

		IStyled Anchor { get; }
	}
}
