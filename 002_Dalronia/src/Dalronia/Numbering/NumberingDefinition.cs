/*
 * Layers a definition's own levels over an optional base level table, and lookups fall through to
 * that table.
 */
using System.Collections.Generic;

namespace Dalronia.Numbering
{
    class NumberingDefinition : LevelTable
    {
        Dictionary<int, NumberingLevel> ownLevels;

        public NumberingDefinition()
        {
            ownLevels = new Dictionary<int, NumberingLevel>();
        }

        LevelTable baseLevels;
        public override NumberingLevel this[int index]
        {
            get
            {
                // Own levels win; otherwise the base table answers and may itself fall back to its
                // level 0; with no base table the result is null.
                if (ownLevels.ContainsKey(index))
                    return ownLevels[index];
                else if (baseLevels == null)
                    return null;
                else
                    return baseLevels[index];
            }
            set
            {
                ownLevels[index] = value;
            }
        }

        public LevelTable BaseLevels { get { return baseLevels; } set { baseLevels = value; } }
        public int Id { get; set; }
    }
}
