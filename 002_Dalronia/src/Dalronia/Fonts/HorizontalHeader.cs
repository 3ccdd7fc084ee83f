/*
 * Reads the first 22 bytes of a horizontal header table into a buffer. It decodes the version from
 * bytes 0 to 3 and nine signed 16-bit metrics from offsets 4 to 20, keeping them in fields. Most
 * fields are exposed through read-only properties. Save writes every field back in the order the
 * constructor read it.
 */
using System;
using System.IO;

namespace Dalronia.Fonts
{
    /// <summary>
    /// «Horizontal Header» (hhea) TrueType/OpenType Table
    /// Original Name:  Horizontal Header
    /// Type:           «hhea»
    /// Description:    Horizontal header for the font.
    /// </summary>
    internal class HorizontalHeader : IFontWriter
    {
        #region variables...

        /// <summary>
        /// Version as decoded by FontReader.n4581 from the first four bytes; Save hands it to
        /// FontWriter.n4B26.
        /// </summary>
        private double version;
        private int ascender;
        private int descender;
        private int lineGap;
        private int advanceWidthMax;
        private int minLeftSideBearing;
        private int minRightSideBearing;
        private int xMaxExtent;
        /// <summary>
        /// Read and written back by Save but returned by no property, unlike caretSlopeRun.
        /// </summary>
        private int caretSlopeRise;
        private int caretSlopeRun;
        #endregion
        #region constructors...

        /// <summary>
        /// Consumes 22 bytes from the current stream position; nothing beyond them is read here.
        /// </summary>
        public HorizontalHeader(Stream stream)
        {
            var width = new byte[22];
            // The return value of Read is not checked, so any bytes it leaves unfilled stay zero
            // and decode as zero.
            stream.Read(width, 0, 22);
            version = FontReader.n4581(width);
            // Each field is a signed 16-bit value placed two bytes after the previous one,
            // starting right after the four version bytes.
            ascender = FontReader.ReadInt16(width, 4);
            descender = FontReader.ReadInt16(width, 6);
            lineGap = FontReader.ReadInt16(width, 8); // lGap
            advanceWidthMax = FontReader.ReadInt16(width, 10); // MaxAdvance
            minLeftSideBearing = FontReader.ReadInt16(width, 12); // MinLSB
            minRightSideBearing = FontReader.ReadInt16(width, 14); // MinRSB
            xMaxExtent = FontReader.ReadInt16(width, 16); // xmax extent
            caretSlopeRise = FontReader.ReadInt16(width, 18); // caret slope rise
            caretSlopeRun = FontReader.ReadInt16(width, 20); // caret slope run
        }
        #endregion
        #region Properties...
        /// <summary>
        /// 0x00010000 (1.0)
        /// </summary>
        [CffMember]
        public double FormatVersion { get { return version; } }
        /// <summary>
        /// Distance from baseline of highest ascender
        /// </summary>
        [CffMember]
        public int Ascender { get { return ascender; } }
        /// <summary>
        /// Distance from baseline of lowest descender
        /// </summary>
        [CffMember]
        public int Descender { get { return descender; } }
        /// <summary>
        /// Typographic line gap
        /// </summary>
        [CffMember]
        public int LineGap { get { return lineGap; } }
        /// <summary>
        /// Maximum advance width value in ‘hmtx’ table
        /// </summary>
        [CffMember]
        public int AdvanceWidthMax { get { return advanceWidthMax; } }
        /// <summary>
        /// Minimum left sidebearing value in ‘hmtx’ table
        /// </summary>
        [CffMember]
        public int MinLeftSideBearing { get { return minLeftSideBearing; } }
        /// <summary>
        /// Minimum right sidebearing value
        /// </summary>
        [CffMember]
        public int MinRightSideBearing { get { return minRightSideBearing; } }
        /// <summary>
        /// xMaxExtent (maximum of LSB + AW) for all glyphs
        /// </summary>
        [CffMember]
        public int XMaxExtent { get { return xMaxExtent; } }
        /// <summary>
        /// xMaxExtent (maximum of LSB + AW) for all glyphs
        /// </summary>
        [CffMember]
        public int XMaxExtentAlias { get { return xMaxExtent; } }
        /// <summary>
        /// Used to calculate the slope of the cursor (rise/run); 1 for vertical
        /// </summary>
        [CffMember]
        public int CaretSlopeRun { get { return caretSlopeRun; } }
        #endregion
        #region public methods...

        /// <summary>
        /// Writes the fields in exactly the order the constructor read them; caretSlopeRise is
        /// included even though no property returns it.
        /// </summary>
        public void Save(Stream stream, IFontStamp stamp)
        {
            // The version goes out through n4B26 while every other field goes through WriteInt16,
            // mirroring n4581 and ReadInt16 on input.
            FontWriter.n4B26(stream, version);
            FontWriter.WriteInt16(stream, ascender);
            FontWriter.WriteInt16(stream, descender);
            FontWriter.WriteInt16(stream, lineGap);
            FontWriter.WriteInt16(stream, advanceWidthMax);
            FontWriter.WriteInt16(stream, minLeftSideBearing);
            FontWriter.WriteInt16(stream, minRightSideBearing);
            FontWriter.WriteInt16(stream, xMaxExtent);
            FontWriter.WriteInt16(stream, caretSlopeRise);
            FontWriter.WriteInt16(stream, caretSlopeRun);
        }

        /// <summary>
        /// Returns the same value as FormatVersion.
        /// </summary>
        public double Version
        {
            get { return version; }
        }
        #endregion
    }
}
