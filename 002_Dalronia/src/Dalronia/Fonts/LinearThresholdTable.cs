/*
 * Holds one byte per glyph from a linear threshold table. The constructor checks for version 0 and
 * reads the count and the bytes. Reorder rebuilds the byte array in a new glyph order, and Save
 * writes the version, the count and the bytes.
 */
using BigEndianReader = Dalronia.Fonts.BigEndianReader;
using BigEndianWriter = Dalronia.Fonts.BigEndianWriter;
using System.IO;

namespace Dalronia.Fonts
{
    /// <summary>
    /// «Linear threshold data» (LTSH) OpenType Table
    /// Original Name:  Linear threshold table
    /// Type :          «LTSH»
    /// Description:    Linear threshold data for each glyph.
    /// </summary>
    internal class LinearThresholdTable : IFontWriter
    {
        #region variables...

        private int version;
        private int numberOfGlyphs;
        private byte[] yPels;
        #endregion
        #region constructors...

        public LinearThresholdTable(Stream stream)
        {
            version = (int)BigEndianReader.ReadUInt16(stream);
            if (version != 0) throw new System.Exception("Unknown LTSH table format");
            numberOfGlyphs = (int)BigEndianReader.ReadUInt16(stream);
            yPels = new byte[numberOfGlyphs];

            // The array is sized from the count read just before, so its length matches that
            // count.
            stream.Read(yPels, 0, yPels.Length);
        }
        #endregion
        #region Properties...

        [CffMember]
        public double Version { get { return version; } }

        [CffMember]
        public int GlyphCount { get { return numberOfGlyphs; } }

        [CffMember]
        public byte[] YPels { get { return yPels; } }
        #endregion
        #region Public methods...

        public void Reorder(System.Collections.Generic.List<int> glyphIds)
        {
            numberOfGlyphs = glyphIds.Count;
            byte[] table = new byte[numberOfGlyphs];
            for (int i = 0; i < numberOfGlyphs; i++)
            {
                // New glyph i takes the byte of old glyph glyphIds[i]: ids [0, 5, 2] give three
                // bytes copied from old glyphs 0, 5 and 2.
                table[i] = yPels[glyphIds[i]];
            }
            yPels = table;
        }

        public void Save(Stream stream, IFontStamp stamp)
        {
            BigEndianWriter.WriteUInt16(stream, (uint)version);
            // The count is taken from the array, so it still matches after Reorder.
            BigEndianWriter.WriteUInt16(stream, (uint)yPels.Length);
            stream.Write(yPels, 0, yPels.Length);
        }
        #endregion
    }
}
