/*
 * Holds one threshold byte per glyph, read after a 16-bit version that must be 0 and a 16-bit
 * glyph count. RemapGlyphs picks the bytes for a new glyph order, and Save writes the header and
 * bytes back.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{

    internal class LinearThresholdTable : IFontWriter
    {
        int version;
        int glyphCount;
        byte[] thresholds;
        public LinearThresholdTable(Stream s)
        {
            version = (int)BigEndianReader.ReadUInt16(s);
            if (version != 0)
                throw new Exception("Unknown LTSH table format");
            glyphCount = (int)BigEndianReader.ReadUInt16(s);
            thresholds = new byte[GlyphCount];
            s.Read(Thresholds, 0, GlyphCount);
        }
        #region Имп. IFont
        [SinceVersion]
        public double Version
        {
            get { return version; }
        }
        [SinceVersion]
        public int GlyphCount
        {
            get { return glyphCount; }
        }
        [SinceVersion]
        public byte[] Thresholds
        {
            get { return thresholds; }
        }
        public void RemapGlyphs(List<int> glyphIds)
        {
            glyphCount = glyphIds.Count;
            byte[] remapped = new byte[glyphCount];
            for (int i = 0; i < glyphCount; i++)
            {
                // New entry i takes the old threshold of glyph glyphIds[i], so each id must be
                // below the old count.
                remapped[i] = thresholds[glyphIds[i]];
            }
            thresholds = remapped;
        }
        public void Save(Stream s, IFontInfo info)
        {
            BigEndianWriter.WriteUInt16(s, (uint)version);
            // The written count is the array length, which after RemapGlyphs equals
            // glyphIds.Count.
            BigEndianWriter.WriteUInt16(s, (uint)thresholds.Length);
            s.Write(thresholds, 0, thresholds.Length);
        }
        #endregion
    }
}
