/*
 * Drop-target logic for a tab dragged over the whole tabbed-groups area. The constructor fixes the
 * area in screen coordinates and builds a hit result for each of its left, right, top and bottom
 * thirds. HitTest creates four indicator windows when the pointer enters the area, and Cleanup
 * disposes them when the pointer leaves or Reset is called. While the pointer is inside, the zone
 * an indicator reports picks which result replaces the caller's hitInfo.
 */
namespace Ui.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using App.Docking;
	using Ui.Rendering;

	public class ContainerTabItem : TabItem
	{
		public ContainerTabItem(bool useLegacyStyle, TabbedGroupsControl groups, TabLeaf leaf, Ui.Rendering.VisualStyle style)
		{
			visualStyle = style;

			this.useLegacyStyle = useLegacyStyle;

			// The bounds are captured once here and do not follow later moves. For a 300 by 150
			// area at 0,0 the thirds are 100 and 50. That gives left 0,0,100,150, right
			// 200,0,100,150, top 0,0,300,50 and bottom 0,100,300,50, so the strips overlap at the
			// corners.
			screenBounds = groups.RectangleToScreen(groups.ClientRectangle);

			int thirdWidth = screenBounds.Width / 3;
			int thirdHeight = screenBounds.Height / 3;

			Rectangle leftRect = new Rectangle(screenBounds.X, screenBounds.Y, thirdWidth, screenBounds.Height);
			Rectangle rightRect = new Rectangle(screenBounds.Right - thirdWidth, screenBounds.Y, thirdWidth, screenBounds.Height);
			Rectangle topRect = new Rectangle(screenBounds.X, screenBounds.Y, screenBounds.Width, thirdHeight);
			Rectangle bottomRect = new Rectangle(screenBounds.X, screenBounds.Bottom - thirdHeight, screenBounds.Width, thirdHeight);

			leftTarget = new NodeHitInfo(leftRect, leftRect, leaf, NodeHitInfo.HitArea.Label);
			rightTarget = new NodeHitInfo(rightRect, rightRect, leaf, NodeHitInfo.HitArea.Row);
			topTarget = new NodeHitInfo(topRect, topRect, leaf, NodeHitInfo.HitArea.Padding);
			bottomTarget = new NodeHitInfo(bottomRect, bottomRect, leaf, NodeHitInfo.HitArea.Spacer);

			active = false;
		}

		public override NodeHitInfo HitTest(System.Drawing.Point screenPoint, NodeHitInfo hitInfo)
		{
			// Find out if we are going to handle the mouse messages or not
			bool contains = screenBounds.Contains(screenPoint);

			// State change?
			if (contains != active)
			{
				// Are we starting a drag?
				if (contains)
				{
					// Create new window instances
                    leftIndicator = new Ui.Rendering.DropIndicatorForm(useLegacyStyle, false, true, false, false, false, visualStyle);
					rightIndicator = new Ui.Rendering.DropIndicatorForm(useLegacyStyle, false, false, true, false, false, visualStyle);
                    topIndicator = new Ui.Rendering.DropIndicatorForm(useLegacyStyle, false, false, false, true, false, visualStyle);
                    bottomIndicator = new Ui.Rendering.DropIndicatorForm(useLegacyStyle, false, false, false, false, true, visualStyle);

					// Position indicator windows
					leftIndicator.ShowAtTarget(screenBounds);
					rightIndicator.ShowAtTarget(screenBounds);
					topIndicator.ShowAtTarget(screenBounds);
					bottomIndicator.ShowAtTarget(screenBounds);
				}
				else
				{
					// Reset screen
					hotZone = 0;

					// Cleanup
					Cleanup();
				}

				// Remember state
				active = contains;
			}

			// Entering the area creates and shows four windows, each with a different side flag
			// set. Leaving calls Cleanup before active is updated, because Cleanup acts only while
			// active is still true.
			if (active)
			{
				int zone = 0;

				// The indicators are queried only when no earlier item produced a result. They are
				// tried left, right, top, then bottom, and the first non-zero zone wins; otherwise
				// zone stays 0.
				if (hitInfo == null)
				{
					// Find any new screen window
					zone = leftIndicator.HitTest(screenPoint);
					if (zone == 0)
						zone = rightIndicator.HitTest(screenPoint);
					if (zone == 0)
						zone = topIndicator.HitTest(screenPoint);
					if (zone == 0)
						zone = bottomIndicator.HitTest(screenPoint);
				}

				// Active window has changed?
				if (hotZone != zone)
				{
					hotZone = zone;

					// Hover is cleared on all four windows only when the zone changes to 0, not on
					// every call.
					if (hotZone == 0)
					{
						leftIndicator.ClearHover();
						rightIndicator.ClearHover();
						topIndicator.ClearHover();
						bottomIndicator.ClearHover();
					}
				}

				// Zones 1 to 4 select left, right, top and bottom. Zone 0 or any other number
				// leaves the caller's hitInfo unchanged.
				switch(hotZone)
				{
					case 1:
						hitInfo = leftTarget;
						break;
					case 2:
						hitInfo = rightTarget;
						break;
					case 3:
						hitInfo = topTarget;
						break;
					case 4:
						hitInfo = bottomTarget;
						break;
				}
			}

			return hitInfo;
		}

		public override void Reset()
		{
			Cleanup();
		}

		private void Cleanup()
		{
			// This does nothing unless HitTest created the windows, so a repeated Reset hides and
			// disposes nothing.
			if (active)
			{
				leftIndicator.Hide();
				rightIndicator.Hide();
				topIndicator.Hide();
				bottomIndicator.Hide();

				leftIndicator.Dispose();
				rightIndicator.Dispose();
				topIndicator.Dispose();
				bottomIndicator.Dispose();

				active = false;
			}
		}

		private bool					useLegacyStyle;
		private int                     hotZone;			// Mouse indicator
		private bool					active;			// State is active?
		private Rectangle				screenBounds;			// Screen coordinates

		private NodeHitInfo			leftTarget;			// Left window
		private NodeHitInfo			rightTarget;			// Right window
		private NodeHitInfo			topTarget;			// Top window
		private NodeHitInfo			bottomTarget;			// Bottom window

		private Ui.Rendering.DropIndicatorForm leftIndicator;		// Left screen
		private Ui.Rendering.DropIndicatorForm rightIndicator;		// Right screen
		private Ui.Rendering.DropIndicatorForm topIndicator;		// Top screen
		private Ui.Rendering.DropIndicatorForm bottomIndicator;		// Bottom screen
        private Ui.Rendering.VisualStyle visualStyle;
	}
}
