/*
 * Holds numbering levels keyed by level index; reading an index that is not stored falls back to
 * level 0.
 */
using System.Collections.Generic;

namespace Dalronia.Numbering
{
    class LevelTable
    {
        internal Dictionary<int, NumberingLevel> levels { get; set; }

        public LevelTable()
        {
            levels = new Dictionary<int, NumberingLevel>();
        }

        public virtual NumberingLevel this[int index]
        {
            get
            {
                // Example: with only levels 0 and 1 stored, index 5 returns level 0; if level 0 is
                // absent too, the Dictionary indexer throws KeyNotFoundException.
                if (levels.ContainsKey(index))
                    return levels[index];
                else
                    return levels[0];
            }
            set
            {
                levels[index] = value;
            }
        }
    }
}
