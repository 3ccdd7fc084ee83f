/*
 * A child collection of layout boxes stored in a map keyed by tag. Add and TryGetValue pass
 * straight through to the map, and enumeration yields the boxes in the map's value order without
 * their keys.
 */
using System.Collections.Generic;
using Dalronia.Collections;
namespace Dalronia.Formatting.Layout
{
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
    internal class PageLayout2 : ChildCollection2
    {
        [Buffer]
        readonly TagMap<Tag, LayoutBox> boxes;

        public PageLayout2()
        {
            boxes = new TagMap<Tag, LayoutBox>();
        }

        [Buffer]
        public override IEnumerator<LayoutBox> GetEnumerator()
        {
            return boxes.Values.GetEnumerator();
        }

        public void Add(Tag key, LayoutBox value)
        {
            boxes.Add(key, value);
        }

        public bool TryGetValue(Tag key, out LayoutBox value)
        {
            return boxes.TryGetValue(key, out value);
        }
    }
}
