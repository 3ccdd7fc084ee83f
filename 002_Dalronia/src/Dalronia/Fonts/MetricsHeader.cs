/*
 * Reads a 36-byte header of line metrics into a Fixed version and nine signed 16-bit fields, keeps
 * the last 14 bytes untouched, and Save writes the same 36 bytes back in the same order. Only
 * getters are offered, so the table round-trips exactly as it was read.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.IO;

namespace Dalronia.Fonts
{
    internal class MetricsHeader : IFontWriter
    {
        double version;
        int ascender;
        int descender;
        int lineGap;
        int advanceWidthMax;
        int minLeftSideBearing;
        int minRightSideBearing;
        int xMaxExtent;
        int caretSlopeRise;
        int caretSlopeRun;
        /// <summary>
        /// Bytes 22 to 35 are not parsed: they are copied on read and written back verbatim, so
        /// nothing in them can be changed through this class.
        /// </summary>
        byte[] trailing = new byte[14];
        public MetricsHeader(Stream s)
        {
            byte[] buffer = new byte[36];
            // The fields sit at fixed offsets: the version in bytes 0 to 3, then 16-bit values
            // every two bytes from offset 4 to 20.
            s.Read(buffer, 0, 36);
            version = BigEndianReader.ReadFixed(buffer);
            ascender = BigEndianReader.ReadInt16(buffer, 4);
            descender = BigEndianReader.ReadInt16(buffer, 6);
            lineGap = BigEndianReader.ReadInt16(buffer, 8);
            advanceWidthMax = BigEndianReader.ReadInt16(buffer, 10);
            minLeftSideBearing = BigEndianReader.ReadInt16(buffer, 12);
            minRightSideBearing = BigEndianReader.ReadInt16(buffer, 14);
            xMaxExtent = BigEndianReader.ReadInt16(buffer, 16);
            caretSlopeRise = BigEndianReader.ReadInt16(buffer, 18);
            caretSlopeRun = BigEndianReader.ReadInt16(buffer, 20);
            Array.Copy(buffer, 22, trailing, 0, 14);
        }
        #region Имп. IFont


        [SinceVersion]
        public double FormatVersion
        {
            get { return version; }
        }
        [SinceVersion]
        public int Ascender
        {
            get { return ascender; }
        }
        [SinceVersion]
        public int Descender
        {
            get { return descender; }
        }
        [SinceVersion]
        public int LineGap
        {
            get { return lineGap; }
        }
        [SinceVersion]
        public int AdvanceWidthMax
        {
            get { return advanceWidthMax; }
        }
        [SinceVersion]
        public int MinLeftSideBearing
        {
            get { return minLeftSideBearing; }
        }
        [SinceVersion]
        public int MinRightSideBearing
        {
            get { return minRightSideBearing; }
        }
        [SinceVersion]
        public int XMaxExtent
        {
            get { return xMaxExtent; }
        }
        /// <summary>
        /// Returns the same field as XMaxExtent.
        /// </summary>
        [SinceVersion]
        public int XMaxExtentAlias
        {
            get { return xMaxExtent; }
        }
        /// <summary>
        /// caretSlopeRise has no getter; it is only carried through to Save.
        /// </summary>
        [SinceVersion]
        public int CaretSlopeRun
        {
            get { return caretSlopeRun; }
        }

        public void Save(Stream s, IFontInfo info)
        {
            BigEndianWriter.WriteFixed(s, version);
            BigEndianWriter.WriteInt16(s, ascender);
            BigEndianWriter.WriteInt16(s, descender);
            BigEndianWriter.WriteInt16(s, lineGap);
            BigEndianWriter.WriteInt16(s, advanceWidthMax);
            BigEndianWriter.WriteInt16(s, minLeftSideBearing);
            BigEndianWriter.WriteInt16(s, minRightSideBearing);
            BigEndianWriter.WriteInt16(s, xMaxExtent);
            BigEndianWriter.WriteInt16(s, caretSlopeRise);
            BigEndianWriter.WriteInt16(s, caretSlopeRun);
            s.Write(trailing, 0, trailing.Length);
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
