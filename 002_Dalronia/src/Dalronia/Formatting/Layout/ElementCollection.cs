/*
 * An ordered list of CellLayout items that supports adding, counting, indexing, enumeration and
 * finding the next item.
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Formatting.Layout
{
    public class ElementCollection : EmptyEnumerable
    {
        internal readonly List<CellLayout> items = new List<CellLayout>();

        public void Add(CellLayout element)
        {
            items.Add(element);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public CellLayout GetNext(CellLayout element)
        {
            // IndexOf finds the first equal item by linear search. The result is null when the
            // element is absent or is the last item; for example, with three items, index 2 gives
            // null.
            int n = items.IndexOf(element);
            return (n != -1) && (n < items.Count - 1) ? items[n + 1] : null;
        }

        public CellLayout this[int index]
        {
            get { return items[index]; }
        }

        public override IEnumerator<CellLayout> GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
