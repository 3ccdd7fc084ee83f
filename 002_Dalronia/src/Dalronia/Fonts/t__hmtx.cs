/*
 * Holds one advance width and one left side bearing per glyph, read from a table where only the
 * first numberOfMetrics glyphs carry both values and the rest carry a bearing and reuse the last
 * width. RemapGlyphs rebuilds both lists in a new glyph order. TrimMetrics, run by RemapGlyphs,
 * NumberOfMetrics and Save, recomputes how many leading full entries are needed, so trailing
 * glyphs with equal widths are written as bearings only. HorizontalMetricsTable exposes the lists
 * and per-glyph widths.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
    internal abstract class HorizontalMetricsBase : IFontWriter
    {
        public struct TimestampPair
        {
            uint low;
            uint high;
            public uint Low
            {
                get { return low; }
                set { this.low = value; }
            }

            public uint High
            {
                get { return high; }
                set { this.high = value; }
            }
        }
        int metricsCount;
        int glyphCount;
        /// <summary>
        /// Once loaded, both lists hold exactly glyphCount entries; TrimMetrics and Save index them
        /// by glyph up to that count.
        /// </summary>
        protected List<int> advanceWidths = new List<int>();
        protected List<int> leftSideBearings = new List<int>();
        int lastAdvanceWidth;
        public HorizontalMetricsBase(System.IO.Stream s, int numberOfMetrics, int glyphCount)
        {
            metricsCount = numberOfMetrics;
            this.glyphCount = glyphCount;
            byte[] buffer = new byte[metricsCount * 4];
            s.Read(buffer, 0, metricsCount * 4);
            for (int i = 0; i < metricsCount; i++)
            {
                advanceWidths.Add((int)BigEndianReader.ReadUInt16(buffer, i * 4));
                leftSideBearings.Add(BigEndianReader.ReadInt16(buffer, i * 4 + 2));
            }
            if (metricsCount > 0)
                lastAdvanceWidth = advanceWidths[metricsCount - 1];
            // Glyphs beyond the full entries take the last full width; with 5 glyphs and 3
            // metrics, 12 bytes of pairs and 4 bytes of bearings are read, and the widths become
            // w0, w1, w2, w2, w2.
            int remaining = this.glyphCount - metricsCount;
            buffer = new byte[remaining * 2];
            s.Read(buffer, 0, remaining * 2);
            for (int i = 0; i < remaining; i++)
            {
                leftSideBearings.Add(BigEndianReader.ReadInt16(buffer, i * 2));
                advanceWidths.Add(lastAdvanceWidth);
            }
        }
        /// <summary>
        /// The lists start empty and must be filled to glyphCount entries before NumberOfMetrics or
        /// Save, which index them.
        /// </summary>
        public HorizontalMetricsBase(int glyphCount)
        {
            this.glyphCount = glyphCount;
        }
        private void TrimMetrics()
        {
            metricsCount = glyphCount;
            if (metricsCount > 0)
                lastAdvanceWidth = advanceWidths[metricsCount - 1];
            // Drops trailing full entries whose width repeats the last one but keeps at least one;
            // widths 500, 600, 600, 600 give a count of 2, with glyphs 2 and 3 written as bearings
            // only.
            while (metricsCount > 1 && advanceWidths[metricsCount - 2] == lastAdvanceWidth)
                metricsCount--;
        }
        /// <summary>
        /// Изменить порядок
        /// </summary>
        /// <param name="glyphIds"></param>
        /// <returns>Число горизонтальных метрик</returns>
        public int RemapGlyphs(List<int> glyphIds)
        {
            // Entry i of each new list comes from old glyph glyphIds[i], so ids must be below the
            // old glyph count; because the lists are replaced, references taken earlier through
            // AdvanceWidths or LeftSideBearings no longer reflect the table.
            glyphCount = glyphIds.Count;
            List<int> widths = new List<int>();
            List<int> bearings = new List<int>();
            for (int i = 0; i < glyphCount; i++)
            {
                widths.Add(advanceWidths[glyphIds[i]]);
                bearings.Add(leftSideBearings[glyphIds[i]]);

            }
            advanceWidths = widths;
            leftSideBearings = bearings;
            TrimMetrics();

            return metricsCount;
        }
        protected int AdvanceWidthOf(int glyphId)
        {
            // Ids at or past the glyph count give 0 instead of an error.
            if (glyphId < glyphCount)
                return advanceWidths[glyphId];
            return 0;
        }

        #region Имп. IFont

        /// <summary>
        /// Reading this property recomputes metricsCount as a side effect.
        /// </summary>
        public int NumberOfMetrics { get { this.TrimMetrics(); return metricsCount; } }

        public void Save(System.IO.Stream stream, IFontInfo info)
        {
            // Trimming first makes the split between full entries and bearing-only entries match
            // the current widths.
            TrimMetrics();
            for (int i = 0; i < metricsCount; i++)
            {
                BigEndianWriter.WriteUInt16(stream, (uint)advanceWidths[i]);
                BigEndianWriter.WriteInt16(stream, leftSideBearings[i]);
            }
            for (int i = metricsCount; i < glyphCount; i++)
            {
                BigEndianWriter.WriteInt16(stream, leftSideBearings[i]);
            }
        }

        public double Version { get { return 0; } }

        #endregion
    }
    internal class HorizontalMetricsTable : HorizontalMetricsBase
    {
        public HorizontalMetricsTable(System.IO.Stream s, int numberOfMetrics, int glyphCount)
            : base(s, numberOfMetrics, glyphCount)
        {
        }

        public HorizontalMetricsTable(int glyphCount) : base(glyphCount) { }

        #region Имп. IFont
        public int GetAdvanceWidth(int glyphId)
        {
            return AdvanceWidthOf(glyphId);
        }
        /// <summary>
        /// Returns the live list, so edits change what Save writes.
        /// </summary>
        [SinceVersion]
        public List<int> AdvanceWidths { get { return advanceWidths; } }
        [SinceVersion]
        public List<int> LeftSideBearings { get { return leftSideBearings; } }

        #endregion
    }
}
