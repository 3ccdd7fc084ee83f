/*
 * Keeps integer key-to-value pairs twice: once in a default map holding every pair, and once in a
 * per-subset map chosen by a subset number, with a list recording the subset numbers. Add writes
 * to both, LookupCode, Count and IsEmpty read only the default map, and Lookup and GetGroup read a
 * subset. RemoveEmptyGroups passes a list to Remap on every map and drops each subset whose Count
 * is then zero.
 */
using GlyphIdMap = Dalronia.Fonts.PairTable;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
    public class CodeMap
    {
        /// <summary>
        /// Rebuilds both the subset table and the key list, so _subsetKeys ends up in ascending
        /// order here (SortedList enumerates by key), while Add appends subset numbers in
        /// first-seen order.
        /// </summary>
        public void RemoveEmptyGroups(List<int> goods)
        {
            _default.Remap(goods);

            // --
            // Get every subset and remove keys for those not in the goods list.
            // --
            SortedList<int, GlyphIdMap> hs = new SortedList<int, GlyphIdMap>();
            _subsetKeys = new List<int>();

            foreach (KeyValuePair<int, GlyphIdMap> kvp in _subsets)
            {
                GlyphIdMap tr = kvp.Value;
                tr.Remap(goods);

                // A subset whose map has no entries after Remap is left out of both the new table
                // and the key list.
                if (tr.Count != 0)
                {
                    _subsetKeys.Add(kvp.Key);
                    hs.Add(kvp.Key, tr);
                }
            }
            _subsets = hs;
        }

        public void Add(int key, int value, int subset)
        {
            _default.Add(key, value);

            if (!_subsets.ContainsKey(subset))
            {
                _subsets[subset] = new GlyphIdMap();
                _subsetKeys.Add(subset);
            }

            _subsets[subset].Add(key, value);
        }
        public void Add(int hi, int lo, int value, int subset)
        {
            // Packs the two parts as (hi << 16) + lo; for hi 1 and lo 0x20 the key is 0x10020. A
            // lo of 65536 or more adds into the hi bits.
            this.Add((hi << 16) + lo, value, subset);
        }

        /// <summary>
        /// The second argument selects the subset; an unknown subset gives 0 without consulting any
        /// map.
        /// </summary>
        public int Lookup(int key, int value)
        {
            GlyphIdMap map;
            if (_subsets.TryGetValue(value, out map))
                return map.FindValue(key);
            return 0;
        }

        public int LookupCode(int hi, int lo)
        {
            return _default.FindValue((hi << 16) + lo);
        }

        public int Count
        {
            get { return _default.Count; }
        }

        public bool IsEmpty
        {
            get { return (_default.Count == 0); }
        }

        /// <summary>
        /// Returns a new array, so callers cannot alter the key list through it.
        /// </summary>
        public int[] GetCodes()
        {
            return _subsetKeys.ToArray();
        }

        /// <summary>
        /// An unknown subset number throws KeyNotFoundException from the SortedList indexer.
        /// </summary>
        public GlyphIdMap GetGroup(int subset)
        {
            return _subsets[subset];
        }

        private GlyphIdMap _default = new GlyphIdMap();
        private SortedList<int, GlyphIdMap> _subsets = new SortedList<int, GlyphIdMap>();
        private List<int> _subsetKeys = new List<int>();
    }

}
