using System.Drawing;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
	/// <summary>
	/// List-based handler that highlights the whole target zone using DragFeedback.
	/// </summary>
	internal class FeedbackDragHandler : ZoneListDragHandler
	{
		private DragFeedback feedback;

		public FeedbackDragHandler(bool allowSplit, TabbedGroupsControl host, 
							   TabLeaf page, 
							   TabStripPanel control) : base(allowSplit, host, page, control)
		{
		}

		public override void ClearZones()
		{
			this.feedback.Quit();
		}

		protected override void Initialize()
		{
			// Ask base class to initialize
			base.Initialize();

			// Create the drop feedback window
			this.feedback = new DragFeedback();
			// Started here and stopped in ClearZones, once per drag.
			this.feedback.Start(this.Host.Style);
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
