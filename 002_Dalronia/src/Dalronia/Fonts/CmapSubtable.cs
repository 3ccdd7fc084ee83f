/*
 * Holds one cmap subtable as two maps, from character code to glyph and from glyph to code, which
 * Add keeps in step. Create reads the format from the stream and picks a subclass. Subclasses fill
 * the maps in Load, and every lookup calls Load first, so decoding is deferred until first use.
 * Reorder remaps the glyph side for a subset of glyphs, and CompareTo orders subtables by platform
 * and then by encoding.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Dalronia.Fonts {
    internal abstract class CmapSubtable: IComparable<CmapSubtable> {
        protected Stream stream = null;
        protected int platformId, encodingId;
        protected int offset;
        protected bool isLoaded = false;
        protected int language;

        public abstract CmapFormat Format { get; }

        public abstract void Save(Stream stream);
        public abstract void Load();

        /// <summary>
        /// Both maps are written only through Add or replaced together in Reorder, so each
        /// glyph-to-code entry has a matching code-to-glyph entry.
        /// </summary>
        protected Dalronia.Collections.BoundsMap<int> codeToGlyph = new Dalronia.Collections.BoundsMap<int>();
        protected Dalronia.Collections.BoundsMap<int> glyphToCode = new Dalronia.Collections.BoundsMap<int>();

        public CmapSubtable(int platformId, int encodingId) {
            this.platformId = platformId;
            this.encodingId = encodingId;

            // A subtable built in memory has nothing to read, so it starts out loaded.
            this.isLoaded = true;
        }

        /// <summary>
        /// `Offset` is stored for the subclass's Load to use.
        /// </summary>
        public CmapSubtable(Stream stream, int platformId, int encodingId, int Offset) {
            this.stream = stream;
            this.platformId = platformId;
            this.encodingId = encodingId;
            this.offset = Offset;
        }

        public void Add(int glyph, int code) {
            codeToGlyph.Set(code, glyph);
            glyphToCode.Set(glyph, code);
        }

        /// <summary>
        /// Reads four bytes at the current stream position. The first two give the uint16 format
        /// for 0, 2, 4 and 6. For any other value, the same four bytes are read as a Fixed number
        /// and compared with 8, 10, 12 and 14. Anything else throws. The stream has moved past
        /// these bytes when the subtable is constructed.
        /// </summary>
        public static CmapSubtable Create(Stream stream, int platformId, int encodingId, int Offset) {

            byte[] buffer = new byte[4];
            stream.Read(buffer, 0, 4);
            int format = (int)FontReader.ReadUInt16(buffer);
            double format2;

            switch (format) {
                case 0:
                    return new CmapFormat0(stream, platformId, encodingId, Offset);

                case 2:
                    return new CmapFormat2(stream, platformId, encodingId, Offset);

                case 4:
                    return new CmapFormat4(stream, platformId, encodingId, Offset);

                case 6:
                    return new CmapFormat4Subtable(stream, platformId, encodingId, Offset);
                default:
                    format2 = FontReader.ReadFixed(buffer);
                    if (format2 == 8) {
                        return new EmptyCmapSubtableA(stream, platformId, encodingId, Offset);
                    } else if (format2 == 10) {
                        return new EmptyCmapSubtableB(stream, platformId, encodingId, Offset);
                    } else if (format2 == 12) {
                        return new EmptyCmapSubtableC(stream, platformId, encodingId, Offset);
                    } else if (format2 == 14) {
                        return new EmptyCmapSubtableD(stream, platformId, encodingId, Offset);
                    }
                    throw new Exception("Unknown CMAP subtable format");
            }
        }

        public virtual bool SupportsCodeLookup {
            get { return true; }
        }

        /// <summary> Идентификатор платформы </summary>
        public int PlatformId { get { return platformId; } }
        /// <summary> Идентификатор кодировки </summary>
        public int EncodingId { get { return encodingId; } }
        /// <summary> Идентификатор языка </summary>
        public int Language { get { return language; } }

        public Dalronia.Collections.BoundsMap<int> CodeToGlyphMap {
            get {
                Load();
                return codeToGlyph;
            }
        }

        /// <summary>
        /// Unmapped codes return glyph 0.
        /// </summary>
        public int GetGlyphIndex(int code) {
            Load();
            int value;
            if (!codeToGlyph.TryGetValue(code, out value)) return 0;
            return value;
        }

        /// <summary>
        /// Only one code is kept per glyph, and 0 means none. GetCodesForGlyph gives every code.
        /// </summary>
        public int GetCodeForGlyph(int glyph) {
            Load();
            int value;
            if (!glyphToCode.TryGetValue(glyph, out value)) return 0;
            return value;
        }


        /// <summary>
        /// Scans the whole code-to-glyph map, so the cost grows with the number of mapped codes.
        /// </summary>
        public List<int> GetCodesForGlyph(int glyph) {
            Load();
            List<int> result = new List<int>();
            foreach (var element in codeToGlyph) {
                if (element.Value == glyph) {
                    result.Add(element.Key);
                }
            }
            return result;
        }

        /// <summary>
        /// `index_list` is indexed by old glyph and gives the new glyph, or -1 to drop it, so it
        /// must cover every glyph present in the maps. For example, [0, -1, 1] moves codes for old
        /// glyph 2 to glyph 1 and removes codes for old glyph 1.
        /// </summary>
        public void Reorder(List<int> index_list) {
            Load();

            Dalronia.Collections.BoundsMap<int> temp = new Dalronia.Collections.BoundsMap<int>();
            Dalronia.Collections.BoundsMap<int> temp1 = new Dalronia.Collections.BoundsMap<int>();

            int new_index;

            foreach (var element in codeToGlyph) {
                new_index = index_list[element.Value];
                if (new_index != -1) {
                    temp.Set(element.Key, new_index);
                }
            }

            foreach (var element in glyphToCode) {
                new_index = index_list[element.Key];
                if (new_index != -1) {
                    temp1.Set(new_index, element.Value);
                }
            }

            glyphToCode = temp1;
            codeToGlyph = temp;

            // Code 0 is always mapped to glyph 0 after a reorder.
            Add(0, 0);
        }

        /// <summary>
        /// Tables with the same platform and encoding compare equal, whatever their language.
        /// </summary>
        public int CompareTo(CmapSubtable encoding) {
            if (platformId != encoding.PlatformId) return platformId - encoding.PlatformId;
            return encodingId - encoding.EncodingId;
        }
    }

    /// <summary>
    /// Format 2 is not decoded: Load maps only code 0 to glyph 0, Save writes no bytes, and
    /// SupportsCodeLookup reports false.
    /// </summary>
    internal class CmapFormat2 : CmapSubtable {
        public CmapFormat2(Stream stream, int platformId, int encodingId, int Offset) : base(stream, platformId, encodingId, Offset) {
        }
        public override void Load() {
            if (isLoaded) return;
            Add(0, 0);
            isLoaded = true;
        }

        public override CmapFormat Format {
            get {
                return CmapFormat.Format2;
            }
        }

        public override void Save(Stream stream) {
            Load();
        }
        public override bool SupportsCodeLookup {
            get { return false; }
        }
    }
}
