/*
 * Maps CFF glyph indices to string IDs (SIDs) and back, for either a predefined charset or a
 * custom table read from a stream. Nothing is read until the first public call: Load fills the
 * forward array `indices` (glyph to SID) and the reverse `dictionary` (SID to glyph) through Add,
 * then sets a flag so it runs only once. Reorder rebuilds both structures for a glyph subset and
 * turns the map into a custom one, so that Save then writes it out as a format 0 table.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts {
    internal class CharsetMap {

        private bool isLoaded;
        private Stream stream;
        private int offset;

        private int glyphCount;
        private int[] indices;

        /// <summary>
        /// -1 selects a custom table read from `stream` at `offset`; 0, 1 and 2 select the
        /// predefined ISOAdobe, Expert and ExpertSubset charsets.
        /// </summary>
        private int shared = -1;

        /// <summary>
        /// Reverse of `indices`. If the same SID is added for two glyphs, the later Add overwrites
        /// the entry, so GetIndex returns the later glyph.
        /// </summary>
        private Dictionary<int,int> dictionary = new Dictionary<int, int>();

        public CharsetMap(int shared, int glyphCount) {
            this.glyphCount = glyphCount;
            indices = new int[glyphCount];
            this.shared = shared;
        }

        public CharsetMap(Stream stream, int offset, int glyphCount) {
            indices = new int[glyphCount];
            this.glyphCount = glyphCount;
            this.offset = offset;
            this.stream = stream;
            isLoaded = false;
        }

        /// <summary>
        /// Out-of-range indices are dropped silently, so a range that runs past glyphCount is
        /// clipped rather than throwing.
        /// </summary>
        private void Add(int index, int sid) {
            if (index < 0 || index >= indices.Length) return;
            indices[index] = sid;
            dictionary[sid] = index;
        }

        private void LoadPredefined() {
            int size;

            switch (shared) {

                case 0: // ISOAdobe
                    // ISOAdobe is the identity mapping, so glyph i gets SID i, up to the number of
                    // standard strings.
                    size = Math.Min(glyphCount, CffOperators.StandardStringCount);
                    for (int index = 0; index < size; index++) {
                        Add(index, index);
                    }
                    break;

                case 1: // Expert
                    size = Math.Min(glyphCount, CffOperators.ExpertCharset.Length);
                    for (int index = 0; index < size; index++) {
                        Add(index, CffOperators.ExpertCharset[index]);
                    }
                    break;

                case 2: // ExpertSubset
                    size = Math.Min(glyphCount, CffOperators.ExpertSubsetCharset.Length);
                    for (int index = 0; index < size; index++) {
                        Add(index, CffOperators.ExpertSubsetCharset[index]);
                    }
                    break;

                default:
                    throw new Exception("Incorrect Charset Format");
            }

            for(int index = indices.Length; index < glyphCount; index++) {
                Add(index, 0);
            }

        }

        private void LoadCustom() {
            stream.Seek(offset, SeekOrigin.Begin);
            int format = stream.ReadByte();

            // Glyph 0 is not stored in a custom charset and always gets SID 0; table entries start
            // at glyph 1.
            Add(0, 0);

            switch (format) {

            case 0:
                // Format 0 holds one big-endian uint16 SID per glyph from glyph 1 onward. With
                // glyphCount 4, six bytes are read and glyphs 1 to 3 take the SIDs at offsets 0, 2
                // and 4.
                byte[] data = new byte[(glyphCount - 1) * 2];
                stream.Read(data, 0, (glyphCount - 1) * 2);
                for (int code = 1; code < glyphCount; code++) {
                    Add(code, (int) FontReader.ReadUInt16(data, (code - 1) * 2));
                }
                break;

            case 1:
                int code1 = 1;
                data = new byte[2 + 1];
                // Each format 1 record is a first SID plus a one-byte count of extra glyphs. For
                // example, record (100, 2) at code1 1 gives glyphs 1, 2 and 3 the SIDs 100, 101
                // and 102, and code1 becomes 4. Records are read until every glyph is covered.
                do {
                    stream.Read(data, 0, 3);
                    int sid = (int) FontReader.ReadUInt16(data);
                    int fLeft = data[2];
                    for (int fln = 0; fln < fLeft + 1; fln++) {
                        Add(code1 + fln, sid + fln);
                    }
                    code1 += fLeft + 1;
                } while (code1 < glyphCount);
                break;

            case 2:
                code1 = 1;
                // Format 2 works like format 1, but the extra-glyph count is a uint16, so each
                // record is four bytes.
                data = new byte[2 + 2];
                do {
                    stream.Read(data, 0, 4);
                    int sid = (int) FontReader.ReadUInt16(data);
                    int fLeft = (int) FontReader.ReadUInt16(data, 2);
                    for (int fln = 0; fln < fLeft + 1; fln++) {
                        Add(code1 + fln, sid + fln);
                    }
                    code1 += fLeft + 1;
                } while (code1 < glyphCount);
                break;

            default:
                throw new Exception("Incorrect Charset Format");
            }
        }

        /// <summary>
        /// Every public member calls this first, so the charset is decoded lazily and only once.
        /// </summary>
        private void Load() {
            if (isLoaded) return;
            if (shared != -1) {
                LoadPredefined();
            } else {
                LoadCustom();
            }
            isLoaded = true;
        }

        public int GetCode(int code) {
            Load();
            // Glyphs past the count map to SID 0.
            if (code >= glyphCount) {
                return 0;
            }
            return indices[code];
        }

        public int GetIndex(int sid) {
            Load();
            if (dictionary.ContainsKey(sid)) {
                return dictionary[sid];
            }
            return 0;
        }

        public int Count {
            get { return glyphCount;  }
        }

        public int Format { get { return shared; } }

        /// <summary>
        /// Predefined charsets write nothing. Custom ones are written as format 0: a zero byte,
        /// then one value per glyph from glyph 1, since glyph 0 is implied.
        /// </summary>
        public void Save(Stream stream) {
            Load();
            if (shared != -1) {
                return;
            }
            stream.WriteByte(0);
            for (int index = 1; index < glyphCount; index++) {
                FontWriter.Write(stream, (uint) indices[index]);
            }
        }

        /// <summary>
        /// `subset` lists old glyph indices in their new order, so new glyph i takes the SID of old
        /// glyph subset[i]. For example, [0, 5, 2] makes new glyph 1 carry old glyph 5's SID.
        /// Setting shared to -1 makes Save write the rebuilt table.
        /// </summary>
        public void Reorder(List<int> subset) {
            Load();
            shared = -1;

            glyphCount = subset.Count;
            int[] newIndices = new int[glyphCount];
            dictionary = new Dictionary<int, int>();

            int indexInNew, sid;

            for (int indexInOld = 0; indexInOld < subset.Count; indexInOld++) {
                indexInNew = indexInOld;
                sid = indices[subset[indexInNew]];
                newIndices[indexInNew] = sid;
                dictionary[sid] = indexInNew;
            }

            indices = newIndices;
        }

    }
}
