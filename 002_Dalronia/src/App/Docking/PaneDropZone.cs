/*
 * Drop target that reserves a strip at the bottom left of its bounds for an indicator with two
 * square buttons, and keeps the space above the strip as the drop area. A drop moves the dragged
 * host's, content's or pane's contents into the indicator, first floating or restoring them to
 * match the target host. The whole move runs with layout suspended and inside a manager update,
 * and both are closed before a layout-changed event is raised. DrawOverlay only marks the zone's
 * rectangles dirty.
 */
using Ui.Rendering;
using System;
using System.Drawing;

namespace App.Docking
{
	public class PaneDropZone : IDropTarget
	{
		private const int IndicatorOffset = 9;

		private const int IndicatorHeight = 25;

		private const int IndicatorWidth = 45;

		private bool isDisabled;

		private Rectangle indicatorBounds;

		private Rectangle leftButtonBounds;

		private Rectangle rightButtonBounds;

		private PaneIndicator indicator;

		public PaneDropZone(Rectangle hotBounds, Rectangle bounds, PaneIndicator paneIndicator, bool disabled) : base(hotBounds, bounds)
		{
			indicator = paneIndicator;
			isDisabled = disabled;
			int height = IndicatorHeight;
			// Clamps the strip to the bounds: with a bounds height of 20 + ButtonSize, the
			// indicator height drops from 25 to 20, so the strip spans the full height.
			if (bounds.Height < height + ButtonSize)
			{
				height = bounds.Height - ButtonSize;
			}
			indicatorBounds = new Rectangle(bounds.X + IndicatorOffset, bounds.Bottom - height - ButtonSize, IndicatorWidth, height + ButtonSize);
			// The indicator starts 9 pixels in and is 45 wide; inside bounds 40 wide it is cut to
			// 31, so it ends at the right edge.
			if (indicatorBounds.Right > bounds.Right)
			{
				indicatorBounds.Width -= indicatorBounds.Right - bounds.Right;
			}
			leftButtonBounds = new Rectangle(indicatorBounds.X, indicatorBounds.Y, ButtonSize, ButtonSize);
			rightButtonBounds = new Rectangle(indicatorBounds.Right - ButtonSize, indicatorBounds.Y, ButtonSize, ButtonSize);
			DropBounds = new Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height - height);
		}

		public override bool ProcessDrop(Point location, DragTracker tracker)
		{
			// A disabled zone refuses the drop and leaves every host untouched.
			if (isDisabled)
			{
				return false;
			}
			DockContainer dragData = tracker as DockContainer;
			DockManager manager = dragData.Manager;
			bool targetFloating = indicator.Host.State == State.Floating;
			manager.Container.SuspendLayout();
			manager.BeginUpdate();
			switch (dragData.SourceKind)
			{
			case DockContainer.DragSourceKind.Host:
				if (targetFloating)
				{
					foreach (Content content in dragData.Host.Contents)
					{
						content.Float();
					}
				}
				else if (dragData.Host.State == State.Docked)
				{
					foreach (Content content2 in dragData.Host.Contents)
					{
						content2.Restore();
					}
				}
				{
					// The count is read once and index 0 is taken on each pass because RemoveAt
					// shifts the list; with three contents, each pass moves the current first one,
					// and each is activated as it is added.
					int count = dragData.Host.Contents.Count;
					for (int i = 0; i < count; i++)
					{
						Content content3 = dragData.Host.Contents[0];
						dragData.Host.Contents.RemoveAt(0);
						indicator.Contents.Add(content3);
						indicator.Activate(content3);
					}
				}
				break;
			case DockContainer.DragSourceKind.Content:
				if (targetFloating)
				{
					dragData.Content.Float();
				}
				else if (dragData.Content.Owner != null && dragData.Content.Owner.State == State.Docked)
				{
					dragData.Content.Restore();
				}
				// Content without an owner is added directly, with nothing to remove it from.
				if (dragData.Content.Owner != null)
				{
					dragData.Content.Owner.Contents.Remove(dragData.Content);
				}
				indicator.Contents.Add(dragData.Content);
				indicator.Activate(dragData.Content);
				break;
			case DockContainer.DragSourceKind.Pane:
			{
				// The pane is detached only when the target host is not floating.
				if (!targetFloating)
				{
					dragData.Pane.Detach();
				}
				int windowCount = dragData.Pane.Group.Windows.Count;
				for (int i = 0; i < windowCount; i++)
				{
					PaneHost host = dragData.Pane.Group.Windows[0] as PaneHost;
					if (host != null)
					{
						// Same pattern as the host case: index 0 is taken on each pass while the
						// count read up front bounds the loop.
						int count = host.Contents.Count;
						for (int j = 0; j < count; j++)
						{
							Content content4 = host.Contents[0];
							host.Contents.RemoveAt(0);
							indicator.Contents.Add(content4);
							indicator.Activate(content4);
						}
					}
				}
				break;
			}
			}
			// Closes the update and resumes layout in the reverse order of opening them, then
			// notifies listeners once for the whole move.
			manager.EndUpdate();
			manager.Container.ResumeLayout();
			manager.OnLayoutChanged(EventArgs.Empty);
			return true;
		}

		public override void DrawOverlay(OverlayRenderer renderer, Rectangle area)
		{
			renderer.SetDirtyRegions(new Rectangle[]
			{
				area,
				indicatorBounds,
				leftButtonBounds,
				rightButtonBounds
			});
		}
	}
}
