/*
 * Turns one tab group's client area into drop targets for a dragged page, and shows one indicator
 * form over it while the mouse is inside. The constructor builds the zones once, in screen
 * coordinates. HitTest runs on each mouse move with the zone already claimed by earlier testers.
 * It creates or removes the indicator on entry and exit, and maps the indicator's hit code to a
 * zone.
 */
using System;
using System.Drawing;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
	internal class PageZoneHitTester : ZoneHitTester
	{
		// Instance fields
		private bool allowSplit;
		/// <summary>
		/// Last code taken from the indicator: 0 for background, and 1 to 5 for left, right, top,
		/// bottom and center, as mapped in HitTest.
		/// </summary>
		private int lastHit;
		/// <summary>
		/// True only while the indicator form exists and is shown; RemoveIndicator relies on this.
		/// </summary>
		private bool showing;
		private Rectangle screenRect;
		private DropZone leftZone;
		private DropZone rightZone;
		private DropZone topZone;
		private DropZone bottomZone;
		private DropZone centerZone;
		private DropIndicatorForm indicator;
		private VisualStyle style;

		public PageZoneHitTester(bool allowSplit, TabLeaf sourcePage, 
							   TabLeaf page, 
							   VisualStyle style)
		{
			// Save state
			this.style = style;

			// Save state
			this.allowSplit = allowSplit;

			// Calculate display rectangle for positioning setting
			TabStripPanel tabControl = (TabStripPanel)page.ContentControlView;
			screenRect = tabControl.RectangleToScreen(tabControl.ClientRectangle);

			// Dock zones are built for every other group, and for the dragged page's own group
			// only when it holds more than one page.
			if ((page != sourcePage) || 
				((page == sourcePage) && (sourcePage.Pages.Count > 1)))
			{
				// Calculate width and height of regions
				int width = screenRect.Width / 3;
				// Integer thirds: a 300 by 150 area gives 100-wide left and right strips and
				// 50-high top and bottom strips, which overlap at the corners.
				int height = screenRect.Height / 3;

				Rectangle leftRect = new Rectangle(screenRect.X, screenRect.Y, width, screenRect.Height);
				Rectangle rightRect = new Rectangle(screenRect.Right - width, screenRect.Y, width, screenRect.Height);
				Rectangle topRect = new Rectangle(screenRect.X, screenRect.Y, screenRect.Width, height);
				Rectangle bottomRect = new Rectangle(screenRect.X, screenRect.Bottom - height, screenRect.Width, height);

				// Create new entries
				leftZone = new DropZone(leftRect, leftRect, page, DropZone.DropAction.DockLeft);
				rightZone = new DropZone(rightRect, rightRect, page, DropZone.DropAction.DockRight);
				topZone = new DropZone(topRect, topRect, page, DropZone.DropAction.DockTop);
				bottomZone = new DropZone(bottomRect, bottomRect, page, DropZone.DropAction.DockBottom);
			}

			// A center drop needs a different group that accepts drops.
			if ((page != sourcePage) &&
				(page.AllowDrop))
				this.centerZone = new DropZone(screenRect, screenRect, page, DropZone.DropAction.Center);

			// Start off as invalid display
			showing = false;			
		}

		public bool HasZones
		{
			get {return (leftZone != null || rightZone != null || topZone != null || bottomZone != null || centerZone != null);}
		}

		public override DropZone HitTest(Point mousePos, DropZone current)
		{
			// Do we have any insertion indicators at all?
			bool over = HasZones ? screenRect.Contains(mousePos) : false;
			// Acts only when the inside state changes, so the form is created once per entry and
			// removed once per exit; with no zones the mouse never counts as inside.
			if (over != this.showing)
			{
				// Over transition?
				if (over)
				{
					this.indicator = new DropIndicatorForm(allowSplit, (centerZone != null), (leftZone != null), (rightZone != null), (topZone != null), (bottomZone != null), style);
					this.indicator.AlignToBounds(screenRect);
				}
				else
				{
					// Leave transition
					this.lastHit = 0;
					this.RemoveIndicator();
				}
				this.showing = over;
			}

			if (showing)
			{
				// Find the matching region
				int hit = 0;

				// Only attribute to a new region if a higher region
				// does not already have it
				if (current == null)
					hit = indicator.HitTest(mousePos);

				// Has mouse moved region since last time?
				if (lastHit != hit)
				{
					// Update state
					lastHit = hit;
				
					// Check for background
					if (lastHit == 0)
						indicator.ClearHover();
				}

				// A code whose zone was never built yields null. When an earlier tester has
				// already claimed a zone, hit is 0 and current passes through unchanged.
				switch(lastHit)
				{
					case 1:
						current = leftZone;
						break;
					case 2:
						current = rightZone;
						break;
					case 3:
						current = topZone;
						break;
					case 4:
						current = bottomZone;
						break;
					case 5:
						current = centerZone;
						break;
				}
			}
			return current;
		}

		public override void ClearZones()
		{
			this.RemoveIndicator();
		}

		private void RemoveIndicator()
		{
			if (this.showing)
			{
				this.indicator.Hide();
				this.indicator.Dispose();
				this.showing = false;
			}
		}
	}
}
