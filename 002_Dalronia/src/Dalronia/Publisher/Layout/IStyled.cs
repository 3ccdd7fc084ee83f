namespace Dalronia.Drawing.Layout
{
	/// <summary>
	/// The target of a link area or a bookmark: a destination in the document or an external URI.
	/// The writers test the concrete kind (ImageResource for a destination, FontResource for a URI)
	/// and read it from there, so the interface itself declares nothing.
	/// </summary>
	public interface IStyled
	{
	}
}
