/*
 * Parses a kerning table whose header is either a 16-bit version 0 with a 16-bit subtable count,
 * or a 32-bit version 1 with a 32-bit count. It then reads format-0 subtables and adds each pair,
 * with its coverage byte, to a KerningTable. Reorder hands a new glyph order to that table. Save
 * writes a version-0-style table with one subtable per value from GetFontIds, placed in the
 * coverage field, and rebuilds the binary-search header from the pair count.
 */
using System;
using System.IO;

namespace Dalronia.Fonts
{
    /// <summary>
    /// Kerning «kern» TrueType/OpenType Table
    /// Original Name:  Kerning
    /// Type :          «kern»
    /// Description:    Kerning information.
    /// </summary>
    internal class KerningTable2 : IFontWriter
    {
        #region variables...

        private double version;
        private KerningTable pairs = new KerningTable();
        #endregion
        #region constructors...

        public KerningTable2(Stream stream)
        {
            var width = new byte[4];
            stream.Read(width, 0, 4);
            // The first two bytes decide the layout: 0 means the count sits in bytes 2 and 3;
            // otherwise all four bytes are read as the version, which must equal 1.
            version = FontReader.ReadUInt16(width);

            int tableCount;
            if (version == 0)
            {
                tableCount = (int)FontReader.ReadUInt16(width, 2);
            }
            else
            {
                version = FontReader.n4581(width);
                if (version == 1)
                {
                    tableCount = (int)FontReader.ReadUInt32(stream);
                }
                else
                {
                    throw new Exception("Incorrect KERN Table format");
                }
            }
            // A stream of exactly four bytes holds only a header, so no subtables are read.
            if (stream.Length == 4) return;

            int coverage, format;
            for (int i = 0; i < tableCount; i++)
            {
                version = (int)FontReader.ReadUInt16(stream); //skip version
                // Skips the subtable length.
                FontReader.ReadUInt16(stream);
                coverage = (int)FontReader.ReadUInt16(stream);
                // The high byte of the coverage word is the format and the low byte is kept as the
                // coverage value; only formats 0 and 128 are accepted.
                format = coverage >> 8;
                coverage &= 0xFF;
                switch (format)
                {
                    case 0: // Format 0 kerning table
                    case 128:
                        break;
                    default:
                        throw new Exception("Kern table has unknown format or doesn't supported by windows");
                }
                int nPairs = (int)FontReader.ReadUInt16(stream);
                // A subtable with no pairs ends parsing, so any subtables after it are not read.
                if (nPairs == 0) return;
                // Skips the three 16-bit search fields, which Save recomputes.
                stream.Seek(6, SeekOrigin.Current);
                for (int j = 0; j < nPairs; j++)
                {
                    // The left and right glyph ids are read together as one 32-bit key.
                    int left = (int)FontReader.ReadUInt32(stream);
                    short pair = FontReader.ReadInt16(stream);
                    pairs.Add(left, pair, coverage);
                }
            }
        }
        #endregion

        #region Methods...

        public void Reorder(System.Collections.Generic.List<int> glyphIds)
        {
            pairs.RemapGlyphs(glyphIds);
        }
        #endregion
        #region Properties...

        [CffMember]
        public double Version { get { return version; } }

        [CffMember]
        public KerningTable Pairs { get { return pairs; } }
        #endregion
        #region Public methods...

        public void Save(Stream stream, IFontStamp stamp)
        {
            FontWriter.WriteUInt16(stream, (uint)version);
            int[] numbers = pairs.GetFontIds();
            int count = numbers.Length;
            FontWriter.WriteUInt16(stream, (uint)count);
            for (int i = 0; i < count; i++)
            {
                FontWriter.WriteUInt16(stream, 0u);
                int pairCount = pairs.GetFontTable(numbers[i]).Count;
                // 14 bytes of subtable header (seven 16-bit fields) plus 6 bytes per pair.
                int length = 14 + pairCount * 6;
                FontWriter.WriteUInt16(stream, (uint)length);
                FontWriter.WriteUInt16(stream, (uint)numbers[i]);
                FontWriter.WriteUInt16(stream, (uint)pairCount);
                // entrySelector is the floor of log2 of the pair count: for 10 pairs it is 3,
                // searchRange is 6 times 8 = 48, and rangeShift is 60 - 48 = 12.
                int entrySelector = (int)(Math.Log(pairCount)/Math.Log(2));
                int searchRange = (int)(6*Math.Pow(2, entrySelector));
                int rangeShift = pairCount*6 - searchRange;
                FontWriter.WriteUInt16(stream, (uint)searchRange);
                FontWriter.WriteUInt16(stream, (uint)entrySelector);
                FontWriter.WriteUInt16(stream, (uint)rangeShift);
                // The pairs come from a SortedList, so they are written in ascending key order.
                System.Collections.Generic.SortedList<int, int> difference = pairs.GetFontTable(numbers[i]).GetPairs();
                foreach (System.Collections.Generic.KeyValuePair<int, int> gg in difference)
                {
                    FontWriter.n4901(stream, (uint)gg.Key);
                    FontWriter.WriteInt16(stream, (short)gg.Value);
                }
            }
        }
        #endregion
    }
}
