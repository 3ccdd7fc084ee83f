using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// Drag handler that shows feedback over the tab items of a tabbed groups control.
	/// </summary>
	public class TabStrip : TabDragHandlerBase
	{
		#region Fields
		// Collection of all contained items
		private TabItemCollection items;
		private Ui.Rendering.WindowOverlayRenderer renderer;
		#endregion

		#region Public Methods (Construction)
		/// <summary>
		/// Initialize a new instance of the TabStrip class.
		/// </summary>
		public TabStrip(bool canDragOut, TabbedGroupsControl container, TabLeaf leaf, TabControl tabControl) :
			base(canDragOut, container, leaf, tabControl)
		{
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Ends the feedback of the renderer and of all items.
		/// </summary>
		public override void EndFeedback()
		{
			// The overlay is flushed before each item ends its own feedback.
			renderer.Flush();
			foreach (TabItem item in items)
				item.Reset();
		}

		protected override void Initialize()
		{
			// The container item is added first, followed by one item per leaf in leaf order.
			items = new TabItemCollection();
			items.Add(new ContainerTabItem(CanDragOut, DragContainer, SourcePage, DragContainer.Style));
			for (TabLeaf leaf = DragContainer.GetFirstLeaf(); leaf != null; leaf = DragContainer.GetNextLeaf(leaf))
				items.Add(new PageTabItem(CanDragOut, SourcePage, leaf, DragContainer.Style));

			// The renderer exists only after Initialize, and EndFeedback and UpdateFeedback depend
			// on it.
			renderer = new Ui.Rendering.WindowOverlayRenderer();
			renderer.Start(DragContainer.Style);
		}

		protected override NodeHitInfo HitTest(Point point)
		{
			// Each item gets the hit from the items before it and returns the one to keep, so item
			// order decides which hit wins. The result is null when nothing was hit.
			NodeHitInfo hit = null;
			foreach (TabItem item in items)
				hit = item.HitTest(point, hit);
			return hit;
		}

		protected override void UpdateFeedback(NodeHitInfo hitInfo)
		{
			// An empty rectangle clears the overlay when the point is over no item.
			if (hitInfo != null)
				renderer.UpdateDirtyRegion(hitInfo.GlyphBounds);
			else
				renderer.UpdateDirtyRegion(Rectangle.Empty);
		}
		#endregion
	}

	/// <summary>
	/// The drop-zone items of a TabStrip, in hit-test order.
	/// </summary>
	public class TabItemCollection : Crownwood.DotNetMagic.Painting.ItemListBase
	{
		public TabItem Add(TabItem value)
		{
			base.List.Add(value);
			return value;
		}

		public TabItem this[int index]
		{
			get { return (TabItem)base.List[index]; }
		}
	}
}
