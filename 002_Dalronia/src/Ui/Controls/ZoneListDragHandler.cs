using System;
using System.Drawing;

namespace Ui.Controls
{
	/// <summary>
	/// Hit testing against a flat list of rectangles, with no indicator forms. Derived classes
	/// supply the visual feedback.
	/// </summary>
	internal abstract class ZoneListDragHandler : ZoneDragHandler
	{
		/// <summary>
		/// Thickness in pixels of the host edge strips that trigger a split.
		/// </summary>
		private const int EdgeDepth = 4;
		private ZoneList zones;

		public ZoneListDragHandler(bool allowSplit, TabbedGroupsControl host, 
							   TabLeaf page, 
							   TabStripPanel control) : base(allowSplit, host, page, control)
		{
		}

		/// <summary>
		/// Host zones go in before page zones, so they come first in the list.
		/// </summary>
		protected override void Initialize()
		{
			// Prepare the rectangle collection
			this.zones = new ZoneList();
			
			// Add rectangle for most outerlying hosts position
			AddHostZones(this.Host, this.Page);

			// Add rectangle for each page contained inside
			for(TabLeaf page = this.Host.FirstLeaf(); 
					  page != null; 
					  page = Host.NextLeaf(page))
				AddPageZones(page);
		}

		protected override DropZone HitTest(Point mousePos)
		{
			// Searches the list in insertion order, as built in Initialize.
			return this.zones.Contains(mousePos);		
		}

		private void AddHostZones(TabbedGroupsControl host, TabLeaf page)
		{
			// Calculate display rectangle for host position
			Rectangle rect = host.RectangleToScreen(host.ClientRectangle);

			// Find width and height for each relocation rectangle
			int width = rect.Width / 3;
			int height = rect.Height / 3;

			Rectangle leftRect = new Rectangle(rect.X, rect.Y, width, rect.Height);
			Rectangle rightRect = new Rectangle(rect.Right - width, rect.Y, width, rect.Height);
			Rectangle topRect = new Rectangle(rect.X, rect.Y, rect.Width, height);
			Rectangle bottomRect = new Rectangle(rect.X, rect.Bottom - height, rect.Width, height);

			// Find thin detection rectangles
			Rectangle leftEdge = new Rectangle(rect.X, rect.Y, EdgeDepth, rect.Height);
			Rectangle rightEdge = new Rectangle(rect.Right - EdgeDepth, rect.Y, EdgeDepth, rect.Height);
			Rectangle topEdge = new Rectangle(rect.X, rect.Y, rect.Width, EdgeDepth);
			Rectangle bottomEdge = new Rectangle(rect.X, rect.Bottom - EdgeDepth, rect.Width, EdgeDepth);

			// Record the display/detection information
			this.zones.Add(new DropZone(leftEdge, leftRect, page, DropZone.DropAction.SplitLeft));
			this.zones.Add(new DropZone(rightEdge, rightRect, page, DropZone.DropAction.SplitRight));
			this.zones.Add(new DropZone(topEdge, topRect, page, DropZone.DropAction.SplitTop));
			this.zones.Add(new DropZone(bottomEdge, bottomRect, page, DropZone.DropAction.SplitBottom));
		}

		private void AddPageZones(TabLeaf page)
		{
			// Calcualte display rectangle for insertion indicator
			TabStripPanel tabControl = (TabStripPanel)page.ContentControlView;
			Rectangle pageRect = tabControl.RectangleToScreen(tabControl.ClientRectangle);

			// Allow insertion by dropping on the tab headers
			if ((page != Page) && (page.AllowDrop))
			{
				Rectangle headerRect = tabControl.RectangleToScreen(tabControl.HeaderArea);
				this.zones.Add(new DropZone(headerRect, pageRect, page, DropZone.DropAction.Center));
			}

			// Do we have to draw the relocation arrows...
			if ((page != Page) ||
				((page == Page) && (Page.Pages.Count > 1)))
			{
				// Find width and height for each relocation rectangle
				int width = pageRect.Width / 3;
				int height = pageRect.Height / 3;

				Rectangle leftRect = new Rectangle(pageRect.X, pageRect.Y, width, pageRect.Height);
				Rectangle rightRect = new Rectangle(pageRect.Right - width, pageRect.Y, width, pageRect.Height);
				Rectangle topRect = new Rectangle(pageRect.X, pageRect.Y, pageRect.Width, height);
				Rectangle bottomRect = new Rectangle(pageRect.X, pageRect.Bottom - height, pageRect.Width, height);

				// Record the display/detection information
				this.zones.Add(new DropZone(leftRect, leftRect, page, DropZone.DropAction.DockLeft));
				this.zones.Add(new DropZone(rightRect, rightRect, page, DropZone.DropAction.DockRight));
				this.zones.Add(new DropZone(topRect, topRect, page, DropZone.DropAction.DockTop));
				this.zones.Add(new DropZone(bottomRect, bottomRect, page, DropZone.DropAction.DockBottom));
			}

			// Do we have allow insertion in centre?
			if ((page != Page) && (page.AllowDrop))
				// Record the display/detection information
				this.zones.Add(new DropZone(pageRect, pageRect, page, DropZone.DropAction.Center));
		}
	}
}
