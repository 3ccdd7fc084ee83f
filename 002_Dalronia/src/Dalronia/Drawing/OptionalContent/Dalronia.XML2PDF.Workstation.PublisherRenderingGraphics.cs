namespace Dalronia.Publisher.Rendering.Graphics
{
	internal interface IGraphicsGroup : System.IDisposable
	{
		GraphicsKind Kind
		{
			get;
		}
	}

	internal enum GraphicsKind
	{
		/// <summary>Group element anchor.</summary>
		Group,

		Text,

		Path,

		Bitmap,

		Shading,

		Form,

		/// <summary>Content drawn from an external stream (StreamGraphicsElement).</summary>
		External,
	}
}
