/*
 * Two drop-zone drag handlers that differ only in how they draw feedback: the outline one starts a
 * WindowOverlayRenderer with the container's Style, the ghost one uses a RegionAccumulator. Each
 * marks the hit zone's GlyphBounds dirty when the target changes, and flushes on EndFeedback.
 */
using System.Drawing;
using System.Windows.Forms;
using Ui.Rendering;

namespace Ui.Controls
{
	public class OutlineDragHandler : TabDropZoneHandler
	{
		private Ui.Rendering.WindowOverlayRenderer _renderer;
		public OutlineDragHandler(bool doOriginal, TabbedGroupsControl tabControl, TabLeaf page, TabControl tabs)
			: base(doOriginal, tabControl, page, tabs)
		{
		}
		public override void EndFeedback()
		{
			_renderer.Flush();
		}
		protected override void Initialize()
		{
			base.Initialize();
			_renderer = new Ui.Rendering.WindowOverlayRenderer();
			_renderer.Start(DragContainer.Style);
		}
		protected override void UpdateFeedback(NodeHitInfo target)
		{
			if (target != null)
				_renderer.UpdateDirtyRegion(target.GlyphBounds);
			else
				_renderer.UpdateDirtyRegion(Rectangle.Empty);
		}
	}
	public class GhostDragHandler : TabDropZoneHandler
	{
		private Ui.Rendering.OverlayRenderer _renderer;
		public GhostDragHandler(bool doOriginal, TabbedGroupsControl tabControl, TabLeaf page, TabControl tabs)
			: base(doOriginal, tabControl, page, tabs)
		{
		}
		public override void EndFeedback()
		{
			_renderer.Flush();
		}
		protected override void Initialize()
		{
			base.Initialize();
			_renderer = new Ui.Rendering.RegionAccumulator();
		}
		protected override void UpdateFeedback(NodeHitInfo target)
		{
			if (target != null)
				_renderer.UpdateDirtyRegion(target.GlyphBounds);
			else
				_renderer.UpdateDirtyRegion(Rectangle.Empty);
		}
	}
}
