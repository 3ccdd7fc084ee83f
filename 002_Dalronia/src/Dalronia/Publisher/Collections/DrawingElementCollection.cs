/*
 * Hands out shared PathSegment and PageLocator instances. Each private Add looks the new element
 * up in its own chained dictionary. If the element is absent, it is stored with a count of one;
 * otherwise the count goes up and the instance already stored is returned. Callers must therefore
 * use the returned object, not the one they built. Locator names are interned through the
 * publishing context's resource cache before the lookup.
 */
using System.Collections.Generic;

using Dalronia.Collections;
using Dalronia.Drawing.Layout;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Collections
{
    using PathSegment = Dalronia.Drawing.Layout.ExplicitDestination;
    /// <summary>
    /// Represents collection of path segments and <see cref="Dalronia.Drawing.Layout.PageLocator"/> objects.
    /// </summary>
    public class DrawingElementCollection
    {
        /// <summary>
        /// Supplies the resource cache that the locator indexer uses.
        /// </summary>
        private readonly PublishingContext context;
        /// <summary>
        /// Maps each distinct segment to the number of times it has been requested.
        /// </summary>
        private readonly ChainedDictionary<PathSegment, int> shapes = new ChainedDictionary<PathSegment, int>();
        private readonly ChainedDictionary<PageLocator, int> texts = new ChainedDictionary<PageLocator, int>();

        internal DrawingElementCollection(PublishingContext context) {
            this.context = context;
        }

        /// <summary>
        /// Exposes only the distinct segments; the request counts are not exposed.
        /// </summary>
        public ICollection<PathSegment> Shapes {
            get { return shapes.Keys; }
        }

        public ICollection<PageLocator> Locators {
            get { return texts.Keys; }
        }

        /// <summary>
        /// Each factory method passes a fit type and the coordinates it uses, with NaN in every
        /// unused slot. Two calls with the same arguments therefore build segments with the same
        /// field values.
        /// </summary>
        public PathSegment AddCubicCurve(Page page, double x, double y, double control) {
            return Add(new PathSegment(PathSegment.FitType.Xyz, page, x, double.NaN, double.NaN, y, control));
        }

        public PathSegment AddClosePath(Page page) {
            return Add(new PathSegment(PathSegment.FitType.Fit, page, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN));
        }

        public PathSegment AddVerticalLineTo(Page page, double y) {
            return Add(new PathSegment(PathSegment.FitType.FitH, page, double.NaN, double.NaN, double.NaN, y, double.NaN));
        }

        public PathSegment AddHorizontalLineTo(Page page, double x) {
            return Add(new PathSegment(PathSegment.FitType.FitV, page, x, double.NaN, double.NaN, double.NaN, double.NaN));
        }

        public PathSegment AddArcTo(Page page, double x, double radiusX, double radiusY, double y) {
            return Add(new PathSegment(PathSegment.FitType.FitR, page, x, radiusX, radiusY, y, double.NaN));
        }

        public PathSegment AddNewPath(Page page) {
            return Add(new PathSegment(PathSegment.FitType.FitB, page, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN));
        }

        public PathSegment AddVerticalMove(Page page, double y) {
            return Add(new PathSegment(PathSegment.FitType.FitBH, page, double.NaN, double.NaN, double.NaN, y, double.NaN));
        }

        public PathSegment AddHorizontalMove(Page page, double x) {
            return Add(new PathSegment(PathSegment.FitType.FitBV, page, x, double.NaN, double.NaN, double.NaN, double.NaN));
        }

        /// <summary>
        /// The hash is computed once and reused for both the lookup and the insert. FindEntry
        /// returns -1 when the element is absent. For example, calling AddClosePath(page) twice
        /// stores the first segment with count 1. If the two segments compare equal, the second
        /// call finds the first, raises its count to 2 and returns the first instance.
        /// </summary>
        private PathSegment Add(PathSegment element) {
            int hash = shapes.GetHashCode(element);
            int index = shapes.FindEntry(element, hash);
            if (index == -1) {
                shapes.AddEntry(hash, element, 1);
                return element;
            }
            else {
                // The count is incremented in place through Entries, so no remove and reinsert is
                // needed.
                shapes.Entries[index].value++;
                return shapes.Entries[index].Key;
            }
        }

        /// <summary>
        /// This getter has side effects: every read registers a locator and raises its count.
        /// </summary>
        public PageLocator this[string name, PageBuilder builder] {
            // Interning the name first lets locators that use the same text share one string
            // instance.
            get { return Add(new PageLocator(builder, context.resourceCache.Intern(name))); }
        }

        /// <summary>
        /// Uses the same find-or-insert scheme as the segment Add, applied to the locator
        /// dictionary.
        /// </summary>
        private PageLocator Add(PageLocator element) {
            int hash = texts.GetHashCode(element);
            int index = texts.FindEntry(element, hash);
            if (index == -1) {
                texts.AddEntry(hash, element, 1);
                return element;
            }
            else {
                texts.Entries[index].value++;
                return texts.Entries[index].Key;
            }
        }
    }
}
