/*
 * Binds a region of a page set to a Document2 whose pages are built when the item is constructed,
 * so Process can later render one page of it by index.
 */
using System;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;

namespace Dalronia.PresentationExport
{
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using PageSet = Dalronia.Publisher.Layout.PageBuilder;
    using PageContext = Dalronia.Publisher.Layout.PropertyBinding;
    internal class PageItem : PageContext
    {
        /// <summary>
        /// Only the Document2 constructor sets this, and Process requires it.
        /// </summary>
        private Document2 document;

        public PageItem(PageSet owner, BoundingBox bounds) : base(owner, bounds)
        {

        }

        public PageItem(PageSet owner, BoundingBox bounds, BoundingBox clipOverride, Object state) : base(owner, bounds, clipOverride, state)
        {

        }

        public PageItem(PageSet owner, BoundingBox bounds, Document2 document) : base(owner, bounds)
        {
            this.document = document;
            // Builds the pages here, before any Process call asks for one of them by index.
            document.BuildPages();
        }

        public void Process(IRenderContext context, Int32 pageIndex)
        {
            document.Process(context, DefaultValue, pageIndex);
        }
    }
}
