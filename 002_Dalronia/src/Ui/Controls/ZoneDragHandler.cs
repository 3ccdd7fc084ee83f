/*
 * Drives one tab drag. Derived classes build drop zones in Initialize, find the zone under the
 * mouse in HitTest and draw feedback in OnZoneChanged. MouseMove is called for each position; it
 * sets the cursor and remembers the last zone. Exit clears the feedback and carries out the
 * remembered zone's action.
 */
using System;
using System.Drawing;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
	internal abstract class ZoneDragHandler
	{
		// Class state
		private static System.Windows.Forms.Cursor validCursor;
		private static System.Windows.Forms.Cursor invalidCursor;

		// Instance fields
		private bool allowSplit;
		/// <summary>
		/// Zone under the mouse at the last move; Exit acts on it.
		/// </summary>
		private DropZone lastZone;
		private TabbedGroupsControl host;
		private TabLeaf page;
		private TabStripPanel control;

		/// <summary>
		/// The cursors are loaded once, for all handlers, from embedded resources.
		/// </summary>
		static ZoneDragHandler()
		{
			// Load cursors from assembly resources
			validCursor = ImageLoader.LoadCursor(typeof(TabbedGroupsControl), 
				"Crownwood.DotNetMagic.Resources.TabbedValid.cur");
			invalidCursor = ImageLoader.LoadCursor(typeof(TabbedGroupsControl), 
				"Crownwood.DotNetMagic.Resources.TabbedInvalid.cur");
		}

		/// <summary>
		/// Initialize runs here, before any derived constructor body, so overrides can rely only on
		/// the four values stored just before it.
		/// </summary>
		public ZoneDragHandler(bool allowSplit, TabbedGroupsControl host, 
							 TabLeaf page, 
							 TabStripPanel control)
		{
			// Remember state
			this.allowSplit = allowSplit;
			this.host = host;
			this.page = page;
			this.control = control;
			lastZone = null;

			// Prepare feedback
			Initialize();
		}

		public bool AllowSplit
		{
			get { return allowSplit; }
		}

		public TabbedGroupsControl Host
		{
			get { return host; }
		}

		public TabLeaf Page
		{
			get { return page; }
		}

		public TabStripPanel Control
		{
			get { return control; }
		}

		public abstract void ClearZones();

		/// <summary>
		/// The cursor is set on every move, but OnZoneChanged fires only when the zone reference
		/// differs from the previous one, so staying inside one zone redraws nothing.
		/// </summary>
		public virtual void MouseMove(Point mousePos)
		{
			// Do we have a draggable item at current drag position?
			DropZone zone = HitTest(mousePos);

			// Update the cursor depending on dragability
			if (zone != null)
				this.Control.Cursor = validCursor;
			else
				this.Control.Cursor = invalidCursor;

			// Is mouse over a new location?
			if (zone != lastZone)
			{
				// Update feedback and state
				this.OnZoneChanged(zone);
				this.lastZone = zone;
			}
		}

		public virtual void Exit()
		{
			// Dispose of feedback 
			this.ClearZones();

			// Is mouse over a valid drop location?
			if (lastZone != null)
			{
				// Center and dock actions use the target zone's page, either as the argument or as
				// the object called. Split actions are called on the dragged page.
				switch(lastZone.Action)
				{
					case DropZone.DropAction.Center:
						Page.MovePageTo(lastZone.Page);
						break;
					case DropZone.DropAction.DockLeft:
						lastZone.Page.MoveToPreviousGroup(Page, true);
						break;
					case DropZone.DropAction.DockRight:
						lastZone.Page.MoveToPreviousGroup(Page, false);
						break;
					case DropZone.DropAction.DockTop:
						lastZone.Page.MoveToNextGroup(Page, true);
						break;
					case DropZone.DropAction.DockBottom:
						lastZone.Page.MoveToNextGroup(Page, false);
						break;
					case DropZone.DropAction.SplitLeft:
						Page.SplitActiveInDirection(true);
						break;
					case DropZone.DropAction.SplitRight:
						Page.SplitActiveInDirection(false);
						break;
					case DropZone.DropAction.SplitTop:
						Page.SplitActiveByOrientation(true);
						break;
					case DropZone.DropAction.SplitBottom:
						Page.SplitActiveByOrientation(false);
						break;
				}

				// Rationalize runs after every drop onto a zone, but not when the drag ends
				// outside any zone.
				this.Host.RootSequence.Rationalize();
			}

		}

		protected abstract void Initialize();
		protected abstract DropZone HitTest(Point mousePos);
		protected abstract void OnZoneChanged(DropZone zone);
	}
}
