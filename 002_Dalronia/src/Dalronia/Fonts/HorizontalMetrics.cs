/*
 * Gives the shared metrics base a per-glyph view. Two constructors forward to the base, WidthAt
 * looks up an advance width, and the two list properties expose the base class's lists directly,
 * so changes made through them reach the same data Save writes.
 */
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
    /// <summary>
    /// «Horizontal Metrics» (hmtx) TrueType/OpenType Table
    /// Original Name:  Horizontal Metrics
    /// Type :          «hmtx»
    /// Description:    Horizontal metrics for each glyph in the font.
    /// </summary>
    internal class HorizontalMetrics : MetricsTable
    {
        #region Constructors

        public HorizontalMetrics(Stream stream, int metricCount, int glyphCount)
            : base(stream, metricCount, glyphCount)
        {
        }

        public HorizontalMetrics(int glyphCount)
            : base(glyphCount)
        {
        }
        #endregion

        #region Methods...

        /// <summary>
        /// Returns 0 for glyph ids at or past the glyph count, via GetWidth.
        /// </summary>
        public int WidthAt(int glyphId)
        {
            return GetWidth(glyphId);
        }
        #endregion

        #region Properties...

        [CffMember]
        public List<int> Widths { get { return advanceWidths; } }

        [CffMember]
        public List<int> LeftSideBearings { get { return leftSideBearings; } }
        #endregion
    }
}
