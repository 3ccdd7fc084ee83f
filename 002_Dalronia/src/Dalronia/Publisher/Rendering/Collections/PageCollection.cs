/*
 * Keeps the pages of one document in creation order and exposes them by position, by enumeration
 * and by count. Each page is built over its bounds with a fresh default graphics state from the
 * document.
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Publisher.Rendering.Collections {
	/// <summary>
	/// Represents the pages collection of a document.
	/// Provides enumerating.
	/// </summary>
	class PageCollection : IEnumerable<PublishedPage> {
        private readonly List<PublishedPage> items;
        private readonly Document2 document;

        internal PageCollection(Document2 document) {
			this.document = document;
            items = new List<PublishedPage>();
		}
        public PublishedPage Add(BoundingBox bounds) {
            // The count is read before the page is added, so it equals the new page's position:
            // the first page gets 0, the second 1.
            PublishedPage result = new PublishedPage(document, bounds, document.CreateGraphicsState(), items.Count);
			items.Add(result);
			return result;
		}
        public PublishedPage Add(double width, double height) {
            return Add(new BoundingBox(0, 0, width, height));
		}
        /// <summary>
        /// Gets the page at the specified index.
        /// </summary>
        public PublishedPage this[int index] {
            // The list throws if the index is below 0 or not below Count.
            get { return items[index]; }
        }
		#region IEnumerable<PublishedPage> Members
        public IEnumerator<PublishedPage> GetEnumerator() {
			return items.GetEnumerator();
		}
		#endregion
		#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return items.GetEnumerator();
		}
		#endregion
        public int Count {
            get { return items.Count; }
	    }
	}
}
