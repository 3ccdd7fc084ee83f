/*
 * Maps glyph indexes of a CFF font to character codes and back, filling both directions lazily on
 * the first query. The mapping comes either from a predefined table, chosen by predifined, or from
 * custom encoding data read from the stream. Load picks the source once and sets loaded, so later
 * calls reuse the arrays. Add is the single writer of the forward array, the used flags and the
 * inverse dictionary. Subset and Save work on the loaded mapping, so they call Load first.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
    /// <summary>
    /// Encoding type. Extracted from CFF table.
    /// </summary>
    internal class TableEncoding : Encoding
    {
        /// <summary>
        /// Set by Load once the tables are filled. Subset leaves it true, so a subset mapping is
        /// never overwritten by a reload.
        /// </summary>
        bool loaded = false;

        CharsetMap charset;

        /// <summary>
        /// encoding[gid] holds the code for that glyph. used marks the gids already assigned, so
        /// the first mapping for a glyph wins.
        /// </summary>
        int[] encoding;
        int encodingCount;
        bool[] used;

        Stream stream;
        CffFontReader reader;
        /// <summary>
        /// -1 means the mapping is read from stream; 0 and 1 choose a predefined table. Format
        /// exposes this value.
        /// </summary>
        int predifined = -1;

        /// <summary>
        /// Reverse lookup from code to gid. When a later, unused glyph gets the same code, it
        /// overwrites the entry.
        /// </summary>
        Dictionary<int, int> inverse = new Dictionary<int, int>();

        public TableEncoding(CharsetMap charset, int predifined, CffFontReader reader)
        {
            this.reader = reader;
            this.predifined = predifined;
            this.charset = charset;
            // Both used and encoding are sized from charset.Count, which bounds every glyph index
            // that Add accepts.
            used = new bool[charset.Count];
            Init();
        }

        /// <summary>
        /// The stream is read from its start on first use, so it must begin at the encoding data
        /// and still be readable then.
        /// </summary>
        public TableEncoding(CharsetMap charset, Stream stream, CffFontReader reader)
        {
            this.reader = reader;
            this.stream = stream;
            this.charset = charset;
            used = new bool[charset.Count];
            Init();
        }
         /// <summary>
         /// Inits the encoding
         /// </summary>
        void Init()
        {
            encodingCount = charset.Count;
            encoding = new int[encodingCount];
        }

        void Add(int gid, int sid)
        {
            // Indexes outside the arrays are dropped silently, so bad entries in the data cannot
            // write past them.
            if (gid < 0 || gid >= used.Length || gid >= encoding.Length)
            {
                return;
            }
            if (!used[gid])
            {
                encoding[gid] = sid;
                inverse[sid] = gid;
                used[gid] = true;
            }
        }

        void LoadPredifined()
        {
            switch (predifined)
            {
                case 0:
                    // Each of the 256 codes is mapped to the glyph whose charset entry matches the
                    // table value at that code.
                    for (int i = 0; i < 256; i++)
                    {
                        Add(charset.GetIndex(CffTables.StandardEncoding[i]), i);
                    }
                    break;
                case 1:
                    for (int i = 0; i < 256; i++)
                    {
                        Add(charset.GetIndex(CffTables.ExpertEncoding[i]), i);
                    }
                    break;
                default:
                    throw new Exception("Incorrect Encoding Format");
            }
        }

        void LoadCustom()
        {
            int i;
            byte[] code;
            // Seeking to 0 makes the read independent of where the stream was left.
            stream.Seek(0, SeekOrigin.Begin);

            int format = stream.ReadByte();
            // The low seven bits select the layout. The high bit, tested after the main table,
            // flags trailing supplements; for example 0x81 gives layout 1 with supplements.
            int fmt = format % 0x80;

            // Glyph 0 is pinned to code 0 first, so the data below starts at gid 1.
            Add(0, 0);

            switch (fmt)
            {
                case 0:
                    // Format 0 is a count byte, then one code byte per glyph from gid 1 upward;
                    // codes 65, 66, 67 land on gids 1, 2 and 3.
                    int nCodes = stream.ReadByte();
                    code = new byte[nCodes];
                    stream.Read(code, 0, nCodes);
                    for (i = 0; i < nCodes; i++)
                    {
                        Add(i + 1, code[i]);
                    }
                    break;
                case 1:
                    int gid = 1, j;
                    // Format 1 holds pairs of a first code and an extra count. A pair (32, 2)
                    // covers codes 32 to 34 and gives them to the next three gids, with gid
                    // carrying on across ranges.
                    int nRanges = stream.ReadByte();
                    code = new byte[nRanges * 2];
                    stream.Read(code, 0, nRanges * 2);
                    for (i = 0; i < nRanges; i++)
                    {
                        for (j = 0; j < code[i * 2 + 1] + 1; j++)
                        {
                            Add(gid, code[i * 2] + j);
                            gid++;
                        }
                    }
                    break;
                default:
                    throw new Exception("Incorrect Encoding Format");
            }

            if ((format & 0x80) != 0)
            {
                // Each supplement is three bytes: a code, then a big-endian 16-bit value resolved
                // to a glyph through the charset.
                int nSups = stream.ReadByte();
                code = new byte[3 * nSups];
                stream.Read(code, 0, 3 * nSups);
                for (i = 0; i < nSups; i++)
                {
                    int sid = code[i * 3];
                    int emap = (int)BigEndianReader.ReadUInt16(code, i * 3 + 1);
                    int Nedx = charset.GetIndex(emap);
                    Add(Nedx, sid);
                    // Add ignores a glyph that is already used, so the inverse entry is written
                    // here again to let the supplement code still lead back to that glyph.
                    if (Nedx >= 0 && Nedx < encoding.Length)
                    {
                        inverse[sid] = Nedx;
                    }
                }
            }
        }

        void Load()
        {
            if (loaded)
            {
                return;
            }
            if (predifined != -1)
            {
                LoadPredifined();
            }
            else
            {
                LoadCustom();
            }
            loaded = true;
        }

        /// <summary>
        /// Gets the code of the glyph with the given index in font
        /// </summary>
        public override int GetUnicodeByCode(int index)
        {
            Load();
            // Indexes at or past the count yield 0 instead of reading the array.
            if (index >= encodingCount)
            {
                return 0;
            }
            return encoding[index];
        }

        /// <summary>
        /// Gets the id in font of current char
        /// </summary>
        public override int GetCodeByUnicode(int code)
        {
            Load();
            // Codes with no glyph return 0, the same answer as for glyph 0.
            return inverse.ContainsKey(code) ? inverse[code] : 0;
        }

        /// <summary>
        /// Gets the id in font from particular char
        /// </summary>
        public override int GetCodeByName(string name)
        {
            Load();
            // Resolves the name to a string id through the reader, then the id to a glyph index
            // through the charset.
            return charset.GetIndex(reader.FindStringId(name));
        }

        public override string GetName(int index)
        {
            Load();
            return reader.GetString(charset.GetCode(index));
        }

        public string GetNameByCode(int code)
        {
            Load();
            // Chains code-to-glyph and glyph-to-name, so an unknown code gives the name of glyph
            // 0.
            return GetName(GetCodeByUnicode(code));
        }

        public int GetCode(string name)
        {
            Load();
            return GetUnicodeByCode(GetCodeByName(name));
        }

        public int Format
        {
            get { return predifined; }
        }

        public override int CharacterCount
        {
            get
            {
                return encodingCount;
            }
        }

        /// <summary>
        /// Writes encoding
        /// </summary>
        public void Save(Stream stream)
        {
            Load();

            // Always written as format 0. The count byte leaves out glyph 0, followed by one byte
            // per glyph from gid 1, each code cast to a byte.
            stream.WriteByte((byte)0);
            stream.WriteByte((byte)(encodingCount - 1));

            for (int i = 1; i < encodingCount; i++)
            {
                stream.WriteByte((byte)encoding[i]);
            }
        }

        /// <summary>
        /// Rebuilds the encoding for the given subset of glyphs
        /// </summary>
        public void Subset(List<int> glyphIndexes)
        {
            Load();

            // Afterward Format reports -1 and lookups use the new arrays. loaded stays true, so
            // Load does not replace them.
            predifined = -1;
            encodingCount = glyphIndexes.Count;
            used = new bool[glyphIndexes.Count];
            inverse = new Dictionary<int, int>();

            int[] newEnc = new int[encodingCount];

            // Position i takes the code of original glyph glyphIndexes[i]. For [0, 5, 9], the new
            // gids 0, 1 and 2 carry the codes of old glyphs 0, 5 and 9.
            for (int i = 0; i < glyphIndexes.Count; i++)
            {
                int j = i;
                int enc = encoding[glyphIndexes[j]];
                if (!used[j])
                {
                    newEnc[j] = enc;
                    inverse[enc] = j;
                    used[j] = true;
                }
            }

            encoding = newEnc;
        }
    }
}
