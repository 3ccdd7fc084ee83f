/*
 * Parses a baseline table from a stream and writes it back in the same byte layout. The
 * constructor checks the version, reads the format and default baseline, and for format 0 fills a
 * fixed array of 32 signed deltas. Formats 1 to 4 are accepted, but their remaining data is never
 * read. Save mirrors the constructor for format 0 only, so a table loaded in one of the other
 * formats is written as no bytes at all.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.IO;

// ReSharper disable once CheckNamespace
namespace Dalronia.Fonts
{
    internal class BaselineTable : IFontWriter
    {
        private int defaultBaseline;
        private int format;
        private double version;
        /// <summary>
        /// Always 32 entries. They stay zero unless format 0 was read, and Save writes all 32.
        /// </summary>
        private int[] deltas = new int[32];

        public BaselineTable(Stream stream)
        {
            version = BigEndianReader.ReadFixed(stream);
            if (version != 1)
                throw new Exception("Unknown BSLN table format");
            format = (int)BigEndianReader.ReadUInt16(stream);
            defaultBaseline = (int)BigEndianReader.ReadUInt16(stream);
            switch (format)
            {
                case 0:
                    for (int i = 0; i < 32; i++)
                        deltas[i] = (int)(short)BigEndianReader.ReadUInt16(stream);
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                    // Not supported
                    break;
                default:
                    throw new Exception("Unknown BSLN table format");
            }
        }

        [SinceVersion]
        public int Format
        {
            get { return format; }
        }

        [SinceVersion]
        public int DefaultBaseline
        {
            get { return defaultBaseline; }
        }

        [SinceVersion]
        public int[] BaselineDeltas
        {
            get { return deltas; }
        }

        /// <summary>
        /// Returns the same array as BaselineDeltas, not a copy, so edits made through either
        /// property show up in the next Save.
        /// </summary>
        public int[] Baselines
        {
            get { return BaselineDeltas; }
        }

        public void Save(Stream stream, IFontInfo collector)
        {
            switch (Format)
            {
                case 0:
                    BigEndianWriter.WriteFixed(stream, version); // Table version
                    BigEndianWriter.WriteUInt16(stream, (uint)Format); // Format 0: Use lookup table with 32 deltas
                    BigEndianWriter.WriteUInt16(stream, (uint)DefaultBaseline); // Default baseline	
                    for (int i = 0; i < 32; i++) // Delta entry	
                        BigEndianWriter.WriteUInt16(stream, (uint)(ushort)deltas[i]);
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                    // Will not be needed
                    break;
                default:
                    throw new Exception("Unknown BSLN table format");
            }
        }

        public double Version
        {
            get { return version; }
        }
    }
}
