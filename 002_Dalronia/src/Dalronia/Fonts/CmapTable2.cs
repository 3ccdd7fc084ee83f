/*
 * Reads a character-map style table from a stream that begins at the table's first byte, keeps it
 * as a header plus a list of subtables, and writes the same layout back through Save. The layout
 * is a 6-byte header, one 4-byte descriptor per subtable, then one 16-bit offset per subtable,
 * then the subtable bodies. Reading follows those offsets by seeking from the stream start, while
 * Save recomputes them from the group counts. Each body is a 4-byte head followed by 6-byte
 * groups.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
    internal class CmapTable2 : IFontWriter
    {
        int version;
        int flags;
        int subtableCount;
        List<CmapSubtable> subtables = new List<CmapSubtable>();
        public CmapTable2(System.IO.Stream s)
        {
            // A null or empty stream leaves every count at zero and the list empty, so Save then
            // writes only the 6-byte header.
            if (s == null || s.Length == 0L)
                return;
            version = (int)BigEndianReader.ReadUInt16(s);
            flags = (int)BigEndianReader.ReadUInt16(s);
            subtableCount = (int)BigEndianReader.ReadUInt16(s);
            // All descriptors are read in one block because they sit together ahead of the
            // offsets; the loop then reads one offset at a time from where this block ends.
            byte[] buffer = new byte[4 * subtableCount];
            s.Read(buffer, 0, 4 * subtableCount);
            for (int i = 0; i < subtableCount; i++)
            {
                CmapSubtable subtable = default(CmapSubtable);
                subtable.CharSet = buffer[i * 4];
                subtable.Variant = buffer[i * 4 + 1];
                subtable.Subset = buffer[i * 4 + 2];
                subtable.Range = buffer[i * 4 + 3];
                // The offset counts from the stream start, and the current position is saved first
                // so the next offset is read from the right place once this body has been read.
                int offset = (int)BigEndianReader.ReadUInt16(s);
                int position = (int)s.Position;
                s.Seek(offset, SeekOrigin.Begin);
                subtable.Length = (int)BigEndianReader.ReadUInt16(s);
                subtable.Language = (byte)s.ReadByte();
                subtable.Padding = (byte)s.ReadByte();
                // Length is used as the number of 6-byte groups, so a body with Length 3 spans 4 +
                // 18 = 22 bytes.
                subtable.Groups = new CmapGroup[subtable.Length];
                for (int j = 0; j < subtable.Length; j++)
                {
                    subtable.Groups[j] = default(CmapGroup);
                    // StartCode is read unsigned while EndCode and GlyphDelta are read signed, and
                    // Save writes each the same way, so the values round-trip unchanged.
                    subtable.Groups[j].StartCode = (int)BigEndianReader.ReadUInt16(s);
                    subtable.Groups[j].EndCode = BigEndianReader.ReadInt16(s);
                    subtable.Groups[j].GlyphDelta = BigEndianReader.ReadInt16(s);
                }
                s.Seek(position, SeekOrigin.Begin);
                subtables.Add(subtable);
            }
        }
        public struct CmapGroup
        {
            public int StartCode;
            public int EndCode;
            public int GlyphDelta;
        }
        public struct CmapSubtable
        {
            public byte CharSet;
            public byte Variant;
            public byte Subset;
            public byte Range;
            public int Length;
            public byte Language;
            public byte Padding;
            public CmapGroup[] Groups;
        }
        #region IFont Имп.
        [SinceVersion]
        public double Version
        {
            get { return version; }
        }
        [SinceVersion]
        public int Flags
        {
            get { return flags; }
        }
        [SinceVersion]
        public int SubtableCount
        {
            get { return subtableCount; }
        }
        [SinceVersion]
        public List<CmapSubtable> Subtables
        {
            get { return subtables; }
        }
        public void Save(System.IO.Stream s, IFontInfo info)
        {
            BigEndianWriter.WriteUInt16(s, (uint)version);
            BigEndianWriter.WriteUInt16(s, (uint)flags);
            BigEndianWriter.WriteUInt16(s, (uint)subtableCount);
            // The header count comes from subtableCount but the descriptors come from the list, so
            // the two must agree.
            foreach (CmapSubtable subtable in subtables)
            {
                s.WriteByte(subtable.CharSet);
                s.WriteByte(subtable.Variant);
                s.WriteByte(subtable.Subset);
                s.WriteByte(subtable.Range);
            }
            // The first body follows the 6-byte header plus 4 descriptor bytes and 2 offset bytes
            // per subtable, which is 6 * (subtableCount + 1); with two subtables that is 18, and
            // if the first has 3 groups the second starts at 18 + 22 = 40.
            int offset = 6 * (subtableCount + 1);
            foreach (CmapSubtable subtable in subtables)
            {
                BigEndianWriter.WriteUInt16(s, (uint)offset);
                offset += 4 + 6 * subtable.Groups.Length;
            }
            foreach (CmapSubtable subtable in subtables)
            {
                // Length is written as stored, while the offsets above were computed from
                // Groups.Length, so whoever changes Groups must keep Length equal to its size for
                // each body to match its offset.
                BigEndianWriter.WriteUInt16(s, (uint)subtable.Length);
                s.WriteByte(subtable.Language);
                s.WriteByte(subtable.Padding);
                for (int i = 0; i < subtable.Groups.Length; i++)
                {
                    BigEndianWriter.WriteUInt16(s, (uint)subtable.Groups[i].StartCode);
                    BigEndianWriter.WriteInt16(s, subtable.Groups[i].EndCode);
                    BigEndianWriter.WriteInt16(s, subtable.Groups[i].GlyphDelta);
                }
            }
        }
        #endregion
    }
}
