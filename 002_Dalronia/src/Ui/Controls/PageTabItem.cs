/*
 * Drop-target logic for a tab dragged over a single tab control. The constructor decides which
 * zones exist from the source and target leaves. HitTest shows one indicator window offering those
 * zones while the pointer is over the control and maps the zone it reports to a stored hit result.
 * Cleanup hides and disposes that window when the pointer leaves or Reset is called.
 */
namespace Ui.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using App.Docking;
	using Ui.Rendering;

	public class PageTabItem : TabItem
	{
		public PageTabItem(bool useLegacyStyle, TabLeaf sourceLeaf, TabLeaf targetLeaf, Ui.Rendering.VisualStyle style)
		{
			visualStyle = style;

			this.useLegacyStyle = useLegacyStyle;

			// Find out where indictor areas are situated
			TabControl tabControl = targetLeaf.Control as TabControl;
			screenBounds = tabControl.RectangleToScreen(tabControl.ClientRectangle);

			// The side zones are built when the leaves differ or the leaf has more than one page.
			// A lone page dragged back over its own leaf gets none, while one of three pages gets
			// all four.
			if ((targetLeaf != sourceLeaf) || ((targetLeaf == sourceLeaf) && sourceLeaf.Pages.Count > 1))
			{
				int thirdWidth = screenBounds.Width / 3;
				int thirdHeight = screenBounds.Height / 3;

				Rectangle leftRect = new Rectangle(screenBounds.X, screenBounds.Y, thirdWidth, screenBounds.Height);
				Rectangle rightRect = new Rectangle(screenBounds.Right - thirdWidth, screenBounds.Y, thirdWidth, screenBounds.Height);
				Rectangle topRect = new Rectangle(screenBounds.X, screenBounds.Y, screenBounds.Width, thirdHeight);
				Rectangle bottomRect = new Rectangle(screenBounds.X, screenBounds.Bottom - thirdHeight, screenBounds.Width, thirdHeight);

				leftTarget = new NodeHitInfo(leftRect, leftRect, targetLeaf, NodeHitInfo.HitArea.Indent);
				rightTarget = new NodeHitInfo(rightRect, rightRect, targetLeaf, NodeHitInfo.HitArea.Expander);
				topTarget = new NodeHitInfo(topRect, topRect, targetLeaf, NodeHitInfo.HitArea.CheckBox);
				bottomTarget = new NodeHitInfo(bottomRect, bottomRect, targetLeaf, NodeHitInfo.HitArea.Icon);
			}

			// The full-area zone needs a different leaf that allows drops, so a page dropped on
			// its own leaf is never offered it.
			if ((targetLeaf != sourceLeaf) && (targetLeaf.AllowDrop))
			{
				// Docking there
				fullTarget = new NodeHitInfo(screenBounds, screenBounds, targetLeaf, NodeHitInfo.HitArea.None);
			}

			active = false;
		}

		public bool HasZones
		{
			// This is false when no target was built. HitTest then never activates, and hitInfo
			// passes through unchanged.
			get { return (leftTarget != null) || (rightTarget != null) || (topTarget != null) || (bottomTarget != null) || (fullTarget != null); }
		}

		public override NodeHitInfo HitTest(System.Drawing.Point screenPoint, NodeHitInfo hitInfo)
		{
			// If there are no images to show then we should not process the messages at all
			bool contains = ((HasZones) && (screenBounds.Contains(screenPoint)));

			// State change?
			if (contains != active)
			{
				// Are we starting a drag?
				if (contains)
				{
					// Create new window instances
                    indicator = new Ui.Rendering.DropIndicatorForm(useLegacyStyle, (fullTarget != null), (leftTarget != null), (rightTarget != null), 
                        (topTarget != null), (bottomTarget != null), visualStyle);

					// Position indicator windows
					indicator.ShowAtTarget(screenBounds);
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

			// On entry, one window is created with a flag for each built target and shown over the
			// control. On leaving, Cleanup runs while active is still true.
			if (active)
			{
				int zone = 0;

				// The indicator is queried only when no earlier item produced a result; otherwise
				// zone stays 0 and the caller's hitInfo is kept.
				if (hitInfo == null)
				{
					// Find any new screen window
					zone = indicator.HitTest(screenPoint);
				}

				// Active window has changed?
				if (hotZone != zone)
				{
					hotZone = zone;

					if (hotZone == 0)
					{
						indicator.ClearHover();
					}
				}

				// Zone 5 selects the full-area target and zones 1 to 4 select the sides. Zone 0 or
				// any other number leaves hitInfo unchanged.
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
					case 5:
						hitInfo = fullTarget;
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
			if (active)
			{
				indicator.Hide();
				indicator.Dispose();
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
		private NodeHitInfo			fullTarget;			// Full window
		private Ui.Rendering.DropIndicatorForm indicator;		// Docking screen
        private Ui.Rendering.VisualStyle visualStyle;
	}
}
