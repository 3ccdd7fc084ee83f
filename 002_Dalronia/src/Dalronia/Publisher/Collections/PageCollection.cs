/*
 * Ordered, append-only list of pages for one publishing context. Pages can be added, indexed,
 * counted and enumerated, but not removed or reordered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Collections
{
    using PageBounds = Dalronia.BoundingBox;
    public class PageCollection : IEnumerable<Page>
    {
        #region Fields

        private readonly List<Page>  pages;
        private readonly PublishingContext  context;

        #endregion

        #region Constructors

        internal PageCollection (PublishingContext context)
        {
            this.context = context;
            pages = new List<Page> ();
        }

        #endregion

        #region Public Methods

        public Page Add (PageBounds bounds)
        {
            // The number passed is the count before adding, so it equals the page's zero-based
            // position; the third Add gives 2. Each page gets a fresh default state from the
            // context.
            Page page = new Page (context, bounds, context.CreateDefaultState (), pages.Count);
            pages.Add (page);
            return page;
        }

        public Page Add (double width, double height)
        {
            // The bounds start at the origin (0, 0).
            return Add (new PageBounds (0, 0, width, height));
        }

        /// <summary>
        /// Indexing is zero-based. An index outside 0..Count-1 throws ArgumentOutOfRangeException
        /// from the list.
        /// </summary>
        public Page this [int index]
        {
            get {return pages [index];}
        }

        public IEnumerator<Page> GetEnumerator ()
        {
            return pages.GetEnumerator ();
        }

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return pages.GetEnumerator ();
        }

        public int Count
        {
            get {return pages.Count;}
        }

        #endregion
    }
}
