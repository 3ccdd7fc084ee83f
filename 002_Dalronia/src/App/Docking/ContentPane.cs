/*
 * A dockable pane with one content that lays itself out by passing that content and its state to
 * the dock manager.
 */
namespace App.Docking {
	public class ContentPane : DockableBase {
		public ContentPane() {
		}
		public ContentPane(State state, Content content) : base(state, content) {
		}
		public ContentPane(DockingContext context, State state, Content content) : base(context, state, content) {
		}
		public override void LayoutContent(DockManager manager) {
			// The content goes into a one-item list because AddContentsWithState takes a list.
			ContentList contents = new ContentList();
			contents.Add(this.Content);
			manager.AddContentsWithState(contents, this.State, null);
		}
	}
}
