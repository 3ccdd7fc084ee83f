/*
 * Builds content nodes for a document and keeps them in a list that is also exposed directly
 * through Items. The full Add constructs a node and appends it. The shorter Add fills in normal
 * style, the document's black and false for the last flag. AddNamedStyle first gets a go-to action
 * for the name from the document's content cache and passes it as the content.
 */
using System.Collections.Generic;
using Dalronia.Drawing.Destinations;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Paging;

namespace Dalronia.Publisher.Rendering.Collections {
	class StyleCollection : IEnumerable<ContentNode> {
        private readonly List<ContentNode> items = new List<ContentNode>();
        private readonly Document2 document;

		internal StyleCollection(Document2 document) {
			this.document = document;
		}

		/// <summary>
		/// Gets list of items.
		/// </summary>
        /// <value>The items.</value>
        public List<ContentNode> Items
        {
			// This returns the live list, so anything a caller adds to or removes from it changes
			// this collection.
			get { return items; }
		}

        public ContentNode Add(string contents, FontStyle2 icon, ColorValue color, PageSet rect, DrawingFactory content, bool open) {
            ContentNode result = new ContentNode(contents, icon, color, rect, content, open, document);
			items.Add(result);
			return result;
		}

        public ContentNode Add(string contents, PageSet rect, DrawingFactory content) {
            // The colour comes from the document's palette, so every node added this way shares
            // that palette's black.
            return Add(contents, FontStyle2.Normal, document.Colors.Black, rect, content, false);
	    }

        public ContentNode AddNamedStyle(string contents, FontStyle2 icon, ColorValue color, PageSet rect, string formFieldName) {
            return Add(contents, icon, color, rect, document.ContentCache.AddImage(formFieldName, rect), false);
        }

        #region IEnumerable<ContentNode> Members
        IEnumerator<ContentNode> IEnumerable<ContentNode>.GetEnumerator() {
			return items.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return items.GetEnumerator();
		}

		#endregion
	}
}
