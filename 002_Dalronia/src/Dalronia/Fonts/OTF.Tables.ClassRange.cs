/*
 * Reads a table made of a 16-bit version, a 16-bit count and that many 4-byte records, each
 * holding a glyph and a kind, into a list of Range values. Save writes them back big-endian in the
 * same layout.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
  internal class ClassRangeTable : IFontWriter
  {
    #region Fields and properties

    int version;
    int rangeCount;
    List<Range> ranges = new List<Range>();

    [CffMember]
    public double Version { get { return version; } }
    [CffMember]
    public int RangeCount { get { return rangeCount; } }
    [CffMember]
    public List<Range> Ranges { get { return ranges; } }
    #endregion

    #region Constructors

    public ClassRangeTable(Stream source)
    {
      version = (int)BigEndianReader.ReadUInt16(source);
      rangeCount = (int)BigEndianReader.ReadUInt16(source);
      for (int i = 0; i < rangeCount; i++)
      {
        int glyph = (int)BigEndianReader.ReadUInt16(source);
        int kind = (int)BigEndianReader.ReadUInt16(source);
        ranges.Add(new Range(glyph, kind));
      }
    }
    #endregion

    #region Save
    public void Save(Stream stream, IFontStamp font)
    {
      BigEndianWriter.WriteUInt16(stream, (uint)version);
      // The count comes from the list rather than from the count that was read, so ranges added or
      // removed through Ranges are reflected. For example, 3 ranges give 4 + 3*4 = 16 bytes.
      BigEndianWriter.WriteUInt16(stream, (uint)ranges.Count);
      foreach (Range range in ranges)
      {
        range.Save(stream);
      }
    }
    #endregion

    public struct Range
    {
      public int Glyph;
      public RangeKind Kind;

      public Range(int glyph, int kind)
      {
        Glyph = glyph;
        // The cast keeps any 16-bit value, including one outside the named kinds, and Range.Save
        // writes it back unchanged.
        Kind = (RangeKind)kind;
      }

      public void Save(Stream stream)
      {
        BigEndianWriter.WriteUInt16(stream, (uint)Glyph);
        BigEndianWriter.WriteUInt16(stream, (uint)Kind);
      }
    }

    public enum RangeKind
    {
      Normal = 0,
      Extended = 1,
      Reversed = 2,
      Mirrored = 3,
    }
  }
}
