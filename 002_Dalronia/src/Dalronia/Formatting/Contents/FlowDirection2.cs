using System;

using Dalronia.Formatting.Layout;
using Dalronia.Publisher;
using Dalronia.Publisher.Paging;

namespace Dalronia.Formatting.Contents
{
    using Number = Dalronia.Publisher.PageNumber;
    // The engine's page and page list (Paging.PageContext = Layout.PropertyBinding, Paging.PageSet = Layout.PageBuilder).
    using PageContext = Dalronia.Publisher.Layout.PropertyBinding;
    using PageSet = Dalronia.Publisher.Layout.PageBuilder;
    internal class FlowDirection2 : PageContext
    {
        private Number number;
        internal ContentFit state;
        internal bool flag;
        internal Object tag;
        private ContentPage page;
        private int index;
        internal Dalronia.Formatting.Layout.LayoutBox layoutBox;

        /// <summary>
        /// The owner is cast to PageSet before the base call, so an owner that is not a PageSet
        /// throws InvalidCastException before any field is set.
        /// </summary>
        internal FlowDirection2([Dalronia.CodeMarkers.Tracked] ContentLayoutBase owner,
                       [Dalronia.CodeMarkers.Tracked] BoundingBox bounds,
                       [Dalronia.CodeMarkers.Tracked] Number number,
                       ContentPage page,
                       int index) : base((PageSet)owner, bounds)
        {
            this.number = number;
            this.page = page;
            this.index = index;
        }

        /// <summary>
        /// This overload leaves the page number and page null and the index zero until they are
        /// assigned.
        /// </summary>
        public FlowDirection2(PageSet owner, BoundingBox bounds)
            : base(owner, bounds)
        {
        }

        public Number PageNumber
        {
            get { return number; }
            set { number = value; }
        }

        /// <summary>
        /// There is no setter, so the index is fixed once constructed.
        /// </summary>
        public int Index
        {
            get { return (index); }
        }

        public ContentPage Page
        {
            get { return (page); }
            set { page = value; }
        }

        public void ClearLayoutBox()
        {
            layoutBox = null;
        }

        public void ClearPage()
        {
            page = null;
        }

        public bool IsReady(bool force)
        {
            return true;
        }

        public void Reset()
        {
        }

        // The names the layout base reads the page by (ContentLayoutBase; its twin ContentItem is
        // the Word formatter's page): the fit state, whether it is held back, the render item it
        // was opened as, its template and its box.
        internal ContentFit State { get { return state; } set { state = value; } }
        internal bool IsDeferred { get { return flag; } set { flag = value; } }
        // Set by the Word layout (FormatElement.Layout) on a body page whose frame has neither a previous nor a next part;
        // gen B sets the same flag on its page (ContentBlock, ContentItem.IsWhole). Nothing reads it yet.
        internal bool IsContinued;
        internal object ItemId { get { return tag; } set { tag = value; } }
        internal ContentPage Template { get { return page; } }
        internal Dalronia.Formatting.Layout.LayoutBox Box { get { return layoutBox; } set { layoutBox = value; } }
        internal void Release() { ClearLayoutBox(); }
        // The layout base's names for the two page hooks: Resolve(final) is IsReady(force), Complete
        // is Reset (ContentFormatter calls its page's twins Validate/Reset).
        internal void Resolve(bool final) { IsReady(final); }
        internal void Complete() { Reset(); }
        // The number the page's section starts its page numbers from (the Word section formatter's page
        // field adds a section's restart offset to it; the older twin reads CurrentPage.FirstPageNumber).
        // Nothing sets it, so it stays 0.
        public int StartNumber { get; set; }

    }
}
