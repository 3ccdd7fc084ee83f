using System.Drawing;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
	/// <summary>
	/// List-based handler that draws line feedback around the target zone.
	/// </summary>
	internal class LineFeedbackDragHandler : ZoneListDragHandler
	{
		private DragFeedbackBase feedback;

		public LineFeedbackDragHandler(bool allowSplit, TabbedGroupsControl host, 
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
			feedback = new DragFeedbackLine();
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
