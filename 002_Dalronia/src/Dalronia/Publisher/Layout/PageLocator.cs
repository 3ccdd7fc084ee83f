using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Drawing.Layout
{
    /// <summary>
    /// A named link target of one input (the document's Styles pool hands out one per name and
    /// builder): the boxes where the target was placed, per page. The writers list the targets
    /// (XPS LinkTargets, PDF named destinations) and the preview scrolls to them.
    /// </summary>
    public class PageLocator : ShapeBase, System.IEquatable<PageLocator>
    {
        private readonly PageBuilder owner;
        private readonly Tag element;
        private readonly TagMap<Page, List<BoundingBox>> positions = new TagMap<Page, List<BoundingBox>>();

        public PageLocator(PageBuilder owner, Tag element)
        {
            this.owner = owner;
            this.element = element;
        }

        public PageBuilder Owner
        {
            get { return this.owner; }
        }

        /// <summary>The target's name.</summary>
        public Tag Element
        {
            get { return this.element; }
        }

        /// <summary>The name the target is written under as a named destination (the same name).</summary>
        public Tag Destination
        {
            get { return this.element; }
        }

        public TagMap<Page, List<BoundingBox>> Positions
        {
            get { return this.positions; }
        }

        public void AddPosition(Page page, BoundingBox box)
        {
            List<BoundingBox> list;
            if (!this.positions.TryGetValue(page, out list))
                this.positions.Add(page, list = new List<BoundingBox>());
            list.Add(box);
        }

        /// <summary>
        /// The first page the target was placed on (the lowest page number) and, on it, the box
        /// that stands highest; false when the target was never placed.
        /// </summary>
        public bool TryGetLocation(out Page page, out BoundingBox box)
        {
            page = null;
            box = null;
            foreach (KeyValuePair<Page, List<BoundingBox>> pair in this.positions)
            {
                if (page != null && page.Number <= pair.Key.Number)
                    continue;
                page = pair.Key;
                box = null;
                foreach (BoundingBox candidate in pair.Value)
                    if (box == null || box.Top < candidate.Top)
                        box = candidate;
            }
            return page != null;
        }

        public void GetLocation(out Page page, out BoundingBox box)
        {
            TryGetLocation(out page, out box);
        }

        public bool Equals(PageLocator other)
        {
            if (ReferenceEquals(other, null))
                return false;
            return object.Equals(this.owner, other.owner) && this.element.Equals(other.element);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PageLocator);
        }

        public override int GetHashCode()
        {
            return Dalronia.Utils.GetHashCode(this.owner) ^ this.element.GetHashCode();
        }

        public override string ToString()
        {
            return this.element.Name;
        }
    }
}
