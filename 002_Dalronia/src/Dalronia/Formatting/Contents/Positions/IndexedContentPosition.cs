using Dalronia.Text;
namespace Dalronia.Formatting.Contents.Positions {
    public class IndexedContentPosition : ContentPosition 
    {
        /// <summary>
        /// Row index carried across pages together with the shared item list.
        /// </summary>
        internal int ordinal; // index for the top of the table on the previous page

        protected IndexedContentPosition(IndexedContentPosition other): base(other)
        {
            ordinal = other.ordinal;
            // The text buffer reference is copied, not duplicated, so clones read the same text.
            source = other.source;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexedContentPosition"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="items">The list.</param>
        /// <param name="ordinal">The index of the first top row moved on top of the table.</param>
        public IndexedContentPosition(ContentElement element, System.Collections.Generic.List<ContentElement> items, int ordinal, TextBuffer source) : base(element, items) {
            this.ordinal = ordinal;
            this.source = source;
        }

        public override Position Clone() {
            return new IndexedContentPosition(this);
        }

        public int Ordinal {
            get { return ordinal; }
        }
        
        public readonly TextBuffer source;
    }
}
