/*
 * Loads a per-size glyph width table whose records each hold a pixel size, a maximum width and one
 * width byte per glyph. RemapGlyphs reorders or subsets those widths, and Save writes them back.
 * The glyph count comes from the caller rather than from the table, so it must match the font's
 * glyph total for the byte positions to line up. Save recomputes the record size from the current
 * glyph count instead of reusing the size that was read.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
    internal class HdmxTable : IFontWriter
    {
        int version;
        int recordCount;
        int recordSize;
        int glyphCount;
        List<HdmxRecord> records = new List<HdmxRecord>();
        public HdmxTable(Stream s, int glyphCount)
        {
            this.glyphCount = glyphCount;
            this.version = BigEndianReader.ReadInt16(s);
            // Only version 0 is accepted; any other value stops loading with an exception before
            // any record is read.
            if (version != 0)
            {
                throw new Exception("Unknown HDMX table format");
            }
            this.recordCount = (int)BigEndianReader.ReadUInt16(s);
            this.recordSize = (int)BigEndianReader.ReadUInt32(s);
            for (int i = 0; i < recordCount; i++)
            {
                var record = new HdmxRecord();
                record.PixelSize = (byte)s.ReadByte();
                record.MaxWidth = (byte)s.ReadByte();
                record.Widths = new byte[this.glyphCount];
                s.Read(record.Widths, 0, this.glyphCount);
                // Each record is recordSize bytes long; after the 2 head bytes and the widths, the
                // remaining padding is consumed byte by byte so the next record starts at its
                // boundary.
                for (int p = this.glyphCount + 2; p < this.recordSize; p++)
                {
                    s.ReadByte();
                }
                this.records.Add(record);
            }
        }
        public void RemapGlyphs(List<int> glyphIds)
        {
            // Entry i of the new widths takes the old width at glyphIds[i], so every id must be
            // below the old glyph count; with ids 0, 5, 2 the new widths are old widths 0, 5 and
            // 2.
            glyphCount = glyphIds.Count;
            // Assigning Widths through the foreach variable reaches the stored records only
            // because HdmxRecord is a class.
            foreach (var record in records)
            {
                byte[] widths = new byte[glyphCount];
                for (int i = 0; i < glyphCount; i++)
                {
                    widths[i] = record.Widths[glyphIds[i]];
                }
                record.Widths = widths;
            }
        }
        #region Имп. IFont
        [SinceVersion]
        public double Version
        {
            get { return version; }
        }
        [SinceVersion]
        public int RecordCount {
          get { return recordCount; }
        }
        public int RecordSize { get { return recordSize; } }
        [SinceVersion]
        public List<HdmxRecord> Records { get { return records; } }

        public class HdmxRecord
        {
            private byte PIXEL;
            private byte sizeDeviceRecord;
            private byte[] widths;

            public byte PixelSize
            {
                get
                {
                    return this.PIXEL;
                }
                set
                {
                    this.PIXEL = value;
                }
            }

            public byte MaxWidth
            {
                get
                {
                    return this.sizeDeviceRecord;
                }
                set
                {
                    this.sizeDeviceRecord = value;
                }
            }

            public byte[] Widths
            {
                get
                {
                    return this.widths;
                }
                set
                {
                    this.widths = value;
                }
            }
        }

        public void Save(Stream s, IFontInfo info)
        {
            BigEndianWriter.WriteInt16(s, version);
            BigEndianWriter.WriteUInt16(s, (uint)recordCount);
            // The record size is 2 + glyphCount rounded up to a multiple of 4; with 5 glyphs, (5 +
            // 2 + 3) & ~3 = 8, so one zero byte of padding follows each record.
            int paddedSize = (glyphCount + 2 + 3) & ~3;
            BigEndianWriter.WriteUInt32(s, (uint)paddedSize);
            foreach (HdmxRecord dr in Records)
            {
                s.WriteByte(dr.PixelSize);
                s.WriteByte(dr.MaxWidth);
                s.Write(dr.Widths, 0, glyphCount);
                for (int p = glyphCount + 2; p < paddedSize; p++)
                {
                    s.WriteByte(0);
                }
            }
        }
        #endregion
    }
}
