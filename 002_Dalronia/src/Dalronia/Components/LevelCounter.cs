using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

using Dalronia.Collections;
using static Dalronia.Utils;
using Dalronia.Xml;
using Dalronia.IO;
using Dalronia.Xml.Xsl;

namespace Dalronia.Components
{
    /// <summary>
    /// Keeps one running count per nesting level. Incrementing a level resets every deeper level to
    /// -1, so the next increment of a deeper level gives 0.
    /// </summary>
    public class LevelCounter
    {
        private int id;
        private List<int> counters;

        public LevelCounter(int id)
        {
            this.id = id;
            counters = new List<int>();
            counters.Add(0);
        }

        public void Increment(int level)
        {
            // Skipped levels are filled with 0, e.g. from [1], Increment(2) gives [1, 0, 0].
            for (int i = counters.Count; i < level; i++)
            {
                counters.Add(0);
            }
            if (counters.Count == level)
            {
                counters.Add(-1);
            }

            counters[level] = counters[level] + 1;
            for (int i = level + 1; i < counters.Count; i++)
            {
                counters[i] = -1;
            }
        }

        public void Reset(int level)
        {
            // A new list starts at this level: this level and the deeper ones start again, so the next Increment gives 0.
            for (int i = level; i < counters.Count; i++)
            {
                counters[i] = -1;
            }
        }

        /// <summary>The coded advance of a level (PageFormatter.GetNumberLabel reads the count, then advances it): Increment.</summary>
        public void Advance(int level)
        {
            Increment(level);
        }

        public int this[int level]
        {
            get
            {
                // Reading a level not yet reached increments it, so the read changes state.
                if (counters.Count <= level)
                {
                    Increment(level);
                }
                return counters[level];
            }
        }
    }
}
