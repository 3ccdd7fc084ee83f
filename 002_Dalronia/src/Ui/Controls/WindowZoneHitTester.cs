/*
 * Makes the whole host area four split targets, and shows four indicator forms over it while the
 * mouse is inside, one arrow on each form. The constructor computes the zones once, in screen
 * coordinates. HitTest runs on each mouse move, creating or disposing the forms on entry and exit.
 * It maps hit codes 1 to 4 to the left, right, top and bottom zones. ClearZones disposes any forms
 * still shown.
 */
using System;
using System.Drawing;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
	internal class WindowZoneHitTester : ZoneHitTester
	{
		// Instance fields
		private bool allowSplit;
		/// <summary>
		/// Hit code from the last test; 0 means no arrow is under the mouse.
		/// </summary>
		private int lastHit;
		private bool showing;
		private Rectangle screenRect;
		private DropZone leftZone;
		private DropZone rightZone;
		private DropZone topZone;
		private DropZone bottomZone;
		private DropIndicatorForm leftIndicator;
		private DropIndicatorForm rightIndicator;
		private DropIndicatorForm topIndicator;
		private DropIndicatorForm bottomIndicator;
		private VisualStyle style;

		public WindowZoneHitTester(bool allowSplit, TabbedGroupsControl host, 
							   TabLeaf page, 
							   VisualStyle style)
		{
			this.style = style;
					 
			// Save state
			this.allowSplit = allowSplit;

			// Calculate display rectangle for positioning setting
			screenRect = host.RectangleToScreen(host.ClientRectangle);

			// Calculate width and height of regions
			int width = screenRect.Width / 3;
			// Thirds by integer division: a 600 by 400 host gives 200-wide side strips and
			// 133-high top and bottom strips, with the leftover pixel staying in the middle.
			int height = screenRect.Height / 3;

			// Calcualte sizes and location of rectangles
			Rectangle leftRect = new Rectangle(screenRect.X, screenRect.Y, width, screenRect.Height);
			Rectangle rightRect = new Rectangle(screenRect.Right - width, screenRect.Y, width, screenRect.Height);
			Rectangle topRect = new Rectangle(screenRect.X, screenRect.Y, screenRect.Width, height);
			Rectangle bottomRect = new Rectangle(screenRect.X, screenRect.Bottom - height, screenRect.Width, height);

			// Create new entries
			leftZone = new DropZone(leftRect, leftRect, page, DropZone.DropAction.SplitLeft);
			rightZone = new DropZone(rightRect, rightRect, page, DropZone.DropAction.SplitRight);
			topZone = new DropZone(topRect, topRect, page, DropZone.DropAction.SplitTop);
			bottomZone = new DropZone(bottomRect, bottomRect, page, DropZone.DropAction.SplitBottom);

			// Start off as invalid display
			showing = false;			
		}

		public override DropZone HitTest(Point mousePos, DropZone current)
		{
			// Is the mouse over our arrows?
			bool over = screenRect.Contains(mousePos);
			if (over != showing)
			{
				// Over transition?
				if (over)
				{
					// Each form enables just one arrow, chosen by its position among the five
					// flags that follow allowSplit.
					leftIndicator = new DropIndicatorForm(allowSplit, false, true, false, false, false, style);
					rightIndicator = new DropIndicatorForm(allowSplit, false, false, true, false, false, style);
					topIndicator = new DropIndicatorForm(allowSplit, false, false, false, true, false, style);
					bottomIndicator = new DropIndicatorForm(allowSplit, false, false, false, false, true, style);
					leftIndicator.AlignToBounds(screenRect);
					rightIndicator.AlignToBounds(screenRect);
					topIndicator.AlignToBounds(screenRect);
					bottomIndicator.AlignToBounds(screenRect);
				}
				else
				{
					// Leave transition
					this.lastHit = 0;
					this.RemoveIndicators();
				}
				
				// Update state
				this.showing = over;
			}

			// Process as hit location?
			if (showing)
			{
				// Find the matching region
				int hit = 0;
				
				// Only attribute to a new region if a higher region
				// does not already have it
				if (current == null)
				{
					// The forms are asked in the order left, right, top, bottom, and the first
					// nonzero code wins.
					hit = leftIndicator.HitTest(mousePos);
					if (hit == 0)
						hit = rightIndicator.HitTest(mousePos);
					if (hit == 0)
						hit = topIndicator.HitTest(mousePos);
					if (hit == 0)
						hit = bottomIndicator.HitTest(mousePos);
				}

				// Has mouse moved region since last time?
				if (this.lastHit != hit)
				{
					// Update state
					lastHit = hit;
				
					// Check for background
					if (lastHit == 0)
					{
						// Back on background, so the hover highlight is cleared on all four forms.
						leftIndicator.ClearHover();
						rightIndicator.ClearHover();
						topIndicator.ClearHover();
						bottomIndicator.ClearHover();
					}
				}
				// Any code other than 1 to 4 leaves current as it was.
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
				}
			}
			return current;
		}

		public override void ClearZones()
		{
			this.RemoveIndicators();
		}

		private void RemoveIndicators()
		{
			// The forms exist only while showing, so repeat calls, or a call after the mouse has
			// left, do nothing.
			if (this.showing)
			{
				this.leftIndicator.Hide();
				this.rightIndicator.Hide();
				this.topIndicator.Hide();
				this.bottomIndicator.Hide();
				this.leftIndicator.Dispose();
				this.rightIndicator.Dispose();
				this.topIndicator.Dispose();
				this.bottomIndicator.Dispose();
				this.showing = false;
			}
		}
	}
}
