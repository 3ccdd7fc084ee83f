/*
 * Maps glyph indices to charset codes and back, for a font whose charset is either one of three
 * predefined tables or stored in a stream. The stream constructor only records where the data
 * lies. The first call to GetCode, GetIndex, Save or Reorder runs Load, which fills the codes
 * array and the reverse indices dictionary once. It reads a CffTables table when format is 0 to 2
 * and parses the stream when format is -1. Reorder rewrites both maps into a new glyph order and
 * makes the map an explicit one that Save can write.
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
    class CharsetMap
    {
        /// <summary>
        /// Predefined map: format picks the table that LoadPredefined reads, and no stream is kept.
        /// </summary>
        public CharsetMap(int format, int count)
        {
            this.count = count;
            codes = new int[count];
            this.format = format;
        }

        public CharsetMap(System.IO.Stream stream, int offset, int count)
        {
            codes = new int[count];
            this.count = count;
            this.offset = offset;
            this.stream = stream;
            loaded = false;
        }

        private bool loaded = false;

        private System.IO.Stream stream;
        private int offset;
        private int count;

        /// <summary>
        /// -1 means the codes come from the stream, and 0, 1 and 2 select a predefined table. The
        /// stream constructor leaves it at -1 even after loading, because LoadFromStream reads the
        /// stream's format byte into a local.
        /// </summary>
        private int format = -1;
        
        private int[] codes;
        private Dictionary<int, int> indices = new Dictionary<int, int>();
        private void Add(int index, int code)
        {
            codes[index] = code;
            // If a code is added twice, the reverse map keeps the last index added for it.
            indices[code] = index;
        }

        private void LoadPredefined()
        {
            int n;
            switch (format)
            {
                case 0:
                    // Only the first n glyphs take a code here; codes entries past the table
                    // length keep the array default of 0.
                    n = Math.Min(count, CffTables.IsoAdobeCount);
                    for (int i = 0; i < n; ++i)
                    {
                        Add(i, i);
                    }
                    break;
                case 1:
                    n = Math.Min(count, CffTables.ExpertCharset.Length);
                    for (int i = 0; i < n; ++i)
                    {
                        Add(i, CffTables.ExpertCharset[i]);
                    }
                    break;
                case 2:
                    n = Math.Min(count, CffTables.ExpertSubsetCharset.Length);
                    for (int i = 0; i < n; ++i)
                    {
                        Add(i, CffTables.ExpertSubsetCharset[i]);
                    }
                    break;
                default:
                    throw new Exception("Incorrect Charset Format");
            }
            for (int i = codes.Length; i < count; ++i)
            {
                Add(i, 0);
            }
        }

        private void LoadFromStream()
        {
            if (count <= 0) return;
            stream.Seek(offset, System.IO.SeekOrigin.Begin);
            int format = stream.ReadByte();
            // Glyph 0 always maps to code 0 and is not stored in the stream, so parsing starts at
            // glyph 1.
            Add(0, 0);
            switch (format)
            {
                case 0:
                    {
                        // Format 0 stores one big-endian 16-bit code per glyph after glyph 0, so a
                        // count of 4 reads 6 bytes for glyphs 1 to 3.
                        byte[] buf = new byte[(count - 1) * 2];
                        stream.Read(buf, 0, (count - 1) * 2);
                        for (int i = 1; i < count; ++i)
                        {
                            Add(i, (int)BigEndianReader.ReadUInt16(buf, (i - 1) * 2));
                        }
                    }
                    break;
                case 1:
                case 2:
                    {
                        int j = 1;
                        // Each range record is a 16-bit first code followed by a count of extra
                        // glyphs, one byte wide in format 1 and two in format 2, so buf holds 3 or
                        // 4 bytes.
                        byte[] buf = new byte[2 + format];
                        do
                        {
                            stream.Read(buf, 0, 2 + format);
                            int id = (int)BigEndianReader.ReadUInt16(buf);
                            int rangeCount;
                            if (format == 1)
                            {
                                rangeCount = (int)buf[2];
                            }
                            else
                            {
                                rangeCount = (int)BigEndianReader.ReadUInt16(buf, 2);
                            }
                            // A range covers rangeCount + 1 consecutive codes. With count 5, a
                            // range (10, 2) fills glyphs 1 to 3 with 10, 11 and 12, and a range
                            // (50, 0) then fills glyph 4 with 50. The j + i < count test stops a
                            // range that runs past the last glyph.
                            for (int i = 0; i < rangeCount + 1 && j + i < count; i++)
                            {
                                Add(j + i, id + i);
                            }
                            j += rangeCount + 1;
                        }
                        while (j < count);
                    }
                    break;
                default:
                    throw new Exception("Incorrect Charset Format");
            }
        }

        private void Load()
        {
            if (loaded) return;
            if (format != -1)
            {
                LoadPredefined();
            }
            else
            {
                LoadFromStream();
            }
            loaded = true;
        }

        public int GetCode(int index)
        {
            Load();
            // Any index at or past Count gives 0.
            if (index >= count) return 0;
            return codes[index];
        }

        public int GetIndex(int code)
        {
            Load();
            // An unknown code gives 0, the same index that glyph 0 has.
            if (indices.ContainsKey(code))
                return indices[code];
            return 0;
        }

        public int Count
        {
            get { return count; }
        }

        public int Format
        {
            get { return format; }
        }

        public void Save(System.IO.Stream stream)
        {
            Load();
            // Predefined maps write nothing. Otherwise a format 0 charset is written: the format
            // byte, then one 16-bit code for each glyph from 1 on, since glyph 0 is implied.
            if (format != -1) return;
            stream.WriteByte(0);
            for (int index = 1; index < count; ++index)
            {
                BigEndianWriter.WriteUInt16(stream, (uint)codes[index]);
            }
        }

        public void Reorder(List<int> order)
        {
            Load();
            // Loading first matters: because loaded is already true, setting format to -1 never
            // triggers a later stream read, and Save will now write the reordered codes
            // explicitly.
            format = -1;
            count = order.Count;
            int[] codes = new int[count];
            indices = new Dictionary<int, int>();
            // New position index takes the code of old glyph order[index]; codes [0,10,11,12] with
            // order [0,3,1] become [0,12,10].
            for (int index = 0; index < order.Count; ++index)
            {
                int i = order[index];
                int j = this.codes[i];
                codes[index] = j;
                indices[j] = index;
            }
            this.codes = codes;
        }
    }
}
