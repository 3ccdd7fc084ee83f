/*
 * Declares the rendering contracts. IRenderer takes a published page through ApplySource, writes
 * or saves output to a stream with a log and a number, can be reset, and reports whether it is
 * busy. IRenderContext brackets each drawn item with BeginItem and then EndItem or SkipItem, and
 * exposes the canvas, target document, log and parent page set. RenderItemKind lists item and
 * graphics-state kinds.
 */
namespace Dalronia.Publisher.Rendering
{
	internal interface IRenderer
	{
		void RenderToStream(System.IO.Stream stream, Log log, double scale);

		void ApplySource(PublishedPage page);

		void Reset();

		void Save(System.IO.Stream stream, Log log, double value);

		bool IsBusy
		{
			get;
		}
	}

	internal interface IRenderContext
	{
		/// <summary>
		/// The returned index identifies the item; pass it back to either EndItem or SkipItem to
		/// close it.
		/// </summary>
		int BeginItem(BoundingBox bounds, Dalronia.Publisher.Paging.IDestinationHolder holder);

		void EndItem(int index, Dalronia.Publisher.Paging.IDestinationHolder holder);

		void SkipItem(int index);

		bool IsActive
		{
			get;
		}

		StateTrackingCanvas Dest
		{
			get;
		}

		Document2 Target
		{
			get;
		}

		Log Log
		{
			get;
		}

		Dalronia.Publisher.Paging.PageSet Parent
		{
			get;
			set;
		}
	}

	internal enum RenderItemKind
	{
		Page,

		Layer,

		Group,

		Image,

		Clip,

		Path,

		Text,

		Form,

		Mask,

		XObjectName,

		BBox,

		FormMatrix,

		PathData,

		Shading,

		Transform,

		Measurement,

		ClipPath,

		FillColor,

		StrokeColor,

		ClipEnd,

		LineJoin,

		DashLength,

		LineCap,

		MiterLimit,

		LineWidth,

		DashArray,

		DashOffset,

		DashPhase,
	}
}
