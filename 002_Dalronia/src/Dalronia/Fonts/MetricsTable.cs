/*
 * Base for a metrics table in which the first numberOfHMetrics glyphs carry an advance width and a
 * left side bearing, and the remaining glyphs carry only a bearing and reuse the last advance. The
 * constructor expands that layout into full per-glyph lists. Reorder selects entries by old glyph
 * id. CompactMetrics recomputes how many full pairs are needed, and both Save and MetricCount run
 * it first, so the written layout always follows the current widths.
 */
using BigEndianReader = Dalronia.Fonts.BigEndianReader;
using BigEndianWriter = Dalronia.Fonts.BigEndianWriter;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
    internal abstract class MetricsTable : IFontWriter
    {
        #region fields...

        private int numberOfHMetrics;
        private int numberOfGlyphs;
        private int lastAdvanceWidth;

        protected List<int> advanceWidths = new List<int>();
        protected List<int> leftSideBearings = new List<int>();
        #endregion
        #region constructors...

        public MetricsTable(Stream stream, int metricCount, int glyphCount)
        {
            numberOfHMetrics = metricCount;
            numberOfGlyphs = glyphCount;

            // Each full metric is 4 bytes: an unsigned 16-bit advance followed by a signed 16-bit
            // bearing.
            var width = new byte[numberOfHMetrics * 4];
            stream.Read(width, 0, numberOfHMetrics * 4);

            for (int i = 0; i < numberOfHMetrics; i++)
            {
                advanceWidths.Add((int)BigEndianReader.ReadUInt16(width, i * 4));
                leftSideBearings.Add(BigEndianReader.ReadInt16(width, i * 4 + 2));
            }

            // With no full metrics the shared advance stays 0, so every glyph gets width 0.
            if (numberOfHMetrics > 0) lastAdvanceWidth = advanceWidths[numberOfHMetrics - 1];

            // If glyphCount is smaller than metricCount this is negative, and allocating the array
            // throws.
            int count = numberOfGlyphs - numberOfHMetrics;
            width = new byte[count * 2];
            stream.Read(width, 0, count * 2);
            for (int by = 0; by < count; by++)
            {
                leftSideBearings.Add(BigEndianReader.ReadInt16(width, by * 2));
                // Bearing-only glyphs reuse the last full advance, so both lists keep one entry
                // per glyph.
                advanceWidths.Add(lastAdvanceWidth);
            }
        }

        /// <summary>
        /// The lists start empty; Save indexes both lists up to the glyph count, so they need that
        /// many entries first.
        /// </summary>
        public MetricsTable(int glyphCount)
        {
            numberOfGlyphs = glyphCount;
        }
        #endregion
        #region private methods...

        /// <summary>
        /// Trims trailing glyphs whose advance equals the last one: widths [500, 600, 600, 600]
        /// start at 4, drop to 3 and then 2, and stop at 500, so 2 full metrics are kept and glyphs
        /// 2 and 3 store only bearings.
        /// </summary>
        private void CompactMetrics()
        {
            numberOfHMetrics = numberOfGlyphs;
            if (numberOfHMetrics > 0)
                lastAdvanceWidth = advanceWidths[numberOfHMetrics - 1];
            while (numberOfHMetrics > 1 && advanceWidths[numberOfHMetrics - 2] == lastAdvanceWidth)
                numberOfHMetrics--;
        }
        #endregion
        #region public methods.

        /// <summary>
        /// New glyph i takes the metrics of old glyph table[i]; returns the compacted full-metric
        /// count for the new order.
        /// </summary>
        public int Reorder(List<int> table)
        {
            numberOfGlyphs = table.Count;
            var widths = new List<int>();
            var bearings = new List<int>();
            for (int i = 0; i < numberOfGlyphs; i++)
            {
                widths.Add(advanceWidths[table[i]]);
                bearings.Add(leftSideBearings[table[i]]);
            }
            advanceWidths = widths;
            leftSideBearings = bearings;
            CompactMetrics();
            return numberOfHMetrics;
        }

        protected int GetWidth(int glyphId)
        {
            // Ids at or beyond the glyph count give 0.
            if (glyphId < numberOfGlyphs) return advanceWidths[glyphId];
            return 0;
        }

        public void Save(Stream stream, IFontStamp stamp)
        {
            CompactMetrics();
            for (int i = 0; i < numberOfHMetrics; i++)
            {
                BigEndianWriter.WriteUInt16(stream, (uint)advanceWidths[i]);
                BigEndianWriter.WriteInt16(stream, leftSideBearings[i]);
            }
            for (int i = numberOfHMetrics; i < numberOfGlyphs; i++)
            {
                BigEndianWriter.WriteInt16(stream, leftSideBearings[i]);
            }
        }
        #endregion
        #region Properties...

        public int MetricCount
        {
            get
            {
                // Compacts before returning, so the count reflects the current widths.
                CompactMetrics();
                return numberOfHMetrics;
            }
        }
        #endregion
        #region Version...

        /// <summary>
        /// Always 0
        /// </summary>
        public double Version
        {
            get { return 0; }
        }
        #endregion

        #region Nested types...

        public struct Pair
        {
            private uint first;
            private uint second;
            public uint First
            {
                get { return first; }
                set { first = value; }
            }
            public uint Second
            {
                get { return second; }
                set { second = value; }
            }
        }
        #endregion
    }
}
