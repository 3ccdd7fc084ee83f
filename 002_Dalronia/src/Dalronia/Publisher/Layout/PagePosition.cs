namespace Dalronia.Drawing.Layout
{
	/// <summary>
	/// Where a placed item (IPositioned) lies on its page: the rectangle in page space that the
	/// writers give the annotation (the PDF writer's /Rect). The layout passes the item's bounding
	/// box, which converts to a position.
	/// </summary>
	public class PagePosition
	{
		private readonly BoundingBox bounds;

		public PagePosition(BoundingBox bounds)
		{
			this.bounds = bounds;
		}

		public BoundingBox Bounds
		{
			get { return bounds; }
		}

		public static implicit operator PagePosition(BoundingBox bounds)
		{
			return bounds == null ? null : new PagePosition(bounds);
		}
	}
}
