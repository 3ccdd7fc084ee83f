/*
 * Holds the character-to-glyph mapping subtables of a font and writes them back after optional
 * pruning. Reading collects all encoding records first and then seeks to each subtable. Each
 * subtable is kept in a list that sets output order, and in a cache keyed by MakeKey that serves
 * FindSubtable. Prune and Save both replace the list, and Prune also rebuilds the cache. Save
 * drops subtables that report they cannot be saved, sorts the rest, and writes records and bodies
 * in one pass.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;
using Dalronia.Collections;

// ReSharper disable once CheckNamespace
namespace Dalronia.Fonts
{
    internal class CmapTable : IFontWriter
    {
        /// <summary>
        /// Packs the platform into the bits above the low byte and the encoding into the low byte.
        /// For example, platform 3 with encoding 1 gives 0x301, so keys stay distinct only while
        /// encodingId fits in 8 bits.
        /// </summary>
        public static int MakeKey(int platformId, int encodingId)
        {
            return ((platformId << 8) | encodingId);
        }

        private double version;

        private List<CMapSubtable> subTable = new List<CMapSubtable>();

        public CmapTable(Stream stream)
        {
            version = BigEndianReader.ReadUInt16(stream);
            if (version != 0) throw new Exception("Unknown CMAP table format");
            int numSubtables = (int)BigEndianReader.ReadUInt16(stream);
            // Records are read in full before any subtable, because the seeks below move the
            // stream away from the record array.
            int[,] encodingsOffsets = new int[numSubtables, 3];
            for (int i = 0; i < numSubtables; i++)
            {
                encodingsOffsets[i, 0] = (int)BigEndianReader.ReadUInt16(stream);                //platformID
                encodingsOffsets[i, 1] = (int)BigEndianReader.ReadUInt16(stream);              //encodingID
                encodingsOffsets[i, 2] = (int)BigEndianReader.ReadUInt32(stream);   // subtableOffset
            }
            for (int i = 0; i < numSubtables; i++)
            {
                // Offsets are taken from the start of the given stream, so the stream must begin
                // at this table.
                stream.Seek(encodingsOffsets[i, 2], SeekOrigin.Begin);
                int e = MakeKey(encodingsOffsets[i, 0], encodingsOffsets[i, 1]);
                var subtable = CMapSubtable.Create(stream, encodingsOffsets[i, 0], encodingsOffsets[i, 1], encodingsOffsets[i, 2]);
                AddSubtable(e, subtable);
            }
        }

        private Cache<CMapSubtable> subtablesDic = new Cache<CMapSubtable>();

        public CmapTable()
        {
        }

        public void AddSubtable(int platformEncodingID, CMapSubtable subtable)
        {
            subTable.Add(subtable);
            subtablesDic.Set(platformEncodingID, subtable);
        }

        /// <summary>
        /// Each subtable first renumbers its glyphs for the subset. Subtables left with no mappings
        /// are dropped from both the list and the lookup cache.
        /// </summary>
        public void Prune(List<int> subset)
        {
            List<CMapSubtable> newTable = new List<CMapSubtable>();
            subtablesDic = new Cache<CMapSubtable>();
            foreach (CMapSubtable subtable in subTable)
            {
                subtable.RemapGlyphs(subset);
                if (subtable.CharToGlyphMap.Count > 0)
                {
                    newTable.Add(subtable);
                    subtablesDic.Set(MakeKey(subtable.PlatformId, subtable.EncodingId), subtable);
                }
            }
            subTable = newTable;
        }

        [SinceVersion]
        public double Version
        {
            get { return version; }
            set { version = value; }
        }

        [SinceVersion]
        public int SubtableCount
        {
            get { return subTable.Count; }
        }

        [SinceVersion]
        public List<CMapSubtable> Subtables
        {
            get { return subTable; }
        }

        /// <summary>
        /// Returns null when nothing was stored under that platform and encoding pair.
        /// </summary>
        public CMapSubtable FindSubtable(int platformId, int encodingId)
        {
            var key = MakeKey(platformId, encodingId);
            CMapSubtable subtable;
            return subtablesDic.TryGetValue(key, out subtable) ? subtable : null;
        }

        public void Save(Stream stream, IFontInfo collector)
        {
            List<CMapSubtable> keep = new List<CMapSubtable>();
            foreach (CMapSubtable subtable in subTable)
                if (subtable.CanSave) keep.Add(subtable);
            // The filtered list replaces the stored one, so after a save Subtables and
            // SubtableCount reflect only savable subtables.
            subTable = keep;
            int numSubtables = subTable.Count;

            BigEndianWriter.WriteUInt16(stream, (uint)version);
            BigEndianWriter.WriteUInt16(stream, (uint)numSubtables);

            // Sorting happens after the count is taken but before any record is written, so each
            // record and its body follow the same sorted order.
            subTable.Sort();

            // Bodies go to a buffer because the record array, which holds their offsets, must come
            // before them in the output.
            MemoryStream tables = new MemoryStream();
            long encodingOffset;
            for (int i = 0; i < numSubtables; i++)
            {
                // Each offset is the 4-byte header plus 8 bytes per record plus the bodies already
                // buffered. With two subtables and a first body of 262 bytes, the offsets are 20
                // and 282.
                encodingOffset = 4 + 8 * numSubtables + tables.Length;
                subTable[i].Save(tables);
                BigEndianWriter.WriteUInt16(stream, (uint)subTable[i].PlatformId);
                BigEndianWriter.WriteUInt16(stream, (uint)subTable[i].EncodingId);
                BigEndianWriter.WriteUInt32(stream, (uint)encodingOffset);
            }

            byte[] b = new byte[tables.Length];
            tables.Seek(0, SeekOrigin.Begin);
            tables.Read(b, 0, ((int)b.Length));
            stream.Write(b, 0, ((int)b.Length));
        }
    }
}
