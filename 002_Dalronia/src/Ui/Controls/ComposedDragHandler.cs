using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
	// Class which is used to detect the drag movement
	internal class ComposedDragHandler : ZoneDragHandler
	{
		// Instance fields
		private HitTesterList hitTesters;
		/// <summary>
		/// Created in Initialize and stopped in ClearZones.
		/// </summary>
		private DragFeedback feedback;

		public ComposedDragHandler(bool allowSplit, TabbedGroupsControl host, 
							   TabLeaf page, 
							   TabStripPanel control) : base(allowSplit, host, page, control)
		{
		}

		public override void ClearZones()
		{
			// Remove the feedback
			feedback.Quit();

			// Need to remove the regions as well
			foreach(ZoneHitTester hitTester in hitTesters)
				hitTester.ClearZones();
		}

		/// <summary>
		/// The host tester goes in first, then one tester per leaf. Their order matters to HitTest.
		/// </summary>
		protected override void Initialize()
		{
			// Prepare list of regions
			hitTesters = new HitTesterList();

			// Define the hosts position as the drop target
			hitTesters.Add(new WindowZoneHitTester(AllowSplit, Host, Page, Host.Style));

			// Define each contained page as a drop target
			for(TabLeaf page = Host.FirstLeaf();
					  page != null;
					  page = Host.NextLeaf(page))
				hitTesters.Add(new PageZoneHitTester(AllowSplit, Page, page, Host.Style));

			// Create the drop feedback window
			feedback = new DragFeedback();
			// Started once per drag, so ClearZones must run once at the end to quit it.
			feedback.Start(this.Host.Style);
		}

		/// <summary>
		/// Every tester is called, even after a match, so each one can show or hide its indicators.
		/// A tester only claims the point while no earlier tester has claimed it, so the first in
		/// list order wins.
		/// </summary>
		protected override DropZone HitTest(Point mousePos)
		{
			// Process each region recorded
			DropZone zone = null;
			foreach(ZoneHitTester hitTester in hitTesters)
			{
				// Did the current point cause a change of region?
				zone = hitTester.HitTest(mousePos, zone);
			}
			return zone;		
		}

		protected override void OnZoneChanged(DropZone zone)
		{
			// Are we over a valid drop location?
			if (zone != null)
				// Display feedback to show user we are valid
				feedback.ShowFeedback(zone.HitBounds);
			else
				// Show nothing to user indicating not valid
				feedback.ShowFeedback(Rectangle.Empty);
		}
	}
}
