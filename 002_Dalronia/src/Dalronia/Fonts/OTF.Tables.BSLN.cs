/*
 * Parses a baseline table from a stream positioned at the table start, keeping its version, format
 * and default baseline, and Save writes them back in the same order. Format 0 is decoded into 32
 * deltas. For formats 1 to 4, every remaining byte of the stream is kept unparsed, so Save can
 * only reproduce those bytes as read. Any other version or format throws, both on load and on
 * save.
 */
using System;
using System.IO;

namespace Dalronia.Fonts {
  internal class BaselineTable : IFontWriter {

    #region Fileds and properties
    int fixedTable;
    int format;
    double version;

    /// <summary>
    /// Holds the 32 unsigned 16-bit deltas of format 0; for the other formats it stays all zero.
    /// </summary>
    int[] baseElements = new int[32];
    byte[] body = new byte[0];
    
    [CffMember]
    public int Format { get { return format; } }
    [CffMember]
    public int DefaultBaseline { get { return fixedTable; } }
    [CffMember]
    public int[] BaselineDeltas { get { return baseElements; } }
    #endregion

    #region Constructors

    public BaselineTable(Stream source)
    {
      version = BigEndianReader.ReadFixed(source);

      if (version != 1)
        throw new Exception("Unknown BSLN table format");

      format = (int)BigEndianReader.ReadUInt16(source);
      fixedTable = (int)BigEndianReader.ReadUInt16(source);

      // The header is 8 bytes: 4 for the fixed version, then 2 for the format and 2 for the
      // default baseline. Format 0 adds 64 bytes of deltas, giving 72 in all.
      switch (format)
      {
        case 0:
           for (int i = 0; i < 32; i++) {
            baseElements[i] = (int)BigEndianReader.ReadUInt16(source);
          }
        break;
        case 1:
        case 2:
        case 3:
        case 4:
          // The deltas, control points and lookup table of these formats are kept as read.
          body = new byte[source.Length - source.Position];
          source.Read(body, 0, body.Length);
        break;
        default:
          throw new Exception("Unknown BSLN table format");
      }
    }

    #endregion

    #region Save
    public void Save(Stream stream, IFontStamp font)
    {
      switch (format)
      {
        case 0:
          // Every format writes the same 8-byte header first, so the output is 72 bytes for format
          // 0, or 8 plus the kept body for formats 1 to 4.
          BigEndianWriter.WriteFixed(stream, Version);
          BigEndianWriter.WriteUInt16(stream, (uint)format);
          BigEndianWriter.WriteUInt16(stream, (uint)DefaultBaseline);
          for (int i = 0; i < 32; i++)
          {
            BigEndianWriter.WriteUInt16(stream, (uint)baseElements[i]);
          }
        break;
        default:
          throw new Exception("Unknown BSLN table format");
        case 1:
        case 2:
        case 3:
        case 4:
          BigEndianWriter.WriteFixed(stream, Version);
          BigEndianWriter.WriteUInt16(stream, (uint)format);
          BigEndianWriter.WriteUInt16(stream, (uint)DefaultBaseline);
          stream.Write(body, 0, body.Length);
        break;

      }
    }
    #endregion

    public double Version { get { return version; } }
  }
}
