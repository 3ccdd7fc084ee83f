/*
 * Builds the drop zones for a tab drag once, when the handler is set up, and hit-tests against
 * them by screen position. Zones are kept in priority order in a ZoneCollection, and the first one
 * whose trigger rectangle holds the point wins, so the order of Add calls decides overlaps. Root
 * zones for the whole control are added first, then the zones of each leaf in leaf order.
 */
using System.Drawing;
using System.Windows.Forms;
using Ui.Rendering;

namespace Ui.Controls
{
	public abstract class TabDropZoneHandler : TabDragHandlerBase
	{
		private const int TriggerWidth = 4;
		private ZoneCollection list;
		public TabDropZoneHandler(bool doOriginal, TabbedGroupsControl tabControl, TabLeaf page, TabControl tabs)
			: base(doOriginal, tabControl, page, tabs)
		{
		}
		protected override void Initialize()
		{
			list = new ZoneCollection();
			AddRootZones(DragContainer, SourcePage);
			for (TabLeaf page = DragContainer.GetFirstLeaf(); page != null; page = DragContainer.GetNextLeaf(page))
			{
				AddLeafZones(page);
			}
		}
		protected override NodeHitInfo HitTest(Point screenPos)
		{
			return list.Contains(screenPos);
		}
		private void AddRootZones(TabbedGroupsControl control, TabLeaf page)
		{
			// Example: a 300x150 client area at screen (100, 200) gives thirds of 100 and 50; the
			// left zone triggers in the 4-pixel strip (100, 200, 4, 150) but shows rect1 (100,
			// 200, 100, 150).
			Rectangle screen = control.RectangleToScreen(control.ClientRectangle);
			int width = screen.Width / 3;
			int height = screen.Height / 3;
			Rectangle rect1 = new Rectangle(screen.X, screen.Y, width, screen.Height);
			Rectangle rect2 = new Rectangle(screen.Right - width, screen.Y, width, screen.Height);
			Rectangle rect3 = new Rectangle(screen.X, screen.Y, screen.Width, height);
			Rectangle rect4 = new Rectangle(screen.X, screen.Bottom - height, screen.Width, height);
			Rectangle trigger1 = new Rectangle(screen.X, screen.Y, 4, screen.Height);
			Rectangle trigger2 = new Rectangle(screen.Right - 4, screen.Y, 4, screen.Height);
			Rectangle trigger3 = new Rectangle(screen.X, screen.Y, screen.Width, 4);
			Rectangle trigger4 = new Rectangle(screen.X, screen.Bottom - 4, screen.Width, 4);
			// These narrow edge strips are added before any leaf zone, so near the control's
			// border they win over the leaf beneath.
			list.Add(new NodeHitInfo(trigger1, rect1, page, NodeHitInfo.HitArea.Label));
			list.Add(new NodeHitInfo(trigger2, rect2, page, NodeHitInfo.HitArea.Row));
			list.Add(new NodeHitInfo(trigger3, rect3, page, NodeHitInfo.HitArea.Padding));
			list.Add(new NodeHitInfo(trigger4, rect4, page, NodeHitInfo.HitArea.Spacer));
		}
		private void AddLeafZones(TabLeaf page)
		{
			TabControl tabs = page.Control as TabControl;
			Rectangle enclosing = tabs.RectangleToScreen(tabs.ClientRectangle);
			// The header zone comes before the side zones, so a point over another leaf's tab
			// headers drops into that leaf.
			if (page != SourcePage && page.AllowDrop)
			{
				Rectangle overlay = tabs.RectangleToScreen(tabs.HeaderBounds);
				list.Add(new NodeHitInfo(overlay, enclosing, page, NodeHitInfo.HitArea.None));
			}
			// The source leaf gets side zones only when it holds more than one page.
			if (page != SourcePage || (page == SourcePage && SourcePage.Pages.Count > 1))
			{
				int width = enclosing.Width / 3;
				int height = enclosing.Height / 3;
				Rectangle rect1 = new Rectangle(enclosing.X, enclosing.Y, width, enclosing.Height);
				Rectangle rect2 = new Rectangle(enclosing.Right - width, enclosing.Y, width, enclosing.Height);
				Rectangle rect3 = new Rectangle(enclosing.X, enclosing.Y, enclosing.Width, height);
				Rectangle rect4 = new Rectangle(enclosing.X, enclosing.Bottom - height, enclosing.Width, height);
				// Left and right thirds are added before top and bottom, so in a corner where they
				// overlap the left or right zone wins.
				list.Add(new NodeHitInfo(rect1, rect1, page, NodeHitInfo.HitArea.Indent));
				list.Add(new NodeHitInfo(rect2, rect2, page, NodeHitInfo.HitArea.Expander));
				list.Add(new NodeHitInfo(rect3, rect3, page, NodeHitInfo.HitArea.CheckBox));
				list.Add(new NodeHitInfo(rect4, rect4, page, NodeHitInfo.HitArea.Icon));
			}
			if (page != SourcePage && page.AllowDrop)
			{
				// Whole-leaf fallback, checked last, for a point in an accepting leaf outside its
				// header and all its thirds.
				list.Add(new NodeHitInfo(enclosing, enclosing, page, NodeHitInfo.HitArea.None));
			}
		}
	}

	/// <summary>
	/// The drop zones of a TabDropZoneHandler in priority order: each NodeHitInfo's NodeBounds is where it
	/// triggers, its GlyphBounds what it shows.
	/// </summary>
	public class ZoneCollection : Crownwood.DotNetMagic.Painting.ItemListBase
	{
		public NodeHitInfo Add(NodeHitInfo value)
		{
			base.List.Add(value);
			return value;
		}

		/// <summary>
		/// The first zone whose trigger area holds the screen point, or null.
		/// </summary>
		public NodeHitInfo Contains(Point screenPos)
		{
			foreach (NodeHitInfo zone in base.List)
			{
				if (zone.NodeBounds.Contains(screenPos))
					return zone;
			}
			return null;
		}
	}
}
