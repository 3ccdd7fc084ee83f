/*
 * Maps CFF glyph indices to one-byte character codes for a font's CharsetMap, using either a
 * predefined encoding or a custom table read from the stream. `glyphs` holds the code for each
 * glyph, `unicodeToGlyph` holds the glyph for each code, and `hasGlyph` makes the first code given
 * to a glyph stick. Decoding is lazy: each public member calls Load, which runs once. Glyph names
 * are resolved by chaining the charset (glyph to SID) with `charStrings` (SID to string). Reorder
 * and Save rebuild the table for a glyph subset and write it back as format 0.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts {
    internal class CustomEncoding: Encoding {

        private bool isLoaded;
        private CharsetMap charset;
        private Stream stream;

        private int[] glyphs;
        private int glyphCount;
        private bool[] hasGlyph;

        private CffFont2 charStrings;

        /// <summary>
        /// -1 means a custom encoding read from `stream`; 0 and 1 select the Standard and Expert
        /// predefined encodings.
        /// </summary>
        private int shared = -1;

        private Dictionary<int,int> unicodeToGlyph = new Dictionary<int, int>();

        public CustomEncoding(CharsetMap charset, int shared, CffFont2 charStrings) {
            this.charStrings = charStrings;
            this.shared = shared;
            this.charset = charset;
            hasGlyph = new bool[charset.Count];
            InitEmpty();
        }

        public CustomEncoding(CharsetMap charset, Stream stream, CffFont2 charStrings) {
            this.charStrings = charStrings;
            this.charset = charset;
            this.stream = stream;
            hasGlyph = new bool[charset.Count];
            InitEmpty();
        }

        private void InitEmpty() {
            this.glyphCount = charset.Count;
            glyphs = new int[glyphCount];
        }

        /// <summary>
        /// Out-of-range glyphs are ignored. A glyph that already has a code keeps it, so a later
        /// code for the same glyph leaves both maps unchanged.
        /// </summary>
        private void Add(int glyph, int unicode) {
            if (glyph < 0 || glyph >= hasGlyph.Length || glyph >= glyphs.Length) return;
            if (hasGlyph[glyph]) return;
            glyphs[glyph] = unicode;
            unicodeToGlyph[unicode] = glyph;
            hasGlyph[glyph] = true;
        }

        private void LoadPredefined() {
            switch (shared) {

                case 0: // Standard
                    for (int code = 0; code < 256; code++) {
                        // Each code's SID is turned into a glyph through the charset. SIDs the
                        // charset lacks resolve to glyph 0, and because Add keeps the first code
                        // per glyph, those later codes are dropped.
                        Add(charset.GetIndex(CffOperators.StandardEncoding[code]), code);
                    }
                    break;

                case 1: // Expert
                    for (int code = 0; code < 256; code++) {
                        Add(charset.GetIndex(CffOperators.ExpertEncoding[code]), code);
                    }
                    break;

                default:
                    throw new Exception("Incorrect Encoding Format");
            }
        }

        private void LoadCustom() {
            stream.Seek(0, SeekOrigin.Begin);
            int format = stream.ReadByte();
            // The low seven bits give the table format, and the high bit (0x80) flags the
            // supplement section read below.
            int length = format % 128;

            Add(0, 0);
            int code = 1;

            switch (length) {

                // Format 0 is a count byte followed by one code byte per glyph, assigned from
                // glyph 1.
                case 0:
                    int nCodes = stream.ReadByte();
                    byte[] data = new byte[nCodes];
                    stream.Read(data, 0, nCodes);
                    for (int i = 0; i < nCodes; i++) {
                        Add(i + 1, data[i]);
                    }
                    break;

                // Format 1 is a count of two-byte ranges (first code, extra count), with glyphs
                // assigned in sequence from glyph 1. For example, ranges (65, 2) and (97, 0) give
                // glyphs 1 to 3 the codes 65 to 67 and glyph 4 the code 97.
                case 1:
                    code = 1;
                    int nRanges = stream.ReadByte();
                    data = new byte[nRanges * 2];
                    stream.Read(data, 0, nRanges * 2);
                    for (int i = 0; i < nRanges; i++) {
                        for (int j = 0; j < data[i * 2 + 1] + 1; j++) {
                            Add(code, data[i * 2] + j);
                            code++;
                        }
                    }
                    break;

                default:
                    throw new Exception("Incorrect Encoding Format");
            }

            // Optional Supplement

            if ((format & 0x80) != 0) {
                int nSups = stream.ReadByte();
                byte[] data1 = new byte[nSups * 3];

                stream.Read(data1, 0, nSups * 3);

                // Each supplement is three bytes: a code byte, then a uint16 SID that the charset
                // resolves to a glyph.
                for (int i = 0; i < nSups; i++) {
                    int b = data1[i * 3];
                    int glyph = charset.GetIndex((int) FontReader.ReadUInt16(data1, i * 3 + 1));
                    int newCode = b;
                    Add(glyph, newCode);
                    // Add skips glyphs that already have a code, so this line still points the
                    // extra code at the glyph, giving one glyph several codes.
                    if (glyph >= 0 && glyph < hasGlyph.Length) unicodeToGlyph[newCode] = glyph;
                }
            }
        }

        private void Load() {
            if (isLoaded) return;
            if (shared != -1) {
                LoadPredefined();
            } else {
                LoadCustom();
            }
            isLoaded = true;
        }

        public override int GetCodeAt(int glyph) {
            Load();
            if (glyph >= glyphCount) {
                return 0;
            }
            return glyphs[glyph];
        }

        /// <summary>
        /// Codes with no glyph return glyph 0.
        /// </summary>
        public override int GetGlyphIndex(int code) {
            Load();
            if (unicodeToGlyph.ContainsKey(code)) {
                return unicodeToGlyph[code];
            }
            return 0;
        }

        /// <summary>
        /// Resolves a glyph name to a glyph through the string index and then the charset.
        /// </summary>
        public override int GetGlyphIndex(string s) {
            Load();
            return charset.GetIndex(charStrings.FindString(s));
        }

        /// <summary>
        /// Glyph to SID through the charset, then SID to its string.
        /// </summary>
        public override string GetName(int glyph) {
            Load();
            return charStrings.GetString(charset.GetCode(glyph));
        }

        public string GetNameForCode(int code) {
            Load();
            return GetName(GetGlyphIndex(code));
        }

        public int GetCodeAt(string s) {
            Load();
            return GetCodeAt(GetGlyphIndex(s));
        }

        public int Format { get { return shared; } }

        public override int CodeCount {
            get { return glyphCount;  }
        }

        public void Save(Stream stream) {
            Load();
            stream.WriteByte(0);
            // Always written as format 0 with no supplement. At most 255 codes fit the count byte,
            // so with glyphCount 300 only glyphs 1 to 255 are written, and each code is cast to a
            // byte.
            int nCodes = Math.Min(glyphCount - 1, 255);
            stream.WriteByte((byte)nCodes);
            for (int code = 1; code <= nCodes; code++) {
                stream.WriteByte((byte)glyphs[code]);
            }
        }

        /// <summary>
        /// New glyph i takes the code of old glyph subset[i], and the reverse map is rebuilt from
        /// those codes. Setting shared to -1 makes the encoding count as custom from now on.
        /// </summary>
        public void Reorder(List<int> subset) {
            Load();
            shared = -1;
            glyphCount = subset.Count;
            hasGlyph = new bool[subset.Count];
            unicodeToGlyph = new Dictionary<int, int>();
            int[] newGlyphs = new int[glyphCount];

            int indexInNew, glyph;

            for (int indexInOld = 0; indexInOld < subset.Count; indexInOld++) {
                indexInNew = indexInOld;

                glyph = glyphs[subset[indexInNew]];

                if (!hasGlyph[indexInNew]) {
                    newGlyphs[indexInNew] = glyph;
                    unicodeToGlyph[glyph] = indexInNew;
                    hasGlyph[indexInNew] = true;
                }
            }

            glyphs = newGlyphs;
        }
    }
}
