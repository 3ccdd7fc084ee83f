namespace Dalronia.Publisher.Graphics
{
	/// <summary>
	/// What a recorded graphics item is; the writers switch on it to walk groups and forms and to
	/// draw text, paths and bitmaps.
	/// </summary>
	public enum GraphicsItemKind
	{
		Group,
		Form,
		Text,
		Path,
		Bitmap
	}

	/// <summary>
	/// An item of a graphics group (a path, text, bitmap, form or nested group).
	/// </summary>
	public interface IGraphicsItem
	{
		GraphicsItemKind Kind { get; }
	}
}
