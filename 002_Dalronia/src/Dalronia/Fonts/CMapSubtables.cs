
using System;
using System.IO;
using System.Collections.Generic;

using Dalronia.Collections;

namespace Dalronia.Fonts
{
    using CMapFormat0Subtable = Dalronia.Fonts.MacCmapSubtable;
    using CMapFormat4Subtable = Dalronia.Fonts.UnicodeCmapSubtable;

    /// <summary>
    /// The base class for all the 'cmap' Subtables class.
    /// Contains basic fields and methods for work with all cmap Subtables formats.
    /// </summary>
    internal abstract class CMapSubtable : IComparable<CMapSubtable>
    {
        /// <summary>
        /// The pointer to the font file stream.
        /// </summary>
        protected Stream DataStream;

        /// <summary>
        /// Subtable's platform ID.
        /// </summary>
        protected int Platform;

        /// <summary>
        /// Subtable's encoding ID.
        /// </summary>
        protected int Encoding;

        /// <summary>
        /// Offset from the beggining of font file stream.
        /// </summary>
        protected int TableOffset;

        /// <summary>
        /// Maps character codes to glyph indexes.
        /// </summary>
        protected Dalronia.Collections.Cache<int> CharToGlyph = new Dalronia.Collections.Cache<int>();

        /// <summary>
        /// Maps glyph indexes to character codes.
        /// </summary>
        protected Dalronia.Collections.Cache<int> GlyphToChar = new Dalronia.Collections.Cache<int>();

        /// <summary>
        /// Indicates if cmap subtable is fully loaded
        /// </summary>
        protected bool IsLoaded;

        /// <summary>
        /// For use in deriving classes to save language information.
        /// </summary>
        protected int LanguageId;

        /// <summary>
        /// Contructor of the class. Initializes fields.
        /// </summary>
        /// <param name="platformId">Subtable's platform ID.</param>
        /// <param name="encodingId">Subtable's encoding ID.</param>
        public CMapSubtable(int platformId, int encodingId)
        {
            this.Platform = platformId;
            this.Encoding = encodingId;

            // Indicates that this cmap subtable does not need loading from Font File Stream
            IsLoaded = true;
        }

        /// <summary>
        /// Contructor of the class. Initializes fields.
        /// </summary>
        /// <param name="fontStream">The OpenType Font File pointer.</param>
        /// <param name="platformId">Subtable's platform ID.</param>
        /// <param name="encodingId">Subtable's encoding ID.</param>
        /// <param name="Offset">Subtable's offset from the beggining of fontStream</param>
        public CMapSubtable(Stream fontStream, int platformId, int encodingId, int Offset)
        {
            this.DataStream = fontStream;

            this.Platform = platformId;
            this.Encoding = encodingId;

            TableOffset = Offset;
        }

        /// <summary>
        /// Adds into the mapping table entry with index (unicode) and name (glyph result).
        /// </summary>
        /// <param name="index">Glyph index.</param>
        /// <param name="unicode">Glyph name (Unicode).</param>
        public void Add(int index, int unicode)
        {
            // Add new entry
            CharToGlyph.Set(unicode, index);
            // Add new reversed entry
            GlyphToChar.Set(index, unicode);
        }

        /// <summary>
        /// Factory method to create cmap subtable depending on its format.
        /// </summary>
        /// <param name="fontStream">OpenType font file stream.</param>
        /// <param name="platformId">Subtable's platform ID.</param>
        /// <param name="encodingId">Subtable's encoding ID.</param>
        /// <param name="Offset">Subtable's offset from the beggining of fontStream</param>
        /// <returns>A cmap subtable of specific format.</returns>
        public static CMapSubtable Create(Stream fontStream, int platformId, int encodingId, int Offset)
        {
            byte[] buffer = new byte[4];

            fontStream.Read(buffer, 0, 4);

            int format = (int)BigEndianReader.ReadUInt16(buffer);

            switch (format)
            {
                case 0: return new CMapFormat0Subtable(fontStream, platformId, encodingId, Offset);
                case 2: return new CMapFormat2Subtable(fontStream, platformId, encodingId, Offset);
                case 4: return new CMapFormat4Subtable(fontStream, platformId, encodingId, Offset);
                case 6: return new CMapFormat6Subtable(fontStream, platformId, encodingId, Offset);
                default:
                    double fl = BigEndianReader.ReadFixed(buffer);
                    if (fl == 8) { return new CMapFormat8Subtable(fontStream, platformId, encodingId, Offset); };
                    if (fl == 10) { return new CMapFormat10Subtable(fontStream, platformId, encodingId, Offset); };
                    if (fl == 12) { return new CMapFormat12Subtable(fontStream, platformId, encodingId, Offset); };

                    throw new System.Exception("Unknown CMAP subtable format");
            }
        }

        /// <summary>
        /// For Unicode (UPF) subtable validation.
        /// </summary>
        public virtual bool CanSave
        {
            get { return true; }
        }


        /// <summary>
        /// Returns platform ID.
        /// </summary>
        public int PlatformId
        {
            get { return Platform; }
        }

        /// <summary>
        /// Returns encoding ID.
        /// </summary>
        public int EncodingId
        {
            get { return Encoding; }
        }

        public int Language
        {
            get { return LanguageId; }
        }

        /// <summary>
        /// Returns the format of cmap subtable.
        /// </summary>
        public abstract FontObjectKind Format { get; }

        /// <summary>
        /// Gets collection for fast access between char code and glyph index
        /// </summary>
        public Cache<int> CharToGlyphMap
        {
            get
            {
                Load();
                return CharToGlyph;
            }
        }

        /// <summary>
        /// Maps a unicode name to the glyph index.
        /// </summary>
        /// <param name="unicode">Glyph name (Unicode).</param>
        /// <returns>Glyph index.</returns>
        public int GetGlyph(int unicode)
        {
            Load();
            int index = 0;
            // get glyph index if exists
            if (!CharToGlyph.TryGetValue(unicode, out index))
                return 0;  // missing glyph
            return index;  // return glyph index
        }

        /// <summary>
        /// Maps a glyph index to the unicode name.
        /// </summary>
        /// <param name="index">Glyph index.</param>
        /// <returns>Glyph name (Unicode).</returns>
        public int GetChar(int index)
        {
            Load();
            int unicode;
            // get unicode character if exists
            if (!GlyphToChar.TryGetValue(index, out unicode))
                return 0;
            return unicode;  // return unicode character
        }

        /// <summary>
        /// Substitute current table glyph index witch new index by specified array
        /// </summary>
        /// <param name="glyphs">Glyphs collection to substitute</param>
        public void RemapGlyphs(List<int> glyphs)
        {
            // Load cmap subtable if necessary
            Load();

            // Clear up character codes and their glyph indexes
            Cache<int> charToGlyph = new Cache<int>();
            Cache<int> glyphToChar = new Cache<int>();

            // Empty char codes
            foreach (KeyValuePair<int, int> entry in this.CharToGlyph)
            {
                // Substitute old glyph index witch new value
                int newIndex = glyphs[entry.Value];
                // If new glyph index is not empty add it
                if (newIndex != -1)
                {
                    // Add new entry
                    charToGlyph.Set(entry.Key, newIndex);
                }
            }

            // Empty indexes
            foreach (KeyValuePair<int, int> entry in this.GlyphToChar)
            {
                // Substitute old glyph index witch new value
                int newIndex = glyphs[entry.Key];
                // If new glyph index is not empty add it
                if (newIndex != -1)
                {
                    // Add new reversed entry
                    glyphToChar.Set(newIndex, entry.Value);
                }
            }

            // Write into new char codes
            this.GlyphToChar = glyphToChar;

            // Write into new indexes
            this.CharToGlyph = charToGlyph;

            // Store empty glyphs
            Add(0, 0);
        }
        /// <summary>
        /// Loads font file table from disk.
        /// </summary>
        public abstract void Load();


        /// <summary>
        /// Saves font file table to disk.
        /// </summary>
        /// <param name="fontStream">OpenType font file stream.</param>
        public abstract void Save(Stream fontStream);


        /// <summary>
        /// Performs comparing the class by <see cref="Platform" /> and <see cref="Encoding" />.
        /// </summary>
        /// <returns>Integer value that indicates the derived class should be placed before or after the current object instance after searting.</returns>
        public int CompareTo(CMapSubtable other)
        {
            if (Platform != other.PlatformId)
                return Platform - other.PlatformId;

            return Encoding - other.EncodingId;
        }

    }


    /// <summary>
    /// High-byte mapping subtable (format 2).
    /// </summary>
    internal class CMapFormat2Subtable : CMapSubtable
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="fontStream">The font file pointer.</param>
        /// <param name="platformId">Subtable's platform ID.</param>
        /// <param name="encodingId">Subtable's encoding ID.</param>
        /// <param name="Offset">Subtable's offset from the beggining of fontStream</param>
        public CMapFormat2Subtable(Stream fontStream, int platformId, int encodingId, int Offset) : base(fontStream, platformId, encodingId, Offset)
        {
        }

        /// <summary>
        /// Load data from table to cmap collection
        /// </summary>
        public override void Load()
        {
            if (IsLoaded)
                return;

            // Empty glyphs
            Add(0, 0);

            IsLoaded = true;
        }

        /// <summary>
        /// Returns the format of cmap subtable.
        /// </summary>
        public override FontObjectKind Format
        {
            get { return FontObjectKind.CMapFormat2; }
        }

        /// <summary>
        /// Saves font file table to disk.
        /// </summary>
        /// <param name="fontStream">OpenType font file stream.</param>
        public override void Save(Stream fontStream)
        {
            Load();

            throw new NotSupportedException();
        }

        /// <summary>
        /// For Unicode (UPF) subtable validation.
        /// </summary>
        public override bool CanSave
        {
            get { return false; }
        }
    }


    /// <summary>
    /// Trimmed table mapping subtable (format 6).
    /// </summary>
    internal class CMapFormat6Subtable : CMapSubtable
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="fontStream">The font file pointer.</param>
        /// <param name="platformId">Subtable's platform ID.</param>
        /// <param name="encodingId">Subtable's encoding ID.</param>
        /// <param name="Offset">Subtable's offset from the beggining of fontStream</param>
        public CMapFormat6Subtable(Stream fontStream, int platformId, int encodingId, int Offset) : base(fontStream, platformId, encodingId, Offset)
        {
        }

        private int GetFirstCode()
        {
            int firstCode = int.MaxValue;
            foreach (int unicode in CharToGlyph.Keys)
            {
                firstCode = Math.Min(firstCode, unicode);
            }
            return 0;
        }

        private int GetLastCode()
        {
            int lastCode = int.MinValue;
            foreach (int unicode in CharToGlyph.Keys)
            {
                lastCode = Math.Max(lastCode, unicode);
            }
            return lastCode;
        }

        /// <summary>
        /// Load data from table to cmap collection
        /// </summary>
        public override void Load()
        {
            if (IsLoaded)
                return;

            // Move to table position
            DataStream.Seek(TableOffset + 0x0002, SeekOrigin.Begin);

            //length
            BigEndianReader.ReadUInt16(DataStream);

            // language
            LanguageId = (int)BigEndianReader.ReadUInt16(DataStream);

            // Reads subrange header
            int firstCode = (int)BigEndianReader.ReadUInt16(DataStream);

            int segmentCount = (int)BigEndianReader.ReadUInt16(DataStream);

            // Reads the whole index array
            byte[] indexArray = new byte[segmentCount * sizeof(ushort)];
            DataStream.Read(indexArray, 0, segmentCount * sizeof(ushort));

            // Compose (unicode, glyph) pairs from table
            for (int index = 0; index < segmentCount; index++)
            {
                uint glyph = BigEndianReader.ReadUInt16(indexArray, index * sizeof(ushort));

                // add index
                int glyphIndex = (int)glyph;
                if (glyph != 0)
                    Add(glyphIndex, firstCode + index);
            }

            // Add missing glyph to cmap
            Add(0, 0);

            IsLoaded = true;
        }

        /// <summary>
        /// Returns the format of cmap subtable.
        /// </summary>
        public override FontObjectKind Format
        {
            get { return FontObjectKind.CMapFormat6; }
        }

        /// <summary>
        /// Saves font file table to disk.
        /// </summary>
        /// <param name="fontStream">OpenType font file stream.</param>
        public override void Save(Stream fontStream)
        {
            // Load cmap data if necessary
            Load();

            // Write format field
            BigEndianWriter.WriteUInt16(fontStream, 6);

            // Get code range
            int firstCode = GetFirstCode();
            int codeCount = GetLastCode() - firstCode + 1;

            // Check unicode code range
            if (codeCount > 0x7FFA)
            {
                throw new System.Exception("Incorrect CMAP Subtable.");
            }

            int length = 10 + codeCount * sizeof(ushort);

            // Write length field
            BigEndianWriter.WriteUInt16(fontStream, (uint)length);

            // Write language field
            BigEndianWriter.WriteUInt16(fontStream, (uint)LanguageId);

            // Write start code field
            BigEndianWriter.WriteUInt16(fontStream, (uint)firstCode);

            // Write segment count field
            BigEndianWriter.WriteUInt16(fontStream, (uint)codeCount);

            // Write unicode chars
            for (int index = 0; index < codeCount; index++)
            {
                // Write unicode entry
                BigEndianWriter.WriteUInt16(fontStream, (uint)GetGlyph(firstCode + index));
            }
        }
    }

    /// <summary>
    /// Mixed 16-bit and 32-bit coverage subtable (format 8).
    /// </summary>
    internal class CMapFormat8Subtable : CMapSubtable
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="fontStream">The font file pointer.</param>
        /// <param name="platformId">Subtable's platform ID.</param>
        /// <param name="encodingId">Subtable's encoding ID.</param>
        /// <param name="Offset">Subtable's offset from the beggining of fontStream</param>
        public CMapFormat8Subtable(Stream fontStream, int platformId, int encodingId, int Offset) : base(fontStream, platformId, encodingId, Offset)
        {
        }

        /// <summary>
        /// Load data from table to cmap collection
        /// </summary>
        public override void Load()
        {
            if (IsLoaded)
                return;

            // Add missing glyph to cmap
            Add(0, 0);

            IsLoaded = true;
        }

        /// <summary>
        /// Returns the format of cmap subtable.
        /// </summary>
        public override FontObjectKind Format
        {
            get { return FontObjectKind.CMapFormat8; }
        }

        /// <summary>
        /// Saves font file table to disk.
        /// </summary>
        /// <param name="fontStream">OpenType font file stream.</param>
        public override void Save(Stream fontStream)
        {
            Load();

            throw new NotSupportedException();
        }

        /// <summary>
        /// For Unicode (UPF) subtable validation.
        /// </summary>
        public override bool CanSave
        {
            get { return false; }
        }
    }


    /// <summary>
    /// Unicode format 10.0 subtable
    /// </summary>
    internal class CMapFormat10Subtable : CMapSubtable
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="fontStream">The font file pointer.</param>
        /// <param name="platformId">Subtable's platform ID.</param>
        /// <param name="encodingId">Subtable's encoding ID.</param>
        /// <param name="Offset">Subtable's offset from the beggining of fontStream</param>
        public CMapFormat10Subtable(Stream fontStream, int platformId, int encodingId, int Offset) : base(fontStream, platformId, encodingId, Offset)
        {
        }

        /// <summary>
        /// Load data from table to cmap collection
        /// </summary>
        public override void Load()
        {
            if (IsLoaded)
                return;

            // Add missing glyph to cmap
            Add(0, 0);

            IsLoaded = true;
        }

        /// <summary>
        /// Saves font file table to disk.
        /// </summary>
        /// <param name="fontStream">OpenType font file stream.</param>
        public override void Save(Stream fontStream)
        {
            Load();

            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the format of cmap subtable.
        /// </summary>
        public override FontObjectKind Format
        {
            get { return FontObjectKind.CMapFormat10; }
        }

        /// <summary>
        /// For Unicode (UPF) subtable validation.
        /// </summary>
        public override bool CanSave
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Unicode format 12.0 subtable
    /// </summary>
    internal class CMapFormat12Subtable : CMapSubtable
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="fontStream">The font file pointer.</param>
        /// <param name="platformId">Subtable's platform ID.</param>
        /// <param name="encodingId">Subtable's encoding ID.</param>
        /// <param name="Offset">Subtable's offset from the beggining of fontStream</param>
        public CMapFormat12Subtable(Stream fontStream, int platformId, int encodingId, int Offset) : base(fontStream, platformId, encodingId, Offset)
        {
        }

        /// <summary>
        /// Load data from table to cmap collection
        /// </summary>
        public override void Load()
        {
            if (IsLoaded)
                return;

            // Empty glyphs
            Add(0, 0);

            IsLoaded = true;
        }

        /// <summary>
        /// Returns the format of cmap subtable.
        /// </summary>
        public override FontObjectKind Format
        {
            get { return FontObjectKind.CMapFormat12; }
        }

        /// <summary>
        /// Saves font file table to disk.
        /// </summary>
        /// <param name="fontStream">OpenType font file stream.</param>
        public override void Save(Stream fontStream)
        {
            Load();

            throw new NotSupportedException();
        }

        /// <summary>
        /// For Unicode (UPF) subtable validation.
        /// </summary>
        public override bool CanSave
        {
            get { return false; }
        }
    }
}



