namespace Dalronia.Formatting.Contents
{
	using PageBounds = Dalronia.BoundingBox;
    using Dalronia.Formatting.Layout;
    using Dalronia.Publisher.Layout;
    public class ContentItem : PropertyBinding
    {
        private Dalronia.Publisher.PageNumber source;
        internal ContentFit options;
                
        internal bool isValid;
        internal object tag;
        private ContentRegions layout;
        internal CellLayout styleSheet;
        // Set by the Word block (ContentBlock.ArrangePositions) on a page whose body region has neither a
        // previous nor a next part (gen A Layer.IsContinued, as FlowDirection2.IsContinued). Nothing reads it yet.
        internal bool IsWhole;
        /// <summary>
        /// The owner is cast to PageBuilder, so a formatter that is not one throws here. Only this
        /// constructor sets the page-number source and regions; the public one leaves both null.
        /// </summary>
        internal ContentItem([Dalronia.CodeMarkers.Tracked] ContentFormatter owner, [Dalronia.CodeMarkers.Tracked] PageBounds bounds, [Dalronia.CodeMarkers.Tracked] Dalronia.Publisher.PageNumber source, ContentRegions layout)
            : base((PageBuilder)owner, bounds)
        {
            this.source = source;
            this.layout = layout;
        }

        public ContentItem(PageBuilder owner, PageBounds defaultValue)
            : base(owner, defaultValue)
        {

        }

        public Dalronia.Publisher.PageNumber Source3
        {
            get
            { return source; }
            set { source = value; }
        }
        public ContentRegions Layout
        {
            get
            {
                return layout;
            }
            set
            {
                layout = value;
            }
        }

        /// <summary>
        /// Drops only the cached cell layout; regions, source and fit options stay set.
        /// </summary>
        public void ClearStyleSheet()
        {
            styleSheet = null;
        }
        /// <summary>
        /// Drops only the regions; the cell layout and page-number source are kept.
        /// </summary>
        public void ClearLayout()
        {
            layout = null;
        }
        public bool Validate(bool render)
        {
            return true;
        }

        public void Reset()
        {
        }

        // The names the formatter reads the page by (ContentFormatter, where it is LayoutPage).
        internal ContentRegions Regions { get { return layout; } }
        internal CellLayout Root { get { return styleSheet; } set { styleSheet = value; } }
        internal ContentFit State { get { return options; } set { options = value; } }
        /// <summary>An open page stays current and takes more content; closing it lets it be numbered and printed.</summary>
        internal bool IsOpen;
        /// <summary>The number the host gave the page (its render item; FlowDirection2.ItemId in the layout base).</summary>
        internal object Number { get { return tag; } set { tag = value; } }
        internal void Release() { ClearStyleSheet(); }
        /// <summary>The page's number (Source3) as the Word formatter reads it (gen A: FlowDirection2.PageNumber).</summary>
        internal Dalronia.Publisher.PageNumber PageIndex { get { return source; } }
    }
}
