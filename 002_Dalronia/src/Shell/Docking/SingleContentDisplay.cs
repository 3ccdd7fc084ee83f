/*
 * Represents a docking pane that holds one content item and, when applied, passes the host a
 * collection containing only that item along with the pane's state.
 */
namespace Shell.Docking
{
    class SingleContentDisplay : ContentPaneBase
    {
        public SingleContentDisplay()
        {
        }
        public SingleContentDisplay(State state, Content content)
            : base(state, content)
        {
        }
        public SingleContentDisplay(DockContainer2 panel, State state, Content content)
            : base(panel, state, content)
        {
        }

        public override void Apply(DockHost p)
        {
            // A new collection is built on every call, so no collection is shared between calls.
            ContentCollection c = new ContentCollection();
            c.Add(this.Content);
            p.Clear(c, this.State, null);
        }
    }
}
