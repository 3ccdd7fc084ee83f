/*
 * Tracks progress through a list of child content elements: index selects the current item and
 * childPosition holds the nested position inside it. Next advances past a completed child and
 * creates the next child position on demand, optionally bounded by a limit position on the same
 * element. Overlaps, Append and Apply compare against, skip to, or copy from such a limit, where a
 * null limit means the end of the list. An empty list has no index that can express completion, so
 * a separate flag records it.
 */
using System;

namespace Dalronia.Formatting.Contents.Positions {
	using LayoutContext = Dalronia.Formatting.LayoutState;
    public class ContentPosition : Position 
    {
        /// <summary>
        /// Shared by every instance built with null items, so items.Count can always be read.
        /// </summary>
        private static readonly System.Collections.Generic.List<ContentElement> emptyItems 
        = new System.Collections.Generic.List<ContentElement>();

        internal Position childPosition;
        internal int index;
        internal readonly System.Collections.Generic.List<ContentElement> items; // list of contents
        private bool emptyCompleted;

        /// <summary>
        /// The child position is cloned so the copy can advance independently, while the items list
        /// is shared.
        /// </summary>
        protected ContentPosition(ContentPosition other) : base(other.element)
        {
            childPosition = other.childPosition == null
                ? null
                : other.childPosition.Clone();
            
            items = other.items;
            index = other.index;
            emptyCompleted = other.emptyCompleted;
        }

        public ContentPosition(ContentElement element, System.Collections.Generic.List<ContentElement> items) : base(element)
        {
            this.items = items ?? emptyItems;
        }
        
        /// <summary>
        /// True while this position still lies before the limit. With a null limit and 3 items,
        /// index 1 with a finished child gives 1 &lt; 2, true; index 2 with a finished child gives
        /// false.
        /// </summary>
        public override bool Overlaps(Position limit) {
            if(limit == null) {
                if(index < 0) return true;
                if(childPosition != null) {
                    if(childPosition.Overlaps(null)) return true;
                    return index < items.Count - 1;
                }
                return index < items.Count;
            }
            
            var other = limit as ContentPosition;
            // A limit must be a ContentPosition over the same element object, otherwise comparing
            // indices would be meaningless.
            if(other == null || ReferenceEquals(element, other.element) == false) throw new System.ArgumentException("Invalid position.");
            if(index < other.index) return true;
            if(index == other.index) {
                // At the same item with no child started yet, there is something before the limit
                // only if the limit's child has content.
                if(childPosition == null) return other.childPosition != null ? other.childPosition.HasContent : false;
                if(other.childPosition == null) return false;
                return childPosition.Overlaps(other.childPosition);
            }
            return false;
        }

        public override bool IsComplete
        {
            get
            {
                if (items.Count == 0) return emptyCompleted;

                // With 3 items this holds at index 3, or at index 2 once its child is complete.
                return index >= items.Count || index == items.Count - 1 && childPosition != null && childPosition.IsComplete;
            }
        }

        public override bool HasContent
        {
            get
            {
                if (items.Count == 0)
                    return emptyCompleted;

                // Index 0 alone is not content; the first item's child must have produced some.
                return index > 0 || index == 0 &&  childPosition != null && childPosition.HasContent;
            }
        }

        public override void Apply(Position position)
        {
            // A null position means everything is consumed: move past the last item and, for an
            // empty list, set the flag.
            if(position == null) {
                childPosition = null;
                index = items.Count;
                if(items.Count == 0) emptyCompleted = true;
            }
            else {
                var other = position as ContentPosition;
                if(other == null || ReferenceEquals(element, other.element) == false) throw new System.ArgumentException("Invalid position.");
                index = other.index;
                childPosition = other.childPosition == null ? null : other.childPosition.Clone();
                emptyCompleted = other.emptyCompleted;
            }
        }

        /// <summary>
        /// Returns the child position to lay out next, or null when the limit or the end of the
        /// list is reached; childLimit tells the caller where that child must stop.
        /// </summary>
        public override Position Next(Position limit, out Position childLimit, LayoutContext context) {
            // move to the next item if the current one is complete
            if(childPosition != null && childPosition.IsComplete) {
                index++;
                childPosition = null;
            }

            childLimit = null;

            if(limit == null) {
                if(childPosition == null && index < items.Count)
                    childPosition = items[index].CreatePosition(this, context);
            }
            else
            {
                var other = limit as ContentPosition;
                if(other == null || ReferenceEquals(element, other.element) == false) throw new System.ArgumentException("Invalid position.");
                if(childPosition == null) {
                    // Items before the limit's item run unbounded; at the limit's item the child
                    // is bounded by a clone of the limit's child, and if that child is null
                    // nothing is created.
                    if(index < other.index) childPosition = items[index].CreatePosition(this, context);
                    else if(index == other.index && other.childPosition != null) {
                        childPosition = items[index].CreatePosition(this, context);
                        childLimit = other.childPosition.Clone();
                    }
                }
            }

            return childPosition;
        }

        /// <summary>
        /// Skips the current item wholesale when it still lies before the limit, dropping any
        /// partial child progress.
        /// </summary>
        public override void Append(Position limit)
        {
            // collapse the current item completely if reached 
            if(Overlaps(limit)) {
                childPosition = null;
                ++index;
            }
        }

        public override Position Clone() {
            return new ContentPosition(this);
        }
    }
}
