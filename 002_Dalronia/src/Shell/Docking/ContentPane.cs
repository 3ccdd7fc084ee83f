namespace Shell.Docking
{
    /// <summary>
    /// Pane holding a single Content.
    /// </summary>
    /// <seealso cref="T:Shell.Docking.DockPane" />
    internal class ContentPane : DockPane
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Shell.Docking.ContentPane"/> class.
        /// </summary>
        public ContentPane() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Shell.Docking.ContentPane"/> class.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="content">The content.</param>
        public ContentPane(State state, Content content) : base(state, content) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Shell.Docking.ContentPane"/> class.
        /// </summary>
        /// <param name="dockPanel">The dock container.</param>
        /// <param name="state">The state.</param>
        /// <param name="content">The content.</param>
        public ContentPane(DockContainer dockPanel, State state, Content content) : base(dockPanel, state, content) { }

        /// <summary>
        /// Passes the content and state to the visitor.
        /// </summary>
        /// <param name="test">The visitor.</param>
        public override void Accept(DockVisitor test)
        {
            // The visitor takes a list, so the single Content is wrapped in a new list built on
            // every call and never shared with the pane.
            ContentList contents = new ContentList();
            contents.Add(Content);
            // The third argument is always null here; this pane hands the visitor only its own
            // content and current state.
            test.Visit(contents, State, null);
        }
    }
}
