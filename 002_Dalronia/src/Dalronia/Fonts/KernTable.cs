/*
 * Parses a kerning table into a CodeMap that groups glyph-pair adjustments by coverage value, lets
 * RemapGlyphs prune that map for a new glyph set, and writes one subtable per coverage group back
 * out. Reading accepts either a 16-bit version 0 header or a Fixed version 1 header, and only
 * subtables of format 0 or 128. Save always emits the 16-bit header form, takes each subtable's
 * coverage word from its group code, writes pairs in ascending key order and recomputes the
 * binary-search fields.
 */
using GlyphIdMap = Dalronia.Fonts.PairTable;
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{

    internal class KernTable : IFontWriter
    {
        double version;
        CodeMap pairs = new CodeMap();
        public KernTable(Stream s)
        {
            // The first 4 bytes are read once and interpreted in two ways: as a 16-bit version
            // plus a 16-bit count, or, when the leading 16 bits are not zero, as a Fixed version
            // followed by a 32-bit count read from the stream.
            byte[] buffer = new byte[4];
            s.Read(buffer, 0, 4);
            version = BigEndianReader.ReadUInt16(buffer);
            int tableCount;
            if (version == 0)
            {
                tableCount = (int)BigEndianReader.ReadUInt16(buffer, 2);
            }
            else
            {
                version = BigEndianReader.ReadFixed(buffer);
                if (version == 1)
                    tableCount = (int)BigEndianReader.ReadUInt32(s);
                else
                    throw new Exception("Incorrect KERN Table format");
            }
            // A stream that holds only the 4-byte header has no subtables to read.
            if (s.Length == 4L)
                return;
            for (int i = 0; i < tableCount; i++)
            {
                version = (int)BigEndianReader.ReadUInt16(s);
                BigEndianReader.ReadUInt16(s);
                int coverage = (int)BigEndianReader.ReadUInt16(s);
                // The high byte of the coverage word is the format, and the low byte holds the
                // coverage flags that key the pair groups.
                int format = coverage >> 8;
                coverage &= 255;
                if (format != 0 && format != 128)
                    throw new Exception("Kern table has unknown format or doesn't supported by windows");
                int pairCount = (int)BigEndianReader.ReadUInt16(s);
                // A subtable with no pairs ends the whole constructor, so any subtables after it
                // are not read.
                if (pairCount == 0)
                    return;
                // Skips the three 16-bit search fields, which Save recomputes.
                s.Seek(6L, SeekOrigin.Current);
                for (int j = 0; j < pairCount; j++)
                {
                    // Each entry is 6 bytes: a 32-bit pair key and a signed 16-bit adjustment.
                    int pair = (int)BigEndianReader.ReadUInt32(s);
                    int value = BigEndianReader.ReadInt16(s);
                    pairs.Add(pair, value, coverage);
                }
            }
        }
        public void RemapGlyphs(List<int> glyphIds)
        {
            pairs.RemoveEmptyGroups(glyphIds);
        }
        #region Имп. IFont
        [SinceVersion]
        public double Version
        {
            get { return version; }
        }
        [SinceVersion]
        public CodeMap Pairs
        {
            get { return pairs; }
        }

        public void Save(Stream s, IFontInfo info)
        {
            BigEndianWriter.WriteUInt16(s, (uint)version);
            int[] codes = pairs.GetCodes();
            int tableCount = codes.Length;
            BigEndianWriter.WriteUInt16(s, (uint)tableCount);
            for (int i = 0; i < tableCount; i++)
            {
                BigEndianWriter.WriteUInt16(s, 0u);
                GlyphIdMap group = pairs.GetGroup(codes[i]);
                int pairCount = group.Count;
                // The length counts the 14-byte subtable header, made of seven 16-bit fields, plus
                // 6 bytes per pair.
                int length = 14 + pairCount * 6;
                BigEndianWriter.WriteUInt16(s, (uint)length);
                BigEndianWriter.WriteUInt16(s, (uint)codes[i]);
                BigEndianWriter.WriteUInt16(s, (uint)pairCount);
                // entrySelector is floor(log2 pairCount), searchRange is 6 times the largest power
                // of two not above pairCount, and rangeShift is the rest; 10 pairs give 3, 48 and
                // 12.
                int entrySelector = (int)(Math.Log(pairCount) / Math.Log(2));
                int searchRange = (int)(6 * Math.Pow(2, entrySelector));
                int rangeShift = pairCount * 6 - searchRange;
                BigEndianWriter.WriteUInt16(s, (uint)searchRange);
                BigEndianWriter.WriteUInt16(s, (uint)entrySelector);
                BigEndianWriter.WriteUInt16(s, (uint)rangeShift);
                SortedList<int, int> map = group.GetPairs();
                // SortedList enumerates in ascending key order, which keeps the pairs sorted as
                // the search fields assume.
                foreach (KeyValuePair<int, int> entry in map)
                {
                    BigEndianWriter.WriteUInt32(s, (uint)entry.Key);
                    BigEndianWriter.WriteInt16(s, (short)entry.Value);
                }
            }
        }
        #endregion
    }
}
