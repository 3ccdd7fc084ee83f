/*
 * Completes a drag by moving the dragged pane, content or float form into the target container's
 * window list at a set index. Drop first decides from the target's State whether moved contents
 * become floating or leave floating, then moves them. Layout and manager events stay suspended
 * during the move, and one reorder notification is raised at the end.
 */
namespace App.Docking
{
	public class DockDropHandler : IDropTarget
	{
		/// <summary>
		/// Slot in dockPaneContainer.Windows where the dropped window goes; Drop may lower it by
		/// one before using it.
		/// </summary>
		private int insertIndex;
		private FloatWindow dockPaneContainer;
		public DockDropHandler(System.Drawing.Rectangle area, System.Drawing.Rectangle borderRec, FloatWindow container, int index)
			: base(area, borderRec)
		{
			insertIndex = index;
			dockPaneContainer = container;
		}
		public override bool Drop(System.Drawing.Point ptDropScreen, DragTracker draggingData)
		{
			DockContainer dragData = draggingData as DockContainer;
			DockManager manager = dragData.DockManager;
			bool becomeFloating = dockPaneContainer.State == State.Floating;
			manager.Container.SuspendLayout();
			manager.SuspendEvents();
			switch (dragData.Source)
			{
				case DockContainer.SourceKind.Pane:
					if (becomeFloating)
					{
						foreach (Content content in dragData.Pane.Contents)
						{
							content.BecomeFloating();
						}
					}
					else if (dragData.Pane.State == State.Detached)
					{
						foreach (Content content in dragData.Pane.Contents)
						{
							content.LeaveFloating();
						}
					}
					// If the dragged pane already sits in this container ahead of the slot, the
					// slot is counted one lower; e.g. pane at 1 and insertIndex 3 gives 2.
					if (dragData.Pane.ParentZone == dockPaneContainer && dockPaneContainer.Windows.IndexOf(dragData.Pane) < insertIndex)
						insertIndex--;
					PaneHost newPane = manager.CreateWindow(null) as PaneHost;
					int count = dragData.Pane.Contents.Count;
					// count is read first because each pass removes item 0; taking the head each
					// time keeps the contents in their order.
					for (int i = 0; i < count; i++)
					{
						Content content = dragData.Pane.Contents[0];
						dragData.Pane.Contents.RemoveAt(0);
						newPane.Contents.Add(content);
					}
					dockPaneContainer.Windows.Insert(insertIndex, newPane);
					break;
				case DockContainer.SourceKind.Content:
					if (becomeFloating)
					{
						dragData.Content.BecomeFloating();
					}
					else if (dragData.Content.ParentWindow != null && dragData.Content.ParentWindow.State == State.Detached)
					{
						dragData.Content.LeaveFloating();
					}
					if (dragData.Content.ParentWindow != null)
					{
						// The slot shifts only when the content is alone in a window that sits
						// ahead of it in this container.
						if (dragData.Content.ParentWindow.Contents.Count == 1 && dragData.Content.ParentWindow.ParentZone == dockPaneContainer &&
							 dockPaneContainer.Windows.IndexOf(dragData.Content.ParentWindow) < insertIndex)
							insertIndex--;

						dragData.Content.ParentWindow.Contents.Remove(dragData.Content);
					}
					Window window = manager.CreateWindow(dragData.Content);
					dockPaneContainer.Windows.Insert(insertIndex, window);
					break;
				case DockContainer.SourceKind.FloatForm:
					if (!becomeFloating)
					{
						dragData.FloatForm.ExitFloating();
					}
					int windowCount = dragData.FloatForm.Zone.Windows.Count;
					// Walking backwards and inserting each at the same index keeps the order: A,
					// B, C go in as C, then B before it, then A, giving A, B, C.
					for (int i = windowCount - 1; i >= 0; i--)
					{
						Window zoneWindow = dragData.FloatForm.Zone.Windows[i];
						dragData.FloatForm.Zone.Windows.RemoveAt(i);
						dockPaneContainer.Windows.Insert(insertIndex, zoneWindow);
					}
					break;
			}
			manager.ResumeEvents();
			manager.Container.ResumeLayout();
			manager.OnContentsReordered(System.EventArgs.Empty);
			return true;
		}
	}
}
