/*
 * Collects the explicit and named destinations used while rendering a document, so that equal
 * destinations are shared rather than created twice. Each AddFit or AddXyz helper builds an
 * ExplicitDestination of one kind, fills only the coordinates that kind uses and puts NaN in the
 * rest, then passes it to the private Add. Both Add methods look the new item up in a TagMap whose
 * int value counts requests. A first request stores the item with a count of 1. A repeat raises
 * the count and returns the instance already stored. The two Keys properties expose what has been
 * collected.
 */
using System.Collections.Generic;
using Dalronia.Drawing.Destinations;
using Dalronia.Collections;

using Dalronia.Publisher.Paging;

namespace Dalronia.Publisher.Rendering.Collections
{
    internal class DestinationBuilder
    {
        private readonly Document2 document;
        /// <summary>
        /// Maps each stored explicit destination to the number of times it has been requested.
        /// </summary>
        private readonly TagMap<ExplicitDestination, int> explicitDestinations = new TagMap<ExplicitDestination, int>();
        /// <summary>
        /// Same counting map, for named destinations created through the indexer or the internal
        /// Add.
        /// </summary>
        private readonly TagMap<DeferredAction, int> namedDestinations = new TagMap<DeferredAction, int>();

        internal DestinationBuilder(Document2 document)
        {
            this.document = document;
        }

        public ICollection<ExplicitDestination> ExplicitDestinations
        {
            get
            {
                return explicitDestinations.Keys;
            }
        }

        public ICollection<DeferredAction> NamedDestinations
        {
            get
            {
                return namedDestinations.Keys;
            }
        }

        public ExplicitDestination AddXyz(PublishedPage page, double left, double top, double zoom)
        {
            // The slots after the page are filled in the order left, bottom, right, top, zoom, as
            // AddFitRectangle shows; XYZ fills only left, top and zoom.
            return this.Add(new ExplicitDestination(ExplicitDestination.DestinationKind.XYZ, page, left, double.NaN, double.NaN, top, zoom));
        }

        public ExplicitDestination AddFit(PublishedPage page)
        {
            return this.Add(new ExplicitDestination(ExplicitDestination.DestinationKind.Fit, page, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN));
        }

        public ExplicitDestination AddFitHorizontal(PublishedPage page, double top)
        {
            return this.Add(new ExplicitDestination(ExplicitDestination.DestinationKind.FitH, page, double.NaN, double.NaN, double.NaN, top, double.NaN));
        }

        public ExplicitDestination AddFitVertical(PublishedPage page, double left)
        {
            return this.Add(new ExplicitDestination(ExplicitDestination.DestinationKind.FitV, page, left, double.NaN, double.NaN, double.NaN, double.NaN));
        }

        public ExplicitDestination AddFitRectangle(PublishedPage page, double left, double bottom, double right, double top)
        {
            return this.Add(new ExplicitDestination(ExplicitDestination.DestinationKind.FitR, page, left, bottom, right, top, double.NaN));
        }

        public ExplicitDestination AddFitBounds(PublishedPage page)
        {
            return this.Add(new ExplicitDestination(ExplicitDestination.DestinationKind.FitB, page, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN));
        }

        public ExplicitDestination AddFitBoundsHorizontal(PublishedPage page, double top)
        {
            return this.Add(new ExplicitDestination(ExplicitDestination.DestinationKind.FitBH, page, double.NaN, double.NaN, double.NaN, top, double.NaN));
        }

        public ExplicitDestination AddFitBoundsVertical(PublishedPage page, double left)
        {
            return this.Add(new ExplicitDestination(ExplicitDestination.DestinationKind.FitBV, page, left, double.NaN, double.NaN, double.NaN, double.NaN));
        }

        private ExplicitDestination Add(ExplicitDestination destination)
        {
            // The hash is computed once and reused for the lookup and, on a miss, for the insert.
            int a = explicitDestinations.GetHashCode(destination);
            int r = explicitDestinations.FindEntry(destination, a);
            if (r == -1)
            {
                explicitDestinations.AddEntry(a, destination, 1);
                return destination;
            }

            // On a repeat the count goes up and the earlier instance is returned, so callers must
            // keep the return value rather than the object they built. Example: if the map treats
            // two AddFit(page) results as equal, the count ends at 2 and both calls return the
            // first object.
            explicitDestinations.Entries[r].value = explicitDestinations.Entries[r].value + 1;
            return explicitDestinations.Entries[r].Key;
        }

        public DeferredAction this[string name, PageSet pages]
        {
            get
            {
                // Every read of this indexer creates a DeferredAction with the interned name and
                // counts it, so reading it has side effects.
                return Add(new DeferredAction(pages, document.resourceMap.Intern(name)));
            }
        }

        internal DeferredAction Add(DeferredAction destination)
        {
            int a = namedDestinations.GetHashCode(destination);
            int r = namedDestinations.FindEntry(destination, a);
            if (r == -1)
            {
                namedDestinations.AddEntry(a, destination, 1);
                return destination;
            }

            namedDestinations.Entries[r].value = namedDestinations.Entries[r].value + 1;
            return namedDestinations.Entries[r].Key;
        }
    }
}
